/*
 * Rows of the plotPos table, each giving a position vector and a scale vector per id.
 */
using UnityEngine;

public class PlotPosConf : ITableModel
{
    public int id;
    public Vector3 pos;
    public Vector3 scale;

    public object Key()
    {
        return this.id;
    }
}

public class PlotPosConfMgr : TableManager<PlotPosConf, PlotPosConfMgr>
{
    public override string TableName()
    {
        return "plotPos";
    }
}
