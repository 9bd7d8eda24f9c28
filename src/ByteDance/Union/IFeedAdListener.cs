using System.Collections.Generic;
using UnityEngine;

namespace ByteDance.Union
{

    /// <summary>
    /// 原生广告事件监听器
    /// </summary>
    public interface IFeedAdListener
    {
        /// <summary>
        /// 错误事件
        /// </summary>
        /// <param name="code">错误码</param>
        /// <param name="message">错误描述</param>
        void OnError(int code, string message);
        /// <summary>
        /// 原生广告视图加载成功事件
        /// </summary>
        /// <param name="ads">广告列表</param>
        void OnFeedAdLoad(IList<FeedAd> ads);
    }
}
