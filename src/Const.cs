/// <summary>
/// 埋点名
/// </summary>
public class Const
{
    public const string MAIDIAN_MAIN_ADV = "main_adv";
    public const string MAIDIAN_TASK = "task";
    public const string MAIDIAN_MAIN_MANAGE = "main_manage";
    public const string COOK_REFRESH_ADV = "cook_refresh_adv";
}
