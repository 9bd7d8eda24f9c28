/*
 * Routes main-menu buttons. Index 0 only shows a tip and returns. Any other index is parsed as a
 * UIForm and opened through UIMgr.
 */
using UnityEngine;
using UnityEngine.UI;

public class FixedMainMenu : UIBase
{
    public static FixedMainMenu Ins;

    public override void OnInti()
    {
        Ins = this;
    }

    public void ShowUI(int i)
    {
        if (i== 0)
        {
            UIMgr.Ins.Tips("暂未开放");
            return;
        }
        
        // Enum.Parse accepts the decimal text of the index, so the button index must equal the
        // UIForm value to open.
        UIMgr.Ins.OpenUI((UIForm)System.Enum.Parse(typeof(UIForm), i.ToString()));
        // UIChoose also reports a "go fish" analytics point.
        if (i == (int)UIForm.UIChoose)
        {
            TreasureMap.Ins.SetPoint("go fish", "{}");
        }
    }
}
