/*
 * Popup that, each time it opens, resets its image to the centre in full white. Over 2 seconds it
 * then moves the image up 300 units while fading it to clear. It closes itself through UIMgr when
 * the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class POPFloatingText : UIBase
{
    Image floating;


    public override void OnEnter()
    {
        base.OnEnter();
        floating.transform.localPosition = Vector3.zero;
        floating.color = Color.white;
        floating.transform.DOLocalMoveY(300, 2);
        floating.DOColor(Color.clear, 2).OnComplete(() => 
        {
            UIMgr.Ins.CloseUI();
        });
        
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public override void OnInti()
    {
        base.OnInti();
        floating = transform.Find("floating").GetComponent<Image>();
    }
}
