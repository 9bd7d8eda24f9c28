/*
 * Drives the game through a GameProcess by sending text commands (wait, click, show, drag, quit),
 * then matches the text that show returns, where each node appears on its own line indented under
 * its parent. FishAtFirstGround starts a process from saved values and leaves it on the fishing
 * screen. Round plays one cast from there, and Catch repeats rounds until a result box appears, so
 * most tests build on this chain. Because waits are in game seconds, polling loops cap their tries
 * instead of waiting for a fixed time. The Bar and Landed probes decide the round's state from
 * node names only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The tutorial, a fishing round, the grounds, the bag and the fish page, played through the host.</summary>
public class FishingTests
{
    /// <summary>A later start: past the login, the menu's fishing button, then the centred card of the carousel.</summary>
    internal static GameProcess FishAtFirstGround(string userData)
    {
        var game = new GameProcess(Save.Terms(userData));
        game.Send("wait 10");
        game.Send("click FixedMainMenu(Clone)/btn_fish");
        game.Send("wait 1");
        // A reply that does not start with ok stops the test here, at the carousel, instead of
        // failing later inside a round.
        Assert.StartsWith("ok", game.Send("click gd/scrollNew/group/1"));
        game.Send("wait 2");
        return game;
    }

    static string Fish(GameProcess game) => game.Send("show UIFish(Clone)");
    /// <summary>
    /// This matches a line that is exactly the node name bar, two spaces in, so a node whose name
    /// only begins with bar does not count.
    /// </summary>
    static bool Bar(string screen) => screen.Contains("\n  bar\n");
    static bool Landed(string screen) => screen.Contains("\n  result_box") || screen.Contains("\n  defeat_box");

    /// <summary>Casts (recalling a float that is out first), waits for a bite and taps fish_box until the
    /// bar goes; returns the screen then, or null where nothing bit.</summary>
    static string Round(GameProcess game)
    {
        // With no area_mask on screen a float is still out, so this first press of btn_start
        // recalls it and the press below casts.
        if (!Fish(game).Contains("\n  area_mask")) game.Send("click btn_start");
        game.Send("click btn_start");
        // This polls every half second, at most 60 times, about 30 seconds of game time, until the
        // bar appears.
        for (int i = 0; i < 60 && !Bar(Fish(game)); i++) game.Send("wait 0.5");
        string screen = Fish(game);
        // This taps every 0.15 s, at most 60 times, about 9 s, while the bar is up and neither
        // result_box nor defeat_box has appeared.
        for (int i = 0; i < 60 && Bar(screen) && !Landed(screen); i++)
        {
            game.Send("click fish_box");
            game.Send("wait 0.15");
            screen = Fish(game);
        }
        game.Send("wait 1.6");
        // Null comes back whenever the last screen read had neither the bar nor a landed box: both
        // when nothing bit and when the bar went away without any result.
        return Bar(screen) || Landed(screen) ? Fish(game) : null;
    }

    /// <summary>Rounds until a fish is caught; surprises are dealt with on the way. Returns the fish's name.</summary>
    internal static string Catch(GameProcess game)
    {
        for (int i = 0; i < 15; i++)
        {
            string screen = Round(game);
            if (screen == null) continue;
            if (screen.Contains("\n  result_box"))
            {
                // The name is the text between 名称： and the next quote of the shown value; for
                // example, a line ending 名称：鲤鱼" gives 鲤鱼.
                string name = Regex.Match(screen, "名称：(\\S+)\"").Groups[1].Value;
                Assert.StartsWith("ok", game.Send("click result_box"));
                return name;
            }
            // For a screen with neither a result nor null, an l button under weight/BGroup is
            // clicked away; a P button is clicked instead, and after 1.2 s storybookBG is clicked
            // as well, before the next cast.
            if (screen.Contains("l [button]")) game.Send("click weight/BGroup/l");
            else if (screen.Contains("P [button]")) { game.Send("click weight/BGroup/P"); game.Send("wait 1.2"); game.Send("click storybookBG"); }
            game.Send("wait 2");
        }
        throw new Exception("no fish caught in 15 rounds");
    }

    [Fact]
    public void NewPlayerPlaysTheTutorialToItsEnd()
    {
        using var game = new GameProcess();
        game.Send("wait 4");
        game.Send("click show/gd/2");
        game.Send("wait 12");
        Assert.Contains("我：放心吧爷爷", game.Send("show Rookie/phone"));
        game.Send("click Rookie/phone");
        game.Send("wait 1");
        Assert.Contains("点击抛竿按钮", game.Send("show UIFish(Clone)/Rookie"));
        // This plays rounds, at most ten, until node 5 appears under the tutorial's Rookie node.
        for (int i = 0; i < 10 && !game.Send("show UIFish(Clone)/Rookie").Contains("\n  5\n"); i++) Round(game);
        game.Send("wait 9");
        Assert.Contains("点击继续", game.Send("show Rookie/5"));
        Assert.StartsWith("ok", game.Send("click Rookie/5/bg"));
        game.Send("wait 1");
        string town = game.Send("show");
        Assert.DoesNotContain("UIFish(Clone)", town);
        Assert.Contains("UIGameMain(Clone)", town);
        game.Send("quit");
        Assert.True(game.Ended());
        Assert.Contains("\\u0022rookie\\u0022:false", File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.json")));
    }

    [Fact]
    public void DuringTheTutorialTheBottomButtonsOnlyShowTheTip()
    {
        using var game = new GameProcess(Save.Terms("{\"rookie\": true}"));
        game.Send("wait 10");
        foreach (var button in new[] { "btn_return", "bag", "change" })
        {
            game.Send("click bottom_box/" + button);
            game.Send("wait 2");
            // Each bottom button must raise the same tip on POPUP_2; closing it before the next
            // button keeps the tips from stacking.
            Assert.Contains("请先完成新手剧情", game.Send("show POPUP_2"));
            game.Send("click POPTips(Clone)/btn_close");
        }
        // After all three taps the fishing screen is still the one on the WINDOW layer, and no bag
        // has been opened.
        Assert.Contains("UIFish(Clone)", game.Send("show WINDOW"));
        Assert.DoesNotContain("UIBag", game.Send("show"));
    }

    [Fact]
    public void CaughtFishShowInTheBagWithTheirCounts()
    {
        using var game = FishAtFirstGround("{\"rookie\": false}");
        var caught = new Dictionary<string, int>();
        for (int i = 0; i < 4; i++) // three kinds of fish here, so one comes twice
        {
            string name = Catch(game);
            // Counts per name start at 0 through GetValueOrDefault; for example, a second catch of
            // the same fish expects num "2" in its bag row.
            caught[name] = caught.GetValueOrDefault(name) + 1;
            game.Send("click bottom_box/bag");
            Assert.Matches(name + "\"\\s+num \"" + caught[name] + "\"", game.Send("show list"));
            game.Send("click UIBag(Clone)/close");
            Assert.DoesNotContain("UIBag", game.Send("show"));
        }
    }

    [Fact]
    public void ABagRowOpensItsFishPageReadOnly()
    {
        // Saved data holding two of fish 1 must show as a 鲤鱼 row with num "2" and a new mark.
        using var game = new GameProcess(Save.Terms("{\"rookie\": false, \"userFishMap\": {\"1\": \"2\"}}"));
        game.Send("wait 10");
        game.Send("click FixedMainMenu(Clone)/btn_bag");
        string bag = game.Send("show UIBag(Clone)");
        Assert.Matches("鲤鱼\"\\s+num \"2\"\\s+new", bag);
        game.Send("click itemBag/list/1");
        string page = game.Send("show FishHandBook(Clone)");
        Assert.Contains("Title \"鲤鱼\"", page);
        Assert.Matches("info\\s+Text \"河里常见的鱼", page);
        Assert.Matches("声望\"\\s+value \"\\+10\"", page);
        // A page opened from the bag must not offer the 放入渔场 entry.
        Assert.DoesNotContain("放入渔场", page);
        game.Send("click FishHandBook(Clone)/close");
        Assert.DoesNotContain("FishHandBook", game.Send("show"));
        Assert.Contains("鲤鱼", game.Send("show UIBag(Clone)"));
    }

    [Fact]
    public void SecondGroundUnlockedFromTheCarouselFishesThere()
    {
        using var game = FishAtFirstGround("{\"rookie\": false, \"fisheryLv\": 2}");
        game.Send("click bottom_box/change");
        game.Send("wait 1");
        // Dragging card 2 onto card 1's place brings the second ground to the centre, after which
        // the first ground's name is no longer shown.
        Assert.StartsWith("ok", game.Send("drag scrollNew/group/2 scrollNew/group/1"));
        game.Send("wait 1");
        Assert.DoesNotContain("小河边", game.Send("show UIChoose(Clone)"));
        // The lock chain clock/locak1/locak2 on card 2 is clicked; fisheryLv 2 in the saved data
        // lets it open, and once it has, locak2 is gone.
        game.Send("click scrollNew/group/2/clock/locak1/locak2");
        game.Send("wait 3");
        Assert.DoesNotContain("locak2", game.Send("show UIChoose(Clone)"));
        game.Send("click scrollNew/group/2");
        game.Send("wait 2");
        Assert.Contains(Catch(game), new[] { "草鱼", "鲈鱼", "泥鳅" });
    }

    [Fact]
    public void WithNoAttemptsLeftTheCastOpensTheAttemptDialog()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // With the time stamp set to now, no whole minute has passed to refill an attempt, so the
        // count stays at zero and the cast leads to the attempt dialog instead.
        using var game = FishAtFirstGround("{\"rookie\": false, \"fishNumber\": 0, \"fishTime\": " + now + "}");
        game.Send("click btn_start");
        game.Send("wait 1");
        Assert.Contains("观看视频可获得20次钓鱼机会", game.Send("show FixedMainTitle(Clone)"));
    }

    [Fact]
    public void AFishNotReeledInEscapes()
    {
        using var game = FishAtFirstGround("{\"rookie\": false}");
        game.Send("click btn_start");
        for (int i = 0; i < 60 && !Bar(Fish(game)); i++) game.Send("wait 0.5");
        // After the bite, 12 s pass with no tapping, after which POPUP_2 must show the word node
        // with fly_run and no result box may appear.
        game.Send("wait 12");
        Assert.Contains("word <fly_run>", game.Send("show POPUP_2"));
        Assert.DoesNotContain("result_box", Fish(game));
    }
}
