/*
 * Keeps a list of listeners per EvtName and calls them in the order they were added when an event
 * is dispatched. Removal only blanks a slot, and Do deletes blank slots as it reaches them, so a
 * listener can unsubscribe during a dispatch without shifting the loop.
 */
using System.Collections.Generic;
using System;

public class EvtHandler
{
    private Dictionary<EvtName,List<Action<object[]>>> eventMap =new Dictionary<EvtName, List<Action<object[]>>>();

    public void AddListener(EvtName eventName,Action<object[]> action)
    {
        List<Action<object[]>> list = null;
        if(eventMap.TryGetValue(eventName,out list))
        {
            // A delegate that is already present is refused with a warning, so it runs once per
            // dispatch.
            var act = list.Find(value=>value==action);
            if(act!=null)
            {
                ZLogger.LogWarning("添加重复事件:"+ eventName.ToString());
                return;
            }
            list.Add(action);
        }
        else
        {
            list=new List<Action<object[]>>();
            list.Add(action);
            eventMap.Add(eventName,list);
        }
    }

    //移除方法
    public void RemoveListener(EvtName eventName,Action<object[]> action)
    {
        List<Action<object[]>> list = null;
        if(eventMap.TryGetValue(eventName,out list))
        {
            int index = list.FindIndex(value => value == action);
            if (index > -1)
            {
                // Blanked rather than removed, so indices stay put.
                list[index] = null;
            }
        }
    }

    public void RemoveAllListener()
    {
        eventMap.Clear();
    }

    //分发的方法
    public void Do(EvtName eventName, params object[] data)
    {
        List<Action<object[]>> list = null;
        if (eventMap.TryGetValue(eventName, out list))
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null)
                {
                    list[i](data);
                }
                else
                {
                    list.RemoveAt(i);
                    // Step back so the entry that moved into slot i is not skipped; the key is
                    // dropped once its list is empty.
                    i--;
                    if(list.Count==0)
                    {
                        eventMap.Remove(eventName);
                    }
                }
            }
        }
    }

}
