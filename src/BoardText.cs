/*
 * Shows a sprite and a number, then over one second fades both to transparent white and raises the
 * object one world unit, destroying it when the move ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BoardText : MonoBehaviour
{
    public void Init(Sprite sp,int count)
    {
        GetComponent<Image>().sprite = sp;
        transform.Find("Text").GetComponent<Text>().text = count.ToString();
        float endY = transform.position.y + 1;

        GetComponent<Image>().DOColor(new Color(1, 1, 1, 0), 1);
        transform.Find("Text").GetComponent<Text>().DOColor(new Color(1, 1, 1, 0), 1);
        transform.DOMoveY(endY, 1).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
   
}
