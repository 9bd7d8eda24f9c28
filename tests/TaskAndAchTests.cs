/*
 * Starts the game from saves written by Save.PastTutorial with hand-set task and achievement
 * fields, then drives it with click, wait and show commands and checks the shown texts, the gold
 * in the title bar and the saved data. Each save sets taskRefreshDate to today so the daily
 * restart stays out of the way, except in the test that sets it to yesterday.
 */
using System;
using Xunit;

/// <summary>Tasks and achievements: progress from a catch, task and achievement claims, the daily restart.</summary>
public class TaskAndAchTests
{
    /// <summary>
    /// Taken once when the class is first used, in local time, in the format the save's
    /// taskRefreshDate uses.
    /// </summary>
    static readonly string Today = DateTime.Now.ToString("yyyy-MM-dd");

    /// <summary>A later start past the tutorial whose first task is done, on the task screen.</summary>
    static GameProcess TaskDone()
    {
        // Task 1 holds "1|1|0" and is current, so its claim button is ready; the title shows 5,100
        // after a 100-gold claim, so this save starts at 5,000.
        var game = new GameProcess(Save.PastTutorial("\"taskData\":{\"1\":\"1|1|0\",\"2\":\"0|0|0\"},\"curTaskId\":1,\"taskRefreshDate\":\"" + Today + "\""));
        game.Send("wait 10");
        game.Send("click task/bg");
        return game;
    }

    [Fact]
    public void CatchingAFishMovesTheFishingTaskAndAchievementOn()
    {
        using var game = FishingTests.FishAtFirstGround("{\"rookie\": false}");
        FishingTests.Catch(game);
        game.Send("click bottom_box/btn_return");
        game.Send("wait 1");
        Assert.Contains("pro \"(1/1)\"", game.Send("show FixedTask(Clone)"));
        game.Send("click task/bg");
        // [^@]* lets any text without an @ sit between the progress and the claim button, so both
        // must appear in that order.
        Assert.Matches("text \"1/1\"[^@]*bt_zjlq", game.Send("show UITaskAndAch(Clone)/task"));
        game.Send("click togs/tog2");
        Assert.Matches("钓鱼达人\"[^@]*pro_text \"\\(1/1\\)\"[^@]*bt_zjlq[^@]*烹饪高手", game.Send("show UITaskAndAch(Clone)/ach"));
    }

    [Fact]
    public void TheFinishedTasksClaimPaysItsGoldAndShowsTheNextTask()
    {
        using var game = TaskDone();
        game.Send("click task/bt_zjlq");
        Assert.Contains("coin_num \"100\"", game.Send("show showReward"));
        Assert.Contains("name \"小试牛刀\"", game.Send("show UITaskAndAch(Clone)/task"));
        Assert.Contains("num \"5,100\"", game.Send("show FixedMainTitle(Clone)"));
    }

    [Fact]
    public void ClaimingTheLastTaskShowsAllDoneAndSavesItUnderItsOwnId()
    {
        using var game = new GameProcess(Save.PastTutorial("\"taskData\":{\"4\":\"1|2|0\",\"5\":\"3|1|0\"},\"curTaskId\":5,\"taskRefreshDate\":\"" + Today + "\""));
        game.Send("wait 10");
        game.Send("click task/bg");
        game.Send("click task/bt_zjlq");
        Assert.Contains("quanbuwancheng", game.Send("show UITaskAndAch(Clone)/task"));
        var tasks = GearAndGroundTests.Saved(game)["taskData"];
        // Claiming task 5 turned its "3|1|0" into "3|2|1", and no entry under id 0 was added.
        Assert.Equal("3|2|1", (string)tasks["5"]);
        Assert.Null(tasks["0"]);
    }

    [Fact]
    public void TheDoubleClaimPaysTwiceAfterTheAd()
    {
        using var game = TaskDone();
        game.Send("click task/bt_sblq");
        game.Send("wait 3");
        // The reward doubles to 200 once the ad has played, and 5,000 + 200 gives 5,200.
        Assert.Contains("coin_num \"200\"", game.Send("show showReward"));
        Assert.Contains("num \"5,200\"", game.Send("show FixedMainTitle(Clone)"));
    }

    [Fact]
    public void AnAchievementClaimPaysAndMovesToTheNextTier()
    {
        using var game = new GameProcess(Save.PastTutorial("\"achievementData\":{\"1\":\"1|1\",\"3\":\"0|0\"}"));
        game.Send("wait 10");
        game.Send("click btn_task");
        game.Send("click togs/tog2");
        game.Send("click item(Clone)/bt_zjlq");
        Assert.Contains("coin_num \"100\"", game.Send("show showReward"));
        // After claiming achievement 1 the item shows id 2 with bt_qw, and its progress reads
        // (1/10).
        Assert.Matches("id \"2\"\\s+bt_qw", game.Send("show UITaskAndAch(Clone)/ach"));
        Assert.Contains("pro_text \"(1/10)\"", game.Send("show UITaskAndAch(Clone)/ach"));
    }

    [Fact]
    public void OnANewDayTheTasksStartAgainFromTheFirst()
    {
        string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
        // With yesterday's date and task 2 current, the start resets the tasks, so the first task
        // shows again at (0/2).
        using var game = new GameProcess(Save.PastTutorial("\"taskData\":{\"1\":\"1|2|1\",\"2\":\"1|1|0\"},\"curTaskId\":2,\"taskRefreshDate\":\"" + yesterday + "\""));
        game.Send("wait 10");
        string task = game.Send("show FixedTask(Clone)");
        Assert.Contains("name \"钓鱼新手\"", task);
        Assert.Contains("pro \"(0/2)\"", task);
    }
}
