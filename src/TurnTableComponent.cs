/*
 * Persists the last turntable reward time as text under lastRewardTimeKey and loads it once in
 * Init. CheckTodayIsFreeGet allows a free spin when no time is stored or the stored date differs
 * from today's, and UpdateLastRewardTime records the current time in both the field and storage.
 */
using System;
using UnityEngine;

public class TurnTableComponent : Singleton<TurnTableComponent>
{
    protected const string lastRewardTimeKey = "lastrewardtime";
    string lastRewardTime;
    protected override void Init()
    {
        base.Init();

        lastRewardTime = DataUtils.GetStringData(lastRewardTimeKey);
    }

    public bool CheckTodayIsFreeGet()
    {
        if (lastRewardTime != "")
        {
            DateTime lastTime = Convert.ToDateTime(lastRewardTime);
            var currentDay = Singleton<TimeUtils>.Instance.GetCurrentTime().Date;
            var lastRewardDay = lastTime.Date;
            // Any other day counts, including one earlier than the stored date.
            if (!DateTime.Equals(currentDay, lastRewardDay))
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        else
        {
            return true;
        }
    }

    public void UpdateLastRewardTime()
    {
        lastRewardTime = Singleton<TimeUtils>.Instance.GetCurrentTime().ToString();
        DataUtils.SaveData(lastRewardTimeKey, lastRewardTime);
    }
}
