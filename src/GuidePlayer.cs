/*
 * Runs a guide character as a timed state machine. It starts in LEAVE; the owner's periodic
 * UpdateGuide brings it back after refreshTimeSpand and sends it away after workTimeLong of work.
 * In WAITE_CLICK a click opens a confirm popup: yes requests a reward ad with Working as the
 * callback, and no makes the guide leave.
 */
using UnityEngine;
using UnityEngine.UI;


public class GuidePlayer
{
    private Transform tranform;
    private Vector2 position;
    public enum WorkStatus
    {
        NULL = 0,   //空闲
        WAITE_CLICK,//待广播看广告中
        WATCHING,   //观看中
        WORKING,    //观看完成
        LEAVE
    }
    private WorkStatus workStatus;

    private long comeTime;

    private long workStartTime;
    /// <summary>
    /// Work length, compared with differences of Tools.ToTimestamp values.
    /// </summary>
    private const long workTimeLong = 60;

    /// <summary>
    /// Starts at 0, so the first UpdateGuide call calls Come at once whenever the current timestamp
    /// exceeds refreshTimeSpand.
    /// </summary>
    private long leaveTime;
    private const long refreshTimeSpand = 120;

    private Transform imgTsf;
    private Transform maopapTsf;

    private Transform popTransform;
    private bool isPop;

	public GuidePlayer(Transform tranform, Transform popTransform)
	{
        this.tranform = tranform;
        this.popTransform = popTransform;
        imgTsf = this.tranform.Find("img");
        maopapTsf = this.tranform.Find("maopao");
        position = (Vector2)tranform.GetComponent<RectTransform>().localPosition;
        workStatus = WorkStatus.LEAVE;
        workStartTime = 0;
        imgTsf.gameObject.SetActive(false);
        maopapTsf.gameObject.SetActive(false);
        comeTime = Tools.ToTimestamp(System.DateTime.Now);
        isPop = false;
        this.tranform.GetComponent<Button>().onClick.AddListener(OnClick);

        this.popTransform.Find("beijing/button_yes").GetComponent<Button>().onClick.AddListener(OnYes);
        this.popTransform.Find("beijing/button_no").GetComponent<Button>().onClick.AddListener(OnNo);
    }

    public void Come()
    {
        var nowTime = Tools.ToTimestamp(System.DateTime.Now);

        workStatus = WorkStatus.WAITE_CLICK;
        imgTsf.gameObject.SetActive(true);
        maopapTsf.gameObject.SetActive(true);

        comeTime = nowTime;
    }

    public void Leave()
    {
        var curTime = Tools.ToTimestamp(System.DateTime.Now);
        leaveTime = curTime;

        workStatus = WorkStatus.LEAVE;
        imgTsf.gameObject.SetActive(false);
        maopapTsf.gameObject.SetActive(false);
    }

    public void UpdateGuide()
    {
        var curTime = Tools.ToTimestamp(System.DateTime.Now);

        if (workStatus == WorkStatus.WORKING && curTime - workStartTime > workTimeLong)
        {
            Leave();
        }


        if (workStatus == WorkStatus.LEAVE && curTime - leaveTime > refreshTimeSpand)
        {
            Come();
        }
    }

    public void OnClick()
    {
        // isPop keeps a second click from reopening a popup that is already open.
        if (workStatus == WorkStatus.WAITE_CLICK && !isPop)
        {
            popTransform.gameObject.SetActive(true);
            isPop = true;
        }
    }



    public void OnYes()
    {
        // The point is recorded on every yes press, before the state check.
        TreasureMap.Ins.SetPoint(Const.MAIDIAN_MAIN_ADV, "{}", 0);
        if (workStatus == WorkStatus.WAITE_CLICK && isPop)
        {
            // Only a true return moves the guide to WATCHING; otherwise it stays in WAITE_CLICK
            // and can be clicked again. Either way the popup closes below.
            bool ret = CSJMgrAndroid.ins.ShowAd(VideoType.Reward, Working);
            if (ret)
            {
                workStatus = WorkStatus.WATCHING;
            }
        }
        popTransform.gameObject.SetActive(false);
        isPop = false;
    }


    public void OnNo()
    {
        popTransform.gameObject.SetActive(false);
        isPop = false;
        Leave();
    }


    /// <summary>
    /// Ad callback: hides the bubble and starts the work timer that UpdateGuide checks.
    /// </summary>
    private void Working()
    {
        maopapTsf.gameObject.SetActive(false);
        workStartTime = Tools.ToTimestamp(System.DateTime.Now);
        workStatus = WorkStatus.WORKING;
    }


    public bool isWorking()
    {
        if (workStatus == WorkStatus.WORKING)
            return true;
        return false;
    }

}
