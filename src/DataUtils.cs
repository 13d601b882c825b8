using UnityEngine;

/// <summary>
/// Saved key/value data over PlayerPrefs. Every value is stored as a string, so a key saved as an
/// int can be read back with GetStringData and the other way round.
/// </summary>
public static class DataUtils
{
    public static int GetIntData(string key, int defaultValue)
    {
        int value;
        return int.TryParse(PlayerPrefs.GetString(key, ""), out value) ? value : defaultValue;
    }

    public static string GetStringData(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void SaveData(string key, int value)
    {
        SaveData(key, value.ToString());
    }

    public static void SaveData(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    /// <summary>
    /// 删除key
    /// </summary>
    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }
}
