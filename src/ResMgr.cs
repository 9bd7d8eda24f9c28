/*
 * A singleton that keeps sprite caches keyed by name or path and applies them to UI Image
 * components. Init must run before any lookup, because it creates the three dictionaries. Remove
 * empties them without discarding them. A lookup that misses is logged, and the method returns
 * null or leaves the image unchanged. LoadImg falls back to downloading through HttpMgr when a
 * path is not cached.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResMgr
{
    private static ResMgr ins;
    static public ResMgr Ins
    {
        get
        {
            if (ins == null)
            {
                ins = new ResMgr();
            }
            return ins;
        }
    }

    Dictionary<string, Sprite> dic_download;    //下载的头像存储
    Dictionary<string, Sprite> dic_sprit;   //一般图片存储
    Dictionary<string, Sprite[]> dic_number;    //数字图存储

    /// <summary>
    /// Creates empty caches. Calling it again discards anything already cached.
    /// </summary>
    public void Init()
    {
        dic_download = new Dictionary<string, Sprite>();
        dic_sprit = new Dictionary<string, Sprite>();
        dic_number = new Dictionary<string, Sprite[]>();
    }

    /// <summary>
    /// Clears each cache that exists. This is harmless before Init, and the dictionaries stay
    /// usable afterwards.
    /// </summary>
    public void Remove()
    {
        if (dic_download != null)
        {
            dic_download.Clear();
        }
        if (dic_sprit != null)
        {
            dic_sprit.Clear();
        }
        if (dic_number != null)
        {
            dic_number.Clear();
        }
    }

    public T Load<T>(string path) where T : Object
    {
        return Resources.Load<T>(path);
    }

    public T[] LoadAll<T>(string path) where T : Object
    {
        return Resources.LoadAll<T>(path);
    }

    /// <summary>
    /// Logs the missing name with an empty tag and returns null, so callers must handle null.
    /// </summary>
    public Sprite GetSprite(string name)
    {
        if (dic_sprit.ContainsKey(name))
        {
            return dic_sprit[name];
        }
        else
        {
            Log.E("", name);
        }
        return null;
    }

    /// <summary>
    /// On a miss the image keeps its current sprite and only a log entry is written.
    /// </summary>
    public void SetImg(string name, Image img, bool isNativeSize = true)
    {
        if (dic_sprit.ContainsKey(name))
        {
            img.sprite = dic_sprit[name];
            if (isNativeSize)
                img.SetNativeSize();
        }
        else
        {
            Log.E("", name);
        }
    }

    /// <summary>
    /// A cached path is applied at once. Otherwise HttpMgr downloads the image and the callback
    /// sets the sprite later. If the download fails, the image keeps its old sprite.
    /// </summary>
    public void LoadImg(string path, Image img, bool isNativeSize = true)
    {
        if (!dic_download.ContainsKey(path))
        {
            HttpMgr.Ins.LoadImg(path, (Sprite sp) =>
            {
                img.sprite = sp;
                if (isNativeSize)
                    img.SetNativeSize();
            });
        }
        else
        {
            img.sprite = dic_download[path];
        }
        // Runs immediately on whatever sprite the image holds now. For a download, the callback
        // calls SetNativeSize again once the new sprite arrives.
        if (isNativeSize)
            img.SetNativeSize();
    }

    /// <summary>
    /// Returns the cached array itself, or null after logging the name when it is missing.
    /// </summary>
    public Sprite[] GetNumberImgs(string name)
    {
        if (dic_number.ContainsKey(name))
        {
            return dic_number[name];
        }
        Log.E("", name);
        return null;
    }
}
