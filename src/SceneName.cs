/// <summary>
/// Scene names as string constants: MainScene and FightScene.
/// </summary>
public class SceneName
{
	public const string Main = "MainScene";

	public const string Fight = "FightScene";
}
