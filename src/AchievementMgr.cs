using System.Collections.Generic;

/// <summary>
/// 成就管理。Each achievement is saved as "count|status"; a claimed tier is replaced by the tier
/// its table row names in "next".
/// </summary>
public class AchievementMgr
{
    public enum AchievementStatus
    {
        NOT_FINISH = 0,//未完成
        FINISH,//已完成
        ALLFINISH,//全部完成
    }
    public class Achievement
    {
        public int achId;
        public int count;
        public AchievementStatus status;
    }

    private List<Achievement> achList;

    private static AchievementMgr instance;
    public static AchievementMgr Ins
    {
        get
        {
            if (instance == null)
            {
                instance = new AchievementMgr();
            }
            return instance;
        }
    }

    public bool bRef;

    public AchievementMgr()
    {
        achList = new List<Achievement>();
        Dictionary<int, Dictionary<string, object>> tableAchList = TableDataMgr.Ins.getAchievementConf();
        Dictionary<string, string> dictList = DataMgr.Ins.UserData.getAchievementData();
        if (dictList.Count == 0)
        {
            //创建初始数据:每条成就链的第一档
            List<int> nextIds = new List<int>();
            foreach (var item in tableAchList)
            {
                nextIds.Add(int.Parse(item.Value["next"].ToString()));
            }
            foreach (var item in tableAchList)
            {
                if (!nextIds.Contains(item.Key))
                {
                    achList.Add(new Achievement { achId = item.Key });
                }
            }
            SaveUserData();
        }
        else
        {
            foreach (KeyValuePair<string, string> item in dictList)
            {
                string[] temp = item.Value.Split('|');
                achList.Add(new Achievement
                {
                    achId = int.Parse(item.Key),
                    count = int.Parse(temp[0]),
                    status = (AchievementStatus)int.Parse(temp[1]),
                });
            }
        }
        achList.Sort((a, b) => a.achId.CompareTo(b.achId));
    }

    public void updatePro(TaskAchievType type, int count)
    {
        foreach (Achievement ach in achList)
        {
            Dictionary<string, object> conf = TableDataMgr.Ins.getAchievementConf(ach.achId);
            if (ach.status == AchievementStatus.NOT_FINISH && conf != null && int.Parse(conf["type"].ToString()) == (int)type)
            {
                ach.count += count;
                int goal = int.Parse(conf["value"].ToString());
                if (ach.count >= goal)
                {
                    ach.count = goal;
                    ach.status = AchievementStatus.FINISH;
                }
                bRef = true;
            }
        }
        SaveUserData();
    }

    public List<Achievement> getAchList()
    {
        return achList;
    }

    public Achievement getAch(int achId)
    {
        return achList.Find(a => a.achId == achId);
    }

    public Achievement getOneNoFinishAch()
    {
        return achList.Find(a => a.status == AchievementStatus.NOT_FINISH);
    }

    /// <summary>
    /// Pays gold x multiple for a finished achievement and moves it to its next tier, keeping the
    /// count; returns the coins, or -1 when nothing is paid.
    /// </summary>
    public int getAchReward(int achId, int multiple)
    {
        Achievement ach = getAch(achId);
        Dictionary<string, object> conf = TableDataMgr.Ins.getAchievementConf(achId);
        if (ach == null || conf == null || ach.status != AchievementStatus.FINISH)
        {
            return -1;
        }
        int gold = int.Parse(conf["gold"].ToString()) * multiple;
        DataMgr.Ins.UserData.addUserCoin(CoinType.JinBi, gold);
        EventMgr.Instance.Send("UpdateMsg", null);
        int nextId = int.Parse(conf["next"].ToString());
        Dictionary<string, object> nextConf = TableDataMgr.Ins.getAchievementConf(nextId);
        if (nextConf != null)
        {
            DataMgr.Ins.UserData.RemAch(achId);
            ach.achId = nextId;
            ach.status = ach.count >= int.Parse(nextConf["value"].ToString()) ? AchievementStatus.FINISH : AchievementStatus.NOT_FINISH;
            achList.Sort((a, b) => a.achId.CompareTo(b.achId));
        }
        else
        {
            ach.status = AchievementStatus.ALLFINISH;
        }
        SaveUserData();
        bRef = true;
        return gold;
    }

    private void SaveUserData()
    {
        foreach (Achievement ach in achList)
        {
            DataMgr.Ins.UserData.setAchData(ach.achId, ach.count + "|" + (int)ach.status);
        }
    }
}
