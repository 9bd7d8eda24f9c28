using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Tests that run the host as their own process run side by side; those that call the game in this
// process share its statics and go one at a time in the "in-process" collection.
[assembly: CollectionBehavior(MaxParallelThreads = 16)]

/// <summary>The rules the game rests on: reading tables and the game's timers.</summary>
[Collection("in-process")]
public class RulesTests
{
    [Fact]
    public void TypeRowDecidesIntFloatStringAndArrOnADeviceWithADecimalComma()
    {
        string dir = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Resources", "table")).FullName;
        File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "typed.txt"), Path.Combine(dir, "typed_test.txt"), true);
        var rows = new List<Dictionary<string, object>>();
        var saved = System.Globalization.CultureInfo.CurrentCulture;
        var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        System.Globalization.CultureInfo.CurrentCulture = comma;
        try { ReadExcelMgr.ReadExcel("typed_test", rows); }
        finally { System.Globalization.CultureInfo.CurrentCulture = saved; }
        var row = Assert.Single(rows);
        Assert.Equal(7, row["id"]);
        Assert.Equal("鲤鱼", row["name"]);
        Assert.Equal(0.15f, row["para2"]);
        Assert.Equal(new[] { "1", "20", "300" }, row["grow_up"]);
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            Engine.Step(0.1f);
            Timer.Update();
        }
    }

    [Fact]
    public void TimersFireOnceOrLoopKeepTheFirstOfAKeyAndMayRemoveThemselves()
    {
        Timer.Init();
        int once = 0, loop = 0, dup = 0, self = 0;
        Timer.Start("once", 0.25f, () => once++);
        Timer.Start("loop", 0.25f, () => loop++, true);
        Timer.Start("dup", 0.25f, () => dup++);
        Timer.Start("dup", 0.05f, () => dup += 100);
        Timer.Start("self", 0.25f, () => { self++; Timer.Remove("self"); }, true);
        Frames(20);
        Assert.Equal(1, once);
        Assert.Equal(1, dup);
        Assert.Equal(1, self);
        Assert.True(loop >= 4, "loop fired " + loop);
    }

    [Fact]
    public void FlyingCoinsAllReachTheTitleBarAtAnyFrameTimeAndTheFlightEndsAfterTheFifth()
    {
        var canvas = new GameObject("Canvas");
        new GameObject("POPUP_1").transform.SetParent(canvas.transform, false);
        try
        {
            Timer.Init();
            FixedMainTitle.Ins = new GameObject("title").AddComponent<FixedMainTitle>();
            FixedMainTitle.Ins.jinbi = new GameObject("jinbi").transform;
            int far = 0, near = 0;
            // At 0.1 s a frame a coin steps 2: from 3 away it would pass the target by 1.
            FlyCoin.Ins.flyCoin(new Vector3(3, 0, 0), 50, () => far++);
            // From 0.1 away the first coin arrives at once; four more are still to come.
            FlyCoin.Ins.flyCoin(new Vector3(0.1f, 0, 0), 50, () => near++);
            Frames(3);
            Assert.Equal(0, near);
            Frames(30);
            Assert.Equal((1, 1), (far, near));
        }
        finally
        {
            UnityEngine.Object.Destroy(canvas);
            Engine.Step(0.1f);
        }
    }
}
