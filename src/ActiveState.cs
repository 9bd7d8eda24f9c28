public enum ActiveState
{
    //未激活
    Close,
    //进行中
    Open,
    //未解锁
    Clock
}
