/*
 * Runs a kitchen screen with two tabs: a cooking tab that rolls up to three recipes from the
 * player's unlocked ones, and a recipe book tab that lists every recipe as unlocked, buyable or
 * locked. RandFoodList fills three index-aligned collections of fish and food ids.
 * RefreshUserCookFoodList and RefreshUserFish then draw the recipe slots and one draggable card
 * per owned fish from those collections. A five-minute countdown in Update, or a rewarded ad,
 * re-rolls them. Dropping a fish card on the pot sells the whole stack for coins, and buying a
 * recipe spends minigame cooking points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;
public class UIKitchen : UIBase
{
    /// <summary>
    /// Countdown label; Update only writes to it while a roll is showing.
    /// </summary>
    private Text txt_timer;
    private Button game;
    private Transform transformContent1CookFood;
    private Transform transformContent1ItemCopy;
    private Transform transformContent2ItemCopy;
    private Text value;
    private Transform transformContent1;
    /// <summary>
    /// Seconds between automatic re-rolls of the cooking recipes; refreshTimeSpace is reset to this
    /// after every re-roll.
    /// </summary>
    private static float cookRefTimeSpace = 300;
    /// <summary>
    /// Remaining seconds until the next automatic re-roll, decreased every frame by Update.
    /// </summary>
    private float refreshTimeSpace = cookRefTimeSpace;
    /// <summary>
    /// Cards on the cooking tab keyed by fish id; rebuilt from scratch by RefreshUserFish.
    /// </summary>
    private Dictionary<int, UserFishObj> userFishObjMap;
    /// <summary>
    /// Recipe book entries keyed by food id; buyFood reads the fresh clone from here after
    /// RefreshFoodList rebuilds it.
    /// </summary>
    private Dictionary<int, GameObject> userFoodObjMap;
    /// <summary>
    /// Fish id to the food id rolled for it; RefreshUserFish uses it to give draggable cards their
    /// recipe.
    /// </summary>
    private Dictionary<int, int> canCookFishIdFoodIdMap;
    /// <summary>
    /// Rolled fish ids in slot order; index 2 is the third slot, which can be locked.
    /// </summary>
    private List<int> canCookFishIdList;
    /// <summary>
    /// Rolled food ids in the same order, so entry i fills the UI slot "food" + i.
    /// </summary>
    private List<int> canCookFoodIdList;
    //解锁菜谱2星望的价格
    private int unlockCookFood2ShengWang = 1000;
    //关闭提示的位置
    private Vector2 closeTipLocationPos = Vector2.zero;
    /// <summary>
    /// True once a roll produced at least one recipe; it gates the countdown and decides whether
    /// OnEnter and buyFood try another roll.
    /// </summary>
    private bool isShowCook = false;
    public RookieData rook;
    /// <summary>
    /// Caches transforms, hooks the minigame and refresh buttons, does the first roll and builds
    /// the five score labels. RefreshGameScore depends on gameScoreList, so it must not run before
    /// this method.
    /// </summary>
    public override void OnInti()
    {
        transformContent1CookFood = transform.Find("content1/btns");
        transformContent1ItemCopy = transform.Find("content1/bottom/mask/itemGroup/item");
        transformContent2ItemCopy = transform.Find("content2/food_list/mask/itemGroup/item");
        transformContent1 = transform.Find("content1");
        game= transform.Find("content2/UIBG/game").GetComponent<Button>();
        game.onClick.AddListener(() => {
            TreasureMap.Ins.SetPoint("mini-games", "{}",0);
            UIMgr.Ins.OpenUI(UIForm.UIBoard);
        });
        //刷新按钮
        transform.Find("content1/UIBG/Image").GetComponent<Button>().onClick.AddListener(UserRefresh);
        //刷新时间
        txt_timer = transform.Find("content1/UIBG/Image/Text").GetComponent<Text>();

        canCookFishIdFoodIdMap = new Dictionary<int, int>();
        canCookFishIdList = new List<int>();
        canCookFoodIdList = new List<int>();
        userFishObjMap = new Dictionary<int, UserFishObj>();
        userFoodObjMap = new Dictionary<int, GameObject>();
        // Stores the tip's rest position so that CloseCookTip and OnExit can put it back after its
        // fly-away animation moves it.
        closeTipLocationPos = transform.Find("content1/close_tip").localPosition;
        //初始化鱼数据
        isShowCook = RandFoodList();
        if (isShowCook)
        {
            RefreshUserCookFoodList(canCookFishIdFoodIdMap);
        }
        value = transform.Find("content2/UIBG/game/title/tt/value").GetComponent<Text>();
        gameScoreList = new List<Text>();
        // Score labels score1..score5 fill list indices 0..4, matching gameScores indices 0..4 in
        // RefreshGameScore.
        for (int i = 1; i <= 5; i++)
        {
            Text scoreText = transform.Find("content2/game_score/score_group/score" + i + "/Text").GetComponent<Text>();
            this.gameScoreList.Add(scoreText);
        }
        rook.Init();
    }
    public void Start()
    {

    }
    /// <summary>
    /// Every entry rebuilds the recipe book and the score labels, because purchases or minigame
    /// results may have changed them while the screen was closed.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();

        FixedMainTitle.Ins.SetTopType(TitleType.retuen);
        FixedTask.Ins.Hide();
        this.transform.GetComponent<AudioTool>().audioS.Play();
        value.text = DataMgr.Ins.UserData.stepNumber.ToString();
        RefreshFoodList();
        // If no roll succeeded before, try again now, since the player may have gained fish or
        // recipes; otherwise play the empty-kitchen tip animation.
        if (!isShowCook)
        {
            if (RandFoodList())
            {
                isShowCook = true;
                RefreshUserCookFoodList(canCookFishIdFoodIdMap);
                RefreshUserFish();
            }
            else
            {
                //没烹饪材料
                CloseCookTip();
            }
        }
        else
        {
            // Already rolled: keep the current recipes but rebuild the fish cards, because fish
            // counts may have changed.
            RefreshUserFish();
        }
        RefreshGameScore();
        // The guide callback reacts to the guide step: step 2 switches the toggles and panels to
        // the recipe book tab, and step 5 opens the minigame board.
        RookieLeader.Ins.ShowMask(rook, rook.id, () =>
        {
            if (rook.id == 2)
            {
                this.transform.Find("togs/tog1").GetComponent<Toggle>().isOn = false;
                this.transform.Find("togs/tog2").GetComponent<Toggle>().isOn = true;
                this.transform.Find("content1").gameObject.SetActive(false);
                this.transform.Find("content2").gameObject.SetActive(true);
            }
            if (rook.id == 5)
            {
                UIMgr.Ins.OpenUI(UIForm.UIBoard);
            }
        });
    }

    /// <summary>
    /// Stops this screen's audio on leaving.
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();
        this.transform.GetComponent<AudioTool>().audioS.Stop();
        // Without a roll the tip may still be flying, so the tip is hidden, its position and alpha
        // are restored and its timer is removed; the next CloseCookTip then starts from the rest
        // state.
        if (!isShowCook)
        {
            transform.Find("content1/close_tip").gameObject.SetActive(false);
            transform.Find("content1/close_tip").localPosition = closeTipLocationPos;
            transform.Find("content1/close_tip").GetComponent<CanvasGroup>().alpha = 1;
            Timer.Remove("colse_tip_fly");
        }
    }
    /// <summary>
    /// 可烹饪菜谱
    /// </summary>
    private void RefreshUserCookFoodList(Dictionary<int, int> cookMap)
    {
        // Fills slot i from canCookFoodIdList[i] and skips ids that have no config. The cookMap
        // argument is not read here.
        for (int i = 0; i < canCookFoodIdList.Count; i++)
        {
            Dictionary<string, object> foodData = TableDataMgr.Ins.getFoodConfig(canCookFoodIdList[i]);
            if (foodData == null)
            {
                continue;
            }
            transformContent1CookFood.Find("food" + i + "/food_icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/" + foodData["img"].ToString());
            transformContent1CookFood.Find("food" + i + "/food_name").GetComponent<Text>().text = foodData["name"].ToString();
            transformContent1CookFood.Find("food" + i + "/num").gameObject.SetActive(false);
            transformContent1CookFood.Find("food" + i + "/food_icon").gameObject.SetActive(true);
            transformContent1CookFood.Find("food" + i + "/food_icon0").gameObject.SetActive(false);
        }
        // While the third slot is locked, it is overwritten after the loop with the unlock price
        // and an unlock button, whatever recipe was rolled into it.
        if (!DataMgr.Ins.UserData.getCookLockStatus(2))
        {
            //当该菜谱不可用时
            transformContent1CookFood.Find("food2/food_icon0").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_gtubiao");
            transformContent1CookFood.Find("food2/food_name").GetComponent<Text>().text = "永久解锁";
            transformContent1CookFood.Find("food2/num").GetComponent<Text>().text = unlockCookFood2ShengWang.ToString();
            transformContent1CookFood.Find("food2/num").gameObject.SetActive(true);
            transformContent1CookFood.Find("food2/food_icon").gameObject.SetActive(false);
            transformContent1CookFood.Find("food2/food_icon0").gameObject.SetActive(true);
            // Removing the listener before adding it keeps a single handler no matter how many
            // refreshes run while the slot stays locked.
            transformContent1CookFood.Find("food2").GetComponent<Button>().onClick.RemoveListener(unlockCookFood);
            transformContent1CookFood.Find("food2").GetComponent<Button>().onClick.AddListener(unlockCookFood);
        }

    }

    /// <summary>
    /// Buys the third recipe slot for good with reputation and reveals the recipe already rolled
    /// into it.
    /// </summary>
    private void unlockCookFood()
    {
        // The balance must be strictly greater than the price: with a price of 1000, a balance of
        // exactly 1000 shows the not-enough tip.
        if (DataMgr.Ins.UserData.getUserCoin(CoinType.ShengWang) > unlockCookFood2ShengWang)
        {
            // Spends the reputation, tells listeners of "UpdateMsg" that values changed, and
            // stores the unlocked state.
            DataMgr.Ins.UserData.addUserCoin(CoinType.ShengWang, -unlockCookFood2ShengWang);
            EventMgr.Instance.Send("UpdateMsg");
            DataMgr.Ins.UserData.setCookLockStatus(2, true);
            transformContent1CookFood.Find("food2").GetComponent<Button>().onClick.RemoveListener(unlockCookFood);
            // With fewer than three rolled recipes there is nothing to reveal. The slot stays
            // unlocked, no longer buys itself, and shows the next roll.
            if(canCookFoodIdList.Count > 2)
            {
                Dictionary<string, object> foodData = TableDataMgr.Ins.getFoodConfig(canCookFoodIdList[2]);
                if (foodData != null)
                {
                    transformContent1CookFood.Find("food2/food_icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/" + foodData["img"].ToString());
                    transformContent1CookFood.Find("food2/food_name").GetComponent<Text>().text = foodData["name"].ToString();
                    transformContent1CookFood.Find("food2/num").gameObject.SetActive(false);
                    transformContent1CookFood.Find("food2/food_icon").gameObject.SetActive(true);
                    transformContent1CookFood.Find("food2/food_icon0").gameObject.SetActive(false);
                    transformContent1CookFood.Find("food2").GetComponent<Button>().onClick.RemoveAllListeners();
                }
            }
            // Rebuilds the cards so that the third slot's fish, which had food id 0 while the slot
            // was locked, becomes draggable.
            RefreshUserFish();
            UIMgr.Ins.Tips("解锁成功");
        }
        else
        {
            UIMgr.Ins.Tips("声望不足");
        }

    }
    /// <summary>
    /// Runs the countdown and also polls two static flags set by the minigame board, clearing each
    /// one after handling it.
    /// </summary>
    private void Update()
    {
        if (txt_timer != null && isShowCook)
        {
            refreshTimeSpace -= Time.deltaTime;
            // Splits the remaining time. For 125.4 s, secondes is 5.4 and minutes is (125.4 - 5.4)
            // / 60 = 2, shown as "02:05".
            float secondes = (refreshTimeSpace) % 60;
            float minutes = (refreshTimeSpace - secondes) / 60;
            // Frames whose remainder is above 59 are skipped so the "0#" format never rounds the
            // seconds up to "60"; such a frame also skips the refresh check below.
            if (secondes > 59)
            {
                return;
            }
            txt_timer.text = string.Format("刷新时间：{0}:{1}", minutes.ToString("0#"), secondes.ToString("0#"));

            // Once the countdown reaches zero or below, the roll is redone and the countdown is
            // reset inside RefreshCookFood.
            if (refreshTimeSpace <= 0)
            {
                RefreshCookFood();
            }
        }
        // The board sets call when the step count changes; the label is refreshed once and the
        // flag is cleared so this does not repeat every frame.
        if (UIBoard.call)
        {
            value.text = DataMgr.Ins.UserData.stepNumber.ToString();
            UIBoard.call = false;
        }
        // The board sets outPanel when it is closed, so the five score labels are redrawn once.
        if (UIBoard.outPanel)
        {
            RefreshGameScore();
            UIBoard.outPanel = false;
        }
    }
    /// <summary>
    /// 刷新菜谱列表
    /// </summary>
    private void RefreshCookFood()
    {
        RandFoodList();
        RefreshUserCookFoodList(canCookFishIdFoodIdMap);
        RefreshUserFish();
        refreshTimeSpace = cookRefTimeSpace;
    }
    /// <summary>
    /// 获取可使用的菜谱
    /// </summary>
    private bool RandFoodList()
    {
        //清除之前的数据
        canCookFishIdFoodIdMap.Clear();
        canCookFishIdList.Clear();
        canCookFoodIdList.Clear();
        //获取解锁菜谱
        List<int> foodListId = DataMgr.Ins.UserData.getUserUnlockFoodList();
        //解锁的菜品根据鱼来分
        Dictionary<int, List<int>> fishMap = new Dictionary<int, List<int>>();
        List<int> ownedFishIds = new List<int>();
        List<int> resultFishId = new List<int>();
        //解锁的鱼种id和菜谱id
        for (int i = 0; i < foodListId.Count; i++)
        {
            // Groups unlocked recipes by their fish. For example, unlocked foods 11 and 12 that
            // both use fish 3 give fishMap[3] = {11, 12}.
            int foodId = foodListId[i];
            Dictionary<string, object> foodData = TableDataMgr.Ins.getFoodConfig(foodId);
            if (foodData == null)
            {
                return false;
            }
            int fishId = int.Parse(foodData["fish"].ToString());
            if (fishMap.ContainsKey(fishId))
            {
                fishMap[fishId].Add(foodId);
            }
            else
            {
                List<int> listFood = new List<int>();
                listFood.Add(foodId);
                fishMap.Add(fishId, listFood);
            }
        }
        //玩家拥有的鱼
        Dictionary<int, int> userFishId = DataMgr.Ins.UserData.getUserFishMap();
        //筛选玩家拥有的鱼中解锁了菜谱的鱼
        foreach (var key in fishMap)
        {
            // Only fish held in a positive count count as owned; an entry with count 0 is treated
            // like a fish the player lacks.
            if (userFishId.ContainsKey(key.Key) && userFishId[key.Key] > 0)
            {
                ownedFishIds.Add(key.Key);
            }
        }
        //如果玩家拥有3个解锁了菜谱的鱼，随机取3个
        if (ownedFishIds.Count < 3)
        {
            //如果不足3个，则取解锁菜谱的全部和未解锁菜谱中随机补充
            int len = 3 - ownedFishIds.Count;
            List<int> currentFishIdList = new List<int>();
            foreach (var fish in fishMap)
            {
                if (ownedFishIds.Contains(fish.Key))
                {
                    resultFishId.Add(fish.Key);
                }
                else
                {
                    currentFishIdList.Add(fish.Key);
                }
            }
            // Reseeds Unity's shared random generator from the current clock ticks before picking.
            UnityEngine.Random.InitState((int)DateTime.Now.Ticks);
            for (int i = 0; i < len; i++)
            {
                //菜谱的鱼如果小于3个，需要从未烹饪的里面随机添加鱼
                if (currentFishIdList.Count == 0)
                {
                    break;
                }
                // Drawing and then removing the picked id keeps the filler fish distinct.
                int curRand = UnityEngine.Random.Range(0, currentFishIdList.Count);
                resultFishId.Add(currentFishIdList[curRand]);
                currentFishIdList.Remove(currentFishIdList[curRand]);
            }
        }
        else
        {
            //当前为3个
            for (int i = 0; i < 3; i++)
            {
                int curRand = UnityEngine.Random.Range(0, ownedFishIds.Count);
                resultFishId.Add(ownedFishIds[curRand]);
                ownedFishIds.Remove(ownedFishIds[curRand]);
            }
        }

        UnityEngine.Random.InitState((int)DateTime.Now.Ticks);

        // Each chosen fish has at least one recipe in fishMap, so Random.Range(0, Count) always
        // gives a valid index.
        for (int i = 0; i < resultFishId.Count; i++)
        {
            //随机获取菜谱
            List<int> currentFishFoodIdList = fishMap[resultFishId[i]];
            int curRand = UnityEngine.Random.Range(0, currentFishFoodIdList.Count);
            //可烹饪的map
            canCookFishIdFoodIdMap.Add(resultFishId[i], currentFishFoodIdList[curRand]);
            canCookFishIdList.Add(resultFishId[i]);
            canCookFoodIdList.Add(currentFishFoodIdList[curRand]);
        }
        // False when no unlocked recipe had a fish to choose, for example when the player has
        // unlocked no recipes.
        return resultFishId.Count > 0;
    }
    /// <summary>
    /// 刷新当前用户拥有鱼的样式
    /// </summary>
    private void RefreshUserFish()
    {
        // Shows the cooking UI and hides the empty-kitchen tip, undoing what CloseCookTip did.
        transformContent1.Find("btns").gameObject.SetActive(true);
        transformContent1.Find("bottom").gameObject.SetActive(true);
        transformContent1.Find("close_tip").gameObject.SetActive(false);
        foreach (var Obj in userFishObjMap)
        {
            UserFishObj userFishObj = Obj.Value;
            if (userFishObj != null)
            {
                // Clears the saved drag position before the card is destroyed.
                userFishObj.dragImgDefultLocalPostion = Vector3.zero;
                if (userFishObj.objItem != null)
                {
                    GameObject.Destroy(userFishObj.objItem);
                }
            }
        }
        //清除object缓存
        userFishObjMap.Clear();
        //获取玩家拥有的鱼
        Dictionary<int, int> userFishId = DataMgr.Ins.UserData.getUserFishMap();
        List<int> foodFishId1 = new List<int>();
        List<int> foodFishId2 = new List<int>();
        foreach (var key in userFishId)
        {
            int fishId = key.Key;
            int count = key.Value;
            if (canCookFishIdList.Contains(fishId))
            {
                //判断是否是未解锁的
                if (canCookFishIdList.Count > 2)
                {
                    if (fishId == canCookFishIdList[2] && !(DataMgr.Ins.UserData.getCookLockStatus(2)))
                    {
                        foodFishId2.Add(fishId);
                    }
                    else
                    {
                        foodFishId1.Add(fishId);
                    }
                }
                else
                {
                    foodFishId1.Add(fishId);
                }

            }
            else
            {
                foodFishId2.Add(fishId);
            }
        }
        foreach (var fishId in foodFishId1)
        {
            UserFishObj userFishObj = new UserFishObj();
            // canCookFishIdFoodIdMap always has this key, because foodFishId1 only holds fish
            // taken from canCookFishIdList.
            userFishObj.InitObj(fishId, userFishId[fishId], canCookFishIdFoodIdMap[fishId], transformContent1ItemCopy);
            userFishObjMap.Add(fishId, userFishObj);
        }

        foreach (var fishId in foodFishId2)
        {
            UserFishObj userFishObj = new UserFishObj();
            userFishObj.InitObj(fishId, userFishId[fishId], 0, transformContent1ItemCopy);
            userFishObjMap.Add(fishId, userFishObj);
        }
    }

    /// <summary>
    /// 关闭烹饪提示信息
    /// </summary>
    private void CloseCookTip()
    {
        transformContent1.Find("bottom").gameObject.SetActive(false);
        GameObject closeBtObj = transformContent1.Find("btns").gameObject;
        closeBtObj.SetActive(false);
        GameObject closeTipObj = transformContent1.Find("close_tip").gameObject;
        closeTipObj.SetActive(true);
        Vector2 beginPos = closeTipObj.transform.localPosition;
        Vector2 beginScreenPos = closeTipObj.transform.position;
        Vector2 endPos = closeBtObj.transform.position;
        // Ticks every 0.05 s until the callback removes the timer itself. Alpha drops by 0.01 per
        // tick, so the fade ends after at most 100 ticks, about 5 seconds, unless the tip gets
        // within 0.2 units of the target first.
        Timer.Start("colse_tip_fly", 0.05f, () =>
        {
            closeTipObj.transform.position = Tools.CalPointBySpeed(closeTipObj.transform.position, endPos, 0.03f);
            double distance = Tools.CalDistance(closeTipObj.transform.position, endPos);
            float alpha = closeTipObj.GetComponent<CanvasGroup>().alpha - 0.01f;
            if (alpha < 0)
            {
                alpha = 0;
            }
            closeTipObj.GetComponent<CanvasGroup>().alpha = alpha;
            if (distance <= 0.2 || alpha <= 0)
            {
                closeTipObj.SetActive(false);
                // Restores the rest position and full alpha so that the next call, or OnExit,
                // starts from the same state.
                closeTipObj.transform.localPosition = closeTipLocationPos;
                closeTipObj.GetComponent<CanvasGroup>().alpha = 1;
                Timer.Remove("colse_tip_fly");
            }
        }, true);
    }

    /// <summary>
    /// Display state of a recipe book entry: unlocked and viewable, buyable with cooking points, or
    /// blocked by restaurant level.
    /// </summary>
    public enum LockType
    {
        //解锁
        UNLOCK = 0,
        //可解锁未解锁
        CAN_UNLOCK = 1,
        //未解锁
        LOCK = 2
    }

    /// <summary>
    /// 刷新菜谱列表
    /// </summary>
    private void RefreshFoodList()
    {
        //清除之前的菜品
        foreach (var goObj in userFoodObjMap)
        {
            GameObject value = goObj.Value;
            if (value != null)
            {
                GameObject.Destroy(value);
            }
        }
        userFoodObjMap.Clear();
        //获取玩家解锁的菜谱
        List<int> userUnlockFoodList = DataMgr.Ins.UserData.getUserUnlockFoodList();
        List<int> unlockFoodList = new List<int>();
        List<int> lockFoodList = new List<int>();
        List<int> canUnlockFoodList = new List<int>();
        //遍历所有菜谱
        foreach (var item in TableDataMgr.Ins.getAllFoodConfig())
        {
            int foodId = item.Key;
            Dictionary<string, object> foodValue = item.Value;
            //判断是否解锁 未解锁Lock
            if (!userUnlockFoodList.Contains(foodId))
            {
                //解锁等级
                int unlockGearLv = int.Parse(foodValue["unlock_gear_lv"].ToString());
                //判断当前餐厅等级，如果当前有权限解锁,否则完全不可解锁Lock
                if (DataMgr.Ins.UserData.hotelLevel >= unlockGearLv)
                {
                    canUnlockFoodList.Add(foodId);
                }
                else
                {
                    lockFoodList.Add(foodId);
                }
            }
            else
            {
                //解锁UNLOCK
                unlockFoodList.Add(foodId);
            }
        }
        //解锁
        for (int i = 0; i < unlockFoodList.Count; i++)
        {
            AddFoodListItem(unlockFoodList[i], LockType.UNLOCK, transformContent2ItemCopy);
        }
        //可解锁
        for (int i = 0; i < canUnlockFoodList.Count; i++)
        {
            AddFoodListItem(canUnlockFoodList[i], LockType.CAN_UNLOCK, transformContent2ItemCopy);
        }

        //未解锁
        for (int i = 0; i < lockFoodList.Count; i++)
        {
            AddFoodListItem(lockFoodList[i], LockType.LOCK, transformContent2ItemCopy);
        }

    }

    /// <summary>
    /// 添加菜谱
    /// </summary>
    /// <param name="foodId"></param>
    /// <param name="lockType"></param>
    private void AddFoodListItem(int foodId, LockType lockType, Transform itemTransform)
    {
        Dictionary<string, object> foodData = TableDataMgr.Ins.getFoodConfig(foodId);
        if (foodData == null)
        {
            return;
        }
        GameObject rootTransformObj = GameObject.Instantiate(itemTransform.gameObject, itemTransform.parent);
        rootTransformObj.transform.Find("name").GetComponent<Text>().text = foodData["name"].ToString();
        rootTransformObj.transform.Find("img_icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/" + foodData["img"].ToString());
        //底部
        Transform bottomTransform = rootTransformObj.transform.Find("img_bottom");
        // Brown text color used for the names of buyable and locked entries; unlocked entries keep
        // the template's color.
        Color color = new Color(164 / 255.0f, 95 / 255.0f, 58 / 255.0f);
        if (lockType == LockType.UNLOCK)
        {

            //背景
            bottomTransform.GetComponent<Image>().SetNativeSize();
            rootTransformObj.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_caipukuangyu");
            bottomTransform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_huode");
            bottomTransform.Find("img_jinbi").gameObject.SetActive(false);
            bottomTransform.Find("num").gameObject.SetActive(false);
            bottomTransform.Find("text_unfind").gameObject.SetActive(false);
            rootTransformObj.transform.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnFoodItemClick(foodId, true);
            });

        }
        else if (lockType == LockType.CAN_UNLOCK)
        {
            rootTransformObj.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_caipukuangyu_1");
            bottomTransform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_caipukuangyu_1shuru");
            //烹饪解锁
            string cookStr = foodData["cook"].ToString();
            string[] cookItemList = cookStr.Split('|');
            foreach (var pItem in cookItemList)
            {
                string[] item = pItem.Split('=');
                int foodParId = int.Parse(item[0]);
                int foodParCount = int.Parse(item[1]);
                Sprite parImg = null;
                switch (foodParId)
                {
                    case (int)ThreeType.Chao:
                        parImg = Resources.Load<Sprite>("Res/UIBoard/img_xiaochu_chao1");
                        break;
                    case (int)ThreeType.Jian:
                        parImg = Resources.Load<Sprite>("Res/UIBoard/img_xiaochu_jian1");
                        break;
                    case (int)ThreeType.Kao:
                        parImg = Resources.Load<Sprite>("Res/UIBoard/img_xiaochu_kao1");
                        break;
                    case (int)ThreeType.Zha:
                        parImg = Resources.Load<Sprite>("Res/UIBoard/img_xiaochu_za1");
                        break;
                    case (int)ThreeType.Zheng:
                        parImg = Resources.Load<Sprite>("Res/UIBoard/img_xiaochu_zhen1");
                        break;
                    default:
                        break;
                }
                if (parImg != null)
                {
                    bottomTransform.Find("img_jinbi").GetComponent<Image>().sprite = parImg;
                    bottomTransform.Find("num").GetComponent<Text>().text = foodParCount.ToString();
                    break;
                }

            }
            bottomTransform.Find("img_jinbi").gameObject.SetActive(true);
            bottomTransform.Find("num").gameObject.SetActive(true);
            bottomTransform.Find("text_unfind").gameObject.SetActive(false);

            // A buyable entry opens the details popup in purchase mode (isUnlock false), which
            // offers the buy button.
            rootTransformObj.transform.Find("name").GetComponent<Text>().color = color;
            rootTransformObj.transform.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnFoodItemClick(foodId, false);
            });
            bottomTransform.GetComponent<Image>().SetNativeSize();

        }
        else if (lockType == LockType.LOCK)
        {
            //显示未发现
            rootTransformObj.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_caipukuangyu_2");
            bottomTransform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/img_caipukuangyu_2shuru");
            bottomTransform.Find("img_jinbi").gameObject.SetActive(false);
            bottomTransform.Find("num").gameObject.SetActive(false);
            bottomTransform.Find("text_unfind").gameObject.SetActive(true);

            rootTransformObj.transform.Find("name").GetComponent<Text>().color = color;
            // Locked entries only show a tip saying the restaurant must be upgraded; they open no
            // popup.
            rootTransformObj.transform.GetComponent<Button>().onClick.AddListener(() =>
            {
                UIMgr.Ins.Tips("未解锁：升级餐厅解锁更多菜谱！");
            });

        }

        // The frame highlight is visible only on buyable entries.
        rootTransformObj.transform.Find("fram").gameObject.SetActive(lockType == LockType.CAN_UNLOCK);
        bottomTransform.GetComponent<Image>().SetNativeSize();
        rootTransformObj.gameObject.SetActive(true);
        userFoodObjMap.Add(foodId, rootTransformObj);
    }

    /// <summary>
    /// 菜谱点击
    /// </summary>
    /// <param name="foodId"></param>
    private void OnFoodItemClick(int foodId, bool isUnlock)
    {
        Dictionary<string, object> foodData = TableDataMgr.Ins.getFoodConfig(foodId);
        if (foodData == null)
        {
            return;
        }
        POPInfo.TopInfo topInfo = new POPInfo.TopInfo();
        topInfo.des = "说明：" + foodData["des"].ToString();
        topInfo.name = foodData["name"].ToString();
        topInfo.icon = "Res/" + foodData["img"];
        Dictionary<string, object> fishData = TableDataMgr.Ins.getFishConfig(int.Parse(foodData["fish"].ToString()));
        if (fishData != null)
        {
            topInfo.des1 = "原材料：" + fishData["name"].ToString();
        }
        List<POPInfo.Item> itemList = new List<POPInfo.Item>();
        POPInfo.Item item = new POPInfo.Item();
        //声望
        item.isReach = true;
        item.text = "获得声望：" + "       +" + foodData["popularity"].ToString();
        item.coinType = CoinType.ShengWang;
        itemList.Add(item);
        //限时销售金币
        int goldProMin = int.Parse(foodData["gold_pro_min"].ToString());
        int guestCost = int.Parse(foodData["guest_cost"].ToString());
        // Only one gold line is shown: per-minute sales when gold_pro_min is positive, otherwise
        // guest spend when guest_cost is positive, and none when both are zero or below.
        if (goldProMin > 0)
        {
            POPInfo.Item item2 = new POPInfo.Item();
            item2.isReach = true;
            item2.text = "每分钟销售收入： +" + goldProMin;
            item2.coinType = CoinType.JinBi;
            itemList.Add(item2);
        }
        else if (guestCost > 0)
        {
            POPInfo.Item item2 = new POPInfo.Item();
            item2.isReach = true;
            item2.text = "客人消费：      +" + guestCost;
            item2.coinType = CoinType.JinBi;
            itemList.Add(item2);
        }
        //解锁花费的声望
        POPInfo.Item item1 = new POPInfo.Item();
        int unlockPopularity = int.Parse(foodData["unlock_popularity"].ToString());
        // The requirement is marked as reached only when prestige is strictly greater than
        // unlock_popularity; both branches show the same text.
        if (DataMgr.Ins.UserData.prestige > unlockPopularity)
        {
            item1.isReach = true;
            item1.text = "获取需要达到：   " + unlockPopularity;
            item1.coinType = CoinType.ShengWang;
        }
        else
        {
            item1.isReach = false;
            item1.text = "获取需要达到：   " + unlockPopularity;
            item1.coinType = CoinType.ShengWang;
        }
        itemList.Add(item1);
        //解锁对应 烹饪点数
        POPInfo.Bottom1 bottom = new POPInfo.Bottom1();
        if (isUnlock)
        {
            bottom.isGet = true;
        }
        else
        {
            bottom.isGet = false;
            // Collects the cost pairs from the cook string. A repeated id in that string would
            // make Dictionary.Add throw.
            bottom.itemGroup = new Dictionary<int, int>();
            string cookStr = foodData["cook"].ToString();
            string[] cookItemList = cookStr.Split('|');
            //当前需求
            foreach (var paritem in cookItemList)
            {
                string[] pitem = paritem.Split('=');
                int parItemId = int.Parse(pitem[0]);
                int parItemCount = int.Parse(pitem[1]);
                bottom.itemGroup.Add(int.Parse(pitem[0]), int.Parse(pitem[1]));
            }
            // The buy button captures foodId, so it buys the recipe this popup was opened for.
            bottom.callback = () =>
            {
                buyFood(foodId);
            };

        }

        UIMgr.Ins.OpenUI<POPInfo>(UIForm.POPInfo).InitPopInfo(topInfo, itemList, null, bottom);

    }
    /// <summary>
    /// Buys a recipe with cooking points. Every cost is checked before anything is deducted, so a
    /// shortfall never takes a partial payment.
    /// </summary>
    private void buyFood(int foodId)
    {
        //解锁菜谱

        Dictionary<string, object> foodData = TableDataMgr.Ins.getFoodConfig(foodId);
        if (foodData == null)
        {
            return;
        }
        int unlock_price = int.Parse(foodData["unlock_price"].ToString());
        bool bChange = true;
        //菜谱所需的材料对应
        Dictionary<int, int> itemGroup = new Dictionary<int, int>();
        //需要的原料
        string cookStr = foodData["cook"].ToString();
        string[] cookItemList = cookStr.Split('|');
        //判断烹饪点是否足够
        foreach (var paritem in cookItemList)
        {
            string[] pitem = paritem.Split('=');
            int parItemId = int.Parse(pitem[0]);
            int parItemCount = int.Parse(pitem[1]);
            // Point ids are 1-based: id 1 reads gameScores[0]. For cook "1=20|3=5" with
            // gameScores[0] = 25 and gameScores[2] = 4, the second pair fails and nothing is
            // spent.
            if (DataMgr.Ins.UserData.gameScores[parItemId - 1] < parItemCount)
            {
                bChange = false;
                break;
            }
            itemGroup.Add(int.Parse(pitem[0]), int.Parse(pitem[1]));
        }
        //烹饪点是否都符合
        if (bChange)
        {
            foreach (var v in itemGroup)
            {
                DataMgr.Ins.UserData.AddGameScore(v.Key, -v.Value);
            }
            //解锁菜谱
            DataMgr.Ins.UserData.addUnlockFood(foodId);
            RefreshFoodList();
            RefreshGameScore();
            // A new recipe may make a roll possible where none existed, so the cooking tab is
            // filled in right away.
            if (!isShowCook)
            {
                if (RandFoodList())
                {
                    isShowCook = true;
                    RefreshUserCookFoodList(canCookFishIdFoodIdMap);
                    RefreshUserFish();
                }
            }
            UIMgr.Ins.CloseUI();
            // Uses the bought recipe's icon for the purchase fly effect, then advances achievement
            // and task progress by one.
            FlyText.Ins.flyTexture[0] = userFoodObjMap[foodId].transform.Find("img_icon").GetComponent<Image>().sprite;
            FlyText.Ins.PlayFly(FlyType.Buy);
            AchievementMgr.Ins.updatePro(TaskAchievType.JianDuoShiGuang, 1);
            TaskMgr.Ins.updatePro(TaskAchievType.JianDuoShiGuang, 1);
        }
        else
        {
            UIMgr.Ins.Tips("烹饪点不足");
        }
    }

    //游戏分数
    private List<Text> gameScoreList;
    private void RefreshGameScore()
    {
        // Writes all five point counters to the labels built in OnInti; gameScores needs at least
        // five entries.
        for (int i = 0; i < 5; i++)
        {
            this.gameScoreList[i].text = DataMgr.Ins.UserData.gameScores[i].ToString();
        }
    }

    /// <summary>
    /// 玩家主动刷新
    /// </summary>
    private void UserRefresh()
    {
        CSJMgrAndroid.ins.ShowAd(VideoType.Reward, RefreshCookFood);
        TreasureMap.Ins.SetPoint(Const.COOK_REFRESH_ADV, "{}",0);
    }




    /// <summary>
    /// One fish card on the cooking tab. When foodId is nonzero, the drag image can be dropped on
    /// the pot to cook and sell the whole stack; foodId 0 makes it a display-only card.
    /// </summary>
    public class UserFishObj
    {
        public int fishId;
        public int fishCount;
        public GameObject objItem;
        public Vector3 dragImgDefultLocalPostion;
        private int foodId;
        /// <summary>
        /// 初始化
        /// </summary>
        public void InitObj(int fishId, int fishCount, int foodId, Transform itemTransform)
        {
            this.fishId = fishId;
            this.fishCount = fishCount;
            this.foodId = foodId;
            Dictionary<string, object> itemData = TableDataMgr.Ins.getFishConfig(fishId);
            if (itemData == null)
            {
                return;
            }
            objItem = GameObject.Instantiate(itemTransform.gameObject, itemTransform.parent);
            objItem.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/" + itemData["img"].ToString());
            objItem.transform.Find("ImageDrag").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/" + itemData["img"].ToString());
            objItem.transform.Find("num").GetComponent<Text>().text = "x" + fishCount;
            objItem.transform.Find("name").GetComponent<Text>().text = itemData["name"].ToString();
            objItem.gameObject.SetActive(true);
            //事件监听
            dragTsf = objItem.transform.Find("ImageDrag");
            GameObject dragImgObj = objItem.transform.Find("ImageDrag").gameObject;
            // Drag and press handlers and the tip marker are attached only for cards that have a
            // recipe.
            if (foodId != 0)
            {
                Tools.AddTriggersListener(dragImgObj, EventTriggerType.BeginDrag, OnImgBeginDrag);
                Tools.AddTriggersListener(dragImgObj, EventTriggerType.EndDrag, OnImgEndDrag);
                Tools.AddTriggersListener(dragImgObj, EventTriggerType.Drag, OnImgDrag);
                Tools.AddTriggersListener(dragImgObj, EventTriggerType.PointerDown, OnImgPointerDown);
                Tools.AddTriggersListener(dragImgObj, EventTriggerType.PointerUp, OnImgPointerUp);
                objItem.transform.Find("tip").gameObject.SetActive(true);
            }
            else
            {
                objItem.transform.Find("tip").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Drag image of this card; the press handlers scale it.
        /// </summary>
        Transform dragTsf;
        public void OnImgPointerDown(BaseEventData baseEventData)
        {
            // Grows the image by 0.2 on press; the release handler takes the same amount off, so
            // one press and release leaves the scale unchanged.
            dragTsf.localScale += new Vector3(0.2f, 0.2f, 0.2f);
        }
        public void OnImgPointerUp(BaseEventData baseEventData)
        {
            dragTsf.localScale -= new Vector3(0.2f, 0.2f, 0.2f);
        }

        public void OnImgBeginDrag(BaseEventData baseEventData)
        {
            if (foodId == 0)
            {
                return;
            }
            GameObject dragObj = baseEventData.selectedObject;
            // Saves the local position so it can be restored on drop, then moves the image under
            // the "bottom" node (item → itemGroup → mask → bottom) so the mask no longer clips it
            // while it is dragged.
            dragImgDefultLocalPostion = dragObj.transform.localPosition;
            dragObj.transform.parent = objItem.transform.parent.transform.parent.parent;
        }
        public void OnImgEndDrag(BaseEventData baseEventData)
        {
            if (foodId == 0)
            {
                return;
            }
            GameObject dragObj = baseEventData.selectedObject;
            //原始位置重置
            dragObj.transform.parent = objItem.transform;
            dragObj.transform.localPosition = dragImgDefultLocalPostion;
            bool isCollide = objItem.transform.Find("ImageDrag").GetComponent<Collide>().isCollide;
            GameObject collideObj = objItem.transform.Find("ImageDrag").GetComponent<Collide>().collideObj;
            // A drop counts only when the Collide component reports contact with the pot object
            // named huoguodonghua.
            if (isCollide && collideObj.name == "huoguodonghua")
            {
                //扣除食材，添加对应金币，循环中减食材数量
                int addCoin =  UpdateUserData(fishId, fishCount, foodId, fishCount);
                Dictionary<string, object> foodData = TableDataMgr.Ins.getFoodConfig(foodId);
                FlyText.Ins.flyTexture[2] = Resources.Load<Sprite>("Res/" + foodData["img"].ToString());
                FlyText.Ins.PlayFly(FlyType.Cook);
                flyCoin(addCoin);
                fishCount = 0;
                if (fishCount <= 0)
                {
                    fishCount = 0;
                    // Unity's Destroy takes effect at the end of the frame, so objItem can still
                    // be walked below to reach the pot animation.
                    GameObject.Destroy(objItem.gameObject);
                }
                else
                {
                    dragObj.transform.parent.Find("num").GetComponent<Text>().text = "x" + fishCount;
                }

                //设置烹饪中
                objItem.transform.parent.parent.parent.parent.Find("UIBG/huoguodonghua").GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "shaokai", true);
            }
            else
            {
                dragObj.transform.localPosition = dragImgDefultLocalPostion;
                objItem.transform.parent.parent.parent.parent.Find("UIBG/huoguodonghua").GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "shaokai", true);
            }
            // Clears the contact flag so the next drag does not start out as already touching the
            // pot.
            objItem.transform.Find("ImageDrag").GetComponent<Collide>().isCollide = false;
        }
        /// <summary>
        /// Contact state from the previous drag event; it lets OnImgDrag react only when contact
        /// begins or ends.
        /// </summary>
        bool bOldCollide;
        bool bChangeGuo;
        /// <summary>
        /// Makes the image follow the pointer and switches the pot animation only when contact
        /// begins or ends, not on every move.
        /// </summary>
        public void OnImgDrag(BaseEventData baseEventData)
        {
            if (foodId == 0)
            {
                return;
            }
            PointerEventData eventTmp = baseEventData as PointerEventData;
            GameObject dragObj = baseEventData.selectedObject;
            Vector3 globalMousePos;
            // Turns the pointer's screen position into a world point on the image's plane using
            // the event camera, so the image follows the pointer on any canvas mode.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(baseEventData.selectedObject.GetComponent<RectTransform>(), eventTmp.position, eventTmp.enterEventCamera, out globalMousePos);
            dragObj.transform.position = globalMousePos;

            bool isCollide = dragObj.GetComponent<Collide>().isCollide;
            GameObject collideObj = dragObj.GetComponent<Collide>().collideObj;
            // Contact has just begun: the lid-open animation plays once, without looping.
            if (!bOldCollide && isCollide)
            {
                if (collideObj.name == "huoguodonghua")
                {
                    objItem.transform.parent.parent.parent.parent.Find("UIBG/huoguodonghua").GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "xianguogai", false);
                }
            }
            // Contact has just ended: the pot goes back to its looping idle animation.
            if (bOldCollide && !isCollide)
            {
                objItem.transform.parent.parent.parent.parent.Find("UIBG/huoguodonghua").GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "shaokai", true);
            }
            bOldCollide = isCollide;
        }

        /// <summary>
        /// Sets the stored fish count to zero, then pays fish_price times count in coins and adds
        /// count to both progress counters. For example, fish_price 15 and count 4 give 60 coins.
        /// Without food config it returns 0 after the count has already been zeroed.
        /// </summary>
        private int UpdateUserData(int fishId, int fishCount, int foodId, int count)
        {
            DataMgr.Ins.UserData.updateUserFishCount(fishId, 0);
            Dictionary<string, object> foodData = TableDataMgr.Ins.getFoodConfig(foodId);
            if(foodData == null)
            {
                return 0;
            }
            int fishPrice = int.Parse(foodData["fish_price"].ToString());
            int addCoin = fishPrice * count;
            DataMgr.Ins.UserData.coin += fishPrice * count;
            EventMgr.Instance.Send("UpdateMsg");

            //成就
            AchievementMgr.Ins.updatePro(TaskAchievType.PengRengShouYi, count);

            TaskMgr.Ins.updatePro(TaskAchievType.PengRengShouYi, count);
            return addCoin;
        }

        public void flyCoin(int addCoin)
        {
            // The coin fly effect starts from content1/obj_coin_fly/begin_pos, found through the
            // same four-parent path as the pot.
            Vector3 beginPos = objItem.transform.parent.parent.parent.parent.Find("obj_coin_fly/begin_pos").position;
            FlyCoin.Ins.flyCoin(beginPos, addCoin);
        }
    }


}
