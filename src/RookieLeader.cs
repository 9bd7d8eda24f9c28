/*
 * Runs a step-by-step guide overlay. ShowMask places a highlight mask over the current step's
 * target, moves a talking head to one of four anchor points and types out the step's text. BGclick
 * is wired to both masks' buttons and advances the guide once that text has finished. The two
 * methods share the running guide's state (rkdata, Call, canClick). Start must run before ShowMask
 * because it resolves every child reference, and Awake publishes the instance through Ins.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
/// <summary>
/// 引导
/// </summary>
public class RookieLeader : MonoBehaviour
{
    public static RookieLeader Ins;
    GameObject rookleader;
    Transform bg;
    Transform pos1;
    Transform pos2;
    Transform pos3;
    Transform pos4;
    RectTransform mask;
    RectTransform mask2;
    GameObject head;
    Text talk;
    /// <summary>
    /// Set only when the typing tween completes, so clicks on the mask are ignored while text is
    /// still appearing.
    /// </summary>
    bool canClick;
    Action Call;
    RookieData rkdata;
    GameObject finger1;
    GameObject finger2;
    void Awake()
    {
        Ins = this;
    }
    void Start()
    {
        rookleader = transform.Find("Rookie").gameObject;
        finger1 = transform.Find("Rookie/mask/F").gameObject;
        finger2 = transform.Find("Rookie/mask2/F").gameObject;
        bg = transform.Find("Rookie/bg");
        pos1 = transform.Find("Rookie/1");
        pos2 = transform.Find("Rookie/2");
        pos3 = transform.Find("Rookie/3");
        pos4 = transform.Find("Rookie/4");
        mask = transform.Find("Rookie/mask").GetComponent<RectTransform>();
        mask2 = transform.Find("Rookie/mask2").GetComponent<RectTransform>();
        mask.transform.GetComponent<Button>().onClick.AddListener(BGclick);
        mask2.transform.GetComponent<Button>().onClick.AddListener(BGclick);
        head = transform.Find("Rookie/head").gameObject;
        talk = head.transform.Find("talk/T").GetComponent<Text>();
        head.SetActive(false);
    }
    public void ShowMask(RookieData data, int index = 0, Action call = null)
    {
        // Acts only if the guide has not ended and index matches the data's current step id; any
        // other call leaves the overlay unchanged.
        if (!data.isend && data.id == index)
        {
            // The finger hint is shown when the step's finger flag is false.
            finger1.SetActive(!data.data[index].finger);
            finger2.SetActive(!data.data[index].finger);
            rkdata = data;
            rookleader.SetActive(true);
            mask.gameObject.SetActive(!rkdata.GetCurrentItem().circle);
            mask2.gameObject.SetActive(rkdata.GetCurrentItem().circle);
            head.SetActive(true);
            // Values 0 to 3 pick anchors 1 to 4; any other value leaves the head where it last
            // was.
            switch (data.data[index].up)
            {
                case 0:
                    head.transform.position = pos1.position;
                    break;
                case 1:
                    head.transform.position = pos2.position;
                    break;
                case 2:
                    head.transform.position = pos3.position;
                    break;
                case 3:
                    head.transform.position = pos4.position;
                    break;
            }
            if (!rkdata.GetCurrentItem().circle)
            {
                mask.position = data.GetCurrentItem().target.position;
                talk.text = string.Empty;
                talk.DOText(data.GetCurrentItem().talk, 1).OnComplete(() =>
                {
                    canClick = true;
                });
            }
            else
            {
                // mask2 copies the target's anchors, pivot, size and position so the circle
                // highlight matches the target's rectangle.
                mask2.anchorMax = data.GetCurrentItem().target.GetComponent<RectTransform>().anchorMax;
                mask2.anchorMin = data.GetCurrentItem().target.GetComponent<RectTransform>().anchorMin;
                mask2.pivot = data.GetCurrentItem().target.GetComponent<RectTransform>().pivot;
                mask2.sizeDelta = data.GetCurrentItem().target.GetComponent<RectTransform>().sizeDelta;
                mask2.position = data.GetCurrentItem().target.position;
                talk.text = string.Empty;
                head.SetActive(true);
                talk.DOText(data.GetCurrentItem().talk, 1).OnComplete(() =>
                {
                    canClick = true;
                });
            }
            Call = call;
        }
    }
    public void BGclick()
    {
        if (canClick)
        {
            canClick = false;
            rookleader.SetActive(false);
            // Data and callback are copied first because the callback may call ShowMask and
            // replace rkdata and Call.
            var stepData = rkdata;
            var stepCall = Call;
            stepCall?.Invoke();
            // The callback runs before the step advances. The guide reopens on the new step only
            // when NextItem returns false and the last item's next flag is set, and it reuses the
            // same callback.
            if (!stepData.NextItem() && stepData.GetLastItem().next)
            {
                ShowMask(stepData, stepData.id, stepCall);
            }
           
        }
    }
}
