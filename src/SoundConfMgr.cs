/// <summary>
/// Rows of the sound table: a clip name, its SoundType, mutex sound ids and gap time, delay, loop
/// flag, volume and a weaken array, keyed by id.
/// </summary>
public class SoundConf : ITableModel
{
    public int id;
    public string name;
    public SoundType soundType;
    public int mutexsoundid;
    public int mutexandstopsoundid;
    public float mutexgaptime;
    public float delay;
    public bool isloop;
    public float volume;
    public float[] weaken;

    public object Key()
    {
        return id;
    }
}

public class SoundConfMgr : TableManager<SoundConf, SoundConfMgr>
{
    public override string TableName()
    {
        return "sound";
    }
}
