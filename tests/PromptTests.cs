using UnityEngine;
using Xunit;

/// <summary>The prompt and the floating text: nothing in the game opens them yet, so the test opens them through UIMgr; and a tip shown twice.</summary>
[Collection("in-process")]
public class PromptTests
{
    static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += 1 / 30f)
        {
            Engine.Step(1 / 30f);
            Timer.Update();
        }
    }

    [Fact]
    public void PromptAndFloatingTextFadeMoveAndCloseThemselvesAndATipShownTwiceClosesOnce()
    {
        var canvas = new GameObject("Canvas");
        foreach (var layer in new[] { "WINDOW", "FIXED", "POPUP_1", "POPUP_2" }) new GameObject(layer).transform.SetParent(canvas.transform, false);
        try
        {
            Timer.Init();
            UIMgr.Ins.Init();
            var prompt = UIMgr.Ins.OpenUI<POPrompt>(UIForm.POPrompt);
            Transform icon = prompt.transform.Find("info/icon");
            Run(0.5f);
            Assert.True(prompt.IsShow);
            Assert.True(icon.localPosition.y > 0);
            Run(3.5f);
            Assert.False(prompt.IsShow);

            var floating = UIMgr.Ins.OpenUI<POPFloatingText>(UIForm.POPFloatingText);
            Run(2.5f);
            Assert.False(floating.IsShow);
            Assert.Equal(300, floating.transform.Find("floating").localPosition.y, 1);

            // A second tip while the first is open takes its place: one close closes it.
            UIMgr.Ins.Tips("一");
            UIMgr.Ins.Tips("二");
            var tip = GameObject.Find("Canvas/POPUP_2/POPTips(Clone)").GetComponent<POPMsg>();
            UIMgr.Ins.CloseUI();
            Assert.False(tip.IsShow);
        }
        finally
        {
            Object.Destroy(canvas);
            Engine.Step(1 / 30f);
        }
    }
}
