// Stand-in for the Pangle ad SDK (ByteDance.Union): initialisation succeeds, loads answer on the frame loop, a rewarded video "plays" for two seconds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace ByteDance.Union
{
    public sealed class Pangle : PangleBase
    {
        public static new void InitializeSDK(PangleInitializeCallBack callback) => callback?.Invoke(true, "");
    }

    public static class SDK
    {
        public static AdNative CreateAdNative() => new AdNative();
        public static void RequestPermissionIfNecessary() { }
    }

    public sealed class AdSlot
    {
        public string CodeId { get; private set; }
        public string UserId { get; private set; }

        public sealed class Builder
        {
            readonly AdSlot slot = new AdSlot();
            public Builder SetCodeId(string id) { slot.CodeId = id; return this; }
            public Builder SetSupportDeepLink(bool support) => this;
            public Builder SetImageAcceptedSize(int width, int height) => this;
            public Builder SetUserID(string id) { slot.UserId = id; return this; }
            public Builder SetOrientation(AdOrientation orientation) => this;
            public AdSlot Build() => slot;
        }
    }

    public sealed class AdNative
    {
        /// <summary>Answers with a loaded ad after the current call, on the frame loop.</summary>
        public void LoadRewardVideoAd(AdSlot adSlot, IRewardVideoAdListener listener)
        {
            var ctx = SynchronizationContext.Current;
            if (ctx != null) ctx.Post(_ => listener.OnRewardVideoAdLoad(new RewardVideoAd()), null);
            else listener.OnRewardVideoAdLoad(new RewardVideoAd());
        }
    }

    public sealed class RewardVideoAd : IDisposable
    {
        IRewardAdInteractionListener listener;
        public void SetRewardAdInteractionListener(IRewardAdInteractionListener listener) => this.listener = listener;

        /// <summary>Plays a two-second "video" on the frame loop, then reports it watched and closed.</summary>
        public void ShowRewardVideoAd() =>
            new GameObject("RewardVideoAd").AddComponent<VideoPlayer>().Play(listener);

        public void Dispose() { }
    }

    internal sealed class VideoPlayer : MonoBehaviour
    {
        internal void Play(IRewardAdInteractionListener listener) => StartCoroutine(Run(listener));

        IEnumerator Run(IRewardAdInteractionListener listener)
        {
            yield return new WaitForSeconds(2);
            listener?.OnAdShow();
            listener?.OnVideoComplete();
            listener?.OnRewardVerify(true, 1, "reward");
            listener?.OnAdClose();
            Destroy(gameObject);
        }
    }

    public sealed class ExpressRewardVideoAd { }
    public sealed class BannerAd { }
    public sealed class DrawFeedAd { }
    public sealed class ExpressAd { }
    public sealed class FeedAd { }
    public sealed class InteractionAd { }
    public sealed class NativeAd { }
    public sealed class BUSplashAd { }

    public interface IRewardVideoAdListener
    {
        void OnError(int code, string message);
        void OnRewardVideoAdLoad(RewardVideoAd ad);
        void OnExpressRewardVideoAdLoad(ExpressRewardVideoAd ad);
        void OnRewardVideoCached();
    }

    public interface IRewardAdInteractionListener
    {
        void OnAdShow();
        void OnAdVideoBarClick();
        void OnAdClose();
        void OnVideoSkip();
        void OnVideoComplete();
        void OnVideoError();
        void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName);
    }

    public interface IAppDownloadListener
    {
        void OnIdle();
        void OnDownloadActive(long totalBytes, long currBytes, string fileName, string appName);
        void OnDownloadPaused(long totalBytes, long currBytes, string fileName, string appName);
        void OnDownloadFailed(long totalBytes, long currBytes, string fileName, string appName);
        void OnDownloadFinished(long totalBytes, string fileName, string appName);
        void OnInstalled(string fileName, string appName);
    }

    /// <summary>The Java-side dislike callback; no Java side here, so nothing calls it.</summary>
    internal sealed class DislikeInteractionCallback : AndroidJavaProxy
    {
        readonly IDislikeInteractionListener listener;
        public DislikeInteractionCallback(IDislikeInteractionListener listener) : base("DislikeInteractionCallback") { this.listener = listener; }
    }
}
