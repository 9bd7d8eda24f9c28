/// <summary>
/// Each member takes the next integer after the one above it, counting from UpdateUserInfo = 0.
/// Inserting, removing or reordering a member renumbers everything after it, so any stored or
/// compared numeric value must change with it.
/// </summary>
public enum GameEventType
{
    /// <summary>
    /// Pinned to zero, which is also default(GameEventType), so an unset field reads as
    /// UpdateUserInfo.
    /// </summary>
    UpdateUserInfo=0,
    Login,
    PhoneLogin,
    Points,
    DriverPoints,
    TransformPoints,

    //积分检查
    PointsCheck,

    //游戏列表
    GameList,

    //个人主页
    Profile,

    //商品列表
    CommodityList,

    //话费兑换
    Exchange,

    //话费充值转盘
    PhoneChargeTurntable,

    //话费充值转盘历史记录
    PhoneChargeTurntableHistory,

    //话费充值
    PayPhoneChange,


    //检查是否有话费充值订单
    CheckPhoneChargeOrder,

    //自动标记历史纪录
    AutoLogos,
    AutoLogosGuess,

    //竞猜奖池
    GuessJaclpot,

    //开始竞猜
    DoGuess,

    //竞猜结果历史记录
    GuessResultHistory,

    //个人竞猜结果
    MyGuessResult,

    //获胜名单
    WinList,

    //竞猜结果
    GuessResult,

    //自动竞猜领取奖励
    AutoGuessAward,
    //转盘界面
    Turntable,

    //转盘商品
    TurntableCommodity,

    //开始转盘
    DoTurntable,

    //转盘页面跑马灯
    TurntableMarquee,

    //转盘手动奖励到账记录
    TurntableHistory,
    //积分商城

    //积分宝宝开奖历史记录
    DrawPoints,

    //兑换转盘中的商品
    ExchangeTurntableReward,

    //标记商城

    //开奖历史记录
    DrawTickets,
    //兑换金蛋

    //从渔获中捕获金蛋
    GetPoundEggs,

    //获取锤子列表
    HammerShop,

    //购买锤子
    PurchaseHammer,

    //获取用户拥有的锤子
    UserOwnHammer,
    //使用金蛋

    //获取我的金蛋
    TicketsList,

    //砸金蛋
    PoundEggs,
    //领取奖励
    GetRewards,

    //砸金蛋历史记录
    PoundHistory,

    //砸金蛋跑马灯
    PoundMarquee,


    //开始老虎机
    PlayFruitSolt,

    //开始猜大小
    FruitSoltGuessNumber,

    //开始领取获得的游戏币
    OverFruitSolt,


    //领取红包
    ReceiveBonus,

    //可兑换红包列表
    AvailableRedpacketList,


    //检查是否绑定微信
    CheckBind,

    //兑换红包
    ExchangeRedpacket,

    //找红包
    ExchangeRed,

    //绑定支付宝、微信
    BindAlipay,

    //红包兑换历史记录
    RedpacketExchangeHistory,
    //每日签到

    //签到记录
    SignList,

    //签到
    DoSign,

    //签到奖励
    AwardSignGift,

    //未抽完的奖励
    UnfinishedSignGift,
    //任务
    GetFixCost,

    //任务列表
    NewTaskLists,

    //获取任务奖励
    GetNewTaskReward,


    //扳手值
    ReadIllustrate,

    //存钱猪

    //游戏币
    PiggyRankRate,

    //等级和当前游戏币拥有量
    PiggyRankInfo,

    //存入游戏币
    SavePoints,

    //取出游戏币
    WithdrawPoints,

    //取出本金获利
    WithdrawInterest,

    //记录
    PiggyBankHistory,

    //排行榜

    //当前排行榜
    TopList,

    //历史排行
    TopHistoryList,

    //历史排行
    TopHistory,

    //个人记录

    //游戏币
    PointsHistory,

    //金券
    TicketsHistory,
    //版本
    Version,
    //广告
    BannerList,
    //订单查询
    SearchUnpaidOrder,
    //充话费游戏的商品数据
    CommodityInfo,

    /// <summary>
    /// These last three have no heading comments. Add new requests after PayChengquanOrder so the
    /// earlier values stay unchanged.
    /// </summary>
    CheckChengquanOrder,
    ChengquanOrderHistory,
    PayChengquanOrder
}
