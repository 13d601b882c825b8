/// <summary>
/// Enumerations shared across the game that name categories used elsewhere. They cover control
/// kinds, transition properties, sound channels, failure causes, guest states, window layers, guide
/// show and hide triggers, hole shapes, revive causes, timer modes, task kinds, unlock and store
/// options, cooking states, wait colors and sign-in states.
/// </summary>
public enum ControlType
{
    Food,
    SingleFood,
    AutoFoodMachine,
    AutoFood,
    Machine,
    Bowl,
    Pot,
    FirePot,
    Item,
    Lajitong,
    AutoSelect
}
public enum TransType
{
    Active,
    Pos,
    Scale,
    Alpha,
    Color,
    Sprite
}

public enum SoundType
{
    /// <summary>
    /// Music is 1 and Audio is 2, so the default value 0 is not a member of this enum.
    /// </summary>
    Music = 1,
    Audio
}
public enum FailType
{
    None,
    Angry,
    Bad,
    Ashcan
}

public enum GuestStatusType
{
    LoadModel,
    MoveIn,
    MoveOut,
    PlayFeatrue,
    Stand,
    Leaved
}

public enum GuestType
{
    Nomal,
    Plot
}

public enum WinType
{
    Main,
    Pop,
    Tip
}

public enum GuideHideC
{
    /// <summary>
    /// Members are numbered from 1, so ClickHole is 2 and OnNextShow is 5, and 0 is not a member.
    /// </summary>
    WinHide = 1,
    ClickHole,
    ThrowAway,
    ClickScreen,
    OnNextShow
}

public enum GuideShowC
{
    Manual,
    WinShow,
    FunctionUnlock,
    KitchenShow,
    ItemUnLock,
    PlotEnd,
    KitchenComplate,
    KitchenBad,
    OnNeed,
    WinHide,
    WinShowCurMission,
    KitchenMake
}

public enum HoleType
{
    Circel,
    DoubleCircel,
    Rect
}

public enum ReLiveType{
    Bad,
    Angry,
    Ashcan,
    Time,
    Pep
}
public enum TimerType
{
    None,
    OnceWait,
    OnceTimer,
    RepeatTimer
}
/// <summary>
/// Task1 is 1 and each later member counts up by one, so Task14 is 14.
/// </summary>
public enum TaskType
{
    // 累计登录
    Task1 = 1,
    //享用顾客
    Task2,
    //使用增益道具
    Task3,
    //制作总数
    Task4,
    //落座总数
    Task5,
    //累计挑战
    Task6,
    //累计挑战次数
    Task7,
    //获得爆击
    Task8,
    //获得金币
    Task9,
    //自动制作总数
    Task10,
    //使用特殊制作总数
    Task11,
    //赊账总金额
    Task12,
    //通天塔累计挑战
    Task13,
    //通天塔累计挑战次数
    Task14,
}


public enum FunctionOpenCondition
{
    Default,
    PassLevel
}


public enum StoreTagType
{
    Money,
    Item
}

public enum StateType
{
    Start,
    /// <summary>
    /// FirstStatus is an alias that shares the value 0 with Start, so Make is 1, not 2, and
    /// MakeVariant is 4.
    /// </summary>
    FirstStatus = Start,
    Make,
    Complate,
    Bad,
    MakeVariant
}

public enum WaitType
{
    Green,
    Yellow,
    Red
}

public enum ChapterUnlockType
{
    CostDiamonds,
    CostDiamondsAndGold,
    Free
}

public enum SignState
{
    Signed,
    CanSign,
    NoSign
}
