/*
 * Base class for UI panels with enter, pause, resume and exit hooks; visibility goes through a
 * GroupCtrl added in Awake, so hidden panels stay active but transparent and ignore clicks. Only
 * enter and exit change IsShow.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIBase : MonoBehaviour
{

    [HideInInspector]
    public FixedType fixedType = FixedType.ALL;
    [HideInInspector]
    public UIForm uiForm;
    [HideInInspector]
    public UIType uiType;
    [HideInInspector]
    public bool IsShow;
    private GroupCtrl canvasGroup;

    private void Awake()
    {
        canvasGroup = gameObject.AddComponent<GroupCtrl>();
    }

    public virtual void OnInti()
    {

    }

    public virtual void OnEnter()
    {
        // Looks the GroupCtrl up again when OnEnter runs before this object's Awake has set it.
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<GroupCtrl>();
        }
        canvasGroup.SetActive(true);
        IsShow = true;
    }

    public virtual void OnPause()
    {
        canvasGroup.SetActive(false);
    }

    public virtual void OnResume()
    {
        canvasGroup.SetActive(true);
    }

    public virtual void OnExit()
    {
        canvasGroup.SetActive(false);
        IsShow = false;
    }
}
