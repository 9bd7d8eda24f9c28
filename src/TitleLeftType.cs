/// <summary>
/// Left title variants; Null is 0 and so the default value.
/// </summary>
public enum TitleLeftType
{
    Null,
    Info,
    Play
}
