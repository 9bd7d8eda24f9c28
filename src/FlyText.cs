/*
 * Plays a floating feedback effect from a singleton created under the popup canvas: the front
 * image, flylist[1], gets a sprite chosen by type, rises 250 units and fades out over 1.5 seconds.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FlyText : MonoBehaviour
{
    private static FlyText ins;

    public static FlyText Ins
    {
        get
        {
            if (ins == null)
            {
                // Both the Prefab/FlyText resource and Canvas/POPUP_2 must exist the first time
                // Ins is read, or creation fails.
                ins = Instantiate(Resources.Load("Prefab/FlyText") as GameObject, GameObject.Find("Canvas/POPUP_2").transform).GetComponent<FlyText>();
            }
            return ins;
        }
    }

    public List<Image> flylist;
    public List<Sprite> flyTexture;
    bool isplay;

    public void PlayFly(FlyType typ)
    {
        isplay = true;
        // The sprite index is the enum value minus one, so the member with value 1 uses
        // flyTexture[0].
        flylist[1].sprite = flyTexture[(int)typ - 1];
        if (typ == FlyType.Run || typ == FlyType.Recruit)
            flylist[1].transform.localScale = Vector3.one;
        else flylist[1].transform.localScale = Vector3.one * 0.5f;
        // Position and colour are reset because earlier tweens leave the images transparent and
        // moved up.
        flylist[0].transform.localPosition = Vector3.zero;
        flylist[1].transform.localPosition = Vector3.zero;

        flylist[0].color = Color.white;
        flylist[1].color = Color.white;
        flylist[1].gameObject.SetActive(true);
        flylist[0].SetNativeSize();
        flylist[1].SetNativeSize();
        // Buy and Cook fade the back image over 2 seconds, Run and Recruit hide it, and Null
        // leaves it as it was.
        switch (typ)
        {
            case FlyType.Buy:
            case FlyType.Cook:
                flylist[0].gameObject.SetActive(true);
                flylist[0].DOColor(Color.clear, 2);
                break;
            case FlyType.Run:
                flylist[0].gameObject.SetActive(false);
                break;
            case FlyType.Recruit:
                flylist[0].gameObject.SetActive(false);
                break;
            case FlyType.Null:
                break;
        }
        flylist[1].DOColor(Color.clear, 1.5f).SetEase(Ease.Linear);

        flylist[1].transform.DOLocalMoveY(250, 1.5f);
    }
}
