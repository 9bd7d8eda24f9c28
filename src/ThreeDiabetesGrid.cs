/*
 * A single board cell, holding at most one item and a frame shown while chosen; clicking an
 * unchosen cell passes it to chooseGrid. To refill, the cell pulls the item from the first cell in
 * callList (same y, higher x) that has one and isn't mid-move, or else spawns a new item at spawn
 * point y. After the 0.2 s slide, detectionGround is called with this cell.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 格子
/// </summary>
public class ThreeDiabetesGrid : MonoBehaviour
{

    public UnityAction<ThreeDiabetesGrid> chooseGrid;
    public ThreeDiabetesItem Item { get { return item; }set { item = value; } }

    /// <summary>
    /// Setting this also toggles the frame, so Init must find fram before the first assignment.
    /// </summary>
    public bool Choose { get { return choose; } set { fram.SetActive(value); choose = value; } }

    public System.Func<ThreeDiabetesGrid, bool> detectionGround;

    public int x;
    public int y;

    ThreeDiabetesItem item;
    Button cBtn;

    GameObject fram;
    bool choose;

    public List<ThreeDiabetesGrid> callList;
    public bool beCall;

    public void Init( int x,int y)
    {
        callList = new List<ThreeDiabetesGrid>();
        fram = transform.Find("fram").gameObject;
        Choose = false;
        cBtn = transform.GetComponent<Button>();
        cBtn.onClick.AddListener(OnClick);
        this.x = x;
        this.y = y;

        CreatItem();
    }

    public void OnClick()
    {
        if (!Choose)
        {
            chooseGrid(this);
        }
    }

    public void CreatItem()
    {
        GameObject go = Instantiate(UIBoard.item, transform, false);
        go.SetActive(true);
        go.name = gameObject.name;
        go.transform.localPosition = Vector3.zero;
        Item = go.GetComponent<ThreeDiabetesItem>();
        Item.Init();
    }

    public void CreatNewItem()
    {
        GameObject go = Instantiate(UIBoard.item, UIBoard.creat[y], false);
        go.SetActive(true);
        go.transform.localPosition = Vector3.zero;
        go.transform.SetParent(transform);
        Item = go.GetComponent<ThreeDiabetesItem>();
        Item.Init();
        // Passes itself with del false, so the new item is kept and just slides from the spawn
        // point into this cell.
        CallChildBack(this, false);
    }

    public void InitCallList(int row)
    {
        for (int i = x + 1; i < row; i++)
        {
            callList.Add(UIBoard.gridList[i][y]);
        }
    }

    public void CallOutNotNull()
    {
        foreach (var item in callList)
        {
            if (item.Item != null && !item.beCall)
            {
                CallChildBack(item);
                return;
            }
        }
        CreatNewItem();
    }

    public void CallChildBack(ThreeDiabetesGrid gd, bool del = true)
    {
        // beCall marks the source as busy until its item finishes sliding, so CallOutNotNull skips
        // it meanwhile.
        gd.beCall = true;
        Item = gd.Item;
        if (del)
        {
            gd.Item = null;
        }
        Item.transform.SetParent(transform);

        Item.transform.DOLocalMove(Vector3.zero, 0.2f).OnComplete(() =>
        {
            gd.beCall = false;
            detectionGround(this);
        });
    }
}
