/*
 * Rows of the guide table, keyed by id. Talk turns the talk string id into text on every read and
 * keeps no cache.
 */
using System.Collections.Generic;

public class GuideConf : ITableModel
{
    public int id;
    public float delay;
    public GuideShowC showc;
    public string[] param;
    public string showwin;
    public GuideHideC hidec;
    public List<int> group;
    public bool end;
    public int talk;
    public int guidetype;//类型1：没有描述；2、引导描述；3、强制引导描述
    public int adapt;//自适应类型1：强制点击；2：可以使用道具；
    
    public string Talk => Singleton<StringConfMgr>.Instance.GetLanguage(this.talk);
    
    public object Key()
    {
        return this.id;
    }
}

public class GuideConfMgr : TableManager<GuideConf, GuideConfMgr>
{
    public override string TableName()
    {
        return "guide";
    }
}
