/*
 * Rows of the task table with type, math type, goal parameters, reward and name and description
 * string ids. Name and Des cache their text from StringConfMgr. TaskConfMgr sorts every row once
 * in Init into MainConfs or DailyConfs.
 */
using System.Collections.Generic;

public class TaskConf : ITableModel
{
    public int id;
    public int type;
    public TaskType mathtype;
    public string param;
    public int preid;
    public int num;
    public int reward;
    public int rewardnum;
    public int name;
    public int des;
    public int unlockmission;//传奇不可用
    public int weight;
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
            // Cached only when non-empty, so an id with empty text is looked up on each read.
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

public class TaskConfMgr : TableManager<TaskConf, TaskConfMgr>
{
    public override string TableName()
    {
        return "task";
    }

   

    protected override void Init()
    {
        base.Init();
        DailyConfs = new List<TaskConf>();
        MainConfs = new List<TaskConf>();
        
        var all = GetAllModel();
        for (int i = 0, len = all.Length; i < len; i++)
        {
            var conf = all[i];
            // Rows whose type equals TaskCategory.Main go to MainConfs; every other type value
            // lands in DailyConfs.
            if (all[i].type == TaskCategory.Main)
            {
                MainConfs.Add(conf);
            }
            else
            {
                DailyConfs.Add(conf);
            }
        }
    }

    /// <summary>
    /// Set only by Init, so both are null until it runs.
    /// </summary>
    public List<TaskConf> DailyConfs { get; private set; }

    public List<TaskConf> MainConfs { get; private set; }
}
