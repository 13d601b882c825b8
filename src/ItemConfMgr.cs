/// <summary>
/// Rows of the item table with name and description string ids. Name and Des fetch their text from
/// StringConfMgr on the first read and keep it.
/// </summary>
public class ItemConf : ITableModel
{
    public int id;
    public int name;
    public int des;
    public int type;
    public string icon;
    
    private string _name;
    private string _des;


    public object Key()
    {
        return this.id;
    }

    public string Name
    {
        get
        {
            // The cache test is IsNullOrEmpty, so an id whose text comes back as "" is looked up
            // again on every read.
            if (string.IsNullOrEmpty(_name))
                _name = Singleton<StringConfMgr>.Instance.GetLanguage(this.name);
            return _name;
        }
    }

    public string Des
    {
        get
        {
            if (string.IsNullOrEmpty(_des))
                _des = Singleton<StringConfMgr>.Instance.GetLanguage(this.des);
            return _des;
        }
    }
}

public class ItemConfMgr : TableManager<ItemConf, ItemConfMgr>
{
    public override string TableName()
    {
        return "item";
    }
}
