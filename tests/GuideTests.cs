/*
 * Checks the first-visit guides over the town and each building screen. Each guide's words are
 * read once its talk has had time to type out, and taps on its mask move it on and run the step's
 * action, such as opening a window or switching a tab. The game is then restarted on the same data
 * folder. Finished guides must stay finished, and only the task steps that wait for a finished
 * task come up.
 */
using System;
using Xunit;

/// <summary>The guides of the town and the building screens (RookieLeader over each screen's rook).</summary>
public class GuideTests
{
    const string Overlay = "RookieLeader(Clone)/Rookie";

    /// <summary>The overlay once its talk is typed out (nothing when no guide shows).</summary>
    static string Guide(GameProcess game)
    {
        // The wait lets the talk finish typing, so a check on its words never sees only part of
        // it.
        game.Send("wait 1.1");
        return game.Send("show " + Overlay);
    }

    /// <summary>A tap on the shown mask, square or round.</summary>
    static void Tap(GameProcess game)
    {
        // A step shows either the square or the round mask, so both are clicked and whichever is
        // shown moves the guide on.
        game.Send("click " + Overlay + "/mask");
        game.Send("click " + Overlay + "/mask2");
    }

    static void Open(GameProcess game, string building)
    {
        game.Send("click img_" + building + "/obj_bt");
        game.Send("click btn_" + building + "/btn_sc");
    }

    [Fact]
    public void EachScreenGuidesOnceAndItsTapsRunTheStepsActions()
    {
        // As the fishing tutorial leaves it: one fish caught, the first task done and not claimed.
        using var game = new GameProcess(Save.PastTutorial("\"userFishMap\":{\"3\":\"1\"},\"taskData\":{\"1\":\"1|1|0\"},\"curTaskId\":1,\"taskRefreshDate\":\"" + DateTime.Now.ToString("yyyy-MM-dd") + "\""));
        game.Send("wait 10");
        Assert.Contains("这里是当前任务", Guide(game));
        Tap(game);
        Assert.Contains("前往完成任务", Guide(game));
        Tap(game);
        // The second task step's tap opens UIChoose in the window layer, which is closed before
        // the next building.
        Assert.Contains("UIChoose(Clone)", game.Send("show WINDOW"));
        game.Send("click btn_return");

        Open(game, "house");
        Assert.Contains("翻开一张卡片", Guide(game));
        Tap(game);
        game.Send("click WINDOW/UIMainBuilding(Clone)/content1/list/mak/content/item(Clone)");
        Assert.Contains("点重置可以再招一次", Guide(game));
        Tap(game);
        game.Send("click content1/btnReset");
        Assert.Contains("看视频可以马上招聘", Guide(game));
        Tap(game);
        Assert.DoesNotContain("talk", Guide(game));
        game.Send("click btn_return");

        Open(game, "yuju_shop");
        Assert.Contains("好渔具", Guide(game));
        Tap(game);
        Assert.Contains("看看套装", Guide(game));
        Tap(game);
        Assert.Contains("tog2 [on]", game.Send("show UIFishingGear(Clone)/togs"));
        game.Send("click btn_return");

        Open(game, "yuchang");
        game.Send("wait 0.1");
        Assert.Contains("鱼的图鉴", Guide(game));
        // Two more fishing-ground steps are tapped through, each followed by the typing wait,
        // before the tap that switches to tog2.
        for (int i = 0; i < 2; i++) { Tap(game); Guide(game); }
        Tap(game);
        Assert.Contains("tog2 [on]", game.Send("show UIFishingGround(Clone)/togs"));
        game.Send("click UIFishingGround(Clone)/togs/tog1");
        // Opening fish 3, the one the save holds, from the held list brings the guide's page step.
        game.Send("click scroll2/mak/list/3");
        Assert.Contains("每分钟收益", Guide(game));
        Tap(game);
        game.Send("click FishHandBook(Clone)/close");
        game.Send("click btn_return");

        Open(game, "eat_shop");
        game.Send("wait 0.3");
        // At the kitchen the recipe words are not on the overlay at this point; they appear only
        // after a tap and the full wait.
        Assert.DoesNotContain("可以烹饪的菜", game.Send("show " + Overlay));
        Tap(game);
        Assert.Contains("可以烹饪的菜", Guide(game));
        // Five more steps pass before the tab is on tog2. The last tap then opens UIBoard in
        // POPUP_1.
        for (int i = 0; i < 5; i++) { Tap(game); Guide(game); }
        Assert.Contains("tog2 [on]", game.Send("show UIKitchen(Clone)/togs"));
        Tap(game);
        Assert.Contains("UIBoard(Clone)", game.Send("show POPUP_1"));
        game.Send("quit");
        Assert.True(game.Ended());

        // Started again: the task's steps that wait for a finished task come, the finished guides do not.
        using var again = new GameProcess(game.DataDir);
        again.Send("wait 10");
        Assert.Contains("任务完成了", Guide(again));
        Tap(again);
        Assert.Contains("领取奖励", Guide(again));
        Tap(again);
        again.Send("click UITaskAndAch(Clone)/exit");
        foreach (var building in new[] { "house", "yuju_shop", "yuchang", "eat_shop" })
        {
            Open(again, building);
            Assert.DoesNotContain("talk", Guide(again));
            again.Send("click btn_return");
        }
        Assert.DoesNotContain("exception:", game.Stderr + again.Stderr);
    }
}
