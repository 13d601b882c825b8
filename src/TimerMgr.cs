using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One-shot timers counted down in Update with Time.deltaTime. Timers may be added or reset from
/// inside a timer's callback.
/// </summary>
public class TimerMgr : SingletonMono<TimerMgr>
{
    private List<TimerData> timers = new List<TimerData>();
    private int nextId;

    /// <summary>
    /// Calls callback once, after delay seconds. start counts the elapsed time up to end.
    /// </summary>
    public TimerData AddTimer(float delay, Action callback)
    {
        TimerData timer = new TimerData(++nextId, callback, 0, delay);
        timer.type = TimerType.OnceWait;
        timers.Add(timer);
        return timer;
    }

    /// <summary>
    /// Cancels the timer. A null timer is ignored.
    /// </summary>
    public void Reset(TimerData timer)
    {
        if (timer == null)
            return;
        timers.Remove(timer);
        timer.Reset();
    }

    protected override void Update()
    {
        base.Update();
        foreach (TimerData timer in timers.ToArray())
        {
            // A callback earlier in this pass may have reset this timer.
            if (!timers.Contains(timer))
                continue;
            timer.start += Time.deltaTime;
            if (timer.start >= timer.end)
            {
                timers.Remove(timer);
                timer.Excute();
            }
        }
    }
}
