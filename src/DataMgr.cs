/*
 * Keeps one lazily created DataMgr that holds the player's UserData and stores it as JSON under
 * the PlayerPrefs key "UserInfo1" through LitJson. SaveAllData and GetAllData pass through to the
 * save and load methods. Clear resets the in-memory data and deletes the stored key.
 * GetOutLineReward derives offline earnings from UserData.lastOutTime.
 */
using LitJson;
using UnityEngine;

public class DataMgr
{
    private static DataMgr instance;
    public UserData UserData { get; set; }
    public static DataMgr Ins
    {
        get
        {
            if (instance == null)
            {
                instance = new DataMgr();
                // A fresh UserData is attached on first access, so callers of Ins never see a null
                // UserData before loading.
                instance.UserData = new UserData();
            }
            return instance;
        }
    }
    public static bool IsInputEsc = true;

    public void Clear()
    {
        UserData = new UserData();
        PlayerPrefs.DeleteKey("UserInfo1");
    }

    public void SaveUserInfo()
    {
        var json = JsonMapper.ToJson(DataMgr.Ins.UserData);
        Log.L("UserInfo-------SaveUserInfo--------", json);
        PlayerPrefs.SetString("UserInfo1", json);
        PlayerPrefs.Save();
    }

    public void GetUserInfo()
    {
        // These importers let LitJson fill int, string and long members when the stored JSON value
        // has another of these types. They must be registered before ToObject runs below.
        JsonMapper.RegisterImporter<int, string>(key => key.ToString());
        JsonMapper.RegisterImporter<string, int>(key => int.Parse(key));
        JsonMapper.RegisterImporter<int, long>(input => long.Parse(input.ToString()));
        var json = PlayerPrefs.GetString("UserInfo1", string.Empty);//如果没有相应的索引 则返回值为空的string字符串， 根据是否返回string.Empty判断json数据是否存在
        Log.L("UserInfo-------GetUserInfo--------", json);
        // An empty result means nothing was saved, and the current UserData is left in place.
        if (json != string.Empty && json.Length > 0)
        {
            DataMgr.Ins.UserData = JsonMapper.ToObject<UserData>(json); //将存储的json数据还原成UserInfo类的对象
        }
    }

    /// <summary>
    /// 保存游戏数据
    /// </summary>
    public void SaveAllData()
    {
        SaveUserInfo();
    }


    /// <summary>
    /// 离线收益: whole minutes since lastOutTime times the per-minute profit of the restaurant,
    /// tackle shop and fishing ground; 0 when there is no earlier time.
    /// </summary>
    public long GetOutLineReward()
    {
        if (UserData.lastOutTime <= 0)
        {
            return 0;
        }
        // Integer division truncates, so a difference of 150 gives 2 minutes and a difference
        // under 60 gives 0.
        long minutes = (Tools.ToTimestamp(System.DateTime.Now) - UserData.lastOutTime) / 60;
        // A current time earlier than lastOutTime also lands here and yields no reward instead of
        // a negative one.
        if (minutes <= 0)
        {
            return 0;
        }
        return minutes * (UserData.GetHotelMinPofit() + UserData.GetFishingGearMinPofit() + UserData.GetGroundlMinPofit());
    }

    /// <summary>
    /// 取得游戏数据
    /// </summary>
    public void GetAllData()
    {
        GetUserInfo();
    }
}
