/*
 * Keeps the player's chapter and mission progress and runs one fight from selection to result.
 * Saved stars load into missionDatas, keyed by chapter and then by mission id. A mission id is its
 * chapter times 1000 plus its place, so 3002 is the second mission of chapter 3. Callers go
 * through OnSelectChapter, then OnSelectMission, which caches curMissionConf, then StartFight,
 * which resets the counters and captures fightScene; the in-fight methods read both. Wins pass
 * through OnWin, which saves stars and pays rewards, and giving up a relive passes through
 * CanelReLive.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MissionComponent : Singleton<MissionComponent>
{
    public const string KitchenLevelKey = "kitchenlevel_{0}_{1}"; // r厨房类型id_宠物等级 = 拥有e宠物数量
    public const string ChapterStarKey = "chapterstarkey_{0}_{1}"; // r章节_mid = 星级
    public const string BatterNumKey = "batternumkey"; // r最大连击数
    public const string AlreadyEnterLevel = "alreadyenterlevel_{0}";// rmission = 星级
    public const string TodayLookAdGetDoubleTimes = "todaylookadgetdoubletimes";
    public const string EndLessTargetRecord = "endlesstargetrecord_{0}"; // r目标挑战关卡 = 目标值

    /// <summary>
    /// Filled by InitMissionData with positive saved star counts and extended by SetMissionStar. A
    /// chapter with nothing recorded has no entry at all, so every read here goes through
    /// TryGetValue.
    /// </summary>
    public Dictionary<int, Dictionary<int, int>> missionDatas; // r保存数据 <章节,<关卡,星数>>
    /// <summary>
    /// Saved under "curchapter" and read back in Init with 1 as the default, so a new player starts
    /// with chapter 1 open.
    /// </summary>
    public int CurChapter { get; private set; } // 解锁到的最大章节
    public int SelectChapter { get; private set; }
    public int SelectMission { get; private set; }
    /// <summary>
    /// Set by OnSelectMission. StartFight and the in-fight methods dereference it without a null
    /// check, so a mission must be selected first.
    /// </summary>
    private MissionConf curMissionConf;
    public List<int> CurSelectItems { get; private set; } // r关卡选择的宠物

    /// <summary>
    /// Captured at the end of StartFight; UpdateBatter, OnFoodSell, AddGold and the other InPlot
    /// checks read it.
    /// </summary>
    private FightScene fightScene;
    public PlotConf PlotConf { get; private set; }
    /// <summary>
    /// Gold earned outside plot play. AddGold routes plot-time gold to PlotGold instead, and OnWin
    /// and CanelReLive pay both out together.
    /// </summary>
    public int CurGold;
    public int PlotGold;
    public int MaxTargetNum { get; private set; }
    public ZProperty<int> CurTargetNum { get; private set; } // r当前目标完成数
    public ZProperty<int> CurLimitNum; // r当前限制值
    public int CurStarNum { get; private set; } // r当前获得星星数量
    /// <summary>
    /// Next index into curMissionConf.foodmap, advanced by GetNeedFood and reset by ResetData.
    /// </summary>
    private int curNeedIndex; // r当前食物需求index

    /// <summary>
    /// The ZProperty holders are created once here; ResetData only sets their Value and never
    /// replaces them.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        CurChapter = DataUtils.GetIntData("curchapter", 1);
        CurSelectItems = new List<int>();
        CurTargetNum = new ZProperty<int>();
        CurLimitNum = new ZProperty<int>();
        BatterNum = new ZProperty<int>();
        alreadyEnterLevel = new Dictionary<int, int>();
        InitMissionData();
    }

    /// <summary>
    /// Rebuilds missionDatas from storage by probing one star key per configured mission of every
    /// configured chapter.
    /// </summary>
    private void InitMissionData()
    {
        missionDatas = new Dictionary<int, Dictionary<int, int>>();
        var confs = Singleton<ChapterConfMgr>.Instance.GetAllModel();
        foreach (var conf in confs)
        {
            var missions = Singleton<ChapterConfigHepler>.Instance.GetMissions(conf.id);
            if (missions != null)
            {
                Dictionary<int, int> missionData = null;
                foreach (var key in missions.Keys)
                {
                    // An absent key reads as 0, and 0 is treated like a mission never passed, so
                    // it is left out.
                    int missionStar = DataUtils.GetIntData(string.Format(ChapterStarKey, conf.id, key), 0);
                    if (missionStar > 0)
                    {
                        if (missionData == null)
                            missionData = new Dictionary<int, int>();
                        missionData.Add(key, missionStar);
                    }
                }
                if (missionData != null)
                    missionDatas.Add(conf.id, missionData);
            }
        }
    }

    /// <summary>
    /// Example: unlockId 3005 gives chapter 3 and raises CurChapter to at least 3. It gives one
    /// star to each of 3001 to 3004 that has none, which leaves 3005 unlocked through
    /// IsUnLockMission.
    /// </summary>
    public void GMUnLockAllMission(int unlockId)
    {
        int chapter = unlockId / 1000;
        // Only raises CurChapter; a lower unlockId leaves it as it was.
        CurChapter = CurChapter < chapter ? chapter : CurChapter;
        DataUtils.SaveData("curchapter", CurChapter);

        Dictionary<int, int> missions = null;
        // SetMissionStar writes under SelectChapter, so it points at this chapter while the stars
        // are given.
        int selectChapter = SelectChapter;
        SelectChapter = chapter;
        if (missionDatas.TryGetValue(chapter, out missions))
        {
            for (int i = chapter * 1000 + 1; i < unlockId; i++)
            {
                // Missions that already have stars keep them; only empty ones get a single star.
                if (!missions.ContainsKey(i))
                {
                    UpdateIsAlreadyEnterLevel(i);
                    SetMissionStar(i, 1);
                }
            }
        }
        else
        {
            for (int i = chapter * 1000 + 1; i < unlockId; i++)
            {
                UpdateIsAlreadyEnterLevel(i);
                SetMissionStar(i, 1);
            }
        }
        SelectChapter = selectChapter;
        Singleton<KitchenComponent>.Instance.SortKitchenConf();


    }


    #region 战斗场景相关

    // 10001 = 第{0}章 {1}
    public string GetMissionName()
    {
        // The second argument is the mission's place in its chapter: mission 2003 in chapter 2
        // gives 3.
        return Singleton<StringConfMgr>.Instance.GetLanguage(10001, SelectChapter, SelectMission - SelectChapter * 1000);
    }
    public string GetScenePath()
    {
        return string.Format("Chapter{0}", SelectChapter);
    }

    /// <summary>
    /// The target comes from the first positive of tGood, tFood and tGold, and the limit comes from
    /// lPeople before lTime. When none of a group is positive, the previous MaxTargetNum or
    /// CurLimitNum value stays.
    /// </summary>
    private void ResetData()
    {
        if (curMissionConf.tGood > 0)
            MaxTargetNum = curMissionConf.tGood;
        else if (curMissionConf.tFood > 0)
            MaxTargetNum = curMissionConf.tFood; // 收集美食目标
        else if (curMissionConf.tGold > 0)
            MaxTargetNum = curMissionConf.tGold; // 收集收入目标

        if(curMissionConf.lPeople>0)
            CurLimitNum.Value = curMissionConf.lPeople; // 来人次数
        else if(curMissionConf.lTime>0)
            CurLimitNum.Value = curMissionConf.lTime; // 时间限制

        CurTargetNum.Value = 0;
        CurStarNum = 0;
        RestBatterNum();
        BatterGold = 0;
        MaxBatterNum = 0;
        CurGold = 0;
        PlotGold = 0;
        curNeedIndex = 0;
    }

    /// <summary>
    /// Hands out foodmap entries in a loop. With three entries, successive calls return foodmap[0],
    /// [1], [2], then [0] again, because the index wraps to 0 once it equals the length.
    /// </summary>
    public int GetNeedFood()
    {
        curNeedIndex = curNeedIndex == curMissionConf.foodmap.Length ? 0 : curNeedIndex;
        int needId = curMissionConf.foodmap[curNeedIndex];
        curNeedIndex++;
        return needId;
    }

    /// <summary>
    /// Drops the item picks so the next selection starts with none.
    /// </summary>
    public void OnLeaveFight()
    {
        CurSelectItems.Clear();
    }

    // r开始挑战关卡
    public void StartFight()
    {
        // The mission is marked as entered and the counters are reset before items and energy are
        // spent. The scene reference is taken last, after EnterScene.
        UpdateIsAlreadyEnterLevel(curMissionConf.id);
        ResetData();

        // Each picked item is consumed once and reported twice: to Task5 with the item id as data,
        // and to Task13 with 1.
        for (int i = 0; i < CurSelectItems.Count; i++)
        {
            Singleton<ItemComponent>.Instance.SubItem(CurSelectItems[i], 1);
            Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task5, CurSelectItems[i], 1);
            Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task13, 1, 1);
        }
        // One unit of EnergyId is spent per start; OnWin gives it back only on a first clear.
        Singleton<ItemComponent>.Instance.SubMoney(Singleton<ItemComponent>.Instance.EnergyId, 1);
        // GetPlot returns the first not-yet-completed plot attached to this mission. It returns
        // null when there is none or when plots are switched off.
        PlotConf = Singleton<PlotComponent>.Instance.GetPlot(SelectMission, 1);
        Singleton<SceneMgr>.Instance.EnterScene("FightScene");
        // The as-cast leaves fightScene null when the current scene is not a FightScene.
        fightScene = Singleton<SceneMgr>.Instance.GetCurScene() as FightScene;
    }

    #endregion


    #region 选择关卡相关

    /// <summary>
    /// Only chapters up to CurChapter can be selected. For a later chapter it shows why not or
    /// opens the unlock window, then returns false without changing SelectChapter.
    /// </summary>
    public bool OnSelectChapter(int chapterId, bool openWin = true)
    {
        if (chapterId > CurChapter)
        {
            var chapterConf = Singleton<ChapterConfMgr>.Instance.GetModel(chapterId);
            if (chapterConf == null)
            {
                // 10016 = 已经是最后一章啦
                UIUtils.ShowPopAlert(Singleton<StringConfMgr>.Instance.GetLanguage(10016));
            }
            else
            {
                // unlock_1 is compared with the count of passed missions in the chapter before.
                // With unlock_1 = 3 and two passed missions there, the alert shows instead of the
                // unlock window.
                if (chapterConf.unlock_1 > GetPassMissionNum(chapterId - 1))
                {
                    var preChapterConf = Singleton<ChapterConfMgr>.Instance.GetModel(chapterId - 1);
                    // 10015 = 通关{0}任意关卡后再来探索哦
                    UIUtils.ShowPopAlert(Singleton<StringConfMgr>.Instance.GetLanguage(10015, preChapterConf.Name));
                }
                else
                {
                    Singleton<WindowMgr>.Instance.OpenWin("ChapterUnLockWin", chapterId);
                }
            }
            return false;
        }
        else
        {
            SelectChapter = chapterId;
            // With openWin false, the chapter is selected without opening a window.
            if (openWin)
                Singleton<WindowMgr>.Instance.OpenWin("MissionWin");
            return true;
        }
    }

    /// <summary>
    /// Clears the item picks, which belong to one mission, and caches the config that StartFight
    /// and the fight use.
    /// </summary>
    public void OnSelectMission(int missionId, bool openWin = true)
    {
        CurSelectItems.Clear();
        SelectMission = missionId;
        // The lookup uses SelectChapter, so the mission's chapter must already be selected.
        curMissionConf = Singleton<ChapterConfigHepler>.Instance.GetMission(SelectChapter, SelectMission);
        if (openWin)
        {
            // Endless missions, with end set, open a different data window from normal ones.
            if (curMissionConf.end)
            {
                var win=Singleton<WindowMgr>.Instance.OpenWin("EndLessMissionDataWin");
                win.SetHideBackWin("MissionWin");
            }
            else
            {
                var win = Singleton<WindowMgr>.Instance.OpenWin("MissionDataWin");
                win.SetHideBackWin("MissionWin");
            }
        }
            
    }

    /// <summary>
    /// Sums the saved stars of every mission in the chapter; the result is 0 when the chapter has
    /// no entry.
    /// </summary>
    public int GetChapterStarNum(int id)
    {
        int starNum = 0;
        Dictionary<int, int> missions = null;
        if (missionDatas.TryGetValue(id, out missions))
        {
            foreach (var stars in missions.Values)
            {
                starNum += stars;
            }
        }
        return starNum;
    }

    /// <summary>
    /// Looks only in SelectChapter, whatever chapter missionId belongs to; the result is 0 when
    /// nothing is found.
    /// </summary>
    public int GetMissionStarNum(int missionId)
    {
        int starNum = 0;
        Dictionary<int, int> missions = null;
        if (missionDatas.TryGetValue(SelectChapter, out missions))
        {
            missions.TryGetValue(missionId, out starNum);
        }
        return starNum;
    }

    /// <summary>
    /// Writes the star count to missionDatas and to storage under SelectChapter, replacing any
    /// earlier value. OnWin calls it only when the count grows.
    /// </summary>
    private void SetMissionStar(int mid, int num)
    {
        Dictionary<int, int> missions = null;
        if (missionDatas.TryGetValue(SelectChapter, out missions))
        {
            if (missions.ContainsKey(mid))
                missions[mid] = num;
            else
                missions.Add(mid, num);
        }
        else
        {
            missions = new Dictionary<int, int>();
            missions.Add(mid, num);
            missionDatas.Add(SelectChapter, missions);
        }
        DataUtils.SaveData(string.Format(ChapterStarKey, SelectChapter, mid), num);
    }

    /// <summary>
    /// Counts missions in the chapter with a recorded star count; OnSelectChapter compares this
    /// with unlock_1.
    /// </summary>
    public int GetPassMissionNum(int chapter)
    {
        Dictionary<int, int> missions = null;
        if (missionDatas.TryGetValue(chapter, out missions))
        {
            return missions.Count;
        }
        return 0;
    }


    /// <summary>
    /// Returns 0 when no record was ever saved for the mission.
    /// </summary>
    public int GetEndLessTargetRecord(int missionid)
    {
        return DataUtils.GetIntData(string.Format(EndLessTargetRecord, missionid), 0);
    }

    public void SaveEndLessTargetRecord(int mission, int value)
    {
        DataUtils.SaveData(string.Format(EndLessTargetRecord, mission), value);
    }

    /// <summary>
    /// Derives the chapter from the id, so the result does not depend on SelectChapter.
    /// </summary>
    public bool HasPassSomeMission(int mid)
    {
        int chapter = mid / 1000;
        Dictionary<int, int> missions = null;
        return missionDatas.TryGetValue(chapter, out missions) && missions.ContainsKey(mid);
    }

    /// <summary>
    /// A chapter's first mission is open once the chapter is unlocked; any other mission is open
    /// when it or the one before it has stars. Example: 2003 is open if 2002 or 2003 is passed, and
    /// 2001 is open once CurChapter is 2 or more.
    /// </summary>
    public bool IsUnLockMission(int mid)
    {
        if (mid % 1000 == 1 && CurChapter >= mid / 1000)
            return true;
        return HasPassSomeMission(mid) || HasPassSomeMission(mid - 1);
    }

    /// <summary>
    /// r获取当前关卡配置
    /// </summary>
    /// <returns></returns>
    public MissionConf GetCurMissionConf()
    {
        // Falls back to a fresh config lookup without storing the result in curMissionConf.
        if (curMissionConf == null)
            return Singleton<ChapterConfigHepler>.Instance.GetMission(SelectChapter, SelectMission);
        return curMissionConf;
    }

    /// <summary>
    /// Returns guest configs in config order and skips id 6. A guest whose id is in the plot role
    /// list appears only once RoleUnLock reports that role unlocked; a guest with no plots always
    /// appears.
    /// </summary>
    public List<GuestConf> GetActiveGuests()
    {
        var guestConfs = Singleton<GuestConfMgr>.Instance.GetAllModel();
        List<GuestConf> activeGuest = new List<GuestConf>();
        var unLockRole = Singleton<PlotComponent>.Instance.GetRoleList();
        for (int i = 0; i < guestConfs.Length; i++)
        {
            var conf = guestConfs[i];
            if (conf.id != 6)
            {
                if (!unLockRole.Contains(conf.id) || Singleton<PlotComponent>.Instance.RoleUnLock(conf.id))
                    activeGuest.Add(conf);
            }
        }
        return activeGuest;
    }
    #endregion


    #region 章节关卡解锁相关
    public ChapterConf GetCurChapterConf()
    {
        return Singleton<ChapterConfMgr>.Instance.GetModel(SelectChapter);
    }

    /// <summary>
    /// Sets and saves CurChapter as given, without the raise-only check that GMUnLockAllMission
    /// makes.
    /// </summary>
    public void UnLockChapter(int chapter)
    {
        CurChapter = chapter;
        DataUtils.SaveData("curchapter", chapter);
    }


    #endregion

    #region 关卡道具选择

    public bool HasSelectItem(int id)
    {
        return CurSelectItems.Contains(id);
    }

    /// <summary>
    /// Adds without a duplicate check. A repeated id is added again, and StartFight then spends one
    /// item per entry.
    /// </summary>
    public void OnSelectItem(int id)
    {
        CurSelectItems.Add(id);
    }

    /// <summary>
    /// List.Remove takes out only the first matching entry.
    /// </summary>
    public void CancelItem(int id)
    {
        CurSelectItems.Remove(id);
    }

    #endregion

    #region 是否是第一次进入该关卡

    /// <summary>
    /// Cache of levels known to be entered. Only confirmed entries (value 1) are cached, so a level
    /// not yet entered is read from storage again on each check.
    /// </summary>
    private Dictionary<int, int> alreadyEnterLevel;
    public bool CheckIsAlreadyEnterLevel(int levelId)
    {
        var key = string.Format(AlreadyEnterLevel, levelId);
        int alreadyEnter = 0;
        if (!alreadyEnterLevel.TryGetValue(levelId, out alreadyEnter))
        {
            alreadyEnter = DataUtils.GetIntData(key, 0);
            if (alreadyEnter == 1)
                alreadyEnterLevel.Add(levelId, alreadyEnter);
        }
        return alreadyEnter == 1;
    }

    /// <summary>
    /// Writes the entered mark to storage at most once per level and caches it. Later calls stop at
    /// the cache hit without touching storage.
    /// </summary>
    public void UpdateIsAlreadyEnterLevel(int levelId)
    {
        var key = string.Format(AlreadyEnterLevel, levelId);
        int alreadyEnter = 0;
        if (!alreadyEnterLevel.TryGetValue(levelId, out alreadyEnter))
        {
            alreadyEnter = DataUtils.GetIntData(key, 0);
            if (alreadyEnter != 1)
            {
                alreadyEnter = 1;
                DataUtils.SaveData(key, alreadyEnter);
            }
            alreadyEnterLevel.Add(levelId, alreadyEnter);
        }
    }

    #endregion

    #region 看广告进行收获金币双倍
    /// <summary>
    /// doubleData[0] is a gold threshold, [1] a cap on the stored counter and [2] a chance out of
    /// 10000. At or above the threshold, it answers yes while the counter is below the cap and
    /// bumps the counter. Below the threshold, it rolls instead and never counts.
    /// </summary>
    public bool LookAdDouble(int gold)
    {
        var doubleData = Singleton<GlobalConfMgr>.Instance.GetDoubleGold();
        if (gold >= doubleData[0])
        {
            int adTimes = DataUtils.GetIntData(TodayLookAdGetDoubleTimes, 0);
            if (adTimes >= doubleData[1])
            {
                return false;
            }
            DataUtils.SaveData(TodayLookAdGetDoubleTimes, adTimes + 1);
        }
        else
        {
            // Range(0, 10000) yields 0 to 9999, and values up to doubleData[2] pass, so a value of
            // 2500 gives 2501 chances in 10000.
            int random = UnityEngine.Random.Range(0, 10000);
            if (random > doubleData[2])
                return false;
        }
        return true;
    }


    /// <summary>
    /// Applies only the counting half of LookAdDouble: for gold at or above the threshold, it bumps
    /// the counter while the counter is under the cap.
    /// </summary>
    public void UpdateLookAdDoubleTimes(int gold)
    {
        var doubleData = Singleton<GlobalConfMgr>.Instance.GetDoubleGold();
        if (gold >= doubleData[0])
        {
            int adTimes = DataUtils.GetIntData(TodayLookAdGetDoubleTimes, 0);
            if (adTimes >= doubleData[1])
            {
                return;
            }
            DataUtils.SaveData(TodayLookAdGetDoubleTimes, adTimes + 1);
        }
    }

    #endregion

    #region 战斗中相关操作,金币,连击,失败,胜利判断

    /// <summary>
    /// // r来人连锅次数
    /// </summary>
    public ZProperty<int> BatterNum { get; private set; }
    /// <summary>
    /// // r本次战斗金币
    /// </summary>
    public int BatterGold { get; private set; }
    /// <summary>
    /// // r本次战斗最大连锅数
    /// </summary>
    public int MaxBatterNum { get; private set; }
    /// <summary>
    /// Taken from battertime for the tier reached on each hit; RestBatterNum sets it back to 0.
    /// </summary>
    public float BatterTime { get; private set; }

    public void RestBatterNum()
    {
        BatterTime = 0;
        BatterNum.Value = 0;
    }

    /// <summary>
    /// Adds one to the chain and pays gold by tier. During plot play it returns 0 and changes
    /// nothing.
    /// </summary>
    public int UpdateBatter()
    {
        if (fightScene.InPlot)
            return 0;

        var batter = BatterNum.Value + 1;
        var len = curMissionConf.batterlevel.Length;
        int index = 0;
        // index ends at the last tier whose level the chain reaches, or 0 when none is reached.
        // With batterlevel {1, 5, 10}, a chain of 6 picks tier 1 and a chain of 12 picks tier 2.
        for (int i = 0; i < len; i++)
        {
            if (batter >= curMissionConf.batterlevel[i])
                index = i;
        }
        var gold = Singleton<GlobalConfMgr>.Instance.BatterPrice[index];
        // Chains shorter than MinBatter still count and still set BatterTime, but they pay no
        // gold.
        if (batter < Singleton<GlobalConfMgr>.Instance.MinBatter) //最小连招数
            gold = 0;
        BatterGold += gold;
        BatterTime = curMissionConf.battertime[index];
        BatterNum.Value = batter;
        if (MaxBatterNum < batter)
            MaxBatterNum = batter;
        return gold;
    }

    /// <summary>
    /// Saves MaxBatterNum as the best chain when it beats the stored one, and reports whether it
    /// did.
    /// </summary>
    public bool UpdateBatterRecord()
    {
        int saveBatterNum = DataUtils.GetIntData(BatterNumKey, 0);
        if (MaxBatterNum > saveBatterNum)
        {
            DataUtils.SaveData(BatterNumKey, MaxBatterNum);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts a sale toward food targets. In timed endless missions it also adds a second to the
    /// limit and to the fight clock.
    /// </summary>
    public void OnFoodSell()
    {
        if (fightScene.InPlot)
            return;

        if (curMissionConf.tFood > 0)
            AddTartgetNum(1);
        if (curMissionConf.lTime > 0 && curMissionConf.end)
        {
            CurLimitNum.Value += 1; // r限制时间 增加
            fightScene.AddFightTime(1); //无尽章节每卖出一道菜多给1秒
        }
    }

    public void AddTartgetNum(int add)
    {
        if (fightScene.InPlot)
            return;
        CurTargetNum.Value += add;
    }

    /// <summary>
    /// Plot-time gold goes only to PlotGold and never advances a gold target.
    /// </summary>
    public void AddGold(int value)
    {
        if (fightScene.InPlot)
        {
            PlotGold += value;
        }
        else
        {
            CurGold += value;
            if (curMissionConf.tGold > 0)
                AddTartgetNum(value);
        }
    }

    /// <summary>
    /// 刷新当前星星数量,返回进度条当前长度
    /// </summary>
    public float RefreshStarNum()
    {
        // The float cast avoids integer division: 30 of 40 gives 0.75, which earns 2 stars with
        // starpercent {0.3, 0.6, 0.9}.
        var curNum = (float)CurTargetNum.Value / MaxTargetNum; // 目标完成后的进度
        var percents = curMissionConf.starpercent;
        if (curNum >= percents[2])
            CurStarNum = 3;
        else if (curNum >= percents[1])
            CurStarNum = 2;
        else if (curNum >= percents[0])
            CurStarNum = 1;
        else
            CurStarNum = 0;
        // The star check uses the raw ratio, but the returned bar length is capped at 1, so
        // overshooting the target fills the bar exactly.
        curNum = curNum > 1 ? 1 : curNum;
        return curNum;
    }

    public ReLiveType reliveType { get; private set; }
    public Action reLiveBack;
    /// <summary>
    /// A fail counts only when the mission config lists its type. It then stores the relive type
    /// and callback, pauses, opens the relive window at pos and returns true. Otherwise, and during
    /// plot play, it returns false.
    /// </summary>
    public bool OnFailType(FailType failType, Vector3 pos, Action back = null)
    {
        if (fightScene.InPlot)
            return false;

        if (curMissionConf.HasType(failType))
        {
            switch (failType)
            {
                case FailType.Angry:
                    reliveType = ReLiveType.Angry;
                    break;
                case FailType.Bad:
                    reliveType = ReLiveType.Bad;
                    break;
                case FailType.Ashcan:
                    reliveType = ReLiveType.Ashcan;
                    break;
            }
            reLiveBack = back;
            Pause();
            Singleton<WindowMgr>.Instance.OpenWin("ReLiveWin", pos);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses CurStarNum from the last RefreshStarNum call: no stars offers a relive, and any star
    /// counts as a win. Unlike OnPepEnd, it runs even during plot play.
    /// </summary>
    public void OnTimeEnd()
    {
        if (CurStarNum == 0)
        {

            Pause();
            reliveType = ReLiveType.Time;
            Singleton<WindowMgr>.Instance.OpenWin("ReLiveWin");
        }
        else
        {
            OnWin();
        }
    }

    /// <summary>
    /// Applies the same outcome rule as OnTimeEnd but is skipped during plot play. A win here also
    /// re-sorts the kitchen configs.
    /// </summary>
    public void OnPepEnd()
    {
        if (fightScene.InPlot)
            return;

        if (CurStarNum == 0)
        {
            Pause();
            reliveType = ReLiveType.Pep;
            Singleton<WindowMgr>.Instance.OpenWin("ReLiveWin");

            U8SDKInterface.Instance.UMCollect("FirstPassLevelStar", "Star_0", SelectMission.ToString());
        }
        else
        {
            OnWin();
            Singleton<KitchenComponent>.Instance.SortKitchenConf();

        }
    }

    /// <summary>
    /// Pays gold from both the fight and plot play on every win. A normal mission also pays
    /// starreward only for stars above its saved count, and refunds the spent energy on a first
    /// clear.
    /// </summary>
    public void OnWin()
    {
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnFightEnd, 1);
        SingletonMono<SoundMgr>.Instance.StopSoundBySource(SingletonMono<SoundMgr>.Instance.BGAudioSource,
            Singleton<GlobalConfMgr>.Instance.GetWinFightShowDelay());

        U8SDKInterface.Instance.UMCollect("PassLevelTimes", SelectMission.ToString(), "通关");
        U8SDKInterface.Instance.UMCollect("FirstPassLevelStar", "Star_" + CurStarNum.ToString(), SelectMission.ToString());

        Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task11, 1, 1);
        int starGot = 0;
        int first = 0;
        int savedStarNum = 0;
        // Endless missions save no stars and earn no star reward.
        if (!curMissionConf.end)
        {
            savedStarNum = GetMissionStarNum(curMissionConf.id);//r当前保存的星级
            if (savedStarNum == 0)
            {
                first = 1;
                Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task2, SelectChapter, CurStarNum);
                // A first clear with 2 stars pays starreward[0] + starreward[1].
                for (int i = 0; i < CurStarNum; i++)
                {
                    starGot += curMissionConf.starreward[i];
                }
                SetMissionStar(curMissionConf.id, CurStarNum);
            }
            else
            {
                if (savedStarNum < CurStarNum)
                {
                    // With 1 star saved and 3 now, it pays starreward[1] + starreward[2]. A result
                    // at or below the saved count pays nothing and saves nothing.
                    for (int i = savedStarNum; i < CurStarNum; i++)
                    {
                        starGot += curMissionConf.starreward[i];
                    }
                    Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task2, SelectChapter, CurStarNum - savedStarNum);
                    Singleton<TaskComponent>.Instance.UpdateMainTask();
                    SetMissionStar(curMissionConf.id, CurStarNum);
                }
            }
        }
        // first is 1 only on a first clear, so only that case returns the energy StartFight spent.
        Singleton<ItemComponent>.Instance.AddMoney(Singleton<ItemComponent>.Instance.EnergyId, first, true); //返回体力
        Singleton<ItemComponent>.Instance.AddMoney(Singleton<ItemComponent>.Instance.GoldId, CurGold + PlotGold, true);
        Singleton<ItemComponent>.Instance.AddMoney(Singleton<ItemComponent>.Instance.GotId, starGot, true);
        // Endless missions save no stars, so they cross no chapter gift threshold.
        if (!curMissionConf.end && savedStarNum < CurStarNum)
        {
            var starNum = GetChapterStarNum(SelectChapter); // 所有关卡星星数
            var conf = GetCurChapterConf();
            // prevStarNum is the chapter star total before this win; a gift is granted only when this
            // win crosses the gift threshold, so each gift is given once.
            int prevStarNum = starNum - CurStarNum + savedStarNum;
            // Example: the chapter total is 12 after a 3-star win on a mission saved at 1, so
            // prevStarNum is 10. If GetGiftStar(10) is 12, the gift is granted, since 12 ≥ 12 and
            // 10 < 12.
            var giftStar = conf.GetGiftStar(prevStarNum); // r该多少星领取
            if (starNum >= giftStar && prevStarNum < giftStar)
            {
                var giftPackConf = Singleton<GiftPackConfMgr>.Instance.GetModel(conf.gifts[giftStar]);
                for(int i =0;i< giftPackConf.itemid.Length;i++)
                {
                    Singleton<ItemComponent>.Instance.AddItemNum(giftPackConf.itemid[i], giftPackConf.num[i]);
                }
            }
        }

        SingletonMono<SoundMgr>.Instance.PlaySound(103);
        UIUtils.PlayFireworksParticle(null);
        // The lambda captures starGot and savedStarNum, so the end window shows this win's values
        // after the delay.
        SingletonMono<TimerMgr>.Instance.AddTimer(
            Singleton<GlobalConfMgr>.Instance.GetWinFightShowDelay(), 
            () => ShowEndWin(starGot,savedStarNum));
    }

    private void ShowEndWin(int starGot,int savedStarNum)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(8);
        if (curMissionConf.end)
        {
            Singleton<WindowMgr>.Instance.OpenWin("EndLessFightEndWin");
        }
        else
        {
            Singleton<WindowMgr>.Instance.OpenWin("FightEndWin",true,starGot, savedStarNum);
        }
    }

    /// <summary>
    /// Giving up after a fail still pays the gold but saves no stars. The fight-end event carries
    /// -1 where OnWin sends 1.
    /// </summary>
    public void CanelReLive()
    {
        SingletonMono<SoundMgr>.Instance.StopSoundBySource(SingletonMono<SoundMgr>.Instance.BGAudioSource,0.3f);

        Singleton<ItemComponent>.Instance.AddMoney(Singleton<ItemComponent>.Instance.GoldId, CurGold+ PlotGold, true);
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnFightEnd, -1);
        Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task7, 1, 1);
        if (curMissionConf.end)
        {
            Singleton<WindowMgr>.Instance.OpenWin("EndLessFightEndWin");
        }
        else
        {
            Singleton<WindowMgr>.Instance.OpenWin("FightEndWin", false);
        }
        SingletonMono<SoundMgr>.Instance.PlaySound(9);
    }

    #endregion
    #region 相关设置
    /// <summary>
    /// Pauses both GamePlay and DTContorl; Continue resumes both, so the two calls are meant to be
    /// paired.
    /// </summary>
    public void Pause()
    {
        SingletonMono<GamePlay>.Instance.Pause();
        DTContorl.PauseAll();
    }

    public void Continue()
    {
        SingletonMono<GamePlay>.Instance.Continue();
        DTContorl.PlayAll();
    }
    #endregion

    /// <summary>
    /// Picks an id at random from the map; a result of 0 means no pick and yields null.
    /// </summary>
    public GiftPackConf GetGiftPack(Dictionary<int,int> map)
    {
        var randomId = ZUtils.RandomInMap(map, null);
        if (randomId == 0)
            return null;
        return Singleton<GiftPackConfMgr>.Instance.GetModel(randomId);
    }
}
