// Failing and reviving, the win/lose screens, endless mode and the mission gift.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class FightEndTest
{
    const string Pop = TestWorld.UI + "/PopPanel/";
    const string ReLive = Pop + "ReLiveWin/objReliveContent/";
    const string EndWin = Pop + "FightEndWin/";
    readonly ITestOutputHelper output;
    public FightEndTest(ITestOutputHelper output) { this.output = output; }

    static AnimationClip Clip(string name, params (float time, string handler, int param)[] events)
    {
        var clip = new AnimationClip { name = name };
        foreach (var (time, handler, param) in events)
            clip.AddEvent(new AnimationEvent { time = time, functionName = "OnClipEvent", stringParameter = handler, intParameter = param });
        return clip;
    }

    // A result window with its combo fonts and multiplier sprites (three of each).
    static GameObject AuthorBatter(string address)
    {
        var win = Engine.CreatePrefab(address);
        var batter = win.AddComponent<FightEndWinBatter>();
        batter.fonts = new List<Font>();
        batter.multiplybgs = new List<Sprite>();
        for (int i = 0; i < 3; i++)
        {
            batter.fonts.Add(Resources.Load<Font>("batter" + i));
            batter.multiplybgs.Add(Resources.Load<Sprite>("multiply" + i));
        }
        return win;
    }

    // FightEndWin: the combo fonts and sprites, the win panel's clip (the stars arrive one by one) and the
    // chapter gift's clips (the progress intro, then the chest move).
    static void AuthorFightEndWin()
    {
        var win = AuthorBatter("FightEndWin");
        var panel = win.transform.Find("animObj/objWin").gameObject;
        panel.AddComponent<ClipEventAttach>();
        panel.AddComponent<Animation>().clip = Clip("winAni", (0.3f, "StarArrived1", 0), (0.6f, "StarArrived2", 0),
            (0.9f, "StarArrived3", 0), (1.2f, "StarArrivedOver", 0));
        var gift = win.transform.Find("objChapterGift").gameObject;
        gift.AddComponent<ClipEventAttach>();
        var giftAni = gift.AddComponent<Animation>();
        giftAni.AddClip(Clip("showProgress", (0.5f, "OnChapterGiftAni", 1)), "showProgress");
        giftAni.AddClip(Clip("giftMove", (0.5f, "OnChapterGiftAni", 2)), "giftMove");
    }

    // GiftWin: its animator's states show the locked gift ("giftluck") and then the opened one ("GiftOpen"),
    // as the controller's activation curves do.
    static void AuthorGiftWin()
    {
        var animator = Engine.CreatePrefab("GiftWin").AddComponent<Animator>();
        EngineAnimator.AddStateBehaviour(animator, "giftluck", new Shows { show = "Lock" });
        EngineAnimator.AddStateBehaviour(animator, "GiftOpen", new Shows { show = "Opened", hide = "Lock" });
    }

    sealed class Shows : StateMachineBehaviour
    {
        public string show, hide;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo info, int layer)
        {
            animator.transform.Find(show).gameObject.SetActive(true);
            if (hide != null) animator.transform.Find(hide).gameObject.SetActive(false);
        }
    }

    // A returning player (today's sign-in, wheel and 1001's gift done) launched onto the map; returns once MainWin shows.
    static void Launch(Action author, params (string, object)[] save)
    {
        var now = DateTime.Now.ToString();
        TestWorld.Boot(new (string, object)[] { ("firstplay", 1), ("yuyue", 1), ("guidekey_7", 1), ("lastsigntimeKey", now),
            ("lastrewardtime", now), ("chapterstarkey_1_1001", 3), ("missiongif_1001", 1), ("itemnumkey_1003", 5) }.Concat(save).ToArray());
        FightWorld.Author();
        FightWorld.AuthorMap();
        author();
        TestWorld.Until(() => TestWorld.Shown(TestWorld.Enter));
        TestWorld.Tap(TestWorld.Enter);
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MainWin") && !WindowMgr.Instance.HasShow("LoadingWin"));
    }

    // Launch, then open chapter 1 on the map, the mission in list slot `slot`, and start it from its details window;
    // returns once service has begun.
    static void EnterFromMap(int slot, string dataWin, Action author, params (string, object)[] save)
    {
        Launch(author, save);
        TestWorld.Tap("Chapter1");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MissionWin"));
        var content = Engine.Lookup(Pop + "MissionWin/animObj/ZScrollView").GetComponent<ScrollRect>().content;
        content.localPosition = new Vector3(0, slot * 100f, 0);
        TestWorld.Frames(2);
        TestWorld.Tap(Pop + "MissionWin/animObj/ZScrollView/m_Content/m_Content/MissionCell(Clone)/button");
        TestWorld.Until(() => TestWorld.Shown(Pop + dataWin + "/animObj/btnStart"));
        TestWorld.Tap(Pop + dataWin + "/animObj/btnStart");
        FightWorld.PastTarget();
    }


    // On mission 1001 (3 guests, no fail types): nobody is served, so when the last guest has left with 0
    // stars ReLiveWin offers a revive for global[1007] = 10 diamonds; paying gives a new budget of
    // global[1006] = 5 guests and the fight goes on; when those run out too, closing gives up: the loss
    // screen shows, counts the food goal not met once (not the target window before the fight) and the
    // (zero) gold collected is paid.
    [Fact]
    public void RunningOutOfGuestsOffersARevive()
    {
        var errors = TestWorld.Exceptions();
        var goalFails = new List<string>();
        Application.logMessageReceived += (msg, trace, type) => { if (msg.Contains("食物未达标失败")) goalFails.Add(msg); };
        FightWorld.EnterFight(("itemnumkey_1002", 15));
        Assert.Empty(goalFails);
        TestWorld.Until(() => TestWorld.Shown(ReLive + "btnClose"), 200);
        Assert.Equal("15", TestWorld.Text(ReLive + "txtGot"));
        Assert.False(TestWorld.Shown(ReLive + "objLayut/btnAd"));
        TestWorld.Tap(ReLive + "objLayut/btnOk");
        TestWorld.Until(() => !WindowMgr.Instance.HasShow("ReLiveWin"), 1);
        Assert.Equal(5, ItemComponent.Instance.Got);
        TestWorld.Frames(2);
        Assert.Equal(4, MissionComponent.Instance.CurLimitNum.Value);   // 5, one guest already came in
        TestWorld.Until(() => TestWorld.Shown(ReLive + "btnClose"), 300);
        TestWorld.Tap(ReLive + "btnClose");
        TestWorld.Until(() => TestWorld.Shown(EndWin + "animObj"));
        Assert.True(TestWorld.Shown(EndWin + "animObj/objFail"));
        Assert.False(TestWorld.Shown(EndWin + "animObj/objWin"));
        Assert.Single(goalFails);
        Assert.Equal(0, ItemComponent.Instance.Gold);
        Assert.False(DataUtils.HasKey("chapterstarkey_1_1001"));
        Assert.Empty(errors);
    }

    // On mission 1001: serving all 4 dishes wins 3 stars. OnWin saves them, pays the star
    // rewards 5+5+10 diamonds, the gold, the first-clear energy refund and, as the chapter now has 3 stars,
    // chapter gift 101 (10 diamonds, 200 gold); FightEndWin shows the stars as new. Next plays the chapter
    // gift, shows its TipWin and returns to the map, where the mission's gift (giftmap 201: 100 gold and
    // item 2) opens; the first gift ever is free, and once it is closed the next mission's details show.
    [Fact]
    public void WinningPaysTheRewardsAndTheGiftsThenShowsTheNextMission()
    {
        var errors = TestWorld.Exceptions();
        FightWorld.Enter(("firstplay", 1), ("plotschedulekey_1", 1), ("yuyue", 1), ("guidekey_7", 1));
        AuthorFightEndWin();
        AuthorGiftWin();
        FightWorld.PastTarget();
        int energy = ItemComponent.Instance.Energy, item2 = ItemComponent.Instance.GetItemNum(2);
        for (int dish = 0; dish < 4; dish++) FightWorld.Serve();
        int gold = MissionComponent.Instance.CurGold;
        TestWorld.Until(() => TestWorld.Shown(EndWin + "animObj/objWin/getGot/objGot3"), 20);
        TestWorld.Until(() => !SoundMgr.Instance.BGAudioSource.isPlaying, 2);   // the fight music fades out (global[1021] = 1.5 s) and stops
        Assert.Equal(3, DataUtils.GetIntData("chapterstarkey_1_1001", 0));
        Assert.Equal(20 + 10, ItemComponent.Instance.Got);
        Assert.Equal(gold + 200, ItemComponent.Instance.Gold);
        Assert.Equal(energy + 1, ItemComponent.Instance.Energy);
        Assert.Equal("20", TestWorld.Text(EndWin + "animObj/objWin/objGotAndGold/objGot/txtWinGot"));
        Assert.False(TestWorld.Shown(EndWin + "animObj/objWin/btnDouble"));   // 1001 is in global[1026]
        TestWorld.Tap(EndWin + "animObj/objWin/btnNext");
        TestWorld.Until(() => TestWorld.Shown(Pop + "TipWin/Image"), 10);
        Assert.Equal("3/3", TestWorld.Text(EndWin + "objChapterGift/txtStar"));
        TestWorld.Tap(Pop + "TipWin/Image");
        TestWorld.Until(() => TestWorld.Shown(TestWorld.UI + "/MainPanel/GiftWin/Lock/btnOpen"), 15);
        Assert.False(TestWorld.Shown(TestWorld.UI + "/MainPanel/GiftWin/Lock/btnOpen/objAd"));
        TestWorld.Tap(TestWorld.UI + "/MainPanel/GiftWin/Lock/btnOpen");
        Assert.Equal(gold + 200 + 100, ItemComponent.Instance.Gold);
        Assert.Equal(item2 + 1, ItemComponent.Instance.GetItemNum(2));
        Assert.Equal("1", DataUtils.GetStringData("firstgift"));
        Assert.Equal(1, DataUtils.GetIntData("missiongif_1001", 0));
        TestWorld.Tap(TestWorld.UI + "/MainPanel/GiftWin/Opened");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MissionDataWin"), 2);
        Assert.Equal(1002, MissionComponent.Instance.SelectMission);
        Assert.Empty(errors);
    }

    // On endless mission 1003 (45 s, target 3 guests served while still patient): each dish adds a
    // second; when time runs out with stars, no stars are saved, the gold is paid and EndLessFightEndWin shows
    // this run's count against the old record (0), saving the new one; as the max target is reached for the
    // first time, Next opens the mission's gift, free for an endless mission even after a first gift.
    [Fact]
    public void EndlessRunSavesTheRecordAndFlagsTheGift()
    {
        var errors = TestWorld.Exceptions();
        EnterFromMap(2, "EndLessMissionDataWin", () => { AuthorBatter("EndLessFightEndWin"); AuthorGiftWin(); },
            ("chapterstarkey_1_1002", 1), ("missiongif_1002", 1), ("firstgift", "1"));
        Assert.Equal(1003, MissionComponent.Instance.SelectMission);
        float start = Time.time;
        int dishes = 0;
        for (; MissionComponent.Instance.CurTargetNum.Value < 3; dishes++) FightWorld.Serve();
        int gold = ItemComponent.Instance.Gold;
        TestWorld.Until(() => MissionComponent.Instance.CurLimitNum.Value == 0, 60);
        Assert.InRange(Time.time - start, 45 + dishes - 1, 45 + dishes + 1);   // 45 s plus a second per dish
        TestWorld.Until(() => TestWorld.Shown(Pop + "EndLessFightEndWin/animObj/btnNext"), 5);
        Assert.Equal(gold + MissionComponent.Instance.CurGold, ItemComponent.Instance.Gold);
        Assert.False(DataUtils.HasKey("chapterstarkey_1_1003"));
        int target = MissionComponent.Instance.CurTargetNum.Value;
        Assert.Equal(target, DataUtils.GetIntData("endlesstargetrecord_1003", 0));
        Assert.Equal(target.ToString(), TestWorld.Text(Pop + "EndLessFightEndWin/animObj/txtCurTargetNum"));
        Assert.Equal("0", TestWorld.Text(Pop + "EndLessFightEndWin/animObj/txtRecordTarget"));
        TestWorld.Tap(Pop + "EndLessFightEndWin/animObj/btnNext");
        TestWorld.Until(() => TestWorld.Shown(TestWorld.UI + "/MainPanel/GiftWin/Lock/btnOpen"), 15);
        Assert.False(TestWorld.Shown(TestWorld.UI + "/MainPanel/GiftWin/Lock/btnOpen/objAd"));
        TestWorld.Tap(TestWorld.UI + "/MainPanel/GiftWin/Lock/btnOpen");
        Assert.Equal(1, DataUtils.GetIntData("missiongif_1003", 0));
        Assert.Empty(errors);
    }

    // On mission 1002 (60 s, fails on Angry/Bad/Ashcan): an unserved guest's patience runs out,
    // so ReLiveWin first highlights the failure; with 5 diamonds, paying the 10 is refused and FreeGetGotWin
    // opens instead, then ReLiveWin comes back on its close; past mission global[1031] an ad revives (all
    // guests' patience refills). When time runs out with 0 stars the revive offer is for time; giving up shows
    // the loss screen, whose Upgrade opens UpGradeWin and whose Replay restarts 1002 in place (not passed).
    [Fact]
    public void AngryGuestsAndTimeOutOfferRevivesAndTheLossScreenReplays()
    {
        var errors = TestWorld.Exceptions();
        EnterFromMap(1, "MissionDataWin", () =>
        {
            AuthorBatter("FightEndWin");
            Engine.CreatePrefab("ReLiveWin").AddComponent<HoleImage>().dbCircleMT = Resources.Load<Material>("DBCircleHole");
        }, ("itemnumkey_1002", 5));
        Assert.Equal(1002, MissionComponent.Instance.SelectMission);
        TestWorld.Until(() => TestWorld.Shown(Pop + "ReLiveWin/btnFailTip"), 60);
        Assert.Equal(ReLiveType.Angry, MissionComponent.Instance.reliveType);
        Assert.False(TestWorld.Shown(ReLive + "btnClose"));
        TestWorld.Tap(Pop + "ReLiveWin/btnFailTip");
        TestWorld.Tap(ReLive + "objLayut/btnOk");
        TestWorld.Until(() => TestWorld.Shown(Pop + "FreeGetGotWin/animObj/btnClose"), 2);
        Assert.Equal(5, ItemComponent.Instance.Got);
        TestWorld.Tap(Pop + "FreeGetGotWin/animObj/btnClose");
        TestWorld.Until(() => TestWorld.Shown(ReLive + "objLayut/btnAd"), 2);
        TestWorld.Tap(ReLive + "objLayut/btnAd");
        TestWorld.Until(() => !WindowMgr.Instance.HasShow("ReLiveWin"), 2);
        Assert.Equal(5, ItemComponent.Instance.Got);
        Func<bool> timeUp = () => MissionComponent.Instance.reliveType == ReLiveType.Time && TestWorld.Shown(ReLive + "btnClose");
        while (!timeUp())   // later guests get angry too: revive each by an ad
        {
            TestWorld.Until(() => timeUp() || TestWorld.Shown(Pop + "ReLiveWin/btnFailTip"), 70);
            if (timeUp()) break;
            TestWorld.Tap(Pop + "ReLiveWin/btnFailTip");
            TestWorld.Tap(ReLive + "objLayut/btnAd");
            TestWorld.Until(() => !WindowMgr.Instance.HasShow("ReLiveWin"), 2);
        }
        TestWorld.Tap(ReLive + "btnClose");
        TestWorld.Until(() => TestWorld.Shown(EndWin + "animObj/objFail/btnUp"), 5);
        TestWorld.Tap(EndWin + "animObj/objFail/btnUp");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("UpGradeWin"), 2);
        TestWorld.Tap(Pop + "UpGradeWin/animObj/btnClose");
        TestWorld.Until(() => TestWorld.Shown(EndWin + "animObj/objFail/btnRePlay"), 2);
        int energy = ItemComponent.Instance.Energy;
        TestWorld.Tap(EndWin + "animObj/objFail/btnRePlay");
        FightWorld.PastTarget();
        Assert.Equal(energy - 1, ItemComponent.Instance.Energy);
        Assert.Equal(60, MissionComponent.Instance.CurLimitNum.Value);
        Assert.Empty(errors);
    }

    // On mission 1002 (gold target 100 in 60 s; not in global[1026]): every guest served until time runs out wins.
    // The gold is at least global[1023] = "500,3,5000"[0], so LookAdDouble counts today's double offers (under 3: shown,
    // saved as 1) and FightEndWin shows Double; its ad adds the won gold once more, counts the label up to twice it
    // and hides the button.
    [Fact]
    public void DoubleOnTheWinScreenPaysTheGoldAgainForAnAd()
    {
        var errors = TestWorld.Exceptions();
        EnterFromMap(1, "MissionDataWin", () => AuthorBatter("FightEndWin"));
        while (MissionComponent.Instance.CurLimitNum.Value > 5) FightWorld.Serve();
        TestWorld.Until(() => TestWorld.Shown(EndWin + "animObj/objWin/btnNext"), 15);
        int won = MissionComponent.Instance.CurGold, gold = ItemComponent.Instance.Gold;
        Assert.True(won >= 500, "won " + won);
        Assert.Equal(1, DataUtils.GetIntData(MissionComponent.TodayLookAdGetDoubleTimes, 0));
        Assert.True(TestWorld.Shown(EndWin + "animObj/objWin/btnDouble"));
        TestWorld.Tap(EndWin + "animObj/objWin/btnDouble");
        TestWorld.Until(() => !TestWorld.Shown(EndWin + "animObj/objWin/btnDouble"), 2);
        Assert.Equal(gold + won, ItemComponent.Instance.Gold);
        TestWorld.Seconds(1.1f);
        Assert.Equal((2 * won).ToString(), TestWorld.Text(EndWin + "animObj/objWin/objGotAndGold/objGold/txtWinGold"));
        Assert.Empty(errors);
    }

    // For a later mission, from the entry chain: 1002 passed but its gift (giftmap 202: 5 diamonds) not taken, after a
    // first gift. GiftWin needs an ad; a failed ad grants and saves nothing; Close asks to confirm and leaves the gift
    // unclaimed, so the next launch's entry chain shows it again, where a watched ad grants and saves it.
    [Fact]
    public void ALaterGiftTakesAnAdAndAClosedOneComesBackOnTheNextLaunch()
    {
        const string Gift = TestWorld.UI + "/MainPanel/GiftWin/";
        var errors = TestWorld.Exceptions();
        Launch(AuthorGiftWin, ("chapterstarkey_1_1002", 1), ("firstgift", "1"));
        TestWorld.Until(() => TestWorld.Shown(Gift + "Lock/btnOpen"), 5);
        Assert.True(TestWorld.Shown(Gift + "Lock/btnOpen/objAd"));
        int got = ItemComponent.Instance.Got;
        TestWorld.Seconds(3);   // AdManager drops reward ad requests in its first 5 s
        SDKInterfaceAndroid.RewardFails = true;
        TestWorld.Tap(Gift + "Lock/btnOpen");
        TestWorld.Frames(3);
        Assert.Equal("广告加载失败", TestWorld.Text(TestWorld.UI + "/TipPanel/AlertTip/txtAlertDes"));
        Assert.Equal(got, ItemComponent.Instance.Got);
        Assert.False(DataUtils.HasKey("missiongif_1002"));
        TestWorld.Tap(Gift + "Lock/btnClose");
        TestWorld.Until(() => TestWorld.Shown(FightWorld.ConfirmOk), 2);
        Assert.Equal("Give up this gift?", TestWorld.Text(TestWorld.UI + "/TipPanel/ConfirmationPopUpWin/objAni/txtOkDes"));
        Assert.True(WindowMgr.Instance.HasShow("GiftWin"));
        TestWorld.Tap(FightWorld.ConfirmOk);
        TestWorld.Until(() => !WindowMgr.Instance.HasShow("GiftWin"), 2);
        Assert.Equal(got, ItemComponent.Instance.Got);
        Assert.False(DataUtils.HasKey("missiongif_1002"));

        SDKInterfaceAndroid.RewardFails = false;
        FirstPlayTest.Relaunch(AuthorGiftWin);
        TestWorld.Until(() => TestWorld.Shown(Gift + "Lock/btnOpen"), 10);
        Assert.True(TestWorld.Shown(Gift + "Lock/btnOpen/objAd"));
        TestWorld.Seconds(3);
        TestWorld.Tap(Gift + "Lock/btnOpen");
        TestWorld.Until(() => TestWorld.Shown(Gift + "Opened"), 2);
        Assert.Equal(got + 5, ItemComponent.Instance.Got);
        Assert.Equal(1, DataUtils.GetIntData("missiongif_1002", 0));
        Assert.Empty(errors);
    }
}
