/*
 * Drives one activity card: Init fills it from the activity table, and the m_Type setter switches
 * between locked, ready and running displays. Pressing the activation button plays a reward video
 * whose callback records the start time under the object's name, then starts a countdown coroutine
 * for the table duration. The countdown pauses while the fishing ground timer is off, and at zero
 * the card closes and drops its record, so the activity can be activated again.
 */
using SELVERA_C.FishingGroundMode;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SELVERA_C.CyraRix.Other
{
    public class UIActivGrid : MonoBehaviour
    {
        Image icon;
        Text m_name;
        Text info_Top;
        Text countdown;
        Text info_Down;
        Button btn_jihuo;
        GameObject btn_onWay;
        GameObject clock;

        /// <summary>
        /// Row for this card's id; RefTimer and RefType read its unlock level, so Init must run
        /// before them.
        /// </summary>
        Dictionary<string, object> table;

        ActiveState m_type;

        /// <summary>
        /// Hours, minutes and seconds of the remaining time, recomputed each second from time,
        /// which counts seconds down.
        /// </summary>
        int Shi;
        int Fen;
        int miao;
        float time;

        public ActiveState m_Type
        {
            get
            {
                return m_type;
            }

            set
            {
                m_type = value;
                btn_jihuo.gameObject.SetActive(value == ActiveState.Close);
                clock.gameObject.SetActive(value == ActiveState.Clock);
                btn_onWay.SetActive(value == ActiveState.Open);
                countdown.gameObject.SetActive(value == ActiveState.Open);
                // The running countdown takes the slot of the duration text, so one hides the
                // other.
                info_Top.gameObject.SetActive(!(value == ActiveState.Open));

                if (value == ActiveState.Close)
                {
                    // Closing stops the countdown and forgets the activation, letting JihuoOnClick
                    // offer the video again.
                    StopCoroutine("TimeEnumerator");

                    if (DataMgr.Ins.UserData.activeList.ContainsKey(gameObject.name))
                    {
                        DataMgr.Ins.UserData.activeList.Remove(gameObject.name);
                    }
                }
                else if (value == ActiveState.Open)
                {
                    // Stopped first so that re-entering Open never leaves two countdowns each
                    // taking a second off time.
                    StopCoroutine("TimeEnumerator");
                    StartCoroutine("TimeEnumerator");
                }
            }
        }

        void Awake()
        {
            icon = transform.Find("ground/icon").GetComponent<Image>();
            m_name = transform.Find("ground/name").GetComponent<Text>();
            info_Top = transform.Find("ground/info/t/value").GetComponent<Text>();
            countdown = transform.Find("ground/info/t/countdown").GetComponent<Text>();
            info_Down = transform.Find("ground/info/d/value").GetComponent<Text>();
            btn_jihuo = transform.Find("ground/button/jihuo").GetComponent<Button>();
            btn_onWay = transform.Find("ground/button/onWay").gameObject;
            clock = transform.Find("ground/button/clock").gameObject;

            btn_jihuo.onClick.AddListener(JihuoOnClick);
        }
        
        public void Init(int id)
        {
            table = TableDataMgr.Ins.GetActiveData(id);

            clock.transform.Find("info").GetComponent<Text>().text = string.Format("渔场{0}级可使用", table["unlock"].ToString());
            m_name.text = table["name"].ToString();
            info_Down.text = table["increase"].ToString() + "%";
            // The table duration is in seconds; 1800 shows as 30Min, and integer division drops
            // leftover seconds.
            info_Top.text = ((int)table["time"] / 60) + "Min";
            //获取icon
            icon.sprite = Resources.Load<Sprite>("Res/" + table["img"].ToString());
        }

        public void JihuoOnClick()
        {
            // An already active activity ignores the click, so a second video cannot add a
            // duplicate key.
            if (!DataMgr.Ins.UserData.activeList.ContainsKey(gameObject.name))
            {
                CSJMgrAndroid.ins.ShowAd(VideoType.Reward, JihuoRef);
            }
        }

        public void JihuoRef()
        {
            // 获取当前时间
            TimeSpan timeSpan = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);
             //传入一个时间，来激活钓活动
            DataMgr.Ins.UserData.activeList.Add(gameObject.name, (int)Convert.ToInt64(timeSpan.TotalSeconds));
            // A fresh activation always starts with the full duration from the table row whose key
            // is this object's name.
            RefTimer((int)TableDataMgr.Ins.fishActiveList[int.Parse(gameObject.name)]["time"]);

            AchievementMgr.Ins.updatePro(TaskAchievType.YuLeYiXia, 1);
            TaskMgr.Ins.updatePro(TaskAchievType.YuLeYiXia, 1);
        }

        IEnumerator TimeEnumerator()
        {
            while (time >= 0)
            {
                // While the ground timer is off, the loop waits one frame at a time without
                // decrementing.
                if (UIFishingGround.startTimer)
                {
                    // For time 3725 this gives 1, 2 and 5, displayed as 01:02:05.
                    Shi = (int)time / 3600;
                    Fen = ((int)time % 3600) / 60;
                    miao = (int)time % 60;

                    countdown.text = string.Format("{0:D2}:{1:D2}:{2:D2}", Shi, Fen, miao);

                    yield return new WaitForSeconds(1);
                    time -= 1;
                    if (time <= 0)
                    {
                        // Closing calls StopCoroutine on this very coroutine; break ends the loop
                        // either way.
                        m_Type = ActiveState.Close;break;
                    }
                }
                else
                {
                    yield return null;
                }
            }
        }
        
        public void RefTimer( int residue)
        {
            // A locked card shows the clock and ignores residue, so no countdown starts.
            if ((int)table["unlock"] > DataMgr.Ins.UserData.fisheryLv)
            {
                m_Type = ActiveState.Clock; return;
            }
            // residue is the number of seconds still to count down.
            time = residue;
            m_Type = ActiveState.Open;
        }

        public void RefType()
        {
            if ((int)table["unlock"] > DataMgr.Ins.UserData.fisheryLv)
            {
                m_Type = ActiveState.Clock; return;
            }
            // Unlocked but not running: the activation button and the duration text are shown.
            m_Type = ActiveState.Close;
        }
    }
}
