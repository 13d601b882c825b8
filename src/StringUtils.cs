using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Parses config cells. Numbers read the same under any culture; a null, empty or blank cell gives
/// null, and callers test for that.
/// </summary>
public static class StringUtils
{
    /// <summary>"1,2,3" gives {1,2,3}.</summary>
    public static int[] ConvertStrToIntArray(string s, char sep = ',')
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        var parts = s.Split(new[] { sep }, StringSplitOptions.RemoveEmptyEntries);
        var result = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            result[i] = int.Parse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
        return result;
    }

    /// <summary>"0.3,0.6,0.9" gives {0.3f,0.6f,0.9f}.</summary>
    public static float[] ConvertStrToFloatArray(string s, char sep = ',')
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        var parts = s.Split(new[] { sep }, StringSplitOptions.RemoveEmptyEntries);
        var result = new float[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            result[i] = float.Parse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
        return result;
    }

    /// <summary>With (';', ','), "201,1;202,3" gives {201:1, 202:3}; a repeated key keeps the last value.</summary>
    public static Dictionary<int, int> ConvertStrToDicInt_Int(string s, char pairSep, char kvSep)
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        var result = new Dictionary<int, int>();
        foreach (var pair in s.Split(new[] { pairSep }, StringSplitOptions.RemoveEmptyEntries))
        {
            var kv = ConvertStrToIntArray(pair, kvSep);
            result[kv[0]] = kv[1];
        }
        return result;
    }

    /// <summary>"1:23101,23102;2:23201" gives {1:[23101,23102], 2:[23201]} (chapter id to string ids).</summary>
    public static Dictionary<int, List<int>> ConvertStrToDBKey_ListInt(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        var result = new Dictionary<int, List<int>>();
        foreach (var entry in s.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var kv = entry.Split(':');
            result[int.Parse(kv[0].Trim(), CultureInfo.InvariantCulture)] = new List<int>(ConvertStrToIntArray(kv[1]) ?? new int[0]);
        }
        return result;
    }
}
