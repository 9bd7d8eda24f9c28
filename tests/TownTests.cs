/*
 * Writes save folders as the game reads them, a PlayerPrefs.json whose UserInfo1 string holds the
 * user JSON, then starts the game on them and checks the town's buildings, buttons, income bubble
 * and offline reward. Coin checks derive from the Player fields: 15 a minute for the restaurant,
 * from a 5,000 start. The offline test runs the game twice on one folder, moving lastOutTime back
 * in between.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>A save as a player has it after the tutorial (terms accepted, rookie off).</summary>
public static class Save
{
    /// <summary>Writes a new data folder whose UserData holds the given JSON fields.</summary>
    public static string PastTutorial(string userFields = "") =>
        Terms("{\"rookie\":false" + (userFields.Length > 0 ? "," + userFields : "") + "}");

    /// <summary>Writes a new data folder past the terms whose UserData is the given JSON.</summary>
    public static string Terms(string user)
    {
        string dir = GameProcess.NewDataDir();
        // agreement 1 lets the start skip the terms; UserInfo1 carries the user JSON as a string,
        // not as a nested object.
        var prefs = new JsonObject { ["int"] = new JsonObject { ["agreement"] = 1 }, ["string"] = new JsonObject { ["UserInfo1"] = user } };
        File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), prefs.ToJsonString());
        return dir;
    }

    /// <summary>Moves the save's lastOutTime back, as if the game had been closed that long.</summary>
    public static void CloseEarlier(string dir, int seconds)
    {
        string file = Path.Combine(dir, "PlayerPrefs.json");
        var prefs = JsonNode.Parse(File.ReadAllText(file));
        // UserInfo1 is JSON inside a string, so it is parsed a second time and written back as a
        // string; the save must already hold lastOutTime, as one from a game that has run and quit
        // does.
        var user = JsonNode.Parse((string)prefs["string"]["UserInfo1"]);
        user["lastOutTime"] = (long)user["lastOutTime"] - seconds;
        prefs["string"]["UserInfo1"] = user.ToJsonString();
        File.WriteAllText(file, prefs.ToJsonString());
    }

    /// <summary>
    /// Looks under Resources/Prefab beside the test binaries, so tests of screens whose prefab is
    /// not there can skip themselves.
    /// </summary>
    public static bool HasPrefab(string name) => File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", "Prefab", name + ".prefab"));
}

/// <summary>The town: buildings, their buttons, idle income and the offline reward.</summary>
public class TownTests
{
    // Five unlocked recipes (26 coins a minute) at restaurant and main building level 3:
    // 26 * (0.3 + 0.3) = 15 coins a minute for the restaurant.
    const string Player = "\"mainLv\":3,\"hotelLevel\":3,\"gearLv\":2,\"userUnlockFoodList\":[1,2,3,4,5]";

    [Fact]
    public void ShowsTheTownWithItsLevelsAndPicturesFromLevelThree()
    {
        using var game = new GameProcess(Save.PastTutorial(Player));
        game.Send("wait 10");
        string town = game.Send("show img_bg_group");
        // At level 3 the main building and restaurant show their _2 pictures, while the gear shop
        // at gearLv 2 shows LV.2 without one.
        Assert.Contains("img_house <img_zhulou_2>", town);
        Assert.Contains("img_eat_shop <img_chanting_2>", town);
        Assert.Contains("level \"LV.2\"", game.Send("show img_yuju_shop"));
        Assert.DoesNotContain("img_yujidian_2", town);
        Assert.Contains("level \"LV.1\"", game.Send("show img_yuchang"));
        Assert.DoesNotContain("exception:", game.Stderr);
    }

    [Fact]
    public void TappingABuildingShowsItsButtonsAndCloseHidesThem()
    {
        using var game = new GameProcess(Save.PastTutorial());
        game.Send("wait 10");
        Assert.StartsWith("ok", game.Send("click img_yuju_shop/obj_bt"));
        string buttons = game.Send("show obj_btn");
        Assert.Contains("btn_yuju_shop", buttons);
        Assert.Contains("btn_close [button]", buttons);
        Assert.DoesNotContain("btn_house", buttons);
        game.Send("click obj_btn/btn_close");
        // Close removes every building button, not only the gear shop's.
        Assert.DoesNotContain("btn_", game.Send("show obj_btn"));
    }

    [Fact]
    public void ABubbleHoldsTwoMinutesProfitAndATapAddsItToTheCoins()
    {
        using var game = new GameProcess(Save.PastTutorial(Player));
        // 130 s covers the two minutes a bubble collects: 15 coins a minute gives 30, and the tap
        // makes 5,000 + 30 = 5,030 and removes obj_shouyi.
        game.Send("wait 130");
        Assert.Contains("text_num \"30\"", game.Send("show img_eat_shop/img_name"));
        game.Send("click img_eat_shop/img_name/obj_shouyi");
        Assert.Contains("num \"5,030\"", game.Send("show info/qb"));
        Assert.DoesNotContain("obj_shouyi", game.Send("show img_eat_shop"));
    }

    [Fact]
    public void EachEnterButtonOpensItsBuildingsScreen()
    {
        using var game = new GameProcess(Save.PastTutorial());
        game.Send("wait 10");
        foreach (var (building, screen) in new[] { ("house", "UIMainBuilding"), ("eat_shop", "UIKitchen"), ("yuju_shop", "UIFishingGear"), ("yuchang", "UIFishingGround") })
        {
            // Screens whose prefab is not shipped are skipped rather than failed.
            if (!Save.HasPrefab(screen)) continue;
            game.Send("click img_" + building + "/obj_bt");
            game.Send("click btn_" + building + "/btn_sc");
            Assert.Contains(screen + "(Clone)", game.Send("show WINDOW"));
            Assert.DoesNotContain("btn_" + building, game.Send("show obj_btn"));
            game.Send("click btn_return");
        }
    }

    [Fact]
    public void ManageOpensTheLevelUpPopupWithItsPoint()
    {
        if (!Save.HasPrefab("POPManage")) return;
        using var game = new GameProcess(Save.PastTutorial());
        game.Send("wait 10");
        game.Send("click img_eat_shop/obj_bt");
        game.Send("click btn_eat_shop/btn_sj");
        Assert.Contains("POPManage(Clone)", game.Send("show POPUP_1"));
        // The analytics line names the building as canting.
        Assert.True(game.Logged("\"manage_name\":\"canting\""));
    }

    [Fact]
    public void StartingAgainLaterShowsTheOfflineRewardAndCollectingAddsIt()
    {
        string data = Save.PastTutorial(Player);
        using (var game = new GameProcess(data))
        {
            game.Send("wait 10");
            // Quitting lets the game write lastOutTime, which CloseEarlier then moves back 600 s.
            game.Send("quit");
            Assert.True(game.Ended());
        }
        Save.CloseEarlier(data, 600);
        using var again = new GameProcess(data);
        again.Send("wait 10");
        // Ten minutes at 15 coins a minute gives 150, and collecting makes 5,150.
        Assert.Contains("jinbi_num \"150\"", again.Send("show POPUP_1"));
        again.Send("click bt_zjlq");
        Assert.Contains("num \"5,150\"", again.Send("show info/qb"));
        Assert.DoesNotContain("PopOutLineReward", again.Send("show POPUP_1"));
    }
}
