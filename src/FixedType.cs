/// <summary>
/// 固定UI的显示方式
/// </summary>
public enum FixedType
{
    //全部显示
    ALL,
    //全部隐藏
    NULL,
    //只显示顶部
    TOP,
    //只显示底部
    DOWN
}
