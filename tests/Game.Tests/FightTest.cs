// Playing a fight (service, throwing away, the universal dish, the story segment, pause).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class FightTest
{
    const string Hud = FightWorld.UI + "/MainPanel/FightWin/objFight/";
    readonly ITestOutputHelper output;
    public FightTest(ITestOutputHelper output) { this.output = output; }


    // Mission 1001 (4 dishes wanted, 3 guests, needs 1 and 2 = kitchens 111 and 112 at level 1: 10 and 12
    // gold). Every dish served pays its price plus combo gold (2 from the third dish in a row), counts toward
    // the target, and a guest whose order is complete leaves; when the last guest has left, the 4/4 target
    // gives 3 stars and the gold is paid. (Needs the 3 guests to order 1, 1 and 2 dishes: see the RandomNum fix.)
    [Fact]
    public void ServingGuestsPaysGoldAndAdvancesTheTarget()
    {
        var errors = TestWorld.Exceptions();
        FightWorld.EnterFight();
        int gold = ItemComponent.Instance.Gold, expected = 0;
        var price = new Dictionary<int, int> { [1] = 10, [2] = 12 };
        for (int dish = 1; dish <= 4; dish++)
        {
            int need = FightWorld.Serve();
            int combo = int.Parse(TestWorld.Text(Hud + "txtBatter"));
            expected += price[need] + (combo >= 3 ? 2 : 0);
            Assert.Equal(expected, MissionComponent.Instance.CurGold);
            Assert.Equal(dish, MissionComponent.Instance.CurTargetNum.Value);
        }
        Assert.Equal("4", TestWorld.Text(Hud + "txtGetNum"));
        Assert.Equal("0", TestWorld.Text(Hud + "txtLimt"));
        TestWorld.Until(() => DataUtils.GetIntData("chapterstarkey_1_1001", 0) > 0, 20);
        Assert.Equal(3, DataUtils.GetIntData("chapterstarkey_1_1001", 0));
        Assert.Equal(gold + expected + 200, ItemComponent.Instance.Gold);   // + chapter 1's 3-star gift (pack 101)
        Assert.Empty(errors);
    }

    // Mission 1001 with its plot (1: role 2, dish need 1) not done: the role walks in and talks (the talk's
    // time is reported in 20 s steps); at the line that asks for food its dish is cooked and served (gold kept
    // apart as plot gold), which saves the plot and unlocks the role; after the last line the role leaves and
    // normal service starts.
    [Fact]
    public void StorySegmentPlaysBeforeService()
    {
        var errors = TestWorld.Exceptions();
        var talks = new List<string>();
        Application.logMessageReceived += (msg, trace, type) => { if (msg.Contains("UMCollect PlotAnimation ")) talks.Add(msg); };
        FightWorld.Enter(("firstplay", 1));
        TestWorld.Until(() => Engine.Lookup(Dialog)?.activeInHierarchy == true);
        Assert.False(WindowMgr.Instance.HasShow("FightWin"));
        for (int i = 0; i < 10 && FightWorld.Orders().Count == 0; i++) { TestWorld.Tap(Dialog); TestWorld.Seconds(1); }
        Assert.Equal(1, FightWorld.Serve());
        Assert.Equal("[SDK] UMCollect PlotAnimation PlotAnimation_20=true", Assert.Single(talks));
        TestWorld.Seconds(2);
        Assert.Equal(1, DataUtils.GetIntData("plotschedulekey_1", 0));
        Assert.True(PlotComponent.Instance.RoleUnLock(2));
        Assert.Equal((10, 0), (MissionComponent.Instance.PlotGold, MissionComponent.Instance.CurGold));
        TestWorld.Until(() => TestWorld.Text(Dialog + "/objRole/txtRole") == "Delicious! I will tell my crew.");
        TestWorld.Tap(Dialog);
        FightWorld.PastTarget();
        Assert.True(WindowMgr.Instance.HasShow("FightWin"));
        FightWorld.Serve();
        Assert.Equal(1, MissionComponent.Instance.CurTargetNum.Value);
        Assert.Empty(errors);
    }

    const string Dialog = FightWorld.UI + "/PopPanel/PlotDialogWin";

    // On mission 1002 (item 1 unlocked there) with 2 of item 1, a tap on the item station ("WanNengCai",
    // status i shows i items) serves the first dish of a waiting order and spends one.
    [Fact]
    public void UniversalDishServesAnOrder()
    {
        var errors = TestWorld.Exceptions();
        FightWorld.EnterMission(1002, ItemStation, ("itemnumkey_1", 2));
        TestWorld.Until(() => FightWorld.Orders().Count > 0);
        FightWorld.TapWorld("WanNengCai");
        TestWorld.Seconds(0.5f);
        Assert.Equal(1, ItemComponent.Instance.GetItemNum(1));
        Assert.Equal(1, DataUtils.GetIntData("itemnumkey_1", 0));
        Assert.True(MissionComponent.Instance.CurGold > 0);
        Assert.Equal(MissionComponent.Instance.CurGold, MissionComponent.Instance.CurTargetNum.Value);   // a gold target
        Assert.Empty(errors);
    }

    static void ItemStation()
    {
        var all = new List<GameObject>();
        var item = FightWorld.Station("WanNengCai", ControlType.Item, 0, new Vector3(4, -3, 0), all);
        for (int i = 0; i <= 3; i++) item.status.Add(new ControlStatus { stateId = 200 + i });
        new GameObject("num").transform.SetParent(item.transform, false);
        var speed = new GameObject("SpeedMake");
        speed.transform.SetParent(item.transform, false);
        speed.AddComponent<Animation>();
        item.gameObject.SetActive(true);
    }

    // On mission 1002, whose fail types include Ashcan, a double tap on a complete bowl that nobody
    // waits for opens ReLiveWin first and the bowl keeps its dish; reviving (10 diamonds) then throws the dish
    // away and the bowl is empty again.
    [Fact]
    public void ThrowingAFinishedBowlAwayAsksForARevive()
    {
        var errors = TestWorld.Exceptions();
        FightWorld.EnterMission(1002, ReLiveHighlight, ("itemnumkey_1002", 15));
        TestWorld.Until(() => FightWorld.Orders().Count > 0);
        int need = Unwanted();
        FightWorld.Make(need);
        need = Unwanted() == need ? need : throw new Exception("an order for the dish came in");
        var bowl = Engine.Lookup("Bowl" + need).GetComponent<KitchenControl>();
        int gold = MissionComponent.Instance.CurGold;
        FightWorld.DoubleTap("Bowl" + need);
        Assert.True(WindowMgr.Instance.HasShow("ReLiveWin"));
        Assert.Equal(need, bowl.GetCurStatus().stateId);
        const string ReLive = FightWorld.UI + "/PopPanel/ReLiveWin/";
        TestWorld.Until(() => Engine.Lookup(ReLive + "btnFailTip")?.activeInHierarchy == true);
        TestWorld.Tap(ReLive + "btnFailTip");   // dismisses the highlight of the bowl and the fail icon
        TestWorld.Tap(ReLive + "objReliveContent/objLayut/btnOk");
        TestWorld.Seconds(0.5f);
        Assert.False(WindowMgr.Instance.HasShow("ReLiveWin"));
        Assert.Equal(5, ItemComponent.Instance.Got);
        Assert.Equal(0, bowl.GetCurStatus().stateId);
        Assert.Equal(gold, MissionComponent.Instance.CurGold);   // nothing was sold
        Assert.Empty(errors);
    }

    // A fire pot (kitchen 113: 5 s to cook, burns 8 s after it is done). On mission 1002, whose fail
    // types include Bad, the burnt pot opens ReLiveWin for the Bad cause and the fight pauses; paying the revive
    // (10 diamonds) applies the Bad revive (KitchenControl.ReLiveBad): the burnt dish is done again, so on a Bad
    // mission a burnt pot never stays to be thrown away. On endless mission 1003, which lists no fail type, the pot
    // stays burnt and a double tap sends it to the trash can: the pot is empty again; a touch on the flying copy
    // does nothing.
    [Fact]
    public void BurntPotGoesToTheTrashAndABadMissionOffersARevive()
    {
        var errors = TestWorld.Exceptions();
        FightWorld.EnterMission(1002, () => { ReLiveHighlight(); HuoGuo(); }, ("itemnumkey_1002", 15));
        var pot = Burn();
        Assert.True(WindowMgr.Instance.HasShow("ReLiveWin"));
        Assert.Equal(ReLiveType.Bad, MissionComponent.Instance.reliveType);
        const string ReLive = FightWorld.UI + "/PopPanel/ReLiveWin/";
        Assert.True(Engine.Lookup(ReLive + "objReliveContent/GameObject/objBad").activeSelf);
        Assert.True(GamePlay.Instance.isPause);
        TestWorld.Tap(ReLive + "btnFailTip");
        TestWorld.Tap(ReLive + "objReliveContent/objLayut/btnOk");
        TestWorld.Seconds(0.5f);
        Assert.False(WindowMgr.Instance.HasShow("ReLiveWin") || GamePlay.Instance.isPause);
        Assert.Equal(5, ItemComponent.Instance.Got);
        Assert.Equal(StateType.Complate, pot.GetCurStatus().stateType);
        Assert.Empty(errors);

        errors = TestWorld.Exceptions();
        FightWorld.EnterMission(1003, HuoGuo);
        pot = Burn();
        Assert.False(WindowMgr.Instance.HasShow("ReLiveWin"));
        FightWorld.DoubleTap("HuoGuo");
        TestWorld.Tap("3");   // a touch on the flying copy, named by the burnt state, does nothing
        TestWorld.Seconds(0.5f);   // the burnt dish flies to the trash can
        var thrown = Engine.Roots().Single(r => r.name == "3");
        Assert.Equal(Engine.Lookup("Lajitong").transform.position, thrown.transform.position);
        Assert.False(thrown.activeSelf);
        Assert.Equal(StateType.FirstStatus, pot.GetCurStatus().stateType);
        Assert.False(WindowMgr.Instance.HasShow("ReLiveWin"));
        Assert.Empty(errors);
    }

    // A machine (kitchen 111, 3 s) that sells to no other station: a tap starts it making while the finger is
    // down; the release still lifts it back to its size, and a tap once it is done starts it again.
    [Fact]
    public void AMachineTakesTheNextTapAfterStartingToMake()
    {
        var errors = TestWorld.Exceptions();
        FightWorld.EnterMission(1001, () =>
        {
            var m = FightWorld.FirePot("Machine", 111, new Vector3(3.5f, -0.5f, 0));
            m.controlType = ControlType.Machine;
            m.status[0].nextStatus = m.status[2].nextStatus = 1;   // empty or done -> making
            m.targetControl.Add(Engine.Lookup("Bowl1").GetComponent<KitchenControl>());
        });
        var machine = Engine.Lookup("Machine").GetComponent<KitchenControl>();
        FightWorld.TapWorld("Machine");
        Assert.Equal(StateType.Make, machine.GetCurStatus().stateType);
        Assert.True(machine.transform.localScale == Vector3.one);
        TestWorld.Until(() => machine.GetCurStatus().stateType == StateType.Complate, 5);
        FightWorld.TapWorld("Machine");
        Assert.Equal(StateType.Make, machine.GetCurStatus().stateType);
        Assert.Empty(errors);
    }

    // A fire pot whose cooking restarts its steam (off, then on) half way: the steam restarts once a cook.
    [Fact]
    public void AFirePotsTimedEffectPlaysOnceACook()
    {
        var errors = TestWorld.Exceptions();
        Restarts steam = null;
        FightWorld.EnterMission(1003, () =>
        {
            HuoGuo();
            var pot = Engine.Lookup("HuoGuo").GetComponent<KitchenControl>();
            steam = new GameObject("Steam").AddComponent<Restarts>();
            steam.transform.SetParent(pot.transform, false);
            var cells = new List<StatusCell> { new StatusCell { target = steam.gameObject }, new StatusCell { target = steam.gameObject, active = true } };
            pot.status[1].childStatus = new List<ChildStatus> { new ChildStatus { atchTime = 0.5f, cells = cells } };
        });
        var huoGuo = Engine.Lookup("HuoGuo").GetComponent<KitchenControl>();
        int before = steam.count;
        FightWorld.TapWorld("HuoGuoFood");
        TestWorld.Until(() => huoGuo.GetCurStatus().stateType == StateType.Complate, 6);
        Assert.Equal(before + 1, steam.count);
        Assert.Empty(errors);
    }

    sealed class Restarts : MonoBehaviour
    {
        public int count;
        void OnEnable() => count++;
    }

    static void HuoGuo() => FightWorld.FirePot("HuoGuo", 113, new Vector3(3.5f, -0.5f, 0));

    // Puts food 113 in the fire pot and waits until it has burnt; returns the pot.
    static KitchenControl Burn()
    {
        var pot = Engine.Lookup("HuoGuo").GetComponent<KitchenControl>();
        FightWorld.TapWorld("HuoGuoFood");
        Assert.Equal(StateType.Make, pot.GetCurStatus().stateType);
        TestWorld.Until(() => pot.GetCurStatus().stateType == StateType.Bad, 16);
        TestWorld.Frames(2);
        return pot;
    }

    // ReLiveWin's hole mask highlights the failure point and the fail icon with its two-circle material.
    static void ReLiveHighlight() =>
        Engine.CreatePrefab("ReLiveWin").AddComponent<HoleImage>().dbCircleMT = Resources.Load<Material>("DoubleCircleHole");

    // A need of the mission that no order on show wants (serving one dish when every need is wanted).
    static int Unwanted()
    {
        while (true)
        {
            var wanted = FightWorld.Orders().ConvertAll(d => d.GetCurStatus().stateId);
            foreach (int need in MissionComponent.Instance.GetCurMissionConf().foodmap)
                if (!wanted.Contains(need)) return need;
            FightWorld.Serve();
        }
    }

    // On mission 1002 once passed (the pause button shows), pausing opens PauseWin and freezes the fight
    // time; GoOn resumes it; Exit asks, ends the fight and returns to the map without paying the fight's gold.
    [Fact]
    public void PauseResumeAndQuit()
    {
        var errors = TestWorld.Exceptions();
        FightWorld.EnterMission(1002, ("chapterstarkey_1_1002", 1));
        int gold = ItemComponent.Instance.Gold;
        FightWorld.Serve();
        TestWorld.Tap(FightWorld.Pause);
        Assert.True(WindowMgr.Instance.HasShow("PauseWin"));
        string left = TestWorld.Text(Hud + "txtLimt");
        TestWorld.Seconds(3);
        Assert.Equal(left, TestWorld.Text(Hud + "txtLimt"));
        TestWorld.Tap(FightWorld.UI + "/PopPanel/PauseWin/animObj/btnGoOn");
        TestWorld.Until(() => !WindowMgr.Instance.HasShow("PauseWin"), 1);
        TestWorld.Seconds(3);
        Assert.True(int.Parse(TestWorld.Text(Hud + "txtLimt")) <= int.Parse(left) - 2);
        TestWorld.Tap(FightWorld.Pause);
        TestWorld.Until(() => Engine.Lookup(FightWorld.UI + "/PopPanel/PauseWin")?.activeInHierarchy == true, 1);
        TestWorld.Tap(FightWorld.UI + "/PopPanel/PauseWin/animObj/btnExit");
        TestWorld.Until(() => Engine.Lookup(FightWorld.ConfirmOk)?.activeInHierarchy == true);
        TestWorld.Tap(FightWorld.ConfirmOk);
        TestWorld.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Main" && SceneMgr.Instance.GetCurScene() is MainScene);
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MainWin"));
        Assert.False(WindowMgr.Instance.HasShow("FightWin") || WindowMgr.Instance.HasShow("PauseWin"));
        Assert.Equal(gold, ItemComponent.Instance.Gold);
        Assert.Empty(errors);
    }
}
