namespace ByteDance.Union
{
    /// <summary>
    /// 插屏广告加载监听器
    /// </summary>
    public interface IInteractionAdListener
    {
        /// <summary>
        /// 错误事件
        /// </summary>
        /// <param name="code">错误码</param>
        /// <param name="message">错误描述</param>
        void OnError(int code, string message);

        /// <summary>
        /// 插屏广告加载成功事件
        /// </summary>
        /// <param name="ad"></param>
        void OnInteractionAdLoad(InteractionAd ad);
    }
}
