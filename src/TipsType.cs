/// <summary>
/// Tip kinds; Msg is 0 and so the default, Shop is 7.
/// </summary>
public enum TipsType
{
    Msg,
    MsgBtn1,
    MsgBtn2,
    Phone,
    Input,
    Sgin,
    InputPoint,
    Shop
}
