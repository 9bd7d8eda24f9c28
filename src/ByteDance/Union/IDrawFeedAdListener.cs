using System.Collections.Generic;

namespace ByteDance.Union
{    
    /// <summary>
    /// 沉浸式视频广告事件监听器
    /// </summary>
    public interface IDrawFeedAdListener
    {
        /// <summary>
        /// 错误事件
        /// </summary>
        /// <param name="code">错误码</param>
        /// <param name="message">错误描述</param>
        void OnError(int code, string message);
        /// <summary>
        /// 沉浸式视频广告视图加载成功事件
        /// </summary>
        /// <param name="ads">广告列表</param>
        void OnDrawFeedAdLoad(IList<DrawFeedAd> ads);
    }
}
