/*
 * Checks the kitchen through the game's command channel: cooking by dragging a fish row onto the
 * pot, buying the third recipe slot, unlocking recipes with points, and the match-three board. The
 * board tests read the tiles into a 6 by 5 grid of kinds with Read. They list every neighbour swap
 * and the runs it would make with Swaps and Run, choose one with Matching, and play it with Tap.
 * KitchenRulesTests covers missing points and stamina refills from a backdated save.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The kitchen: cooking on the pot, the recipe roll and the third slot, the recipe book and the match-three board.</summary>
public class KitchenTests
{
    // Three held fish with one unlocked recipe each (fish_price 50, 40, 30) and a fish without one.
    const string Cook = "\"coin\":1000,\"prestige\":2500,\"userFishMap\":{\"1\":\"3\",\"2\":\"2\",\"3\":\"4\",\"6\":\"1\"},\"userUnlockFoodList\":[1,2,3]";
    /// <summary>
    /// Row is a fish row on tab 1 that is dragged onto the pot. Card is a recipe card in the recipe
    /// book on tab 2.
    /// </summary>
    const string Row = "WINDOW/UIKitchen(Clone)/content1/bottom/mask/itemGroup/item(Clone)";
    const string Card = "WINDOW/UIKitchen(Clone)/content2/food_list/mask/itemGroup/item(Clone)";
    

    static GameProcess Kitchen(string fields)
    {
        var game = new GameProcess(Save.PastTutorial(fields));
        game.Send("wait 10");
        game.Send("click img_eat_shop/obj_bt");
        game.Send("click btn_eat_shop/btn_sc");
        game.Send("wait 1");
        return game;
    }

    /// <summary>
    /// Opens the board from the recipe tab. The ok prefix shows the click found its node, and the
    /// wait lets the tiles settle before Read.
    /// </summary>
    static GameProcess Board(string fields)
    {
        var game = Kitchen(fields);
        game.Send("click togs/tog2");
        Assert.StartsWith("ok", game.Send("click content2/UIBG/game"));
        game.Send("wait 3");
        return game;
    }

    /// <summary>
    /// Returns the digits in the value text that follows the given node. It returns an empty string
    /// when nothing matches, and int.Parse then throws in Points.
    /// </summary>
    static string Value(string screen, string node) => Regex.Match(screen, node + "\\s+value \"(\\d+)\"").Groups[1].Value;
    static int[] Points(GameProcess game)
    {
        string title = game.Send("show gd/title");
        // Index 0 is chao, the kind the unlock test collects up to 10.
        return new[] { "chao", "jian", "kao", "zha", "zheng" }.Select(k => int.Parse(Value(title, k))).ToArray();
    }

    /// <summary>The tiles' kinds by row and column, read from the screen once every cell holds one tile.</summary>
    static string[,] Read(GameProcess game)
    {
        for (int tries = 0; ; tries++)
        {
            // Each match is one cell named row-column, with the indented lines under it holding
            // that cell's contents.
            var cells = Regex.Matches(game.Send("show group"), "(\\d+)-(\\d+) \\[button\\]\\n((?: {4}.*\\n)*)");
            var board = new string[6, 5];
            foreach (Match c in cells)
            {
                var tiles = Regex.Matches(c.Groups[3].Value, "<img_xiaochu_(\\w+)1>");
                // Only a cell holding exactly one tile is filled. A cell caught mid-fall with none
                // or two stays null.
                if (tiles.Count == 1) board[int.Parse(c.Groups[1].Value), int.Parse(c.Groups[2].Value)] = tiles[0].Groups[1].Value;
            }
            // && binds before ||, so the grid is returned when all 30 cells are full, or as it
            // stands on the tenth try.
            if (cells.Count == 30 && board.Cast<string>().All(k => k != null) || tries == 10) return board;
            game.Send("wait 0.5");
        }
    }

    /// <summary>
    /// Counts equal kinds through (x, y) along each axis of the grid. Example: three of one kind at
    /// 0-2, 1-2 and 2-2 give v = 3 at any of them, so that is a run.
    /// </summary>
    static bool Run(string[,] b, int x, int y)
    {
        int v = 1, h = 1;
        for (int i = x - 1; i >= 0 && b[i, y] == b[x, y]; i--) v++;
        for (int i = x + 1; i < 6 && b[i, y] == b[x, y]; i++) v++;
        for (int j = y - 1; j >= 0 && b[x, j] == b[x, y]; j--) h++;
        for (int j = y + 1; j < 5 && b[x, j] == b[x, y]; j++) h++;
        return v >= 3 || h >= 3;
    }

    /// <summary>Neighbour swaps with the kinds of the runs they make (none for a swap that makes no run).</summary>
    static IEnumerable<(string a, string b, string[] kinds)> Swaps(string[,] board)
    {
        // Only the right and lower neighbour of each cell is tried, so each pair comes once: 5×5
        // plus 6×4 gives 49 swaps.
        for (int x = 0; x < 6; x++)
            for (int y = 0; y < 5; y++)
                foreach (var (x2, y2) in new[] { (x + 1, y), (x, y + 1) })
                {
                    if (x2 >= 6 || y2 >= 5) continue;
                    // The swap is tried on a copy, so the read grid stays as the screen showed it
                    // for every other swap.
                    var b = (string[,])board.Clone();
                    (b[x, y], b[x2, y2]) = (b[x2, y2], b[x, y]);
                    var kinds = new[] { (x, y), (x2, y2) }.Where(p => Run(b, p.Item1, p.Item2)).Select(p => b[p.Item1, p.Item2]).ToArray();
                    yield return ($"{x}-{y}", $"{x2}-{y2}", kinds);
                }
    }

    /// <summary>A matching swap, one making a run of the kind wanted where there is one; where the board holds
    /// none, the stamina video reshuffles it first.</summary>
    static (string a, string b, string[] kinds) Matching(GameProcess game, string kind = null)
    {
        for (int i = 0; ; i++)
        {
            // OrderBy is stable and puts swaps making the wanted kind first, so with kind null any
            // matching swap leads.
            var swaps = Swaps(Read(game)).Where(s => s.kinds.Length > 0).OrderBy(s => s.kinds.Contains(kind) ? 0 : 1).ToList();
            if (swaps.Count > 0 || i == 3) return swaps[0];
            // With no matching swap on the board, title/head is tapped and the board is read again
            // after the wait.
            game.Send("click title/head");
            game.Send("wait 3");
        }
    }

    static void Tap(GameProcess game, (string a, string b, string[] kinds) swap)
    {
        game.Send("click group/" + swap.a);
        game.Send("click group/" + swap.b);
        game.Send("wait 1.5");
    }

    [Fact]
    public void DraggingAFishRowOntoThePotCooksTheStackForItsCoins()
    {
        using var game = Kitchen(Cook);
        var row = Regex.Match(game.Send("show " + Row), "name \"(\\S+)\"\\s+num \"x(\\d+)\"");
        string fish = row.Groups[1].Value;
        // Coins come from the fish's price times its stack. Example: 鲤鱼 x3 gives 50 × 3 = 150, and
        // the town then shows 1,150.
        int coins = new Dictionary<string, int> { ["鲤鱼"] = 50, ["鲫鱼"] = 40, ["小虾"] = 30 }[fish] * int.Parse(row.Groups[2].Value);
        Assert.StartsWith("ok", game.Send("drag " + Row + "/ImageDrag huoguodonghua"));
        Assert.Contains("coin_num \"+" + coins + "\"", game.Send("show FlyCoin(Clone)"));
        game.Send("wait 0.5");
        Assert.DoesNotContain("name \"" + fish + "\"", game.Send("show content1/bottom"));
        game.Send("click btn_return");
        Assert.Contains(string.Format(CultureInfo.InvariantCulture, "num \"{0:N0}\"", 1000 + coins), game.Send("show info/qb"));
        Assert.DoesNotContain("exception:", game.Stderr);
    }

    [Fact]
    public void WithNoRecipeTheTipShowsAndTheFirstUnlockedRecipeCooksAtOnce()
    {
        // The save has no unlocked recipe, so the tip shows. Its 10 and 5 points are exactly the
        // cost the unlock test reads on this card, and the one 鲤鱼 then cooks for +50.
        using var game = Kitchen("\"userFishMap\":{\"1\":\"1\"},\"gameScores\":[10,5,0,0,0]");
        Assert.Contains("close_tip \"没有可烹饪的鱼", game.Send("show content1"));
        game.Send("click togs/tog2");
        game.Send("click " + Card);
        game.Send("click Win/bottom_1/img_btn");
        game.Send("click togs/tog1");
        Assert.Contains("food_name \"红烧鲤鱼\"", game.Send("show btns/food0"));
        Assert.StartsWith("ok", game.Send("drag " + Row + "/ImageDrag huoguodonghua"));
        Assert.Contains("coin_num \"+50\"", game.Send("show FlyCoin(Clone)"));
    }

    [Fact]
    public void TheThirdSlotIsBoughtOnceForAThousandPrestigeAlsoAfterAnAdRoll()
    {
        using var game = Kitchen(Cook);
        Assert.Contains("num \"1000\"", game.Send("show btns/food2"));
        // The ad roll is done first, so the slot purchase is checked after a roll. The log line
        // and the refresh timer show the roll happened.
        game.Send("click content1/UIBG/Image");
        game.Send("wait 3");
        Assert.True(game.Logged("analytics: cook_refresh_adv"));
        Assert.Contains("刷新时间：04:5", game.Send("show content1/UIBG"));
        game.Send("click btns/food2");
        Assert.Matches("food_name \"(红烧鲤鱼|鲫鱼豆腐汤|椒盐小虾)\"", game.Send("show btns/food2"));
        game.Send("click POPTips(Clone)/btn_close");
        // The second tap on food2 must not charge again: 2500 - 1000 leaves 1,500 prestige.
        game.Send("click btns/food2");
        game.Send("click btn_return");
        Assert.Contains("num \"1,500\"", game.Send("show info/yb"));
    }

    [Fact]
    public void WithTwoRecipesRolledTheThirdSlotIsStillBoughtOnce()
    {
        using var game = Kitchen("\"prestige\":2500,\"userFishMap\":{\"1\":\"3\",\"2\":\"2\"},\"userUnlockFoodList\":[1,2]");
        game.Send("click btns/food2");
        game.Send("click POPTips(Clone)/btn_close");
        game.Send("click btns/food2");
        game.Send("click btn_return");
        Assert.Contains("num \"1,500\"", game.Send("show info/yb"));
    }

    [Fact]
    public void ARecipeIsUnlockedWithPointsWonOnTheBoard()
    {
        using var game = Board("\"gameScores\":[7,5,0,0,0]");
        // At most 20 swaps are made, preferring chao runs, until the board shows 10 or more chao
        // points.
        for (int i = 0; i < 20 && Points(game)[0] < 10; i++) Tap(game, Matching(game, "chao"));
        game.Send("click UIBoard(Clone)/Mask");
        game.Send("wait 0.5");
        string scores = game.Send("show game_score");
        int chao = int.Parse(Regex.Match(scores, "score1 <img_xiaochu_chao1>\\s+Text \"(\\d+)\"").Groups[1].Value);
        int jian = int.Parse(Regex.Match(scores, "score2 <img_xiaochu_jian1>\\s+Text \"(\\d+)\"").Groups[1].Value);
        Assert.True(chao >= 10, scores);
        string card = game.Send("show " + Card);
        Assert.Contains("红烧鲤鱼", card);
        Assert.Contains("fram", card);
        game.Send("click " + Card);
        string info = game.Send("show POPInfo(Clone)");
        // The card asks for 10 chao and 5 jian. After the unlock the book's counts must drop by
        // exactly those amounts.
        Assert.Contains("num \"x10\"", info);
        Assert.Contains("num \"x5\"", info);
        game.Send("click Win/bottom_1/img_btn");
        Assert.DoesNotContain("fram", game.Send("show " + Card));
        Assert.Contains("Text \"" + (chao - 10) + "\"", game.Send("show score_group/score1"));
        Assert.Contains("Text \"" + (jian - 5) + "\"", game.Send("show score_group/score2"));
    }

    [Fact]
    public void OnTheBoardAMatchingSwapScoresAndCostsStaminaAndANonMatchingOneSwapsBack()
    {
        using var game = Board("");
        var board = Read(game);
        // A swap that makes no run must swap back: the grid is the same, stamina stays at 25 and
        // no points are scored.
        var miss = Swaps(board).First(s => s.kinds.Length == 0);
        game.Send("click group/" + miss.a);
        game.Send("click group/" + miss.b);
        game.Send("wait 1");
        Assert.Equal(board, Read(game));
        Assert.Equal("25", Value(game.Send("show UIBoard(Clone)/title"), "tt \"体力\""));
        Assert.Equal(0, Points(game).Sum());
        var swap = Matching(game);
        int stamina = int.Parse(Value(game.Send("show UIBoard(Clone)/title"), "tt \"体力\""));
        Tap(game, swap);
        // A run is at least three tiles, so a matching swap scores 3 or more and costs exactly one
        // stamina.
        Assert.True(Points(game).Sum() >= 3);
        Assert.Equal((stamina - 1).ToString(), Value(game.Send("show UIBoard(Clone)/title"), "tt \"体力\""));
    }
}

/// <summary>The rules the kitchen rests on: too few points, stamina's refill and its video.</summary>
public class KitchenRulesTests
{
    const string Card = "WINDOW/UIKitchen(Clone)/content2/food_list/mask/itemGroup/item(Clone)";

    static GameProcess RecipeBook(string fields)
    {
        var game = new GameProcess(Save.PastTutorial(fields));
        game.Send("wait 10");
        game.Send("click img_eat_shop/obj_bt");
        game.Send("click btn_eat_shop/btn_sc");
        game.Send("wait 1");
        game.Send("click togs/tog2");
        return game;
    }

    /// <summary>
    /// The first value on the board's title is the stamina count.
    /// </summary>
    static string Stamina(GameProcess game) => Regex.Match(game.Send("show UIBoard(Clone)/title"), "value \"(\\d+)\"").Groups[1].Value;
    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    [Fact]
    public void TooFewPointsUnlockNothing()
    {
        using var game = RecipeBook("\"gameScores\":[9,5,0,0,0]");
        game.Send("click " + Card);
        game.Send("click Win/bottom_1/img_btn");
        Assert.Contains("烹饪点不足", game.Send("show POPUP_2"));
        game.Send("click POPTips(Clone)/btn_close");
        game.Send("click POPInfo(Clone)/Win/closeBtn");
        Assert.Contains("fram", game.Send("show " + Card));
        Assert.Contains("Text \"9\"", game.Send("show score_group/score1"));
    }

    [Fact]
    public void StaminaCameBackOneAMinuteWhileTheGameWasClosed()
    {
        // Three stamina saved 150 seconds ago gains one per whole minute, 150 / 60 = 2, giving 5.
        using var game = RecipeBook($"\"stepNumber\":3,\"stepTime\":{Now - 150}");
        game.Send("click content2/UIBG/game");
        Assert.Equal("5", Stamina(game));
    }

    [Fact]
    public void AtNoStaminaATapOpensTheTipsWhoseVideoGivesTwentyFive()
    {
        // Zero stamina saved at the current time has nothing to refill, so tapping a tile brings
        // the tips. The video there sets stamina to 25.
        using var game = RecipeBook($"\"stepNumber\":0,\"stepTime\":{Now}");
        game.Send("click content2/UIBG/game");
        game.Send("wait 2");
        game.Send("click group/0-0");
        Assert.Contains("体力不足", game.Send("show UIBoard(Clone)/tips"));
        game.Send("click tips/gd/Button");
        game.Send("wait 3");
        Assert.Equal("25", Stamina(game));
        Assert.Contains("showReward", game.Send("show UIBoard(Clone)"));
    }
}
