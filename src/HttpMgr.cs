/*
 * A lazily created singleton that wraps the game's HTTP API. Each public request method builds a
 * query string, picks an endpoint path and an event key, and starts a coroutine on the Main object
 * given to Init. The coroutines ILogin, IGet and the two IPost overloads send the request with a
 * version header and the session cookie, parse the reply text with LitJson, and publish it through
 * EventMgr under the event key. On a network or HTTP error they publish the shared errorJson
 * instead. The cookie is captured from login replies and reused by later requests, so requests
 * made before a login reply arrives go out without it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using System;
using System.Text;

public class HttpMgr
{
    /// <summary>
    /// Backing field for Ins. It is created on the first read of Ins and never reset here.
    /// </summary>
    private static HttpMgr ins;
    static public HttpMgr Ins
    {
        get
        {
            if (ins == null)
            {
                ins = new HttpMgr();
            }
            return ins;
        }
    }
    /// <summary>
    /// Session cookie in the form "name=value", which is the Set-Cookie header cut at its first
    /// ';'. ILogin sets it and IGet and IPost send it. It stays null until a login reply or the
    /// saved PlayerPrefs value provides it.
    /// </summary>
    private string cookie;
    private Main main;
    /// <summary>
    /// Fixed reply that is published in place of server data whenever a request fails, so listeners
    /// see failure as a reply whose code is "error". Every failure shares this one instance.
    /// </summary>
    private JsonData errorJson;
    /// <summary>
    /// Holds 0 when no Login request is in flight and 1 while one is. ILogin sets it back to 0 when
    /// the reply or the error arrives.
    /// </summary>
    private int loginStatus = 0;
    /// <summary>
    /// Chooses the host returned by server. The values 1, 2, 3 and -1 each map to their own host,
    /// and 0 or any other value falls to the default case.
    /// </summary>
    static public int serverType = 2;
    public static string server
    {
        get
        {
            switch (serverType)
            {
                case 1:
                    return "qa-api.gamehub";
                case 2:
                    return "pre-api.gamehub";
                case 3:
                    return "api.gamehub";
                case -1:
                    return "断网测试";
                default:
                    return "test-api.gamehub";
            }
        }
    }
    // The environment variable GAME_API_URL, read once, points the client at another server.
    static readonly string urlSetting = Environment.GetEnvironmentVariable("GAME_API_URL");
    /// <summary>
    /// Base that every endpoint path is appended to. When GAME_API_URL is unset (null), the base is
    /// built from server, so serverType 1 gives an https URL for the qa host. Paths such as
    /// "open/points" are appended with no separator, so a GAME_API_URL value must carry its own
    /// trailing '/'.
    /// </summary>
    public static string URL
    {
        get
        {
            return urlSetting ?? "https://" + server + ".example/";
        }
    }
    /// <summary>
    /// Sent as the "version" request header by ILogin's phone branch, IGet and both IPost
    /// overloads.
    /// </summary>
    public static string version = "1.0.3";
    public static string token = "YOUR_TOKEN";
    /// <summary>
    /// Must run before any request method. Every coroutine is started on main, and errorJson is the
    /// failure reply.
    /// </summary>
    public void Init(Main _main)
    {
        main = _main;
        errorJson = JsonMapper.ToObject("{\"code\":\"error\",\"msg\":\"连接错误\"}");
    }

    //微信登录
    public void Login(string token)
    {
        // Ignores repeat calls while a Login request is in flight. ILogin resets loginStatus on
        // both success and failure, so a failed login can be retried.
        if (loginStatus == 0)
        {
            loginStatus = 1;
            // Unlike the other methods, the whole query is part of str, and ILogin's Login branch
            // appends str directly to URL. The token parameter shadows the static token field.
            string str = string.Format("{0}?token={1}&app=1", "open/login", token);
            main.StartCoroutine(ILogin(str, GameEventType.Login));
            POPLoading.Ins.Show();
        }
    }
    //手机登录
    public void LoginUsePhone(string phone, int verify_code)
    {
        // The query is passed to ILogin as otherObject, and its non-Login branch appends it after
        // "open/login". This path does not touch loginStatus, so overlapping phone logins are not
        // blocked.
        string str = string.Format("?phone={0}&verify_code={1}&app=1", phone, verify_code);
        main.StartCoroutine(ILogin("open/login", GameEventType.PhoneLogin, str));
    }

    //获取当前积分
    public void GetPoints()
    {
        main.StartCoroutine(IGet("open/points", GameEventType.Points));
    }

    public void GetDriverPoints()
    {
        main.StartCoroutine(IGet("open/driver_points", GameEventType.DriverPoints));
    }
    //兑换积分查询
    public void GetPointsCheck(int commodity_id)
    {
        string str = "?commodity_id=" + commodity_id;
        // commodity_id is also passed as otherObject, so the PointsCheck event carries it next to
        // the reply, on failure as well. A listener can use it to match the answer to the item it
        // asked about.
        main.StartCoroutine(IGet("open/points_check", GameEventType.PointsCheck, str, commodity_id));
    }
    //游戏列表
    public void GetGameList()
    {
        main.StartCoroutine(IGet("open/game_list", GameEventType.GameList));
    }
    //账户信息
    public void GetProfile()
    {
        main.StartCoroutine(IGet("open/profile", GameEventType.Profile));
    }
    //转化行车积分
    public void PostTransformPoints(int driver_points)
    {
        string str = string.Format("?driver_points={0}", driver_points);
        // IPost takes the query first and the path second, which is the reverse of IGet's argument
        // order.
        main.StartCoroutine(IPost(str, "open/transform_points", GameEventType.TransformPoints));
    }

    // 商品信息
    public void GetCommodityInfo(int commodity_id)
    {
        string str = "?commodity_id=" + commodity_id;
        main.StartCoroutine(IGet("open/commodity_info", GameEventType.CommodityInfo, str));
    }
    //是否有未领取订单
    public void getSearchUnpaidOrder()
    {
        main.StartCoroutine(IGet("open/search_unpaid_order", GameEventType.SearchUnpaidOrder, ""));
    }
    //兑吧商品列表
    public void GetCommodityList(string type = "", string hot = "", string time_limit = "", string _virtual = "")
    {
        // The other filters are added only when type is non-empty. For example, type "1", hot ""
        // and time_limit "2" give "?type=1&time_limit=2". An empty type sends no filters at all,
        // even if hot is set.
        string str = "";
        if (type != "")
        {
            str = "?type=" + type;
            if (hot != "")
            {
                str = str + "&hot=" + hot;
            }
            if (time_limit != "")
            {
                str = str + "&time_limit=" + time_limit;
            }
            if (_virtual != "")
            {
                str = str + "&virtual=" + _virtual;
            }
        }
        main.StartCoroutine(IGet("open/commodity_list", GameEventType.CommodityList, str));
    }
    //查询话费兑换历史
    public void GetPhoneChargeTurntableHistory(int page, int type)
    {
        string str = "?page=" + page;
        // type is forwarded as an extra event argument; it is not sent to the server.
        main.StartCoroutine(IGet("open/phone_charge_turntable_history", GameEventType.PhoneChargeTurntableHistory, str, type));
    }
    //查询橙券兑换历史
    public void GetChengquanOrderHistory(int page, int type)
    {
        string str = "?page=" + page;
        main.StartCoroutine(IGet("open/chengquan_order_history", GameEventType.ChengquanOrderHistory, str));
    }
    //兑换商品
    public void PostExchang(int id, string num = "")
    {
        // With the default num, the query still carries an empty "recharge_number=". id is
        // forwarded with the Exchange event.
        string str = string.Format("?commodity_id={0}&recharge_number={1}", id, num);
        main.StartCoroutine(IPost(str, "open/exchange", GameEventType.Exchange, id));
    }
    //话费兑换转盘
    public void PostPhoneChargeTurntable(int id)
    {
        string str = string.Format("?commodity_id={0}", id);
        main.StartCoroutine(IPost(str, "open/phone_charge_turntable", GameEventType.PhoneChargeTurntable));
    }
    //话费兑换抵扣橙券
    public void PostPayPhoneChange(string order_no, string phone)
    {
        string str = string.Format("?order_no={0}&phone={1}", order_no, phone);
        main.StartCoroutine(IPost(str, "open/pay_phone_change", GameEventType.PayPhoneChange));
    }

    public void PostPayChengquanOrder(string order_no)
    {
        string str = string.Format("?order_no={0}", order_no);
        main.StartCoroutine(IPost(str, "open/pay_chengquan_order", GameEventType.PayChengquanOrder));
    }
    //查询话费兑换/抵扣
    public void PostCheckPhoneChargeOrder(string order_no)
    {
        string str = string.Format("?order_no={0}", order_no);
        main.StartCoroutine(IPost(str, "open/check_phone_charge_order", GameEventType.CheckPhoneChargeOrder));
    }

    public void PostCheckChengquanOrder(string order_no)
    {
        string str = string.Format("?order_no={0}", order_no);
        main.StartCoroutine(IPost(str, "open/check_chengquan_order", GameEventType.CheckChengquanOrder));
    }

    //兑吧游戏车标、1832图标
    public void GetAutoLogos()
    {
        main.StartCoroutine(IGet("open/auto_logos", GameEventType.AutoLogos, ""));
    }
    //猜车标汽车配置
    public void GetAutoLogosGuess()
    {
        main.StartCoroutine(IGet("open/auto_logos_guess", GameEventType.AutoLogosGuess, ""));
    }

    //猜车标活动详情
    public void GetGuessJaclpot(int activity_id)
    {
        string str = "?activity_id=" + activity_id;
        main.StartCoroutine(IGet("open/guess_jackpot", GameEventType.GuessJaclpot, str));
    }

    //猜车标活动往期猜中名单列表
    public void GetWinList(int activity_id)
    {
        string str = "?activity_id=" + activity_id;
        main.StartCoroutine(IGet("open/win_list", GameEventType.WinList, str));
    }

    //查询往期猜车标结果列表
    public void GetGuessResultHistory(int page)
    {
        string str = string.Format("?page={0}", page);
        main.StartCoroutine(IGet("open/guess_result_history", GameEventType.GuessResultHistory, str));
    }

    //擂台猜车标开奖结果
    public void GetMyGuessResult(int page, int activity_id = -1)
    {
        // -1 means no activity filter. The format indexes are swapped in the second string, so
        // page 2 with activity 7 gives "?activity_id=7&page=2".
        string str = string.Format("?page={0}", page);
        if (activity_id != -1)
        {
            str = string.Format("?activity_id={1}&page={0}", page, activity_id);
        }
        main.StartCoroutine(IGet("open/my_guess_result", GameEventType.MyGuessResult, str));
    }

    //擂台猜车标结果获取新兵名单接口
    public void GetGuessResult(int activity_id)
    {
        string str = string.Format("?activity_id={0}", activity_id);
        main.StartCoroutine(IGet("open/guess_result", GameEventType.GuessResult, str));
    }
    //猜车标结果
    public void PostDoGuess(int id, string cha, int num)
    {
        string str = string.Format("?activity_id={0}&auto_logos_list={1}&num={2}", id, cha, num);
        main.StartCoroutine(IPost(str, "open/do_guess", GameEventType.DoGuess));
    }
    //结束游戏自动开奖
    public void PostAutoGuessAward(int activity_id, string orderID)
    {
        string str = string.Format("?activity_id={0}&order_id={1}", activity_id, orderID);
        main.StartCoroutine(IPost(str, "open/auto_guess_award", GameEventType.AutoGuessAward));
    }
    //转盘活动列表
    public void GetTurntable()
    {
        main.StartCoroutine(IGet("open/turntable", GameEventType.Turntable, ""));
    }

    //查看转盘活动奖品
    public void GetTurntableCommodity(int turntable_id)
    {
        string str = string.Format("?turntable_id={0}", turntable_id);
        main.StartCoroutine(IGet("open/turntable_commodity", GameEventType.TurntableCommodity, str));
    }

    //查看转盘滚动条信息
    public void GetTurntableMarquee()
    {
        main.StartCoroutine(IGet("open/turntable_marquee", GameEventType.TurntableMarquee, ""));
    }

    //查询转盘活动历史纪录
    public void GetTransformPoints(int page, int type = -1)
    {
        // type -1 leaves the filter out: page 3 gives "?page=3", and page 3 with type 1 gives
        // "?page=3&type=1". The reply is published under the TransformPoints key, the same key
        // PostTransformPoints uses, so listeners on that key receive both replies.
        string str = string.Format("?page={0}", page);
        if (type != -1)
        {
            str = str + "&type=" + type;
        }
        main.StartCoroutine(IGet("open/turntable_history", GameEventType.TransformPoints, str));
    }

    //转动转盘
    public void PostDoTurntable(int activity_id)
    {
        string str = string.Format("?turntable_id={0}", activity_id);
        main.StartCoroutine(IPost(str, "open/do_turntable", GameEventType.DoTurntable));
    }

    //领取活动积分
    public void PostDrawPoints(string order_id)
    {
        string str = string.Format("?order_id={0}", order_id);
        main.StartCoroutine(IPost(str, "open/draw_points", GameEventType.DrawPoints));
    }
    //兑换礼券
    public void PostExchangeTurntableReward(string phone, string order_id)
    {
        string str = string.Format("?phone={0}&order_id={1}", phone, order_id);
        main.StartCoroutine(IPost(str, "open/exchange_turntable_reward", GameEventType.ExchangeTurntableReward));
    }
    //转盘活动领取当前转盘活动获取的抽奖券
    public void PostDrawTickets(string order_id)
    {
        string str = string.Format("?order_id={0}", order_id);
        main.StartCoroutine(IPost(str, "open/draw_tickets", GameEventType.DrawTickets));
    }

    //获取砸金蛋活动配置列表列表
    public void GetPoundEggs()
    {
        main.StartCoroutine(IGet("open/get_pound_eggs", GameEventType.GetPoundEggs, ""));
    }

    //获取大锤商店信息
    public void GetHammerShop()
    {
        main.StartCoroutine(IGet("open/hammer_shop", GameEventType.HammerShop, ""));
    }

    //查看大锤背包
    public void GetUserOwnHammer()
    {
        main.StartCoroutine(IGet("open/user_own_hammer", GameEventType.UserOwnHammer, ""));
    }

    //统计前所有类型卡片列表
    public void GetTicketsList(int eggs_activity_id, int type)
    {
        string str = string.Format("?eggs_activity_id={0}&type={1}", eggs_activity_id, type);
        main.StartCoroutine(IGet("open/tickets_list", GameEventType.TicketsList, str, type));
    }

    //砸金蛋后开奖
    public void GetRewards_Egg(string order_id, string big_reward_order_id)
    {
        // An empty big_reward_order_id omits that parameter. The request is sent as a POST.
        string str = string.Format("?order_id={0}", order_id);
        if (big_reward_order_id != "")
        {
            str = str + "&big_reward_order_id=" + big_reward_order_id;
        }
        main.StartCoroutine(IPost(str, "open/get_rewards", GameEventType.GetRewards));
    }

    //查询砸金蛋获取历史纪录
    public void GetPoundHistory(int page)
    {
        string str = "?page=" + page;
        main.StartCoroutine(IGet("open/get_pound_history", GameEventType.PoundHistory, str));
    }

    //首页滚动狂欢获奖
    public void GetPoundMarquee()
    {
        main.StartCoroutine(IGet("open/pound_marquee", GameEventType.PoundMarquee, ""));
    }

    //购买新锤子接口
    public void PostPurchaseHammer(int hammer_type)
    {
        string str = string.Format("?hammer_type={0}", hammer_type);
        main.StartCoroutine(IPost(str, "open/purchase_hammer", GameEventType.PurchaseHammer));
    }

    //砸金蛋接口
    public void PostPoundEggs(int eggs_activity_id, string hammer_id)
    {
        string str = string.Format("?eggs_activity_id={0}&hammer_id={1}", eggs_activity_id, hammer_id);
        main.StartCoroutine(IPost(str, "open/pound_eggs", GameEventType.PoundEggs));
    }

    //获取老虎机配置文件
    public void GetOverFruitSlot()
    {
        main.StartCoroutine(IGet("open/over_fruit_solt", GameEventType.OverFruitSolt, ""));
    }

    public void PostPlayFruitSolt(JsonData ante)
    {
        // Uses the IPost overload that sends ante as a JSON body instead of a query string.
        main.StartCoroutine(IPost(ante, "open/play_fruit_solt", GameEventType.PlayFruitSolt));
    }

    public void PostFruitSoltGuessNumber(int num)
    {
        string str = "?guess=" + num;
        main.StartCoroutine(IPost(str, "open/fruit_solt_guess_number", GameEventType.FruitSoltGuessNumber));
    }

    public void PosReceiveBonus(int num)
    {
        string str = "?points=" + num;
        main.StartCoroutine(IPost(str, "open/receive_bonus", GameEventType.ReceiveBonus));
    }
    //可兑换红包列表
    public void GetAvailableRedpacketList(int type)
    {
        string str = "?type=" + type;
        main.StartCoroutine(IGet("open/available_redpacket_list", GameEventType.AvailableRedpacketList, str));
    }

    //是否绑定支付宝账号
    public void GetCheckBind()
    {
        main.StartCoroutine(IGet("open/check_bind", GameEventType.CheckBind, ""));
    }
    //兑换红包
    public void PostExchangeRedpacket(int red_id)
    {
        string str = string.Format("?id={0}", red_id);
        main.StartCoroutine(IPost(str, "open/exchange_redpacket", GameEventType.ExchangeRedpacket, red_id));
    }

    //兑现红包码
    public void PostExchangeMoney(string order_id)
    {
        string str = string.Format("?redpack_id={0}", order_id);
        // The order_id argument is sent under the parameter name redpack_id.
        main.StartCoroutine(IPost(str, "open/foreign/ali/redpack/exchange", GameEventType.ExchangeRed));
    }

    //绑定支付宝账号
    public void PostBindAlipay(string identity, string name)
    {
        // Both values are percent-escaped with Uri.EscapeDataString, so spaces, '&' or non-ASCII
        // text stay inside their own parameter.
        string str = string.Format("?identity={0}&name={1}", Uri.EscapeDataString(identity), Uri.EscapeDataString(name));
        main.StartCoroutine(IPost(str, "open/foreign/ali/bind", GameEventType.BindAlipay));
    }
    //查询红包兑吧历史记录
    public void GetRedpacketExchangeHistory(int page)
    {
        string str = string.Format("?page={0}", page);
        main.StartCoroutine(IGet("open/redpacket_exchange_history", GameEventType.RedpacketExchangeHistory, str));
    }

    //签到列表
    public void GetSignList()
    {
        main.StartCoroutine(IGet("open/sign_list", GameEventType.SignList, ""));
    }

    // 查询是否有未领取加倍
    public void GetUnfinishedSignGift()
    {
        main.StartCoroutine(IGet("open/unfinished_sign_gift", GameEventType.UnfinishedSignGift, ""));
    }

    public void GetGetFixCost(Action action)
    {
        // The Action is only forwarded as otherObject, so GetFixCost listeners receive it as an
        // extra argument. Nothing here invokes it.
        main.StartCoroutine(IGet("open/get_fix_cost", GameEventType.GetFixCost, "", action));
    }

    //创建签到  签到接口
    public void PostDoSign(int sign_id, int is_fix)
    {
        string str = string.Format("?sign_id={0}&is_fix={1}", sign_id, is_fix);
        // sign_id is forwarded with the DoSign event so the listener knows which day the reply
        // concerns.
        main.StartCoroutine(IPost(str, "open/do_sign", GameEventType.DoSign, sign_id));
    }

    //领取签到领取加倍 领取加倍
    public void PostAwardSignGift(string order_id)
    {
        string str = string.Format("?order_id={0}", order_id);
        main.StartCoroutine(IPost(str, "open/award_sign_gift", GameEventType.AwardSignGift));
    }

    // 新手任务
    public void GetNewTasks()
    {
        main.StartCoroutine(IGet("open/nb_tasks", GameEventType.NewTaskLists, ""));
    }

    //领取任务奖励
    public void PostNewTasks(string order_id)
    {
        string str = string.Format("?order_id={0}", order_id);
        main.StartCoroutine(IPost(str, "open/get_task_reward", GameEventType.GetNewTaskReward));
    }

    //阅读说明类型
    public void GetReadIllustrate()
    {
        main.StartCoroutine(IGet("open/read_illustrate", GameEventType.ReadIllustrate, ""));
    }

    //总积息比
    public void GetPiggyBankRate()
    {
        main.StartCoroutine(IGet("open/total_interest_rate", GameEventType.PiggyRankRate, ""));
    }

    //获取个人积分积息以及存入次数
    public void GetMyPiggyBankInfo()
    {
        // A POST with no parameters, so only the path is appended to URL.
        main.StartCoroutine(IPost("", "open/my_piggy_bank", GameEventType.PiggyRankInfo));
    }

    //存入积分
    public void SavePoints(int points)
    {
        string str = string.Format("?points={0}", points);
        main.StartCoroutine(IPost(str, "open/save_points", GameEventType.SavePoints));
    }
    //取出积分
    public void WithdrawPoints(int points)
    {
        string str = string.Format("?points={0}", points);
        main.StartCoroutine(IPost(str, "open/withdraw_points", GameEventType.WithdrawPoints));
    }

    //领取利息
    public void WithdrawInterest(int points)
    {
        string str = string.Format("?points={0}", points);
        main.StartCoroutine(IPost(str, "open/withdraw_interest", GameEventType.WithdrawInterest));
    }

    //积分宝查询历史纪录
    public void GetPiggyBankHistory(int page)
    {
        string str = string.Format("?page={0}", page);
        main.StartCoroutine(IGet("open/piggy_bank_history", GameEventType.PiggyBankHistory, str));
    }

    //排行榜
    public void GetTopList(int top_type, int top_cycle)
    {
        string str = string.Format("?top_type={0}&top_cycle={1}", top_type, top_cycle);
        main.StartCoroutine(IGet("open/top_list", GameEventType.TopList, str));
    }

    //查询排行榜历史纪录列表
    public void GetTopHistoryList(int top_type, int top_cycle)
    {
        string str = string.Format("?top_type={0}&top_cycle={1}", top_type, top_cycle);
        main.StartCoroutine(IGet("open/top_history_list", GameEventType.TopHistoryList, str));
    }

    //查询排行榜历史纪录
    public void GetTopHistory(int top_id)
    {
        string str = string.Format("?top_id={0}", top_id);
        main.StartCoroutine(IGet("open/top_history", GameEventType.TopHistory, str));
    }

    //轮播
    public void GetBannerList(int type)
    {
        string str = string.Format("?type={0}", type);
        // type is both sent in the query and forwarded with the BannerList event.
        main.StartCoroutine(IGet("open/get_banner_list", GameEventType.BannerList, str, type));
    }

    //积分历史查询
    public void GetPointsHistory(int page)
    {
        string str = string.Format("?page={0}", page);
        main.StartCoroutine(IGet("open/points_history", GameEventType.PointsHistory, str));
    }
    //橙券历史查询
    public void GetTicketsHistory(int page)
    {
        string str = string.Format("?page={0}", page);
        main.StartCoroutine(IGet("open/tickets_history", GameEventType.TicketsHistory, str));
    }

    //APP版本
    public void GetVersion(int appType, bool isOpenApp = true)
    {
        string str = "?app_type=" + appType;
        // isOpenApp is boxed into a non-null object even when it is false, so IGet always uses the
        // three-argument Send for Version.
        main.StartCoroutine(IGet("open/version", GameEventType.Version, str, isOpenApp));
    }

    /// <summary>
    /// Splits on eventKey. Login sends a GET whose query is already in str. Any other key sends a
    /// POST to str with otherObject's text appended as the query. Neither path sends the stored
    /// cookie; both take the session from the reply's Set-Cookie header.
    /// </summary>
    public IEnumerator ILogin(string str, GameEventType eventKey, object otherObject = null)
    {
        if (eventKey == GameEventType.Login)
        {
            string url = URL + str;
            Log.L(eventKey.ToString(), url);
            using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
            {
                yield return webRequest.SendWebRequest();
                if (webRequest.isHttpError || webRequest.isNetworkError)
                {
                    Log.E("连接失败", webRequest.error + "\n" + webRequest.downloadHandler.text);
                    EventMgr.Instance.Send(eventKey, errorJson);
                    loginStatus = 0;
                }
                else
                {
                    string str0 = webRequest.downloadHandler.text;
                    Dictionary<string, string> headers = webRequest.GetResponseHeaders();
                    if (headers.ContainsKey("Set-Cookie"))
                    {
                        // Keeps only the part before the first ';'. For example, "sid=abc; Path=/"
                        // becomes "sid=abc". The value is saved under the PlayerPrefs key "Cookie"
                        // so a later run can reuse it.
                        cookie = headers["Set-Cookie"].Split(new char[] { ';' })[0];
                        PlayerPrefs.SetString("Cookie", cookie);
                        Log.L("cookie", cookie);
                    }
                    else
                    {
                        // Falls back to the saved cookie. PlayerPrefs.GetString returns "" when
                        // nothing was saved, and because "" is not null, IGet would then send an
                        // empty cookie header.
                        cookie = PlayerPrefs.GetString("Cookie");
                        Log.E("cookie", "未找到Set-Cookie");
                    }
                    Log.L(GameEventType.Login.ToString(), str0);
                    // Resetting before parsing means a reply that makes JsonMapper.ToObject throw
                    // still leaves login re-enabled. That exception ends the coroutine before any
                    // event is sent.
                    loginStatus = 0;
                    JsonData jd = JsonMapper.ToObject(str0);
                    EventMgr.Instance.Send(eventKey, jd);
                }
            }
        }
        else
        {
            // Concatenating a null otherObject appends nothing. A string query such as
            // "?phone=..." is appended as written.
            string url = URL + str + otherObject;
            Log.L("Post " + eventKey.ToString(), url);
            using (UnityWebRequest webRequest = UnityWebRequest.Post(url, ""))
            {
                webRequest.SetRequestHeader("version", version);
                yield return webRequest.SendWebRequest();
                if (webRequest.isHttpError || webRequest.isNetworkError)
                {
                    Log.E("连接失败", webRequest.error + "\n" + webRequest.downloadHandler.text);
                    EventMgr.Instance.Send(eventKey, errorJson);
                }
                else
                {
                    string str0 = webRequest.downloadHandler.text;
                    Dictionary<string, string> headers = webRequest.GetResponseHeaders();
                    if (headers.ContainsKey("Set-Cookie"))
                    {
                        cookie = headers["Set-Cookie"].Split(new char[] { ';' })[0];
                        PlayerPrefs.SetString("Cookie", cookie);
                        Log.L("cookie", cookie);
                    }
                    else
                    {
                        cookie = PlayerPrefs.GetString("Cookie");
                        Log.E("cookie", "未找到Set-Cookie");
                    }

                    // Logs under the PhoneLogin tag whatever eventKey this branch was called with.
                    Log.L(GameEventType.PhoneLogin.ToString(), str0);
                    JsonData jd = JsonMapper.ToObject(str0);
                    EventMgr.Instance.Send(eventKey, jd);
                }
            }
        }
    }

    /// <summary>
    /// Builds URL + path + query. For example, GetPoints requests URL + "open/points" with an empty
    /// query. otherObject is never sent; it only travels with the event.
    /// </summary>
    public IEnumerator IGet(string str, GameEventType eventKey, string other = "", object otherObject = null)
    {
        string url = URL + str + other;
        Log.L("Get " + eventKey.ToString(), url);
        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            // The cookie header is skipped only while cookie is null, which is before any login
            // reply and before any saved-cookie fallback.
            if (cookie != null)
            {
                webRequest.SetRequestHeader("cookie", cookie);
            }
            webRequest.SetRequestHeader("version", version);
            yield return webRequest.SendWebRequest();
            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                Log.E("连接失败", webRequest.error + "\n" + webRequest.downloadHandler.text);
                // A non-null otherObject selects the three-argument Send, so listeners get their
                // tag back with errorJson just as they do with a successful reply.
                if (otherObject == null)
                {
                    EventMgr.Instance.Send(eventKey, errorJson);
                }
                else
                {
                    EventMgr.Instance.Send(eventKey, errorJson, otherObject);
                }
            }
            else
            {
                string str0 = webRequest.downloadHandler.text;
                Log.L(eventKey.ToString(), str0);
                // A body that is not JSON makes ToObject throw, and the coroutine ends without
                // publishing anything.
                JsonData jd  = JsonMapper.ToObject(str0);
                if (otherObject == null)
                {
                    EventMgr.Instance.Send(eventKey, jd);
                }
                else
                {
                    EventMgr.Instance.Send(eventKey, jd, otherObject);
                }
            }
        }
    }
    /// <summary>
    /// Same flow as IGet, but it sends a POST. The parameters travel in the URL query and the body
    /// is the empty form that UnityWebRequest.Post creates for "".
    /// </summary>
    public IEnumerator IPost(string data, string str, GameEventType eventKey, object otherObject = null)
    {
        string url = URL + str + data;
        Log.L("Post " + eventKey.ToString(), url);

        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, ""))
        {
            if (cookie != null)
            {
                webRequest.SetRequestHeader("cookie", cookie);
            }
            webRequest.SetRequestHeader("version", version);
            yield return webRequest.SendWebRequest();
            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                Log.E("连接失败", webRequest.error + "\n" + webRequest.downloadHandler.text);
                if (otherObject == null)
                {
                    EventMgr.Instance.Send(eventKey, errorJson);
                }
                else
                {
                    EventMgr.Instance.Send(eventKey, errorJson, otherObject);
                }
            }
            else
            {
                string str0 = webRequest.downloadHandler.text;
                Log.L(eventKey.ToString(), str0);
                JsonData jd = JsonMapper.ToObject(str0);
                if (otherObject == null)
                {
                    EventMgr.Instance.Send(eventKey, jd);
                }
                else
                {
                    EventMgr.Instance.Send(eventKey, jd, otherObject);
                }
            }
        }
    }

    /// <summary>
    /// Sends json as the raw request body with a JSON content type. It takes no otherObject, so its
    /// events always use the two-argument Send.
    /// </summary>
    public IEnumerator IPost(JsonData json, string str, GameEventType eventKey)
    {
        string url = URL + str;

        byte[] bytes = Encoding.Default.GetBytes(json.ToJson());

        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, ""))
        {
            if (cookie != "")
            {
                webRequest.SetRequestHeader("cookie", cookie);
            }
            webRequest.SetRequestHeader("version", version);
            // Replaces the upload handler that Post created for the empty form. This makes the
            // serialized bytes the body, labelled by the Content-Type header set next.
            webRequest.uploadHandler = new UploadHandlerRaw(bytes);
            webRequest.SetRequestHeader("Content-Type", "application/json;charset=utf-8");

            Log.L("Post " + eventKey.ToString(), url);
            yield return webRequest.SendWebRequest();
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Log.E("连接失败", webRequest.error + "\n" + webRequest.downloadHandler.text);
                EventMgr.Instance.Send(eventKey, errorJson);
            }
            else
            {
                string result = webRequest.downloadHandler.text;
                // Scans from the second character, counting the first character as an already-open
                // '{', until the braces balance. index then points just past that first top-level
                // object. For "{\"a\":1}{\"b\":2}" the depth reaches 0 at position 6, so index is
                // 7. Braces inside string values are counted too. If the braces never balance,
                // index stays 0.
                int index = 0;
                int left = 1;
                char[] chars = result.ToCharArray();
                for (int i = 1; i < chars.Length; i++)
                {
                    if (chars[i] == '{')
                    {
                        left += 1;
                    }
                    else if (chars[i] == '}')
                    {
                        left -= 1;
                    }
                    if (left == 0)
                    {
                        index = i + 1;
                        break;
                    }
                }

                // Drops the first object and keeps what follows: the example above leaves
                // "{\"b\":2}". When the reply is a single object, nothing is left, so the full
                // text is used instead.
                result = result.Remove(0, index);
                if (result.Length == 0)
                    result = webRequest.downloadHandler.text;
                Log.L(eventKey.ToString(), result);
                JsonData jd = JsonMapper.ToObject(result);
                EventMgr.Instance.Send(eventKey, jd);
            }
        }
    }

    /// <summary>
    /// Loads a remote image and hands the sprite to action, for example to set an Image's sprite.
    /// </summary>
    public void LoadImg(string url, Action<Sprite> action)
    {
        main.StartCoroutine(ILoadImg(url, action));
    }

    /// <summary>
    /// Downloads into a readable texture (DownloadHandlerTexture(true)) and wraps the whole texture
    /// in a sprite pivoted at its centre. On a network or HTTP error action is never called. The
    /// request is disposed after either outcome.
    /// </summary>
    IEnumerator ILoadImg(string url, Action<Sprite> action)
    {
        UnityWebRequest wr = new UnityWebRequest(url);
        DownloadHandlerTexture texD1 = new DownloadHandlerTexture(true);
        wr.downloadHandler = texD1;
        yield return wr.SendWebRequest();
        if (!wr.isNetworkError && !wr.isHttpError)
        {
            Texture2D t = texD1.texture;

            Sprite sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));

            action?.Invoke(sprite);
        }
        wr.Dispose();
    }

    /// <summary>
    /// Same download as the callback overload, but it publishes the sprite through EventMgr under a
    /// string event name.
    /// </summary>
    public void LoadImg(string url, string eventName, object obj = null)
    {
        main.StartCoroutine(ILoadImg(url, eventName, obj));
    }

    /// <summary>
    /// A non-null obj is sent as a third argument so listeners can tell which request the sprite
    /// answers. Failures publish nothing.
    /// </summary>
    IEnumerator ILoadImg(string url, string eventName, object obj = null)
    {
        UnityWebRequest wr = new UnityWebRequest(url);
        DownloadHandlerTexture texD1 = new DownloadHandlerTexture(true);
        wr.downloadHandler = texD1;
        yield return wr.SendWebRequest();
        if (!wr.isNetworkError && !wr.isHttpError)
        {
            Texture2D t = texD1.texture;

            Sprite sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));

            if (obj == null)
                EventMgr.Instance.Send(eventName, sprite);
            else
                EventMgr.Instance.Send(eventName, sprite, obj);
        }
        wr.Dispose();
    }
}
