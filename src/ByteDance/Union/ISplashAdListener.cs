namespace ByteDance.Union
{
    /// <summary>
    /// 开屏广告事件监听器
    /// </summary>
    public interface ISplashAdListener
    {
        /// <summary>
        /// 错误事件
        /// </summary>
        /// <param name="code">错误码</param>
        /// <param name="message">错误描述</param>
        void OnError(int code, string message);

        /// <summary>
        /// 开屏广告视图加载成功事件
        ///
        /// 穿山甲开屏广告5\7.4版本，OnSplashAdLoad 还会触发一次，直接
        /// 调用 SplashAd.ShowSplashView 即可
        /// </summary>
        /// <param name="ad"></param>
        void OnSplashAdLoad(BUSplashAd ad);

        /// <summary>
        /// 广告展示超时回调（5.7.5以后）
        /// </summary>
        void OnTimeout();
    }
}
