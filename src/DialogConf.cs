/// <summary>
/// Holds one dialog table row keyed by id through Key. Des reads localized text for des from
/// StringConfMgr on each access, without caching.
/// </summary>
public class DialogConf:ITableModel
{
    public int id;

    public int des;

    public int next;

    public int talker;

    public string ani;

    public float desspeed;

    public float shake;

    public int music;

    public int audio;

    public int food;

    public string Des
    {
        get
        {
            return Singleton<StringConfMgr>.Instance.GetLanguage(des);
        }
        
    }

    public object Key()
    {
        return id;
    }

}
