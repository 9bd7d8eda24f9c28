/*
 * Builds the fishing-gear shop screen from the gear table. Each row becomes a Gear whose status
 * comes from the user's gear level, prestige and owned ids. The gear is split into five category
 * lists plus a catch-all list, each sorted by status and bound to reusable UI rows. Clicking an
 * owned or buyable row opens a detail popup whose buy button spends coin, adds prestige, records
 * ownership and re-sorts that one category. OnInti must run before OnEnter, because OnEnter's
 * InitData uses the lists, containers and template that OnInti sets up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static FixedMainTitle;

public class UIFishingGear : UIBase
{
    /// <summary>
    /// Name text colours applied by SetTemplate: nameHadColor for status 1, nameCanBuyColor for
    /// status 2, nameNorColor for any other status.
    /// </summary>
    public Color nameHadColor;
    public Color nameCanBuyColor;
    public Color nameNorColor;
    /// <summary>
    /// Hidden prototype row cloned by BindData when a category has more gear than rows. It sits
    /// beside the first category's content, not inside it, so it never counts among that
    /// container's children.
    /// </summary>
    private Transform template;
    private Transform ganContent;
    private Transform gouContent;
    private Transform erContent;
    private Transform piaoContent;
    private Transform xianContent;
    private Transform otherContent;

    /// <summary>
    /// Type 1 goes to ganList (item1), 2 to erList (item2), 3 to piaoList (item3), 4 to gouList
    /// (item4), 5 to xianList (item5); every other type goes to otherList, shown in content2.
    /// </summary>
    private List<Gear> ganList;
    private List<Gear> gouList;
    private List<Gear> erList;
    private List<Gear> piaoList;
    private List<Gear> xianList;
    private List<Gear> otherList;

    /// <summary>
    /// Tutorial data: initialised in OnInti; its isend and id drive the guide mask in OnEnter.
    /// </summary>
    public RookieData rook;

    /// <summary>
    /// Creates the six lists and finds their containers once. ClearAll, BindData and RefreshList
    /// all dereference these fields, so nothing else may run first.
    /// </summary>
    public override void OnInti()
    {
        ganList = new List<Gear>();
        gouList = new List<Gear>();
        erList = new List<Gear>();
        piaoList = new List<Gear>();
        xianList = new List<Gear>();
        otherList = new List<Gear>();

        ganContent = transform.Find("content1/scroll/mak/content/item1/list/mak/content");
        erContent = transform.Find("content1/scroll/mak/content/item2/list/mak/content");
        piaoContent = transform.Find("content1/scroll/mak/content/item3/list/mak/content");
        gouContent = transform.Find("content1/scroll/mak/content/item4/list/mak/content");
        xianContent = transform.Find("content1/scroll/mak/content/item5/list/mak/content");
        otherContent = transform.Find("content2/scroll/mak/content");

        template = transform.Find("content1/scroll/mak/content/item1/list/mak/item");
        // Hidden so the prototype itself never shows; each clone is activated by SetTemplate when
        // it is bound.
        template.gameObject.SetActive(false);

        rook.Init();
    }

    private void ClearAll()
    {
        ganList.Clear();
        gouList.Clear();
        erList.Clear();
        piaoList.Clear();
        xianList.Clear();
        otherList.Clear();
    }

    /// <summary>
    /// Rebuilds every Gear from the table on each entry, so statuses always reflect the current
    /// user data.
    /// </summary>
    private void InitData()
    {
        ClearAll();
        foreach (int key in TableDataMgr.Ins.gearList.Keys)
        {
            var item = TableDataMgr.Ins.gearList[key];

            // int.Parse and float.Parse throw if a cell is not numeric, which aborts the whole
            // rebuild.
            Gear gear = new Gear
            {
                id = int.Parse(item["id"].ToString()),
                name = item["name"].ToString(),
                img = item["img"].ToString(),
                price = int.Parse(item["price"].ToString()),
                type = int.Parse(item["type"].ToString()),
                type_name = item["type_name"].ToString(),
                page = int.Parse(item["page"].ToString()),
                popularity = int.Parse(item["popularity"].ToString()),
                gold_pro_min = int.Parse(item["gold_pro_min"].ToString()),
                guest_cost = int.Parse(item["guest_cost"].ToString()),
                unlock_popularity = int.Parse(item["unlock_popularity"].ToString()),
                unlock_gear_lv = int.Parse(item["unlock_gear_lv"].ToString()),
                value = float.Parse(item["value"].ToString()),
                value_info = item["value_info"].ToString(),
                status = 3,
            };

            // Both thresholds must be met. Example: gearLv 2 and prestige 500 against
            // unlock_gear_lv 2 and unlock_popularity 600 gives status 3.
            if(DataMgr.Ins.UserData.gearLv>= gear.unlock_gear_lv && DataMgr.Ins.UserData.prestige >= gear.unlock_popularity)
            { //未拥有，可购买·
                gear.status = 2;
            }
            else { //未解锁
                gear.status = 3;
            }

            // Ownership is checked last, so an owned id is status 1 even if it would fail the
            // unlock thresholds. The keys are ids as strings.
            if(DataMgr.Ins.UserData.gearIds.ContainsKey( gear.id.ToString()))
            { //已拥有
                gear.status = 1;
            }

            if (gear.type == 1)      { ganList.Add(gear); }
            else if (gear.type == 2) { erList.Add(gear); }
            else if (gear.type == 3) { piaoList.Add(gear); }
            else if (gear.type == 4) { gouList.Add(gear); }
            else if (gear.type == 5) { xianList.Add(gear); }
            else { otherList.Add(gear); }
        }

        SortListByStatus(ganList);
        SortListByStatus(gouList);
        SortListByStatus(erList);
        SortListByStatus(piaoList);
        SortListByStatus(xianList);
        SortListByStatus(otherList);

        BindData(ganContent, ganList, template);
        BindData(gouContent, gouList, template);
        BindData(erContent, erList, template);
        BindData(piaoContent, piaoList, template);
        BindData(xianContent, xianList, template);
        BindData(otherContent, otherList, template);

        SetTabActive();
    }

    private void SetTabActive()
    {
        transform.Find("content1/scroll/mak/content/item1").gameObject.SetActive(ganList.Count > 0);
        transform.Find("content1/scroll/mak/content/item2").gameObject.SetActive(erList.Count > 0);
        transform.Find("content1/scroll/mak/content/item3").gameObject.SetActive(piaoList.Count > 0);
        transform.Find("content1/scroll/mak/content/item4").gameObject.SetActive(gouList.Count > 0);
        transform.Find("content1/scroll/mak/content/item5").gameObject.SetActive(xianList.Count > 0);
    }

    /// <summary>
    /// Ascending sort puts owned (1), then buyable (2), then locked (3). List.Sort is not stable,
    /// so table order within one status is not kept.
    /// </summary>
    private void SortListByStatus(List<Gear> list)
    {
        list.Sort((a, b) => a.status.CompareTo(b.status));
    }

    /// <summary>
    /// Reuses existing child rows before creating new ones. Example: 5 children and 2 gears binds
    /// two rows and hides three; 3 children and 5 gears rebinds three and clones two from the
    /// template. A hidden row becomes visible again when SetTemplate reuses it.
    /// </summary>
    private void BindData(Transform parent, List<Gear> gearList, Transform template)
    {
        if (parent.childCount >= gearList.Count) //已有物品足够多        
        {
            for (int i = 0; i < parent.childCount; i++) //循环遍历已有
            {
                Transform child = parent.GetChild(i);
                if (i < gearList.Count)
                {
                    SetTemplate(child, gearList[i]);
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < gearList.Count; i++) //数据更多
            {
                if (i < parent.childCount)
                {
                    SetTemplate(parent.GetChild(i), gearList[i]);
                }
                else
                {
                    var item = UnityEngine.Object.Instantiate(template.gameObject, parent, false).GetComponent<Transform>();
                    SetTemplate(item, gearList[i]);
                }
            }
        }
    }

    /// <summary>
    /// Re-sorts and rebinds only the bought gear's category, using the same type mapping as
    /// InitData. Any type outside 1–5 goes to otherList.
    /// </summary>
    private void RefreshList(int type)
    {
        if (type == 1)
        {
            SortListByStatus(ganList);
            BindData(ganContent, ganList, template);
        }
        else if (type == 2)
        {
            SortListByStatus(erList);
            BindData(erContent, erList, template);
        }
        else if (type == 3)
        {
            SortListByStatus(piaoList);
            BindData(piaoContent, piaoList, template);
        }
        else if (type == 4)
        {
            SortListByStatus(gouList);
            BindData(gouContent, gouList, template);
        }
        else if (type == 5)
        {
            SortListByStatus(xianList);
            BindData(xianContent, xianList, template);
        }
        else
        {
            SortListByStatus(otherList);
            BindData(otherContent, otherList, template);
        }
    }

    /// <summary>
    /// Only status 1 and 2 rows get this listener; locked rows show a tip instead. The popup has a
    /// header, a prestige row, at most one income row and an unlock-requirement row.
    /// </summary>
    private void OnItemClick(Gear gear) //点击弹出
    {
        var item = TableDataMgr.Ins.gearList[gear.id];
        if (item == null)
        {
            return;
        }

        POPInfo.TopInfo t = new POPInfo.TopInfo();
        t.des = gear.type_name;
        t.name = gear.name;
        t.des_value = gear.value_info;
        Debug.Log(t.des);
        Debug.Log(t.name);
        t.icon = "Res/" + gear.img;

        List<POPInfo.Item> its = new List<POPInfo.Item>();

        POPInfo.Item i = new POPInfo.Item();
        i.isReach = true;
        i.text = "获得声望：       +" + gear.popularity;
        i.coinType = CoinType.ShengWang;
        its.Add(i);

        int min_add_gold = gear.gold_pro_min;
        int pass_add = gear.guest_cost;

        // The per-minute sales row wins. The guest-spend row appears only when gold_pro_min is 0
        // or less and guest_cost is positive.
        if (min_add_gold > 0)
        {
            POPInfo.Item itSell = new POPInfo.Item();
            itSell.isReach = true;

            itSell.text = "每分钟销售收入： +" + min_add_gold;
            itSell.coinType = CoinType.JinBi;
            its.Add(itSell);
        }
        else if (pass_add > 0 )
        {
            POPInfo.Item itAdd = new POPInfo.Item();
            itAdd.isReach = true;
            itAdd.text = "客人消费：      +" + pass_add ;
            itAdd.coinType = CoinType.JinBi;
            its.Add(itAdd);
        }

        POPInfo.Item it = new POPInfo.Item();
        int unlock = gear.unlock_popularity;
        // Both branches use the same text and coin type; only isReach changes, based on whether
        // current prestige meets the unlock value.
        if (DataMgr.Ins.UserData.prestige >= unlock)
        {
            it.isReach = true;
            it.text = "获取需要达到：   " + unlock;
            it.coinType = CoinType.ShengWang;
        }
        else
        {
            it.isReach = false;
            it.text = "获取需要达到：   " + unlock;
            it.coinType = CoinType.ShengWang;
        }
        its.Add(it);

        // Owned gear gets a button with no callback. Otherwise a price button calls BuyGear with
        // this same Gear instance.
        POPInfo.BottomButton b = new POPInfo.BottomButton();
        if (gear.status == 1)
        {
            b.isGet = true;
        }
        else
        {
            b.isGet = false;
            b.coinType = CoinType.JinBi;
            b.text = gear.price + " 购买";
            b.callback = () =>
            {
                BuyGear(gear);
            };
        }

        UIMgr.Ins.OpenUI<POPInfo>(UIForm.POPInfo).InitPopInfo(t, its, b, null);
    }

    /// <summary>
    /// Checks coin first. Example: coin 1000 and price 300 leaves 700, and prestige rises by the
    /// gear's popularity. Other gear's statuses are recomputed only in InitData, so rows unlocked
    /// by the new prestige change on the next entry.
    /// </summary>
    private void BuyGear(Gear gear)
    {
        if (DataMgr.Ins.UserData.coin >= gear.price)
        {
            DataMgr.Ins.UserData.coin -= gear.price;
            DataMgr.Ins.UserData.prestige += gear.popularity;

            // Stores the purchase time, as a timestamp string, under the id string; an existing
            // entry is overwritten.
            if (DataMgr.Ins.UserData.gearIds.ContainsKey("" + gear.id))
            {
                DataMgr.Ins.UserData.gearIds["" + gear.id] = "" + Tools.ToTimestamp(DateTime.Now);
            }
            else
            {
                DataMgr.Ins.UserData.gearIds.Add("" + gear.id, "" + Tools.ToTimestamp(DateTime.Now));
            }

            // The Gear is the same instance held in its category list, so setting status 1 here
            // and re-sorting moves its row into the owned group.
            gear.status = 1;
            RefreshList(gear.type);

            // Type 6 purchases advance QuanTaoZhuangBei; every other type advances CaiDaQiChu, in
            // both the achievement and task managers.
            if (gear.type == 6)
            {
                AchievementMgr.Ins.updatePro(TaskAchievType.QuanTaoZhuangBei, 1);
                TaskMgr.Ins.updatePro(TaskAchievType.QuanTaoZhuangBei, 1);
            }
            else
            {
                AchievementMgr.Ins.updatePro(TaskAchievType.CaiDaQiChu, 1); 
                TaskMgr.Ins.updatePro(TaskAchievType.CaiDaQiChu, 1);
            }


            UIMgr.Ins.CloseUI();
            // Loads the bought gear's sprite into slot 0 of the fly effect before it plays.
            FlyText.Ins.flyTexture[0] = Resources.Load<Sprite>("Res/" + gear.img);
            FlyText.Ins.PlayFly(FlyType.Buy);
        }
        else
        {
            Log.L("jingbibuzu---------------", null);
            UIMgr.Ins.Tips("金币不足", false);
        }
    }

    /// <summary>
    /// Activates the row first, because BindData may hand over a row it hid earlier. The row's
    /// name, icon and price are filled in before the status styling.
    /// </summary>
    private void SetTemplate(Transform tempT, Gear g)
    {
        tempT.gameObject.SetActive(true);
        tempT.Find("name").GetComponent<Text>().text = g.name;
        tempT.Find("icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/" + g.img);
        tempT.Find("icon").GetComponent<Image>().SetNativeSize();
        tempT.Find("price/Text").GetComponent<Text>().text = "" + g.price;

        SetStatus(tempT,g.status);

        // Cleared before adding, so a reused row does not keep click handlers from earlier binds
        // and fire several popups.
        tempT.GetComponent<Button>().onClick.RemoveAllListeners();
        if (g.status == 1)
        {
            tempT.Find("fram").gameObject.SetActive(false);
            tempT.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnItemClick(g);
            });
            tempT.Find("name").GetComponent<Text>().color = nameHadColor;
            tempT.GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_caipukuangyu");
        }
        else if (g.status == 2)
        {
            tempT.Find("fram").gameObject.SetActive(true);
            tempT.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnItemClick(g);
            });
            tempT.Find("name").GetComponent<Text>().color = nameCanBuyColor;
            tempT.GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_caipukuangyu_1");
        }
        else
        {
            tempT.Find("fram").gameObject.SetActive(false);
            tempT.GetComponent<Button>().onClick.AddListener(() =>
            {
                UIMgr.Ins.Tips("未解锁：升级渔具店解锁更多渔具！", false);
            });
            tempT.Find("name").GetComponent<Text>().color = nameNorColor;
            tempT.GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_caipukuangyu_2");
        }
    }

    /// <summary>
    /// Turns all three badges off, then shows exactly one: had for status 1, price for status 2,
    /// nor for anything else.
    /// </summary>
    private void SetStatus(Transform item, int status)
    {
        item.Find("had").gameObject.SetActive(false);
        item.Find("price").gameObject.SetActive(false);
        item.Find("nor").gameObject.SetActive(false);

        if (status == 1)
        {
            item.Find("had").gameObject.SetActive(true);
        }
        else if (status == 2)
        {
            item.Find("price").gameObject.SetActive(true);
        }
        else
        {
            item.Find("nor").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each entry re-reads table and user data. An unfinished tutorial starts after a 0.05-second
    /// timer; when its step id is 1, the callback switches the tog2 toggle on.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        FixedMainTitle.Ins.SetTopType(TitleType.retuen);
        FixedTask.Ins.Hide();
        InitData();

        if (!rook.isend)
        {
            Timer.Start("gearOnce", 0.05f, () => {
                RookieLeader.Ins.ShowMask(rook, rook.id, () => {
                    if(rook.id==1)
                    {
                        transform.Find("togs/tog2").GetComponent<Toggle>().isOn = true;
                    }
                });
            }, false);
        }
    }
    void Update()
    {

    }

    /// <summary>
    /// Converts the number to a string for Enum.Parse, which accepts numeric strings and yields the
    /// UIForm value with that number.
    /// </summary>
    public void ShowUI(int i)
    {
        UIMgr.Ins.OpenUI((UIForm)Enum.Parse(typeof(UIForm), i.ToString()));
    }

    /// <summary>
    /// Per-row view model; status uses 1 owned, 2 buyable, 3 locked.
    /// </summary>
    private class Gear
    {
        public int id;
        public string name;
        public string img;
        public int price;
        public int type;
        public string type_name;
        public int page;
        public int popularity;
        public int gold_pro_min;
        public int guest_cost;
        public int unlock_popularity;
        public int unlock_gear_lv;
        public int status; //1-已拥有，2-可购买，3-未解锁

        public float value; 
        public string value_info ;
    }
}
