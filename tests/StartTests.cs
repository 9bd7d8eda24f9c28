/*
 * Runs the game as a separate process to check the terms screen: shown on an empty data folder,
 * gone once accepted, and refusing it ends the process. The first test runs twice on one folder so
 * the second start sees what the first saved.
 */
using Xunit;

/// <summary>The start and the login screen, as a new player meets them.</summary>
public class StartTests
{
    [Fact]
    public void FirstStartShowsTermsAcceptingLeavesAndALaterStartSkipsThem()
    {
        string data;
        using (var game = new GameProcess())
        {
            // The folder is kept so the second run starts from the first run's save.
            data = game.DataDir;
            string first = game.Send("show");
            Assert.Contains("bar value=", first);
            Assert.Contains("《用户协议》", first);
            game.Send("wait 4");
            Assert.Contains("2 [button]", game.Send("show show/gd"));
            Assert.StartsWith("ok", game.Send("click show/gd/2"));
            game.Send("wait 8");
            Assert.DoesNotContain("UILogin", game.Send("show"));
            Assert.True(game.Logged("analytics: login is_new=1"));
            game.Send("quit");
            Assert.True(game.Ended());
        }
        using (var again = new GameProcess(data))
        {
            again.Send("wait 1");
            Assert.DoesNotContain("《用户协议》", again.Send("show"));
            Assert.True(again.Logged("analytics: login is_new=0"));
            again.Send("quit");
            Assert.True(again.Ended());
        }
    }

    [Fact]
    public void RefusingTheTermsEndsTheProgram()
    {
        using var game = new GameProcess();
        game.Send("wait 4");
        // Button 1 of show/gd refuses, where button 2 in the first test accepts.
        game.Send("click show/gd/1");
        Assert.True(game.Ended());
    }
}
