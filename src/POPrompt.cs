/*
 * Shows the static sprite show as a floating prompt over the info background. A repeating
 * 0.01-second timer lowers both alphas by 0.02 and moves the icon up each tick, closing the panel
 * after about 50 ticks.
 */
using UnityEngine.UI;
using UnityEngine;

public class POPrompt :UIBase
{
    public static Sprite show;

    private Image icon;
    private Image gd;

    public override void OnEnter()
    {
        base.OnEnter();
        icon.sprite = show;
        icon.SetNativeSize();

        gd.color = Color.white;
        icon.color = Color.white;
        icon.transform.position = gd.transform.position;

        // Removes any earlier timer with this name, so re-entering restarts the fade instead of
        // stacking a second one.
        Timer.Remove("Prompt");
        Timer.Start("Prompt", 0.01f, () =>
        {

            gd.color -= Color.black * 0.02f;
            icon.color -= Color.black * 0.02f;
            icon.transform.Translate(Vector3.up * 0.02f, Space.Self);

            if (gd.color.a <= 0)
            {
                Timer.Remove("Prompt");
                UIMgr.Ins.CloseUI();
            }

        },true);
    }
    public override void OnExit()
    {
        base.OnExit();
    }
    public override void OnInti()
    {
        base.OnInti();
        icon = transform.Find("info/icon").GetComponent<Image>();
        gd = transform.Find("info").GetComponent<Image>();
        icon.transform.position = gd.transform.position;
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnResume()
    {
        base.OnResume();
    }
}
