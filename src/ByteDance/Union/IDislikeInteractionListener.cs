namespace ByteDance.Union
{
    /// <summary>
    /// 广告 Dislike 弹窗交互
    /// </summary>
    public interface IDislikeInteractionListener
    {
        /// <summary>
        /// 当点击 dislike 选中某个选项时回调
        /// </summary>
        /// <param name="position">点击的 ListView position</param>
        /// <param name="value">点击的 value</param>
        /// <param name="enforce">Whether to forcibly close the popup.</param>
        void OnSelected(int position, string value, bool enforce);

        /// <summary>
        /// 当弹窗点击 x 关闭时回调
        /// </summary>
        void OnCancel();

        /// <summary>
        /// 当 dislike 弹窗显示个回调
        /// </summary>
        void OnShow();
    }
}
