/*
 * Top bar showing coin and prestige, plus a fish count that refills over time up to 20. OnInti
 * caches the child widgets, wires the buttons and starts a coroutine. The coroutine first credits
 * whole minutes passed since the saved fishTime, then counts down while the count is below 20. The
 * count and timestamp live in DataMgr.Ins.UserData. UpdataFishCount copies the count into both
 * labels and the slider, and the "mask" popup offers a reward video that adds 20.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FixedMainTitle : UIBase
{
    public static FixedMainTitle Ins;

    public GameObject info, btn_return;
    Text timeCount;
    Text fishCount;
    Button addPanel;

    Transform popw;
    Text pop_value;
    Button pop_add;

    public Text txt_yb, txt_qb;
    public Transform obj_jb, jinbi;

    //进度条
    Slider slid;

    int Fen;  //分
    int miao; //秒

    public override void OnInti()
    {
        Ins = this;
        // The return button only closes the current UI.
        btn_return.GetComponent<Button>().onClick.AddListener(UIMgr.Ins.CloseUI);
        timeCount = transform.Find("countdown/time").GetComponent<Text>();
        fishCount = transform.Find("countdown/count").GetComponent<Text>();
        addPanel = transform.Find("countdown/Add").GetComponent<Button>();
        addPanel.onClick.AddListener(() => { ShowPanel(); UpdataFishCount(); });

        slid = transform.Find("countdown").GetComponent<Slider>();

        popw = transform.Find("mask");
        pop_value = popw.Find("gd/top/value").GetComponent<Text>();
        pop_add = popw.Find("gd/add").GetComponent<Button>();
        pop_add.onClick.AddListener(() =>
        {
            // AddFishCount runs as the reward-video callback.
            CSJMgrAndroid.ins.ShowAd(VideoType.Reward, AddFishCount);
        });

        UpdateMsg();
        StartCoroutine(TimeEnumerator());
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Subscribes on each entry, once. Other panels send "UpdateMsg" after spending currency.
        EventMgr.Instance.Remove("UpdateMsg", UpdateMsg);
        EventMgr.Instance.Add("UpdateMsg", UpdateMsg);
        popw.gameObject.SetActive(false);
        UpdataFishCount();
    }

    public override void OnExit()
    {
        popw.gameObject.SetActive(false);
    }

    private void UpdateMsg(object o = null)
    {
        txt_qb.text = DataMgr.Ins.UserData.coin.ToString("N0");
        txt_yb.text = DataMgr.Ins.UserData.prestige.ToString("N0");
    }

    public void ShowPanel()
    {
        transform.Find("mask").gameObject.SetActive(true);
    }

    public void SetTopType(TitleType titleType = TitleType.OnlyTitle)
    {
        if (titleType == TitleType.retuen)
        {
            btn_return.SetActive(true);
            info.SetActive(false);
        }
        else
        {
            btn_return.SetActive(false);
            info.SetActive(true);
        }
    }

    /// <summary>
    /// Seconds left in the current refill countdown. Only the coroutine changes it, and it is not
    /// reset when the countdown pauses at 20.
    /// </summary>
    float time = 60;//秒
    IEnumerator TimeEnumerator()
    {
        long timeL = DataMgr.Ins.UserData.fishTime;
        // Subtracting 621355968000000000 ticks gives ticks since the Unix epoch, and dividing by
        // 10^7 gives seconds. The saved fishTime is subtracted, and the result is divided by 60
        // for whole minutes. Example: 150 s since the save gives 2.
        int timeD = (int)((System.DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L- timeL) / 60;

        // Offline refill only fills up to 20; a count above 20 from an ad is kept.
        if (DataMgr.Ins.UserData.fishNumber < 20) DataMgr.Ins.UserData.fishNumber = DataMgr.Ins.UserData.fishNumber + timeD >= 20 ? 20 : DataMgr.Ins.UserData.fishNumber +timeD;

        while (true)
        {
            if (DataMgr.Ins.UserData.fishNumber < 20)
            {//当值小于20进行倒计时，大于20停止
                // fishTime is rewritten on every pass while the count is below 20. The next
                // launch's offline credit then starts from the last running second.
                DataMgr.Ins.UserData.fishTime = (System.DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L;
                // time never exceeds 60, so Fen is 1 only at 60. Example: 60 shows "01:00" and 5
                // shows "00:05".
                Fen = (int)time % 3600 / 60;
                miao = (int)time % 60;
                timeCount.text = string.Format("{0:D2}:{1:D2}", Fen, miao);
                yield return new WaitForSeconds(1);
                time--;
                // After passing below zero, the countdown restarts at 60 and adds one fish, capped
                // at 20.
                if (time < 0)
                {
                    time = 60;
                    DataMgr.Ins.UserData.fishNumber = DataMgr.Ins.UserData.fishNumber + 1 >=20? 20: DataMgr.Ins.UserData.fishNumber + 1;
                    UpdataFishCount();
                }
            }
            // Yields a frame on each pass so the loop never spins within one frame while the count
            // is 20 or more.
            yield return null;
        }
    }

    public void UpdataFishCount()
    {
        fishCount.text = pop_value.text = DataMgr.Ins.UserData.fishNumber.ToString();
        // The fill is proportional to 20. Example: 10 gives 0.5, and 40 gives 2, which is clamped
        // to 1.
        slid.value = (float)DataMgr.Ins.UserData.fishNumber / 20;
        if (slid.value >= 1)
        {
            slid.value = 1;
        }
    }

    public void AddFishCount()
    {
        // No cap applies here, so 5 becomes 25, and refill stays paused until the count drops
        // below 20.
        DataMgr.Ins.UserData.fishNumber += 20;
        UpdataFishCount();
    }

    public void AddFishOnce()
    {
        // One fish is added only while below 20. Above that the call just refreshes the display.
        if (DataMgr.Ins.UserData.fishNumber < 20) DataMgr.Ins.UserData.fishNumber++;
        UpdataFishCount();
    }

    public void ShowHelp()
    {
        popw.gameObject.SetActive(true);
        UpdataFishCount();
    }
}
