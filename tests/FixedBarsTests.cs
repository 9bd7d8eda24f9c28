/*
 * Starts the game from saved data past the tutorial and checks the parts that stay on every screen
 * by matching the text of the shown nodes. Attempt counts depend on saved time stamps relative to
 * the current clock, so a test writes them as now minus some seconds. Menu screens whose prefab
 * Save.HasPrefab does not find are skipped, so the same tests run however many screens are
 * present.
 */
using Xunit;

/// <summary>The fixed bars and dialogs every screen uses: title bar, bottom menu, task tracker, flying coins.</summary>
public class FixedBarsTests
{
    [Fact]
    public void TitleBarShowsCoinsAndRefilledAttemptsAndAnAdsAttemptsSurviveARestart()
    {
        // 17 attempts, closed two and a half minutes ago: two whole minutes refill two.
        string data = Save.PastTutorial("\"fishNumber\":17,\"fishTime\":" + (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 150));
        using (var game = new GameProcess(data))
        {
            game.Send("wait 10");
            string title = game.Send("show FixedMainTitle(Clone)");
            Assert.Contains("num \"5,000\"", title);
            Assert.Contains("count \"19\"", title);
            game.Send("click countdown/Add");
            game.Send("click mask/gd/add");
            game.Send("wait 3");
            // Confirming the dialog's add grants 20 attempts, so 19 + 20 = 39.
            Assert.Contains("count \"39\"", game.Send("show countdown"));
            game.Send("quit");
            Assert.True(game.Ended());
        }
        // A second process from the same start data must still show 39, so the added attempts have
        // to outlast the restart.
        using var again = new GameProcess(data);
        again.Send("wait 10");
        Assert.Contains("count \"39\"", again.Send("show countdown"));
    }

    [Fact]
    public void EachMenuButtonOpensItsScreenAndNotOpenYetShowsADialogItsButtonCloses()
    {
        using var game = new GameProcess(Save.PastTutorial());
        game.Send("wait 10");
        foreach (var (button, screen) in new[] { ("btn_shop", "UIShop"), ("btn_town", "UIGameMain"), ("btn_fish", "UIChoose"), ("btn_kitchen", "UIKitchen"),
            ("btn_gear", "UIFishingGear"), ("btn_ground", "UIFishingGround"), ("btn_bag", "UIBag"), ("btn_task", "UITaskAndAch") })
        {
            if (!Save.HasPrefab(screen)) continue;
            game.Send("click " + button);
            Assert.Contains(screen + "(Clone)", game.Send("show"));
            if (button == "btn_fish") Assert.True(game.Logged("analytics: go fish"));
            // Screens that put btn_return in the title bar are left through it before the next
            // menu button is tried.
            if (game.Send("show FixedMainTitle(Clone)").Contains("btn_return")) game.Send("click btn_return");
        }
        game.Send("click btn_more");
        Assert.Contains("txt_msg \"暂未开放\"", game.Send("show POPUP_2"));
        game.Send("click btn_1/btn");
        Assert.DoesNotContain("POPTips", game.Send("show POPUP_2"));
    }

    [Fact]
    public void TaskTrackerShowsTheCurrentTask()
    {
        using var game = new GameProcess(Save.PastTutorial());
        game.Send("wait 10");
        string task = game.Send("show FixedTask(Clone)");
        Assert.Contains("name \"钓鱼新手\"", task);
        Assert.Contains("pro \"(0/1)\"", task);
        if (!Save.HasPrefab("UITaskAndAch")) return;
        game.Send("click task/bg");
        Assert.Contains("UITaskAndAch(Clone)", game.Send("show POPUP_1"));
    }

    [Fact]
    public void FlyingCoinsShowTheirCount()
    {
        // Ten minutes away (600 s) with five unlocked foods is expected to yield +50 coins when
        // bt_zjlq is clicked.
        using var game = new GameProcess(Save.PastTutorial("\"userUnlockFoodList\":[1,2,3,4,5],\"lastOutTime\":" + (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 600)));
        game.Send("wait 10");
        game.Send("click bt_zjlq");
        Assert.Contains("coin_num \"+50\"", game.Send("show FlyCoin(Clone)"));
        game.Send("wait 0.5");
        // Half a second after the click, img_coin(Clone) copies with the img_jinbi sprite must be
        // present under FlyCoin(Clone).
        Assert.Contains("img_coin(Clone) <img_jinbi>", game.Send("show FlyCoin(Clone)"));
    }
}
