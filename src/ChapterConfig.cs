/*
 * Plain data rows that ChapterConfigHepler fills from a chapter's mission, kitchen and need CSV
 * tables. ChapterConfigs groups the three per-chapter dictionaries, each keyed by the row's id
 * column.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionConf
{
    public int id;
    public int tempId;
    public int tGood;
    public int tFood;
    public int tGold;
    public List<FailType> fail;
    public int lTime;
    /// <summary>
    /// Derived by the reader rather than read from a column: it is the NPC total when lTime is 0,
    /// else -1.
    /// </summary>
    public int lPeople;
    public int npc1;
    public int npc2;
    public int npc3;
    public int recommend;
    public int[] starreward;
    //End
    public bool end;

    public int[] batterlevel;
    public float[] battertime;

    public float waittime;

    public int maxguest;

    public float checkintime;

    public float nextintime;

    public int[] foodmap;

    public float[] starpercent;

    public Dictionary<int, int> giftmap;

    /// <summary>
    /// fail stays null when the mission's fail column is zero or negative, and HasType treats that
    /// as having no fail type.
    /// </summary>
    public bool HasType(FailType failType)
    {
        if (fail == null)
            return false;
        return fail.Contains(failType);
    }
}

public class KitchenConf
{
    public int id;

    public int[] upGot;

    public int[] upGold;

    public int upPrice_1;

    public int upPrice_2;

    public int upPrice_3;

    public float[] makeTime;

    public float badTime;

    public int[] levelNum;

    public int unLook;

    public int recommend;

    public string icon_prefab;

    public int name;

    public int variant;

    public int initial;
    public int sort;
}


public class NeedConf
{
    public int id;

    public int[] foods;

    public string control;
}

public class ChapterConfigs
{
    public Dictionary<int, MissionConf> missions;
    public Dictionary<int, KitchenConf> kitchens;
    public Dictionary<int, NeedConf> needs;
}
