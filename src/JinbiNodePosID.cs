// 金币的生成点位置信息
public enum JinbiNodePosID
{
    /// <summary>
    /// NULL is 0, the default; HOUSE through FISH are fixed at 1 to 5.
    /// </summary>
    NULL=0,
    HOUSE = 1,
    HOTEL =2,
    YUJU = 3,
    MARK = 4,
    FISH = 5
}
