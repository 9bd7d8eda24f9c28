/*
 * Keeps one loaded reward video ad and drives its load, show, close and reload cycle for
 * CSJMgrAndroid. Load and LoadEx dispose any held ad, build an AdSlot and request a new ad through
 * CSJMgrAndroid.ins.AdNative with a RewardListener, which stores the result in rewardAd. The
 * nested interaction listener reports back to the manager: OnRewardVerify writes isReward, and
 * OnAdClose disposes the ad, clears isPlaying and starts the next load. Show returns false and
 * triggers a load when rewardAd is still null.
 */
using ByteDance.Union;
using UnityEngine;
using UnityEngine.Events;

public class RewardCtl
{
    public RewardVideoAd rewardAd;
    public ExpressRewardVideoAd rewardAdEx;

    public void Load(VideoType type, UnityAction call, int id, string nameId, AdOrientation ori, PlayingTime op)
    {
        if (rewardAd != null)
        {
            rewardAd.Dispose();
            rewardAd = null;
        }
        // The code ID is sent as a string, with deep links on, a 1080 by 1920 accepted image size,
        // the given user ID and the given orientation.
        AdSlot adSlot = new AdSlot.Builder().SetCodeId(id.ToString()).SetSupportDeepLink(true).
            SetImageAcceptedSize(1080, 1920).SetUserID(nameId).SetOrientation(ori).Build();

        CSJMgrAndroid.ins.AdNative.LoadRewardVideoAd(adSlot, new RewardListener(this));
        
    }

    public bool Show(UnityAction call = null)
    {
        if (rewardAd == null)
        {
            // Shows a tip, then requests a new load through the manager, so a later tap may find
            // an ad ready.
            UIMgr.Ins.Tips("广告还未加载！再点一下试试~", false);
            CSJMgrAndroid.ins.LoadAd(VideoType.Reward);
            return false;
        }
        rewardAd.ShowRewardVideoAd();
        return true;
    }

    public void LoadEx(VideoType type, UnityAction call, int id,string nameId ,AdOrientation ori, PlayingTime op)
    {
        if (rewardAd != null)
        {
            rewardAd.Dispose();
            rewardAd = null;
        }
        // Orientation is fixed to vertical here; the ori argument is not passed on.
        AdSlot adSlot = new AdSlot.Builder().SetCodeId(id.ToString()).SetSupportDeepLink(true).
            SetImageAcceptedSize(1080, 1920).SetUserID(nameId).SetOrientation(AdOrientation.Vertical).Build();
        CSJMgrAndroid.ins.AdNative.LoadRewardVideoAd(adSlot, new RewardListener(this));
    }

    public void ShowEx()
    {
        // Unlike Show, nothing is reported and no load is requested when no ad is held.
        if (rewardAd == null)
        {
            return;
        }
        rewardAd.ShowRewardVideoAd();
    }

    /// <summary>
    /// Disposes of the loaded ad and drops the reference.
    /// </summary>
    public void DisposeAds()
    {
        if (rewardAd != null)
        {
            rewardAd.Dispose();
            rewardAd = null;
        }
    }
}

public sealed class RewardListener : IRewardVideoAdListener
{
    private RewardCtl rewardCtl;

    public RewardListener(RewardCtl rewardCtl)
    {
        this.rewardCtl = rewardCtl;
    }

    public void OnError(int code, string message)
    {
    }

    public void OnRewardVideoAdLoad(RewardVideoAd ad)
    {
        // The interaction listener shares the same RewardCtl, so close and reward events update
        // the controller that loaded the ad.
        ad.SetRewardAdInteractionListener(new RewardAdInteractionListener(this.rewardCtl));
        // An ad from an earlier load still in flight is disposed of before it is replaced.
        if (rewardCtl.rewardAd != null)
        {
            rewardCtl.rewardAd.Dispose();
        }
        rewardCtl.rewardAd = ad;
    }

    public void OnExpressRewardVideoAdLoad(ExpressRewardVideoAd ad)
    {
        
    }

    public void OnRewardVideoCached()
    {
    }

    private sealed class RewardAdInteractionListener : IRewardAdInteractionListener
    {
        private RewardCtl rewardCtl;

        public RewardAdInteractionListener(RewardCtl rewardCtl)
        {
            this.rewardCtl = rewardCtl;
        }

        public void OnAdShow()
        {
        }

        public void OnAdVideoBarClick()
        {
        }

        public void OnAdClose()
        {
            // The null check makes a repeated close callback do nothing after the first one
            // cleared rewardAd.
            if (rewardCtl.rewardAd != null)
            {
                rewardCtl.rewardAd.Dispose();
                rewardCtl.rewardAd = null;
                CSJMgrAndroid.ins.isPlaying = false;
                // Loads the next ad right after closing, so one can be ready for the next ShowAd.
                CSJMgrAndroid.ins.LoadAd(VideoType.Reward);
            }
        }

        public void OnVideoSkip()
        {
        }

        public void OnVideoComplete()
        {
        }

        public void OnVideoError()
        {
        }

        public void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName)
        {
            // EndPlay reads this after isPlaying goes false to decide whether to run the caller's
            // callback.
            CSJMgrAndroid.ins.isReward = rewardVerify;
        }
    }

    // 下载apk的状态
    private sealed class AppDownloadListener : IAppDownloadListener
    {
        private RewardCtl rewardCtl;
        public AppDownloadListener(RewardCtl rewardCtl)
        {
            this.rewardCtl = rewardCtl;
        }

        public void OnIdle()
        {
        }

        public void OnDownloadActive(long totalBytes, long currBytes, string fileName, string appName)
        {
        }

        public void OnDownloadPaused(long totalBytes, long currBytes, string fileName, string appName)
        {
        }

        public void OnDownloadFailed(long totalBytes, long currBytes, string fileName, string appName)
        {
        }

        public void OnDownloadFinished(long totalBytes, string fileName, string appName)
        {
        }

        public void OnInstalled(string fileName, string appName)
        {
        }
    }
}
