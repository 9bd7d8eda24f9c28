/*
 *  房间名：交互式建筑的类型
 */
public enum JianZhuType
{
    /// <summary>
    /// Null is 0 and the default, and the four buildings take 1 to 4.
    /// </summary>
    Null,
    //住宅楼
    ZhuLou,
    //饭店
    FanDian,
    //渔具店
    YuJuDian,
    //渔场
    YuChang
}
