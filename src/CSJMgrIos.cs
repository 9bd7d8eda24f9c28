/*
 * Declares a MonoBehaviour with two inspector ID fields and four load and show methods, all with
 * empty bodies.
 */
using UnityEngine;
using ByteDance.Union;

public class CSJMgrIos : MonoBehaviour
{
    [Header("应用ID")] public int uid;
    [Header("激励视频代码位ID")] public int rewardId_Android;

    public void LoadAd()
    {
    }

    public void LoadExAd()
    {

    }

    public void ShowAd()
    {
    }

    public void ShowExAd()
    {

    }
}
