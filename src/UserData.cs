/*
 * Holds a player's saved progress and holdings, such as currencies, building levels, owned fish,
 * recipes, staff, tasks and achievements, with starting values set in the constructor. Several
 * collections keep numbers as strings under string keys, and the accessors convert them with
 * int.Parse. The three Get...MinPofit methods each sum gold_pro_min from the config rows of owned
 * items. Each then scales that sum by the building's and the main building's income_per and by a
 * staff factor, reading levels and lists from DataMgr.Ins.UserData rather than from this instance.
 * The constructor needs TableDataMgr.Ins.fishingList loaded first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 用户数据
/// </summary>
public class UserData
{
    /// <summary>
    /// 器皿状态-自动化:字符串(1,自动化器皿在状态2自働中;0，器皿没解锁;3，水满;4，水不够;
    /// </summary>
    public Dictionary<string, string> gearIds;

    /// <summary>
    /// 器皿等级
    /// </summary>
    public int gearLv = 1;

    /// <summary>
    /// 是否新手
    /// </summary>
    public bool rookie;

    /// <summary>
    /// 金币
    /// </summary>
    public int coin;

    /// <summary>
    /// 声望
    /// </summary>
    public int prestige;

    /// <summary>
    /// 钻石
    /// </summary>
    public int diamond;

    /// <summary>
    /// 主楼等级
    /// </summary>
    public int mainLv = 1;

    /// <summary>
    /// 渔场等级
    /// </summary>
    public int fisheryLv = 1;

    /// <summary>
    /// 步数
    /// </summary>
    public int stepNumber = 25;

    /// <summary>
    ///游戏里面的分数
    /// </summary>
    public List<int> gameScores;

    /// <summary>
    /// 上次处理计步器的时间
    /// </summary>
    public long stepTime;

    /// <summary>
    /// 旅馆等级
    /// </summary>
    public int hotelLevel = 1;

    /// <summary>
    /// 用户的鱼的集合
    /// </summary>
    public Dictionary<string, string> userFishMap;

    /// <summary>
    /// 用户的解锁的食物集合
    /// </summary>
    public List<int> userUnlockFoodList;

    /// <summary>
    /// 包含的鱼的集合
    /// </summary>
    public List<int> beenIncluded;

    /// <summary>
    /// 食谱上锁集合
    /// </summary>
    public List<int> cookLockList;

    /// <summary>
    /// 最后一次招募时间
    /// </summary>
    public long lastRecruitTime;

    /// <summary>
    /// 壁虎的招募数量
    /// </summary>
    public int tokayRecruitNum = 5;

    /// <summary>
    /// 员工-Id
    /// </summary>
    public Dictionary<string, int> staffIds;

    /// <summary>
    /// 钓鱼上线列表
    /// </summary>
    public Dictionary<string, int> activeList;

    /// <summary>
    /// 场景Id
    /// </summary>
    public int sceneId = 1;

    /// <summary>
    /// 建筑收益,key为建筑名字，value为建筑获得的收益
    /// </summary>
    public Dictionary<string,string> bulidIncomeMap;

    /// <summary>
    /// 默认的主楼员工Id
    /// </summary>
    public int mainStaffId;

    /// <summary>
    /// 默认的器械员工Id
    /// </summary>
    public int gearStaffId ;

    /// <summary>
    /// 默认的旅馆员工Id
    /// </summary>
    public int hotelStaffId ;

    /// <summary>
    /// 默认的渔场员工Id
    /// </summary>
    public int groundStaffId ;

    /// <summary>
    /// 可以钓鱼的深度
    /// </summary>
    public Dictionary<string, bool> userFishing;

    /// <summary>
    /// 任务数据
    /// </summary>
    public Dictionary<string, string> taskData;

    public string taskRefreshDate;

    public int curTaskId;

    /// <summary>
    /// 成就数据
    /// </summary>
    public Dictionary<string, string> achievementData;

    /// <summary>
    /// 鱼竿
    /// </summary>
    public int fishrodID;

    /// <summary>
    /// 饵料
    /// </summary>
    public int fishcorkID;

    /// <summary>
    /// 鱼饵
    /// </summary>
    public int baitID;
    /// <summary>
    /// 鱼钩
    /// </summary>
    public int fishhookID;


    /// <summary>
    /// 钓鱼时间
    /// </summary>
    public long fishTime;
    /// <summary>
    /// 最近一次离线时间
    /// </summary>
    public long lastOutTime;
    /// <summary>
    /// 钓鱼竿数量
    /// </summary>
    public int fishNumber = 20;

    /// <summary>
    /// Starts a new player with 5000 coins, the rookie flag set, three recipe lock slots, five zero
    /// scores, fishing depths unlocked up to fisheryLv and default tackle IDs.
    /// </summary>
    public UserData()
    {
        //初始化信息
        this.gearIds = new Dictionary<string, string>();
        this.rookie = true;
        this.coin = 5000;
        this.prestige = 0;
        this.diamond = 0;
        this.userFishMap = new Dictionary<string, string>();
        this.userUnlockFoodList = new List<int>();
        this.beenIncluded = new List<int>();
        this.cookLockList = new List<int>();
        // Three slots, one per recipe index 0 to 2; getCookLockStatus reads 1 as true, so slots 0
        // and 1 start true and slot 2 false.
        this.cookLockList.Add(1);
        this.cookLockList.Add(1);
        this.cookLockList.Add(0);
        this.staffIds = new Dictionary<string, int>();
        this.activeList = new Dictionary<string, int>();
        this.bulidIncomeMap = new Dictionary<string, string>();

        this.userFishing = new Dictionary<string, bool>();
        // TableDataMgr.Ins and its fishingList must be available whenever a UserData is created.
        var fishingList = TableDataMgr.Ins.fishingList;

        //初始化可以钓鱼的深度
        foreach (var item in fishingList)
        {
            // The unlock value is cast to int, so it must hold a number. The loop stops at the
            // first depth whose unlock level exceeds fisheryLv, and later entries are not checked.
            // With fisheryLv 1 and unlock levels 1, 1, 3 in table order, the first two depths are
            // added and the third ends the loop.
            var unlock = (int)item.Value["unlock"];
            if (this.fisheryLv >= unlock)
            {
                this.userFishing.Add(item.Key.ToString(), true);
            }
            else
            {
                break;
            }
        }

        // Uses the indexer so depth 1 is unlocked even when the loop added nothing, without
        // throwing if the loop already added it.
        this.userFishing["1"] = true;


        //游戏记录的分数-通用
        this.gameScores = new List<int>();

        // One slot per game type 1 to 5, which AddGameScore maps to indexes 0 to 4.
        this.gameScores.Add(0);
        this.gameScores.Add(0);
        this.gameScores.Add(0);
        this.gameScores.Add(0);
        this.gameScores.Add(0);

        this.taskData = new Dictionary<string, string>();

        this.achievementData = new Dictionary<string, string>();
        fishrodID = 101;
        fishcorkID = 301;
        baitID = 201;
        fishhookID = 401;

    }

    /// <summary>
    /// 获取用户的捕获鱼的集合
    /// </summary>
    public Dictionary<int, int> getUserFishMap()
    {
        // Builds a new dictionary on each call, so changes to it do not reach userFishMap.
        var resMap = new Dictionary<int, int>();
        foreach (var userInfo in userFishMap)
        {
            // int.Parse throws FormatException if a stored key or count is not a whole number, and
            // Add throws if two keys parse to the same number, such as "1" and "01".
            resMap.Add(int.Parse(userInfo.Key), int.Parse(userInfo.Value));
        }
        return resMap;
    }


    /// <summary>
    /// 更新用户指定鱼的数量
    /// </summary>
    public void updateUserFishCount(int fishId, int count)
    {
        var fishIdStr = fishId.ToString();
        // A count of zero or less removes the fish, and for a fish not yet stored it adds nothing:
        // count 3 stores "3", then count 0 removes the key.
        if (userFishMap.ContainsKey(fishIdStr))
        {
            if (count > 0)
            {
                userFishMap[fishIdStr] = count.ToString();
            }
            else
            {
                userFishMap.Remove(fishIdStr);
            }
        }
        else
        {
            if (count > 0)
            {
                userFishMap.Add(fishIdStr, count.ToString());
            }
        }
    }

    /// <summary>
    /// 获取用户可用的食谱
    /// </summary>
    public List<int> getUserUnlockFoodList()
    {
        // Returns the stored list itself, so callers that modify it change the player's data.
        return this.userUnlockFoodList;
    }

    /// <summary>
    /// 用户增加解锁的食谱
    /// </summary>
    public void addUnlockFood(int foodId)
    {
        // Duplicate food IDs are skipped, so the list holds each ID once.
        if (!userUnlockFoodList.Contains(foodId))
        {
            userUnlockFoodList.Add(foodId);
        }
    }

    /// <summary>
    /// 获取食谱是否解锁
    /// </summary>
    public bool getCookLockStatus(int index)
    {
        // Indexes outside 0 to 2 report false instead of throwing.
        if (index >= 0 && index <= 2)
        {
            if (cookLockList[index] == 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 设置食谱是否解锁
    /// </summary>
    public void setCookLockStatus(int index, bool status)
    {
        // Indexes outside 0 to 2 are ignored.
        if (index >= 0 && index <= 2)
        {
            if (status)
            {
                cookLockList[index] = 1;
            }
            else
            {
                cookLockList[index] = 0;
            }
        }
    }

    /// <summary>
    /// 获取用户的资产
    /// </summary>
    public int getUserCoin(CoinType type)
    {
        // Types other than the three handled return 0.
        int ret = 0;
        switch (type)
        {
            case CoinType.JinBi:
                ret = this.coin;
                break;
            case CoinType.ZuanShi:
                ret = this.diamond;
                break;
            case CoinType.ShengWang:
                ret = this.prestige;
                break;
            default:
                break;
        }
        return ret;
    }

    /// <summary>
    /// 增加用户的资产
    /// </summary>
    public void addUserCoin(CoinType type, int coin)
    {
        // A negative amount subtracts, with no lower bound applied, and types other than the three
        // handled change nothing.
        switch (type)
        {
            case CoinType.JinBi:
                this.coin += coin;
                break;
            case CoinType.ZuanShi:
                this.diamond += coin;
                break;
            case CoinType.ShengWang:
                this.prestige += coin;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 获取能自动钓鱼的器械id集合
    /// </summary>
    public List<int> getGearIdList()
    {
        // Only the keys of gearIds are used; their status values are ignored.
        var list = new List<int>();
        foreach (var item in gearIds)
        {
            list.Add(int.Parse(item.Key));
        }

        return list;
    }

    /// <summary>
    /// 获取渔场包含的鱼
    /// </summary>
    public List<int> GetBeenIncludedList()
    {
        return this.beenIncluded;
    }

    /// <summary>
    /// 获取旅馆等级
    /// </summary>
    /// <returns></returns>
    public int getHotelLevel()
    {
        return this.hotelLevel;
    }

    /// <summary>
    /// 获取主楼等级
    /// </summary>
    public int getMainLevel()
    {
        return this.mainLv;
    }

    /// <summary>
    /// 获取器皿等级
    /// </summary>
    public int getGearLevel()
    {
        return this.gearLv;
    }

    /// <summary>
    /// 获取渔场等级
    /// </summary>
    public int getFisheryLevel()
    {
        return this.fisheryLv;
    }

    /// <summary>
    /// 获取建筑收益
    /// </summary>
    /// <param name="buildName">建筑名</param>
    public int getBuildIncome(string buildName)
    {
        // A building with no stored income reports 0, and a stored value that is not a whole
        // number makes int.Parse throw.
        if (bulidIncomeMap.ContainsKey(buildName))
        {
            return int.Parse(this.bulidIncomeMap[buildName]);
        }
        return 0;
    }

    /// <summary>
    /// 设置建筑收益
    /// </summary>
    /// <param name="buildName">建筑名</param>
    public void setBuildIncome(string buildName, int income)
    {
        // Adds the building's entry or updates it.
        this.bulidIncomeMap[buildName] = income.ToString();
    }

    /// <summary>
    /// 获取任务数据
    /// </summary>
    public Dictionary<string, string> getTaskData()
    {
        return this.taskData;
    }

    /// <summary>
    /// 获取成就数据
    /// </summary>
    public Dictionary<string, string> getAchievementData()
    {
        return this.achievementData;
    }
    public void setTaskData(int taskId,string Data)
    {
        // The indexer adds a new task entry or overwrites the existing one.
        this.taskData[taskId.ToString()] = Data;
    }

    public void setAchData(int achId,string Data)
    {
        // Like setTaskData, this adds or overwrites the entry keyed by the ID's text.
        this.achievementData[achId.ToString()]=Data;
    }

    public void RemAch(int achId)
    {
        // Removing an absent ID does nothing.
        if (this.achievementData.ContainsKey(achId.ToString()))
        {
            this.achievementData.Remove(achId.ToString());
        }
    }

    public void AddGameScore(int type,int num)
    {
        // Types outside 1 to 5 are ignored, and the result is floored at 0: a score of 3 plus -5
        // stores 0, not -2.
        if (type>=1 && type <= 5)
        {
            var score = gameScores[type - 1];
            score += num;
            if (score<0)
            {
                score = 0;
            }
            gameScores[type - 1] = score;
        }

    }

    /// <summary>
    /// 获取旅馆的最小利润
    /// </summary>
    public int GetHotelMinPofit()
    {
        // Sums gold_pro_min for every unlocked food that has a config row, skipping IDs without
        // one. For example, foods worth 10 and 20 give 30.
        int resCoin = 0;
        var userList = DataMgr.Ins.UserData.getUserUnlockFoodList();
        for (var i = 0; i < userList.Count; i++)
        {
            var userConf = TableDataMgr.Ins.getFoodConfig(userList[i]);
            if (userConf!=null)
            {
                resCoin += int.Parse(userConf["gold_pro_min"].ToString());
            }
        }

        // Each bonus defaults to 1 when its config row is missing, so with no rows the sum is
        // multiplied by 2.
        float hotelPer = 1;
        float mainPer = 1;

        //旅馆收益加成
        var hotel = TableDataMgr.Ins.getHotelConf(DataMgr.Ins.UserData.getHotelLevel());
        if (hotel != null)
        {
            hotelPer = float.Parse(hotel["income_per"].ToString());
        }
        //主楼收益加成
        var main = TableDataMgr.Ins.getMainConf(DataMgr.Ins.UserData.getMainLevel());
        if (main != null)
        {
            mainPer = float.Parse(main["income_per"].ToString());
        }

        // The staff factor is 1 plus the assigned hotel staff's para2. A staff ID of 0 or less, or
        // one with no config row, leaves it at 1.
        var staff = 1f;
        var userStaff = DataMgr.Ins.UserData.hotelStaffId;
        if (userStaff > 0)
        {
            var userStaffConf = TableDataMgr.Ins.getStaffConfig(userStaff);
            if (userStaffConf != null)
            {
                staff += (float.Parse(userStaffConf["para2"].ToString()));
            }
        }
        // Continuing the example, hotel income_per 0.5, main 0.2 and para2 0.1 give 30 times 0.7
        // times 1.1, about 23.1, which the cast truncates to 23.
        resCoin = (int)(resCoin * (hotelPer + mainPer) * staff);

        return resCoin;
    }

    /// <summary>
    /// 获取器皿的最小利润
    /// </summary>
    public int GetFishingGearMinPofit()
    {
        // Same scheme as the hotel, summing over the gear IDs in gearIds and using the gear shop
        // level's income_per and the gear staff.
        int resCoin = 0;
        var userList = DataMgr.Ins.UserData.getGearIdList();
        for (var i = 0; i < userList.Count; i++)
        {
            var userConf = TableDataMgr.Ins.getFishingGearConfig(userList[i]);
            if (userConf != null)
            {
                resCoin += int.Parse(userConf["gold_pro_min"].ToString());
            }
        }
        float gearPer = 1;
        float mainPer = 1;

        //器皿收益加成
        var gear = TableDataMgr.Ins.getGearShopConf(DataMgr.Ins.UserData.getGearLevel());
        if (gear != null)
        {
            gearPer = float.Parse(gear["income_per"].ToString());
        }
        //主楼收益加成
        var main = TableDataMgr.Ins.getMainConf(DataMgr.Ins.UserData.getMainLevel());
        if (main != null)
        {
            mainPer = float.Parse(main["income_per"].ToString());
        }

        var staff = 1f;
        var userStaff = DataMgr.Ins.UserData.gearStaffId;
        if (userStaff > 0)
        {
            var userStaffConf = TableDataMgr.Ins.getStaffConfig(userStaff);
            if (userStaffConf != null)
            {
                staff += (float.Parse(userStaffConf["para2"].ToString()));
            }
        }
        resCoin = (int)(resCoin * (gearPer + mainPer) * staff);

        return resCoin;
    }

    /// <summary>
    /// 获取渔场的最小利润
    /// </summary>
    public int GetGroundlMinPofit()
    {
        // Same scheme, summing over the fish in beenIncluded and using the fishery level's
        // income_per and the ground staff.
        int resCoin = 0;
        var userList = DataMgr.Ins.UserData.GetBeenIncludedList();
        for (var i = 0; i < userList.Count; i++)
        {
            var userConf = TableDataMgr.Ins.getFishConfig(userList[i]);
            if (userConf != null)
            {
                resCoin += int.Parse(userConf["gold_pro_min"].ToString());
            }
        }

        float fisheryPer = 1;
        float mainPer = 1;

        //渔场收益加成
        var fishery = TableDataMgr.Ins.getGroundConf(DataMgr.Ins.UserData.getFisheryLevel());
        if (fishery != null)
        {
            fisheryPer = float.Parse(fishery["income_per"].ToString());
        }
        //主楼收益加成
        var main = TableDataMgr.Ins.getMainConf(DataMgr.Ins.UserData.getMainLevel());
        if (main != null)
        {
            mainPer = float.Parse(main["income_per"].ToString());
        }

        var staff = 1f;
        var userStaff = DataMgr.Ins.UserData.groundStaffId;
        if (userStaff > 0)
        {
            var userStaffConf = TableDataMgr.Ins.getStaffConfig(userStaff);
            if (userStaffConf != null)
            {
                staff += (float.Parse(userStaffConf["para2"].ToString()));
            }
        }

        // The product is truncated toward zero by the cast to int.
        resCoin = (int)(resCoin * (fisheryPer + mainPer) *staff);
        return resCoin;
    }
}
