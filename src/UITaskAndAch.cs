/*
 * Drives the task and achievement panel. OnInti caches child transforms, wires the task buttons
 * and close actions, and starts the rookie guide. OnEnter selects a tab from the static togId,
 * then rebuilds the current-task view and the achievement list. Claim buttons take a normal reward
 * directly, or a double reward after a rewarded video, then show the showReward popup and refresh.
 * The "go" buttons close this panel and open the screen matching the config's type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;

public class UITaskAndAch : UIBase
{
    Transform taskTf;
    Transform achTf;

    Transform achItem;
    Transform showReward;
    /// <summary>
    /// Snapshot taken by RefreshCurTask. The task buttons act on taskId and status, so the snapshot
    /// must be refreshed whenever the current task changes.
    /// </summary>
    int taskId;
    TaskMgr.TaskStatus status;
    Dictionary<int, Transform> achTfmMap;
    Button black;
    Transform togTask;
    Transform togAch;

    /// <summary>
    /// Tab to select on the next OnEnter: 1 is tasks, 2 is achievements, and 0 leaves the toggles
    /// as they are. It is reset to 0 on exit.
    /// </summary>
    public static int togId;
    /// <summary>
    /// Achievement rows created by RefreshAch; they are destroyed at the start of the next rebuild.
    /// </summary>
    List<Transform> achTfmList;
    /// <summary>
    /// Guide data set on the component; Init runs before ShowMask is given it.
    /// </summary>
    public RookieData rook;

    /// <summary>
    /// Children are found by fixed paths, so renaming them in the prefab leads to null references
    /// here.
    /// </summary>
    public override void OnInti()
    {
        taskTf = transform.Find("task");
        achTf = transform.Find("ach");

        achItem = transform.Find("ach/mask/itemGroup/item");
        showReward = transform.Find("showReward");
        togTask = transform.Find("togs/tog1");
        togAch = transform.Find("togs/tog2");

        taskTf.Find("bt_qw").GetComponent<Button>().onClick.AddListener(OnTaskGo);
        taskTf.Find("bt_zjlq").GetComponent<Button>().onClick.AddListener(OnTaskGetReward);
        taskTf.Find("bt_sblq").GetComponent<Button>().onClick.AddListener(OnTaskGetDoubleReward);

        black = transform.Find("blackMask").GetComponent<Button>();
        transform.Find("exit").GetComponent<Button>().onClick.AddListener(() => { UIMgr.Ins.CloseUI(); });
        black.onClick.AddListener(() => { UIMgr.Ins.CloseUI(); });


        //新手指引
        rook.Init();
        // Guide step 0. Its callback calls OnTaskGo, which uses taskId; taskId stays 0 until
        // RefreshCurTask runs in OnEnter.
        RookieLeader.Ins.ShowMask(rook, 0, () => { OnTaskGo(); });

        // The collections are created here, so RefreshAch cannot run before OnInti.
        taskId = 0;
        achTfmMap = new Dictionary<int, Transform>();
        achTfmList = new List<Transform>();

    }

    public override void OnEnter()
    {
        ChangeTog(togId);
        base.OnEnter();
        RefreshCurTask();
        RefreshAch();
    }

    public override void OnExit()
    {
        base.OnExit();
        // Resetting means a later open without a preset togId keeps whatever tab the toggles show.
        togId = 0;
    }

    /// <summary>
    /// taskId 0 means no task is left, and the all-done view is shown instead of the task details.
    /// </summary>
    void RefreshCurTask()
    {
        TaskMgr.Task task = TaskMgr.Ins.getCurTask();

        if (task.taskId != 0)
        {
            Dictionary<string, object> dic = TableDataMgr.Ins.getTaskConf(task.taskId);
            // With no config, the view keeps its previous contents, but taskId and status are
            // still updated below.
            if (dic != null)
            {
                // The target grows with each completion: value + value_up × finishTimes. For
                // example, value 10, value_up 5 and two completions give 20.
                int max = int.Parse(dic["value"].ToString()) + int.Parse(dic["value_up"].ToString()) * task.finishTimes;

                // desc is a format string whose {0} receives the computed target.
                string desc = string.Format(dic["desc"].ToString(), max);

                taskTf.Find("icon_bg/icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/Task/" + dic["img"].ToString());
                taskTf.Find("name_bg/name").GetComponent<Text>().text = dic["name"].ToString();
                taskTf.Find("desc").GetComponent<Text>().text = desc;
                // Fill is count divided by target as a 0–1 fraction; 5 of 20 gives 0.25.
                taskTf.Find("pro_bg/pro").GetComponent<Image>().fillAmount = float.Parse(task.count.ToString()) / max;
                taskTf.Find("pro_bg/text").GetComponent<Text>().text = task.count.ToString() + "/" + max;
                taskTf.Find("reward/num").GetComponent<Text>().text = dic["gold"].ToString();
                taskTf.Find("id").GetComponent<Text>().text = dic["id"].ToString();

                taskTf.Find("quanbuwancheng").gameObject.SetActive(false);
                taskTf.Find("name_bg").gameObject.SetActive(true);
                taskTf.Find("icon_bg").gameObject.SetActive(true);
                taskTf.Find("pro_bg").gameObject.SetActive(true);
                taskTf.Find("desc").gameObject.SetActive(true);
                taskTf.Find("reward").gameObject.SetActive(true);

                // A finished task hides "go", shows both claim buttons and advances the guide to
                // step 1.
                if (task.status == TaskMgr.TaskStatus.FINISH)
                {
                    RookieLeader.Ins.ShowMask(rook, 1, null);
                    taskTf.Find("bt_qw").gameObject.SetActive(false);
                    taskTf.Find("bt_zjlq").gameObject.SetActive(true);
                    taskTf.Find("bt_sblq").gameObject.SetActive(true);
                    taskTf.Find("jinxingzhong").gameObject.SetActive(false);
                }
                else
                {
                    taskTf.Find("bt_qw").gameObject.SetActive(true);
                    taskTf.Find("bt_zjlq").gameObject.SetActive(false);
                    taskTf.Find("bt_sblq").gameObject.SetActive(false);
                    taskTf.Find("jinxingzhong").gameObject.SetActive(false);
                }
            }
        }
        else
        {
            taskTf.Find("quanbuwancheng").gameObject.SetActive(true);
            taskTf.Find("name_bg").gameObject.SetActive(false);
            taskTf.Find("icon_bg").gameObject.SetActive(false);
            taskTf.Find("pro_bg").gameObject.SetActive(false);
            taskTf.Find("desc").gameObject.SetActive(false);
            taskTf.Find("reward").gameObject.SetActive(false);
            taskTf.Find("bt_qw").gameObject.SetActive(false);
            taskTf.Find("bt_zjlq").gameObject.SetActive(false);
            taskTf.Find("bt_sblq").gameObject.SetActive(false);
            taskTf.Find("jinxingzhong").gameObject.SetActive(false);
        }

        // Stored after either branch, so the buttons work with the latest task even in the
        // all-done case.
        taskId = task.taskId; 
        status = task.status;
    }

    //去完成
    void OnTaskGo()
    {
        // Closes this panel before opening the destination; a type with no matching branch only
        // closes it.
        Dictionary<string, object> conf = TableDataMgr.Ins.getTaskConf(taskId);
        if (conf != null)
        {
            UIMgr.Ins.CloseUI();
            // Each type matches at most one of these independent checks, so only one screen opens.
            TaskAchievType type = (TaskAchievType)int.Parse(conf["type"].ToString());
            if (type == TaskAchievType.DiaoYuDaRen)
            {
                UIMgr.Ins.OpenUI(UIForm.UIChoose);
            }
            if (type == TaskAchievType.ShouJiAiHao || type == TaskAchievType.YuLeYiXia)
            {
                UIMgr.Ins.OpenUI(UIForm.UIFishingGround);
            }
            if (type == TaskAchievType.CaiDaQiChu || type == TaskAchievType.QuanTaoZhuangBei)
            {
                UIMgr.Ins.OpenUI(UIForm.UIFishingGear);
            }
            if (type == TaskAchievType.PengRengShouYi || type == TaskAchievType.JianDuoShiGuang)
            {
                UIMgr.Ins.OpenUI(UIForm.UIKitchen);
            }
            if (type == TaskAchievType.GuiBingFuWu || type == TaskAchievType.WeiLiShiTu)
            {
                UIMgr.Ins.OpenUI(UIForm.UIGameMain);
            }
        }
    }

    //任务领取奖励
    void OnTaskGetReward()
    {
        // Uses the status snapshot. getTaskReward returns the coins granted, and a non-positive
        // result counts as a failed claim and shows a tip.
        if (status == TaskMgr.TaskStatus.FINISH)
        {
            int reward = TaskMgr.Ins.getTaskReward(1);
            if (reward > 0)
            {
                showReward.Find("coin_num").GetComponent<Text>().text = reward.ToString();
                showReward.gameObject.SetActive(true);
                // Refreshing picks up the next task and updates the snapshot, so the same reward
                // cannot be claimed again from stale status.
                RefreshCurTask();
            }
            else
            {
                UIMgr.Ins.Tips("领取失败", false);
            }
        }
        else
        {
            UIMgr.Ins.Tips("任务未完成，不可领取奖励", false);
        }
    }

    //任务领取翻倍奖励
    void OnTaskGetDoubleReward()
    {

        // Starts the ad only for a finished task. Otherwise nothing happens, unlike the normal
        // claim, which shows a tip.
        if (status == TaskMgr.TaskStatus.FINISH)
        {
            // TaskDoubleReward is handed to ShowAd as its callback, and the claim is made with
            // argument 2 instead of 1.
            CSJMgrAndroid.ins.ShowAd(VideoType.Reward, TaskDoubleReward);
        }

    }

    /// <summary>
    /// Does not recheck status; it relies on the check made before the ad was shown.
    /// </summary>
    void TaskDoubleReward()
    {
        int reward = TaskMgr.Ins.getTaskReward(2);
        if (reward > 0)
        {
            showReward.Find("coin_num").GetComponent<Text>().text = reward.ToString();
            showReward.gameObject.SetActive(true);
            RefreshCurTask();
        }
    }


    /// <summary>
    /// The null check skips rows already destroyed elsewhere; the list is emptied in every case.
    /// </summary>
    public void clearAchTmf()
    {
        for (int i = 0; i < achTfmList.Count; i++)
        {
            if (achTfmList[i] != null)
            {
                Destroy(achTfmList[i].gameObject);
            }
        }
        achTfmList.Clear();
    }

    /// <summary>
    /// Destroys the previous rows, then clones achItem once per achievement. Each row's buttons get
    /// listeners bound to that row's id, and old listeners go away with the destroyed rows.
    /// </summary>
    void RefreshAch()
    {
        clearAchTmf();
        List<AchievementMgr.Achievement> achList = AchievementMgr.Ins.getAchList();
        for (int i = 0; i < achList.Count; i++)
        {
            // Declared inside the loop, so each lambda below captures its own achievement id.
            int achId = achList[i].achId;
            int count = achList[i].count;
            AchievementMgr.AchievementStatus status = achList[i].status;

            // The config is used without a null check, so every listed achievement needs a table
            // entry.
            Dictionary<string, object> conf = TableDataMgr.Ins.getAchievementConf(achList[i].achId);
            GameObject obj = Instantiate(achItem.gameObject, achItem.parent);
            Transform tsf = obj.transform;
            tsf.Find("icon_bg/icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/Ach/" + conf["img"].ToString());
            tsf.Find("name").GetComponent<Text>().text = conf["name"].ToString();
            tsf.Find("pro_text").GetComponent<Text>().text = "(" + count + "/" + conf["value"].ToString() + ")";
            tsf.Find("reward/num").GetComponent<Text>().text = conf["gold"].ToString();
            tsf.Find("desc").GetComponent<Text>().text = string.Format(conf["desc"].ToString(), conf["value"].ToString());
            tsf.Find("id").GetComponent<Text>().text = conf["id"].ToString();

            // Zero progress shows "go" whatever the status. Otherwise FINISH shows the claim
            // buttons, ALLFINISH shows the completed mark, and any other status shows "go".
            if (count == 0)
            {
                tsf.Find("bt_qw").gameObject.SetActive(true);
                tsf.Find("bt_zjlq").gameObject.SetActive(false);
                tsf.Find("bt_sblq").gameObject.SetActive(false);
                tsf.Find("jinxingzhong").gameObject.SetActive(false);
                tsf.Find("yiwancheng").gameObject.SetActive(false);
            }
            else if (status == AchievementMgr.AchievementStatus.FINISH)
            {
                tsf.Find("bt_qw").gameObject.SetActive(false);
                tsf.Find("bt_zjlq").gameObject.SetActive(true);
                tsf.Find("bt_sblq").gameObject.SetActive(true);
                tsf.Find("jinxingzhong").gameObject.SetActive(false);
                tsf.Find("yiwancheng").gameObject.SetActive(false);
            }
            else if (status == AchievementMgr.AchievementStatus.ALLFINISH)
            {
                tsf.Find("bt_qw").gameObject.SetActive(false);
                tsf.Find("bt_zjlq").gameObject.SetActive(false);
                tsf.Find("bt_sblq").gameObject.SetActive(false);
                tsf.Find("jinxingzhong").gameObject.SetActive(false);
                tsf.Find("yiwancheng").gameObject.SetActive(true);
            }
            else
            {
                tsf.Find("bt_qw").gameObject.SetActive(true);
                tsf.Find("bt_zjlq").gameObject.SetActive(false);
                tsf.Find("bt_sblq").gameObject.SetActive(false);
                tsf.Find("jinxingzhong").gameObject.SetActive(false);
                tsf.Find("yiwancheng").gameObject.SetActive(false);
            }

            //btn_qw点击
            tsf.Find("bt_qw").GetComponent<Button>().onClick.AddListener(() => { OnAchGo(achId); });
            tsf.Find("bt_zjlq").GetComponent<Button>().onClick.AddListener(() => { OnAchGetReward(achId); }); 
            tsf.Find("bt_sblq").GetComponent<Button>().onClick.AddListener(() => { OnAchGetDoubleReward(achId); });


            // Clones take the template's active state, so each row is activated explicitly.
            tsf.gameObject.SetActive(true);

            achTfmList.Add(tsf);
        }
    }

    void OnAchGo(int achId)
    {
        Dictionary<string, object> conf = TableDataMgr.Ins.getAchievementConf(achId);
        if (conf != null)
        {
            UIMgr.Ins.CloseUI();
            TaskAchievType type = (TaskAchievType)int.Parse(conf["type"].ToString());
            if (type == TaskAchievType.DiaoYuDaRen)
            {
                UIMgr.Ins.OpenUI(UIForm.UIChoose);
            }
            if (type == TaskAchievType.ShouJiAiHao || type == TaskAchievType.YuLeYiXia)
            {
                UIMgr.Ins.OpenUI(UIForm.UIFishingGround);
            }
            if (type == TaskAchievType.CaiDaQiChu || type == TaskAchievType.QuanTaoZhuangBei)
            {
                UIMgr.Ins.OpenUI(UIForm.UIFishingGear);
            }
            if (type == TaskAchievType.PengRengShouYi || type == TaskAchievType.JianDuoShiGuang)
            {
                UIMgr.Ins.OpenUI(UIForm.UIKitchen);
            }
            if (type == TaskAchievType.GuiBingFuWu || type == TaskAchievType.WeiLiShiTu)
            {
                UIMgr.Ins.OpenUI(UIForm.UIGameMain);
            }
        }
    }

    /// <summary>
    /// A missing achievement shows the failure tip. A status other than FINISH, or zero coins, does
    /// nothing.
    /// </summary>
    void OnAchGetReward(int achId)
    {
        AchievementMgr.Achievement ach = AchievementMgr.Ins.getAch(achId);
        if (ach != null)
        {
            if (ach.status == AchievementMgr.AchievementStatus.FINISH)
            {
                int coin = AchievementMgr.Ins.getAchReward(ach.achId, 1);
                if (coin > 0)
                {
                    showReward.Find("coin_num").GetComponent<Text>().text = coin.ToString();
                    showReward.gameObject.SetActive(true);
                    // Rebuilding the list updates this row's status and count after the claim.
                    RefreshAch();
                }
            }
        }
        else
        {
            UIMgr.Ins.Tips("领取失败", false);
        }
    }

    /// <summary>
    /// Status is checked before the ad, and AchDoubleReward does not check it again.
    /// </summary>
    void OnAchGetDoubleReward(int achId)
    {
        AchievementMgr.Achievement ach = AchievementMgr.Ins.getAch(achId);
        if (ach != null && ach.status == AchievementMgr.AchievementStatus.FINISH)
        {
            CSJMgrAndroid.ins.ShowAd(VideoType.Reward, () => { AchDoubleReward(achId); });
        }
    }

    void AchDoubleReward(int achId)
    {
        int coin = AchievementMgr.Ins.getAchReward(achId, 2);
        if (coin > 0)
        {
            showReward.Find("coin_num").GetComponent<Text>().text = coin.ToString();
            showReward.gameObject.SetActive(true);
            RefreshAch();
        }
    }

    /// <summary>
    /// The parameter hides the static togId. Only 1 and 2 change the toggles, and any other value
    /// leaves them unchanged.
    /// </summary>
    public void ChangeTog(int togId)
    {
        if(togId == 0)
        {
            return;
        }
        if (togId == 1)
        {
            togTask.GetComponent<Toggle>().isOn = true;
            togAch.GetComponent<Toggle>().isOn = false;
        }
        if (togId == 2)
        {
            togTask.GetComponent<Toggle>().isOn = false;
            togAch.GetComponent<Toggle>().isOn = true;
        }
    }
}
