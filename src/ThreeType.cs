public enum ThreeType
{
    /// <summary>
    /// Null is 0 and the default, and the five named kinds take 1 to 5.
    /// </summary>
    Null,
    //豹子
    Chao,
    //顺子
    Jian,
    //顺金
    Kao,
    //二对
    Zha,
    //单对
    Zheng

}
