/*
 * Base for table singletons. On Init it parses the table named by TableName into an array of T and
 * builds a key-to-index dictionary. Key lookups go through that dictionary, while the other
 * queries scan or slice the array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class TableManager<T,S> : Singleton<S>, TableManager where T:ITableModel
{
    private T[] mModelArray;
    private Dictionary<object, int> mKeyModelDict = new Dictionary<object, int>();

    public abstract string TableName();

    public object TableData { 
        get
        {
            return mModelArray;
        } 
    }

    protected override void Init()
    {
        base.Init();

        mModelArray = TableParser.Parse<T>(TableName());

        for (int i = 0; i < mModelArray.Length; ++i)
        {
            // With duplicate keys, the later row overwrites the index, so lookups return the last
            // one.
            mKeyModelDict[mModelArray[i].Key()] = i;
        }
    }

    public T GetModel(object key)
    {
        int index = 0;

        if (mKeyModelDict.TryGetValue(key,out index))
        {
            return mModelArray[index];
        }
        // A missing key logs a warning and returns default instead of throwing.
        ZLogger.LogWarning("没有找到"+ TableName()+"的" + key.ToString());
        return default(T); 
    }

    public T[] GetAllModel()
    {
        return mModelArray;
    }

    public List<T> GetAllModel(Func<T,bool> comp)
    {
        List<T> list = new List<T>();
        for (int i = 0; i < mModelArray.Length; ++i)
        {
            if (comp.Invoke(mModelArray[i]))
                list.Add(mModelArray[i]);
        }

        return list;
    }

    /// <summary>
    /// Returns rows from s_ind up to, not including, e_ind, clamped to the end; e.g. with 5 rows,
    /// (2, 10) gives rows 2 to 4. An s_ind beyond the length gives null, and one equal to it gives
    /// an empty array.
    /// </summary>
    public T[] GetSomeModel(int s_ind, int e_ind)
    {
        if (mModelArray.Length < s_ind)
        {
            return null;
        }

        var end_len = mModelArray.Length > e_ind ? e_ind : mModelArray.Length;

        var model = new T[end_len - s_ind];
        for (int i = s_ind; i < end_len; i++)
        {
            model[i - s_ind] = mModelArray[i];
        }
        return model;
    }

}
