/// <summary>
/// Serializable pairing of a kitchen id with a level value.
/// </summary>
[System.Serializable]
public class KitchenShowLevel
{
	public int kitchenId;
	public int level;
}
