/// <summary>
/// 界面配置(table/UIForm的一项)
/// </summary>
public class UIFormClass
{
    public string Path;
    public UIType uiType;
    public FixedType fixedType;
}
