/*
 * Loading overlay reachable through a static instance. Awake hides it, and Show and Hide just
 * toggle its GameObject.
 */
using UnityEngine;

/// <summary>
/// 加载界面
/// </summary>
public class POPLoading : MonoBehaviour
{
    public static POPLoading Ins;

    private void Awake()
    {        
        Ins = this;
        Hide();
    }
    public void Show()
    {
        gameObject.SetActive(true);
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
