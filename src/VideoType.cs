/// <summary>
/// Video kinds; Null is 0 and the default, Reward is 1.
/// </summary>
public enum VideoType
{
    Null,
    //实物吸收
    Reward
}
