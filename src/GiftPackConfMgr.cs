/// <summary>
/// A row of the giftpack table: an id with itemid and num arrays.
/// </summary>
public class GiftPackConf : ITableModel
{
    public int id;
    public int[] itemid;
    public int[] num;


    public object Key()
    {
        return this.id;
    }
}

public class GiftPackConfMgr : TableManager<GiftPackConf, GiftPackConfMgr>
{
    public override string TableName()
    {
        return "giftpack";
    }
}
