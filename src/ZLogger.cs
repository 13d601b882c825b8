/// <summary>
/// Log discards its message; warnings and errors go to the Unity console.
/// </summary>
public class ZLogger
{
    public static void Log(string msg)
    {
    }

    public static void LogWarning(string msg)
    {
        UnityEngine.Debug.LogWarning(msg);
    }

    public static void LogError(string msg)
    {
        UnityEngine.Debug.LogError(msg);
    }
}
