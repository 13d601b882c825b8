/*
 * Tracks story plots: which are completed (plotSchedule) and which are read (plotRead), both
 * rebuilt in Init from the presence of per-plot storage keys. Completing a plot unlocks its role
 * in plotRole. UpdateRolePlots then groups plot ids per role and orders the role lists with
 * unlocked roles first. MissionComponent uses GetPlot at fight start, and GetRoleList with
 * RoleUnLock to choose which guests appear.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class RolePlots
{
    public int roleId;
    public List<int> plotList;
}

public class PlotComponent : Singleton<PlotComponent>
{
    /// <summary>
    /// Read once in Init; when false, GetPlot returns null.
    /// </summary>
    public bool Switch { get; private set; }//r是否开启剧情系统

    private readonly string PlotScheduleKey = "plotschedulekey_{0}";
    private readonly string PlotReadKey = "plotreadkey_{0}";

    /// <summary>
    /// plotSchedule holds completed plot ids, and plotRead holds ids passed to OnReadPlot. plotRole
    /// holds roles with at least one completed plot.
    /// </summary>
    private List<int> plotSchedule;
    private List<int> plotRead;
    private List<int> plotRole;

    /// <summary>
    /// rolePlots maps a role id to its plot ids. rolePlotList holds role ids that have plots,
    /// unlocked ones first, and allRoleList adds guests with no plots.
    /// </summary>
    private Dictionary<int,List<int>> rolePlots;
    private List<int> rolePlotList;
    private List<int> allRoleList;

    protected override void Init()
    {
        base.Init();
        // Only the exact text "1" turns plots on.
        Switch = Singleton<GlobalConfMgr>.Instance.GetModel(1025).param == "1";
        plotSchedule = new List<int>();
        plotRead = new List<int>();
        plotRole = new List<int>();
        allRoleList = new List<int>();

        var allPlot = Singleton<PlotConfMgr>.Instance.GetAllModel();
        int len = allPlot.Length;
        rolePlots = new Dictionary<int, List<int>>();
        rolePlotList = new List<int>();
        for (int i=0;i< len;i ++)
        {
            var conf = allPlot[i];
            var key = conf.id;
            // Only the key's presence counts, not its value.
            if (DataUtils.HasKey(string.Format(PlotScheduleKey,key)))
            {
                plotSchedule.Add(key);
                if (!plotRole.Contains(conf.role))
                    plotRole.Add(conf.role); //解锁角色
            }
            if (DataUtils.HasKey(string.Format(PlotReadKey,key)))
            {
                plotRead.Add(key);
            }
        }
        UpdateRolePlots();
    }

    /// <summary>
    /// Called again after each new completion, so the lists follow plotSchedule and plotRole.
    /// </summary>
    private void UpdateRolePlots()
    {
        var allPlot = Singleton<PlotConfMgr>.Instance.GetAllModel();
        int len = allPlot.Length;
        rolePlots.Clear();
        // Walks plots from the end of config. The first plot met for a role starts its list; later
        // ones go to the front when completed and to the back otherwise. Example: config order A,
        // B, C for one role with only B completed gives the list B, C, A. Roles with id 0 or less
        // are skipped.
        for (int i = len - 1; i >= 0; i--)
        {
            var conf = allPlot[i];
            var id = conf.id;
            var roleId = conf.role;
            if (roleId > 0)
            {
                List<int> rolePlotList = null;
                if (rolePlots.TryGetValue(roleId, out rolePlotList))
                {
                    if (!rolePlotList.Contains(id))
                    {
                        if (plotSchedule.Contains(id))
                        {
                            rolePlotList.Insert(0, id);
                        }
                        else
                        {
                            rolePlotList.Add(id);
                        }
                    }
                }
                else
                {
                    rolePlotList = new List<int>();
                    rolePlotList.Add(id);
                    rolePlots.Add(roleId, rolePlotList);
                }
            }
        }

        this.rolePlotList.Clear();
        allRoleList.Clear();
        // ElementAt walks the dictionary's enumeration order. This first pass takes unlocked roles
        // and the next pass takes locked ones, so unlocked roles come first in rolePlotList.
        for (int i=0;i< rolePlots.Count;i ++)
        {
            var roleId = rolePlots.ElementAt(i).Key;
            if(plotRole.Contains(roleId))
            {
                this.rolePlotList.Add(roleId);
                // Inserting at 0 puts the unlocked roles at the front of allRoleList, in reverse
                // of that walk.
                allRoleList.Insert(0, roleId);
            }
        }

        for (int i=0;i< rolePlots.Count;i ++)
        {
            var roleId = rolePlots.ElementAt(i).Key;
            if (!plotRole.Contains(roleId))
            {
                this.rolePlotList.Add(roleId);
                allRoleList.Add(roleId);
            }
        }

        // Guests with no plots are appended last, without repeats.
        var allGuest = Singleton<GuestConfMgr>.Instance.GetAllModel();
        foreach(var guest in allGuest)
        {
            if(!allRoleList.Contains(guest.id))
                allRoleList.Add(guest.id);
        }

    }

    /// <summary>
    /// Returns the stored list itself, or null for a role with no plots.
    /// </summary>
    public List<int> GetPlotsList(int roleId)
    {
        List<int> plotList = new List<int>();
        if (!rolePlots.TryGetValue(roleId, out plotList))
            return null;
        return plotList;
    }

    /// <summary>
    /// Callers get the live list, which UpdateRolePlots clears and refills.
    /// </summary>
    public List<int> GetRoleList()
    {
        return this.rolePlotList;
    }

    public List<int> GetAllRoleList()
    {
        return this.allRoleList;
    }

    /// <summary>
    /// Returns the first plot in config order with this mission and attach value that is not yet
    /// completed, so the same plot comes back until OnPlotComplate records it.
    /// </summary>
    public PlotConf GetPlot(int missionId,int attach = 1)
    {
        if (!Switch)
            return null;
        var allPlot = Singleton<PlotConfMgr>.Instance.GetAllModel();
        int len = allPlot.Length;
        for (int i=0;i< len;i ++)
        {
            var conf = allPlot[i];
            if(conf.attach == attach && conf.mission == missionId && !plotSchedule.Contains(conf.id))
                return conf;
        }
        return null;
    }

    public bool PlotReaded(int plotid)
    {
        return plotRead.Contains(plotid);
    }

    public bool PlotComplated(int plotid)
    {
        return plotSchedule.Contains(plotid);
    }

    public bool RoleUnLock(int roleid)
    {
        return plotRole.Contains(roleid);
    }

    /// <summary>
    /// A repeated completion changes nothing. A new one also unlocks the plot's role, saves the
    /// mark and rebuilds the role lists.
    /// </summary>
    public void OnPlotComplate(PlotConf conf)
    {
        if(!plotSchedule.Contains(conf.id))
        {
            plotSchedule.Add(conf.id);
            if (!plotRole.Contains(conf.role))
                plotRole.Add(conf.role);
            DataUtils.SaveData(string.Format(PlotScheduleKey, conf.id), 1);
            UpdateRolePlots();
        }
    }

    /// <summary>
    /// Saves the read mark once per plot.
    /// </summary>
    public void OnReadPlot(PlotConf conf)
    {
        if(!plotRead.Contains(conf.id))
        {
            plotRead.Add(conf.id);
            DataUtils.SaveData(string.Format(PlotReadKey, conf.id), 1);
        }
    }
}
