/*
 * Weighted random pick. It sums the weights of keys that are not excluded, draws an integer in [0,
 * total), and returns the first key whose running sum exceeds the draw. With {1:30, 2:70}, a draw
 * of 45 passes 30 and reaches 100, so the pick is 2. The result is 0 for a null map, or when no
 * weight remains, because the draw is then 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ZUtils
{
    public static int RandomInMap(Dictionary<int, int> map, List<int> excKey = null)
    {
        if (map == null)
        {
            return 0;
        }
        int total = 0;
        foreach (int key in map.Keys)
        {
            if (excKey != null && excKey.Contains(key))
            {
                continue;
            }
            total += map[key];
        }

        //用total取随机数
        int rd = UnityEngine.Random.Range(0, total);

        //用rd与Map值比较
        int curValue = 0;
        foreach (int key in map.Keys)
        {
            if (excKey != null && excKey.Contains(key))
            {
                continue;
            }
            int keyValue = map[key];
            curValue += keyValue;
            if (rd < curValue)
            {
                return key;
            }
        }
        return 0;
    }
}
