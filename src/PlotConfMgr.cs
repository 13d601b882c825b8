/// <summary>
/// Rows of the plot table, linking attach, dialog, mission, role and need ids. Name resolves the
/// name string id once and caches it, but retries while the text is empty.
/// </summary>
public class PlotConf : ITableModel
{
    public int id;
    public int attach;
    public int dialog;
    public int mission;
    public int name;
    public int role;
    public int[] need;
    
    private string _name;
    public string Name
    {
        get
        {
            if (string.IsNullOrEmpty(_name))
                _name = Singleton<StringConfMgr>.Instance.GetLanguage(this.name);


            return _name;
        }
    }


    public object Key()
    {
        return this.id;
    }

}

public class PlotConfMgr : TableManager<PlotConf, PlotConfMgr>
{
    public override string TableName()
    {
        return "plot";
    }
}
