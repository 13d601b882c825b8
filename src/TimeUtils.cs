using System;

/// <summary>
/// The game's clock. The game is offline, so the time is the device's local time.
/// </summary>
public class TimeUtils : Singleton<TimeUtils>
{
    public void InitTime()
    {
    }

    public DateTime GetCurrentTime()
    {
        return DateTime.Now;
    }
}
