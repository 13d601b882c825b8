/// <summary>
/// One cartoon table row. Des resolves the des string id through the language table on every read.
/// </summary>
public class CartoonConf:ITableModel
{
    public int id;
    public string page;
    public int des;
    public int music;
    public object Key()
    {
        return id;
    }
    public string Des {
        get {
            return Singleton<StringConfMgr>.Instance.GetLanguage(des);
        }
    }
}

public class CartoonConfMgr : TableManager<CartoonConf, CartoonConfMgr>
{
    public override string TableName()
    {
        return "cartoon";
    }
}
