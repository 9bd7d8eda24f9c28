public enum FisheryType
{
    Null,
    //已放入渔场
    Include,
    //已捕获未放入
    NotIncluded,
    //未发现
    NotFound
}
