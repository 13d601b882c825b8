/// <summary>
/// Mission item (boost) ids with a fixed meaning. DoubleItem doubles the gold of each sale.
/// </summary>
public static class ItemType
{
    public const int DoubleItem = 4;
}
