/*
 * Loads spreadsheet-style tables through ReadExcelMgr into in-memory dictionaries, one per table,
 * and serves rows back by key. Each row is kept as a column-name-to-value dictionary keyed by an
 * integer column. InitData runs every loader once, and TaskMgr's constructor reads the task table
 * afterward, so InitData must run first. Most loaders key rows by their id column. The ground,
 * hotel, gear shop and main tables are keyed by a level column, and the recruit table by staff_id.
 * The menu loader also groups menu rows by fish id.
 */
using System;
using System.Collections.Generic;
/// <summary>
/// 表数据管理
/// </summary>
public class TableDataMgr
{
    private static TableDataMgr instance;
    /// <summary>
    /// Created lazily on first access with empty dictionaries; nothing is loaded until InitData is
    /// called.
    /// </summary>
    public static TableDataMgr Ins
    {
        get
        {
            if (instance == null)
            {
                instance = new TableDataMgr();
            }
            return instance;
        }
    }
  
    //主数据
    public Dictionary<int, Dictionary<string, Object>> fishList = new Dictionary<int, Dictionary<string, object>>();
    /// <summary>
    /// Each table dictionary maps the parsed key column to the full row returned by ReadExcelMgr;
    /// values are read back through ToString and int.Parse.
    /// </summary>
    public Dictionary<int, Dictionary<string, Object>> fishActiveList = new Dictionary<int, Dictionary<string, object>>();
    public Dictionary<int, Dictionary<string, Object>> foodMap = new Dictionary<int, Dictionary<string, object>>();
    /// <summary>
    /// fishFoodMap groups menu rows by their fish column, in read order, and is filled only by
    /// LoadFoodConfig.
    /// </summary>
    public Dictionary<int, List<Object>> fishFoodMap = new Dictionary<int, List<object>>();
    public Dictionary<int, Dictionary<string, Object>> gearList = new Dictionary<int, Dictionary<string, object>>();
    public Dictionary<int, Dictionary<string, Object>> staffList = new Dictionary<int, Dictionary<string, object>>();
    public Dictionary<int, Dictionary<string, Object>> chipList = new Dictionary<int, Dictionary<string, object>>();
    public Dictionary<int, Dictionary<string, Object>> recruitList = new Dictionary<int, Dictionary<string, Object>>();
    public Dictionary<int, Dictionary<string, Object>> groundList = new Dictionary<int, Dictionary<string, object>>();
    public Dictionary<int, Dictionary<string, Object>> mainList = new Dictionary<int, Dictionary<string, object>>();
    public Dictionary<int, Dictionary<string, Object>> gearshopList = new Dictionary<int, Dictionary<string, object>>();
    public Dictionary<int, Dictionary<string, Object>> hotelList = new Dictionary<int, Dictionary<string, object>>();
    public Dictionary<int, Dictionary<string, Object>> fishingList = new Dictionary<int, Dictionary<string, object>>();
    public Dictionary<int, Dictionary<string, Object>> pathNodeList = new Dictionary<int, Dictionary<string, object>>();
    public Dictionary<int, Dictionary<string, Object>> taskList = new Dictionary<int, Dictionary<string, object>>();
    public Dictionary<int, Dictionary<string, Object>> achievementList = new Dictionary<int, Dictionary<string, object>>();
    public Dictionary<int, Dictionary<string, Object>> randomList = new Dictionary<int, Dictionary<string, object>>();
    public Dictionary<int, Dictionary<string, Object>> interestList = new Dictionary<int, Dictionary<string, object>>();
    /// <summary>
    /// Each loader writes only its own dictionary and never clears it, so a second call hits
    /// existing keys and Dictionary.Add throws.
    /// </summary>
    public void InitData()
    {
        InitFishData();
        LoadFoodConfig();
        InitFishingGearData();
        InitStaffData();
        InitChipData();
        InitRecruitData();
        InitMainData();
        InitGearShopData();
        InitHotelData();
        InitGroundData();
        InitFishActiveData();
        InitFishingData();
        InitPathNodeData();
        InitTaskData();
        InitAchievementData();
        InitRandomData();
        InitInterestData();
    }
    public void InitFishingData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        // ReadExcelMgr fills the list with one dictionary per row of the named table.
        ReadExcelMgr.ReadExcel("fishing", list);
        foreach (Dictionary<string, Object> data in list)
        {
            // A row without an id column throws KeyNotFoundException, a non-integer value throws
            // FormatException, and a repeated id makes Add throw, so the load stops at that row.
            int id = int.Parse(data["id"].ToString());
            fishingList.Add(id, data);

        }
    }
    public void InitGroundData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("ground", list);
        foreach (Dictionary<string, Object> data in list)
        {
            // Keyed by ground_lv rather than id, so getGroundConf takes a level and each level may
            // appear only once.
            int level = int.Parse(data["ground_lv"].ToString());
            groundList.Add(level, data);

        }
    }
    /// <summary>
    /// Returns the row for that level, or null when the level is absent, so callers must check
    /// before reading columns.
    /// </summary>
    public Dictionary<string, Object> getGroundConf(int level)
    {
        if (groundList.ContainsKey(level))
        {
            return groundList[level];
        }
        return null;
    }
    public void InitHotelData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("hotel", list);
        foreach (Dictionary<string, Object> data in list)
        {
            // Keyed by hotel_lv; getHotelConf looks rows up by this level.
            int level = int.Parse(data["hotel_lv"].ToString());
            hotelList.Add(level, data);

        }
    }
    public Dictionary<string, Object> getHotelConf(int level)
    {
        if (hotelList.ContainsKey(level))
        {
            return hotelList[level];
        }
        return null;
    }
    public void InitGearShopData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("gearshop", list);
        foreach (Dictionary<string, Object> data in list)
        {
            // Keyed by gear_lv, the level used by getGearShopConf.
            int level = int.Parse(data["gear_lv"].ToString());
            gearshopList.Add(level, data);

        }
    }
    public Dictionary<string, Object> getGearShopConf(int level)
    {
        if (gearshopList.ContainsKey(level))
        {
            return gearshopList[level];
        }
        return null;
    }
    public void InitMainData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("main", list);
        foreach (Dictionary<string, Object> data in list)
        {
            // Keyed by main_lv; getMainConf reads rows by this level.
            int level = int.Parse(data["main_lv"].ToString());
            mainList.Add(level, data);

        }
    }
    public Dictionary<string, Object> getMainConf(int level)
    {
        if (mainList.ContainsKey(level))
        {
            return mainList[level];
        }
        return null;
    }
    public void InitStaffData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("staff", list);
        foreach (Dictionary<string, Object> data in list)
        {
            int id = int.Parse(data["id"].ToString());
            staffList.Add(id, data);

        }
    }
    public Dictionary<string, Object> getStaffConfig(int staffId)
    {
        if (staffList.ContainsKey(staffId))
        {
            return staffList[staffId];
        }
        return null;
    }
    public void InitChipData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("chip", list);
        foreach (Dictionary<string, Object> data in list)
        {
            int id = int.Parse(data["id"].ToString());
            chipList.Add(id, data);
        }
    }
    public void InitRecruitData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("recruit", list);
        foreach (Dictionary<string, Object> data in list)
        {
            // Keyed by staff_id instead of the row's own id, so each staff member has at most one
            // recruit row.
            int id = int.Parse(data["staff_id"].ToString());
            recruitList.Add(id, data);

        }
    }

    public void InitFishData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("fish", list);
        foreach(Dictionary<string, Object> data in list)
        {
            int id = int.Parse(data["id"].ToString());
            fishList.Add(id,data);
           
        }
    }
    /// <summary>
    /// Like the other single-row getters, it checks the key first, so an unknown id yields null
    /// instead of KeyNotFoundException.
    /// </summary>
    public Dictionary<string,Object> getFishConfig(int fishId)
    {
        if (fishList.ContainsKey(fishId))
        {
            return fishList[fishId];
        }
        return null;
    }
    public void InitFishingGearData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("gear", list);
        foreach (Dictionary<string, Object> data in list)
        {
            int id = int.Parse(data["id"].ToString());
            gearList.Add(id, data);

        }
    }
    public Dictionary<string, Object> getFishingGearConfig(int gearId)
    {
        if (gearList.ContainsKey(gearId))
        {
            return gearList[gearId];
        }
        return null;
    }
    public void InitFishActiveData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("active", list);
        foreach (Dictionary<string, Object> data in list)
        {
            int id = int.Parse(data["id"].ToString());
            fishActiveList.Add(id, data);

        }
    }
    public Dictionary<string, Object> GetActiveData(int aId)
    {
        if (fishActiveList.ContainsKey(aId))
        {
            return fishActiveList[aId];
        }
        return null;
    }
    /// <summary>
    /// 加载菜谱表
    /// </summary>
    public void LoadFoodConfig()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("menu", list);
        foreach (Dictionary<string, Object> data in list)
        {
            // Each menu row is stored twice: by its own id in foodMap, and appended to its fish's
            // list in fishFoodMap.
            int id = int.Parse(data["id"].ToString());
            foodMap.Add(id, data);
            // fishFoodMap is keyed by this value whether or not fishList holds that id.
            int fishId = int.Parse(data["fish"].ToString());
            List<object> foodList;
            // For example, rows with id 5 and id 7 that both name fish 2 give foodMap keys 5 and
            // 7, and fishFoodMap[2] holds row 5 then row 7.
            if (fishFoodMap.ContainsKey(fishId))
            {
                foodList = fishFoodMap[fishId];
            }
            else {
                foodList = new List<object>();
                fishFoodMap.Add(fishId, foodList);
            }
            foodList.Add(data);
        }
    }
    /// <summary>
    /// Returns the live dictionary, not a copy, so changes made by the caller alter the loaded
    /// table.
    /// </summary>
    public Dictionary<int, Dictionary<string, Object>> getAllFoodConfig()
    {
        return foodMap;
    }
    public Dictionary<string, Object> getFoodConfig(int foodId)
    {
        if (foodMap.ContainsKey(foodId))
        {
            return foodMap[foodId];
        }
        return null;
    }

    /// <summary>
    /// Returns the stored list itself, or null for a fish with no menu rows; its items are the row
    /// dictionaries typed as object.
    /// </summary>
    public List<Object> getFoodConfigListByFishId(int fishId)
    {
        if (fishFoodMap.ContainsKey(fishId))
        {
            return fishFoodMap[fishId];
        }
        return null;
    }

    public void InitPathNodeData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("path_node", list);
        foreach (Dictionary<string, Object> data in list)
        {
            int id = int.Parse(data["id"].ToString());
            pathNodeList.Add(id, data);

        }
    }
    /// <summary>
    /// Like getAllFoodConfig, returns the stored dictionary itself.
    /// </summary>
    public Dictionary<int, Dictionary<string, Object>> getAllPathNode()
    {
        return pathNodeList;
    }

    /// <summary>
    /// Logs each row's key and its id, name and money columns; a table lacking any of those columns
    /// throws KeyNotFoundException at its first row.
    /// </summary>
    public void print(Dictionary<int, Dictionary<string, Object>> tableList)
    {
        foreach (int key in tableList.Keys)
        {
            Dictionary<string, Object> data = tableList[key];

            Log.L("excel-----分割线-------------", key);
            Log.L("excel-----id----" , data["id"]);
            Log.L("excel-----name-------------" ,data["name"]);
            Log.L("excel-----money-------------", data["money"]);
        }
    }

    public void InitTaskData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("task", list);
        foreach (Dictionary<string, Object> data in list)
        {
            int id = int.Parse(data["id"].ToString());
            taskList.Add(id, data);
        }
    }

    public void InitAchievementData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("achievement", list);
        foreach (Dictionary<string, Object> data in list)
        {
            int id = int.Parse(data["id"].ToString());
            achievementList.Add(id, data);
        }
    }

    public void InitRandomData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("random", list);
        foreach (Dictionary<string, Object> data in list)
        {
            int id = int.Parse(data["id"].ToString());
            randomList.Add(id, data);

        }
    }

    public void InitInterestData()
    {
        List<Dictionary<string, Object>> list = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("interest", list);
        foreach (Dictionary<string, Object> data in list)
        {
            int id = int.Parse(data["id"].ToString());
            interestList.Add(id, data);
        }
    }

    /// <summary>
    /// Returns null for an unknown task id; TaskMgr checks for that before reading columns.
    /// </summary>
    public Dictionary<string, Object> getTaskConf(int taskId)
    {
        if (taskList.ContainsKey(taskId))
        {
            return taskList[taskId];
        }
        return null;
    }

    /// <summary>
    /// Returns the stored task table itself; TaskMgr builds its task list by iterating these keys.
    /// </summary>
    public Dictionary<int, Dictionary<string, Object>> getAllTaskConf()
    {
        return taskList;
    }

    public Dictionary<string, Object> getAchievementConf(int achievementId)
    {
        if (achievementList.ContainsKey(achievementId))
        {
            return achievementList[achievementId];
        }
        return null;
    }

    /// <summary>
    /// This parameterless overload returns the whole achievement table itself, while the int
    /// overload above returns one row or null.
    /// </summary>
    public Dictionary<int, Dictionary<string, Object>> getAchievementConf()
    {
        return achievementList;
    }
}
