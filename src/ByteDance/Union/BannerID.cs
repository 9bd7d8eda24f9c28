namespace ByteDance.Union
{
    /// <summary>
    /// 广告图片方向
    /// </summary>
    public enum AdOrientation
    {
        /// <summary>
        /// 垂直
        /// </summary>
        Vertical,

        /// <summary>
        /// 水平
        /// </summary>
        Horizontal
    }

    /// <summary>
    /// 广告类型
    /// </summary>
    public enum AdSlotType
    {
        /// <summary>
        /// 横幅广告
        /// </summary>
        Banner,
        /// <summary>
        /// 插屏广告
        /// </summary>
        InteractionAd,

        /// <summary>
        /// 开屏广告
        /// </summary>
        Splash,

        /// <summary>
        /// 预加载开屏广告
        /// </summary>
        CachedSplash,

        /// <summary>
        /// 原生信息流广告
        /// </summary>
        Feed,

        /// <summary>
        /// 激励视频广告
        /// </summary>
        RewardVideo,

        /// <summary>
        /// 全屏视频广告
        /// </summary>
        FullScreenVideo,

        /// <summary>
        /// 全屏沉浸式视频广告
        /// </summary>
        DrawFeed
    }
}
