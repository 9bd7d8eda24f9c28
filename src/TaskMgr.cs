/*
 * Tracks daily tasks. The constructor builds the task list from the task table on a fresh save, or
 * from saved strings otherwise. updatePro adds progress to unfinished tasks of a given type, and
 * getTaskReward pays out the current task and moves to the next one. Every change is written back
 * through SaveUserData as count|status|finishTimes strings, together with the current task id. On
 * a new calendar day DailyRefreshTask clears counts and statuses but keeps finish counts.
 * TableDataMgr must have loaded its tables before Ins is first read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TaskMgr
{
    /*
     * @status 0-表示未完成
     *  1-表示完成
     *  2-表示领取奖励
     */
    public string initDate;
    private Task curTask;//当前任务
    private List<Task> taskList;

    public enum TaskStatus
    {
        NOT_FINISH = 0,//未完成
        FINISH,//已完成
        REWARD,//是否领取了奖励
    }
    /// <summary>
    /// finishTimes counts claimed rewards and raises the goal each time; count is progress toward
    /// the current goal.
    /// </summary>
    public class Task
    {
        public int taskId;
        public int count;
        public int finishTimes;
        public TaskStatus status;
     
    }
    
    private static TaskMgr instance;
    public static TaskMgr Ins
    {
        get
        {
            if (instance == null)
            {
                instance = new TaskMgr();
            }
            return instance;
        }
    }

    public TaskMgr()
    {
        curTask = new Task();
        taskList = new List<Task>();
        string curDateStr = DateTime.Now.ToString("yyyy-MM-dd");
        //创建初始数据
        Dictionary<int, Dictionary<string, object>> tableTaskList = TableDataMgr.Ins.getAllTaskConf();
        // An empty saved task set is treated as a first run: every table task starts at zero and
        // the task keyed 1 becomes current. Without that key, curTask stays an empty task with id
        // 0.
        if (DataMgr.Ins.UserData.taskData.Count == 0)
        {
            foreach (KeyValuePair<int, Dictionary<string, object>>  item in tableTaskList)
            {
                Task task = new Task();
                task.taskId = item.Key;
                task.count = 0;
                task.finishTimes = 0;
                task.status = TaskStatus.NOT_FINISH;
                if (item.Key == 1)
                {
                    curTask = task;
                }
                taskList.Add(task);
            }
           
            SaveUserData();
        }
        else
        {
            Dictionary<string, string> dictList = DataMgr.Ins.UserData.getTaskData();
            int curTaskId = DataMgr.Ins.UserData.curTaskId;
            foreach (KeyValuePair<string, string> item in dictList)
            {
                int taskId = int.Parse(item.Key);
                Task task = new Task();
                task.taskId = taskId;
                // Each saved value has the form count|status|finishTimes; "3|1|2" gives count 3,
                // status FINISH and finishTimes 2.
                string[] temp = dictList[task.taskId.ToString()].Split('|');
                task.count = int.Parse(temp[0]);
                task.status = (TaskStatus)(int.Parse(temp[1]));
                task.finishTimes = int.Parse(temp[2]);
                if (taskId == curTaskId)
                {
                    curTask = task;
                }
                taskList.Add(task);
            }
            //跨天刷新
            if (DataMgr.Ins.UserData.taskRefreshDate != curDateStr)
            {
                DailyRefreshTask(curDateStr);
            }
        }
        // Stored after either branch, so a new save is not refreshed again later the same day.
        DataMgr.Ins.UserData.taskRefreshDate = curDateStr;
        bRef = false;
    }

    /// <summary>
    /// Set true whenever task progress or rewards change; only the constructor clears it in this
    /// class.
    /// </summary>
    public bool bRef;

    public void updatePro(TaskAchievType type, int count)
    {
        for (int i = 0; i < taskList.Count; i++)
        {
            Task task = taskList[i];
            // Only unfinished tasks collect progress, so finished but unclaimed tasks keep their
            // clamped count.
            if (task.status == TaskStatus.NOT_FINISH)
            {//未完成时才记录数据
                Dictionary<string, object> tableTask = TableDataMgr.Ins.getTaskConf(task.taskId);
                if (tableTask != null)
                { 
                    int taskType = int.Parse(tableTask["type"].ToString());
                    if (taskType == (int)type)
                    {
                        task.count += count;
                        // The goal grows with each claimed reward: value 10, value_up 5 and
                        // finishTimes 2 give 10 + 5 * 2 = 20, and count is clamped to 20 once it
                        // reaches that.
                        int taskGoal = int.Parse(tableTask["value"].ToString()) + int.Parse(tableTask["value_up"].ToString()) * task.finishTimes;
                        if (task.count >= taskGoal)
                        {
                            task.count = taskGoal;
                            task.status = TaskStatus.FINISH;
                        }
                        bRef = true;
                    }
                }
            }
        }
        SaveUserData();
    }

    public int getTaskReward(int multiple)
    {
        // A return of -1 means no payout: the current task is not finished or has no table row.
        int gold = -1;
        if (curTask.status != TaskStatus.FINISH)
        {
            return gold;
        }
        // The id is kept before curTask moves on, so the analytics point reports the task that was
        // paid.
        int rawTaskId = curTask.taskId;
        Dictionary<string, object> tableTask = TableDataMgr.Ins.getTaskConf(curTask.taskId);
        if (tableTask != null)
        {
            // For example, gold 100 with multiple 2 adds 200 coins and returns 200.
            gold = int.Parse(tableTask["gold"].ToString()) * multiple;
            DataMgr.Ins.UserData.addUserCoin(CoinType.JinBi, gold);
            EventMgr.Instance.Send("UpdateMsg",null);
            curTask.status = TaskStatus.REWARD;
            curTask.finishTimes++;
            int nextTaskId = int.Parse(tableTask["next"].ToString());
            if (nextTaskId != 0)
            {               
                // If no task in the list has the next id, curTask stays on the task just paid, now
                // REWARD, so later calls return -1.
                for (int i = 0; i < taskList.Count; i++)
                {
                    if (taskList[i].taskId == nextTaskId)
                    {
                        curTask = taskList[i];
                    }
                }
            }
            else
            {//无任务
                // With no next task, curTask becomes a new empty task with id 0; the rewarded task
                // stays in taskList under its own id, with its state and finish count.
                curTask = new Task();
                curTask.status = TaskStatus.REWARD;
            }
            
            SaveUserData();
            bRef = true;
            TreasureMap.Ins.SetPoint(Const.MAIDIAN_TASK, "{\"task_id\":\"" + rawTaskId + "\", \"reward_type\":\"" + multiple + "\"}");
            return gold;
        }
        return gold;
    }

    private void SaveUserData()
    {
        for (int i = 0; i < taskList.Count; i++)
        {
            Task task = taskList[i];
            // Status is saved as its integer value, matching the parse in the constructor and in
            // DailyRefreshTask.
            string str = task.count.ToString() + "|" + ((int)task.status).ToString()
                + "|" + task.finishTimes;
            DataMgr.Ins.UserData.setTaskData(task.taskId,str);
        }
        DataMgr.Ins.UserData.curTaskId = curTask.taskId;
    }

    public Task getCurTask()
    {
        return curTask;
    }
    private void Update()
    {
        string curDateStr = DateTime.Now.ToString("yyyy-MM-dd");
        if (initDate != curDateStr)
        {
            DailyRefreshTask(curDateStr);           
        }
    }
    /// <summary>
    /// 每天刷新任务
    /// </summary>
    /// <param name="date"></param>
    private void DailyRefreshTask(string date)
    {
        // Rebuilds the list from saved strings, keeping only finishTimes. Counts reset to 0 and
        // every task returns to NOT_FINISH, so each goal on the new day reflects rewards already
        // claimed.
        taskList.Clear();
        Dictionary<string, string> dictList = DataMgr.Ins.UserData.getTaskData();
        foreach (KeyValuePair<string, string> item in dictList)
        {
            int taskId = int.Parse(item.Key);
            Task task = new Task();
            task.taskId = taskId;
            string[] temp = dictList[task.taskId.ToString()].Split('|');
            task.count = 0;
            task.finishTimes = int.Parse(temp[2]);
            task.status = TaskStatus.NOT_FINISH;
            // Task 1 becomes current again when it is in the saved data.
            if (taskId == 1)
            {
                curTask = task;
            }
            taskList.Add(task);
        }
        SaveUserData();
        DataMgr.Ins.UserData.taskRefreshDate = date;
    }
}
