// Stand-in for the channel SDK's native side: the object that receives the SDK's answers and hands
// them to the game on the main thread. Here it runs the answers the stand-in SDK posts, one frame later.
using System;
using System.Collections.Generic;
using UnityEngine;

public class U8SDKCallback : MonoBehaviour
{
    private static U8SDKCallback _instance;

    private readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

    /// <summary>Makes the callback object (kept across scene loads) once and returns it.</summary>
    public static U8SDKCallback InitCallback()
    {
        if (_instance == null)
        {
            GameObject obj = new GameObject("U8SDKCallback");
            DontDestroyOnLoad(obj);
            _instance = obj.AddComponent<U8SDKCallback>();
        }
        return _instance;
    }

    /// <summary>Runs the answer in the first Update of a later frame.</summary>
    public void Post(Action answer)
    {
        pending.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
    }

    void Update()
    {
        foreach (var item in pending.ToArray())
        {
            if (item.Key >= Time.frameCount)
                continue;
            pending.Remove(item);
            item.Value();
        }
    }
}
