/// <summary>
/// OnlyTitle is 0, so it is the value of an unset TitleType field.
/// </summary>
public enum TitleType
{
    //只有标题
    OnlyTitle,
    //带等级
    uLevel,
    //带名字
    uName,
    //带返回按钮
    retuen
}
