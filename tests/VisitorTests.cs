/*
 * Starts games in separate processes from busy saves and polls what they show until visitors,
 * requests or special characters appear, since their timing and chance come from the running game.
 * Map holds the shared steps: Number with the Coins and Pile readers parses shown counters, Until
 * polls several games at once, and Taps records a character's bar after each tap. The tests for
 * characters that come only by chance run three games together. PathRulesTests instead loads the
 * path_node table in this process and checks the routes a PathManager builds from it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// The town's visitors and characters, run as a player lets them: arrivals come on the wall clock
/// (every 5 s at this prestige), special characters at the 30th and 50th arrival, and the game
/// draws its chances from the clock, so each test waits until what it needs shows up.
/// </summary>
public static class Map
{
    public const string Busy = "\"prestige\":1000";
    /// <summary>
    /// Path prefix of the town's scroll content; appending a node name such as demand_player
    /// reaches the visitors.
    /// </summary>
    public const string Content = "WINDOW/UIGameMain(Clone)/ScrollView/Viewport/Content/";

    /// <summary>The number a text shows ("5,100" gives 5100, "" gives 0) on the first line holding the label.</summary>
    public static int Number(string shown, string label) =>
        int.TryParse(Regex.Match(shown, label + " \"([0-9,]*)\"").Groups[1].Value.Replace(",", ""), out int n) ? n : 0;

    /// <summary>
    /// Coins reads the num text under info/qb, the counter TownTests also checks; Pile reads the
    /// coin text of a building's jinbi_group, 0 when there is none.
    /// </summary>
    public static int Coins(GameProcess game) => Number(game.Send("show info/qb"), "num");

    public static int Pile(GameProcess game, string building) => Number(game.Send("show " + building + "/jinbi_group"), "coin");

    /// <summary>Lets the games run until one of them shows the node; returns that game, or null after the seconds.</summary>
    public static GameProcess Until(GameProcess[] games, string node, int seconds)
    {
        // The first look comes after 3 s, and a round can start just before the limit, so the
        // limit can be passed by one round.
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            Thread.Sleep(3000);
            var found = games.FirstOrDefault(g => g.Send("show obj_npc_list").Contains(node));
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>Taps a character once every 0.3 s (each tap plays a 0.2 s bounce), giving each tap's bar fill.</summary>
    public static string[] Taps(GameProcess game, string node, int times) => Enumerable.Range(0, times).Select(_ =>
    {
        game.Send("click obj_npc_list/" + node);
        game.Send("wait 0.3");
        string shown = game.Send("show obj_npc_list");
        // Once the node is no longer shown the entry is "gone", so ten taps from full read 0.9
        // down to 0.1 and then gone.
        return shown.Contains(node) ? Regex.Match(shown, "jindutiao fill=([0-9.]+)").Groups[1].Value : "gone";
    }).ToArray();
}

public class VisitorTests
{
    [Fact]
    public void VisitorsWalkInAndLeaveCoinsAtAPileThatATapAddsToTheCoins()
    {
        using var game = new GameProcess(Save.PastTutorial(Map.Busy));
        game.Send("wait 60");
        Assert.Contains("youke(Clone)", game.Send("show obj_player_list"));
        string pile = null;
        // Up to ten looks 3 s apart, the wait coming after each look, for the first of the three
        // buildings whose pile holds coins.
        for (int i = 0; i < 10 && pile == null; i++, game.Send("wait 3"))
            pile = new[] { "img_eat_shop", "img_yuju_shop", "img_yuchang" }.FirstOrDefault(b => Map.Pile(game, b) > 0);
        Assert.NotNull(pile);
        Assert.Contains("jinbi4", game.Send("show " + pile + "/jinbi_group"));
        // The pile is read just before the tap, so with a pile of 12 the coins must then read
        // 5,012.
        int coins = Map.Pile(game, pile);
        game.Send("click " + pile + "/jinbi_group");
        Assert.Equal(5000 + coins, Map.Coins(game));
        Assert.DoesNotContain("jinbi4", game.Send("show " + pile + "/jinbi_group"));
        Assert.DoesNotContain("exception:", game.Stderr);
    }
}

public class VisitorRequestTests
{
    [Fact]
    public void ARequestServedByDraggingToTheBuildingOrSixTapsPaysIntoThatPile()
    {
        using var game = new GameProcess(Save.PastTutorial(Map.Busy));
        string visitor = Map.Content + "demand_player/youke(Clone)";
        // Each pair is a text marker of the visitor's request and the building to drag it to; null
        // means six taps, checked against the img_yuchang pile. FirstOrDefault takes the first
        // pair whose marker is shown, so order decides between markers that appear together, and
        // with no match the default pair gives a null ask.
        var asks = new[] { ("fandian>", "img_eat_shop"), ("cantingtishi", "img_eat_shop"), ("yuju>", "img_yuju_shop"), ("yujudiantishi", "img_yuju_shop"),
            ("diaoyu>", "img_yuchang"), ("yuchangtishi", "img_yuchang"), ("maopao_yu>", null), ("  diaoyu", null) };
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < 400)
        {
            game.Send("wait 2");
            string shown = game.Send("show " + visitor);
            var (ask, building) = asks.FirstOrDefault(a => shown.Contains(a.Item1));
            // show returns a text starting with error while no requesting visitor is there.
            if (shown.StartsWith("error") || ask == null) continue;
            int before = Map.Pile(game, building ?? "img_yuchang");
            if (building != null) game.Send("drag " + visitor + " " + building);
            else for (int i = 0; i < 6; i++) game.Send("click " + visitor);
            // Success needs both more coins in that pile and the aixindonghua2 feiwen animation
            // among the players; otherwise the loop moves on to the next visitor until 400 s pass.
            if (Map.Pile(game, building ?? "img_yuchang") > before && game.Send("show obj_player_list").Contains("aixindonghua2 spine:feiwen")) return;
        }
        Assert.Fail("no request was served");
    }
}

public class MerchantTests
{
    [Fact]
    public void TheFiftiethArrivalIsAMerchantWhoseTapsGiveAHundredCoinsFiveTimes()
    {
        using var game = new GameProcess(Save.PastTutorial(Map.Busy));
        Assert.NotNull(Map.Until(new[] { game }, "shangren(Clone)", 400));
        for (int tap = 1; tap <= 5; tap++)
        {
            game.Send("click obj_npc_list/shangren(Clone)");
            // Each tap pays at once: after tap 3 the coins read 5,000 + 300 = 5,300.
            Assert.Equal(5000 + 100 * tap, Map.Coins(game));
            game.Send("wait 1.2");
        }
        Assert.DoesNotContain("shangren(Clone)", game.Send("show obj_npc_list"));
    }
}

public class BeggarTests
{
    [Fact]
    public void AThirtiethArrivalMayBeABeggarWhomTenTapsSendAway()
    {
        // Three games run together because the character comes only by chance; the finally block
        // disposes all of them, as no using covers the array.
        var games = Enumerable.Range(0, 3).Select(_ => new GameProcess(Save.PastTutorial(Map.Busy))).ToArray();
        try
        {
            var game = Map.Until(games, "qigai(Clone)", 800);
            Assert.NotNull(game);
            Assert.Equal(new[] { "0.9", "0.8", "0.7", "0.6", "0.5", "0.4", "0.3", "0.2", "0.1", "gone" }, Map.Taps(game, "qigai(Clone)", 10));
        }
        finally { foreach (var g in games) g.Dispose(); }
    }
}

public class FlyerManTests
{
    [Fact]
    public void AThirtiethArrivalMayBeAFlyerManWhomTenTapsSendAway()
    {
        var games = Enumerable.Range(0, 3).Select(_ => new GameProcess(Save.PastTutorial(Map.Busy))).ToArray();
        try
        {
            var game = Map.Until(games, "chuandan(Clone)", 800);
            Assert.NotNull(game);
            Assert.Equal(new[] { "0.9", "0.8", "0.7", "0.6", "0.5", "0.4", "0.3", "0.2", "0.1", "gone" }, Map.Taps(game, "chuandan(Clone)", 10));
        }
        finally { foreach (var g in games) g.Dispose(); }
    }
}

public class TourGuideTests
{
    [Fact]
    public void TheGuideAsksYesPlaysAnAdThenVisitorsComeFastAndNoSendsHimAwayForTwoMinutes()
    {
        // Both games start alike; yes accepts the guide's offer and no refuses, and the two are
        // then compared.
        using var yes = new GameProcess(Save.PastTutorial());
        using var no = new GameProcess(Save.PastTutorial());
        foreach (var game in new[] { yes, no })
        {
            game.Send("wait 10");
            Assert.Contains("maopao", game.Send("show daoyou"));
            game.Send("click daoyou");
            Assert.Contains("button_yes", game.Send("show pop"));
        }
        yes.Send("click button_yes");
        Assert.True(yes.Logged("analytics: advertising"));
        no.Send("click button_no");
        Assert.StartsWith("error", no.Send("show pop"));
        Assert.DoesNotContain("img", no.Send("show daoyou"));
        no.Send("click daoyou");
        Assert.StartsWith("error", no.Send("show pop"));

        yes.Send("wait 40");
        // Visitors are counted by youke matches in each game's scroll content; the guide's game
        // must hold at least four more.
        int fast = Regex.Matches(yes.Send("show " + Map.Content), "youke").Count, slow = Regex.Matches(no.Send("show " + Map.Content), "youke").Count;
        Assert.True(fast >= slow + 4, fast + " visitors with the guide, " + slow + " without");
        // 90 s more lets the refusing game's pause run out, so the maopao bubble returns.
        no.Send("wait 90");
        Assert.Contains("maopao", no.Send("show daoyou"));
        Assert.DoesNotContain("exception:", yes.Stderr + no.Stderr);
    }
}

/// <summary>The routes visitors and characters walk, read from the shipped path_node table.</summary>
[Collection("in-process")]
public class PathRulesTests
{
    [Fact]
    public void RoutesFromTheBirthReachEverySeatDoorPileAndRoadOnlyOverRoadNodes()
    {
        var rows = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();
        // The shipped table is read here with ReadExcelMgr, and each row becomes a PathNode at
        // position zero whose relation_node neighbour ids are split on '|'.
        ReadExcelMgr.ReadExcel("path_node", rows);
        var paths = new PathManager();
        foreach (var row in rows)
            paths.AddNode(new PathNode((int)row["id"], (string)row["name"], UnityEngine.Vector2.zero, (NodeType)(int)row["type"],
                ((string)row["relation_node"]).Split('|').Select(int.Parse).ToList(), (JinbiNodePosID)(int)row["jinbi_pos_id"]));
        // The birth node and both doors serve as route ends, and 81, 82 and 84 must be the coin
        // nodes for HOTEL, YUJU and FISH.
        int birth = paths.GetPathNode(NodeType.BIRTH).id, hotel = paths.hotelDoor.id, yuju = paths.yujuDoor.id;
        Assert.Equal(new[] { 81, 82, 84 }, new[] { JinbiNodePosID.HOTEL, JinbiNodePosID.YUJU, JinbiNodePosID.FISH }.Select(paths.getJinbiNode));
        // Routes checked: birth to every other node, each fishing seat to both doors, and between
        // the doors and back to birth.
        var ends = paths.nodeList.Where(n => n.id != birth).Select(n => (birth, n.id)).Concat(paths.fishingNodeList.SelectMany(s => new[] { (s.id, hotel), (s.id, yuju) }))
            .Concat(new[] { (hotel, yuju), (hotel, birth), (yuju, birth) });
        foreach (var (from, to) in ends)
        {
            var routes = paths.GetAllPath(from, to);
            Assert.True(routes.Count > 0, from + " to " + to);
            // Only a route's end nodes may be other than NORMAL; a route of two nodes has no inner
            // nodes and passes.
            Assert.All(routes, r => Assert.All(r.Skip(1).SkipLast(1), n => Assert.Equal(NodeType.NORMAL, n.type)));
        }
        // A reel request comes only to a visitor seated past the fifth node of its walk.
        Assert.Contains(paths.fishingNodeList, s => paths.GetAllPath(birth, s.id).Any(r => r.Count > 5));
        Assert.All(new[] { 85, 86 }, id => Assert.Equal(NodeType.FISH, paths.GetPathNode(id).type));
    }
}
