// The map's main menu (gating, red dots, daily login, GM unlock) and interstitial ads on return.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTest : IDisposable
{
    const string Main = TestWorld.UI + "/MainPanel/MainWin", ConfirmOk = TestWorld.UI + "/TipPanel/ConfirmationPopUpWin/objAni/btnOk";
    readonly List<string> log = new List<string>(), errors = new List<string>();

    public MapTest() { Application.logMessageReceived += OnLog; }

    void OnLog(string msg, string trace, LogType type)
    {
        log.Add(msg);
        if (type == LogType.Exception) errors.Add(msg + trace);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Assert.Empty(errors);
    }

    int Ads => log.Count(l => l == "[SDK] ShowVideoAd" || l == "[SDK] ShowPopAd");

    // A returning player (mission 1001 won, pre-registration gift and map guide done) on the map.
    static void Map(params (string key, object value)[] save) => Map(null, save);

    static void Map(Action beforeEnter, params (string key, object value)[] save)
    {
        TestWorld.Boot(new[] { ("chapterstarkey_1_1001", (object)3), ("firstplay", 1), ("yuyue", 1), ("guidekey_7", 1) }.Concat(save).ToArray());
        TestWorld.Until(() => TestWorld.Shown(TestWorld.Enter));
        beforeEnter?.Invoke();
        TestWorld.Tap(TestWorld.Enter);
        TestWorld.Until(() => TestWorld.Shown(Main) && !WindowMgr.Instance.HasShow("LoadingWin"));
    }

    static bool BackOnMap() => SceneMgr.Instance.GetCurScene() is MainScene map && map.isActive && !WindowMgr.Instance.HasShow("LoadingWin");


    static GameObject Dot(string button) => Engine.Lookup(Main + "/" + button + "/redPoint");
    static Color Bg(string button) => Engine.Lookup(Main + "/" + button + "/imgBg").GetComponent<Image>().color;

    // Mission 1002 won opens the wheel; dots for sign-in, the free spin and, once an ad completes
    // today's daily task (the save holds task 103, "watch 1 video"), the task button.
    [Fact]
    public void MainWinShowsUnlockedButtonsAndRedDots()
    {
        Map(("chapterstarkey_1_1002", 1), ("dailytasknumkey_103", 0), ("dailyupdatetime", DateTime.Now.AddDays(1).ToString()),
            ("dailyreceivedpackage", "1001,100"));
        Assert.True(TestWorld.Shown(Main + "/btnTurnTable"));
        Assert.True(Dot("btnTurnTable").activeSelf);
        Assert.True(Dot("btnSign").activeSelf);
        Assert.False(Dot("GameObject/btnTask").activeSelf);
        Assert.False(Dot("GameObject/btnAchievement").activeSelf);
        Assert.Equal(Color.white, Bg("GameObject/btnTask"));

        TestWorld.Tap(TestWorld.UI + "/PopPanel/SignWin/animObj/GameObject/btnSign1");
        Assert.False(Dot("btnSign").activeSelf);
        TestWorld.Seconds(5); // AdManager takes no reward ad in its first 5 s
        TestWorld.Tap(Main + "/GameObject/btnReceive");
        TestWorld.Until(() => Dot("GameObject/btnTask").activeSelf, 2);
    }

    // The locked branches: the wheel (mission 1002 not won) is hidden; a locked feature (the
    // achievements, here locked behind 2001 in the loaded table) is greyed, shows no dot although a
    // main task is claimable, and its tap shows the unlock alert instead of the window.
    [Fact]
    public void LockedFeaturesAreHiddenOrGreyedWithoutDots()
    {
        Map(() => { var conf = FunctionOpenConfMgr.Instance.GetModel(6); conf.type = FunctionOpenCondition.PassLevel; conf.limit = 2001; },
            ("maintasknumkey_1", 1));
        Assert.False(TestWorld.Shown(Main + "/btnTurnTable"));
        Assert.True(TaskComponent.Instance.CheckHasCompleteMainTask());
        Assert.False(Dot("GameObject/btnAchievement").activeSelf);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), Bg("GameObject/btnAchievement"));
        Assert.Equal(Color.white, Bg("GameObject/btnStore"));

        TestWorld.Tap(Main + "/GameObject/btnAchievement");
        TestWorld.Frames(2);
        Assert.False(WindowMgr.Instance.HasShow("AchievementWin"));
        Assert.Equal("Unlocks after mission 2-1", Engine.Lookup(TestWorld.UI + "/TipPanel/AlertTip/txtAlertDes").GetComponent<Text>().text);
    }

    // The first map of a new day counts task 14 (task 3, "log in on 7 days", listed once task 1
    // is claimed) and saves the day.
    [Fact]
    public void FirstMapOfTheDayCountsTheLogin()
    {
        Map(("maintaskrecevedkey_1", 1), ("lastlogintimekey", DateTime.Now.AddDays(-1).ToString()));
        Assert.Equal(1, DataUtils.GetIntData("maintasknumkey_3", 0));
        Assert.Equal(DateTime.Today, Convert.ToDateTime(DataUtils.GetStringData("lastlogintimekey")).Date);
    }

    // A second map on the same day counts nothing and keeps the saved time.
    [Fact]
    public void SecondMapOfTheDayDoesNotCount()
    {
        var earlier = DateTime.Today.AddSeconds(1).ToString();
        Map(("maintaskrecevedkey_1", 1), ("maintasknumkey_3", 2), ("lastlogintimekey", earlier));
        Assert.Equal(2, DataUtils.GetIntData("maintasknumkey_3", 0));
        Assert.Equal(earlier, DataUtils.GetStringData("lastlogintimekey"));
    }

    // Back from more than global 1029[0] = 60 s in the background, the map shows one interstitial;
    // back from less, none; focus coming back again with no new background shows no other.
    [Fact]
    public void LongBackgroundShowsAnAdOnTheMap()
    {
        Map();
        Program.Run("pause");
        DataUtils.SaveData("BackGroundTimer", DateTime.Now.AddSeconds(-50).ToString());
        Program.Run("resume");
        TestWorld.Frames(2);
        Assert.Equal(0, Ads);
        Program.Run("pause");
        DataUtils.SaveData("BackGroundTimer", DateTime.Now.AddSeconds(-61).ToString());
        Program.Run("resume");
        TestWorld.Frames(2);
        Assert.Equal(1, Ads);
        Program.Run("resume");
        TestWorld.Frames(2);
        Assert.Equal(1, Ads);
    }

    // A long background during a fight shows its interstitial once the player is back on the map
    // (here by leaving the fight from the pause window).
    [Fact]
    public void LongBackgroundInAFightShowsAnAdBackOnTheMap()
    {
        FightWorld.EnterMission(1001, ("guidekey_7", 1));
        Program.Run("pause");
        DataUtils.SaveData("BackGroundTimer", DateTime.Now.AddSeconds(-61).ToString());
        Program.Run("resume");
        TestWorld.Frames(2);
        Assert.Equal(0, Ads);
        TestWorld.Tap(FightWorld.Pause);
        TestWorld.Until(() => TestWorld.Shown(TestWorld.UI + "/PopPanel/PauseWin/animObj/btnExit"), 5);
        TestWorld.Tap(TestWorld.UI + "/PopPanel/PauseWin/animObj/btnExit");
        TestWorld.Until(() => TestWorld.Shown(ConfirmOk), 5);
        TestWorld.Tap(ConfirmOk);
        TestWorld.Until(BackOnMap);
        TestWorld.Frames(2);
        Assert.Equal(1, Ads);
    }

    // POPADCONF "3,1001" shows an interstitial on every third return to the map after a mission
    // above 1001 is won; the save has counted two such returns ("popadshow" 3), the third shows one and
    // restarts the count. Authored: FightEndWin's combo fonts and sprites (3 styles).
    [Fact]
    public void ThirdWinReturnToTheMapShowsAnAd()
    {
        FightWorld.EnterMission(1002, ("guidekey_7", 1), ("chapterstarkey_1_1002", 3));
        var batter = Engine.CreatePrefab("FightEndWin").AddComponent<FightEndWinBatter>();
        batter.fonts = Enumerable.Range(0, 3).Select(i => Resources.Load<Font>("batter" + i)).ToList();
        batter.multiplybgs = Enumerable.Range(0, 3).Select(i => Resources.Load<Sprite>("multiply" + i)).ToList();
        PlayerPrefs.SetInt("popadshow", 3);
        while (!WindowMgr.Instance.HasShow("FightEndWin") && !WindowMgr.Instance.HasShow("ReLiveWin"))
            try { FightWorld.Serve(3); } catch (TimeoutException) { }   // serve until the 60 s run out
        const string next = TestWorld.UI + "/PopPanel/FightEndWin/animObj/objWin/btnNext";
        TestWorld.Until(() => TestWorld.Shown(next), 5);
        Assert.Equal(0, Ads);
        TestWorld.Tap(next);
        TestWorld.Until(BackOnMap);
        TestWorld.Frames(2);
        Assert.Equal(1, Ads);
        Assert.Equal(1, PlayerPrefs.GetInt("popadshow", 0));
    }

    // GM gives one star to missions 1002-1026 and 2001-2026 in their own chapters, raises
    // "curchapter" to 2 and re-sorts the kitchens (kitchen 113, entered with 1002, now leads chapter 1).
    [Fact]
    public void GmUnlocksTheMissionsOfBothChapters()
    {
        Map();
        Assert.Equal(111, KitchenComponent.Instance.GetSortKitchenConfData(1)[0].id);
        TestWorld.Tap(Main + "/GM");
        Assert.Equal(1, DataUtils.GetIntData("chapterstarkey_1_1002", 0));
        Assert.Equal(1, DataUtils.GetIntData("chapterstarkey_1_1026", 0));
        Assert.Equal(1, DataUtils.GetIntData("chapterstarkey_2_2001", 0));
        Assert.Equal(3, DataUtils.GetIntData("chapterstarkey_1_1001", 0));
        Assert.False(DataUtils.HasKey("chapterstarkey_0_1002"));
        Assert.False(DataUtils.HasKey("chapterstarkey_1_1027"));
        Assert.True(MissionComponent.Instance.HasPassSomeMission(2001));
        Assert.Equal(2, DataUtils.GetIntData("curchapter", 0));
        Assert.Equal(113, KitchenComponent.Instance.GetSortKitchenConfData(1)[0].id);
    }

}
