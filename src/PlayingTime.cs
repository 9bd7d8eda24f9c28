/// <summary>
/// Null is the zero default, so a fresh field reads as not idling.
/// </summary>
public enum PlayingTime
{
    //没有在挂机状态
    Null,
    //自动
    Auto,
    //手动
    Manual
}
