/// <summary>
/// Chapter ids used as a kitchen's scene. NORAML is the first (normal) chapter, which holds
/// kitchen 111.
/// </summary>
public static class SceneType
{
    public const int NORAML = 1;
}
