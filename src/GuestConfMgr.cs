/*
 * Rows of the guest table: resource and image paths, direction, sound ids, a name string id and a
 * talk spec. Name and Talk turn ids into text through StringConfMgr.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuestConf : ITableModel
{
    public int id;
    public string res;
    public int dir;
    public int name;
    public int happysound;
    public int angrysound;
    public string talk;
    // 头像
    public string icon;
    // 剧情对话图
    public string plothappy;
    // 剧情名字图
    public string nameImage;
    /// <summary>
    /// Built from talk on the first Talk read. Its keys are matched against the current chapter,
    /// and its values are lists of string ids.
    /// </summary>
    private Dictionary<int,List<int>> talkMap;
    
    public string Name => Singleton<StringConfMgr>.Instance.GetLanguage(this.name);

    /// <summary>
    /// Picks a random string id from the list for MissionComponent's current chapter and returns
    /// its text; a chapter with no entry, or a null map, gives "". The map is cached, but the
    /// chapter is read on every access, so the result follows chapter changes.
    /// </summary>
    public string Talk
    {
        get
        {
            if (talkMap == null)
            {
                talkMap = StringUtils.ConvertStrToDBKey_ListInt(talk);
            }

            List<int> list = null;
            int curChapter = MissionComponent.Instance.CurChapter;
            if (talkMap!=null&&talkMap.TryGetValue(curChapter,out list))
            {
                var stringId = list[UnityEngine.Random.Range(0, list.Count)];
                return Singleton<StringConfMgr>.Instance.GetLanguage(stringId);
            }
            return "";
        }
    }

    public object Key()
    {
        return this.id;
    }
}

public class GuestConfMgr : TableManager<GuestConf, GuestConfMgr>
{
    public override string TableName()
    {
        return "guest";
    }
}
