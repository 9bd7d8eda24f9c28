/// <summary>
/// UI form identifiers; values follow position from NULL at 0, so inserting a member renumbers
/// every later one.
/// </summary>
public enum UIForm
{
    NULL,
    FixedMainMenu,
    FixedMainTitle,
    UIGameMain,
    UIFish,
    UIShop,
    POPMsg,
    UIKitchen,
    UIFishingGear,
    POPInfo,
    POPTips,
    UIFishingGround,
    FishHandBook,
    UIMainBuilding,
    POPManage,
    POPStaff,
    UIChoose,
    UIBoard,
    UIBag,
    POPrompt,
    UITaskAndAch,
    UILogin,
    POPFloatingText,
    FixedTask,
    PopOutLineReward
}
