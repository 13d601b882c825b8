/// <summary>
/// Serves DialogConf rows through TableManager under the table name "dialog".
/// </summary>
public class DialogConfMgr : TableManager<DialogConf, DialogConfMgr>
{
    public override string TableName()
    {
        return "dialog";
    }
}
