/*
 * Drives the game through its command channel to check the tackle shop and the fishing ground.
 * Each test starts the game on a save that is past the tutorial and carries a few user fields. It
 * opens one building with Open, then clicks nodes and matches their dumped text. Many tests end
 * with Saved, which must be the last call because it quits the game, and then read back what was
 * written.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The tackle shop and the fishing ground: buying gear, the encyclopedia, putting fish in, timed events.</summary>
public class GearAndGroundTests
{
    /// <summary>
    /// Starts the game on a save holding the given fields, waits, then taps the building's town
    /// button and its btn_sc entry. The building name is the suffix shared by the img_ and btn_
    /// nodes, such as yuju_shop or yuchang.
    /// </summary>
    static GameProcess Open(string userFields, string building)
    {
        var game = new GameProcess(Save.PastTutorial(userFields));
        game.Send("wait 10");
        game.Send("click img_" + building + "/obj_bt");
        game.Send("click btn_" + building + "/btn_sc");
        game.Send("wait 0.5");
        return game;
    }

    /// <summary>The UserData the game saved on quitting.</summary>
    internal static JsonNode Saved(GameProcess game)
    {
        // The prefs file is read only after the process is seen to end, because quitting is what
        // writes it. The user data is stored as a JSON string under string/UserInfo1, so it is
        // parsed a second time.
        game.Send("quit");
        Assert.True(game.Ended());
        var prefs = JsonNode.Parse(File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.json")));
        return JsonNode.Parse((string)prefs["string"]["UserInfo1"]);
    }

    /// <summary>
    /// Every shop test holds gear 101 already, which is why the list shows it as had.
    /// </summary>
    const string Rod = "\"gearIds\":{\"101\":\"0\"}";

    /// <summary>
    /// Whole seconds from the epoch in this line to the local time now, used to backdate an event's
    /// start in the save.
    /// </summary>
    static int Seconds => (int)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;

    [Fact]
    public void BuyingGearMovesCoinsAndPrestigeAsItsPageSays()
    {
        // Worked example: 1000 coins and 20 prestige, buying gear 102 at 500 coins and +20
        // prestige, leaves 500 coins and 40 prestige on the info bar and in the save.
        using var game = Open(Rod + ",\"coin\":1000,\"prestige\":20", "yuju_shop");
        string shop = game.Send("show UIFishingGear(Clone)");
        Assert.Matches("竹鱼竿\"\\s+icon <gear_101>\\s+had", shop);
        Assert.Matches("羽毛浮漂\"\\s+icon <gear_302>\\s+nor\\s+t \"未解锁", shop);
        game.Send("click item1/list/mak/content/item(Clone)/price");
        string page = game.Send("show POPInfo(Clone)");
        Assert.Contains("获得声望：       +20", page);
        Assert.Contains("每分钟销售收入： +3", page);
        Assert.Contains("500 购买", page);
        game.Send("click Win/bottom_button");
        Assert.Matches("碳素鱼竿\"\\s+icon <gear_102>\\s+had", game.Send("show item1"));
        Assert.Contains("word <gear_102>", game.Send("show FlyText(Clone)"));
        game.Send("click btn_return");
        Assert.Matches("num \"500\"\\s+yb\\s+icon\\s+num \"40\"", game.Send("show info"));
        Assert.NotNull(Saved(game)["gearIds"]["102"]);
    }

    [Fact]
    public void WithTooFewCoinsTheShopSaysSoAndKeepsThem()
    {
        // 100 coins is below the 500 price, so the buy raises the tip, the row keeps its price and
        // the saved coins stay at 100.
        using var game = Open(Rod + ",\"coin\":100", "yuju_shop");
        game.Send("click item1/list/mak/content/item(Clone)/price");
        game.Send("click Win/bottom_button");
        Assert.Contains("金币不足", game.Send("show POPTips(Clone)"));
        Assert.Contains("Text \"500\"", game.Send("show item1"));
        Assert.Equal(100, (int)Saved(game)["coin"]);
    }

    [Fact]
    public void TheEncyclopediaShowsEachFishsStateAndARowOpensItsPage()
    {
        // Fish 2 is already put in, one fish 1 is held, and fish 3 is neither, so each of the
        // three tags shows once.
        using var game = Open("\"beenIncluded\":[2],\"userFishMap\":{\"1\":\"1\"}", "yuchang");
        string list = game.Send("show scroll1");
        Assert.Matches("鲤鱼\"\\s+tag\\s+not \"未放入\"", list);
        Assert.Matches("鲫鱼\"\\s+tag\\s+yes \"已放入\"", list);
        Assert.Matches("小虾\"\\s+tag\\s+notFonud \"未发现\"", list);
        game.Send("click scroll1/mak/list/1");
        string page = game.Send("show FishHandBook(Clone)");
        Assert.Contains("Title \"鲤鱼\"", page);
        Assert.DoesNotContain("放入渔场", page);
    }

    [Fact]
    public void PuttingAFishInAddsItsPrestigeOnceAndMovesItIn()
    {
        // One held fish 1 worth +10: putting it in raises prestige from 20 to 30, adds 1 to
        // beenIncluded and empties userFishMap.
        using var game = Open("\"prestige\":20,\"userFishMap\":{\"1\":\"1\"}", "yuchang");
        game.Send("click scroll2/mak/list/1");
        Assert.Matches("声望\"\\s+value \"\\+10\"", game.Send("show FishHandBook(Clone)"));
        game.Send("click DownButton/put");
        Assert.DoesNotContain("FishHandBook", game.Send("show POPUP_2"));
        Assert.Matches("鲤鱼\"\\s+tag\\s+yes \"已放入\"", game.Send("show scroll1"));
        Assert.DoesNotContain("鲤鱼", game.Send("show scroll2"));
        var user = Saved(game);
        Assert.Equal(30, (int)user["prestige"]);
        Assert.Equal("[1]", user["beenIncluded"].ToJsonString());
        Assert.Equal("{}", user["userFishMap"].ToJsonString());
    }

    [Fact]
    public void AnEventStartsAfterTheAdAndCountsDown()
    {
        // On an empty save event 2 shows a level requirement, while event 1 can be started. Its
        // jihuo button runs the ad, and after the wait the countdown reads just under ten minutes.
        using var game = Open("", "yuchang");
        game.Send("click togs/tog2");
        Assert.Contains("info \"渔场2级可使用\"", game.Send("show content2/scroll/mak/content/2"));
        game.Send("click 1/ground/button/jihuo");
        game.Send("wait 3");
        string row = game.Send("show content2/scroll/mak/content/1");
        Assert.Matches("countdown \"00:09:5\\d\"", row);
        Assert.Contains("onWay \"进行中\"", row);
        Assert.DoesNotContain("jihuo", row);
    }

    [Fact]
    public void AnEventThatRanOutCanStartAgain()
    {
        // Event 1 started 700 seconds ago, which is past the roughly 600-second run seen in the
        // countdown above. So the row has no onWay and offers jihuo again.
        using var game = Open("\"activeList\":{\"1\":" + (Seconds - 700) + "}", "yuchang");
        game.Send("click togs/tog2");
        string row = game.Send("show content2/scroll/mak/content/1");
        Assert.DoesNotContain("onWay", row);
        Assert.Contains("jihuo [button]", row);
    }

    /// <summary>The bag's rows and the ground's rows of one fish: a put uses one fish from the count the
    /// save holds, and a row gone at zero comes back when the fish is caught again.</summary>
    [Fact]
    public void BagRowsKeepTheSavedCountsAcrossPutsAndCatches()
    {
        string[] names = { "鲤鱼", "鲫鱼", "小虾" };
        using var game = new GameProcess(Save.PastTutorial("\"userFishMap\":{\"1\":\"1\",\"2\":\"1\",\"3\":\"1\"}"));
        game.Send("wait 10");
        // The bag is shown once before fishing, so it has built its rows before any count changes.
        game.Send("click FixedMainMenu(Clone)/btn_bag");
        game.Send("click UIBag(Clone)/close");
        game.Send("click FixedMainMenu(Clone)/btn_fish");
        game.Send("wait 1");
        game.Send("click gd/scrollNew/group/1");
        game.Send("wait 2");
        // Names follow fish ids 1 to 3, so twice is the caught fish's id. Example: catching 鲫鱼
        // gives twice = 2 and a count of 2. Putting ids 1, 2 and 3 once each then leaves it at 1
        // and the others at 0.
        int twice = Array.IndexOf(names, FishingTests.Catch(game)) + 1;
        game.Send("click bottom_box/btn_return");
        game.Send("wait 1");
        game.Send("click img_yuchang/obj_bt");
        game.Send("click btn_yuchang/btn_sc");
        game.Send("wait 0.5");
        foreach (int id in new[] { 1, 2, 3 })
        {
            game.Send("click scroll2/mak/list/" + id);
            game.Send("click DownButton/put");
        }
        Assert.Matches(names[twice - 1] + "\"\\s+num \"1\"", game.Send("show scroll2"));
        game.Send("click btn_return");
        game.Send("wait 0.5");
        game.Send("click FixedMainMenu(Clone)/btn_bag");
        Assert.Matches(names[twice - 1] + "\"\\s+num \"1\"", game.Send("show UIBag(Clone)"));
        game.Send("click UIBag(Clone)/close");
        game.Send("click FixedMainMenu(Clone)/btn_fish");
        game.Send("wait 1");
        game.Send("click gd/scrollNew/group/1");
        game.Send("wait 2");
        string caught;
        // Fishing repeats until a fish whose count had fallen to 0 bites. Its bag row must come
        // back with num "1".
        do caught = FishingTests.Catch(game); while (caught == names[twice - 1]);
        game.Send("click bottom_box/bag");
        Assert.Matches(caught + "\"\\s+num \"1\"", game.Send("show UIBag(Clone)"));
    }
}
