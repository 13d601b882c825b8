/*
 * Rows of the giftCode table, keyed by a string id. Each row holds a packed type number and an
 * item list text, which Items parses lazily into GiftItem id and count pairs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

    public class GiftItem
    {
        public int id;
        public int num;
    }


public class GiftCodeConf : ITableModel
{
    public string id;
    public int type;
    public string item;

    public object Key()
    {
        return this.id;
    }
    
    /// <summary>
    /// Both use integer division, so type 123456 gives Type 123 and Times 1.
    /// </summary>
    public int Type => Mathf.FloorToInt(type / 1000);
    public int Times => Mathf.FloorToInt(type / 100000);

    private List<GiftItem> _items = new List<GiftItem>();

    public List<GiftItem> Items
    {
        get
        {
            if (_items.Count == 0)
            {
                // item is read as id,num pairs split by ';', so "101,5;102,3" gives two items. The
                // list is only filled while it is empty.
                foreach (var entry in item.Split(';'))
                {
                    var parts = entry.Split(',');
                    GiftItem giftItem = new GiftItem();
                    giftItem.id = int.Parse(parts[0]);
                    giftItem.num = int.Parse(parts[1]);
                    _items.Add(giftItem);
                }
            }

            return _items;
        }
    }
}

public class GiftCodeConfMgr : TableManager<GiftCodeConf, GiftCodeConfMgr>
{
    public override string TableName()
    {
        return "giftCode";
    }
}
