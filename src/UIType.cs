/// <summary>
/// Four UI type values; WINDOW is 0 and so the default.
/// </summary>
public enum UIType
{
    WINDOW,
    FIXED,
    POPUP_1,
    POPUP_2
}
