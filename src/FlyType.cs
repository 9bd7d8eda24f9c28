/// <summary>
/// FlyText shows flyTexture[(int)type - 1], so Buy is 1 and Cook 3.
/// </summary>
public enum FlyType
{
    Null,
    //购买
    Buy,
    //逃跑
    Run,
    //烹饪
    Cook,
    //招募
    Recruit
}
