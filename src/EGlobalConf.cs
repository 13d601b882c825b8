/// <summary>
/// Global table ids read through a name. Int constants: the table is keyed by boxed int, so a
/// boxed enum would never match.
/// </summary>
public static class EGlobalConf
{
    /// <summary>Interstitial after a fight: "every n-th return,after mission id".</summary>
    public const int POPADCONF = 1014;
    /// <summary>Giftpack id of the one-time pre-registration gift.</summary>
    public const int YUYUE = 1027;
}
