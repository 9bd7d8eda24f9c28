/*
 * Mirrors a Toggle's state in its visuals: on each change it sets text and image colours to their
 * on or off values and crossfades up to two CanvasGroup pairs by alpha.
 */
using UnityEngine;
using UnityEngine.UI;
public class TogCtrl : MonoBehaviour
{
    public UIForm uiForm;
    /// <summary>
    /// 图片
    /// </summary>
    public Image image;
    public Color img_on_color;
    public Color img_off_color;
    /// <summary>
    /// 文字
    /// </summary>
    public Text text;
    public Color text_on_color;
    public Color text_off_color;
    /// <summary>
    /// 图片
    /// </summary>
    public bool isImg;
    public CanvasGroup img_on;
    public CanvasGroup img_off;

    /// <summary>
    /// 图片1
    /// </summary>
    public bool isImg1;
    public CanvasGroup img_on1;
    public CanvasGroup img_off1;

    private void Awake()
    {

    }
    private void Start()
    {
        // The listener only fires on later value changes, so the visuals for the starting state
        // must already be set in the scene.
        GetComponent<Toggle>().onValueChanged.AddListener(Tog);
    }

    private void Tog(bool isOn)
    {
        if (isOn)
        {
            if (text != null)
                text.color = text_on_color;
            if (image != null)
                image.color = img_on_color;
            // Each pair runs only when its flag is set, and then both of its CanvasGroups must be
            // assigned; text and image may be left null.
            if (isImg)
            {
                img_on.alpha = 1;
                img_off.alpha = 0;
            }
            if (isImg1)
            {
                img_on1.alpha = 1;
                img_off1.alpha = 0;
            }
        }
        else
        {
            if (text != null)
                text.color = text_off_color;
            if (image != null)
                image.color = img_off_color;
            if (isImg)
            {
                img_on.alpha = 0;
                img_off.alpha = 1;
            }
            if (isImg1)
            {
                img_on1.alpha = 0;
                img_off1.alpha = 1;
            }
        }
    }
}
