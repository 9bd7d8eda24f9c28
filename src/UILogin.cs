/*
 * Runs the login screen: a slider fills in random bursts and, on first use, an agreement panel
 * waits to be accepted. The player moves on to the main screens once both are done. OnInti loads
 * the fishing-ground sprite sets into the static texture list, wires the panel's quit and accept
 * buttons, then starts ProgressBarGo. Two named timers drive the bar: "nextValue" delays each
 * burst and "loginbar" steps the value, and each finished burst calls ProgressBarGo again until
 * the value reaches 1. Whichever of the full bar and the accepted agreement comes second performs
 * the switch to the main screens.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static UnityEngine.UI.Image;

/// <summary>
/// 登录页面
/// </summary>
public class UILogin : UIBase
{

    /// <summary>
    /// Root Resources folder; the sprites of fishing ground j are loaded from the subfolder named
    /// j+1.
    /// </summary>
    private string path = "Res/FishGround";

    /// <summary>
    /// Shared by every instance; entry j holds the sprites loaded from folder j+1, in fishingList
    /// order.
    /// </summary>
    public static List<TextureFising> texture = new List<TextureFising>();
    private Slider bar;
    private Text value;
    private GameObject show;
    private bool isClick = false;
    public override void OnEnter()
    {
        base.OnEnter();
        // A missing "uuid" key reads as 1, so the first entry reports the login point with flag 1
        // and stores 0 so later entries report flag 0.
        if(PlayerPrefs.GetInt("uuid",1) == 1)
        {
            PlayerPrefs.SetInt("uuid",0);
            PlayerPrefs.Save();
            TreasureMap.Ins.SetPoint("login", "{}", 1);
        }
        else
        {
            TreasureMap.Ins.SetPoint("login", "{}", 0);
        }
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public override void OnInti()
    {
        base.OnInti();

        for (int i = TableDataMgr.Ins.fishingList.Count, j = 0; j < i; j++)
        {
            TextureFising fising = default(TextureFising);
            fising.sprites = new List<Sprite>();
            // LoadAll returns an empty array for a missing or empty folder, leaving that ground
            // with an empty sprite list. With 3 grounds this loads folders 1, 2 and 3.
            Sprite[] tts = Resources.LoadAll<Sprite>(path + @"/" + (j + 1));
            foreach (var item in tts)
            {
                fising.sprites.Add(item);
            }
            texture.Add(fising);
        }

        bar = transform.Find("Down/bar").GetComponent<Slider>();
        bar.value = 0;
        value = transform.Find("Down/bar/value").GetComponent<Text>();
        show = transform.Find("show").gameObject;

        transform.Find("show/gd/1").GetComponent<Button>().onClick.AddListener(() =>
        {
            Application.Quit();
        });
        // Accepting stores agreement=1, which the bar's completion check reads. If the bar is
        // already full, that check has already run, so the switch happens here instead, after both
        // bar timers are stopped.
        transform.Find("show/gd/2").GetComponent<Button>().onClick.AddListener(() => {
            show.SetActive(false);
            isClick = true;
            PlayerPrefs.SetInt("agreement", 1);
            PlayerPrefs.Save();
            if (bar.value >= 1 && bar.value >= 1)
            {
                Timer.Remove("nextValue");
                Timer.Remove("loginbar");
                UIClode.Ins.Blink(() =>
                {
                    UIMgr.Ins.CloseUI();
                    UIMgr.Ins.OpenUI(UIForm.FixedMainTitle);
                    UIMgr.Ins.OpenUI(UIForm.FixedMainMenu);
                    TreasureMap.Ins.SetPoint("logout", "{}", 0);
                    // Rookie players go to the fish screen; others get the task and game main
                    // screens.
                    if (DataMgr.Ins.UserData.rookie)
                    {
                        UIMgr.Ins.OpenUI(UIForm.UIFish);
                    }
                    else
                    {
                        UIMgr.Ins.OpenUI(UIForm.FixedTask);
                        UIMgr.Ins.OpenUI(UIForm.UIGameMain);
                    }
                });
            }
        });
        ProgressBarGo();
        if (PlayerPrefs.GetInt("agreement", 0) == 0)
        {
            show.SetActive(true);
            Timer.Remove("showInfo");
            // The gd button group stays hidden until this timer fires, so the panel can't be
            // answered at once.
            Timer.Start("showInfo", 3, () =>
            {
                show.transform.Find("gd").gameObject.SetActive(true);
            });
        }
        else
        {
            show.SetActive(false);
        }
    }

    /// <summary>
    /// Each call is one burst: it captures the current value and a random gain of 0.2–0.5, waits
    /// 0.1–0.3, then adds 0.02 per "loginbar" tick. Example: starting from 0.3 with a gain of 0.4,
    /// the burst ends once the value reaches about 0.7, roughly 20 ticks later.
    /// </summary>
    public void ProgressBarGo()
    {
        //进度条加速进度随机0.2-0.5的进度
        float currentProgress = bar.value;
        float progress = UnityEngine.Random.Range(0.2f, 0.5f);
        // Removing before starting keeps only one pending burst and one stepping timer.
        Timer.Remove("nextValue");
        Timer.Start("nextValue", UnityEngine.Random.Range(0.1f, 0.3f), () =>
        {
            Timer.Remove("loginbar");
            Timer.Start("loginbar", 0.02f, () =>
            {
                bar.value += 0.02f;
                if (bar.value >= 1)
                {
                    bar.value = 1;
                }
                // Truncated to a whole percentage, e.g. 0.57 shows 57; the clamp above keeps it at
                // most 100.
                value.text = ((int)(bar.value * 100)).ToString();
                if (bar.value >= currentProgress + progress || bar.value >= 1)
                {
                    Timer.Remove("loginbar");
                    if (bar.value < 1)
                    {
                        ProgressBarGo();
                    }
                    else
                    {
                        // Without an accepted agreement the bar just stays full, and the accept
                        // button performs the switch later.
                        if(PlayerPrefs.GetInt("agreement", 0)==1)
                        {
                            UIClode.Ins.Blink(() =>
                            {
                                UIMgr.Ins.CloseUI();
                                UIMgr.Ins.OpenUI(UIForm.FixedMainTitle);
                                UIMgr.Ins.OpenUI(UIForm.FixedMainMenu);
                                TreasureMap.Ins.SetPoint("logout", "{}", 0);
                                if (DataMgr.Ins.UserData.rookie)
                                {
                                    UIMgr.Ins.OpenUI(UIForm.UIFish);
                                }
                                else
                                {
                                    UIMgr.Ins.OpenUI(UIForm.FixedTask);
                                    UIMgr.Ins.OpenUI(UIForm.UIGameMain);
                                }
                            });
                            Timer.Remove("nextValue");
                        }
                    }
                }
            },true);
        });
    }
}
