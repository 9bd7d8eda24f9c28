/*
 * Shows the i-th sprite of a named set from ResMgr on this object's Image, resized to the sprite's
 * native size.
 */
using UnityEngine;
using UnityEngine.UI;
public class ImgNumCtrl : MonoBehaviour
{
    private Image img;

    private Image Img
	{
        get
        {
            if(img == null)
            {
                img = GetComponent<Image>();
            }
            return img;
        }
    }

    void Start()
    {

    }

    public void SetNumber(int i,string name)
    {
        Sprite[] sp = ResMgr.Ins.GetNumberImgs(name);
        // A missing set is skipped silently; an index past its end is logged and leaves the
        // current sprite.
        if(sp != null)
        {
            if(i < sp.Length)
            {
                Img.sprite = sp[i];
                Img.SetNativeSize();
            }
            else
            {
                Log.E("未找到", name + i);
            }
        }
    }
}
