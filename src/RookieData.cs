using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 引导数据, filled in the prefab. The step reached is saved under "rookie_" + name, so a finished
/// guide does not come back.
/// </summary>
[Serializable]
public class RookieData
{
    [Serializable]
    public class Item
    {
        public Transform target;
        public string talk;
        public int up;
        public bool finger;
        public bool circle;
        public bool next;
    }

    public string name;
    public int id;
    public bool isend;
    public List<Item> data;

    public void Init()
    {
        id = PlayerPrefs.GetInt("rookie_" + name, 0);
        isend = id >= data.Count;
    }

    public Item GetCurrentItem()
    {
        return data[id];
    }

    public Item GetLastItem()
    {
        return data[id - 1];
    }

    /// <summary>
    /// Moves to the next step and saves it; true when the guide has ended.
    /// </summary>
    public bool NextItem()
    {
        id++;
        isend = id >= data.Count;
        PlayerPrefs.SetInt("rookie_" + name, id);
        PlayerPrefs.Save();
        return isend;
    }
}
