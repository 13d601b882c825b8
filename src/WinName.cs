/// <summary>
/// Window names as string constants. Most values are the field name plus "Win". The exceptions are
/// Relive ("ReLiveWin", with a capital L), GetPhysicalStrengt ("GetPhysicalStrengthWin"),
/// MissionGift ("GiftWin") and AdLoadWin, whose name already ends in Win. Code that uses these
/// constants passes on the value, so renaming a field changes nothing, but changing a value changes
/// the name every user passes on.
/// </summary>
public class WinName
{
    public const string Main = "MainWin";

    public const string Loading = "LoadingWin";

    public const string Fight = "FightWin";

    public const string FightEnd = "FightEndWin";

    public const string EndLessFightEnd = "EndLessFightEndWin";

    public const string FightTarget = "FightTargetWin";
    
    public const string Mission = "MissionWin";

    public const string EndLessMissionData = "EndLessMissionDataWin";

    public const string MissionData = "MissionDataWin";

    public const string Relive = "ReLiveWin";

    public const string Pause = "PauseWin";

    public const string TurnTable = "TurnTableWin";

    public const string Task = "TaskWin";

    public const string Achievement = "AchievementWin";

    public const string PlotDialog = "PlotDialogWin";
    
    public const string Store = "StoreWin";

    public const string UpGrade = "UpGradeWin";

    public const string UpGradeTips = "UpGradeTipsWin";
    
    public const string Sign = "SignWin";

    public const string FreeGetGot = "FreeGetGotWin";

    public const string Illustrated = "IllustratedWin";

    public const string GetPhysicalStrengt = "GetPhysicalStrengthWin";

    public const string ChapterUnLock = "ChapterUnLockWin";

    public const string ChapterUnlockTip = "ChapterUnlockTipWin";

    public const string Set = "SetWin";

    public const string Tip = "TipWin";

    public const string Guide = "GuideWin";
    
    public const string MissionGift = "GiftWin";

    public const string ChapterGift = "ChapterGiftWin";

    public const string Cartoon = "CartoonWin";

    public const string CartoonSimple = "CartoonSimpleWin";

    public const string PropDescription = "PropDescriptionWin";
    public const string AdLoadWin = "AdLoadWin";

}
