using UnityEngine;

namespace ByteDance.Union
{
    /// <summary>
    /// 原生广告事件监听器
    /// </summary>
    public interface INativeAdListener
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
        /// <param name="list">广告列表</param>
        /// <param name="ad">广告</param>
        void OnNativeAdLoad(AndroidJavaObject list, NativeAd ad);
    }
}
