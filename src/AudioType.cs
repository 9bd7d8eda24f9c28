public enum AudioType
{
    //背景音乐
    Ground,
    //按钮音效
    Button,
    //显示时播放
    Effect,
    //隐藏时播放
    End
}
