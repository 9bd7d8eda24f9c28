/*
 * Initializes the Pangle ad SDK on Awake and routes reward-video load and show requests to a
 * RewardCtl. Only VideoType.Reward does anything; other types are ignored or make ShowAd return
 * false. ShowAd sets isPlaying and starts a coroutine. That coroutine waits until the ad's close
 * listener clears isPlaying, then runs the caller's callback only if isReward, written by reward
 * verification, is true. RewardCtl and its listeners reach this object through the static ins, so
 * Awake must have run before any load.
 */
using ByteDance.Union;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CSJMgrAndroid : MonoBehaviour
{
    [Header("应用ID")]public int uid;
    [Header("安卓激励视频代码位ID")]public int Android_rewardId;
    [Header("IOS激励视频代码位ID")]public int IOS_rewardId;
    [Header("横竖屏")] public AdOrientation screenOrientation;
    /// <summary>
    /// Set in Awake; if several instances exist, the last one to wake is the one used.
    /// </summary>
    public static CSJMgrAndroid ins;
    private AdNative adNative;
    /// <summary>
    /// Creates the AdNative on first access and asks for permissions on every access.
    /// </summary>
    public AdNative AdNative
    {
        get 
        { 
            if (adNative == null)
                adNative = SDK.CreateAdNative();

            SDK.RequestPermissionIfNecessary();

            return adNative;
        }
    }

    private RewardCtl rewardCtl = new RewardCtl();

    [HideInInspector]
    public bool isPlaying;
    [HideInInspector]
    public bool isReward;
    private void Awake()
    {
        ins = this;
        Pangle.InitializeSDK(InitCallBack);
        adNative = SDK.CreateAdNative();
    }

    private void InitCallBack(bool success, string message)
    {
    }

    public void LoadAd(VideoType type,UnityAction call = null, string nameId = "test",PlayingTime op = PlayingTime.Manual,AdOrientation ori = AdOrientation.Vertical)
    {
        // Whatever the caller passes, the ad slot's user ID becomes the device's unique
        // identifier.
        nameId = SystemInfo.deviceUniqueIdentifier;
        switch (type)
        {
            case VideoType.Null:
                break;
            case VideoType.Reward:
                rewardCtl.Load(type, call, Android_rewardId, nameId,ori,op); break;
            default:
                break;
        }
    }

    public void LoadExAd(VideoType type,string nameId = "test", UnityAction call = null,PlayingTime op = PlayingTime.Manual,AdOrientation ori = AdOrientation.Vertical)
    {
        switch (type)
        {
            case VideoType.Null:
                break;
            case VideoType.Reward:
                rewardCtl.LoadEx(type, call, Android_rewardId, nameId,ori,op); break;
            default:
                break;
        }
    }

    public bool ShowAd(VideoType type,UnityAction call = null)
    {
        switch (type)
        {
            case VideoType.Null:
                return false;
            case VideoType.Reward:

                // The point is recorded before the show attempt, so it is logged even when no ad
                // is loaded.
                TreasureMap.Ins.SetPoint("advertising", "{}", 0);

                if (rewardCtl.Show(call))
                {
                    isPlaying = true;
                    StartCoroutine(EndPlay(call));
                    return true;
                }
                return false;
            default:
                return false;
        }
    }
    public void ShowExAd(VideoType type)
    {
        switch (type)
        {
            case VideoType.Null:
                break;
            case VideoType.Reward:
                rewardCtl.ShowEx(); break;
            default:
                break;
        }
    }

    /// <summary>
    /// Checks isPlaying once per frame; the callback is skipped when it is null or no reward was
    /// verified.
    /// </summary>
    IEnumerator EndPlay(UnityAction call = null)
    {
        while (isPlaying)
        {
            yield return null;
        }
        if (isReward && call != null)
        {
            call();
        }
    }
}
