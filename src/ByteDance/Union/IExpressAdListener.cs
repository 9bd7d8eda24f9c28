using System.Collections.Generic;
using UnityEngine;

namespace ByteDance.Union
{

    /// <summary>
    /// Express广告事件监听器
    /// </summary>
    public interface IExpressAdListener
    {        /// <summary>
             /// 错误事件
             /// </summary>
             /// <param name="code">错误码</param>
             /// <param name="message">错误描述</param>
        void OnError(int code, string message);
        /// <summary>
        /// Express广告视图加载成功事件
        /// </summary>
        /// <param name="ads">广告列表</param>
        void OnExpressAdLoad(List<ExpressAd> ads);
    }
}
