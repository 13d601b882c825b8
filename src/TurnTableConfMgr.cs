/// <summary>
/// A row of the turntable table: an item id with count, probability and quality, keyed by id.
/// </summary>
public class TurnTableConf : ITableModel
{
    public int id;
    public int itemid;
    public int num;
    public float probability;
    public int quality;
    
    public object Key()
    {
        return this.id;
    }
}

public class TurnTableConfMgr : TableManager<TurnTableConf, TurnTableConfMgr>
{
    public override string TableName()
    {
        return "turntable";
    }
}
