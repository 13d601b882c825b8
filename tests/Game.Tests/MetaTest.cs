// Daily tasks, achievements, gift codes, settings and the illustrated collection: the
// menus of the map, reached from MainWin by a returning player.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MetaTest
{
    const string Main = TestWorld.UI + "/MainPanel/MainWin";

    // A returning player whose entry chain opens nothing: gift, guide, sign-in, spin and mission gift done.
    static void EnterMap(params (string key, object value)[] save)
    {
        var today = DateTime.Now.ToString();
        var all = new List<(string, object)> { ("chapterstarkey_1_1001", 3), ("firstplay", 1), ("yuyue", 1), ("guidekey_7", 1),
            ("lastsigntimeKey", today), ("lastrewardtime", today), ("missiongif_1001", 1) };
        all.AddRange(save);
        TestWorld.BootAndEnter(all.ToArray());
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MainWin") && !WindowMgr.Instance.HasShow("LoadingWin"));
    }

    // Authored list content: the window's ZScrollView lays cells out top-down in a tall viewport, from an
    // inactive template carrying the cell script; each cell is named by its place in the list.
    static ZScrollView AuthorList(GameObject win, string path, Type cell)
    {
        var view = win.transform.Find(path).gameObject;
        var scroll = view.AddComponent<ScrollRect>();
        scroll.horizontal = false;
        scroll.viewport.sizeDelta = new Vector2(1000, 2000);
        var list = view.AddComponent<ZScrollView>();
        list.templeCell.AddComponent(cell);
        list.templeCell.AddComponent<CellName>();
        list.templeCell.SetActive(false);
        return list;
    }

    class CellName : MonoBehaviour
    {
        void Awake()
        {
            int i = 0;
            foreach (Transform c in transform.parent) { if (c == transform) break; i++; }
            name = "cell" + i;
        }
    }

    // Daily tasks: Receive pays a finished one; Refresh rerolls an unfinished one for global 1015's price;
    // the ad on the map feeds the ad task; once all three are received the bundle pays, once.
    [Fact]
    public void DailyTasksPayRerollAndPayTheBundle()
    {
        var errors = TestWorld.Exceptions();
        EnterMap(("itemnumkey_1002", 10), ("dailytasknumkey_101", 10), ("dailytasknumkey_102", 3), ("dailytaskrecevedkey_102", 1),
            ("dailytasknumkey_104", 0), ("dailyupdatetime", DateTime.Now.AddDays(1).Date.AddHours(17).ToString()),
            ("dailyreceivedpackage", "1001,100;1002,10"), ("dailyisreceivedpackage", 0));
        AuthorList(Engine.CreatePrefab("TaskWin"), "animObj/ZScrollView", typeof(TaskCell));
        const string Win = TestWorld.UI + "/PopPanel/TaskWin/animObj", Cells = Win + "/ZScrollView/m_Content/m_Content/";
        TestWorld.Tap(Main + "/GameObject/btnTask");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("TaskWin"));
        TestWorld.Frames(2);
        Assert.Equal("10/10", TestWorld.Text(Cells + "cell0/txtProgress"));
        Assert.Equal("0/200", TestWorld.Text(Cells + "cell2/txtProgress"));

        // Receive the finished task: 50 gold and a TipWin.
        TestWorld.Tap(Cells + "cell0/btnReceive");
        Assert.Equal(50, ItemComponent.Instance.Gold);
        Assert.True(WindowMgr.Instance.HasShow("TipWin"));
        Assert.Equal(1, DataUtils.GetIntData("dailytaskrecevedkey_101", 0));
        Assert.True(TestWorld.Shown(Cells + "cell0/objReceived"));

        // Reroll the third for 5 diamonds: the only task of an unused type is the ad task.
        TestWorld.Tap(Cells + "cell2/btnRefresh");
        Assert.Equal(5, ItemComponent.Instance.Got);
        Assert.Equal(103, TaskComponent.Instance.dailyTask[2].id);
        Assert.False(DataUtils.HasKey("dailytasknumkey_104"));
        Assert.Equal("0/1", TestWorld.Text(Cells + "cell2/txtProgress"));

        // Watching the free-diamonds ad on the map feeds it (ads are 5 s apart from launch); receive it,
        // then the bundle.
        TestWorld.Seconds(5);
        TestWorld.Tap(Main + "/GameObject/btnReceive");
        TestWorld.Frames(3);
        Assert.Equal(1, DataUtils.GetIntData("dailytasknumkey_103", 0));
        Assert.Equal("1/1", TestWorld.Text(Cells + "cell2/txtProgress"));
        Assert.False(Engine.Lookup(Win + "/objReward/btnReward").GetComponent<Button>().enabled);
        TestWorld.Tap(Cells + "cell2/btnReceive");
        Assert.Equal(5 + 20 + 5, ItemComponent.Instance.Got);
        Assert.True(Engine.Lookup(Win + "/objReward/btnReward").GetComponent<Button>().enabled);
        TestWorld.Tap(Win + "/objReward/btnReward");
        Assert.Equal(150, ItemComponent.Instance.Gold);
        Assert.Equal(40, ItemComponent.Instance.Got);
        Assert.Equal(1, DataUtils.GetIntData("dailyisreceivedpackage", 0));
        Assert.True(TestWorld.Shown(Win + "/objReward/objReceived"));
        Program.Tap(Win + "/objReward/btnReward");
        TestWorld.Frames(1);
        Assert.Equal(150, ItemComponent.Instance.Gold);
        Assert.Empty(errors);
    }

    // The list renews when the saved deadline passes, here while TaskWin is open: three new tasks of
    // distinct types, nothing received, the bundle claimable again, the next deadline 17:00 tomorrow.
    // A reroll without the diamonds for it sends the player to FreeGetGotWin and keeps the task.
    [Fact]
    public void DailyTasksRenewAtTheDeadline()
    {
        var errors = TestWorld.Exceptions();
        var deadline = DateTime.Now.AddSeconds(5);
        EnterMap(("dailytasknumkey_101", 10), ("dailytaskrecevedkey_101", 1), ("dailytasknumkey_102", 3), ("dailytaskrecevedkey_102", 1),
            ("dailytasknumkey_104", 200), ("dailytaskrecevedkey_104", 1), ("dailyupdatetime", deadline.ToString()),
            ("dailyreceivedpackage", "1001,100;1002,10"), ("dailyisreceivedpackage", 1));
        AuthorList(Engine.CreatePrefab("TaskWin"), "animObj/ZScrollView", typeof(TaskCell));
        const string Cells = TestWorld.UI + "/PopPanel/TaskWin/animObj/ZScrollView/m_Content/m_Content/";
        TestWorld.Tap(Main + "/GameObject/btnTask");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("TaskWin"));
        Assert.True(TestWorld.Shown(Cells + "cell0/objReceived"));
        while (DateTime.Now <= deadline.AddSeconds(1)) System.Threading.Thread.Sleep(100);
        TestWorld.Frames(2);
        Assert.Equal(new[] { 103, 101, 102 }, TaskComponent.Instance.dailyTask.ConvertAll(t => t.id));
        Assert.False(DataUtils.HasKey("dailytasknumkey_104"));
        Assert.Equal(0, DataUtils.GetIntData("dailytaskrecevedkey_101", 0));
        Assert.Equal("0/1", TestWorld.Text(Cells + "cell0/txtProgress"));
        Assert.False(TestWorld.Shown(Cells + "cell0/objReceived"));
        Assert.Equal(0, DataUtils.GetIntData("dailyisreceivedpackage", 1));
        Assert.Equal(DateTime.Now.Date.AddDays(1).AddHours(17).ToString(), DataUtils.GetStringData("dailyupdatetime"));
        TestWorld.Tap(Cells + "cell1/btnRefresh");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("FreeGetGotWin"));
        Assert.Equal(101, TaskComponent.Instance.dailyTask[1].id);
        Assert.Equal(0, ItemComponent.Instance.Got);
        Assert.Empty(errors);
    }

    // Main tasks: the claimable one first; Receive pays it, saves it and unlocks its successor (preid), listed
    // above the claimed one. The star task's count (4 stars in chapter 1) is capped at its target, so it pays too.
    [Fact]
    public void AchievementReceiveUnlocksTheNext()
    {
        var errors = TestWorld.Exceptions();
        EnterMap(("chapterstarkey_1_1001", 2), ("chapterstarkey_1_1002", 2), ("maintasknumkey_1", 1));
        AuthorList(Engine.CreatePrefab("AchievementWin"), "animObj/ZScrollView", typeof(AchievementCell));
        const string Cells = TestWorld.UI + "/PopPanel/AchievementWin/animObj/ZScrollView/m_Content/m_Content/";
        TestWorld.Tap(Main + "/GameObject/btnAchievement");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("AchievementWin"));
        Assert.Equal("Win a mission", TestWorld.Text(Cells + "cell0/txtAchievementTitle"));
        Assert.False(TestWorld.Shown(Cells + "cell1"));
        TestWorld.Tap(Cells + "cell0/objNotReached/btnReceive");
        Assert.Equal(10, ItemComponent.Instance.Got);
        Assert.True(WindowMgr.Instance.HasShow("TipWin"));
        Assert.Equal(1, DataUtils.GetIntData("maintaskrecevedkey_1", 0));
        Assert.Equal("Win a mission", TestWorld.Text(Cells + "cell3/txtAchievementTitle"));
        Assert.True(TestWorld.Shown(Cells + "cell3/objReceived"));
        Assert.False(TestWorld.Shown(Cells + "cell3/objNotReached"));
        Assert.Equal("Star collector", TestWorld.Text(Cells + "cell0/txtAchievementTitle"));
        Assert.Equal("3/3", TestWorld.Text(Cells + "cell0/objNotReached/txtProgress"));
        TestWorld.Tap(TestWorld.UI + "/PopPanel/TipWin/Image");
        int gold = ItemComponent.Instance.Gold;
        TestWorld.Tap(Cells + "cell0/objNotReached/btnReceive");
        Assert.Equal(gold + 200, ItemComponent.Instance.Gold);
        Assert.Equal(1, DataUtils.GetIntData("maintaskrecevedkey_2", 0));
        Assert.Empty(errors);
    }

    static List<string> Logs()
    {
        var list = new List<string>();
        Application.logMessageReceived += (msg, trace, type) => list.Add(msg);
        return list;
    }

    const string Set = TestWorld.UI + "/PopPanel/SetWin/animObj";

    // Alerts closer than half a second of the device clock are dropped: wait before the next one.
    static void AlertGap() { System.Threading.Thread.Sleep(600); }

    static void Redeem(string code)
    {
        Assert.True(Program.Type(Set + "/objInputField", code));
        TestWorld.Tap(Set + "/btnExchange");
        TestWorld.Frames(2);
    }

    // A known code grants its items once (TipWin) and is remembered; an unknown, a used one, or one whose
    // kind is used up (ONCE and ONCE2 share a kind allowed once) gets its alert and grants nothing.
    [Fact]
    public void GiftCodesRedeemOnceWithinTheirKind()
    {
        var errors = TestWorld.Exceptions();
        EnterMap();
        TestWorld.Tap(Main + "/btnSet");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("SetWin"));
        Redeem("NOPE");
        Assert.Equal("Unknown gift code", TestWorld.Alert());
        Redeem("TEST");
        Assert.Equal((1000, 100), (ItemComponent.Instance.Gold, ItemComponent.Instance.Got));
        Assert.True(WindowMgr.Instance.HasShow("TipWin"));
        Assert.Equal(1, DataUtils.GetIntData("giftcodekey_TEST", 0));
        AlertGap();
        Redeem("TEST");
        Assert.Equal("This gift code was already used", TestWorld.Alert());
        Assert.Equal((1000, 100), (ItemComponent.Instance.Gold, ItemComponent.Instance.Got));
        Redeem("ONCE");
        Assert.Equal(3, ItemComponent.Instance.GetItemNum(2));
        Assert.Equal(1, DataUtils.GetIntData("giftcodetypetimeskey_101", 0));
        AlertGap();
        Redeem("ONCE2");
        Assert.Equal("Gift codes of this kind are used up", TestWorld.Alert());
        Assert.Equal(100, ItemComponent.Instance.Got);
        Assert.False(DataUtils.HasKey("giftcodekey_ONCE2"));
        Assert.Empty(errors);
    }

    // The toggles mute and unmute the music source and the effect sources and save the switches; the
    // agreement buttons reach the SDK; language is to come.
    [Fact]
    public void SettingsSwitchSoundAndOpenTheAgreements()
    {
        var errors = TestWorld.Exceptions();
        var logs = Logs();
        EnterMap();
        // The free-diamonds ad's TipWin plays an effect (ads are 5 s apart from launch).
        TestWorld.Seconds(5);
        TestWorld.Tap(Main + "/GameObject/btnReceive");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("TipWin"));
        TestWorld.Frames(2);
        var sound = SoundMgr.Instance;
        var effect = Array.Find(sound.GetComponents<AudioSource>(), a => a != sound.BGAudioSource && a.clip != null);
        Assert.NotNull(effect);
        Assert.False(effect.mute);
        TestWorld.Tap(Main + "/btnSet");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("SetWin"));
        Assert.False(sound.BGAudioSource.mute);
        TestWorld.Tap(Set + "/Image/ToggleMusic");
        Assert.True(sound.BGAudioSource.mute);
        Assert.Equal(0, DataUtils.GetIntData("musicswitch", 1));
        TestWorld.Tap(Set + "/Image/ToggleSound");
        Assert.True(effect.mute);
        Assert.Equal(0, DataUtils.GetIntData("audioswitch", 1));
        TestWorld.Tap(Set + "/Image/ToggleSound");
        Assert.False(effect.mute);
        Assert.Equal(1, DataUtils.GetIntData("audioswitch", 0));
        TestWorld.Tap(Set + "/btnUserAgreement");
        TestWorld.Tap(Set + "/btnPrivacyAgreement");
        Assert.Contains("[SDK] ShowUserAgreement", logs);
        Assert.Contains("[SDK] ShowPrivacy", logs);
        TestWorld.Tap(Set + "/Image/btnLanguage");
        TestWorld.Frames(2);
        Assert.Equal("敬请期待", TestWorld.Alert());
        TestWorld.Tap(Set + "/btnClose");
        TestWorld.Until(() => !WindowMgr.Instance.HasShow("SetWin"));
        Assert.Empty(errors);
    }

    // The same switches in a fight's PauseWin (mission 1002, whose pause button shows once passed).
    [Fact]
    public void PauseWinSwitchesSound()
    {
        var errors = TestWorld.Exceptions();
        FightWorld.EnterMission(1002, ("chapterstarkey_1_1002", 1));
        TestWorld.Tap(FightWorld.Pause);
        Assert.True(WindowMgr.Instance.HasShow("PauseWin"));
        const string Pause = TestWorld.UI + "/PopPanel/PauseWin/animObj";
        TestWorld.Tap(Pause + "/objToggleMusic");
        Assert.True(SoundMgr.Instance.BGAudioSource.mute);
        Assert.Equal(0, DataUtils.GetIntData("musicswitch", 1));
        TestWorld.Tap(Pause + "/objToggleSound");
        Assert.Equal(0, DataUtils.GetIntData("audioswitch", 1));
        TestWorld.Tap(Pause + "/objToggleMusic");
        Assert.False(SoundMgr.Instance.BGAudioSource.mute);
        Assert.Equal(1, DataUtils.GetIntData("musicswitch", 0));
        Assert.Empty(errors);
    }

    // The collection: its three lists, and the close animation whose end event hides the window.
    static void AuthorIllustrated()
    {
        var win = Engine.CreatePrefab("IllustratedWin");
        AuthorList(win, "animObj/objJuan/objRole/ZScrollView", typeof(IllustratedRoleCell));
        AuthorList(win, "animObj/objJuan/objPlote/ZScrollView", typeof(IllustratedPloteCell));
        AuthorList(win, "animObj/objJuan/objDialog/ZScrollView", typeof(IllustratedDialogCell));
        win.AddComponent<ClipEventAttach>();
        var close = new AnimationClip { name = "illustratedCloseAni" };
        close.AddEvent(new AnimationEvent { time = 1f, functionName = "OnClipEvent", stringParameter = "CloseAniOver" });
        win.AddComponent<Animation>().AddClip(close, close.name);
    }

    // Roles list unlocked first; a locked one ignores taps; an unlocked one shows its plots; a completed
    // plot replays its dialog a line a tap; closing works before and after a plot was opened.
    [Fact]
    public void CollectionReplaysACompletedPlot()
    {
        var errors = TestWorld.Exceptions();
        EnterMap(("plotschedulekey_1", 1));
        AuthorIllustrated();
        const string Juan = TestWorld.UI + "/PopPanel/IllustratedWin/animObj/objJuan", List = "/ZScrollView/m_Content/m_Content/";
        const string Roles = Juan + "/objRole" + List, Plots = Juan + "/objPlote" + List, Lines = Juan + "/objDialog" + List;
        TestWorld.Tap(Main + "/GameObject/btnIllustrated");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("IllustratedWin"));
        TestWorld.Tap(Juan + "/shangZou/btnClose");
        TestWorld.Until(() => !WindowMgr.Instance.HasShow("IllustratedWin"), 3);

        TestWorld.Tap(Main + "/GameObject/btnIllustrated");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("IllustratedWin"));
        Assert.False(TestWorld.Shown(Roles + "cell0/imgMark"));
        Assert.True(TestWorld.Shown(Roles + "cell1/imgMark"));
        TestWorld.Tap(Roles + "cell1/btnRole");
        Assert.False(TestWorld.Shown(Juan + "/objPlote"));
        TestWorld.Tap(Roles + "cell0/btnRole");
        Assert.True(TestWorld.Shown(Juan + "/objPlote"));
        Assert.Equal("The Captain's Order", TestWorld.Text(Plots + "cell0/txtPloteName"));
        TestWorld.Frames(2);
        TestWorld.Tap(Plots + "cell0/btnOk");
        Assert.True(TestWorld.Shown(Juan + "/objDialog"));
        Assert.Equal("Ahoy! I heard this is the best kitchen in town.", TestWorld.Text(Lines + "cell0/objguest/txtGuestDes"));
        Assert.Equal("Captain", TestWorld.Text(Lines + "cell0/objguest/txtGuest"));
        Assert.False(TestWorld.Shown(Lines + "cell1"));
        TestWorld.Tap(Juan + "/objDialog/ZScrollView");
        Assert.Equal("Then let me cook something for you!", TestWorld.Text(Lines + "cell1/objOwn/txtOwnDes"));
        Assert.False(TestWorld.Shown(Juan + "/btnDialogOver"));
        TestWorld.Tap(Juan + "/objDialog/ZScrollView");
        Assert.Equal("Delicious! I will tell my crew.", TestWorld.Text(Lines + "cell2/objguest/txtGuestDes"));
        Assert.True(TestWorld.Shown(Juan + "/btnDialogOver"));
        TestWorld.Tap(Juan + "/btnDialogOver");
        Assert.True(TestWorld.Shown(Juan + "/objPlote"));
        TestWorld.Tap(Juan + "/shangZou/btnClose");
        TestWorld.Until(() => !WindowMgr.Instance.HasShow("IllustratedWin"), 3);
        Assert.Empty(errors);
    }
}
