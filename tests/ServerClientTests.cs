/*
 * Boots the game in the test process against a local server, then calls the HTTP manager and the
 * image loader as the game would. The test steps frames until each answer comes back as an event
 * with its JSON. The server echoes each request, so the tests check the request path, version,
 * token and cookie. Stopping the server must turn the next answer into an error. The finally block
 * removes the scene and the event handlers so later in-process tests start clean.
 */
using System;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game-server client and the Android bridge, called as their callers would. The game keeps
/// its state in statics, so this is the one test that boots it in the test process; it takes the
/// scene down again at its end.
/// </summary>
[Collection("in-process")]
public class ServerClientTests
{
    static void FramesUntil(Func<bool> done)
    {
        // Steps up to 3000 frames with 10 ms sleeps between them, then asserts, so a missing
        // answer fails the test rather than hanging it.
        for (int i = 0; i < 3000 && !done(); i++)
        {
            Host.Scene.Frame();
            System.Threading.Thread.Sleep(10);
        }
        Assert.True(done());
    }

    [Fact]
    public void CallsAnswerAsEventsLoginKeepsTheCookieAndAStoppedServerGivesTheErrorAnswer()
    {
        // Boot returns the server in use. The ApiUrl and Dispose calls below act on it.
        var server = Host.Scene.Boot(GameProcess.NewDataDir());
        try
        {
            Host.Scene.Frame();
            JsonData points = null, login = null;
            EventMgr.Instance.Add(GameEventType.Points, o => points = (JsonData)o);
            EventMgr.Instance.Add(GameEventType.Login, o => login = (JsonData)o);

            HttpMgr.Ins.GetPoints();
            FramesUntil(() => points != null);
            Assert.Equal("open/points", (string)points["path"]);
            Assert.Equal(HttpMgr.version, (string)points["version"]);

            HttpMgr.Ins.Login("abc");
            // The loading popup is up while the login call waits for its answer.
            Assert.True(POPLoading.Ins.gameObject.activeSelf);
            FramesUntil(() => login != null);
            Assert.Equal("abc", (string)login["query"]["token"]);

            points = null;
            HttpMgr.Ins.GetPoints();
            FramesUntil(() => points != null);
            Assert.StartsWith("session=", (string)points["cookie"]);
            // The echoed cookie equals the one stored under Cookie at login, so later calls send
            // the cookie the login kept.
            Assert.Equal(PlayerPrefs.GetString("Cookie"), (string)points["cookie"]);

            var img = new GameObject("img").AddComponent<Image>();
            ResMgr.Ins.LoadImg(server.ApiUrl + "head.png", img);
            FramesUntil(() => img.sprite != null);
            // The served image is 8 by 8, and the Image is resized to the sprite's size.
            Assert.Equal(new Vector2(8, 8), img.sprite.rect.size);
            Assert.Equal(new Vector2(8, 8), img.rectTransform.sizeDelta);

            server.Dispose();
            points = null;
            HttpMgr.Ins.GetPoints();
            FramesUntil(() => points != null);
            // Once the server is stopped, the call still answers through the same event, with code
            // error.
            Assert.Equal("error", (string)points["code"]);
        }
        finally
        {
            server.Dispose();
            EventMgr.Instance.RemoveAll();
            // Destroy takes effect at the end of a frame, so one more frame runs before the next
            // test.
            UnityEngine.Object.Destroy(GameObject.Find("Main"));
            UnityEngine.Object.Destroy(Host.Scene.Canvas);
            Host.Scene.Frame();
        }
    }

    [Fact]
    public void TestLogCallsTheAndroidActivity()
    {
        var saved = Console.Error;
        var err = new StringWriter();
        // Console.Error is swapped in a try/finally so the capture ends even if the call throws.
        Console.SetError(err);
        try { SDKMgr.TestLog("x"); }
        finally { Console.SetError(saved); }
        Assert.Contains("android: com.unity3d.player.UnityPlayer.currentActivity.TestLog(x)", err.ToString());
    }
}
