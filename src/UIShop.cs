/*
 * Shop screen with no own behavior; OnEnter only runs the base logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShop : UIBase
{
    public override void OnInti()
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();
    }
}
