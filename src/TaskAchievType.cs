/// <summary>
/// 任务成就界面页签类型
/// </summary>
public enum TaskAchievType
{
    /// <summary>
    /// Numbering starts at 1, so default(TaskAchievType), value 0, matches no named tab.
    /// </summary>
    DiaoYuDaRen = 1,
    ShouJiAiHao = 2,
    YuLeYiXia = 3,
    CaiDaQiChu = 4,
    QuanTaoZhuangBei = 5,
    PengRengShouYi = 6,
    JianDuoShiGuang =7,
    GuiBingFuWu = 8,
    WeiLiShiTu = 9,

}
