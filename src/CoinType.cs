public enum CoinType
{
    //金币
    JinBi,
    //钻石
    ZuanShi,
    //声望
    ShengWang
}
