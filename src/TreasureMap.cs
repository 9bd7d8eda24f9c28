using UnityEngine;
using UnityEngine.Networking;
using System.Net.Http;
/// <summary>
/// 插件类
/// </summary>

[System.Serializable]
public class TreasureData
{
    [HideInInspector]
    public string uid;
    [Header("游戏ID")]
    public int game_id;
    [HideInInspector] public int is_new;
    [HideInInspector] public int device;
    [HideInInspector] public int t;
    [Header("渠道号")]
    public int pf;
    [Header("版本号")]
    public string v;
    [Header("mac")]
    public string mac;
}

public class TreasureMap
{
    private string url;
    System.Net.Http.HttpClient httpClient;
    //单例
    private static TreasureMap ins;
    public static TreasureMap Ins
    {
        get
        {
            if (ins == null)
            {
                ins = new TreasureMap();
            }
            return ins;
        }
    }
    public TreasureData data = new TreasureData();
    TreasureMap()
    {
        #region mac
        System.Net.NetworkInformation.NetworkInterface[] nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
        foreach (System.Net.NetworkInformation.NetworkInterface adapter in nics)
        {
            if (adapter.Name.Contains("wlan") || adapter.Name.Contains("Wlan") || adapter.Name.Contains("WLAN"))
            {
                data.mac = System.Convert.ToString(adapter.GetPhysicalAddress());
            }
        }
        #endregion
        data.v = UnityEngine.Application.version;
        data.game_id = 4;
        data.pf = 0;
        data.uid = UnityEngine.SystemInfo.deviceUniqueIdentifier;
        // The environment variable ANALYTICS_URL, when set, points the analytics points elsewhere.
        url = System.Environment.GetEnvironmentVariable("ANALYTICS_URL") ?? "http://203.0.113.10:7001/bury";
        data.device = 1;
    }

    /// <summary>
    /// 设置埋点
    /// </summary>
    /// <param name="str">点位key</param>
    /// <param name="str2">点位数据 字典
    /// 例如"{\"alert_id\":\"" + key + "\"}"
    /// </param>
    public void SetPoint(string str = "", string str2 = "{}",int isnew=0)
    {
#if UNITY_EDITOR
        Log.L("埋点信息" + CreatPostInfo(str, str2));
#endif
        PostStoreHouseAsync(str, str2, isnew);
    }

    public async void PostStoreHouseAsync(string str,string str2,int isnew = 0)
    {
        data.is_new = isnew;
        StringContent stringContent = new StringContent(CreatPostInfo(str, str2), System.Text.Encoding.UTF8, "application/json");

        using (System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient())
        {
            var response = await httpClient.PostAsync(url, stringContent);
            var responseString = response.Content.ReadAsStringAsync().Result;
#if UNITY_EDITOR
            Log.L("埋点服务器返回 " + responseString);
#endif

        }
    }

    public string CreatPostInfo(string info_1, string info_2)
    {
        System.TimeSpan cha = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        data.t = (int)System.Convert.ToInt64(cha.TotalSeconds);
        return
        string.Format("[{0},[{{\"type\":\"{1}\",\"data\":{2}}}]]", JsonUtility.ToJson(data), info_1, info_2);

    }
}
