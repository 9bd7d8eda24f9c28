/*
 * Shows a level-detail panel for one of four buildings (main building, hotel, gear shop, fishing
 * ground). It lists the building's current and next income multiplier, its upgrade requirements
 * and its assigned staff member, and lets the player pay coins to raise its level. InitData picks
 * the building: the main building goes through InitMainData and the other three go through
 * SetData. Both fill the top box, mark each requirement as met or not, then call OnUpClick to
 * rebuild the upgrade button. The fields isMaxLv and canUp are shared state: each init resets
 * them, the checks set or clear them, and the upgrade handler reads them, then re-runs the
 * matching init after a successful upgrade.
 */
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 等级详情（主楼，饭店，渔场，渔具店）
/// </summary>
public class POPManage : UIBase
{
    /// <summary>
    /// Which building the panel shows; NULL is the default value of curType until InitData sets a
    /// real one.
    /// </summary>
    public enum FromType
    {
        NULL,
        Main,
        Hotel,
        GearShop,
        Ground
    }
    /// <summary>
    /// 满级
    /// </summary>
    private bool isMaxLv;

    /// <summary>
    /// Set to true after every successful upgrade; being static, it stays set after this panel
    /// closes.
    /// </summary>
    public static bool beRef;
    public Button btnColse;
    public Button btnUp;
    public Button btnAdd;
    Transform topBox;
    Transform staffBox;
    Transform upBox;
    Transform stars;
    FromType curType;
    public Image result;
    public GameObject result_box;
    public SkeletonGraphic resoutEffect;
    public override void OnInti()
    {
        // These lookups follow the prefab's hierarchy by path; renaming a node in the prefab makes
        // Find return null here.
        topBox = transform.Find("content/top_box");
        staffBox = transform.Find("content/staff_box");
        upBox = transform.Find("content/up_box");
        stars = transform.Find("content/top_box/stars");
        btnColse.onClick.AddListener(UIMgr.Ins.CloseUI);
        btnUp.onClick.AddListener(OnUpGrade);
    }
    public void InitData(FromType type)
    {
        // Stored so OnEnter can refresh the staff section each time the panel is shown again.
        curType = type;
        // Mirrors the panel's type into POPStaff's own enum, so the add-staff button opens the
        // picker for this building.
        POPStaff.FromType fromType = POPStaff.FromType.Main;
        if (type == FromType.Main)
        {
            fromType = POPStaff.FromType.Main;
            InitMainData();
        }
        else if (type == FromType.Hotel)
        {
            fromType = POPStaff.FromType.Hotel;
            InitHotelData();
        }
        else if (type == FromType.GearShop)
        {
            fromType = POPStaff.FromType.GearShop;
            InitGearShopData();
        }
        else if (type == FromType.Ground)
        {
            fromType = POPStaff.FromType.Ground;
            InitGroundData();
        }
        // Listeners are cleared first because InitData can run many times on the same panel;
        // without this, each call would add another handler and one click would open POPStaff
        // several times.
        btnAdd.onClick.RemoveAllListeners();
        btnAdd.onClick.AddListener(() =>
        {
            UIMgr.Ins.OpenUI<POPStaff>(UIForm.POPStaff).SetType(fromType);
        });
        SetStaffInfo(curType);


    }
    void InitGroundData()
    {
        SetData(FromType.Ground, TableDataMgr.Ins.groundList, DataMgr.Ins.UserData.fisheryLv);
    }
    void InitGearShopData()
    {
        SetData(FromType.GearShop, TableDataMgr.Ins.gearshopList, DataMgr.Ins.UserData.gearLv);
    }
    void InitHotelData()
    {
        SetData(FromType.Hotel, TableDataMgr.Ins.hotelList, DataMgr.Ins.UserData.hotelLevel);
    }

    /// <summary>
    /// Shared path for the hotel, gear shop and fishing ground. list is that building's level table
    /// keyed by level, and lv is the player's current level, which must exist as a key or the
    /// lookup throws. For example, at lv 4 with a row for 5, nextAdd becomes row 5's income_per. At
    /// the top level there is no next row, so nextAdd stays -1, which SetTopInfo treats as max
    /// level.
    /// </summary>
    void SetData(FromType type,Dictionary<int, Dictionary<string, object>> list, int lv)
    {

        // Both flags are reset before every refresh; SetTopInfo may then set isMaxLv, and
        // SetCondition may clear canUp.
        isMaxLv = false;
        canUp = true;
        float nextAdd = -1;
        var dic = list[lv];
        if (list.ContainsKey(lv + 1))
        {
            nextAdd = float.Parse(list[lv + 1]["income_per"].ToString());
        }

        SetTopInfo(dic["income_per"].ToString(), nextAdd, dic["unlock_des"].ToString(), dic["des"].ToString(), dic["img"].ToString(), lv);
        SetStars(int.Parse(dic["star"].ToString()));

        // Any non-Main type selects the same layout, so Hotel here serves all three buildings.
        ShowConditions(FromType.Hotel);
        var unlock_main_lv = int.Parse(dic["unlock_main_lv"].ToString());

        var unlock_cost = int.Parse(dic["unlock_cost"].ToString());
        SetCondition(unlock_main_lv, unlock_cost);
        // Must run after SetCondition, because the button's grey state and its handler read canUp
        // as SetCondition left it.
        OnUpClick(type, unlock_cost);
    }

    /// <summary>
    /// Rebuilds the upgrade button for one level: the grey state follows canUp, and the handler
    /// captures this level's unlock_cost. A successful click pays the cost, adds one level and
    /// re-runs the matching init, which calls back here to replace the handler with one for the new
    /// level's cost.
    /// </summary>
    void OnUpClick(FromType type,int unlock_cost)
    {
        SetUpBtn(canUp ? false : true);
        // Clearing first keeps exactly one upgrade handler; otherwise a stale handler holding an
        // older cost would also fire.
        btnUp.onClick.RemoveAllListeners();
        btnUp.onClick.AddListener(() =>
        {
            // The max-level check comes before canUp, so a maxed building shows this tip even if
            // its requirements are met.
            if (isMaxLv)
            {
                UIMgr.Ins.Tips("已到最高等级",false);
                return;
            }
            if (canUp)
            {
                // Coins are taken before the level changes and before the init that follows, so
                // the next level's coin check sees the reduced balance. Example: with 500 coins
                // and a cost of 300, the next check sees 200.
                DataMgr.Ins.UserData.coin -= unlock_cost;
                if (type == FromType.Main)
                {
                    DataMgr.Ins.UserData.mainLv += 1;
                    result_box.transform.Find("name").GetComponent<Text>().text = string.Format("恭喜主楼升到LV.{0}", DataMgr.Ins.UserData.mainLv); 
                    InitMainData();
                }
                else if (type == FromType.Hotel)
                {
                    DataMgr.Ins.UserData.hotelLevel += 1;
                    result_box.transform.Find("name").GetComponent<Text>().text = string.Format("恭喜饭店升到LV.{0}", DataMgr.Ins.UserData.hotelLevel);
                    InitHotelData();
                   
                }
                else if (type == FromType.GearShop)
                {
                    DataMgr.Ins.UserData.gearLv += 1;
                    result_box.transform.Find("name").GetComponent<Text>().text = string.Format("恭喜渔具店升到LV.{0}", DataMgr.Ins.UserData.gearLv);
                    InitGearShopData();
                }
                else if (type == FromType.Ground)
                {
                    DataMgr.Ins.UserData.fisheryLv += 1;
                    result_box.transform.Find("name").GetComponent<Text>().text = string.Format("恭喜渔场升到LV.{0}", DataMgr.Ins.UserData.fisheryLv);
                    InitGroundData();
                }
                // The result popup copies the icon from the top box, which the init above has just
                // reloaded, so it shows the new level's image.
                result_box.SetActive(true);
                resoutEffect.AnimationState.SetAnimation(0, "bao", false);
                resoutEffect.AnimationState.SetAnimation(1, "xuanhuan", true);
                result.sprite = topBox.Find("img_bg/icon").GetComponent<Image>().sprite;
                result.SetNativeSize();
                // Sent after the coin and level changes are made, so any listener reads the
                // updated values.
                EventMgr.Instance.Send("UpdateMsg", null);
                beRef = true;
            }
            else
            {
                UIMgr.Ins.Tips("升级条件不足",false);
            }
        });
    }
    /// <summary>
    /// 设置升级条件
    /// </summary>
    /// <param name="unlock_main_lv">主线等级条件</param>
    /// <param name="unlock_cost">升级需要金币数</param>
    void SetCondition(int unlock_main_lv, int unlock_cost)
    {
        // Shows the required main-building level and the cost. Each requirement has an on child
        // and an off child, and exactly one is made visible. Example: main level 3 against
        // unlock_main_lv 5 shows off and sets canUp to false.
        upBox.Find("row2/item1").GetComponent<Text>().text = "主楼：" + "<color=#1f9170>lv." + unlock_main_lv + "</color>";
        upBox.Find("row2/num1").GetComponent<Text>().text = unlock_cost + "";

        if (DataMgr.Ins.UserData.mainLv >= unlock_main_lv)
        {
            upBox.Find("row2/item1/on").gameObject.SetActive(true);
            upBox.Find("row2/item1/off").gameObject.SetActive(false);
        }
        else
        {
            // canUp is only cleared here, never set back to true, so one failed requirement blocks
            // the upgrade until the next init resets it.
            canUp = false;
            upBox.Find("row2/item1/on").gameObject.SetActive(false);
            upBox.Find("row2/item1/off").gameObject.SetActive(true);
        }

        if (DataMgr.Ins.UserData.coin >= unlock_cost)
        {
            upBox.Find("row2/num1/on").gameObject.SetActive(true);
            upBox.Find("row2/num1/off").gameObject.SetActive(false);
        }
        else
        {
            canUp = false;
            upBox.Find("row2/num1/on").gameObject.SetActive(false);
            upBox.Find("row2/num1/off").gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Whether every upgrade requirement for the current level is met; each init resets it to true
    /// and any failed check clears it.
    /// </summary>
    bool canUp = true;
    /// <summary>
    /// Looks up this building's staff row in staffList by the saved staff id. An id with no row
    /// leaves dic null, which shows the add placeholder and tip instead of the name, specialty and
    /// portrait.
    /// </summary>
    void SetStaffInfo(FromType type)
    {
        Dictionary<string, object> dic = null;
        if (type == FromType.Main)
        {
            if (TableDataMgr.Ins.staffList.ContainsKey(DataMgr.Ins.UserData.mainStaffId))
            {
                dic = TableDataMgr.Ins.staffList[DataMgr.Ins.UserData.mainStaffId];
            }
        }
        else if (type == FromType.Hotel)
        {
            if (TableDataMgr.Ins.staffList.ContainsKey(DataMgr.Ins.UserData.hotelStaffId))
            {
                dic = TableDataMgr.Ins.staffList[DataMgr.Ins.UserData.hotelStaffId];
            }
        }
        else if (type == FromType.GearShop)
        {
            if (TableDataMgr.Ins.staffList.ContainsKey(DataMgr.Ins.UserData.gearStaffId))
            {
                dic = TableDataMgr.Ins.staffList[DataMgr.Ins.UserData.gearStaffId];
            }
        }
        else if (type == FromType.Ground)
        {
            if (TableDataMgr.Ins.staffList.ContainsKey(DataMgr.Ins.UserData.groundStaffId))
            {
                dic = TableDataMgr.Ins.staffList[DataMgr.Ins.UserData.groundStaffId];
            }
        }

        if (dic != null)
        {
            staffBox.Find("icon_bg/icon").gameObject.SetActive(true);
            staffBox.Find("icon_bg/add").gameObject.SetActive(false);
            staffBox.Find("tip").gameObject.SetActive(false);
            staffBox.Find("name").gameObject.SetActive(true);
            staffBox.Find("des").gameObject.SetActive(true);
            staffBox.Find("name").GetComponent<Text>().text = "角色：" + dic["name"].ToString();
            staffBox.Find("des").GetComponent<Text>().text = dic["specialty"].ToString();
            // Sprites load from Resources under Res/, using the table's img value as the path.
            staffBox.Find("icon_bg/icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/" + dic["img"].ToString());
        }
        else
        {
            staffBox.Find("icon_bg/icon").gameObject.SetActive(false);
            staffBox.Find("icon_bg/add").gameObject.SetActive(true);
            staffBox.Find("tip").gameObject.SetActive(true);
            staffBox.Find("name").gameObject.SetActive(false);
            staffBox.Find("des").gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Main-building version of SetData. It hides the star row and checks five requirements: gear
    /// shop, hotel and fishing ground levels, coins and prestige. The button turns on only if all
    /// five are met. The table row for the current mainLv must exist or the lookup throws.
    /// </summary>
    void InitMainData()
    {
        // Stars are shown only for the other buildings; SetStars turns the row back on for them.
        stars.gameObject.SetActive(false);
        var dic = TableDataMgr.Ins.mainList[DataMgr.Ins.UserData.mainLv];
        isMaxLv = false;
        canUp = true;
        float nextAdd = -1;
        // Same max-level rule as SetData: no row for mainLv + 1 leaves nextAdd at -1.
        if (TableDataMgr.Ins.mainList.ContainsKey(DataMgr.Ins.UserData.mainLv+1))
        {
            nextAdd = float.Parse(TableDataMgr.Ins.mainList[DataMgr.Ins.UserData.mainLv + 1]["income_per"].ToString());
        }
        SetTopInfo(dic["income_per"].ToString(), nextAdd, dic["unlock_des"].ToString(), dic["des"].ToString(), dic["img"].ToString(), DataMgr.Ins.UserData.mainLv);
        ShowConditions(FromType.Main);
        var unlock_gear_lv = int.Parse(dic["unlock_gear_lv"].ToString());
        var unlock_hotel_lv = int.Parse(dic["unlock_hotel_lv"].ToString());
        var unlock_ground_lv = int.Parse(dic["unlock_ground_lv"].ToString());
        var unlock_popularity = int.Parse(dic["unlock_popularity"].ToString());
        var unlock_cost = int.Parse(dic["unlock_cost"].ToString());
        upBox.Find("row1/item1").GetComponent<Text>().text = "渔具店：" + "<color=#1f9170>lv." + unlock_gear_lv + "</color>";
        upBox.Find("row1/item2").GetComponent<Text>().text = "饭店：" + "<color=#1f9170>lv." + unlock_hotel_lv + "</color>";
        upBox.Find("row1/item3").GetComponent<Text>().text = "渔场：" + "<color=#1f9170>lv." + unlock_ground_lv + "</color>";
        upBox.Find("row2/num1").GetComponent<Text>().text = unlock_cost + "";
        upBox.Find("row2/num2").GetComponent<Text>().text = unlock_popularity + "";
      
        if (DataMgr.Ins.UserData.gearLv >= unlock_gear_lv)
        {
            upBox.Find("row1/item1/on").gameObject.SetActive(true);
            upBox.Find("row1/item1/off").gameObject.SetActive(false);
        }
        else
        {
            canUp = false;
            upBox.Find("row1/item1/on").gameObject.SetActive(false);
            upBox.Find("row1/item1/off").gameObject.SetActive(true);
        }


        if (DataMgr.Ins.UserData.hotelLevel >= unlock_hotel_lv)
        {
            upBox.Find("row1/item2/on").gameObject.SetActive(true);
            upBox.Find("row1/item2/off").gameObject.SetActive(false);
        }
        else
        {
            canUp = false;
            upBox.Find("row1/item2/on").gameObject.SetActive(false);
            upBox.Find("row1/item2/off").gameObject.SetActive(true);
        }
        if (DataMgr.Ins.UserData.fisheryLv >= unlock_ground_lv)
        {

            upBox.Find("row1/item3/on").gameObject.SetActive(true);
            upBox.Find("row1/item3/off").gameObject.SetActive(false);
        }
        else
        {
            canUp = false;
            upBox.Find("row1/item3/on").gameObject.SetActive(false);
            upBox.Find("row1/item3/off").gameObject.SetActive(true);
        }

        if (DataMgr.Ins.UserData.coin >= unlock_cost)
        {
            upBox.Find("row2/num1/on").gameObject.SetActive(true);
            upBox.Find("row2/num1/off").gameObject.SetActive(false);
        }
        else
        {
            canUp = false;
            upBox.Find("row2/num1/on").gameObject.SetActive(false);
            upBox.Find("row2/num1/off").gameObject.SetActive(true);
        }



        // Prestige is compared against the table's unlock_popularity column.
        if (DataMgr.Ins.UserData.prestige >= unlock_popularity)
        {

            upBox.Find("row2/num2/on").gameObject.SetActive(true);
            upBox.Find("row2/num2/off").gameObject.SetActive(false);
        }
        else
        {
            canUp = false;
            upBox.Find("row2/num2/on").gameObject.SetActive(false);
            upBox.Find("row2/num2/off").gameObject.SetActive(true);
        }

        // Runs last so the button reflects all five checks.
        OnUpClick(FromType.Main, unlock_cost);

    }
    /// <summary>
    /// 设置头部信息（固定信息）
    /// </summary>
    /// <param name="add">当前加成</param>
    /// <param name="nextAdd">下一级加成</param>
    /// <param name="unlock_des">解锁条件</param>
    /// <param name="des">描述</param>
    /// <param name="img">图片路径</param>
    /// <param name="lv">当前等级</param>
    void SetTopInfo(string add, float nextAdd, string unlock_des, string des, string img, int lv)
    {
        // A nextAdd of -1 means there is no next level; any real multiplier, including 0, counts
        // as one. Example: a next income_per of 1.5 shows "x1.5", while -1 hides the arrow and
        // value and sets isMaxLv.
        if (nextAdd >= 0)
        {
            topBox.Find("add/next_add").GetComponent<Text>().text = "x" + nextAdd;
            topBox.Find("add/next_add").gameObject.SetActive(true);
            topBox.Find("add/Image").gameObject.SetActive(true);
        }
        else
        {
            isMaxLv = true;
            topBox.Find("add/next_add").gameObject.SetActive(false);
            topBox.Find("add/Image").gameObject.SetActive(false);
        }
        topBox.Find("add").GetComponent<Text>().text = "加成：x" + add;
        topBox.Find("des").GetComponent<Text>().text = des;
        topBox.Find("unlock").GetComponent<Text>().text = unlock_des;
        topBox.Find("img_bg/lv").GetComponent<Text>().text = "lv." + lv;
        // SetNativeSize after the sprite change resizes the image to the new sprite's pixel size,
        // since icons can differ between levels.
        topBox.Find("img_bg/icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/" + img);
        topBox.Find("img_bg/icon").GetComponent<Image>().SetNativeSize();
    }

    /// <summary>
    /// Switches the requirement rows. Main shows row1 (the three building levels) and the prestige
    /// cell, and hides the main-level cell; every other type shows only the main-level and coin
    /// cells.
    /// </summary>
    void ShowConditions(FromType type)
    {
        if (type == FromType.Main)
        {
            upBox.Find("row1").gameObject.SetActive(true);
            upBox.Find("row2/item1").gameObject.SetActive(false);
            upBox.Find("row2/num2").gameObject.SetActive(true);
        }
        else
        {
            upBox.Find("row1").gameObject.SetActive(false);
            upBox.Find("row2/item1").gameObject.SetActive(true);
            upBox.Find("row2/num2").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Lights the first v star children and dims the rest. Example: with five stars and v = 3,
    /// children 0 to 2 show on and 3 to 4 hide it. A v of 0 or below lights none, and a v above the
    /// child count lights all.
    /// </summary>
    void SetStars(int v)
    {
        stars.gameObject.SetActive(true);
        for (int i = 0; i < stars.childCount; i++)
        {
            if (i < v)
            {
                stars.GetChild(i).Find("on").gameObject.SetActive(true);
            }
            else
            {
                stars.GetChild(i).Find("on").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// isGrey true shows the off overlay and off label; the caller passes true when canUp is false.
    /// </summary>
    void SetUpBtn(bool isGrey)
    {
        
        btnUp.transform.Find("off").gameObject.SetActive(isGrey);
        btnUp.transform.Find("text_off").gameObject.SetActive(isGrey);
        btnUp.transform.Find("text_on").gameObject.SetActive(!isGrey);
    }

    void OnUpGrade()
    {

    }

    /// <summary>
    /// Plays the panel's sound and refreshes the staff section each time the panel is shown, so a
    /// staff change made elsewhere appears. Before InitData has run, curType is NULL and the
    /// refresh is skipped.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        
        transform.GetComponent<AudioTool>().audioS.Play();
        if (curType != FromType.NULL)
        {
            SetStaffInfo(curType);
        }
    }

}
