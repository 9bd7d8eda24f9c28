/*
 * Shows the player's fish as a scrollable bag of cells and closes it from either the close button
 * or the dark mask. On each entry, InitBagView walks the user's fish map, creates one cell per
 * fish key the first time that key appears and keeps it in the static bagGridMap, then
 * re-initialises every listed cell with its key. Exiting clears the handbook and timer flags and,
 * if inFishing was set, runs backDo once and resets the flag.
 */
using SELVERA_C.CyraRix.Other;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 背包界面的逻辑类，负责控制背包UI的显示与关闭
/// </summary>
public class UIBag : UIBase
{
    /// <summary>
    /// 标记是否在背包界面中进行钓鱼等操作
    /// </summary>
    public static bool inFishing = false;

    /// <summary>
    /// Reset to false on every exit of this panel.
    /// </summary>
    public static bool startTimer;

    /// <summary>
    /// Run on exit when inFishing is set, so it must be assigned whenever inFishing is true.
    /// </summary>
    public static UnityAction backDo; 

    /// <summary>
    /// 存储背包中鱼类格子的字典
    /// </summary>
    public static Dictionary<int, UIBagGrid> bagGridMap = new Dictionary<int, UIBagGrid>();

    /// <summary>
    /// 背包格子预制体
    /// </summary>
    private GameObject grid1;

    /// <summary>
    /// 鱼类格子父物体
    /// </summary>
    private Transform parent1;

    /// <summary>
    /// 滚动视图的RectTransform组件
    /// </summary>
    private RectTransform sr;

    /// <summary>
    /// 鱼类区域的内容物体
    /// </summary>
    private GameObject content1;

    /// <summary>
    /// 关闭按钮
    /// </summary>
    private Button close;

    /// <summary>
    /// 黑色遮罩按钮
    /// </summary>
    private Button black;

    /// <summary>
    /// 初始化UI面板，查找子物体并绑定按钮事件
    /// </summary>
    public override void OnInti()
    {
        content1 = transform.Find("content1").gameObject;
        grid1 = transform.Find("content1/scroll/mak/content/itemBag/item").gameObject;
        parent1 = transform.Find("content1/scroll/mak/content/itemBag/list");
        sr = transform.Find("content1/scroll/mak/content").GetComponent<RectTransform>();
        close = transform.Find("close").GetComponent<Button>();
        black = transform.Find("blackMask").GetComponent<Button>();
        // Both the close button and the mask close the UI the same way.
        close.onClick.AddListener(() => { UIMgr.Ins.CloseUI(); });
        black.onClick.AddListener(() => { UIMgr.Ins.CloseUI(); });
    }

    /// <summary>
    /// 界面进入时的初始化逻辑
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        FixedTask.Ins.Hide();
        FishHandBook.look1 = true;
        InitBagView();
        // Forces the content size to update right away so the scroll area fits the cells just
        // added or refreshed.
        LayoutRebuilder.ForceRebuildLayoutImmediate(sr);
    }

    /// <summary>
    /// 界面退出时的清理逻辑
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();
        FishHandBook.look1 = false;
        startTimer = false;
        if (inFishing )
        {
            // The flag is cleared right after the call, so backDo runs once per fishing entry.
            backDo.Invoke();
            inFishing = false;
        }
    }
    /// <summary>
    /// 初始化背包视图，添加鱼类格子
    /// </summary>
    public void InitBagView()
    {
        foreach (var userFish in DataMgr.Ins.UserData.getUserFishMap())
        {
            // Cells are kept in a static map by fish key, so each key gets one instantiated cell
            // and later entries reuse it instead of cloning another.
            if (!bagGridMap.ContainsKey(userFish.Key))
            {
                var obj = Instantiate(grid1, parent1);
                obj.SetActive(true);
                obj.name = userFish.Key.ToString();
                var g = obj.GetComponent<UIBagGrid>();
                bagGridMap.Add(userFish.Key,g);
            }
            // Every listed key is re-initialised, whether its cell is new or reused.
            bagGridMap[userFish.Key].Init(userFish.Key);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(sr);
    }
}
