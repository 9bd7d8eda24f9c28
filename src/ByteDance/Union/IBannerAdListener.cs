namespace ByteDance.Union
{
    /// <summary>
    /// 横幅广告事件监听器
    /// </summary>
    public interface IBannerAdListener
    {
        /// <summary>
        /// 错误事件
        /// </summary>
        /// <param name="code">错误码</param>
        /// <param name="message">错误描述</param>
        void OnError(int code, string message);

        /// <summary>
        /// 横幅广告视图加载成功事件
        /// </summary>
        /// <param name="ad">广告</param>
        void OnBannerAdLoad(BannerAd ad);

    }
}
