/*
 * Reads settings from the global table, where each row pairs an id with raw param text, and hands
 * them out as typed values. Each getter is tied to one fixed row id, looks the row up through
 * GetModel, parses param on first use and keeps the result in a private field so later calls skip
 * the lookup. Number caches treat 0 as not loaded and array caches treat null that way; MinBatter
 * keeps no cache at all. Lists are parsed by StringUtils, and GetLoadingTip also turns ids into
 * text through StringConfMgr.
 */
using System;
using UnityEngine;

public class GlobalConf : ITableModel
{
    /// <summary>
    /// Row id that the getters below ask for, from 1001 up to 1032, with one id per setting.
    /// </summary>
    public int id;
    /// <summary>
    /// Raw text whose format depends on the getter: a single number, a list read by a StringUtils
    /// helper, '/'-separated text for GetTaskRewardPackage, or ','-separated string ids for
    /// GetLoadingTip.
    /// </summary>
    public string param;


    public object Key()
    {
        return this.id;
    }
}

public class GlobalConfMgr : TableManager<GlobalConf, GlobalConfMgr>
{
    #region .Key

    /// <summary>
    /// 每波敌人间隔时间
    /// </summary>
    private float _batterInterval;

    /// <summary>
    /// 点击倍速奖励 秒
    /// </summary>
    private int _batterRewardTime;

    /// <summary>
    /// 点击倍速奖励 金币
    /// </summary>
    private int _batterGold;

    /// <summary>
    /// 星级百分比
    /// </summary>
    private float[] _starPercent;

    /// <summary>
    /// 复活倒计时 
    /// </summary>
    private float _reliveTime;

    /// <summary>
    /// 复活恢复能量
    /// </summary>
    private int _relivePep;

    /// <summary>
    /// 复活消耗金币
    /// </summary>
    private int _reliveCost;

    /// <summary>
    /// 转盘机会
    /// </summary>
    private int[] _turnTable;

    /// <summary>
    /// 食客走路速度
    /// </summary>
    private float _guestSpeed;

    /// <summary>
    /// 刷新所需钻石数量
    /// </summary>
    private int[] _refreshTaskCost;

    /// <summary>
    /// 加速券档位
    /// </summary>
    private float[] _waitTimeGear;

    /// <summary>
    /// 加速券价值
    /// </summary>
    private float[] _waitTimePrice;

    /// <summary>
    /// 加速货币数量
    /// </summary>
    private int[] _batterPrice;

    /// <summary>
    /// 默认体力
    /// </summary>
    private int[] _energy;

    /// <summary>
    /// 每日免费货币
    /// </summary>
    private int _freeGetGot;

    /// <summary>
    /// 万能菜开始解锁的关卡
    /// </summary>
    private int _WanNengCaiUnLock;

    /// <summary>
    /// 加时间的固定值
    /// </summary>
    private float _waitAddTime;

    /// <summary>
    /// 主线任务奖励配置表
    /// </summary>
    private string[] _TaskRewardPackage;

    /// <summary>
    /// 胜利动画延迟时间
    /// </summary>
    private float _winFightShowDelay;

    /// <summary>
    /// 翻倍增加的数量[初级,中级,高级]
    /// </summary>
    private int[] _doubleGold;

    /// <summary>
    /// 同一屏最大数量
    /// </summary>
    private int _maxSameScreenNum;

    /// <summary>
    /// 不显示小游戏的卡牌位置
    /// </summary>
    private int[] _noDoubleLevel;

    /// <summary>
    /// 界面的提示语数组
    /// </summary>
    private string[] _loadingTip;

    /// <summary>
    /// Cache for GetCartoonSystemDialog, filled from row 1032.
    /// </summary>
    private int[] _cartoonSystemDialog;
    #endregion

    public override string TableName()
    {
        return "global";
    }

    /// <summary>
    /// Parses row 1001 as a float on the first call. Because 0 means empty, a row holding 0 is
    /// parsed again on every call; the same goes for each cached number getter below.
    /// </summary>
    public float GetBatterInterval()
    {
        if (_batterInterval == 0)
        {
            _batterInterval = float.Parse(GetModel(1001).param);
        }

        return _batterInterval;
    }

    public int GetBatterReawrdTime()
    {
        if (_batterRewardTime == 0)
        {
            _batterRewardTime = int.Parse(GetModel(1002).param);
        }

        return _batterRewardTime;
    }

    public int GetBatterGold()
    {
        if (_batterGold == 0)
        {
            _batterGold = int.Parse(GetModel(1003).param);
        }

        return _batterGold;
    }

    /// <summary>
    /// Reads row 1004 as floats. The one cached array is handed to every caller, so writing into it
    /// changes what later calls return. Every getter here that returns an array does the same.
    /// </summary>
    public float[] GetStarPercent()
    {
        if (_starPercent == null)
        {
            _starPercent = StringUtils.ConvertStrToFloatArray(GetModel(1004).param);
        }

        return _starPercent;
    }

    public float GetReLiveTime()
    {
        if (_reliveTime == 0)
        {
            _reliveTime = float.Parse(GetModel(1005).param);
        }

        return _reliveTime;
    }

    public int GetReLivePep()
    {
        if (_relivePep == 0)
        {
            _relivePep = int.Parse(GetModel(1006).param);
        }

        return _relivePep;
    }

    public int GetReLiveCost()
    {
        if (_reliveCost == 0)
        {
            _reliveCost = int.Parse(GetModel(1007).param);
        }

        return _reliveCost;
    }

    public int[] GetTurnTable()
    {
        if (_turnTable == null)
        {
            _turnTable = StringUtils.ConvertStrToIntArray(GetModel(1008).param);
        }

        return _turnTable;
    }

    public float GetGuestSpeed()
    {
        if (_guestSpeed == 0)
        {
            _guestSpeed = float.Parse(GetModel(1009).param);
        }

        return _guestSpeed;
    }

    /// <summary>
    /// Reads row 1015 rather than 1010, because rows 1010 to 1012 feed the WaitTimeGear,
    /// WaitTimePrice and BatterPrice properties further down.
    /// </summary>
    public int[] GetRefreshTaskCost()
    {
        if (_refreshTaskCost == null)
        {
            _refreshTaskCost = StringUtils.ConvertStrToIntArray(GetModel(1015).param);
        }

        return _refreshTaskCost;
    }

    /// <summary>
    /// A property rather than a Get method, but cached the same way, from row 1010.
    /// </summary>
    public float[] WaitTimeGear
    {
        get
        {
            if (_waitTimeGear == null)
            {
                _waitTimeGear = StringUtils.ConvertStrToFloatArray(GetModel(1010).param);
            }

            return _waitTimeGear;
        }
    }

    public float[] WaitTimePrice
    {
        get
        {
            if (_waitTimePrice == null)
            {
                _waitTimePrice = StringUtils.ConvertStrToFloatArray(GetModel(1011).param);
            }

            return _waitTimePrice;
        }
    }

    public int[] BatterPrice
    {
        get
        {
            if (_batterPrice == null)
            {
                _batterPrice = StringUtils.ConvertStrToIntArray(GetModel(1012).param);
            }

            return _batterPrice;
        }
    }

    /// <summary>
    /// Unlike the rest, this looks up and parses row 1013 on every read and keeps no cached field.
    /// </summary>
    public int MinBatter => int.Parse(GetModel(1013).param);

    /// <summary>
    /// 体力
    /// </summary>
    public int[] GetEnergy()
    {
        if (_energy == null)
        {
            _energy = StringUtils.ConvertStrToIntArray(GetModel(1016).param);
        }

        return _energy;
    }

    public int GetFreeGetGot()
    {
        if (_freeGetGot == 0)
        {
            _freeGetGot = int.Parse(GetModel(1017).param);
        }

        return _freeGetGot;
    }

    public int GetWanNengMission()
    {
        if (_WanNengCaiUnLock == 0)
        {
            _WanNengCaiUnLock = int.Parse(GetModel(1018).param);
        }

        return _WanNengCaiUnLock;
    }

    public float GetWaitAddTime()
    {
        if (_waitAddTime == 0)
        {
            _waitAddTime = float.Parse(GetModel(1019).param);
        }

        return _waitAddTime;
    }

    /// <summary>
    /// Splits row 1020 on '/' and keeps the parts as text without parsing numbers, so "a/b" becomes
    /// two strings.
    /// </summary>
    public string[] GetTaskRewardPackage()
    {
        if (_TaskRewardPackage == null)
        {
            _TaskRewardPackage = GetModel(1020).param.Split('/');
        }

        return _TaskRewardPackage;
    }

    public float GetWinFightShowDelay()
    {
        if (_winFightShowDelay == 0)
        {
            _winFightShowDelay = float.Parse(GetModel(1021).param);
        }

        return _winFightShowDelay;
    }

    public int[] GetDoubleGold()
    {
        if (_doubleGold == null)
        {
            _doubleGold = StringUtils.ConvertStrToIntArray(GetModel(1023).param);
        }

        return _doubleGold;
    }

    public int GetMaxSameScreenNum()
    {
        if (_maxSameScreenNum == 0)
        {
            _maxSameScreenNum = int.Parse(GetModel(1024).param);
        }

        return _maxSameScreenNum;
    }

    /// <summary>
    /// 不显示小游戏的卡牌位置
    /// </summary>
    public int[] GetNoDoubleLevel()
    {
        if (_noDoubleLevel == null)
        {
            _noDoubleLevel = StringUtils.ConvertStrToIntArray(GetModel(1026).param);
        }

        return _noDoubleLevel;
    }

    /// <summary>
    /// Builds the tip list once, then returns a random entry on each call. Row 1028 holds
    /// comma-separated string ids, and each is turned into text by GetLanguage. For "5,6,7" three
    /// texts are cached, and Random.Range(0, 3) picks index 0, 1 or 2 because its int upper bound
    /// is exclusive. When GetModel returns null, "" is returned and nothing is cached, so the
    /// lookup repeats on the next call.
    /// </summary>
    public string GetLoadingTip()
    {
        if (_loadingTip == null)
        {
            GlobalConf conf = GetModel(1028);
            if (conf == null)
            {
                return "";
            }

            string[] tipIds = conf.param.Split(',');
            _loadingTip = new string[tipIds.Length];
            for (int i = 0; i < tipIds.Length; i++)
            {
                _loadingTip[i] = Singleton<StringConfMgr>.Instance.GetLanguage(int.Parse(tipIds[i]));
            }
        }

        return _loadingTip[UnityEngine.Random.Range(0, _loadingTip.Length)];
    }

    public int[] GetCartoonSystemDialog()
    {
        if (_cartoonSystemDialog == null)
        {
            _cartoonSystemDialog = StringUtils.ConvertStrToIntArray(GetModel(1032).param);
        }

        return _cartoonSystemDialog;
    }
}
