// First play (comic, plot, mission 1001), the entry popup chain on the map and the tutorial guides.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FirstPlayTest
{
    const string Comic = TestWorld.UI + "/MainPanel/CartoonSimpleWin";
    const string Dialog = TestWorld.UI + "/PopPanel/PlotDialogWin";
    const string Confirm = TestWorld.UI + "/TipPanel/ConfirmationPopUpWin/objAni";

    // The comic prefab: its animation clips end with the events that turn the pages.
    static void AuthorComic()
    {
        var win = Engine.CreatePrefab("CartoonSimpleWin");
        win.AddComponent<ClipEventAttach>();
        var ani = win.AddComponent<Animation>();
        foreach (var (clip, end) in new[] { ("p1_ani", "OnP1Over"), ("p2_ani", "OnP2Over"), ("p3_ani", "OnP3Over"),
                 ("p4_show_ani", "OnP4ShowOver"), ("p4_close_ani", "OnP4CloseOver"), ("p5_ani", "OnP5Over") })
        {
            var c = new AnimationClip { name = clip };
            c.AddEvent(new AnimationEvent { time = 1f, functionName = "OnClipEvent", stringParameter = end });
            ani.AddClip(c, clip);
        }
    }

    /// <summary>Boots with the save, registers the authored content (the boot clears the registry), taps Enter;
    /// returns the exceptions the game logs from then on.</summary>
    static List<string> Enter(Action author, params (string, object)[] save)
    {
        TestWorld.Boot(save);
        author?.Invoke();
        var list = TestWorld.Exceptions();
        TestWorld.Until(() => TestWorld.Shown(TestWorld.Enter));
        TestWorld.Tap(TestWorld.Enter);
        return list;
    }

    // A new player's Enter opens the comic; Next jumps page 1 to its next stop, and from the last one to its
    // end, whose event turns to page 2; Skip asks, OK saves "firstplay". The plot of mission 1001 follows: the dialog's lines advance
    // on taps, its food line waits for the dish (cooked at the stations: FightWorld's kitchen), which saves
    // the plot; the last line ends it, the target window shows and the fight starts.
    [Fact]
    public void NewPlayerSkipsTheComicAndPlaysThePlot()
    {
        var errors = Enter(() => { AuthorComic(); FightWorld.Author(); });
        TestWorld.Until(() => TestWorld.Shown(Comic + "/btnNext"));
        var ani = Engine.Lookup(Comic).GetComponent<Animation>();
        TestWorld.Tap(Comic + "/btnNext");
        Assert.InRange(ani["p1_ani"].normalizedTime, 0.18f, 0.3f);
        for (int i = 0; i < 5; i++) TestWorld.Tap(Comic + "/btnNext");   // the last stop is the clip's end
        TestWorld.Until(() => ani["p2_ani"].enabled, 3);
        TestWorld.Tap(Comic + "/btnSkip");
        TestWorld.Until(() => TestWorld.Shown(Confirm));
        TestWorld.Tap(Confirm + "/btnOk");
        Assert.Equal(1, DataUtils.GetIntData("firstplay", 0));
        Assert.False(WindowMgr.Instance.HasShow("CartoonSimpleWin"));
        TestWorld.Until(() => WindowMgr.Instance.HasShow("PlotDialogWin"));
        TestWorld.Until(() => TestWorld.Text(Dialog + "/objRole/txtRole") != "", 5);
        TestWorld.Tap(Dialog);   // the whole line at once
        Assert.Equal("Ahoy! I heard this is the best kitchen in town.", TestWorld.Text(Dialog + "/objRole/txtRole"));
        TestWorld.Tap(Dialog);   // the next line: the player's
        TestWorld.Tap(Dialog);
        Assert.Equal("Then let me cook something for you!", TestWorld.Text(Dialog + "/objPlayer/txtPlayer"));
        TestWorld.Tap(Dialog);   // a food line: the dialog waits for the dish
        Assert.Equal(1, FightWorld.Serve());   // the plot's need 1, cooked at the stations
        TestWorld.Until(() => TestWorld.Text(Dialog + "/objRole/txtRole").StartsWith("D"), 5);
        Assert.Equal(1, DataUtils.GetIntData("plotschedulekey_1", 0));
        TestWorld.Tap(Dialog);
        Assert.Equal("Delicious! I will tell my crew.", TestWorld.Text(Dialog + "/objRole/txtRole"));
        TestWorld.Tap(Dialog);   // the end: the captain leaves, the mission's target shows
        FightWorld.PastTarget();
        Assert.False(WindowMgr.Instance.HasShow("PlotDialogWin"));
        Assert.True(((FightScene)SceneMgr.Instance.GetCurScene()).Fighting);
        Assert.Empty(errors);
    }

    const string Pop = TestWorld.UI + "/PopPanel/", Guide = TestWorld.UI + "/TipPanel/GuideWin";

    // A window that closes when its close clip's event calls the handler.
    static void ClosingWin(string win, string clip, string handler)
    {
        var go = Engine.CreatePrefab(win);
        go.AddComponent<ClipEventAttach>();
        var c = new AnimationClip { name = clip };
        c.AddEvent(new AnimationEvent { time = 1f, functionName = "OnClipEvent", stringParameter = handler });
        go.AddComponent<Animation>().AddClip(c, clip);
    }

    /// <summary>Launches again on the same save (the same day) and taps Enter.</summary>
    internal static void Relaunch(Action author = null)
    {
        var save = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
        TestWorld.Reset();
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", save);
        Program.Boot();
        author?.Invoke();
        TestWorld.Until(() => TestWorld.Shown(TestWorld.Enter));
        TestWorld.Tap(TestWorld.Enter);
    }

    // 1001 and 1002 passed (sign-in and the spin open), the map guide done. Each popup opens as the one
    // before closes: the pre-registration gift, SignWin, TurnTableWin, the oldest unclaimed mission gift.
    // A second launch the same day skips the gift and the sign-in done, and opens the spin still free.
    [Fact]
    public void ReturningPlayerGetsTheEntryPopupsInOrder()
    {
        var errors = Enter(() =>
        {
            ClosingWin("SignWin", "signCloseAni", "OnCloseAni");
            ClosingWin("TurnTableWin", "turnTableCloseAni", "OnCloseWin");
        }, ("chapterstarkey_1_1001", 3), ("chapterstarkey_1_1002", 3), ("firstplay", 1), ("guidekey_7", 1));
        TestWorld.Until(() => TestWorld.Shown(Pop + "TipWin/Image"));
        Assert.True(TestWorld.Shown(Pop + "TipWin/animObj/imgYuYueTitle"));
        Assert.Equal(1, DataUtils.GetIntData("yuyue", 0));
        int gold = ItemComponent.Instance.Gold;
        Assert.Equal(500, gold);   // gift 301: 500 gold, 50 diamonds, 3 of item 1
        Assert.Equal(50, ItemComponent.Instance.Got);
        Assert.False(WindowMgr.Instance.HasShow("SignWin"));
        TestWorld.Tap(Pop + "TipWin/Image");
        TestWorld.Until(() => TestWorld.Shown(Pop + "SignWin/animObj/btnClose"));
        TestWorld.Tap(Pop + "SignWin/animObj/GameObject/btnSign1");
        Assert.True(SignComponent.Instance.TodayIsSign());
        Assert.Equal(gold + 100, ItemComponent.Instance.Gold);   // day 1: 100 gold, in a TipWin of its own
        TestWorld.Tap(Pop + "TipWin/Image");
        Assert.False(WindowMgr.Instance.HasShow("TurnTableWin"));
        TestWorld.Tap(Pop + "SignWin/animObj/btnClose");
        TestWorld.Until(() => TestWorld.Shown(Pop + "TurnTableWin/animObj/btnClose"));
        Assert.False(WindowMgr.Instance.HasShow("GiftWin"));
        TestWorld.Tap(Pop + "TurnTableWin/animObj/btnClose");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("GiftWin"), 3);
        Assert.Empty(errors);

        Relaunch(() => ClosingWin("TurnTableWin", "turnTableCloseAni", "OnCloseWin"));
        TestWorld.Until(() => TestWorld.Shown(Pop + "TurnTableWin/animObj/btnClose"));
        Assert.False(WindowMgr.Instance.HasShow("TipWin"));
        Assert.False(WindowMgr.Instance.HasShow("SignWin"));
        Assert.Equal(gold + 100, ItemComponent.Instance.Gold);
    }

    // Guide group 7 (shown over MainWin, each step hidden by a tap on the screen) for a player back on the
    // map: GuideWin shows its talk and pauses the game; a tap chains step 8, which stays until its own tap saves
    // the group and resumes; it never shows again.
    [Fact]
    public void MapGuideShowsOnceAndPausesTheGameUntilTapped()
    {
        var errors = Enter(() => { var talk = Engine.CreatePrefab("GuideWin").transform; talk.Find("TalkPos/talk_7/text"); talk.Find("TalkPos/talk_8/text"); },
            ("chapterstarkey_1_1001", 3), ("firstplay", 1), ("yuyue", 1));
        TestWorld.Until(() => TestWorld.Shown(Guide + "/TalkPos/talk_7/text"));
        Assert.Equal("Welcome! Tap a chapter to start cooking.", TestWorld.Text(Guide + "/TalkPos/talk_7/text"));
        Assert.True(GamePlay.Instance.isPause);
        Assert.False(DataUtils.HasKey("guidekey_7"));
        TestWorld.Tap(Guide);
        TestWorld.Until(() => TestWorld.Shown(Guide + "/TalkPos/talk_8/text"), 2);
        Assert.False(TestWorld.Shown(Guide + "/TalkPos/talk_7"));   // step 7's OnHide ran before step 8's OnShow
        TestWorld.Seconds(1);
        Assert.True(TestWorld.Shown(Guide + "/TalkPos/talk_8/text"));
        Assert.Equal("Upgrade your kitchens to earn more.", TestWorld.Text(Guide + "/TalkPos/talk_8/text"));
        Assert.True(GamePlay.Instance.isPause);
        Assert.False(DataUtils.HasKey("guidekey_7"));
        TestWorld.Tap(Guide);
        TestWorld.Until(() => !WindowMgr.Instance.HasShow("GuideWin"), 2);
        Assert.False(GamePlay.Instance.isPause);
        Assert.Equal(1, DataUtils.GetIntData("guidekey_7", 0));
        Assert.False(Engine.Lookup(Guide + "/TalkPos/talk_7").activeSelf || Engine.Lookup(Guide + "/TalkPos/talk_8").activeSelf);
        Assert.False(WindowMgr.Instance.HasShow("SignWin"));   // a shown guide ends the entry chain
        Assert.Empty(errors);

        Relaunch();
        TestWorld.Until(() => WindowMgr.Instance.HasShow("SignWin"));
        Assert.False(WindowMgr.Instance.HasShow("GuideWin"));
    }

    // Guide 7 with an empty group (what a group cell of "," reads as): its tap ends it and leaves no group
    // running, so a lone type-2 step asked for later (guide 26, as the guide mission's orders ask) is refused.
    [Fact]
    public void GuideWithAnEmptyGroupLeavesNoGroupRunning()
    {
        var errors = Enter(() => GuideConfMgr.Instance.GetModel(7).group = new List<int>(),
            ("chapterstarkey_1_1001", 3), ("firstplay", 1), ("yuyue", 1));
        TestWorld.Until(() => TestWorld.Shown(Guide));
        TestWorld.Tap(Guide);
        TestWorld.Until(() => !WindowMgr.Instance.HasShow("GuideWin"), 2);
        GuideComponent.Instance.Show(26);
        TestWorld.Frames(2);
        Assert.False(WindowMgr.Instance.HasShow("GuideWin"));
        Assert.Empty(errors);
    }

    // With guides switched off (global 1022 not "1"): a guide set to show when the entry gift's TipWin
    // hides stays away when the player closes it.
    [Fact]
    public void SwitchedOffGuideDoesNotShowWhenItsWindowHides()
    {
        var errors = Enter(() =>
        {
            GlobalConfMgr.Instance.GetModel(1022).param = "0";
            var guide = GuideConfMgr.Instance.GetModel(7);
            (guide.showc, guide.showwin) = (GuideShowC.WinHide, "TipWin");
        }, ("chapterstarkey_1_1001", 3), ("firstplay", 1));
        TestWorld.Until(() => TestWorld.Shown(Pop + "TipWin/Image"));
        TestWorld.Tap(Pop + "TipWin/Image");
        TestWorld.Seconds(1);
        Assert.False(WindowMgr.Instance.HasShow("TipWin"));
        Assert.False(WindowMgr.Instance.HasShow("GuideWin"));
        Assert.Empty(errors);
    }

    // The comic left to play: the pages turn on their clips' end events; on the system dialog page Next
    // shows the next line at once, and the lines then follow by themselves until the last closes the comic.
    [Fact]
    public void ComicPlayedToItsEndSavesFirstPlay()
    {
        var errors = Enter(AuthorComic);
        TestWorld.Until(() => TestWorld.Shown(Comic + "/btnNext"));
        var ani = Engine.Lookup(Comic).GetComponent<Animation>();
        TestWorld.Until(() => ani["p4_show_ani"].enabled, 5);
        Assert.Equal(0, DataUtils.GetIntData("firstplay", 0));
        TestWorld.Until(() => !ani["p4_show_ani"].enabled, 2);
        TestWorld.Tap(Comic + "/btnNext");
        Assert.Equal("Welcome to the restaurant!", TestWorld.Text(Comic + "/objPag4/SystemDialogBox/txtSystemDes"));
        TestWorld.Until(() => TestWorld.Text(Comic + "/objPag4/txtDes") == "Guests are waiting for their food.", 3);
        TestWorld.Until(() => ani["p5_ani"].enabled, 10);
        Assert.Equal("Let's start!", TestWorld.Text(Comic + "/objPag5/txtTipDes"));
        Assert.Equal(0, DataUtils.GetIntData("firstplay", 0));
        TestWorld.Until(() => DataUtils.GetIntData("firstplay", 0) == 1, 2);
        TestWorld.Until(() => WindowMgr.Instance.HasShow("PlotDialogWin"), 10);
        Assert.Empty(errors);
    }
}
