/*
 * A reusable message dialog: SetTips sets the text and wires the one or two buttons for the chosen
 * TipsType, then SetPanle shows the matching button group and relayouts the window. Every close
 * route goes through CloseUI, which does nothing while isNotClose is set. OnExit runs any pending
 * closeAction once, so a two-button dialog dismissed by the mask still runs its left action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class POPMsg : UIBase
{


    /// <summary>
    /// When true, CloseUI leaves the dialog open, so neither the buttons nor the mask can close it.
    /// </summary>
    bool isNotClose = false;

    RectTransform win; 
    Text txt_msg;

    GameObject obj_msg;

    //一个选项（确认）
    GameObject obj_btn1;
    //两个选项（确认， 取消）
    GameObject obj_btn2;

    Button btn1;//确定按钮

    Button btn2_1;//取消按钮

    Button btn2_2;//确定按钮
    Button btn_maskClose;

    Text btn1_name;

    Text btn2_1_name;

    Text btn2_2_name;

    Image img_btn1;

    bool isTimer;

    float timerTime;

    string timerBtnName;

    AudioTool selfAudio;

    /// <summary>
    /// Run once by OnExit; the two buttons clear it before closing, so it fires only on other close
    /// routes.
    /// </summary>
    System.Action closeAction;



    public override void OnInti()
    {
        selfAudio = transform.GetComponent<AudioTool>();

        win = transform.Find("Win").GetComponent<RectTransform>();
        
        btn_maskClose = transform.Find("btn_close").GetComponent<Button>();
        btn_maskClose.onClick.AddListener(() => {
            CloseUI();
        });

        obj_msg = transform.Find("Win/Msg").gameObject;
        txt_msg = transform.Find("Win/Msg/txt_msg").GetComponent<Text>();

        obj_btn1 = transform.Find("Win/btn_1").gameObject;
        btn1 = transform.Find("Win/btn_1/btn").GetComponent<Button>();
        img_btn1 = transform.Find("Win/btn_1/btn").GetComponent<Image>();
        btn1_name = transform.Find("Win/btn_1/btn/Text").GetComponent<Text>();

        obj_btn2 = transform.Find("Win/btn_2").gameObject;
        btn2_1 = transform.Find("Win/btn_2/btn1").GetComponent<Button>();
        btn2_2 = transform.Find("Win/btn_2/btn2").GetComponent<Button>();
        btn2_1_name = transform.Find("Win/btn_2/btn1/Text").GetComponent<Text>();
        btn2_2_name = transform.Find("Win/btn_2/btn2/Text").GetComponent<Text>();
    }


    public override void OnEnter()
    {
        base.OnEnter();
        selfAudio.audioS.Play();
    }
    //设置提示
    public void SetTips(string msg, TipsType tipsType, Action action_right,Action action_left,string btn_name_right = "确定", string btn_name_left = "取消",bool isOn = false)
    {
        // isOn is stored on every call, so a later SetTips without it makes the dialog closable
        // again.
        isNotClose = isOn;
        txt_msg.text = msg;



        switch (tipsType)
        {
            // SetPanle shows obj_btn1 only for MsgBtn1, so a plain message shows no button and
            // this handler takes effect only if btn1 is shown.
            case TipsType.Msg:
                btn1.onClick.RemoveAllListeners();
                btn1.onClick.AddListener(CloseUI);

                break;
            case TipsType.MsgBtn1:
                btn1.onClick.RemoveAllListeners();
                if (action_right == null)
                {
                    btn1.onClick.AddListener(CloseUI);
                }
                else
                {
                    // CloseUI runs first, then action_right; with isNotClose set the dialog stays
                    // open, but the action still runs.
                    btn1.onClick.AddListener(() => {
                        CloseUI();
                        action_right();
                    });
                }
                btn1_name.text = btn_name_right;
                break;
            case TipsType.MsgBtn2:
                btn2_1.onClick.RemoveAllListeners();
                btn2_2.onClick.RemoveAllListeners();
                if (action_left == null)
                {
                    btn2_1.onClick.AddListener(CloseUI);
                }
                else
                {
                    // Clears closeAction before closing, so OnExit does not run action_left a
                    // second time.
                    btn2_1.onClick.AddListener(() => {
                        closeAction = null;
                        CloseUI();
                        action_left();
                    });
                }
                btn2_1_name.text = btn_name_left;
                btn2_2_name.text = btn_name_right;
                // The right button runs its action before closing; closeAction is cleared first so
                // that OnExit does not run action_left as well.
                btn2_2.onClick.AddListener(() => {
                    closeAction = null;
                    action_right?.Invoke();
                    CloseUI();
                });
                // Closing by any route other than the two buttons, such as the mask, runs
                // action_left through OnExit. This is set even when action_left is
                // null.
                closeAction = action_left;
                break;
        }

        SetPanle(tipsType);
    }


    void SetPanle(TipsType tipsType)
    {
        // The message body is shown only for the three Msg types; the other types keep just their
        // button group.
        obj_msg.SetActive(tipsType == TipsType.Msg || tipsType == TipsType.MsgBtn1 || tipsType == TipsType.MsgBtn2);

        switch (tipsType)
        {
            case TipsType.Msg:
            case TipsType.MsgBtn1:
            case TipsType.MsgBtn2:
                obj_btn1.SetActive(tipsType == TipsType.MsgBtn1);
                obj_btn2.SetActive(tipsType == TipsType.MsgBtn2);
                break;
            // Phone, Input, InputPoint and Sgin all show the single-button group and hide the
            // pair; any other type hides both.
            case TipsType.Phone:
                obj_btn1.SetActive(true);
                obj_btn2.SetActive(false);
                break;
            case TipsType.Input:
                obj_btn1.SetActive(true);
                obj_btn2.SetActive(false);
                break;
            case TipsType.InputPoint:
                obj_btn1.SetActive(true);
                obj_btn2.SetActive(false);
                break;
            case TipsType.Sgin:
                obj_btn1.SetActive(true);
                obj_btn2.SetActive(false);
                break;
            default:
                obj_btn1.SetActive(false);
                obj_btn2.SetActive(false);
                break;
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(win);
        LayoutRebuilder.ForceRebuildLayoutImmediate(win);     //重建两次方式生成win适应
    }




    //关闭
    void CloseUI()
    {
        Log.L("CloseUI-----------");
        if (!isNotClose)
        {
            UIMgr.Ins.CloseUI();
        }
    }
    public override void OnExit()
    {
        base.OnExit();


        // Restores centred text on exit, so an alignment change made while shown does not carry
        // over to the next message.
        txt_msg.alignment = TextAnchor.MiddleCenter;

        // Nulled after running, so the same action cannot fire on a later close.
        if (closeAction != null)
        {
            closeAction();
            closeAction = null;
        }
    }


}
