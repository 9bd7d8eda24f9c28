/// <summary>
/// A struct, so assignment copies all four fields, and a default HookData holds zeros.
/// </summary>
public struct HookData
{
    //完成时间   用于计算开始抓鱼的时间
    public int finsh;
    //挣扎时间    用于计算总耗电量
    public int struggle;
    //抓住时间     与挣扎次数和抓住次数有关
    public int attract;
    //捕获概率
    public int rate;
}
