/*
 * Checks the main building's hiring and promotion screens and the level-up and staff popups of the
 * town's buildings. Each test starts the game on a save past the tutorial, opens a building and
 * reads dumped nodes. Tip reads the message popup and also closes it, so later clicks reach the
 * screen below. Count counts the listed items or markers in a dump.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The main building (hiring, promoting) and building management (levelling up, staffing).</summary>
public class MainBuildingTests
{
    /// <summary>
    /// Card is the draw card on the hiring tab. A tap on it hires.
    /// </summary>
    const string Card = "WINDOW/UIMainBuilding(Clone)/content1/list/mak/content/item(Clone)";

    static GameProcess OpenMainBuilding(string userFields = "")
    {
        var game = new GameProcess(Save.PastTutorial(userFields));
        game.Send("wait 10");
        game.Send("click img_house/obj_bt");
        game.Send("click btn_house/btn_sc");
        return game;
    }

    static string Tip(GameProcess game)
    {
        // Reads the popup's message and taps its button, so the popup is gone when Tip returns.
        string tip = Regex.Match(game.Send("show POPUP_2"), "txt_msg \"(.*)\"").Groups[1].Value;
        game.Send("click POPUP_2/POPTips(Clone)/Win/btn_1/btn");
        return tip;
    }

    /// <summary>
    /// Counts occurrences by splitting. Example: "a on b on" split on " on" gives three pieces, so
    /// 2.
    /// </summary>
    static int Count(string text, string part) => text.Split(part).Length - 1;

    [Fact]
    public void AHireAddsAStaffMemberThatTabTwoShows()
    {
        using var game = OpenMainBuilding();
        game.Send("click " + Card);
        game.Send("wait 1");
        // Right after a draw the reset timer shows ten minutes, or 09:5x if a second has passed.
        Assert.Matches("time \"00:(10:00|09:5\\d)后可以再次招聘\"", game.Send("show content1/time"));
        game.Send("click tog");
        string staff = game.Send("show content2");
        Assert.Equal(1, Count(staff, "item(Clone)"));
        Assert.Matches("name \"(阿福|小梅)\"", staff);
        // A new hire starts free, not posted to a building.
        Assert.Contains("1 \"空闲\"", staff);
        Assert.Matches("name \"(阿福|小梅)\"", game.Send("show bg_info"));
        Assert.DoesNotContain("exception:", game.Stderr);
    }

    [Fact]
    public void AHireOfAKindAlreadyHeldGivesChipsInstead()
    {
        // Staff 2 is the top rank of 阿福's kind: drawing 阿福 gives it two chips, drawing 小梅 adds her.
        using var game = OpenMainBuilding("\"staffIds\":{\"2\":0}");
        game.Send("click " + Card);
        game.Send("wait 1");
        game.Send("click tog");
        string staff = game.Send("show content2"), info = game.Send("show bg_info");
        // One staff row means the draw was the held kind, which gains two chips (2/0). Two rows
        // mean the other kind was added with 0/0.
        if (Count(staff, "item(Clone)") == 1) Assert.Contains("exp \"2/0\"", info);
        else Assert.Contains("exp \"0/0\"", info);
    }

    [Fact]
    public void ASecondDrawBeforeTheResetSaysSoAndAnAdSkipsTheWait()
    {
        using var game = OpenMainBuilding();
        game.Send("click " + Card);
        game.Send("wait 1");
        game.Send("click " + Card);
        Assert.Equal("请先重置", Tip(game));
        game.Send("click content1/btnReset");
        // Before the timer ends, the reset button offers the video. Tapping the card again names
        // the wait, and the video then clears the timer.
        Assert.Contains("2 \"看视频立即招聘\"", game.Send("show content1/btnReset"));
        game.Send("click " + Card);
        Assert.EndsWith("后可以再次招聘", Tip(game));
        game.Send("click content1/btnReset");
        game.Send("wait 3");
        Assert.DoesNotContain("time", game.Send("show content1"));
        game.Send("click " + Card);
        game.Send("wait 1");
        Assert.Matches("time \"00:(10:00|09:5\\d)后可以再次招聘\"", game.Send("show content1/time"));
    }

    [Fact]
    public void AfterFiveHiresADayItSaysSoAlsoAfterAnAdEndedTheWait()
    {
        // Per the test's name, the save's count and a last hire at the current time mean the day's
        // hires are used up. Neither the ad reset nor reopening the building changes that.
        using var game = OpenMainBuilding("\"tokayRecruitNum\":0,\"lastRecruitTime\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        game.Send("click " + Card);
        Assert.Equal("今日招聘次数用完了", Tip(game));
        game.Send("click content1/btnReset");
        game.Send("wait 3");
        game.Send("click btn_return");
        game.Send("click img_house/obj_bt");
        game.Send("click btn_house/btn_sc");
        game.Send("click " + Card);
        Assert.Equal("今日招聘次数用完了", Tip(game));
    }

    [Fact]
    public void APromotionWithEnoughChipsRaisesTheRankAndKeepsTheRestAndThePost()
    {
        // Staff 1 holds 7 chips against a cost of 5. Promoting keeps 7 - 5 = 2, lights a second
        // star and keeps the staff member's post.
        using var game = OpenMainBuilding("\"staffIds\":{\"1\":7},\"hotelStaffId\":1");
        game.Send("click tog");
        Assert.Contains("exp \"7/5\"", game.Send("show bg_info"));
        game.Send("click btnPromotion");
        Assert.Equal("升职成功", Tip(game));
        string info = game.Send("show bg_info");
        Assert.Contains("已经能独当一面", info);
        Assert.Contains("exp \"2/0\"", info);
        Assert.Equal(2, Count(game.Send("show content2/stars"), " on"));
        Assert.Contains("2 \"在岗\"", game.Send("show content2/list"));
        game.Send("click btnPromotion");
        Assert.Equal("已升到最高级", Tip(game));
    }

    [Fact]
    public void ABuildingLevelsUpWhenItsConditionsAreMetAndTheTownShowsIt()
    {
        // 100 prestige meets the level-1 conditions, so no row is off. Paying num1's 1000 coins
        // leaves the town's coin count at 4,000.
        using var game = new GameProcess(Save.PastTutorial("\"prestige\":100"));
        game.Send("wait 10");
        game.Send("click img_house/obj_bt");
        game.Send("click btn_house/btn_sj");
        string popup = game.Send("show POPManage(Clone)");
        Assert.Contains("lv \"lv.1\"", popup);
        Assert.Contains("num1 \"1000\"", popup);
        Assert.DoesNotContain("off", popup);
        game.Send("click btnUp");
        Assert.Contains("name \"恭喜主楼升到LV.2\"", game.Send("show result_box"));
        game.Send("click result_box");
        Assert.DoesNotContain("result_box", game.Send("show POPManage(Clone)"));
        game.Send("click btnColse");
        Assert.Contains("level \"LV.2\"", game.Send("show img_house"));
        Assert.Contains("num \"4,000\"", game.Send("show info/qb"));
    }

    [Fact]
    public void ALevelUpShortOfItsConditionsSaysSo()
    {
        // The default save falls short on row 2, so the button reads 条件不足 and the level stays at
        // 1.
        using var game = new GameProcess(Save.PastTutorial());
        game.Send("wait 10");
        game.Send("click img_house/obj_bt");
        game.Send("click btn_house/btn_sj");
        Assert.Contains("off", game.Send("show row2/num2"));
        Assert.Contains("text_off \"条件不足\"", game.Send("show btnUp"));
        game.Send("click btnUp");
        Assert.Equal("升级条件不足", Tip(game));
        Assert.Contains("lv \"lv.1\"", game.Send("show img_bg/lv"));
    }

    [Fact]
    public void AStaffMemberPutInChargeShowsInTheBuildingsPopupAndNoOtherPlaceMayHaveThem()
    {
        // The save holds staff 1 and 3. After staff 1 is posted at the kitchen, the tackle shop's
        // list offers only staff 3.
        using var game = new GameProcess(Save.PastTutorial("\"staffIds\":{\"1\":0,\"3\":0}"));
        game.Send("wait 10");
        game.Send("click img_eat_shop/obj_bt");
        game.Send("click btn_eat_shop/btn_sj");
        Assert.Contains("tip \"点击+号安排员工管理", game.Send("show staff_box"));
        game.Send("click btnAdd");
        game.Send("click POPUP_1/POPStaff(Clone)/Win/list/mak/content/item(Clone)");
        game.Send("click btnSel");
        Assert.Contains("name \"角色：阿福\"", game.Send("show staff_box"));
        Assert.DoesNotContain("POPStaff", game.Send("show POPUP_1"));
        // At the tackle shop only 小梅 is offered, and 任命 with nobody chosen puts nobody in charge.
        game.Send("click btnColse");
        game.Send("click img_yuju_shop/obj_bt");
        game.Send("click btn_yuju_shop/btn_sj");
        game.Send("click btnAdd");
        string list = game.Send("show POPStaff(Clone)/Win/list");
        Assert.Equal(1, Count(list, "item(Clone)"));
        Assert.Contains("<staff_3>", list);
        game.Send("click btnSel");
        game.Send("click POPStaff(Clone)/Win/btnColse");
        Assert.Contains("tip \"点击+号安排员工管理", game.Send("show staff_box"));
    }
}
