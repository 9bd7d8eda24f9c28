/*
 * Manages UI panels as a singleton. Init reads a table mapping each form to a prefab, layer and
 * fixed type; panels are instantiated on first open and cached. Opened windows form a stack, the
 * two popup layers form lists with the last entry on top, and fixed panels are shown or hidden to
 * match the top window. CloseUI closes the topmost item, POPUP_2 first, then POPUP_1, then
 * windows, and re-enters whatever it uncovers. Init must run before any other call, since it
 * creates the collections and finds the layer roots.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class UIMgr
{
    private static UIMgr _instance;
    public UIMgr()
    {

    }
    public static UIMgr Ins {
        get
        {
            if (_instance == null)
            {
                _instance = new UIMgr();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Form table from ParseUIPanelTypeText: prefab path, layer and fixed type per form.
    /// </summary>
    private Dictionary<UIForm, UIFormClass> dic_UIFrom;

    /// <summary>
    /// Panels already instantiated, so each form is created once and reused.
    /// </summary>
    private Dictionary<UIForm, UIBase> dic_UIBase;

    /// <summary>
    /// Window stack; its bottom window is never popped by CloseUI or CloseAll.
    /// </summary>
    private Stack<UIBase> stack_MainUI;

    //弹窗栈
    public List<UIBase> list_PopUI_1;
    //弹窗栈
    public List<UIBase> list_PopUI_2;
    //固定UI
    public List<UIBase> list_FixedUI;


    private Transform canvasTransform;
    public static RectTransform mianCanvas;
    private Transform WINDOW;
    private Transform FIXED;
    private Transform POPUP_1;
    private Transform POPUP_2;
    public static Vector2 canvasSize;
    public void Init()
    {

        dic_UIFrom = new Dictionary<UIForm, UIFormClass>();
        dic_UIBase = new Dictionary<UIForm, UIBase>();

        list_PopUI_1 = new List<UIBase>();
        list_PopUI_2 = new List<UIBase>();
        list_FixedUI = new List<UIBase>();
        stack_MainUI = new Stack<UIBase>();

        // Expects a GameObject named Canvas with children WINDOW, FIXED, POPUP_1 and POPUP_2.
        canvasTransform = GameObject.Find("Canvas").transform;
        mianCanvas = canvasTransform.GetComponent<RectTransform>();
        WINDOW = canvasTransform.Find("WINDOW").transform;
        FIXED = canvasTransform.Find("FIXED").transform;
        POPUP_1 = canvasTransform.Find("POPUP_1").transform;
        POPUP_2 = canvasTransform.Find("POPUP_2").transform;

        ParseUIPanelTypeText();
        canvasSize = mianCanvas.sizeDelta;
        isLogin = true;
    }
    public void Remove()
    {
        dic_UIFrom.Clear();
        dic_UIBase.Clear();

        list_PopUI_1.Clear();
        list_PopUI_2.Clear();
        list_FixedUI.Clear();
        stack_MainUI.Clear();
    }



    /// <summary>
    /// Records are split on '|' and fields on ',': form name, UIType and FixedType. A record
    /// "X,WINDOW,TOP" maps form X to prefab "Prefab/X". Each field must name an enum value and each
    /// form must appear only once, since Enum.Parse and Dictionary.Add throw otherwise; this
    /// includes any empty record left by a trailing separator.
    /// </summary>
    private void ParseUIPanelTypeText()
    {
        string filePath = "table/UIForm";
        TextAsset textAsset = (TextAsset)Resources.Load(filePath);
        string str = textAsset.text;
        string[] strArray = str.Split('|');

        for (int i = 0; i < strArray.Length; i++)
        {
            string[] tArray = strArray[i].Split(',');
            UIForm uiForm = (UIForm)System.Enum.Parse(typeof(UIForm), tArray[0]);
            string str_path = "Prefab/" + tArray[0];
            UIType uiType_ = (UIType)System.Enum.Parse(typeof(UIType), tArray[1]);
            FixedType fixedType_ = (FixedType)System.Enum.Parse(typeof(FixedType), tArray[2]);
            UIFormClass UIFormClass_ = new UIFormClass
            {
                Path = str_path,
                uiType = uiType_,
                fixedType = fixedType_
            };
            dic_UIFrom.Add(uiForm, UIFormClass_);
        }


    }

    /// <summary>
    /// Returns the cached panel, or instantiates the prefab under its layer's root, copies the
    /// table values onto its UIBase, runs OnInti and caches it. A prefab without UIBase is logged
    /// and yields null. FIXED panels are also added to list_FixedUI so FixedUI can toggle them.
    /// </summary>
    private UIBase GetPanel(UIForm panelType)
    {
        UIBase UIBase_;
        dic_UIBase.TryGetValue(panelType, out UIBase_);

        if (UIBase_ == null)
        {
            UIFormClass uiclass;
            dic_UIFrom.TryGetValue(panelType, out uiclass);

            GameObject UIGame = Object.Instantiate(Resources.Load<GameObject>(uiclass.Path));
            switch (uiclass.uiType)
            {
                case UIType.WINDOW:
                    // Passing false keeps the prefab's local layout instead of preserving its
                    // world position.
                    UIGame.transform.SetParent(WINDOW, false);
                    break;
                case UIType.FIXED:
                    UIGame.transform.SetParent(FIXED, false);
                    break;
                case UIType.POPUP_1:
                    UIGame.transform.SetParent(POPUP_1, false);
                    break;
                case UIType.POPUP_2:
                    UIGame.transform.SetParent(POPUP_2, false);
                    break;
                default:
                    UIGame.transform.SetParent(canvasTransform, false);
                    break;
            }

            UIBase UIBase = UIGame.GetComponent<UIBase>();
            if (UIBase == null)
            {
                Log.E("未挂载脚本", panelType.ToString());
                return null;
            }

            UIBase.uiForm = panelType;
            UIBase.uiType = uiclass.uiType;
            UIBase.fixedType = uiclass.fixedType;

            UIBase.OnInti();
            dic_UIBase.Add(panelType, UIBase);

            if (uiclass.uiType == UIType.FIXED)
            {
                list_FixedUI.Add(UIBase);
            }
            return UIBase;
        }


        return UIBase_;
    }


    /// <summary>
    /// FIXED panels take no step here, since their visibility follows the top window through
    /// FixedUI.
    /// </summary>
    public void OpenUI(UIForm uIForm)
    {
        UIBase uiBase = GetPanel(uIForm);
        if (uiBase == null)
        {
            Log.W("", null);
            return;
        }

        switch (uiBase.uiType)
        {
            case UIType.WINDOW:
                PushPanel(uiBase);
                break;
            case UIType.POPUP_1:
                PushPanel_POP(uiBase, list_PopUI_1);
                break;
            case UIType.POPUP_2:
                PushPanel_POP(uiBase, list_PopUI_2);
                break;
            case UIType.FIXED:

                break;
            default:

                break;
        }

    }

    /// <summary>
    /// Same as OpenUI, but returns the panel cast to T. The cast throws if the panel is not a T,
    /// and a missing panel comes back as null.
    /// </summary>
    public T OpenUI<T>(UIForm uiForm) where T : UIBase
    {


        UIBase uiBase = GetPanel(uiForm);

        if (uiBase == null)
        {
            Log.W("", null);

            return (T)uiBase;
        }
        uiBase.uiForm = uiForm;

        switch (uiBase.uiType)
        {
            case UIType.WINDOW:
                PushPanel(uiBase);

                break;
            case UIType.POPUP_1:
                PushPanel_POP(uiBase, list_PopUI_1);
                break;
            case UIType.POPUP_2:
                PushPanel_POP(uiBase, list_PopUI_2);
                break;
            default:
                break;
        }

        return (T)uiBase;
    }

    /// <summary>
    /// Exits the current top window before entering the new one, then applies the new window's
    /// fixed type.
    /// </summary>
    private void PushPanel(UIBase panel)
    {
        if (stack_MainUI.Count > 0)
        {
            stack_MainUI.Peek().OnExit();

        }

        panel.OnEnter();
        stack_MainUI.Push(panel);
        FixedUI(panel.fixedType);
    }

    private void PushPanel_POP(UIBase panel, List<UIBase> list_PopUI)
    {
        if (list_PopUI.Count > 0)
        {
            // If the panel is already on top, it is exited here and entered again below.
            list_PopUI[list_PopUI.Count - 1].OnExit();
        }

        // A popup opened again while in the list moves to the top instead of standing there twice.
        list_PopUI.Remove(panel);
        panel.OnEnter();
        list_PopUI.Add(panel);
    }

    /// <summary>
    /// Layers are drained in the same order CloseUI serves them, so each loop closes only from its
    /// own layer. The bottom window stays open.
    /// </summary>
    public void CloseAll()
    {

        while (list_PopUI_2.Count != 0)
        {
            CloseUI();
        }

        while (list_PopUI_1.Count != 0)
        {
            CloseUI();
        }
        while (stack_MainUI.Count > 1)
        {
            CloseUI();
        }
    }

    public void CloseUI()
    {

        if (list_PopUI_2.Count > 0)
        {
            int index = list_PopUI_2.Count - 1;

            list_PopUI_2[index].OnExit();
            list_PopUI_2.RemoveAt(index);
            if (list_PopUI_2.Count > 0)
            {
                list_PopUI_2[list_PopUI_2.Count - 1].OnEnter();

            }
        }
        else if (list_PopUI_1.Count > 0)
        {
            int index2 = list_PopUI_1.Count - 1;
            list_PopUI_1[index2].OnExit();

            list_PopUI_1.RemoveAt(index2);
            if (list_PopUI_1.Count > 0)
            {
                list_PopUI_1[list_PopUI_1.Count - 1].OnEnter();

            }
        }
        else if (stack_MainUI.Count > 1)
        {
            // With no popups and a single window, nothing is closed.
            PopPanel();
        }

    }



    /// <summary>
    /// ALL shows every fixed panel, NULL hides every one, and TOP or DOWN shows only panels of that
    /// type. Panels whose own type is ALL are then entered in every case. For example, with TOP, a
    /// TOP bar is shown, a DOWN bar is hidden, and an ALL bar is exited and then entered again.
    /// </summary>
    public void FixedUI(FixedType fixedType)
    {
        foreach (var item in list_FixedUI)
        {
            switch (fixedType)
            {
                case FixedType.ALL:
                    item.OnEnter();
                    break;
                case FixedType.NULL:
                    item.OnExit();
                    break;
                case FixedType.TOP:
                    if (item.fixedType == FixedType.TOP)
                    {
                        item.OnEnter();
                    }
                    else
                    {
                        item.OnExit();
                    }
                    break;
                case FixedType.DOWN:
                    if (item.fixedType == FixedType.DOWN)
                    {
                        item.OnEnter();
                    }
                    else
                    {
                        item.OnExit();
                    }
                    break;
                default:
                    break;
            }

            if (item.fixedType == FixedType.ALL)
            {
                item.OnEnter();
            }
        }

    }

    private void PopPanel()
    {
        if (stack_MainUI.Count <= 1)
            return;
        UIBase panel = stack_MainUI.Pop();
        panel.OnExit();

        if (stack_MainUI.Count == 0) { return; }


        // The uncovered window is entered and its fixed type reapplied.
        UIBase popTop = stack_MainUI.Peek();
        popTop.OnEnter();
        FixedUI(popTop.fixedType);
    }

    /// <summary>
    /// 弹窗消息
    /// </summary>
    public void Tips(string msg, bool isNotClose = false)
    {
        // Opens the shared POPTips popup with a single close button and no callback.
        OpenUI<POPMsg>(UIForm.POPTips).SetTips(msg, TipsType.MsgBtn1, null, null, "关 闭", "", isNotClose);
    }

    public void TipsBtn1(string msg, System.Action action = null,string btnName = "确定",bool isNotClose = false)
    {
        OpenUI<POPMsg>(UIForm.POPTips).SetTips(msg, TipsType.MsgBtn1, action, null, btnName, "", isNotClose);
    }

    /// <summary>
    /// 弹窗消息
    /// </summary>
    public void TipsBtn2(string msg, string btnName_right, System.Action action_right = null, string btnName_left = "取消", System.Action action_left = null, bool isNotClose = false)
    {
        // The right button runs action_right and the left button runs action_left.
        OpenUI<POPMsg>(UIForm.POPTips).SetTips(msg, TipsType.MsgBtn2, action_right, action_left, btnName_right, btnName_left, isNotClose);
    }

    /// <summary>
    /// Set to true by Init.
    /// </summary>
    public bool isLogin;
}
