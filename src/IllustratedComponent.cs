/*
 * Keeps the role and plot picked in the illustrated view, and builds each plot's ordered list of
 * dialog ids by following every dialog's next link from the plot's first dialog.
 */
using System.Collections.Generic;
using UnityEngine;

public class IllustratedComponent : Singleton<IllustratedComponent>
{
    public int selectRoleId { get; private set; }
    public int selectplotId { get; private set; }

    public int dialogId;
    //开始剧情
    private Dictionary<int, List<int>> ploteDialog;

    protected override void Init()
    {
        base.Init();
        ploteDialog = new Dictionary<int, List<int>>();
    }

    public void OnSelectRoleId(int roleId)
    {
        this.selectRoleId = roleId;

    }

    public void OnSelectPlotId(int plotId)
    {
        this.selectplotId = plotId;
    }

    /// <summary>
    /// Lists are cached per plot id and the same list instance is returned each time. Example:
    /// dialog 5 whose next is 6, whose next is 0, gives [5, 6].
    /// </summary>
    public List<int> GetDialogData(int plotId)
    {
        List<int> data;
        //判断字典里面有没有当前这条开始剧情 如果有直接返回开始剧情的数据
        if (!ploteDialog.TryGetValue(plotId, out data))
        {
            var plotConf =  Singleton<PlotConfMgr>.Instance.GetModel(plotId);
            data = new List<int>();
            for(var dialogid = plotConf.dialog; dialogid > 0; dialogid = Singleton<DialogConfMgr>.Instance.GetModel(dialogid).next)
            {
                data.Add(dialogid);
            }
            ploteDialog.Add(plotId, data);
        }

        return data;

    }


}
