/// <summary>
/// A row of the missionitem table: an item id with a price and an unlockMission number, keyed by
/// id.
/// </summary>
public class MissionItemConf : ITableModel
{
    public int id;
    public int itemid;
    public int price;
    public int unlockMission;

    public object Key()
    {
        return this.id;
    }
}

public class MissionItemConfMgr : TableManager<MissionItemConf, MissionItemConfMgr>
{
    public override string TableName()
    {
        return "missionitem";
    }
}
