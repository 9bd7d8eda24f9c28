/*
 * Drives the main map screen: it shows building levels, the income badges over the restaurant,
 * gear shop and fishing ground, and the coin piles that visitors leave at buildings. OnInti caches
 * the scene transforms and wires the coin-pile buttons, and Start, which relies on those cached
 * fields, wires the building menus, loads path nodes from the table into PathManager and hands
 * character templates to PlayerManeger. Income lives in DataMgr.Ins.UserData under the
 * building-name keys, and a timer adds to it each time it fires. Update polls flags that other
 * code sets, POPManage.beRef and PlayerManeger's coin-refresh flag, then redraws levels or coin
 * piles and clears the flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ByteDance.Union;

public class UIGameMain : UIBase
{
    /// <summary>
    /// 文本列表
    /// </summary>
    public List<Text> lvList;
    public const string HOTEL_NAME = "hotel";//饭店
    public const string GROUND_NAME = "ground";//渔场
    public const string GEAR_NAME = "gear";//渔具店
    /// <summary>
    /// Income badge templates, one per earning building, each holding a text_num label and an
    /// img_jinbi icon; showShouyi writes them and ClickShouyi collects from them.
    /// </summary>
    public Transform hotelShouyiTmp;
    public Transform gearShouyiTmp;
    public Transform groundShouyiTmp;
    private Transform coinFlyTmp;
    private Transform coinFlyNum;
    private Transform hotelJinbiTmp;
    private Transform yujuJinbiTmp;
    private Transform yuchangJinbiTmp;
    /// <summary>
    /// Maps a path node id to its building's coin-pile group; the same ids 81, 82 and 84 key
    /// PlayerManeger's per-building coin map, which Update reads.
    /// </summary>
    private Dictionary<int, Transform> jinbiNodeTMP;
    private Transform taskTmp;
    private Text houseLevelText;
    private Text hotelLevelText;
    private Text yujuLevelText;
    private Text yuchangLevelText;
    /// <summary>
    /// 跳转按钮模板
    /// </summary>
    private Transform houseBtnTmp;
    private Transform hotelBtnTmp;
    private Transform yujuBtnTmp;
    private Transform yuchangBtnTmp;
    private Transform closeBtnTmp;

    /// <summary>
    /// Runs before Start: Start and the click handlers use the transforms found here, so a renamed
    /// child in the prefab surfaces later as a NullReferenceException.
    /// </summary>
    public override void OnInti()
    {
        hotelShouyiTmp = transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_eat_shop/img_name/obj_shouyi");
        gearShouyiTmp = transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_yuju_shop/img_name/obj_shouyi");
        groundShouyiTmp = transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_yuchang/img_name/obj_shouyi");
        coinFlyTmp = transform.Find("ScrollView/Viewport/Content/obj_coin_fly/img_coin_fly");
        coinFlyNum = transform.Find("ScrollView/Viewport/Content/obj_coin_fly/coin_num");
        hotelJinbiTmp = transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_eat_shop/jinbi_group");
        yujuJinbiTmp = transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_yuju_shop/jinbi_group");
        yuchangJinbiTmp = transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_yuchang/jinbi_group");
        houseLevelText = transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_house/jindu/level").GetComponent<Text>();
        hotelLevelText = transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_eat_shop/jindu/level").GetComponent<Text>();
        yujuLevelText = transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_yuju_shop/jindu/level").GetComponent<Text>();
        yuchangLevelText = transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_yuchang/jindu/level").GetComponent<Text>();
        houseBtnTmp = transform.Find("ScrollView/Viewport/Content/obj_btn/btn_enter/btn_house");
        hotelBtnTmp = transform.Find("ScrollView/Viewport/Content/obj_btn/btn_enter/btn_eat_shop");
        yujuBtnTmp = transform.Find("ScrollView/Viewport/Content/obj_btn/btn_enter/btn_yuju_shop");
        yuchangBtnTmp = transform.Find("ScrollView/Viewport/Content/obj_btn/btn_enter/btn_yuchang");
        closeBtnTmp = transform.Find("ScrollView/Viewport/Content/obj_btn/btn_close");
        // Each coin pile passes its own node id, which has to match the id PlayerManeger stores
        // that building's coins under.
        hotelJinbiTmp.GetComponent<Button>().onClick.AddListener(() =>
        {
            PickUpJinbi(hotelJinbiTmp, 81);
        });
        yujuJinbiTmp.GetComponent<Button>().onClick.AddListener(() =>
        {
            PickUpJinbi(yujuJinbiTmp, 82);
        });
        yuchangJinbiTmp.GetComponent<Button>().onClick.AddListener(() =>
        {
            PickUpJinbi(yuchangJinbiTmp, 84);
        });

        jinbiNodeTMP = new Dictionary<int, Transform>();
        jinbiNodeTMP.Add(81, hotelJinbiTmp);
        jinbiNodeTMP.Add(82, yujuJinbiTmp);
        jinbiNodeTMP.Add(84, yuchangJinbiTmp);
        // Requests a rewarded vertical video ad here so one is loaded before any screen asks to
        // play it.
        CSJMgrAndroid.ins.LoadAd(VideoType.Reward, null, "test", PlayingTime.Manual, AdOrientation.Vertical);
    }
    public void Start()
    {
        // Tapping a building shows that building's action menu together with the shared close
        // button; the close button hides all four menus, so only one needs to be open.
        transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_house/obj_bt").GetComponent<Button>().onClick.AddListener(() =>
        {
            houseBtnTmp.gameObject.SetActive(true);
            closeBtnTmp.gameObject.SetActive(true);
        });
        transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_eat_shop/obj_bt").GetComponent<Button>().onClick.AddListener(() =>
        {

            hotelBtnTmp.gameObject.SetActive(true);
            closeBtnTmp.gameObject.SetActive(true);
        });
        transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_yuju_shop/obj_bt").GetComponent<Button>().onClick.AddListener(() =>
        {
            yujuBtnTmp.gameObject.SetActive(true);
            closeBtnTmp.gameObject.SetActive(true);
        });
        transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_yuchang/obj_bt").GetComponent<Button>().onClick.AddListener(() =>
        {
            yuchangBtnTmp.gameObject.SetActive(true);
            closeBtnTmp.gameObject.SetActive(true);
        });
        // btn_sc opens the building's own screen and btn_sj opens the upgrade popup; each handler
        // first hides the menu it came from.
        houseBtnTmp.Find("btn_sc").GetComponent<Button>().onClick.AddListener(ShowUIMainBuilding);
        hotelBtnTmp.Find("btn_sc").GetComponent<Button>().onClick.AddListener(ShowUIKitchen);
        yujuBtnTmp.Find("btn_sc").GetComponent<Button>().onClick.AddListener(ShowUIFishingGear);
        yuchangBtnTmp.Find("btn_sc").GetComponent<Button>().onClick.AddListener(ShowUIFishingGround);

        houseBtnTmp.Find("btn_sj").GetComponent<Button>().onClick.AddListener(ShowMainSJ);
        hotelBtnTmp.Find("btn_sj").GetComponent<Button>().onClick.AddListener(ShowKitchenSJ);
        yujuBtnTmp.Find("btn_sj").GetComponent<Button>().onClick.AddListener(ShowFishingGearSJ);
        yuchangBtnTmp.Find("btn_sj").GetComponent<Button>().onClick.AddListener(ShowFishingGroundSJ);

        closeBtnTmp.GetComponent<Button>().onClick.AddListener(() =>
        {
            houseBtnTmp.gameObject.SetActive(false);
            hotelBtnTmp.gameObject.SetActive(false);
            yujuBtnTmp.gameObject.SetActive(false);
            yuchangBtnTmp.gameObject.SetActive(false);
            closeBtnTmp.gameObject.SetActive(false);
        });
        #region 建筑收益设置
        Transform bgList = transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group");
        for (int i = 0; i < bgList.childCount; i++)
        {
            Transform child = bgList.GetChild(i);
            // Only children that have an img_name/obj_shouyi badge get a collect handler, so
            // buildings with no badge are skipped.
            if (null != child.Find("img_name/obj_shouyi"))
            {
                Transform shouyi = child.Find("img_name/obj_shouyi");
                shouyi.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // Plays the coin sound from the jinbiR child before collecting; the lambda
                    // captures this iteration's shouyi, so each badge collects its own income.
                    transform.Find("jinbiR").GetComponent<AudioSource>().Play();
                    ClickShouyi(shouyi);
                });
                // Pulses the coin icon: each axis eases to 0.9 over 0.4 seconds, and with loop
                // count -1 and Yoyo it swings back and forth with no end.
                Tween t=shouyi.Find("img_jinbi").transform.DOScaleX(0.9f, 0.4f);
                Tween t2=shouyi.Find("img_jinbi").transform.DOScaleY(0.9f, 0.4f);
                t.SetLoops(-1, LoopType.Yoyo);
                t2.SetLoops(-1, LoopType.Yoyo);  
            }
 
        }
        #endregion

        #region 位置初始化
        Dictionary<int, Dictionary<string, object>> pathNodeDict = TableDataMgr.Ins.getAllPathNode();
        foreach (KeyValuePair<int, Dictionary<string, object>> kvp in pathNodeDict)
        {
            Dictionary<string, object> data = kvp.Value;
            // Every column is read through ToString and int.Parse, so a missing key or non-numeric
            // cell throws and stops the rest of Start.
            int id = int.Parse(data["id"].ToString());
            string name = data["name"].ToString();
            int type =int.Parse(data["type"].ToString());
            string relation_node = data["relation_node"].ToString();
            int jinbi_pos_id = int.Parse(data["jinbi_pos_id"].ToString());
            List<int> nodeID=new List<int>();   
            // relation_node lists neighbour ids separated by '|'; for example "3|5" gives nodeID
            // [3, 5].
            string[] strs = relation_node.Split('|');
            for(int i = 0; i < strs.Length; i++)
            {
                nodeID.Add(int.Parse(strs[i]));
            }

            // A node's position is the local position of the path_point child that has the node's
            // name, so every table name needs a matching child there.
            Vector2 point =(Vector2) transform.Find("ScrollView/Viewport/Content/img_bg/path_point/" + name).localPosition;


            PathNode pathNode = new PathNode(id, name, point, (NodeType)type, nodeID,(JinbiNodePosID)jinbi_pos_id);
            PathManager.Ins.AddNode(pathNode);
        } 
        #endregion
        // Each child of obj_player_list becomes a visitor template for PlayerManeger to spawn
        // from.
        Transform visitorTmpPos =transform.Find("ScrollView/Viewport/Content/obj_player_list");
        for (int i=0;i< visitorTmpPos.childCount; i++)
        {
            PlayerManeger.Ins.AddVisitorTmpList(visitorTmpPos.GetChild(i));
        }
        Transform daoyouTmpPos = transform.Find("ScrollView/Viewport/Content/daoyou");
        Transform popTmpPos = transform.Find("pop");
        PlayerManeger.Ins.AddGuideTmpList(daoyouTmpPos, popTmpPos);

        Transform shangRenPos = transform.Find("ScrollView/Viewport/Content/obj_npc_list/shangren");
        Transform qiGaiPos = transform.Find("ScrollView/Viewport/Content/obj_npc_list/qigai");
        Transform chuanDanPos = transform.Find("ScrollView/Viewport/Content/obj_npc_list/chuandan");
        PlayerManeger.Ins.SetShangRenTsf(shangRenPos);
        PlayerManeger.Ins.SetQiGaiTsf(qiGaiPos);
        PlayerManeger.Ins.SetChuanDanTsf(chuanDanPos);


        // Shows stored income and starts the per-minute income timer.
        updateOnlineIncome();
        // isLogin is cleared after the check, so the offline reward popup appears at most once per
        // login and only when the reward is positive.
        if (UIMgr.Ins.isLogin)
        {
            long coin = DataMgr.Ins.GetOutLineReward();
            if (coin > 0)
            {
                  UIMgr.Ins.OpenUI<PopOutLineReward>(UIForm.PopOutLineReward).InitCoin(coin);
            }
            UIMgr.Ins.isLogin = false;
        } 

    }
    /// <summary>
    /// Writes the amount into the badge and shows it with the first background when the amount is
    /// positive; at zero or below the badge is hidden and the text still holds the number.
    /// </summary>
    public void showShouyi(Transform tmp, int incomeCoin)
    {
        tmp.Find("text_num").GetComponent<Text>().text = incomeCoin.ToString();

        if (incomeCoin > 0)
        {
            tmp.gameObject.SetActive(true);
            tmp.Find("obj_img_bg/img_bg_jinbi_0").gameObject.SetActive(true);
            tmp.Find("obj_img_bg/img_bg_jinbi_1").gameObject.SetActive(false);
        }
        else
        {
            tmp.gameObject.SetActive(false);
        }

    }
    /// <summary>
    /// Shows each building's saved income once, then registers the min_income timer with a
    /// 60-second interval.
    /// </summary>
    public void updateOnlineIncome()
    {
        //饭店
        int hoteIncome = DataMgr.Ins.UserData.getBuildIncome(HOTEL_NAME);
        int groundIncome = DataMgr.Ins.UserData.getBuildIncome(GROUND_NAME);
        int gearIncome = DataMgr.Ins.UserData.getBuildIncome(GEAR_NAME);

        // Badges are only touched for positive income, so a zero-income badge keeps whatever
        // visibility the prefab gave it.
        if (hoteIncome > 0)
        {
            showShouyi(hotelShouyiTmp, hoteIncome);
        }
        if (groundIncome > 0)
        {
            showShouyi(groundShouyiTmp, groundIncome);
        }
        if (gearIncome > 0)
        {
            showShouyi(gearShouyiTmp, gearIncome);
        }
        // Each time it fires, every building with a positive per-minute profit has that profit
        // added to its saved income and its badge redrawn; for example saved 120 plus profit 30
        // stores and shows 150.
        Timer.Start("min_income", 60f, () => {
            int hotelProfit= DataMgr.Ins.UserData.GetHotelMinPofit();
            if(hotelProfit > 0)
            {

                int income = DataMgr.Ins.UserData.getBuildIncome(HOTEL_NAME);
                income += hotelProfit;
                DataMgr.Ins.UserData.setBuildIncome(HOTEL_NAME, income);
                showShouyi(hotelShouyiTmp, income);
            }
            int groundProfit = DataMgr.Ins.UserData.GetGroundlMinPofit();
            if (groundProfit > 0)
            {

                int income = DataMgr.Ins.UserData.getBuildIncome(GROUND_NAME);
                income += groundProfit;
                DataMgr.Ins.UserData.setBuildIncome(GROUND_NAME, income);
                showShouyi(groundShouyiTmp, income);
            }
            int gearProfit= DataMgr.Ins.UserData.GetFishingGearMinPofit();
            if (gearProfit > 0)
            {

                int income = DataMgr.Ins.UserData.getBuildIncome(GEAR_NAME);
                income += gearProfit;
                DataMgr.Ins.UserData.setBuildIncome(GEAR_NAME, income);
                showShouyi(gearShouyiTmp, income);
            }

        },true);


    }

    /// <summary>
    /// Polls flags that other code raises. A raised POPManage.beRef triggers a level refresh, and
    /// PlayerManeger is ticked from here each frame.
    /// </summary>
    public void Update()
    {
        if (POPManage.beRef)
        {
            POPManage.beRef = false;

            RefLv();
        } 
        PlayerManeger.Ins.Update();
        // Coin piles are redrawn only when PlayerManeger reports a change, and the flag is cleared
        // afterwards so the loop doesn't run every frame.
        if (PlayerManeger.Ins.getBRefreshJinbiNode())
        {
            foreach (KeyValuePair<int, int> kvp in PlayerManeger.Ins.getJianzhuJinbiMap())
            {
                // Map entries with no pile group on this screen are ignored.
                if (jinbiNodeTMP.ContainsKey(kvp.Key))
                {
                    Transform tmp = jinbiNodeTMP[kvp.Key];
                    tmp.Find("coin").GetComponent<Text>().text = kvp.Value.ToString();
                    // The pile size follows the amount: 0 or less shows no icons, 1–100 one,
                    // 101–200 two, 201–300 three, above 300 all four. For example 150 fails the
                    // second branch (it is above 100) and passes the third, so jinbi3 and jinbi4
                    // show.
                    if (kvp.Value <= 0)
                    {
                        tmp.Find("jinbi1").gameObject.SetActive(false);
                        tmp.Find("jinbi2").gameObject.SetActive(false);
                        tmp.Find("jinbi3").gameObject.SetActive(false);
                        tmp.Find("jinbi4").gameObject.SetActive(false);
                    }
                    else if (kvp.Value > 0 && kvp.Value <= 100)
                    {
                        tmp.Find("jinbi1").gameObject.SetActive(false);
                        tmp.Find("jinbi2").gameObject.SetActive(false);
                        tmp.Find("jinbi3").gameObject.SetActive(false);
                        tmp.Find("jinbi4").gameObject.SetActive(true);
                    }
                    else if (kvp.Value > 10 && kvp.Value <= 200)
                    {
                        tmp.Find("jinbi1").gameObject.SetActive(false);
                        tmp.Find("jinbi2").gameObject.SetActive(false);
                        tmp.Find("jinbi3").gameObject.SetActive(true);
                        tmp.Find("jinbi4").gameObject.SetActive(true);
                    }
                    else if (kvp.Value > 20 && kvp.Value <= 300)
                    {
                        tmp.Find("jinbi1").gameObject.SetActive(false);
                        tmp.Find("jinbi2").gameObject.SetActive(true);
                        tmp.Find("jinbi3").gameObject.SetActive(true);
                        tmp.Find("jinbi4").gameObject.SetActive(true);
                    }
                    else
                    {
                        tmp.Find("jinbi1").gameObject.SetActive(true);
                        tmp.Find("jinbi2").gameObject.SetActive(true);
                        tmp.Find("jinbi3").gameObject.SetActive(true);
                        tmp.Find("jinbi4").gameObject.SetActive(true);
                    }
                }
            }
            // Cleared only after every entry is drawn; a change PlayerManeger reports during this
            // frame is picked up on the next raised flag.
            PlayerManeger.Ins.setBRefreshJinbiNode(false);
        }
    }
    /// <summary>
    /// Sets the title bar to title only, opens the fixed task panel unless the player is still a
    /// rookie, then redraws levels.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();

        FixedMainTitle.Ins.SetTopType(TitleType.OnlyTitle);

        if (!DataMgr.Ins.UserData.rookie)
        {
            UIMgr.Ins.OpenUI(UIForm.FixedTask);
            FixedTask.Ins.Show();
        }

        RefLv();



    }

    public override void OnExit()
    {
        base.OnExit();

        
       // Stops any coroutines started on this component when the screen is left; the income timer
       // is not a coroutine here and is not stopped by this call.
       StopAllCoroutines();
    }

    /// <summary>
    /// The four Show* openers each hide their own building menu and the close button, then open the
    /// matching building screen.
    /// </summary>
    public void ShowUIMainBuilding()
    {
        houseBtnTmp.gameObject.SetActive(false);
        closeBtnTmp.gameObject.SetActive(false);
        UIMgr.Ins.OpenUI(UIForm.UIMainBuilding);
    }
    public void ShowUIKitchen()
    {
        hotelBtnTmp.gameObject.SetActive(false);
        closeBtnTmp.gameObject.SetActive(false);
        UIMgr.Ins.OpenUI(UIForm.UIKitchen);
    }
    public void ShowUIFishingGear()
    {
        yujuBtnTmp.gameObject.SetActive(false);
        closeBtnTmp.gameObject.SetActive(false);
        UIMgr.Ins.OpenUI(UIForm.UIFishingGear);
    }
    public void ShowUIFishingGround()
    {
        yuchangBtnTmp.gameObject.SetActive(false);
        closeBtnTmp.gameObject.SetActive(false);
        UIMgr.Ins.OpenUI(UIForm.UIFishingGround);
    }
    /// <summary>
    /// The four *SJ handlers each hide their menu, open the upgrade popup with the source
    /// building's FromType and record a MAIDIAN_MAIN_MANAGE event whose JSON payload names the
    /// building.
    /// </summary>
    public void ShowMainSJ()
    {
        houseBtnTmp.gameObject.SetActive(false);
        closeBtnTmp.gameObject.SetActive(false);

        ShowPOPManage(POPManage.FromType.Main);
        TreasureMap.Ins.SetPoint(Const.MAIDIAN_MAIN_MANAGE, "{\"manage_name\":\"zhulou\"}", 0);

    }
    public void ShowKitchenSJ()
    {
        hotelBtnTmp.gameObject.SetActive(false);
        closeBtnTmp.gameObject.SetActive(false);
        ShowPOPManage(POPManage.FromType.Hotel);
        TreasureMap.Ins.SetPoint(Const.MAIDIAN_MAIN_MANAGE, "{\"manage_name\":\"canting\"}", 0);

    }
    public void ShowFishingGearSJ()
    {
        yujuBtnTmp.gameObject.SetActive(false);
        closeBtnTmp.gameObject.SetActive(false);

        ShowPOPManage(POPManage.FromType.GearShop);
        TreasureMap.Ins.SetPoint(Const.MAIDIAN_MAIN_MANAGE, "{\"manage_name\":\"yujudian\"}", 0);

    }
    public void ShowFishingGroundSJ()
    {
        yuchangBtnTmp.gameObject.SetActive(false);
        closeBtnTmp.gameObject.SetActive(false);
        ShowPOPManage(POPManage.FromType.Ground);
        TreasureMap.Ins.SetPoint(Const.MAIDIAN_MAIN_MANAGE, "{\"manage_name\":\"yuchang\"}", 0);

    }
    /// <summary>
    /// Opens the POPManage form and passes it the building type it was opened from.
    /// </summary>
    public void ShowPOPManage(POPManage.FromType type)
    {
        UIMgr.Ins.OpenUI<POPManage>(UIForm.POPManage).InitData(type);
    }
    /// <summary>
    /// Collects a badge's income. The building key comes from the sibling bulid_name label, so that
    /// label's text has to equal the key used with getBuildIncome, such as hotel.
    /// </summary>
    public void ClickShouyi(Transform shouyi)
    {
        string bulidName = shouyi.parent.Find("bulid_name").GetComponent<Text>().text;

        // Saved income is zeroed and the badge hidden before the coin animation starts, so a
        // second tap has nothing to collect.
        DataMgr.Ins.UserData.setBuildIncome(bulidName, 0);
        shouyi.gameObject.SetActive(false);
 
        // The amount is parsed from the badge text that showShouyi wrote from an int, so it parses
        // cleanly unless the text is changed elsewhere.
        int goldNum = int.Parse(shouyi.Find("text_num").GetComponent<Text>().text);

        // After the coin animation the callback hides the badge again and resets its text to "0".
        FlyCoin.Ins.flyCoin(shouyi.position, goldNum, () =>
         {
             shouyi.gameObject.SetActive(false);
             shouyi.Find("text_num").GetComponent<Text>().text = "0";
         });
        // Adds the amount now in the badge text to the player's coin, and UpdateMsg tells
        // listeners to refresh the coin display.
        DataMgr.Ins.UserData.coin += int.Parse(shouyi.Find("text_num").GetComponent<Text>().text);
        EventMgr.Instance.Send("UpdateMsg", null);
    }

    /// <summary>
    /// 拾捡金币
    /// </summary>
    private void PickUpJinbi(Transform tmp,int nodeId)
    {
        // Reads the building's pending coins from PlayerManeger; an empty pile returns early, so
        // it plays no animation and adds no achievement or task progress.
        int coinNum = PlayerManeger.Ins.getJianzhuJinbi(nodeId);
        if (coinNum <= 0)
        {
            return;
        }
        FlyCoin.Ins.flyCoin(tmp.position, coinNum,null);
        DataMgr.Ins.UserData.coin += coinNum;
        EventMgr.Instance.Send("UpdateMsg", null);
        // Zeroes the pile after the coins are credited; PlayerManeger's coin map is what Update
        // draws the pile icons from.
        PlayerManeger.Ins.zeroJianzhuJinbi(nodeId);
        // Each successful pickup adds 1 progress to the WeiLiShiTu achievement and to the matching
        // task.
        AchievementMgr.Ins.updatePro(global::TaskAchievType.WeiLiShiTu, 1);
        TaskMgr.Ins.updatePro (global::TaskAchievType.WeiLiShiTu,1 );
    }
    /// <summary>
    /// Copies levels into lvList and the building labels. lvList needs at least five entries, since
    /// indices 0, 1, 2 and 4 are written and index 3 is left alone.
    /// </summary>
    public void RefLv()
    {
        lvList[0].text = DataMgr.Ins.UserData.mainLv.ToString();
        lvList[1].text = DataMgr.Ins.UserData.hotelLevel.ToString();
        lvList[2].text = DataMgr.Ins.UserData.gearLv.ToString();
        lvList[4].text = DataMgr.Ins.UserData.fisheryLv.ToString();

        // The building labels are built from the lvList text just written, so both always show the
        // same level, e.g. "LV.3".
        houseLevelText.text = "LV." + lvList[0].text;
        hotelLevelText.text = "LV." + lvList[1].text;
        yujuLevelText.text = "LV." + lvList[2].text;
        yuchangLevelText.text = "LV." + lvList[4].text;
        // From level 3 the house, restaurant and gear shop switch to their upgraded sprites from
        // Resources; the fishing ground sprite never changes here.
        if (DataMgr.Ins.UserData.mainLv >= 3)
            transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_house").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_zhulou_2");
        if (DataMgr.Ins.UserData.hotelLevel >= 3)
            transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_eat_shop").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_chanting_2");
        if (DataMgr.Ins.UserData.gearLv >= 3)
            transform.Find("ScrollView/Viewport/Content/img_bg/img_bg_group/img_yuju_shop").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_yujidian_2");
    }
    private void getOutLineReward()
    {
        
    }
  
}
