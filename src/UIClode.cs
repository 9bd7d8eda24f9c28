/*
 * Plays a curtain transition: a background and two side panels close over the screen, a callback
 * runs while it is covered, then they open again and the object hides itself. The instance is
 * created lazily from a prefab, and the open flag sets the direction of every tween, so each Blink
 * sets it false before the first pass.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIClode : MonoBehaviour
{
    private static UIClode ins;

    public static UIClode Ins
    {
        get
        {
            if (ins == null)
            {
                // Created on first use from Resources and parented to the object named Canvas;
                // Awake hides it until Blink runs.
                ins = Instantiate(Resources.Load<GameObject>("Prefab/UIClode"), GameObject.Find("Canvas").transform)
                    .GetComponent<UIClode>();
            }

            return ins;
        }
    }

    private Image bg;
    private Image l;
    private Image r;
    private Transform lp;
    private Transform rp;

    private void Awake()
    {
        bg = transform.GetComponent<Image>();
        l = transform.Find("l").GetComponent<Image>();
        r = transform.Find("r").GetComponent<Image>();
        lp = transform.Find("lp");
        rp = transform.Find("rp");
        gameObject.SetActive(false);
    }


    public void Blink(Action call = null)
    {
        gameObject.SetActive(true);
        open = false;
        // The closing pass reopens only from a callback, so a missing one becomes an empty one.
        CallClode(call ?? (() => { }));
    }

    bool open;

    private void CallClode(Action call = null, Action call2 = null)
    {
        // Each pass starts from its end state: alpha 0 with the panels at lp and rp when closing,
        // alpha 1 with the panels at x 0 when opening.
        bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, open ? 1 : 0);
        l.color = new Color(1, 1, 1, open ? 1 : 0);
        r.color = new Color(1, 1, 1, open ? 1 : 0);
        l.transform.position = open ? new Vector3(0, l.transform.position.y, l.transform.position.z) : lp.position;
        r.transform.position = open ? new Vector3(0, r.transform.position.y, r.transform.position.z) : rp.position;
        // Only the background tween carries the callbacks, so the reopening pass starts once, when
        // that tween finishes.
        ColdDocolor(bg, open ? 0 : 1, call, call2);
        ColdDocolor(l, open ? 0 : 1);
        ColdDocolor(r, open ? 0 : 1);
        ColdDoMove(l.transform, open ? lp.position.x : 0);
        ColdDoMove(r.transform, open ? rp.position.x : 0);
    }

    private void ColdDocolor(Image img, float target, Action call = null, Action selfCall = null)
    {
        img.raycastTarget = true;
        // Closing takes 0.8 s and opening 1.1 s.
        img.DOColor(new Color(img.color.r, img.color.g, img.color.b, target), open ? 1.1f : 0.8f).OnComplete((() =>
        {
            if (call != null)
            {
               
                open = true;
                call();
                // The reopening pass gets no call, so it does not start a third pass; its selfCall
                // hides the object when it ends.
                CallClode(null, () => { this.gameObject.SetActive(false); });
            }

            if (selfCall != null)
            {
                selfCall();
            }
        }));
    }

    private void ColdDoMove(Transform tra, float target)
    {
        tra.DOMoveX(target, open ? 1.1f : 0.8f);
    }
}
