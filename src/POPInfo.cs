/*
 * Generic info popup. InitPopInfo fills a header (name, icon, descriptions) and up to three
 * condition rows, each with a reached or not-reached icon and a currency icon. It then shows
 * either a single bottom button or a bottom grid of item clones with its own button. The nested
 * TopInfo, Item, BottomButton and Bottom1 classes carry the content. Grid clones are tracked in
 * itemTmpList and destroyed at the start of each InitPopInfo call. Bottom callbacks run the
 * caller's action and then send "UpdateMsg" so the title bar refreshes currency.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class POPInfo : UIBase
{
    public Button closeBtn;
    public Button buyBtn;
    public Button btn;

    /// <summary>
    /// Grid clones keyed by ThreeType value. Dictionary.Add throws on a duplicate key, so the map
    /// is emptied before each fill.
    /// </summary>
    public Dictionary<int, GameObject> itemTmpList = null;

    public override void OnInti()
    {
        closeBtn.onClick.AddListener(UIMgr.Ins.CloseUI);
        // Overwrites whatever btn held with the background mask's button, so clicking outside also
        // closes.
        btn = transform.Find("mask").GetComponent<Button>();
        btn.onClick.AddListener(UIMgr.Ins.CloseUI);
        itemTmpList = new Dictionary<int, GameObject>();
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Switches the title bar to return-button mode while this popup is open.
        FixedMainTitle.Ins.SetTopType(TitleType.retuen);
        GetComponent<AudioTool>().audioS.Play();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public void getWinTransform()
    {

    }

    public void clearItemList()
    {
        // Unity's null comparison also treats already-destroyed objects as null, so those are
        // skipped.
        foreach (var item in itemTmpList)
        {
            GameObject tmp = item.Value;
            if (tmp != null)
            {
                Destroy(tmp);
            }
        }

        itemTmpList.Clear();
    }

    public void InitPopInfo(TopInfo topinfo, List<Item> itemList, BottomButton bottomButton, Bottom1 bottom1 = null)
    {
        clearItemList();
        Color cTitle = new Color(154 / 255f, 111 / 255f, 75 / 255f);
        Color cNotReach = new Color(226 / 255f, 95 / 255f, 73 / 255f);

        transform.Find("Win/name").GetComponent<Text>().text = topinfo.name;
        transform.Find("Win/img_iconBG/img_icon").GetComponent<Image>().sprite = Resources.Load<Sprite>(topinfo.icon);
        transform.Find("Win/img_iconBG/img_icon").GetComponent<Image>().SetNativeSize();
        transform.Find("Win/des").GetComponent<Text>().text = topinfo.des;

        // The des_1 line appears only for a non-empty des1. Null or "" hides it.
        if (topinfo.des1 != null && topinfo.des1.Length > 0)
        {
            transform.Find("Win/des_1").GetComponent<Text>().text = topinfo.des1;
            transform.Find("Win/des_1").gameObject.SetActive(true);
        }
        else transform.Find("Win/des_1").gameObject.SetActive(false);

        // des_value is hidden only on null, so an empty string still shows an empty line.
        if (topinfo.des_value == null)
        {
            transform.Find("Win/des_value").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("Win/des_value").gameObject.SetActive(true);
            transform.Find("Win/des_value").GetComponent<Text>().text = topinfo.des_value;
        }

        //隐藏三个
        for (int i = 0; i < 3; i++)
        {
            // All three slots item_0..item_2 are hidden first, so a row from an earlier call stays
            // hidden when the new list is shorter.
            string path = "Win/itemGroup/item_" + i;
            transform.Find(path).gameObject.SetActive(false);
        }

        for (int i = 0; i < itemList.Count; i++)
        {
            // At most three rows are filled. With five items only indices 0–2 appear.
            if (i > 2) break;
            Item item = itemList[i];
            //显示一个
            string path = "Win/itemGroup/item_" + i;
            transform.Find(path + "/Text").GetComponent<Text>().text = item.text;
            if (item.isReach)
            {
                transform.Find(path + "/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_gougou");
                transform.Find(path + "/Text").GetComponent<Text>().color = cTitle;
            }
            else
            {
                transform.Find(path + "/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_chacha");
                transform.Find(path + "/Text").GetComponent<Text>().color = cNotReach;
            }

            // ZuanShi and any other type both get img_jinbi. Only ShengWang gets img_gtubiao.
            if (item.coinType == CoinType.ZuanShi)
                transform.Find(path + "/Image_1").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_jinbi");
            else if (item.coinType == CoinType.ShengWang)
                transform.Find(path + "/Image_1").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_gtubiao");
            else transform.Find(path + "/Image_1").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_jinbi");

            transform.Find(path).gameObject.SetActive(true);
        }

        //bottomButon
        if (bottomButton != null)
        {
            // An obtained entry shows the img_huode1 sprite with no listeners, text or currency
            // icon, so clicking does nothing.
            if (bottomButton.isGet)
            {
                transform.Find("Win/bottom_button").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_huode1");
                transform.Find("Win/bottom_button").GetComponent<Button>().onClick.RemoveAllListeners();
                transform.Find("Win/bottom_button/Text").gameObject.SetActive(false);
                transform.Find("Win/bottom_button/Image").gameObject.SetActive(false);
                transform.Find("Win/bottom_1").gameObject.SetActive(false);
                transform.Find("Win/bottom_button").gameObject.SetActive(true);
            }
            else
            {
                transform.Find("Win/bottom_button").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_anniuz");
                transform.Find("Win/bottom_button/Text").gameObject.GetComponent<Text>().text = bottomButton.text;
                // The popup is reused, so old listeners are dropped first. Otherwise callbacks
                // from earlier opens would stack.
                transform.Find("Win/bottom_button").GetComponent<Button>().onClick.RemoveAllListeners();
                transform.Find("Win/bottom_button").GetComponent<Button>().onClick.AddListener(() =>
                {
                    // The caller's action runs before the currency refresh is broadcast.
                    bottomButton.callback();
                    EventMgr.Instance.Send("UpdateMsg");
                });
                if (bottomButton.coinType == CoinType.ZuanShi)
                    transform.Find("Win/bottom_button/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_jinbi");
                else if (bottomButton.coinType == CoinType.ShengWang)
                    transform.Find("Win/bottom_button/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_gtubiao");
                else transform.Find("Win/bottom_button/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_jinbi");

                transform.Find("Win/bottom_button/Text").gameObject.SetActive(true);
                transform.Find("Win/bottom_button/Image").gameObject.SetActive(true);
            }
            // Both branches end with bottom_button visible and bottom_1 hidden.
            transform.Find("Win/bottom_button").GetComponent<Image>().SetNativeSize();
            transform.Find("Win/bottom_1").gameObject.SetActive(false);
            transform.Find("Win/bottom_button").gameObject.SetActive(true);
        }

        if (bottom1 != null)
        {//显示底部格子
            // Bottom1 is handled after BottomButton, so when both are passed, these visibility
            // changes are applied last.
            if (bottom1.isGet)
            {
                transform.Find("Win/bottom_button").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_huode1");
                transform.Find("Win/bottom_button").GetComponent<Button>().onClick.RemoveAllListeners();
                transform.Find("Win/bottom_button/Text").gameObject.SetActive(false);
                transform.Find("Win/bottom_button/Image").gameObject.SetActive(false);
                transform.Find("Win/bottom_1").gameObject.SetActive(false);
                transform.Find("Win/bottom_button").gameObject.SetActive(true);
                transform.Find("Win/bottom_button").GetComponent<Image>().SetNativeSize();
            }
            else
            {
                // Hidden template row. Clones go under its parent, and the template itself is left
                // as is.
                Transform tmp = transform.Find("Win/bottom_1/item_group/item");
                foreach (var i in bottom1.itemGroup)
                {
                    int type = i.Key;
                    int count = i.Value;
                    Sprite sprite = null;
                    // The five ThreeType kinds map to item icons. Other types are skipped and get no clone.
                    switch (type)
                    {
                        case (int)ThreeType.Chao:
                            sprite = Resources.Load<Sprite>("Res/UIBoard/img_xiaochu_chao1");
                            break;
                        case (int)ThreeType.Jian:
                            sprite = Resources.Load<Sprite>("Res/UIBoard/img_xiaochu_jian1");
                            break;
                        case (int)ThreeType.Kao:
                            sprite = Resources.Load<Sprite>("Res/UIBoard/img_xiaochu_kao1");
                            break;
                        case (int)ThreeType.Zha:
                            sprite = Resources.Load<Sprite>("Res/UIBoard/img_xiaochu_za1");
                            break;
                        case (int)ThreeType.Zheng:
                            sprite = Resources.Load<Sprite>("Res/UIBoard/img_xiaochu_zhen1");
                            break;
                    }

                    if (sprite != null)
                    {
                        // One clone per recognised type, with its count shown as e.g. "x3".
                        var tmpItem = Instantiate(tmp.gameObject, tmp.parent);
                        tmpItem.transform.Find("Image").GetComponent<Image>().sprite = sprite;
                        tmpItem.transform.Find("num").GetComponent<Text>().text = "x" + count;
                        tmpItem.SetActive(true);
                        // Recorded so the next InitPopInfo destroys it.
                        itemTmpList.Add(type, tmpItem);
                    }
                    
                    // These lines run once per itemGroup entry, each time leaving one listener and
                    // the same visibility. With an empty itemGroup they never run.
                    transform.Find("Win/bottom_1/img_btn").GetComponent<Button>().onClick.RemoveAllListeners();
                    transform.Find("Win/bottom_1/img_btn").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        bottom1.callback();
                        EventMgr.Instance.Send("UpdateMsg");
                    });
                    transform.Find("Win/bottom_1/img_btn").GetComponent<Image>().SetNativeSize();
                    transform.Find("Win/bottom_button").gameObject.SetActive(false);
                    transform.Find("Win/bottom_1").gameObject.SetActive(true);
                }
            }
        }
    }


    /// <summary>
    /// Header content. Null des1 and des_value hide their lines.
    /// </summary>
    public class TopInfo
    {
        public string name;
        public string icon;
        public string des;
        public string des_value;
        public string des1;
    }

    /// <summary>
    /// One condition row: text, reached flag and currency kind.
    /// </summary>
    public class Item
    {
        public bool isReach;
        public string text;
        public CoinType coinType;
    }

    /// <summary>
    /// Single bottom button. isGet shows the obtained state, otherwise text, currency icon and
    /// callback.
    /// </summary>
    public class BottomButton
    {
        public bool isGet;
        public CoinType coinType;
        public string text;
        public Action callback;
    }

    /// <summary>
    /// Bottom grid. isGet shows the obtained button, otherwise item clones and a button running
    /// callback.
    /// </summary>
    public class Bottom1
    {
        public bool isGet;
        /// <summary>
        /// ThreeType value to item count. Only the five handled types produce a clone.
        /// </summary>
        public Dictionary<int, int> itemGroup;
        public Action callback;
    }
}
