/*
 * Fishing-ground screen with two tabs. Tab 1 lists every configured fish and the player's caught
 * fish, and tab 2 lists fishing events with countdowns. Rows are cloned from hidden templates and
 * cached in static maps keyed by id, so each id is instantiated once and later visits reuse it.
 * left records the open tab; tog1 and tog2 update it and build the matching view. Guide steps show
 * after a short timer, and step 2 switches to the events tab.
 */
using SELVERA_C.CyraRix.Other;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class UIFishingGround : UIBase
{
    /// <summary>
    /// Set true by InitActivView and false by OnExit.
    /// </summary>
    public static bool startTimer = true;

    /// <summary>
    /// The static maps outlive any single panel and hold one row per id.
    /// </summary>
    public static Dictionary<int, UIFishGrid> fishGridMap = new Dictionary<int, UIFishGrid> { };
    public static Dictionary<int, UIBagGrid> bagGridMap = new Dictionary<int, UIBagGrid> { };
    public static Dictionary<int, UIActivGrid> activGridMap = new Dictionary<int, UIActivGrid> { };

    [HideInInspector]
    public bool left = true; //tab1还是tab2

    GameObject grid1;
    Transform parent1;
    GameObject grid2;
    Transform parent2;

    GameObject content1;
    GameObject content2;

    GameObject grid3;
    Transform parent3;
    public RookieData rook;

    public override void OnInti()
    {
        content1 = transform.Find("content1").gameObject;
        content2 = transform.Find("content2").gameObject;

        grid1 = transform.Find("content1/scroll1/mak/item").gameObject;
        parent1 = transform.Find("content1/scroll1/mak/list").transform;
        grid2 = transform.Find("content1/scroll2/mak/item").gameObject;
        parent2 = transform.Find("content1/scroll2/mak/list").transform;

        grid3 = transform.Find("content2/scroll/mak/item").gameObject;
        parent3 = transform.Find("content2/scroll/mak/content").transform;

        // The first tab shown comes from left, which defaults to true.
        content1.SetActive(left);
        content2.SetActive(!left);
        rook.Init();
    }

    public override void OnEnter()
    {
        base.OnEnter();
        FixedMainTitle.Ins.SetTopType(TitleType.retuen);
        FixedTask.Ins.Hide();
        if (left)
        {
            content1.SetActive(true);
            content2.SetActive(false);
            InitTopView();
            InitBagView();
        }
        else
        {
            content2.SetActive(true);
            content1.SetActive(false);
            InitActivView();
        }
        // The layout of content1 is rebuilt even when tab 2 is open.
        LayoutRebuilder.ForceRebuildLayoutImmediate(content1.GetComponent<RectTransform>());

        // The guide waits 0.05 s on a named timer that removes itself after firing once.
        if (!rook.isend)
            Timer.Start("rookGround", 0.05f, () =>
            {
                RookieLeader.Ins.ShowMask(rook, rook.id, delegate ()
                {
                    // Guide step 2 opens the events tab by setting the toggle, left and content
                    // visibility directly.
                    if (rook.id == 2)
                    {
                        transform.Find("togs/tog2").GetComponent<Toggle>().isOn = true;
                        left = false;
                        content2.SetActive(true);
                        content1.SetActive(false);
                        InitActivView();
                    }
                });
                Timer.Remove("rookGround");
            });
    }

    public override void OnExit()
    {
        base.OnExit();
        UIFishingGround.startTimer = false;
    }

    public void tog1(bool value)
    {
        left = value;
        if (value)
        {
            this.InitTopView();
            this.InitBagView();
        }
    }

    public void tog2(bool value)
    {
        // Turning tab 2 on sets left to false, and turning it off sets it back to true.
        left = !value;
        if (value)
        {
            this.InitActivView();
        }
    }

    public void InitTopView()
    {
        foreach (KeyValuePair<int, Dictionary<string, object>> fish in TableDataMgr.Ins.fishList)
        {
            // Fish rows get Init only when created, so later visits add rows for new ids without
            // refreshing existing ones.
            if (!UIFishingGround.fishGridMap.ContainsKey(fish.Key))
            {
                var tmpGrid = UnityEngine.Object.Instantiate<GameObject>(this.grid1, parent1);
                tmpGrid.SetActive(true);
                tmpGrid.name = fish.Key.ToString();
                var tmpFishGrid = tmpGrid.GetComponent<UIFishGrid>();
                UIFishingGround.fishGridMap.Add(fish.Key, tmpFishGrid);
                UIFishingGround.fishGridMap[fish.Key].Init(fish.Key);
            }
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(parent1.GetComponent<RectTransform>());
    }

    public void InitBagView()
    {
        foreach (KeyValuePair<int, int> userFish in DataMgr.Ins.UserData.getUserFishMap())
        {
            int fishId = userFish.Key;
            if (!UIFishingGround.bagGridMap.ContainsKey(fishId))
            {
                var tmpGrid = UnityEngine.Object.Instantiate<GameObject>(this.grid2, parent2);
                tmpGrid.SetActive(true);
                tmpGrid.name = fishId.ToString();
                UIBagGrid tmpBagGrid = tmpGrid.GetComponent<UIBagGrid>();
                UIFishingGround.bagGridMap.Add(fishId, tmpBagGrid);
            }
            // Bag rows are refreshed on every visit. Fish no longer in the bag keep their old row.
            UIFishingGround.bagGridMap[fishId].Init(fishId);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(parent2.GetComponent<RectTransform>());
    }
    // 活动
    public void InitActivView()
    {
        startTimer = true;
        foreach (KeyValuePair<int, Dictionary<string, object>> activity in TableDataMgr.Ins.fishActiveList)
        {
            if (!UIFishingGround.activGridMap.ContainsKey(activity.Key))
            {
                var tmpGrid = UnityEngine.Object.Instantiate<GameObject>(this.grid3, parent3);
                tmpGrid.SetActive(true);
                tmpGrid.name = activity.Key.ToString();

                UIActivGrid tmpActivGrid = tmpGrid.GetComponent<UIActivGrid>();
                UIFishingGround.activGridMap.Add(activity.Key, tmpActivGrid);
            }
            UIFishingGround.activGridMap[activity.Key].Init(activity.Key);
        }

        foreach (KeyValuePair<int, UIActivGrid> activGrid in UIFishingGround.activGridMap)
        {
            int key = activGrid.Key;
            UIActivGrid value = activGrid.Value;
            if (DataMgr.Ins.UserData.activeList.ContainsKey(key.ToString()))
            {
                // Local-clock seconds since 1970, cut to int, are compared with the saved start
                // second.
                TimeSpan timeSpan = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                int nowSeconds = (int)Convert.ToInt64(timeSpan.TotalSeconds);
                int startSeconds = DataMgr.Ins.UserData.activeList[key.ToString()];
                // The unboxing cast needs the config value to be a boxed int.
                int duration = (int)TableDataMgr.Ins.fishActiveList[key]["time"];
                // Example: start 1000, duration 600, now 1300 gives 300, so RefTimer(300). At now
                // 1700 it gives -100, and the event is removed.
                int remain = startSeconds + duration - nowSeconds;
                // An expired event is dropped from the player data, and its row shows it can be
                // started again.
                if (remain <= 0)
                {
                    // Removing from activeList while looping over activGridMap is allowed, because
                    // they are different dictionaries.
                    DataMgr.Ins.UserData.activeList.Remove(key.ToString());
                    value.RefType();
                }
                else
                    value.RefTimer(remain);
            }
            else
                value.RefType();
        }
    }
}
