/*
 * Drives the staff screen: a recruit row of face-down cards, a list of owned staff and an info
 * panel for the selected owned staff. Data comes from TableDataMgr rows and DataMgr.Ins.UserData,
 * where staffIds maps each owned staff id (as a string) to its chip count. InitData rebuilds both
 * dictionaries and binds them into content1 and content2 through BindData and SetTemplate, reusing
 * or cloning item objects. A recruit draws a weighted random staff, credits chips or adds the
 * staff, and flips the clicked card in OpenAni. It then starts a 600-second cooldown shown by
 * RecruitTimer, under a daily cap; isRecruitting gates this cycle.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIMainBuilding : UIBase
{
    private Text textTime;
    private Transform template;
    private Transform content1;
    private Transform content2;

    private Transform staffImg;
    private Transform stars;

    private Transform bgInfo;

    /// <summary>
    /// Rows of the staff table keyed by staff id: recruitable staff (from recruitList keys) and
    /// owned staff (from staffIds).
    /// </summary>
    private Dictionary<int, Dictionary<string, object>> staffList;
    private Dictionary<int, Dictionary<string, object>> myStaffList;

    public Button btnReset;
    public Button btnPromotion;
    public Toggle tog;

    /// <summary>
    /// Id of the owned staff shown in the info panel; 0 means none is selected.
    /// </summary>
    int mySelId = 0;
    /// <summary>
    /// Recruit state: 1 ready, 2 while a card is being revealed (clicks ignored), 3 once revealed,
    /// when a card click only asks for a reset.
    /// </summary>
    private int isRecruitting = 1;
    public RookieData rook;
    public override void OnInti()
    {
        staffList = new Dictionary<int, Dictionary<string, object>>();
        myStaffList = new Dictionary<int, Dictionary<string, object>>();
        staffImg = transform.Find("bg/icon");
        bgInfo = transform.Find("img_bg_top/mask/bg_info");
        content1 = transform.Find("content1/list/mak/content");
        content2 = transform.Find("content2/list/mak/content");
        stars = transform.Find("content2/stars");
        stars.gameObject.SetActive(false);
        textTime = transform.Find("content1/time").GetComponent<Text>();
        template = transform.Find("content1/list/mak/item");
        // The template is hidden so it never shows as an entry; BindData clones it for both lists
        // and SetTemplate activates each clone. These lookups must precede InitData, which binds
        // into them.
        template.gameObject.SetActive(false);
        InitData();
        btnReset.onClick.AddListener(() =>
        {
            // After a reveal, reset turns every card face-down and returns to state 1. Otherwise a
            // press only acts when the ad variant (child "2") is showing, playing a reward ad
            // whose callback is WatchAds.
            if(isRecruitting == 3)
            {
                RookieLeader.Ins.ShowMask(rook, 2, () =>
                {

                });
                isRecruitting = 1;
                ResetRecruitList();
            }
            else
            {
                if (btnReset.transform.Find("2").gameObject.activeSelf)
                {
                    CSJMgrAndroid.ins.ShowAd(VideoType.Reward, WatchAds);
                }
            }
            // The button is hidden after each press and comes back in its ad variant only while
            // the last recruit is under 600 seconds old; otherwise RecruitStaff shows it again on
            // the next draw.
            btnReset.gameObject.SetActive(false);
            if (Tools.ToTimestamp(DateTime.Now) - DataMgr.Ins.UserData.lastRecruitTime <= 600)
            {
                btnReset.gameObject.SetActive(true);
                btnReset.transform.Find("2").gameObject.SetActive(true);
                btnReset.transform.Find("1").gameObject.SetActive(false);
            }
        });
        tog.onValueChanged.AddListener(OnTogChanged);
        RecruitTimer();
        staffImg.gameObject.SetActive(false);
        

        rook.Init();

        // ShowMask is called with step 0 here; RecruitStaff passes step 1 and the reset button
        // step 2.
        RookieLeader.Ins.ShowMask(rook, 0, () =>
        {
            
        });
    }

    private void SetTodayNum()
    {
        // Refills the daily count to 5 when the last recruit is at or before today's midnight.
        // Example: a last recruit yesterday at 23:50 is earlier than today's midnight stamp, so
        // the count is refilled; a last time of 0 refills as well.
        if (Tools.ToTimestamp(DateTime.Now.Date) >= DataMgr.Ins.UserData.lastRecruitTime)
        {
            DataMgr.Ins.UserData.tokayRecruitNum = 5;
        }
    }
    private void SetDefault()
    {
        // Selects the first owned staff; child 0 matches the first enumerated entry because
        // BindData fills children in the same enumeration order.
        if (myStaffList.Count > 0 && content2.childCount > 0)
        {
            var dictEnums = myStaffList.GetEnumerator();
            if (dictEnums.MoveNext())
            {
                RemoveSelected(content2);
                SetItemActive(content2.GetChild(0), true);
                OnItemClick(content2.GetChild(0), dictEnums.Current.Value);
            }
        }
    }
    private void testData()
    {
        if (DataMgr.Ins.UserData.staffIds.ContainsKey("201"))
        {
            DataMgr.Ins.UserData.staffIds["201"] = 200;
        }
        if (DataMgr.Ins.UserData.staffIds.ContainsKey("102"))
        {
            DataMgr.Ins.UserData.staffIds["102"] = 200;
        }
        if (DataMgr.Ins.UserData.staffIds.ContainsKey("301"))
        {
            DataMgr.Ins.UserData.staffIds["301"] = 200;
        }
        if (DataMgr.Ins.UserData.staffIds.ContainsKey("401"))
        {
            DataMgr.Ins.UserData.staffIds["401"] = 200;
        }
    }
    private void OnTogChanged(bool isOn)
    {
        // On hides the staff image and stars and slides the info panel out. Off slides it in,
        // turns the cards face-down and returns to state 1. ResetRecruitList hides the staff
        // image, so it is shown again below when a staff is selected.
        if(isOn)
        {
            staffImg.gameObject.SetActive(false);
            stars.gameObject.SetActive(false);
            InfoAni(false);
        }
        else
        {
            InfoAni(true);
            ResetRecruitList();
            isRecruitting = 1;
            if (mySelId > 0)
            {
                staffImg.gameObject.SetActive(true);
                // mySelId must still be a key of staffIds, since SetInfo reads its chip count.
                staffImg.GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/" + TableDataMgr.Ins.staffList[mySelId]["body_image"]);
                SetInfo(TableDataMgr.Ins.staffList[mySelId]);
            }
            else
            {
                staffImg.gameObject.SetActive(false);
                stars.gameObject.SetActive(false);
            }
        }
    }
    private void InfoAni(bool isIn)
    {
        if(isIn == true)
        {
            bgInfo.DOLocalMoveY(39, 0.5f);
        }
        else
        {
            bgInfo.DOLocalMoveY(829, 0.5f);
        }
    }
    private void ClearAll()
    {
        staffList.Clear();
        myStaffList.Clear();
    }

    private void InitData()
    {
        // Rebuilt from the tables on each call, so staffIds changes made elsewhere appear on
        // entry. Each recruitList key and each owned id must exist in staffList, or the lookup
        // throws.
        ClearAll();
        SetTodayNum();
        staffImg.gameObject.SetActive(false);
        foreach (int recruitId in TableDataMgr.Ins.recruitList.Keys)
        {
            var staff = TableDataMgr.Ins.staffList[recruitId];
            staffList.Add(recruitId, staff);
        }

        foreach (string id in DataMgr.Ins.UserData.staffIds.Keys)
        {
            var staffId = int.Parse(id);
            var staff = TableDataMgr.Ins.staffList[staffId];
            myStaffList.Add(staffId, staff);
        }

        // SetTemplate hides every card's "off" cover, so ResetRecruitList must run after binding
        // to turn the recruit cards face-down again.
        BindData(content1, staffList, template, true);
        ResetRecruitList();
        BindData(content2, myStaffList, this.template);
        SetDefault();
    }
    private void RefreshTodayNum()
    {
        var timeStamp = Tools.ToTimestamp(DateTime.Now.Date);
    }
    private void RecruitTimer()
    {
        var nowTime = Tools.ToTimestamp(DateTime.Now);
        
        // With no recruits left today, the countdown text and the button variants are left as they
        // are.
        if(DataMgr.Ins.UserData.tokayRecruitNum <=0)
        {
            return;
        }

        // Cooldown over: hide the countdown and show the normal reset variant (child "1").
        if (nowTime - DataMgr.Ins.UserData.lastRecruitTime > 600)
        {
            textTime.gameObject.SetActive(false);
            btnReset.transform.Find("2").gameObject.SetActive(false);
            btnReset.transform.Find("1").gameObject.SetActive(true);
        }
        else
        {
            textTime.gameObject.SetActive(true);
            // Removing first keeps a single repeating countdown; SetTextTime runs once at once so
            // the text is right before the first one-second tick.
            Timer.Remove("RecruitTimer");
            SetTextTime();
            Timer.Start("RecruitTimer", 1, () =>
            {
                SetTextTime();
            },true);
        }
    }

    private void SetTextTime()
    {
        var nowTime = Tools.ToTimestamp(DateTime.Now);
        // Seconds left of the 600-second cooldown. Example: 125 left gives 2 minutes and 5
        // seconds, shown as "00:02:05" followed by the suffix text.
        var time = DataMgr.Ins.UserData.lastRecruitTime + 600 - nowTime;
        if (time <= 0)
        {
            // At zero the countdown stops its own timer and restores the normal button variant.
            textTime.gameObject.SetActive(false);
            btnReset.transform.Find("2").gameObject.SetActive(false);
            btnReset.transform.Find("1").gameObject.SetActive(true);
            Timer.Remove("RecruitTimer");
        }
        else
        {
            var str = "";
            var min = (int)time / 60;
            var secob = (int)time % 60;
            if (min >= 10)
                str = "00:" + min;
            else
                str = "00:0" + min;
            if (secob >= 10)
                str += ":" + secob;
            else
                str += ":0" + secob;
            str += "后可以再次招聘";
            textTime.text = str;
        }
    }
    private void BindData(Transform parent, Dictionary<int, Dictionary<string, object>> list, Transform template, bool isRecruit = false)
    {
        // With enough items, all are hidden, then the first list.Count are filled in enumeration
        // order and the rest stay hidden. With too few, the existing ones are filled and template
        // clones are added for the rest. Items are not destroyed here.
        if (parent.childCount >= list.Count)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                parent.GetChild(i).gameObject.SetActive(false);
            }
            int numSibling = 0;
            foreach (var staffId in list.Keys)
            {
                var itemClone = parent.GetChild(numSibling);
                SetTemplate(itemClone,list[staffId], isRecruit);
                numSibling++;
                
            }
        }
        else
        {
            var dictEnums = list.GetEnumerator();
            for (int i = 0; i < list.Count; i++)
            {
                if (dictEnums.MoveNext())
                {
                    var staffId = dictEnums.Current.Key;
                    var staff = dictEnums.Current.Value;
                    if (i < parent.childCount)
                    {
                        SetTemplate(parent.GetChild(i), staff, isRecruit);
                    }
                    else
                    {
                        var itemClone = GameObject.Instantiate(template.gameObject, parent, false).GetComponent<Transform>();
                        SetTemplate(itemClone, staff, isRecruit);
                    }
                }
            }
        }
    }

    private void SetTemplate(Transform tempT, Dictionary<string, object> staff, bool isRecruit = false)
    {
        tempT.gameObject.SetActive(true);
        tempT.Find("off").gameObject.SetActive(false);
        tempT.Find("name").GetComponent<Text>().text = staff["name"].ToString();
        tempT.Find("icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/" + staff["body_image"]);
        // Items are reused, so old listeners are cleared before adding the one for the current
        // row.
        tempT.GetComponent<Button>().onClick.RemoveAllListeners();
        if(isRecruit)
        {
            tempT.GetComponent<Button>().onClick.AddListener(() =>
            {
                RecruitStaff(tempT);
            });
        }
        else
        {
            // This is a direct unboxing, so the table must store id as a boxed int; elsewhere the
            // id is parsed from its string form.
            int id = (int)staff["id"];
            // Child "2" marks a staff assigned to one of the four posts (main, gear, hotel,
            // ground); child "1" marks all others.
            if(id == DataMgr.Ins.UserData.mainStaffId
                || id == DataMgr.Ins.UserData.gearStaffId
                || id == DataMgr.Ins.UserData.hotelStaffId
                || id == DataMgr.Ins.UserData.groundStaffId)
            {
                tempT.Find("1").gameObject.SetActive(false);
                tempT.Find("2").gameObject.SetActive(true);
            }
            else
            {
                tempT.Find("1").gameObject.SetActive(true);
                tempT.Find("2").gameObject.SetActive(false);
            }
            
            tempT.GetComponent<Button>().onClick.AddListener(() =>
            {
                RemoveSelected(content2);
                SetItemActive(tempT, true);
                OnItemClick(tempT, staff);
            });
        }
    }

    private void RecruitStaff(Transform tempT)
    {
        if(isRecruitting == 2)
        {
            return;
        }
        if (isRecruitting == 3)
        {
            UIMgr.Ins.Tips("请先重置");
            return;
        }

        var nowTime = Tools.ToTimestamp(DateTime.Now);
        if(DataMgr.Ins.UserData.tokayRecruitNum <= 0)
        {
            UIMgr.Ins.Tips("今日招聘次数用完了");
            return;
        }
        // Within the cooldown the reset button switches to its ad variant and the countdown text
        // is shown as the tip.
        if (nowTime - DataMgr.Ins.UserData.lastRecruitTime <= 600)
        {
            btnReset.gameObject.SetActive(true);
            btnReset.transform.Find("2").gameObject.SetActive(true);
            btnReset.transform.Find("1").gameObject.SetActive(false);
            UIMgr.Ins.Tips(textTime.text);
            return;
        }
        RookieLeader.Ins.ShowMask(rook, 1, () =>
        {

        });

        btnReset.gameObject.SetActive(true);
        btnReset.transform.Find("2").gameObject.SetActive(false);
        btnReset.transform.Find("1").gameObject.SetActive(true);

        // Weighted draw over recruitList: w1 is uniform in 1..total, and the first id whose
        // running sum reaches w1 wins. Example: weights 10, 30, 60 give a total of 100; w1 = 35
        // passes 10, then stops at 40 and picks the second id.
        int weight = 0;
        Dictionary<string, object> dict;
        foreach (var i in TableDataMgr.Ins.recruitList.Keys)
        {
            dict = TableDataMgr.Ins.recruitList[i];
            weight += int.Parse(dict["weight"].ToString());
        }
        var w1 = UnityEngine.Random.Range(1, weight + 1);
        weight = 0;
        int recruitStaffId = 0;//招聘到的员工id

        foreach (var i in TableDataMgr.Ins.recruitList.Keys)
        {
            dict = TableDataMgr.Ins.recruitList[i];
            weight += int.Parse(dict["weight"].ToString());
            if (w1 <= weight)
            {
                recruitStaffId = i;
                break;
            }
        }
        isRecruitting = 2;
        if (recruitStaffId > 0)
        {

            var recruitStaff = TableDataMgr.Ins.staffList[recruitStaffId];
            // A duplicate gains the chips in replace[1]. A new staff whose staff_type matches an
            // owned one gives those chips to the first such owned staff found and is not added.
            // Only a staff of a new type joins staffIds, with 0 chips.
            if (DataMgr.Ins.UserData.staffIds.ContainsKey(recruitStaffId + ""))
            {
                DataMgr.Ins.UserData.staffIds[recruitStaffId + ""] += int.Parse((TableDataMgr.Ins.recruitList[recruitStaffId]["replace"] as string[])[1]);
            }
            else
            {
                bool sameTypeOwned = false;
                Dictionary<string, object> ownedStaff;
                foreach (var i in DataMgr.Ins.UserData.staffIds.Keys)
                {
                    ownedStaff = TableDataMgr.Ins.staffList[int.Parse(i)];
                    if(int.Parse(recruitStaff["staff_type"].ToString()) == int.Parse(ownedStaff["staff_type"].ToString()))
                    {
                        sameTypeOwned = true;
                        DataMgr.Ins.UserData.staffIds[i] += int.Parse((TableDataMgr.Ins.recruitList[recruitStaffId]["replace"] as string[])[1]);
                        break;
                    }
                }
                if(!sameTypeOwned)
                {
                    DataMgr.Ins.UserData.staffIds.Add(recruitStaffId + "", 0);
                    
                }
            }

            // ClearInfo drops the selection, InitData rebinds both lists, and ResetRecruitList
            // turns all cards face-down and hides the staff image until the flip.
            ClearInfo();
            InitData();
            ResetRecruitList();
            staffImg.GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/" + recruitStaff["body_image"]);
            // The clicked card is overwritten with the drawn staff, so it reveals the result
            // whichever card was chosen.
            tempT.gameObject.SetActive(true);
            tempT.Find("name").GetComponent<Text>().text = recruitStaff["name"].ToString();
            tempT.Find("icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/" + recruitStaff["body_image"]);
            // The daily count and the cooldown start change only after a successful draw;
            // RecruitTimer then starts the new countdown.
            DataMgr.Ins.UserData.tokayRecruitNum -= 1;
            DataMgr.Ins.UserData.lastRecruitTime = nowTime;
            OpenAni(tempT);
            RecruitTimer();
        }
    }
    private void WatchAds()
    {
        // Moving the last hire back by the 600-second cooldown allows the next hire at once; the
        // hire keeps its day for SetTodayNum (unless it was in the first ten minutes of the day).
        DataMgr.Ins.UserData.lastRecruitTime -= 600;
        btnReset.transform.Find("2").gameObject.SetActive(false);
        btnReset.transform.Find("1").gameObject.SetActive(true);
    }
    private void OpenAni(Transform tempT)
    {
        // The card turns to 90 degrees, then each 0.3-second tick advances a step. The first shows
        // the staff image, removes the cover and turns back to 0. The second snaps to 0, sets
        // state 3, plays the recruit fly text and stops the timer.
        tempT.DOLocalRotate(new Vector3(0, 90, 0), 0.3f);
        float loop = 0;
        Timer.Start("OpenAni", 0.3f, () =>
        {
            loop++;
            if(loop == 1)
            {
                staffImg.gameObject.SetActive(true);
                tempT.Find("off").gameObject.SetActive(false);
                tempT.DOLocalRotate(new Vector3(0, 0, 0), 0.3f);
            }
            else if(loop >=2)
            {
                isRecruitting = 3;
                tempT.localEulerAngles = new Vector3(0, 0, 0);
                FlyText.Ins.PlayFly(FlyType.Recruit);
                Timer.Remove("OpenAni");
            }
            
        }, true);
    }
    private void OnItemClick(Transform tempT, Dictionary<string, object> staff)
    {
        // curChip and needChip (grow_up[1]) are read once here and used by the promotion listener
        // below. The staff must be owned, since staffIds is indexed by its id.
        mySelId = int.Parse(staff["id"].ToString());
        var curChip = DataMgr.Ins.UserData.staffIds[staff["id"].ToString()];
        int needChip = int.Parse((staff["grow_up"] as string[])[1]);
        
        staffImg.gameObject.SetActive(true);
        staffImg.GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/" + staff["body_image"]);
        SetInfo(staff);

        btnPromotion.onClick.RemoveAllListeners();
        btnPromotion.onClick.AddListener(() =>
        {
            int next_id = int.Parse(staff["next_id"].ToString());
            // A next_id of 0 or less marks the top level.
            if (next_id <= 0)
            {
                UIMgr.Ins.Tips("已升到最高级");
                return;
            }
            if (curChip >= needChip)
            {
                // Promotion replaces the staff id with next_id, also in the post that held it, and
                // carries over the leftover chips. Add throws if next_id is already owned.
                DataMgr.Ins.UserData.staffIds.Add(next_id + "", curChip - needChip);
                DataMgr.Ins.UserData.staffIds.Remove(staff["id"].ToString());
                int oldId = int.Parse(staff["id"].ToString());
                if (DataMgr.Ins.UserData.mainStaffId == oldId) DataMgr.Ins.UserData.mainStaffId = next_id;
                if (DataMgr.Ins.UserData.hotelStaffId == oldId) DataMgr.Ins.UserData.hotelStaffId = next_id;
                if (DataMgr.Ins.UserData.gearStaffId == oldId) DataMgr.Ins.UserData.gearStaffId = next_id;
                if (DataMgr.Ins.UserData.groundStaffId == oldId) DataMgr.Ins.UserData.groundStaffId = next_id;
                // The list entry is swapped for the next level and rebound; SetDefault then
                // selects the first owned staff.
                myStaffList.Remove(int.Parse(staff["id"].ToString()));
                myStaffList.Add(next_id, TableDataMgr.Ins.staffList[next_id]);
                BindData(content2, myStaffList, this.template);
                SetDefault();
                UIMgr.Ins.Tips("升职成功");
            }
            else
            {
                UIMgr.Ins.Tips("升职材料不足");
            }
        });
    }
    /// <summary>
    /// Shows chips as current/needed, e.g. "12/30", together with the row's star count.
    /// </summary>
    private void SetInfo(Dictionary<string, object> staff)
    {
        var curChip = DataMgr.Ins.UserData.staffIds[staff["id"].ToString()];
        int needChip = int.Parse((staff["grow_up"] as string[])[1]);
        bgInfo.Find("name").GetComponent<Text>().text = staff["name"].ToString();
        bgInfo.Find("desc").GetComponent<Text>().text = staff["des"].ToString() + "\n特长：" + staff["specialty"].ToString();
        bgInfo.Find("exp_bg/exp").GetComponent<Text>().text =  curChip + "/" + needChip;
        SetStars (int.Parse(staff["star"].ToString()));
    }
    private void ClearInfo()
    {
        bgInfo.Find("name").GetComponent<Text>().text = "";
        bgInfo.Find("desc").GetComponent<Text>().text = "";
        bgInfo.Find("exp_bg/exp").GetComponent<Text>().text = "0/0";
        mySelId = 0;
        RemoveSelected(content2);
    }
    /// <summary>
    /// Lights the first v star slots; with 5 slots and v = 3, slots 0–2 are on and 3–4 off.
    /// </summary>
    private void SetStars(int v)
    {
        stars.gameObject.SetActive(true);
        for(int i = 0;i< stars.childCount;i++)
        {
            if(i<v)
            {
                stars.GetChild(i).Find("on").gameObject.SetActive(true);
            }
            else
            {
                stars.GetChild(i).Find("on").gameObject.SetActive(false);
            }
        }
    }
    private void ResetRecruitList()
    {
        staffImg.gameObject.SetActive(false);
        for (int i = 0; i < content1.childCount; i++)
        {
            content1.GetChild(i).Find("off").gameObject.SetActive(true);
        }
    }

    private void RemoveSelected(Transform content)
    {
        for (int i = 0; i < content.childCount; i++)
        {
            SetItemActive(content.GetChild(i), false);
        }
    }
    private void SetItemActive(Transform temp, bool active)
    {
        temp.Find("sel").gameObject.SetActive(active);
    }
    /// <summary>
    /// Reloads data on each entry and restarts the countdown that OnExit stops; the reset button
    /// shows its ad variant while the cooldown runs.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        FixedMainTitle.Ins.SetTopType(TitleType.retuen);
        FixedTask.Ins.Hide();
        InitData();
        RecruitTimer();
        if (Tools.ToTimestamp(DateTime.Now) - DataMgr.Ins.UserData.lastRecruitTime <= 600)
        {
            btnReset.gameObject.SetActive(true);
            btnReset.transform.Find("2").gameObject.SetActive(true);
            btnReset.transform.Find("1").gameObject.SetActive(false);
        }
    }

    public override void OnExit()
    {
        base.OnExit();
        // Stops the one-second countdown while the screen is closed.
        Timer.Remove("RecruitTimer");
    }

    private void Update()
    {
        
    }

    public void ShowUI(int i)
    {
        // Enum.Parse accepts a numeric string, so i is taken as the UIForm's underlying value,
        // e.g. 3 opens (UIForm)3.
        UIMgr.Ins.OpenUI((UIForm)Enum.Parse(typeof(UIForm), i + ""));
    }
}
