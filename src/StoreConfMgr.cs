/*
 * Rows of the store table, each an offer with an item id, count, price, quality and description
 * string id. StoreConfMgr splits all rows once in Init into GoldConfs and ItemConfs by tag. It
 * also exposes fixed tag and shop method numbers as read-only properties.
 */
using System.Collections.Generic;

public class StoreConf : ITableModel
{
    public int id;
    public int tag;
    public int type;
    public int itemId;
    public int num;
    public int price;
    public int quality;
    public int des;
    
    private string _des;

    public object Key()
    {
        return this.id;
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

public class StoreConfMgr : TableManager<StoreConf, StoreConfMgr>
{
    private int _goldTag = 1;

    public int GoldTag => _goldTag;

    private int _itemTag = 2;

    public int ItemTag => _itemTag;

    private int _shopMethod_LooKVideo = 1;

    public int LooKVideo => _shopMethod_LooKVideo;

    private int _shopMethod_CurrencyShop = 2;

    public int CurrencyShop => _shopMethod_CurrencyShop;

    public int tag = 1;

    public List<StoreConf> GoldConfs { get; private set; }

    public List<StoreConf> ItemConfs { get; private set; }

    public override string TableName()
    {
        return "store";
    }

    /// <summary>
    /// Runs base.Init first and only then reads GetAllModel. Both lists stay null until Init runs.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        GoldConfs = new List<StoreConf>();
        ItemConfs = new List<StoreConf>();

        var all = GetAllModel();
        for (int i = 0, len = all.Length; i < len; i++)
        {
            var conf = all[i];
            // Only tag 1 goes to GoldConfs; any other tag, not only 2, lands in ItemConfs.
            if (all[i].tag == GoldTag)
            {
                GoldConfs.Add(conf);
            }
            else
            {
                ItemConfs.Add(conf);
            }
        }
    }
}
