/*
 * Hides or shows a UI object through a CanvasGroup's alpha and raycast blocking, so the object
 * stays active while hidden; GetActive reads visibility back from alpha.
 */
using UnityEngine;
using UnityEngine.UI;
public class GroupCtrl : MonoBehaviour
{
    private CanvasGroup cg;
    private void Awake()
    {
        cg = GetComponent<CanvasGroup>();
        if(cg == null)
        {
            cg = gameObject.AddComponent<CanvasGroup>();
        }
    }

    public void SetActive(bool isOn)
    {
        cg.alpha = isOn ? 1 : 0;
        cg.blocksRaycasts = isOn;
    }

    public bool GetActive()
    {
        return cg.alpha == 1;
    }
}
