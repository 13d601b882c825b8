/// <summary>
/// A row of the functionopen table: an id, a FunctionOpenCondition type, a limit and a des number,
/// keyed by id.
/// </summary>
public class FunctionOpenConf : ITableModel
{
    public int id;
    public FunctionOpenCondition type;
    public int limit;
    public int des;

    public object Key()
    {
        return this.id;
    }
}

public class FunctionOpenConfMgr : TableManager<FunctionOpenConf, FunctionOpenConfMgr>
{
    public override string TableName()
    {
        return "functionopen";
    }
}
