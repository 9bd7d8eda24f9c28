/*
 *  建筑结点的类型
 */
public enum NodeType
{
    NULL,
    NORMAL,
    /// <summary>
    /// HOUSE is 2 here but 1 in JinbiNodePosID, so integer casts between them shift names.
    /// </summary>
    HOUSE,
    HOTEL,
    YUJU,
    MARK,
    FISH,
    GUIDE,
    BIRTH,
    JINBI
}
