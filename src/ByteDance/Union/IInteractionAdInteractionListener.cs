namespace ByteDance.Union
{
    /// <summary>
    /// 插屏广告交互监听器
    /// </summary>
    public interface IInteractionAdInteractionListener
    {
        /// <summary>
        /// 广告点击事件
        /// </summary>
        void OnAdClicked();

        /// <summary>
        /// 广告显示事件
        /// </summary>
        void OnAdShow();

        /// <summary>
        /// 广告关闭事件
        /// </summary>
        void OnAdDismiss();

        /// <summary>
        /// 广告关掉事件
        /// </summary>
        void onAdRemoved();
    }
}
