namespace ByteDance.Union
{
    /// <summary>
    /// 横幅广告交互监听器
    /// </summary>
    public interface IBannerAdInteractionListener
    {
        /// <summary>
        /// 广告点击事件
        /// </summary>
        /// <param name="type"></param>
        void OnAdClicked(int type);

        /// <summary>
        /// 广告显示事件
        /// </summary>
        /// <param name="type"></param>
        void OnAdShow(int type);

    }
}
