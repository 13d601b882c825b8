/// <summary>
/// Rows of the sign table, each an id with itemid, num and quality arrays.
/// </summary>
public class SignConf : ITableModel
{
    public int id;
    public int[] itemid;
    public int[] num;
    public int[] quality;
    
    
    public object Key()
    {
        return this.id;
    }
}

public class SignConfMgr : TableManager<SignConf, SignConfMgr>
{
    public override string TableName()
    {
        return "sign";
    }
}
