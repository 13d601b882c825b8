/// <summary>
/// Storage key names; each value is its field name in lower case.
/// </summary>
public class PlayerPrefKey
{
    public const string MissionStarKey = "missionstarkey";

    public const string CurChapter = "curchapter";

    public const string CurMission = "curmission";

    public const string PopAdShow = "popadshow";

    public const string FirstPlay = "firstplay";
}
