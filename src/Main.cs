using UnityEngine;

/// <summary>
/// 游戏入口: starts the managers, adds the scene singletons and opens the login screen; saves when
/// the game is paused or closed.
/// </summary>
public class Main : MonoBehaviour
{
    void Awake()
    {
        Timer.Init();
        TableDataMgr.Ins.InitData();
        DataMgr.Ins.GetAllData();
        ResMgr.Ins.Init();
        HttpMgr.Ins.Init(this);
        gameObject.AddComponent<CSJMgrAndroid>();
        gameObject.AddComponent<SDKCallback>();
        Transform canvas = GameObject.Find("Canvas").transform;
        Instantiate(Resources.Load<GameObject>("Prefab/RookieLeader"), canvas);
        Instantiate(Resources.Load<GameObject>("Prefab/POPLoading"), canvas);
        UIMgr.Ins.Init();
        UIMgr.Ins.OpenUI(UIForm.UILogin);
    }

    void Update()
    {
        Timer.Update();
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Save();
        }
    }

    void OnApplicationQuit()
    {
        Save();
    }

    void Save()
    {
        DataMgr.Ins.UserData.lastOutTime = Tools.ToTimestamp(System.DateTime.Now);
        DataMgr.Ins.SaveAllData();
    }
}
