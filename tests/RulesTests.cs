using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Tests that run the host as their own process run side by side; those that call the game in this
// process share its statics and go one at a time in the "in-process" collection.
[assembly: CollectionBehavior(MaxParallelThreads = 16)]

/// <summary>The rules that every job rests on: reading tables and the game's timers.</summary>
[Collection("in-process")]
public class RulesTests
{
    [Fact]
    public void TypeRowDecidesIntFloatStringAndArr()
    {
        string dir = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Resources", "table")).FullName;
        File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "typed.txt"), Path.Combine(dir, "typed_test.txt"), true);
        var rows = new List<Dictionary<string, object>>();
        ReadExcelMgr.ReadExcel("typed_test", rows);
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
}
