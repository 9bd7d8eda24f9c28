/*
 * Task banner showing the current task or, if there is none, an unfinished achievement. Update
 * refreshes it whenever TaskMgr or AchievementMgr raises its bRef flag. OnEnter displays the
 * banner only if Show was called earlier, and it may run guide step 0. Clicking the banner opens
 * UITaskAndAch on the tab stored in taskAchTog. RefTask triggers guide step 1 once, when the
 * current task is first seen finished.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FixedTask : UIBase
{
    public static FixedTask Ins;

    Transform taskTmp;
    Text textName1;
    Text textName;
    Text textPro;
    Text textDesc;

    /// <summary>
    /// Tab passed to UITaskAndAch.togId. RefTask sets it to 1 when a task is shown and 2 otherwise.
    /// </summary>
    int taskAchTog;
    public RookieData rook;
    bool isShow;
    public override void OnInti()
    {
        Ins = this;
        taskTmp = transform.Find("task");
        textName1 = transform.Find("task/bg/name1").GetComponent<Text>();
        textName = transform.Find("task/bg/name").GetComponent<Text>();
        textPro = transform.Find("task/bg/pro").GetComponent<Text>();
        textDesc = transform.Find("task/bg/desc").GetComponent<Text>();
        transform.Find("task/bg").GetComponent<Button>().onClick.AddListener(() =>
        {
            UITaskAndAch.togId = taskAchTog;
            UIMgr.Ins.OpenUI(UIForm.UITaskAndAch);
        });
        rook.Init();

        // Defaults to the task tab until the first refresh.
        taskAchTog = 1;
    }

    /// <summary>
    /// Guide step 1 is offered at most once per instance.
    /// </summary>
    bool showFinishGuide = true;
    public void Start()
    {

    }

    public void Show()
    {
        isShow = true;
    }

    public void Hide()
    {
        isShow = false;
    }

    public void Update()
    {
        // The refresh runs on every frame while either flag is true.
        if (TaskMgr.Ins.bRef || AchievementMgr.Ins.bRef)
        {
            RefTask();
        }
    }
    public override void OnEnter()
    {
        base.OnEnter();
        // The banner is hidden first and reactivated only after Show. RefTask may still hide it
        // when nothing is found.
        taskTmp.gameObject.SetActive(false);
        if (isShow)
        {
            taskTmp.gameObject.SetActive(true);
        }
        RefTask();
        // Guide step 0 is requested on every entry, and its callback opens the task panel.
        RookieLeader.Ins.ShowMask(rook, 0, delegate ()
        {
            UITaskAndAch.togId = taskAchTog;
            UIMgr.Ins.OpenUI(UIForm.UITaskAndAch);
        });
    }

    public override void OnExit()
    {
        taskTmp.gameObject.SetActive(false);
    }

    void RefTask()
    {
        TaskMgr.Task task = TaskMgr.Ins.getCurTask();
        if (task != null && task.status == TaskMgr.TaskStatus.FINISH && showFinishGuide )
        {
            showFinishGuide = false;
            RookieLeader.Ins.ShowMask(rook, 1,delegate()
            {
                UITaskAndAch.togId = taskAchTog;
                UIMgr.Ins.OpenUI(UIForm.UITaskAndAch);
            });
        }
        string typeStr = "";
        string name = "";
        string prostr = "";
        string desc = "";
        int show = 0;
        // A taskId of 0 counts as no task, so an achievement is used instead.
        if (task != null && task.taskId != 0)
        {
            Dictionary<string, object> taskConf = TableDataMgr.Ins.getTaskConf(task.taskId);
           
            if (taskConf != null)
            {
                show = 1;
                // Target = value + value_up × finishTimes. Example: value 10, value_up 5,
                // finishTimes 2 gives 20, progress "(count/20)", and desc with {0} = 20.
                int value = int.Parse(taskConf["value"].ToString()) + int.Parse(taskConf["value_up"].ToString()) * task.finishTimes;
                typeStr = "任务";
                name = taskConf["name"].ToString();
                prostr = "("+ task.count+ "/"+ value+")";
                desc = string.Format(taskConf["desc"].ToString(), value);
            }
            // The task tab is chosen even when the config lookup fails.
            taskAchTog = 1;
        }
        else
        {
            AchievementMgr.Achievement ach = AchievementMgr.Ins.getOneNoFinishAch();
            if (ach != null)
            {
                Dictionary<string, object> achConf = TableDataMgr.Ins.getAchievementConf(ach.achId);
               
                if (achConf != null)
                {
                    show = 2;
                    typeStr = "成就";
                    name = achConf["name"].ToString();
                    prostr = "(" + ach.count + "/" + achConf["value"].ToString() + ")";
                    desc = string.Format(achConf["desc"].ToString(), achConf["value"].ToString());


                }
            }
            taskAchTog = 2;
        }

        // When show stays 0 the banner is hidden and the labels keep their old text. Nothing here
        // reactivates a hidden banner.
        if (show > 0)
        {
            textName1.text = typeStr;
            textName.text = name;
            textPro.text = prostr;
            textDesc.text = desc;
        }
        else
        {
            taskTmp.gameObject.SetActive(false);
        }
    }

}
