/// <summary>
/// Rows of the string table, holding chinese and english text per id. GetLanguage formats the
/// chinese text with the given arguments.
/// </summary>
public class StringConf : ITableModel
{
    public int id;
    public string chinese;
    public string english;


    public object Key()
    {
        return this.id;
    }
}

public class StringConfMgr : TableManager<StringConf, StringConfMgr>
{
    public override string TableName()
    {
        return "string";
    }
    
    
    public string GetLanguage(int id, params object[] param)
    {
        StringConf stringConf = GetModel(id);
        // A missing id gives "", so callers get empty text.
        if (stringConf == null)
        {
            return "";
        }

        return string.Format(stringConf.chinese, param);
    }
}
