/*
 * Runs the fishing screen as a timer-driven state machine: a charge loop sets the cast strength,
 * the bobber flies along a Bezier arc, nearby fish turn and swim to it, and one fish nibbles and
 * then bites. Repeated taps on the water then fill a tension bar until the catch lands or the
 * slack bar drains. The motion of fish, bobber, bars and charge runs as named callbacks on Timer,
 * so each step removes the previous timer by the same key before starting, and fish names act both
 * as timer keys and as the size markers read when a catch is rolled. startStatus, canCarry,
 * barShow, hookEnd, isLeave and fishBite are shared by these callbacks and pick the branch each
 * tap or tick takes. RefScene loads the scene's fish pools, gear bonuses and artwork and starts
 * charging, and CarryRod ends each attempt by rolling a random event or a weighted catch, or by
 * letting the fish go.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using System;
using DG.Tweening;

public class UIFish : UIBase
{
    int speedYScale = 1;//游戏区域的y值缩放
    /// <summary>
    /// Cycle: state 2 makes OnClickStart call StorageEnergy, which sets 1; a tap in 1 sets 3
    /// through StopEnergy; the next charge tick in 3 casts; FishesBeAware sets 4; CarryRod and the
    /// popup close handlers set 2 again. In state 3 OnClickStart matches no branch, so the start
    /// button does nothing until a popup closes.
    /// </summary>
    int startStatus = 2;//开始按钮状态，1储存 2发射 3停止储存 4回收
    /// <summary>
    /// Only the starting value; the charge loop overwrites it with +0.02 or -0.02 whenever energy
    /// reaches 0 or 1, which happens on the very first tick.
    /// </summary>
    float difEnergy = 0.05f;//能量条变化速度
    /// <summary>
    /// Seconds FishesBeAware waits when no fish is within reach of the bobber before it calls
    /// CarryRod(false) to reel in empty.
    /// </summary>
    float restartTime = 10f;//重新摆杆时间
    float awareDis = 200f;//鱼对浮标感知距离
    /// <summary>
    /// Base values only; RefScene adds the equipped gear's table value to each of these and stores
    /// the sums in hookInfo.
    /// </summary>
    int finsh_powre = 20;//收线力度基础值
    int struggle_powre = 10;
    int attract_powre = 450;
    int rate = 80;

    /// <summary>
    /// Local position inside the fish box where every cast arc begins; endV is recomputed by
    /// ThrowRod on each cast, so its initial value is only a placeholder.
    /// </summary>
    Vector2 startV = new Vector2(239f, -1575f);
    Vector2 endV = new Vector2(50, 200);
    /// <summary>
    /// Used by StopPiao as a scratch vector: only its y is changed before it is copied to the
    /// bobber sprite.
    /// </summary>
    Vector2 piaoDown = new Vector2(0f, -162);
    Vector2 piaoUp = new Vector2(0, 22);
    /// <summary>
    /// Only x ever changes; Update sets it from the rod-to-bobber distance to stretch the line.
    /// </summary>
    Vector3 lineScale = new Vector3(1, 1, 1);
    /// <summary>
    /// Set false by a tap once the tension bar is already at 0.625 or more, which blocks later reel
    /// taps; every restart path sets it back to true.
    /// </summary>
    bool barShow = true;
    /// <summary>
    /// False from the moment of a cast until the fish lands or escapes; while false, the bite phase
    /// of Hook switches the role animation to match the tension bar.
    /// </summary>
    bool hookEnd = true;

    Button btnStart;//开始按钮
    Image piaoBox;//浮标
    Image fishBox;//鱼缸
    Image resultBox;//驯服结果弹框
    Image imgEnergy;//能量条
    Image imgArea;//面积蒙版
    Image area_mask;//区域
    Image defeatBox;//鱼坏笑弹窗

    Transform bFish;//大鱼
    Transform mFish;//中鱼
    Transform sFish;//小鱼
    Transform curHookFish;//上钩鱼
    Transform lineStart;//钓线起点
    Transform imgHand;//手
    Transform piao;//浮标
    Transform shuihuaBox; // 水花盒
    UnityEngine.Animation roleAni;//角色动画
    UnityEngine.Animation piaoAni;//浮标动画
    RectTransform line;//浮标线
    AudioSource audioSG;//加速上钩音乐
    AudioSource audioBtn;//按钮音乐
    AudioSource audioLS;//落水音乐
    AudioSource audioSuccess;// 成功
    public List<AudioClip> clipList;
    AudioTool audioTool;//浮标音乐
    /// <summary>
    /// Holds the nine fish built by CloneFish; FishesBeAware scans it for fish near the bobber and
    /// AllSwimming restarts each of them.
    /// </summary>
    List<Transform> fishList;//鱼列表
    /// <summary>
    /// Fish that were inside the attract radius at the last landing; rebuilt by FishesBeAware and
    /// emptied by AwareFishSwimming.
    /// </summary>
    List<Transform> awareList;//感知范围内鱼
    Vector2 speed;//鱼速度
    float energy;//能量
    /// <summary>
    /// Cast arc progress; each cast tick adds 0.2 and it returns to 0 when the bobber lands, so the
    /// next cast starts from the arc's beginning.
    /// </summary>
    float bezierT;//抛杆贝塞尔曲线偏移进度
    /// <summary>
    /// Filled by RefScene from the gear tables; FishesBeAware reads its attract field as the radius
    /// around the bobber.
    /// </summary>
    HookData hookInfo; // 结果标示
    int fishHookInfo;//当前鱼
    float fishBoxW;//游戏区域
    float fishBoxH;
    /// <summary>
    /// Charge level from 0 to 1 captured when the charge stops; ThrowRod multiplies it into the
    /// cast distance.
    /// </summary>
    float paoganDis;
    /// <summary>
    /// Grows by one per fish in AddToList, so each fish name gets a unique suffix that
    /// RandomPosition later parses.
    /// </summary>
    int fishIndex = 0;//造鱼索引
    /// <summary>
    /// True only while a hooked fish is held near the bobber; it enables reel taps and makes
    /// OnClickStart ignore the start button.
    /// </summary>
    bool canCarry = false;//可以收线？
    Vector3 lineAngle = new Vector3(0, 0, 0);//钓线的角度；
    /// <summary>
    /// Bobber position built by adding the fish box offset to the bobber's local position, so it
    /// can be compared with line.localPosition in Update.
    /// </summary>
    Vector2 piaoWordPosition;
    Image img_bg;//背景
    Image foreground_t;
    Image foreground_d;
    RookiePanel rookie;

    Button change;

    Image bar; // 崩断条
    GameObject barRed;
    Transform barStar;
    GameObject barGD;
    Text barText;
    GameObject lose;
    GameObject lose_red;
    Image lose_fill; // 松脱条
    SkeletonGraphic resoutEffect; // 结果界面
    SkeletonGraphic defeatEffect; // 意外界面
    /// <summary>
    /// Rebuilt by RefScene from the current scene's fish ids; bigID, mediumID and smallID split the
    /// same ids by their shadow size.
    /// </summary>
    List<int> canfishID = new List<int>();
    List<int> bigID = new List<int>();
    List<int> mediumID = new List<int>();
    List<int> smallID = new List<int>();
    /// <summary>
    /// Extra icon and count badges on the result popup; CarryRod shows the pair matching a rolled
    /// value of 2 or 3.
    /// </summary>
    GameObject resoutSicon2;
    GameObject resoutSicon3;
    GameObject resoutScount2;
    GameObject resoutScount3;
    /// <summary>
    /// Caches every child used later and wires the buttons. The order matters: fishBoxW and
    /// fishBoxH must be read before CloneFish, because RandomPosition and Swimming use them, and
    /// piao and shuihuaBox must be found before StopPiao and HideBoWen touch them.
    /// </summary>
    public override void OnInti()
    {
        hookInfo = new HookData();
        fishList = new List<Transform>();
        audioTool = transform.GetComponent<AudioTool>();
        audioTool.audioS.volume = 2.0f;
        
        img_bg = transform.Find("img_bg/c").GetComponent<Image>();
        foreground_t = transform.Find("foreground/t").GetComponent<Image>();
        foreground_d = transform.Find("foreground/d").GetComponent<Image>();



        audioSG = transform.Find("audio_SG").GetComponent<AudioSource>();
        audioBtn = transform.Find("audio_btn").GetComponent<AudioSource>();
        audioLS = transform.Find("audio_LS").GetComponent<AudioSource>();
        audioSuccess = transform.Find("audio_success").GetComponent<AudioSource>();

        fishBox = transform.Find("fish_box").GetComponent<Image>();
        resultBox = transform.Find("result_box").GetComponent<Image>();
        defeatBox = transform.Find("defeat_box").GetComponent<Image>();
        resultBox.gameObject.SetActive(false);
        defeatBox.gameObject.SetActive(false);
        resoutEffect = transform.Find("result_box/resoutEffect").GetComponent<SkeletonGraphic>();
        defeatEffect = transform.Find("defeat_box/defeatEffect").GetComponent<SkeletonGraphic>();

        resoutSicon2 = transform.Find("result_box/fish_img/Sicon2").gameObject;
        resoutSicon3 = transform.Find("result_box/fish_img/Sicon3").gameObject;
        resoutScount2 = transform.Find("result_box/name/SCount2").gameObject;
        resoutScount3 = transform.Find("result_box/name/SCount3").gameObject;
        fishBoxW = fishBox.rectTransform.rect.width;
        fishBoxH = fishBox.rectTransform.rect.height;

        piaoBox = fishBox.transform.Find("piao_box").GetComponent<Image>();
        shuihuaBox = fishBox.transform.Find("shuihua_box");
        piao = piaoBox.transform.Find("piao");//用于设置浮标位置
        // Parks the bobber sprite at its raised rest height of 200 before any cast.
        StopPiao("3");
        HideBoWen();

        bFish = fishBox.transform.Find("b_fish");
        mFish = fishBox.transform.Find("m_fish");
        sFish = fishBox.transform.Find("s_fish");
        CloneFish();

        roleAni = transform.Find("role/model").GetComponent<UnityEngine.Animation>();//用于播放角色动画
        // Parks the bobber box beside the fisher; CarryRod uses the same offset to bring the
        // bobber back after each attempt.
        piaoBox.transform.position = roleAni.transform.position + new Vector3(-0.4f, 0.1f, 0);
        // Rod tip bone; Update moves the line's start here every frame so the line follows the rod
        // animation.
        lineStart = transform.Find("role/model/bone_yugan/Box001/Box002/Box003/Box004/Box005/Box006/Box007/Box008/Box009");
        line = transform.Find("line").GetComponent<RectTransform>();

        bar = transform.Find("bar/Background/Fill").GetComponent<Image>();
        barRed = transform.Find("bar/red").gameObject;
        barStar = transform.Find("bar/start");
        barGD = transform.Find("bar").gameObject;
        barText = transform.Find("bar/Background/info").GetComponent<Text>();
        lose = transform.Find("bar/lose").gameObject;
        lose_red = transform.Find("bar/lose/red").gameObject;
        lose_fill = transform.Find("bar/lose/Fill").GetComponent<Image>();
        btnStart = transform.Find("btn_start").GetComponent<Button>();
        imgEnergy = transform.Find("bottom_box/img_progress").GetComponent<Image>();
        imgArea = transform.Find("area_mask/img_area").GetComponent<Image>();
        area_mask = transform.Find("area_mask").GetComponent<Image>();
        imgHand = transform.Find("bottom_box/hand_box/img_hand");
        // The charge meter and area mask stay hidden and empty until StorageEnergy starts a
        // charge.
        imgEnergy.fillAmount = 0;
        imgArea.gameObject.SetActive(false);
        area_mask.gameObject.SetActive(false);



        btnStart.onClick.AddListener(OnClickStart);
        // Leaving the screen is refused while the tutorial flag is set; otherwise the button plays
        // a click and opens the main screen after UIClode's blink.
        transform.Find("bottom_box/btn_return").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (DataMgr.Ins.UserData.rookie == false)
            {
                PlayAudio("Btn");
                UIClode.Ins.Blink(() =>
                {
                    UIMgr.Ins.OpenUI(UIForm.UIGameMain);
                });
            }
            else
            UIMgr.Ins.Tips("请先完成新手剧情");
        });
        // Tapping the water is the reel action: it either ends reeling at a full bar or pushes the
        // tension bar up and then lets it fall back.
        transform.Find("fish_box").GetComponent<Button>().onClick.AddListener(() =>
        {
            PlayAudio("Btn");
            // 0.625 is the full mark, since the label shows fill × 100 × 1.6, so 0.625 reads 100.
            if (bar.fillAmount >= .625f) // 崩杆
            {
                barShow = false;
                Timer.Remove("Huitui");
                Timer.Remove("Xuli");
            }
            else if (canCarry && barShow) // 收杆
            {
                // Each tap aims 0.05 to 0.1 above the current fill; for example a fill of 0.2 and
                // a roll of 0.08 sets a target of 0.28.
                var interim = bar.fillAmount + UnityEngine.Random.Range(0.05f, 0.1f);
                Timer.Remove("Huitui");
                Timer.Remove("Xuli");
                // Every 0.01 s the fill closes 30% of the remaining gap: from 0.2 toward 0.28 it
                // reads 0.224, 0.241, 0.253, then 0.261, which stops the climb.
                Timer.Start("Xuli", 0.01f, () =>
                {
                        bar.fillAmount = Mathf.Lerp(bar.fillAmount, interim, 0.3f);
                        barStar.rotation = Quaternion.Euler(0, 0, -360 * bar.fillAmount);
                        barText.text = ((int)(bar.fillAmount * 100 * 1.6f)).ToString();
                        // The red warning turns on at a fill of 0.3, where the label reads 48.
                        if (barRed.activeSelf == false && bar.fillAmount >= 0.3)
                        {
                            barRed.SetActive(true);
                        }
                        // Reaching the full mark lands the fish: hookEnd stops the reeling
                        // animations and CarryRod(true) rolls the reward.
                        if (bar.fillAmount >= .625f)
                        {
                            hookEnd = true;
                            CarryRod(true);
                            barText.text = "100";
                            Timer.Remove("Xuli");
                        }
                        else if (bar.fillAmount >= interim - 0.02f)
                        {
                            Timer.Remove("Huitui");
                            Timer.Remove("Xuli");
                            Timer.Start("Huitui", 0.02f, () =>
                            {
                                // The decay rate is 0.1 - fill / 10, so a high bar falls slowly
                                // and a low one faster: at 0.26 the rate is 0.074 and the next
                                // fill is about 0.241.
                                bar.fillAmount = Mathf.Lerp(bar.fillAmount, 0, 0.1f - bar.fillAmount / 10f);
                                barStar.rotation = Quaternion.Euler(0, 0, -360 * bar.fillAmount);
                                barText.text = ((int)(bar.fillAmount * 100 * 1.6f)).ToString();
                                if (barRed.activeSelf == true && bar.fillAmount < 0.3)
                                {
                                    barRed.SetActive(false);
                                }
                                // Snaps to 0 near the bottom, where the shrinking Lerp steps would
                                // otherwise keep the timer running.
                                if (bar.fillAmount <= 0.02f)
                                {
                                    bar.fillAmount = 0;
                                    barText.text = "0";
                                    Timer.Remove("Huitui");
                                }
                            }, true);
                        }
                }, true);
            }



        });

        // Closing the catch popup shows the line again and returns to state 2, so OnClickStart
        // starts a new charge at once.
        transform.Find("result_box").GetComponent<Button>().onClick.AddListener(() =>
        {
            resultBox.gameObject.SetActive(false);
            line.gameObject.SetActive(true);
            barShow = true;
            startStatus = 2;
            OnClickStart();
        });

        // Same return to charging as the catch popup, used by the random event popup when its own
        // button is enabled.
        transform.Find("defeat_box").GetComponent<Button>().onClick.AddListener(() =>
        {
            defeatBox.gameObject.SetActive(false);
            line.gameObject.SetActive(true);
            barShow = true;
            startStatus = 2;
            OnClickStart();
        });
        // The bag is also refused during the tutorial; UIBag.inFishing is set before opening it.
        transform.Find("bottom_box/bag").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (DataMgr.Ins.UserData.rookie == false)
            {
                UIBag.inFishing = true;
                UIMgr.Ins.OpenUI(UIForm.UIBag);
            }
            else
            UIMgr.Ins.Tips("请先完成新手剧情");
        });
        // CloseBag runs when the bag fires backDo and shows the bobber and role again.
        UIBag.backDo += CloseBag;
        ScreenAdapt();

        change = transform.Find("bottom_box/change").GetComponent<Button>();
        change.onClick.AddListener(() =>
        {
            if (DataMgr.Ins.UserData.rookie == false)
            {
                UIMgr.Ins.OpenUI(UIForm.UIChoose);
            }
            else
            UIMgr.Ins.Tips("请先完成新手剧情");
        });

        // The tutorial panel is visible only while the tutorial flag is set; its NextTask calls
        // elsewhere advance it as the player charges, casts, hooks and lands.
        rookie = transform.Find("Rookie").GetComponent<RookiePanel>();
        rookie.gameObject.SetActive(DataMgr.Ins.UserData.rookie);
    }
    /// <summary>
    /// Coroutine that yields once and then ends.
    /// </summary>
    public IEnumerator RookieEnu()
    {
        yield return 0;
    }


    /// <summary>
    /// Shows the bobber box and the role model again after the bag closes.
    /// </summary>
    public void CloseBag()
    {
        piaoBox.gameObject.SetActive(true);
        roleAni.gameObject.SetActive(true);
    }
    /// <summary>
    /// Start button handler, also called directly to move the state machine. It does nothing while
    /// a fish is on the hook (canCarry), and if the catch popup is open the press only closes it.
    /// </summary>
    void OnClickStart()
    {
        if (!canCarry)
        {
            PlayAudio("Btn");
            if (resultBox.IsActive() == true)
            {
                resultBox.gameObject.SetActive(false);
                return;
            }
            if (startStatus == 1)
            {
                // State 1, charging: the press freezes the charge by moving to state 3; the
                // running energy timer sees state 3 on its next tick and casts.
                rookie.NextTask(3, DataMgr.Ins.UserData.rookie);
                StopEnergy();
                barShow = true;
                barGD.gameObject.SetActive(canCarry);
            }
            else if (startStatus == 2)
            {
                // State 2: starts a fresh charge, and StorageEnergy moves the state to 1.
                imgEnergy.fillAmount = energy;
                StorageEnergy();
                barGD.gameObject.SetActive(canCarry);
            }
            else if (startStatus == 4)
            {
                // State 4, waiting for a bite: starts a charge, then AwareFishSwimming cancels the
                // approach and bite timers and, through CarryRod(false), restarts the charge; the
                // tension bar is reset to empty and hidden.
                StorageEnergy();
                AwareFishSwimming();
                Timer.Remove("Huitui");
                Timer.Remove("Xuli");
                roleAni.CrossFade("rest");
                bar.fillAmount = 0;
                barRed.SetActive(false);
                barText.text = "0";
                barStar.rotation = Quaternion.Euler(0, 0, 0);
                barGD.gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Redraws the fishing line every frame from the rod tip to the bobber by stretching and
    /// rotating one line sprite, and keeps the splash effects on the bobber.
    /// </summary>
    void Update()
    {
        line.transform.position = lineStart.position;//设置钓线起点
        piaoWordPosition.x = piaoBox.transform.localPosition.x + fishBox.transform.localPosition.x;
        piaoWordPosition.y = piaoBox.transform.localPosition.y + fishBox.transform.localPosition.y;
        // The scale is the distance divided by 100; for example a gap of 350 gives an x scale of
        // 3.5.
        lineScale.x = Tools.CalDistance(line.transform.localPosition, piaoWordPosition) / 100;
        line.localScale = lineScale;//设置钓线缩放
        lineAngle.z = Tools.calcAngle(line.transform.localPosition, piaoWordPosition);
        line.transform.localEulerAngles = lineAngle;//设置钓线角度
        shuihuaBox.localPosition = piaoBox.transform.localPosition;
    }

    /// <summary>
    /// Builds the nine fish shadows: the big, medium and small templates plus two medium and four
    /// small clones, named in order BFish_0, MFish_1, SFish_2, MFish_3 and MFish_4, then SFish_5 to
    /// SFish_8.
    /// </summary>
    void CloneFish()
    {
        AddToList(bFish, "B");
        AddToList(mFish, "M");
        AddToList(sFish, "S");
        for (int i = 0; i < 2; i++)
        {
            RectTransform temp = UnityEngine.GameObject.Instantiate(mFish.gameObject).GetComponent<RectTransform>();
            temp.parent = fishBox.transform;
            AddToList(temp, "M");
            temp.localScale = mFish.localScale;
        }
        for (int i = 0; i < 4; i++)
        {
            RectTransform temp = UnityEngine.GameObject.Instantiate(sFish.gameObject).GetComponent<RectTransform>();
            temp.parent = fishBox.transform;
            AddToList(temp, "S");
            temp.localScale = sFish.localScale;
        }
    }
    /// <summary>
    /// Places a fish at a random point in one quarter of the fish box, chosen by its name suffix,
    /// so the nine fish start spread over all four quarters, and gives it a random heading.
    /// </summary>
    void RandomPosition(Transform fish)
    {
        Vector2 tempV = new Vector2();
        Vector3 tempV3 = new Vector3();
        // Relies on AddToList's naming: the part after the underscore must be the integer index.
        float num = int.Parse(fish.name.Split('_')[1]);

        // The box is centred on its origin, so each range is shifted by half the size; for example
        // SFish_6 gives 6 % 4 = 2, the quarter with x and y from 0 to half the size.
        if (num % 4 == 0)
        {
            tempV.x = UnityEngine.Random.Range(0, fishBoxW / 2) - fishBoxW / 2;
            tempV.y = UnityEngine.Random.Range(0, fishBoxH / 2) - fishBoxH / 2;
        }
        else if (num % 4 == 1)
        {
            tempV.x = UnityEngine.Random.Range(fishBoxW / 2, fishBoxW) - fishBoxW / 2;
            tempV.y = UnityEngine.Random.Range(0, fishBoxH / 2) - fishBoxH / 2;
        }
        else if (num % 4 == 2)
        {
            tempV.x = UnityEngine.Random.Range(fishBoxW / 2, fishBoxW) - fishBoxW / 2;
            tempV.y = UnityEngine.Random.Range(fishBoxH / 2, fishBoxH) - fishBoxH / 2;
        }
        else if (num % 4 == 3)
        {
            tempV.x = UnityEngine.Random.Range(0, fishBoxW / 2) - fishBoxW / 2;
            tempV.y = UnityEngine.Random.Range(fishBoxH / 2, fishBoxH) - fishBoxH / 2;
        }

        fish.localPosition = tempV;
        // Integer Random.Range excludes its maximum, so headings fall from 0 to 359 degrees.
        tempV3.z = UnityEngine.Random.Range(0, 360);
        fish.localEulerAngles = tempV3;
    }
    /// <summary>
    /// The name format decides behaviour elsewhere: it is the fish's timer key, RandomPosition
    /// parses its suffix, CarryRod looks for "BF" and "MF", and Hook looks for "B".
    /// </summary>
    void AddToList(Transform fish, string typ)
    {
        fish.name = typ + "Fish_" + fishIndex;
        fishIndex++;
        fishList.Add(fish);
        RandomPosition(fish);
        Swimming(fish);
    }
    /// <summary>
    /// 鱼游来游去
    /// </summary>
    /// <param name="fish"></param>
    void Swimming(Transform fish, bool leave = false)
    {
        // Starts or replaces the fish's own timer, keyed by its name, which moves it along chained
        // cubic Bezier segments and fades its image. With leave true, one short segment loops back
        // past the fish, then normal wandering resumes.
        List<Vector3> pList = new List<Vector3>();//控制点列表
        // Starting t at 1 makes the first tick build control points instead of moving.
        float t = 1;
        float tDif = 0.002f;
        Vector2 pV2 = new Vector2();
        Vector3 pV3 = new Vector3();
        Vector3 eulerAngle = new Vector3();

        Timer.Remove(fish.name);
        Timer.Start(fish.name, 0.02f, () =>
        {
            // At the end of a segment the current position becomes the first control point, so the
            // next curve continues from where the fish stopped.
            if (t >= 1)//一段路走完刷新控制点
            {
                if (tDif != 0.002f) tDif = 0.002f;
                t = 0;
                #region 刷新控制点
                if (pList.Count >= 0) pList.Clear();
                Vector3 point1 = new Vector3(fish.localPosition.x, fish.localPosition.y, 0f);
                pList.Add(point1);
                if (leave == true)//游走
                {
                    // Leaving curve: a point 100 ahead along the heading, then one 350 away at
                    // heading + 170, so the fish turns nearly back on itself. tDif of 0.05 ends
                    // this segment in 20 ticks.
                    Vector2 temp1 = Tools.calRingPoint(fish.localPosition, 100, fish.localEulerAngles.z + 0);
                    Vector3 point2 = new Vector3(temp1.x, temp1.y, 0f);
                    pList.Add(point2);
                    Vector2 temp3 = Tools.calRingPoint(fish.localPosition, 350, fish.localEulerAngles.z + 170);
                    Vector3 point3 = new Vector3(temp3.x, temp3.y, 0f);
                    pList.Add(point3);
                    tDif = 0.05f;
                    // Cleared so the next segment is a normal wandering one.
                    leave = false;
                }
                else//普通
                {
                    for (int i = 0; i < 3; i++)
                    {
                        // x may reach the full box width on either side while y stays within the
                        // box height, so fish can swim past the side edges.
                        Vector3 point2 = new Vector3(UnityEngine.Random.Range(-fishBoxW, fishBoxW), UnityEngine.Random.Range(-fishBoxH / 2, fishBoxH / 2), 0f);

                        pList.Add(point2);
                    }
                }
                #endregion 刷新控制点
            }
            else//走路
            {
                // At 0.002 per tick a normal segment takes 500 ticks, about 10 s at the 0.02 s
                // interval.
                t += tDif;
                pV3 = BezierMath.BezierPoint(t, pList);
                pV2.x = pV3.x; pV2.y = pV3.y;
                // The heading comes from the old and new positions before the move, so the fish
                // faces its direction of travel.
                eulerAngle.z = Tools.calcAngle(fish.localPosition, pV2);
                fish.localEulerAngles = eulerAngle;
                fish.localPosition = pV2;
                // Outside the box's vertical bounds the image is fully transparent.
                if (fish.localPosition.y > (fishBoxH / 2) || fish.localPosition.y < -(fishBoxH / 2))//处理离开屏幕的显示（淡出）
                {
                    Color tempC = fish.Find("img").GetComponent<Image>().color;
                    tempC.a = 0;
                    fish.Find("img").GetComponent<Image>().color = tempC;
                }
                else if(tDif != 0.002f)//处理重开屏幕显示（淡入）
                {
                    Color tempC = fish.Find("img").GetComponent<Image>().color;
                    tempC.a -= 0.01f;
                    fish.Find("img").GetComponent<Image>().color = tempC;
                }
                else
                {
                    // On a normal segment alpha climbs by 0.01 per tick but stops once it reaches
                    // 0.2, so shadows stay faint.
                    Color tempC = fish.Find("img").GetComponent<Image>().color;
                    if (tempC.a<0.2)
                    {
                        tempC.a += 0.01f;
                        fish.Find("img").GetComponent<Image>().color = tempC;
                    }
                }
            }
        }, true);
    }
    /// <summary>
    /// 抛竿
    /// </summary>
    void ThrowRod()
    {
        // Clears the hooked state and ripples and starts the throw animation. After a 1 s pause
        // the bobber flies along a quadratic Bezier arc in five 0.2 steps and lands with a splash,
        // and FishesBeAware then starts the fish response.
        canCarry = false;
        HideBoWen();
        roleAni.CrossFade("throw");

        // Distance is paoganDis × (fishBoxH + 230), measured from 230 below the bottom edge; for
        // example a 1600 high box and a half charge give 915, so the throw lands well inside the
        // box.
        float dis = paoganDis * fishBoxH + 230 * paoganDis;
        // Integer overload, so the launch angle is 70 to 109 degrees.
        float angle = UnityEngine.Random.Range(70, 110);
        endV = Tools.calRingPoint(new Vector2(0, -fishBoxH / 2 - 230), dis, angle);
        // The landing point is kept at least 230 above the bottom edge, so a weak charge still
        // lands in the water; with a 1600 high box that floor is y = -570.
        if (endV.y < -fishBoxH / 2 + 230)
        {
            endV.y = -fishBoxH / 2 + 230;
        }

        piaoBox.transform.localPosition = startV;
        hookEnd = false;
        Timer.Start("panganDelay", 1f, () =>
         {
             Timer.Remove("panganDelay");
             StopPiao("2");
             Vector2 curV = new Vector2();
             float disX = Tools.CalDistance(startV, endV);
             // The arc's middle control point lies 1.5 times the start-to-end distance away from
             // startV, rotated 160 degrees from startV's own direction, which bends the flight
             // path.
             float angleX = Tools.calcAngle(new Vector2(), startV);
             Vector2 middleV = Tools.calRingPoint(startV, disX * 3 / 2, angleX + 160);

             piaoBox.transform.localPosition = startV;
             Timer.Start("paogan", 0.06f, () =>
             {
                 // Five ticks of 0.06 s carry the bobber from startV to endV.
                 bezierT += 0.2f;
                 curV = BezierMath.BezierPoint(startV, middleV, endV, bezierT);
                 piaoBox.transform.localPosition = curV;

                 if (bezierT >= 1)//抛竿结束处理水花等
                 {
                     // Landing starts the gentle bob, plays the splash sound and effect, resets
                     // the arc progress and lets the fish react.
                     PlayPiao("1");
                     HideBoWen();
                     PlayAudio("LS");
                     ShowBoWen("shuihua");
                     bezierT = 0;
                     Timer.Remove("paogan");
                     roleAni.CrossFade("hooked");
                     FishesBeAware();//鱼被惊扰
                 }
             }, true);
         });
    }
    /// <summary>
    /// 水花等出现
    /// </summary>
    /// <param name="name"></param>
    void ShowBoWen(string name)
    {
        // Turns on the effect object named ef_ plus the argument. Only the splash hides itself,
        // after 0.4 s; if the bobber is still waiting for a bite by then, the resting ripple YP
        // takes its place. The other effects stay on until HideBoWen.
        shuihuaBox.Find("ef_" + name).gameObject.SetActive(true);
        float destroyTime = 0;
        if (name == "shuihua")
        {
            destroyTime = 0.4f;
            Timer.Start(name, destroyTime, () =>
            {
                shuihuaBox.Find("ef_" + name).gameObject.SetActive(false);
                HideBoWen();
                if (startStatus == 4)
                {
                    ShowBoWen("YP");
                }
            });
        }
    }
    /// <summary>
    /// 波纹隐藏
    /// </summary>
    void HideBoWen()
    {
        // Turns off all four effect objects under the splash box.
        shuihuaBox.Find("ef_YP").gameObject.SetActive(false);
        shuihuaBox.Find("ef_YG").gameObject.SetActive(false);
        shuihuaBox.Find("ef_shuihua").gameObject.SetActive(false);
        shuihuaBox.Find("ef_SG").gameObject.SetActive(false);
    }
    /// <summary>
    /// 鱼走向浮标（逻辑）
    /// </summary>
    void FishesBeAware()
    {
        // Sets state 4, stops the swim timer of every fish within the attract radius, and finds
        // the nearest one. If none is in range, the rod reels in empty after restartTime.
        // Otherwise all fish in range first turn toward the bobber and then swim to it, and only
        // the nearest is allowed to bite.
        startStatus = 4;
        double tempDis = 0;
        // Sentinel larger than any distance in the box, so the first fish in range becomes the
        // nearest.
        double curMinDis = 100000;
        Transform minDisFish = null;
        if (awareList == null)
        {
            awareList = new List<Transform>();
        }
        else
        {
            awareList.Clear();
        }

        for (int i = 0; i < fishList.Count; i++)
        {
            Transform tempFish = fishList[i];
            tempDis = Tools.CalDistance(tempFish.localPosition, piaoBox.transform.localPosition);
            // RefScene already adds the base attract_powre into hookInfo.attract. For example, base
            // 450 and bait 50 gives a radius of 500.
            if (tempDis < hookInfo.attract)
            {
                Timer.Remove(tempFish.name);
                if (tempDis < curMinDis)
                {
                    curMinDis = tempDis;
                    minDisFish = tempFish;
                }
                awareList.Add(tempFish);
            }
        }
        // With no fish in range, the bobber waits restartTime seconds and then reels in empty.
        if (awareList.Count <= 0)
        {
            Timer.Remove("Restart");
            Timer.Start("Restart", restartTime, () =>
            {
                Timer.Remove("Restart");
                CarryRod(false);
            });
        }
        else
        {
            float difAngle = 10;
            float delay = 0;
            Vector3 angleV = new Vector3(0, 0, 0);
            Vector3 difV = new Vector3(0, 0, 0);
            float sAngle = 0;

            canCarry = false;
            // Cleared so fish sent toward the bobber by this cast are not turned away by an
            // earlier bite.
            isLeave = false;
            Timer.Start("RotateToPiao", 0.02f, () =>
            {                
                // delay reaches 1 after 20 ticks, so the turn phase lasts about 0.4 s.
                delay += 0.05f;
                for (int i = 0; i < awareList.Count; i++)
                {
                    Transform tempFish = awareList[i];

                    if (delay >= 1)
                    {
                        // Every fish in range gets a slow approach at speed 2 that cannot bite;
                        // after the last one, the nearest fish's approach is restarted at speed 9
                        // with biting allowed, which replaces its slow one because MoveToPiao
                        // removes the old timer under the same key.
                        MoveToPiao(tempFish, 2, false);
                        if (i == awareList.Count - 1)
                        {
                            if (minDisFish != null)
                            {
                                Timer.Remove(minDisFish.name);
                                MoveToPiao(minDisFish, 9, true);
                                minDisFish = null;
                            }
                            Timer.Remove("RotateToPiao");
                        }
                    }
                    else
                    {
                        angleV.z = Tools.calcAngle(tempFish.localPosition, piaoBox.transform.localPosition);
                        difV = tempFish.localEulerAngles;
                        // C# % keeps the sign, so the difference is folded into -180 to 180; for
                        // example a heading of 350 toward a target of 10 gives -340, folded to 20,
                        // and the fish turns +10 this tick.
                        sAngle = (angleV.z - difV.z) % 360;
                        if (sAngle < -180)
                        {
                            sAngle += 360;
                        }
                        if (sAngle > 180)
                        {
                            sAngle -= 360;
                        }
                        // Turns at most 10 degrees per tick and snaps to the exact angle once
                        // within 10 degrees.
                        if (sAngle > difAngle)
                        {
                            difV.z += difAngle;
                        }
                        else if (sAngle < -difAngle)
                        {
                            difV.z -= difAngle;
                        }
                        else
                        {
                            difV = angleV;
                        }
                        tempFish.localEulerAngles = difV;
                    }
                }
            }, true);
        }
    }
    /// <summary>
    /// 鱼走向浮标(动画)
    /// </summary>
    /// <param name="fish"></param>
    void MoveToPiao(Transform fish, float speed, bool canYG)
    {
        // Moves one fish straight toward the bobber every 0.02 s. The biting fish starts Hook once
        // its centre is within half its length; any other fish turns away at that point, or at
        // once when isLeave shows that a bite has already happened.
        float aniDelay = 0;
        // Shadow length is the image width times its x scale plus 3; contact is at half of it.
        float fishLen = fish.GetComponent<Image>().rectTransform.rect.width*fish.localScale.x+3;
        Timer.Remove("MoveToPiao" + fish.name);
        bool playYPAni = false;
        canCarry = false;
        Timer.Start("MoveToPiao" + fish.name, 0.02f, () =>
        {
            if (isLeave && !canYG)//离开屏幕优先
            {
                Timer.Remove("MoveToPiao" + fish.name);
                Swimming(fish, true);
            }
            else if (playYPAni)//上钩延迟动画
            {
                if (++aniDelay >= 15)
                {
                    Timer.Remove("MoveToPiao" + fish.name);
                    Hook(fishLen, fish);
                }
            }
            else if(Tools.CalDistance(fish.localPosition, piaoBox.transform.localPosition) <= fishLen/2){
                if (canYG)
                {
                    ShowBoWen("YG");
                    PlayPiao("1");
                    Timer.Remove("MoveToPiao" + fish.name);
                    Hook(fishLen, fish);
                }
                else
                {
                    Timer.Remove("MoveToPiao" + fish.name);
                    Swimming(fish, true);
                }
            }
            else
            {
                // Steps toward the bobber at the given speed; FishesBeAware passes 2 for onlookers
                // and 9 for the biter.
                fish.localPosition = Tools.CalPointBySpeed(fish.localPosition, piaoBox.transform.localPosition, speed);
            }
        }, true);
    }
    /// <summary>
    /// 上下钩(预动画)
    /// </summary>
    /// <param name="fishLen"></param>
    /// <param name="fish"></param>
    void Hook(float fishLen, Transform fish)
    {
        // Integer overload, so the fish nibbles 3 to 7 times before it bites.
        int tryCount = Mathf.FloorToInt(UnityEngine.Random.Range(3, 8));
        bool isTryHook = true;
        float speed = 0.1f;
        float delayNum = 10;
        float angle = Tools.calcAngle(fish.localPosition, piaoBox.transform.localPosition);
        Vector3 dir = new Vector3(0, 0, angle);
        // The slack bar starts full with its warning off each time a fish starts nibbling.
        lose_fill.fillAmount = 1;
        lose_red.SetActive(false);
        bool drift = true;
        Timer.Remove("Hook");
        // Runs every 0.01 s in three phases: a pause that may orbit the fish around the bobber,
        // nibbling in and out, then the bite, where the fish circles the bobber while the slack
        // bar drains.
        Timer.Start("Hook", 0.01f, () =>
        {
            if (delayNum > 0)
            {
                if (drift == true)
                {
                    // While pausing with drift on, the fish orbits the bobber's world position by
                    // 180 × fixedDeltaTime degrees per tick.
                    fish.RotateAround(piaoBox.transform.position, new Vector3(0, 0, 1), 180 * Time.fixedDeltaTime);
                }
                delayNum--;
            }
            else if (isTryHook)
            {
                // The first approach creeps in at 0.1; later speeds come from the branches below.
                fish.localPosition = Tools.CalPointBySpeed(fish.localPosition, piaoBox.transform.localPosition, speed);
                if (Tools.CalDistance(fish.localPosition, piaoBox.transform.localPosition) <= fishLen/2)
                {
                    // On contact the speed turns negative, 2 to 4, for the moves after the 5 to 10
                    // tick pause.
                    speed = UnityEngine.Random.Range(-2f, -4f);
                    delayNum = UnityEngine.Random.Range(5f, 10f);
                    // After the last nibble the fish bites: the bite sound and ripple play, the
                    // bobber plunges with the large bob, and isLeave sends every other approaching
                    // fish away.
                    if (--tryCount <= 0)
                    {
                        isTryHook = false;

                        HideBoWen();
                        PlayAudio("SG");
                        ShowBoWen("SG");
                        StopPiao("1");
                        PlayPiao("2");
                        isLeave = true;
                    }
                    // Each contact has a 60% chance of orbiting during the next pause.
                    drift = UnityEngine.Random.Range(0, 1f) >= .4f ? true : false;
                }
                else if (Tools.CalDistance(fish.localPosition, piaoBox.transform.localPosition) > (fishLen+ UnityEngine.Random.Range(-fishLen/4, fishLen/4)))
                {
                    drift = false;
                    speed = UnityEngine.Random.Range(4f, 7f);
                    delayNum = UnityEngine.Random.Range(10f, 15f);
                }
            }
            else
            {
                // Once bitten, the fish is held on the hook only while within its own length of
                // the bobber; farther away it is pulled in at speed 5.
                if (Tools.CalDistance(fish.localPosition, piaoBox.transform.localPosition) <= fishLen)
                {
                    canCarry = true;
                    barGD.gameObject.SetActive(true);
                    rookie.NextTask(4, DataMgr.Ins.UserData.rookie);
                    if (!hookEnd)
                    {
                        // The animation follows the tension bar: take2 at 0.4 or more, take above
                        // 0, and hooked2 for a big fish or hooked otherwise while the bar is
                        // empty.
                        if (bar.fillAmount >= 0.4f)
                        {
                            roleAni.CrossFade("take2");
                        }
                        else if (bar.fillAmount > 0)
                        {
                            roleAni.CrossFade("take");
                        }
                        else
                        {
                            if (fish.gameObject.name.Contains("B"))
                            {
                                roleAni.CrossFade("hooked2");
                            }
                            else
                            {
                                roleAni.CrossFade("hooked");
                            }
                        }
                    }

                    fishBite = fish;
                    curHookFish = fish;
                    // The fish is placed on a ring of half its length around the bobber, and the
                    // angle moves 25 degrees per tick so it circles; it faces 110 degrees ahead of
                    // its ring angle.
                    fish.localPosition = Tools.calRingPoint(piaoBox.transform.localPosition, fishLen/2, angle);
                    angle += 25;
                    angle = (angle % 360);
                    dir.z = angle + 110;
                    fish.localEulerAngles = dir;
                    // 0.007 per tick drains the slack bar: the warning shows after about 72 ticks
                    // and the fish escapes after about 143, so the tension bar must be filled
                    // before then.
                    lose_fill.fillAmount -= 0.007f;
                    if (lose_fill.fillAmount <= 0.5f)
                    {
                        lose_red.SetActive(true);
                    }
                    // Escape: the fish is released through CarryRod(false), a flying notice plays,
                    // and the tension bar is reset and hidden.
                    if (lose_fill.fillAmount <= 0)
                    {
                        canCarry = false;
                        lose_fill.fillAmount = 1;
                        HideBoWen();
                        ShowBoWen("YP");
                        CarryRod(false);
                        hookEnd = true;
                        Timer.Remove("Huitui");
                        Timer.Remove("Xuli");
                        roleAni.CrossFade("rest");

                        //  增加提示
                        FlyText.Ins.PlayFly(FlyType.Run);
                        bar.fillAmount = 0;
                        barRed.SetActive(false);
                        barText.text = "0";
                        barStar.rotation = Quaternion.Euler(0, 0, 0);
                        barGD.gameObject.SetActive(false);
                    }
                }
                else
                {
                    fish.localPosition = Tools.CalPointBySpeed(fish.localPosition, piaoBox.transform.localPosition, 5);
                }
            }
            
        }, true);
    }
    /// <summary>
    /// 收杆
    /// </summary>
    /// <param name="hasFish">是否提上来</param>
    void CarryRod(bool hasFish)
    {
        // Ends an attempt. With a fish, it either rolls a random event popup or a weighted catch
        // that is saved to the user's fish map, then sends the hooked fish back to wandering.
        // Without one, it restarts charging and lets the hooked fish swim away.
        canCarry = false;
        if (hasFish)
        {
            // State 1 makes OnClickStart call StopEnergy, which leaves state 3, so the start
            // button stays inert until a popup close handler sets state 2.
            startStatus = 1;
            OnClickStart();
            Timer.Remove("Hook");
            Timer.Remove("takeDelay");
            PlayAudio("Success");
            StopPiao("3");
            HideBoWen();
            // During the tutorial only the tutorial step advances and no result animation plays.
            if (DataMgr.Ins.UserData.rookie)
            {
                rookie.NextTask(5, DataMgr.Ins.UserData.rookie);
                bar.fillAmount = 0;
                barGD.gameObject.SetActive(barShow);
            }
            else
            {
                line.gameObject.SetActive(false);
                bar.fillAmount = 0;
                barRed.SetActive(false);
                barText.text = "0";
                barStar.rotation = Quaternion.Euler(0, 0, 0);
                barGD.gameObject.SetActive(false);
                resoutEffect.AnimationState.SetAnimation(0, "bao2", false);
                resoutEffect.AnimationState.SetAnimation(1, "xunhuan", true);
            }
            canCarry = false;
            
            // fishBite is set only in Hook's bite phase, so landing with no bitten fish skips the
            // reward roll.
            if (fishBite != null)
            { // 随机出 意外 
                // The event popup's own close button stays disabled until one of its choices
                // finishes.
                defeatBox.transform.GetComponent<Button>().enabled = false;
                var randomList = TableDataMgr.Ins.randomList;
                var interesttable = TableDataMgr.Ins.interestList;
                // rates is 15 to 24 and the roll is 0 to 99 inclusive, so the chance of an event
                // is 16% to 25%.
                int rates = UnityEngine.Random.Range(15,25); // 随机比例
                if (UnityEngine.Random.Range(0, 100) <= rates)
                {
                    defeatBox.gameObject.SetActive(true);
                    // Rolls past the table's length are folded to index 7, which also sets the PLP
                    // animations; for example a table of 10 rows gives rolls 0 to 14, and 7 to 14
                    // all become 7.
                    int randomIndex = UnityEngine.Random.Range(0, randomList.Count+5); // 随机到的 【垃圾or闲趣】
                    if (randomIndex >= 7)
                    {
                        randomIndex = 7;
                        defeatEffect.AnimationState.SetAnimation(0, "PLP01", false);
                        defeatEffect.AnimationState.SetAnimation(1, "PLP02", true);
                    }
                    var randomFish = randomList[randomIndex];
                    
                    var iconc = defeatBox.transform.Find("fish_img");
                    iconc.GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/Random/" + randomFish["img"].ToString());
                    defeatBox.transform.Find("name").GetComponent<Text>().text = "名称：" + randomFish["name"].ToString();
                    // Type 1: after 1 s two choice buttons appear; the left adds and the right
                    // removes 1 to 199 coins, shown as a rising number.
                    if (randomFish["type"].ToString() == "1") // 随机到垃圾
                    {
                        defeatBox.transform.Find("weight").GetComponent<Text>().text = randomFish["des"].ToString();
                        defeatEffect.AnimationState.SetAnimation(0, "WP01", false);
                        defeatEffect.AnimationState.SetAnimation(1, "WP02", true);
                        defeatBox.transform.Find("weight/BGroup/l").gameObject.SetActive(false);
                        defeatBox.transform.Find("weight/BGroup/r").gameObject.SetActive(false);
                        defeatBox.transform.Find("weight/BGroup/P").gameObject.SetActive(false);
                        Timer.Remove("BGroupButton1");
                        // Timer started without the repeat flag; the buttons are revealed 1 s
                        // after the popup opens.
                        Timer.Start("BGroupButton1", 1f, () =>
                        {
                            defeatBox.transform.Find("weight/BGroup/l").gameObject.SetActive(true);
                            defeatBox.transform.Find("weight/BGroup/r").gameObject.SetActive(true);
                        });
                        defeatBox.transform.Find("weight/BGroup/l").GetComponent<Button>().onClick.AddListener(() => {
                            // Both choices drop both listeners first, so only one choice counts,
                            // and the listeners added the next time the event rolls do not stack
                            // on old ones.
                            defeatBox.transform.Find("weight/BGroup/l").GetComponent<Button>().onClick.RemoveAllListeners();
                            defeatBox.transform.Find("weight/BGroup/r").GetComponent<Button>().onClick.RemoveAllListeners();
                            int phoneCoin = UnityEngine.Random.Range(1, 200);
                            iconc.Find("rew").gameObject.SetActive(true);
                            iconc.Find("rew/result1").gameObject.SetActive(true);
                            iconc.Find("rew/result2").gameObject.SetActive(false);
                            iconc.Find("rew/result1").GetComponent<Text>().text = "+" + phoneCoin.ToString();
                            var old = iconc.Find("rew").position;
                            iconc.Find("rew").transform.DOScale(Vector3.one * 1.4f,1.5f);
                            // When the 1.5 s rise ends, the badge is reset to its start position
                            // and scale, the popup closes and charging restarts in state 2.
                            iconc.Find("rew").transform.DOMoveY(old.y + 0.5f, 1.5f).OnComplete(() =>
                            {
                                iconc.Find("rew").transform.position = old;
                                iconc.Find("rew").transform.localScale = Vector3.one;
                                iconc.Find("rew").gameObject.SetActive(false);
                                defeatBox.transform.GetComponent<Button>().enabled = true;
                                defeatBox.gameObject.SetActive(false);
                                line.gameObject.SetActive(true);
                                barShow = true;
                                startStatus = 2;
                                OnClickStart();
                            });
                            DataMgr.Ins.UserData.coin += (phoneCoin);
                            EventMgr.Instance.Send("UpdateMsg", null);
                        });
                        defeatBox.transform.Find("weight/BGroup/r").GetComponent<Button>().onClick.AddListener(() => {
                            defeatBox.transform.Find("weight/BGroup/l").GetComponent<Button>().onClick.RemoveAllListeners();
                            defeatBox.transform.Find("weight/BGroup/r").GetComponent<Button>().onClick.RemoveAllListeners();
                            int phoneCoin = UnityEngine.Random.Range(1, 200);
                            iconc.Find("rew").gameObject.SetActive(true);
                            iconc.Find("rew/result1").gameObject.SetActive(false);
                            iconc.Find("rew/result2").gameObject.SetActive(true);
                            iconc.Find("rew/result2").GetComponent<Text>().text = "-" + phoneCoin.ToString();
                            var old = iconc.Find("rew").position;
                            iconc.Find("rew").transform.DOScale(Vector3.one * 1.4f, 1.5f);
                            iconc.Find("rew").transform.DOMoveY(old.y + 0.5f, 1.5f).OnComplete(() =>
                            {
                                iconc.Find("rew").transform.position = old;
                                iconc.Find("rew").transform.localScale = Vector3.one;
                                iconc.Find("rew").gameObject.SetActive(false);
                                defeatBox.transform.GetComponent<Button>().enabled = true;
                                defeatBox.gameObject.SetActive(false);
                                line.gameObject.SetActive(true);
                                barShow = true;
                                startStatus = 2;
                                OnClickStart();
                            });
                            DataMgr.Ins.UserData.coin -= (phoneCoin);
                            EventMgr.Instance.Send("UpdateMsg", null);
                        });
                    }
                    else if (randomFish["type"].ToString() == "2") // 随机到闲趣
                    {
                        // Type 2 clears the text, shows the P button after 1 s, and on press shows
                        // a random story from the interest table.
                        var weight = defeatBox.transform.Find("weight");
                        weight.GetComponent<Text>().text = string.Empty;
                        defeatEffect.AnimationState.SetAnimation(0, "PLP01", false);
                        defeatEffect.AnimationState.SetAnimation(1, "PLP02", true);
                        weight.Find("BGroup/l").gameObject.SetActive(false);
                        weight.Find("BGroup/r").gameObject.SetActive(false);
                        weight.Find("BGroup/P").gameObject.SetActive(false);
                        Timer.Remove("BGroupButton2");
                        Timer.Start("BGroupButton2", 1f, () =>
                        {
                            weight.Find("BGroup/P").gameObject.SetActive(true);
                        });


                        // 人生小剧场
                        weight.Find("BGroup/P").GetComponent<Button>().onClick.AddListener(() => {
                            weight.Find("BGroup/P").GetComponent<Button>().onClick.RemoveAllListeners();
                            var storybookBG = transform.Find("storybookBG");
                            storybookBG.gameObject.SetActive(true);
                            storybookBG.Find("storybook/story").GetComponent<Text>().text = interesttable[UnityEngine.Random.Range(0, interesttable.Count)]["str"].ToString();
                            storybookBG.Find("storybook").localScale = Vector3.zero;
                            // The story card grows from zero over 1 s; only then can a tap on the
                            // story background close both popups and restart charging.
                            storybookBG.Find("storybook").DOScale(Vector3.one, 1f).OnComplete(()=> {
                                defeatBox.transform.GetComponent<Button>().enabled = true;
                                storybookBG.GetComponent<Button>().onClick.RemoveAllListeners();
                                storybookBG.GetComponent<Button>().onClick.AddListener(()=> {
                                    defeatBox.gameObject.SetActive(false);
                                    storybookBG.gameObject.SetActive(false);
                                    line.gameObject.SetActive(true);
                                    barShow = true;
                                    startStatus = 2;
                                    OnClickStart();
                                });
                            });
                        });
                    }
                }
                else
                {
                    // Normal catch: the popup ignores taps for its first 1.5 s.
                    resultBox.gameObject.SetActive(true);
                    resultBox.transform.GetComponent<Button>().enabled = false;
                    Timer.Start("resultBoxOpen", 1.5f, () =>
                    {
                        resultBox.transform.GetComponent<Button>().enabled = true;
                    });

                    int allWeigth = 0;
                    List<int> fishLevelList = new List<int>();
                    float iconPercent2 = 0;
                    float iconPercent3 = 0;
                    // Size comes from the fish name: BFish draws from big ids, MFish from medium
                    // with a 15% bonus icon chance, and any other fish from small with 25% and 10%
                    // chances.
                    if (fishBite.name.Contains("BF"))
                    {
                        fishLevelList = bigID;
                    }
                    else if (fishBite.name.Contains("MF"))
                    {
                        fishLevelList = mediumID;
                        iconPercent2 = 15;
                    }
                    else
                    {
                        fishLevelList = smallID;
                        iconPercent2 = 25;
                        iconPercent3 = 10f;
                    }
                    foreach (var item in fishLevelList)
                    {
                        allWeigth += (int)TableDataMgr.Ins.fishList[item]["weight"];
                    }
                    // Weighted pick: the roll covers 0 to the total weight, and the first id whose
                    // running sum reaches it wins; for example weights 10 and 30 give the first id
                    // for rolls 0 to 10 and the second for 11 to 40. With an empty list no
                    // iteration runs and needFishID stays 0.
                    int randomsID = UnityEngine.Random.Range(0, allWeigth + 1);
                    int needFishID = 0;
                    foreach (var item in fishLevelList)
                    {
                        needFishID += (int)TableDataMgr.Ins.fishList[item]["weight"];
                        if (needFishID >= randomsID)
                        {
                            needFishID = item;
                            break;
                        }
                    }
                    // Each roll is 0 to 99 against the percentage, so 15 succeeds 16 times in 100;
                    // reaching 3 needs both rolls to succeed.
                    int fishSource = 1;
                    if(iconPercent2 > 0 && UnityEngine.Random.Range(0, 100) <= iconPercent2)
                    {
                        fishSource += 1;
                    }
                    if (iconPercent3 > 0 && UnityEngine.Random.Range(0, 100) <= iconPercent3)
                    {
                        fishSource += 1;
                    }
                    resoutSicon2.SetActive(fishSource == 2);
                    resoutSicon3.SetActive(fishSource == 3);
                    resoutScount2.SetActive(fishSource == 2);
                    resoutScount3.SetActive(fishSource == 3);
                    // The matching count badge pops from ten times its size down to normal over
                    // 0.3 s.
                    resoutScount2.transform.localScale = Vector3.one * 10;
                    resoutScount3.transform.localScale = Vector3.one * 10;
                    resoutScount2.transform.DOScale(1, 0.3f);
                    resoutScount3.transform.DOScale(1, 0.3f);
                    resultBox.transform.Find("fish_img").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/" + TableDataMgr.Ins.fishList[needFishID]["img"].ToString());
                    resultBox.transform.Find("name").GetComponent<Text>().text = "名称：" + TableDataMgr.Ins.fishList[needFishID]["name"].ToString();
                    fishBite = null;
                    var userFishMap = DataMgr.Ins.UserData.userFishMap;
                    // An id already caught goes through updateUserFishCount with the count + 1; a
                    // new id is written directly as "1".
                    if (userFishMap.ContainsKey(needFishID.ToString()))
                    {
                        DataMgr.Ins.UserData.updateUserFishCount(needFishID, Int32.Parse(userFishMap[needFishID.ToString()])+1);
                    }
                    else
                    {
                        userFishMap[needFishID.ToString()] = "1";
                    }
                    AchievementMgr.Ins.updatePro(TaskAchievType.DiaoYuDaRen, 1);
                    TaskMgr.Ins.updatePro(TaskAchievType.DiaoYuDaRen, 1);
                }
            }
            
            // The hooked fish gets a new random spot and resumes normal wandering, and the bobber
            // returns beside the fisher.
            if (curHookFish != null)
            {
                RandomPosition(curHookFish);
                Swimming(curHookFish);
                roleAni.CrossFade("rest");
                piaoBox.transform.position = roleAni.transform.position + new Vector3(-0.4f, 0.1f, 0);
            }
        }
        else
        {
            // Reeling in empty goes back to state 2, which starts a new charge at once.
            startStatus = 2;
            OnClickStart();
            Timer.Remove("Hook");
            StopAudio();
            StopPiao("3");
            HideBoWen();
            piaoBox.transform.position = roleAni.transform.position + new Vector3(-0.4f, 0.1f, 0);
            if (curHookFish != null)
            {
                // The hooked fish swims off along a leaving curve.
                Swimming(curHookFish, true);
            }
        }
    }
    /// <summary>
    /// 播放浮标动画
    /// </summary>
    void PlayPiao(string name)
    {
        // Bobs the bobber sprite up and down every 0.01 s after snapping it through StopPiao. "1"
        // is a gentle float, 0.5 per tick within 10 of -152; any other name is a plunge, 20 per
        // tick within 40 of -265.
        Vector2 downV = new Vector2();

        float maxY = 0; float maxDifY = 10; float curY = 0; float difY = -5;

        if (name.Equals("1"))
        {
            maxY = -152; maxDifY = 10; difY = -0.5f; curY = -152;
        }
        else
        {
            difY = -20; maxDifY = 40; maxY = -265; curY = -265;
        }
        StopPiao(name);
        Timer.Start("Piao" + name, 0.01f, () =>
         {
             curY += difY;
             // The 150 offset places the float between local y -12 and 8 and the plunge between
             // -155 and -75.
             downV.y = curY + 150;
             piao.localPosition = downV;
             // The direction flips at each edge; for example the float starts at -152 going down,
             // reaches -162 after 20 ticks, then rises to -142.
             if (curY >= maxY + maxDifY)
             {
                 difY = -Math.Abs(difY);
             }
             else if (curY <= maxY - maxDifY)
             {
                 difY = Math.Abs(difY);
             }
         }, true);
    }
    /// <summary>
    /// 关闭浮标动画
    /// </summary>
    /// <param name="name"></param>
    void StopPiao(string name)
    {
        // Both bob timers are removed, whichever name is passed, and the sprite snaps to y -152
        // for "1", 80 for "2" and 200 for anything else.
        Timer.Remove("Piao1");
        Timer.Remove("Piao2");
        if (name.Equals("1"))
        {
            piaoDown.y = -152;
            piao.localPosition = piaoDown;
        }
        else if(name.Equals("2"))
        {
            piaoDown.y = 80;
            piao.localPosition = piaoDown;
        }
        else
        {
            piaoDown.y = 200;
            piao.localPosition = piaoDown;
        }
    }
    /// <summary>
    /// 储存能量
    /// </summary>
    void StorageEnergy()
    {
        // Starts the charge loop. The tutorial step is advanced before the guard, and a second
        // call while already in state 1 changes nothing else.
        rookie.NextTask(2, DataMgr.Ins.UserData.rookie);
        if (startStatus == 1) return;
        startStatus = 1;
        Vector3 handAngle = new Vector3();
        energy = 0;
        imgArea.gameObject.SetActive(true);
        area_mask.gameObject.SetActive(true);
        // The area mask starts at a scale of 0.16 and then follows the energy value on each tick.
        Vector3 scale = new Vector3(energy + 0.16f, energy + 0.16f, 1);
        imgArea.transform.localScale = scale;
        Timer.Remove("energy");
        Timer.Start("energy", 0.01f, () =>
        {
            // Energy swings between 0 and 1 in steps of 0.02, so one full swing from 0 to 1 takes
            // 50 ticks.
            if (energy >= 1)
            {
                energy = 1;
                difEnergy = -0.02f;
            }
            else if (energy <= 0)
            {
                energy = 0;
                difEnergy = 0.02f;
            }

            // The tick after StopEnergy keeps the current energy as the cast strength, hides the
            // charge visuals and ends the loop.
            if (startStatus == 3)
            {
                paoganDis = energy;
                energy = 0;
                scale.x = energy;
                scale.y = energy;
                imgArea.transform.localScale = scale;
                handAngle.z = energy * -180 + 90;
                imgArea.gameObject.SetActive(false);
                area_mask.gameObject.SetActive(false);
                Timer.Remove("energy");
                // Each cast spends one from the user's fish count; with none left, the title panel
                // opens and state 4 through OnClickStart resets the bar and starts a new charge.
                if (DataMgr.Ins.UserData.fishNumber > 0)
                {
                    DataMgr.Ins.UserData.fishNumber--;
                    FixedMainTitle.Ins.UpdataFishCount();
                    ThrowRod();
                }
                else
                {
                    FixedMainTitle.Ins.ShowPanel();
                    this.startStatus = 4;
                    OnClickStart();
                }
            }
            else
            {
                energy += difEnergy;
                imgEnergy.fillAmount = energy;
                scale.x = energy;
                scale.y = energy;
                imgArea.transform.localScale = scale;
                // The hand sweeps from 90 degrees at no charge to -90 at full charge; for example
                // half charge points it at 0.
                handAngle.z = energy * -180 + 90;
                imgHand.eulerAngles = handAngle;
            }
        }, true);
    }
    /// <summary>
    /// 停止储存能量
    /// </summary>
    void StopEnergy()
    {
        // Only changes the state; the running charge loop sees state 3 on its next tick and casts.
        this.startStatus = 3;
    }
    /// <summary>
    /// 播放音乐
    /// </summary>
    /// <param name="name"></param>
    void PlayAudio(string name)
    {
        // The bite, splash and success sounds stop all four sources before playing, while the
        // button click plays over what is already playing; unknown names do nothing.
        switch (name)
        {
            case "SG":
                StopAudio();
                audioSG.Play();
                break;
            case "Btn":
                audioBtn.Play();
                break;
            case "LS":
                StopAudio();
                audioLS.Play();
                break;
            case "Success":
                StopAudio();
                audioSuccess.Play();
                break;
        }
    }
    /// <summary>
    /// 停止音乐
    /// </summary>
    void StopAudio()
    {
        // Stops whichever of the four sources are playing; the ambient clip on audioTool is not
        // touched.
        if (audioSG.isPlaying == true)
            audioSG.Stop();
        if (audioBtn.isPlaying == true)
            audioBtn.Stop();
        if (audioLS.isPlaying == true)
            audioLS.Stop();
        if (audioSuccess.isPlaying == true)
            audioSuccess.Stop();
    }
    /// <summary>
    /// 刷新鱼活动
    /// </summary>
    void AwareFishSwimming()
    {
        // Cancels the turn, approach and bite timers, reels in empty, and sends every fish from
        // the last cast back to normal wandering.
        Timer.Remove("RotateToPiao");
        Timer.Remove("Hook");
        Timer.Remove("takeDelay");
        CarryRod(false);
        if (awareList == null) return;
        for (int i = 0; i < awareList.Count; i++)
        {
            Timer.Remove("MoveToPiao" + awareList[i].name);
            Swimming(awareList[i]);
        }
        awareList.Clear();
    }

    /// <summary>
    /// 刷新所有鱼运动
    /// </summary>
    void AllSwimming()
    {
        // Guard for a call before OnInti has created the list; Swimming replaces each fish's
        // timer, so repeated calls do not stack.
        if (fishList == null) return;
        for (int i = 0; i < fishList.Count; i++)
        {
            Swimming(fishList[i]);
        }
    }

    #region 屏幕适配
    public void ScreenAdapt()
    {
        Vector3 tempV = fishBox.transform.Find("yundaoying/yun").localPosition;
        // Integer arithmetic scaled from a 1920 high reference; for example a 2400 pixel screen
        // gives 1347 × 2400 / 1920 = 1683 after truncation.
        tempV.y = 1347 * Screen.height / 1920;

        fishBox.transform.Find("yundaoying/yun").localPosition = tempV;
    }
    #endregion 屏幕适配

    public override void OnEnter()
    {
        // The task panel is shown only outside the tutorial.
        base.OnEnter();
        FixedMainTitle.Ins.SetTopType(TitleType.OnlyTitle);
        this.gameObject.SetActive(true);
        resultBox.gameObject.SetActive(false);
        defeatBox.gameObject.SetActive(false);
        if (!DataMgr.Ins.UserData.rookie)
        {
            FixedTask.Ins.Show();
        }
        // RefScene ends by starting a charge, so the player can cast as soon as the screen opens.
        RefScene();//切换界面时设置背景
        // Restarts every fish's wandering timer on each entry.
        AllSwimming();
    }
    /// <summary>
    /// Forces state 4 so OnClickStart clears the bite, fish and bar, then removes the bar, cast
    /// and charge timers. RefScene starts the charge loop again on the next OnEnter.
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();
        gameObject.SetActive(false);
        startStatus = 4;
        OnClickStart();
        Timer.Remove("Huitui");
        Timer.Remove("Xuli");
        Timer.Remove("panganDelay");
        Timer.Remove("paogan");
        Timer.Remove("energy");
    }

    /// <summary>
    /// 刷新场景
    /// </summary>
    public void RefScene()
    {
        // Rebuilds the per-scene data on every entry: gear bonuses into hookInfo, the scene's fish
        // ids split by shadow size, scene artwork and ambient audio. It then starts charging.
        canfishID.Clear();
        bigID.Clear();
        mediumID.Clear();
        smallID.Clear();
        // Each gear bonus is the value column of the item the user has equipped in that slot.
        hookInfo.finsh = finsh_powre+(int)TableDataMgr.Ins.gearList[DataMgr.Ins.UserData.fishrodID]["value"];
        hookInfo.struggle = struggle_powre+(int)TableDataMgr.Ins.gearList[DataMgr.Ins.UserData.fishhookID]["value"];
        hookInfo.attract = attract_powre+(int)TableDataMgr.Ins.gearList[DataMgr.Ins.UserData.baitID]["value"];
        hookInfo.rate = rate+(int)TableDataMgr.Ins.gearList[DataMgr.Ins.UserData.fishcorkID]["value"];
        int sceneId = UIChoose.sceneId;
        // Shadow 3 is small, 2 medium and 1 big, matching the fish built by CloneFish; an id with
        // any other shadow goes only into canfishID.
        foreach (var fishid in (string[])(TableDataMgr.Ins.fishingList[sceneId]["fish"]))
        {
            canfishID.Add(int.Parse(fishid));
            if ((int)(TableDataMgr.Ins.fishList[int.Parse(fishid)]["shadow"]) == 3)
            {
                smallID.Add(int.Parse(fishid));
            }
            else if ((int)(TableDataMgr.Ins.fishList[int.Parse(fishid)]["shadow"]) == 2)
            {
                mediumID.Add(int.Parse(fishid));
            }
            else if ((int)(TableDataMgr.Ins.fishList[int.Parse(fishid)]["shadow"]) == 1)
            {
                bigID.Add(int.Parse(fishid));
            }
        }

        barGD.gameObject.SetActive(canCarry);
        transform.Find("role/phoneTarget").gameObject.SetActive(DataMgr.Ins.UserData.rookie);

        // sceneId counts from 1, so scene 1 uses texture set 0 and clip 0; the sprite order is
        // background, top foreground, bottom foreground.
        img_bg.sprite = UILogin.texture[sceneId - 1].sprites[0];
        foreground_t.sprite = UILogin.texture[sceneId - 1].sprites[1];
        foreground_d.sprite = UILogin.texture[sceneId - 1].sprites[2];
        audioTool.clip = clipList[sceneId - 1];
        audioTool.audioS.clip = clipList[sceneId - 1];
        audioTool.audioS.Play();
        barShow = true;
        // State 2 plus OnClickStart starts a fresh charge.
        startStatus = 2;
        OnClickStart();
    }

    /// <summary>
    /// Set when a fish bites so other fish heading to the bobber turn away; FishesBeAware clears it
    /// on the next cast.
    /// </summary>
    bool isLeave;
    /// <summary>
    /// The fish currently on the hook, set in the bite phase of Hook; CarryRod rolls a reward only
    /// while it is set and clears it after a normal catch.
    /// </summary>
    Transform fishBite;
}
