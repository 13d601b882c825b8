/*
 * Tracks a sign-in cycle that wraps after day 7. UpdateSignData persists lastSignDay and
 * lastSignTime, and Init reloads them, setting todayIsSign when the stored time falls on the
 * current date. CheckSignState turns them into a state for each day. GetReward pays a day's
 * configured items but leaves recording the claim to UpdateSignData.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
public class SignComponent : Singleton<SignComponent>
{
    private const string LastSignDayKey = "lastsigndayKey";
    private const string LastSignTimeKey = "lastsigntimeKey";
    /// <summary>
    /// Stays 0 until the first claim.
    /// </summary>
    private int lastSignDay;
    private string lastSignTime;
    /// <summary>
    /// Caches whether the stored sign time falls on today's date; TodayIsSign rechecks it against
    /// the clock.
    /// </summary>
    private bool todayIsSign;

    public SignConf[] signConfs;
    private List<TipWinData> tipItems;
    protected override void Init()
    {
        base.Init();
        lastSignDay = DataUtils.GetIntData(LastSignDayKey, 0);
        lastSignTime = DataUtils.GetStringData(LastSignTimeKey);
        todayIsSign = false;
        signConfs = Singleton<SignConfMgr>.Instance.GetAllModel();
        tipItems = new List<TipWinData>();
        if(lastSignTime!="")
        {
            // Convert.ToDateTime parses the text that UpdateSignData wrote with
            // DateTime.ToString().
            var lastSignDate = Convert.ToDateTime(lastSignTime);
            if(System.DateTime.Equals(Singleton<TimeUtils>.Instance.GetCurrentTime().Date,lastSignDate.Date))
            {
                todayIsSign = true;
            }
        }
    }

    /// <summary>
    /// Records a claim of day at the current time; GetReward does not call it.
    /// </summary>
    public void UpdateSignData(int day)
    {
        lastSignDay = day;
        lastSignTime = Singleton<TimeUtils>.Instance.GetCurrentTime().ToString();
        DataUtils.SaveData(LastSignDayKey, lastSignDay);
        DataUtils.SaveData(LastSignTimeKey, lastSignTime);
        todayIsSign = true;
    }

    /// <summary>
    /// Example with lastSignDay 3: if signed today, days 1 to 3 are Signed and the rest NoSign. If
    /// not yet signed, day 4 is CanSign, days 1 to 3 are Signed and days 5 to 7 are NoSign.
    /// </summary>
    public SignState CheckSignState(int day)
    {
        //今天是否已签到
        if(TodayIsSign())
        {
            if (day <= lastSignDay)
                return SignState.Signed;
            return SignState.NoSign;
        }
        else
        {
            // After day 7 the cycle restarts at 1, and every day above 1 then reads NoSign.
            var nextSignDay = lastSignDay == 7 ? 1 : lastSignDay + 1;
            if (day == nextSignDay)
                return SignState.CanSign;
            else if (day < nextSignDay)
                return SignState.Signed;
            else
                return SignState.NoSign;
        }
    }

    public bool TodayIsSign()
    {
        // A sign made on an earlier day stops counting once the date changes while the game runs.
        if (todayIsSign && Singleton<TimeUtils>.Instance.GetCurrentTime().Date != Convert.ToDateTime(lastSignTime).Date)
            todayIsSign = false;
        return todayIsSign;
    }

    /// <summary>
    /// day is 1-based, so day 1 reads signConfs[0]. GoldId and GotId go through AddMoney, other ids
    /// through AddItemNum, and quality only feeds the tip window.
    /// </summary>
    public void GetReward(int day)
    {
        tipItems.Clear();
        var conf = signConfs[day - 1];
        for (int i = 0; i < conf.itemid.Length; i++)
        {
            if (conf.itemid[i] == Singleton<ItemComponent>.Instance.GoldId || conf.itemid[i] == Singleton<ItemComponent>.Instance.GotId)
                Singleton<ItemComponent>.Instance.AddMoney(conf.itemid[i], conf.num[i],false);
            else
                Singleton<ItemComponent>.Instance.AddItemNum(conf.itemid[i], conf.num[i]);
            
            TipWinData tipItem = new TipWinData();
            tipItem.itemId = conf.itemid[i];
            tipItem.quality = conf.quality[i];
            tipItem.num = conf.num[i];
            tipItems.Add(tipItem);
        }
        Singleton<WindowMgr>.Instance.OpenWin("TipWin", tipItems);
    }
}
