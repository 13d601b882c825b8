/// <summary>
/// Sound table ids named in code (other sites pass the number itself).
/// </summary>
public enum EnumSound
{
    SceneVictory = 140,
    VictoryChest = 141,
    BTN_CLICK = 142,
    UpgradeSuccess = 143
}
