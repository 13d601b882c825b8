// Test helper for the fight jobs: the authored content a fight needs (a chapter scene's stations, the guest,
// NeedList and dish prefabs, with their clip events), entering mission 1001 as a returning player, and
// serving a waiting guest by tapping the stations as a user does.
// Stations built for a chapter, from its data tables (Chapter{n}_kitchen.csv / _need.csv):
//   "Food{k}"  a Food station per kitchen k (a tap pushes food k into the first bowl that takes it);
//   "Bowl{n}"  a Bowl per need n: empty -> (for a two-food need: holds its last food) -> complete dish n;
//              a tap on a complete bowl serves it, a double tap throws it away;
//   "Lajitong" the trash can.
// Dish prefabs "Need_…" (the need rows' control) show the dish on an order card.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public static class FightWorld
{
    public const string UI = TestWorld.UI;
    /// <summary>The pause button of the fight HUD.</summary>
    public const string Pause = UI + "/MainPanel/FightWin/objFight/btnPause";
    /// <summary>The OK button of the confirmation popup.</summary>
    public const string ConfirmOk = UI + "/TipPanel/ConfirmationPopUpWin/objAni/btnOk";

    /// <summary>Registers the scene builder of "Chapter{chapter}" and the guest, NeedList and dish prefabs
    /// (after the boot: TestWorld.Boot clears the registries).</summary>
    public static void Author(int chapter = 1, Action extra = null)
    {
        Engine.SceneBuilders["Chapter" + chapter] = () => { BuildKitchens(chapter); extra?.Invoke(); };
        foreach (var res in new[] { "Guest_1", "Daoke" }) Guest(res);
        NeedListPrefab();
        BatterTipPrefab();
        foreach (var need in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Assets/Configs/Chapter" + chapter + "_need.csv")).Skip(1))
        {
            var cells = TableParser.ParseLine(need);
            var foods = cells[1].Split(',').Select(int.Parse).ToArray();
            Dish(cells[2], foods[foods.Length - 1], int.Parse(cells[0]));
        }
    }

    /// <summary>Boots a returning player straight into mission 1001 (comic seen, its plot done) with the
    /// given extra save keys, and waits until FightTargetWin has hidden and service has begun.</summary>
    public static void EnterFight(params (string key, object value)[] save)
    {
        Enter(new[] { ("firstplay", (object)1), ("plotschedulekey_1", 1) }.Concat(save).ToArray());
        PastTarget();
    }

    /// <summary>Boots with the given save, authors chapter 1 and taps UpdateWin's Enter (a player who has not
    /// passed 1001 is taken into mission 1001).</summary>
    public static void Enter(params (string key, object value)[] save)
    {
        TestWorld.Boot(save);
        Author();
        TestWorld.Until(() => Engine.Lookup(TestWorld.Enter)?.activeInHierarchy == true);
        TestWorld.Tap(TestWorld.Enter);
    }

    /// <summary>Boots a player who has passed the missions of chapter 1 before `mission` (5 energy, comic, map guide and
    /// plot seen), goes from the map (scene "Main": a chapter-1 node) through MissionWin's list to the mission's
    /// data window, taps Start and waits until service has begun. Extra save keys override the defaults.</summary>
    public static void EnterMission(int mission, params (string key, object value)[] save) => EnterMission(mission, null, save);

    /// <summary>As EnterMission, with more objects built into the chapter scene after the standard stations.</summary>
    public static void EnterMission(int mission, Action extra, params (string key, object value)[] save)
    {
        var keys = save.ToList();
        for (int m = 1001; m < mission; m++) keys.Add(("chapterstarkey_1_" + m, 3));
        keys.AddRange(new (string, object)[] { ("firstplay", 1), ("plotschedulekey_1", 1), ("yuyue", 1), ("guidekey_7", 1), ("itemnumkey_1003", 5) });
        if (mission == 1001) keys.Add(("chapterstarkey_1_1001", 1));   // a returning player has passed 1001
        TestWorld.Boot(keys.GroupBy(k => k.Item1).Select(g => g.First()).ToArray());
        Author(1, extra);
        AuthorMap();
        TestWorld.Until(() => Engine.Lookup(TestWorld.Enter)?.activeInHierarchy == true);
        TestWorld.Tap(TestWorld.Enter);
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MainWin") && !WindowMgr.Instance.HasShow("LoadingWin"));
        TestWorld.Tap("Chapter1");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MissionWin"));
        Engine.Lookup(List).GetComponent<ScrollRect>().content.localPosition = new Vector3(0, (mission - 1001) * 100f, 0);
        TestWorld.Frames(2);
        TestWorld.Tap(List + "/m_Content/m_Content/MissionCell(Clone)/button");
        // the last mission of a chapter is endless: its data window is EndLessMissionDataWin
        string dataWin = Singleton<ChapterConfigHepler>.Instance.GetMission(1, mission).end ? "EndLessMissionDataWin" : "MissionDataWin";
        TestWorld.Until(() => WindowMgr.Instance.HasShow(dataWin));
        TestWorld.Tap(UI + "/PopPanel/" + dataWin + "/animObj/btnStart");
        PastTarget();
    }

    const string List = UI + "/PopPanel/MissionWin/animObj/ZScrollView";

    // Scene "Main" with one chapter node, and MissionWin's list (one cell in view) cloning a MissionCell.
    public static void AuthorMap()
    {
        Engine.SceneBuilders["Main"] = () =>
        {
            new GameObject("MapBounds").AddComponent<BoxCollider2D>().size = new Vector2(10.8f, 40f);
            var node = new GameObject("Chapter1") { tag = "Chapter" };
            node.SetActive(false);
            node.transform.position = new Vector3(0, 5f, 0);
            new GameObject("objlock").transform.SetParent(node.transform, false);
            node.AddComponent<Animation>();
            node.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
            node.AddComponent<ChapterControl>().chapterId = 1;
            node.SetActive(true);
        };
        var list = Engine.CreatePrefab("MissionWin").transform.Find("animObj/ZScrollView").gameObject;
        list.AddComponent<ScrollRect>().horizontal = false;
        var cell = list.transform.Find("MissionCell").gameObject;
        cell.AddComponent<MissionCell>();
        list.AddComponent<ZScrollView>().templeCell = cell;
    }

    /// <summary>Waits until FightTargetWin has shown and hidden again (service starts then).</summary>
    public static void PastTarget()
    {
        TestWorld.Until(() => WindowMgr.Instance.HasShow("FightTargetWin"));
        TestWorld.Until(() => !WindowMgr.Instance.HasShow("FightTargetWin"));
    }

    /// <summary>The dishes on the order cards now shown (one entry per dish still wanted), oldest guest first.</summary>
    public static List<KitchenControl> Orders() =>
        Engine.Roots().SelectMany(r => r.GetComponentsInChildren<KitchenControl>(false))
            .Where(k => k.IsNeed && k.gameObject.activeInHierarchy && k.transform.parent != null && k.transform.parent.name.StartsWith("NeedList")).ToList();

    /// <summary>Waits for an order, then makes and serves its first dish by tapping the stations; returns the need id.</summary>
    public static int Serve(float seconds = 30)
    {
        TestWorld.Until(() => Orders().Count > 0, seconds);
        var dish = Orders()[0];
        int need = dish.GetCurStatus().stateId;
        Make(need);
        TapWorld("Bowl" + need);
        TestWorld.Seconds(0.5f);   // the dish flies to the order card
        return need;
    }

    /// <summary>Taps the food stations that fill Bowl{need} (the bowl is then complete).</summary>
    public static void Make(int need)
    {
        var foods = Singleton<ChapterConfigHepler>.Instance.GetNeed(Singleton<MissionComponent>.Instance.SelectChapter, need).foods;
        foreach (var food in foods.Reverse()) TapWorld("Food" + food);
    }

    /// <summary>Two taps on a station 2 frames apart: a double tap.</summary>
    public static void DoubleTap(string name)
    {
        Program.Tap(name);
        Program.Tap(name);
        TestWorld.Frames(5);
    }

    /// <summary>Taps a station of the chapter scene by name (one tap; taps 0.3 s apart are single taps).</summary>
    public static void TapWorld(string name)
    {
        TestWorld.Tap(name);
        TestWorld.Seconds(0.3f);
    }

    // ------------------------------------------------------------------ authored content

    static void BuildKitchens(int chapter)
    {
        var data = Singleton<ChapterConfigHepler>.Instance;
        var kitchens = data.GetAllKitchen(chapter).Keys.ToList();
        var needs = data.GetAllNeed(chapter).Values.ToList();
        var bowls = new Dictionary<int, KitchenControl>();
        var all = new List<GameObject>();
        for (int i = 0; i < needs.Count; i++)
        {
            var n = needs[i];
            var bowl = Station("Bowl" + n.id, ControlType.Bowl, n.foods[n.foods.Length - 1], new Vector3(-4 + 2.5f * i, -3, 0), all);
            bowl.status = Recipe(n.id, n.foods);
            bowls[n.id] = bowl;
        }
        for (int i = 0; i < kitchens.Count; i++)
        {
            int k = kitchens[i];
            var food = Station("Food" + k, ControlType.Food, k, new Vector3(-4 + 2.5f * i, -6, 0), all);
            // bowls where k completes a two-food dish come first: they take k only while holding the other food
            food.targetControl = needs.Where(n => n.foods.Contains(k)).OrderByDescending(n => n.foods.Length).Select(n => bowls[n.id]).ToList();
        }
        Station("Lajitong", ControlType.Lajitong, 0, new Vector3(4.5f, -8, 0), all);
        foreach (var go in all) go.SetActive(true);
    }

    /// <summary>A "Kitchen"-tagged station with a collider, inactive until the caller activates it (added to `all`).</summary>
    public static KitchenControl Station(string name, ControlType type, int kitchenId, Vector3 pos, List<GameObject> all)
    {
        var go = new GameObject(name) { tag = "Kitchen" };
        go.SetActive(false);   // a scene's objects wake once all their components are there
        go.transform.position = pos;
        go.AddComponent<BoxCollider>();
        var k = go.AddComponent<KitchenControl>();
        k.controlType = type;
        k.kitchenId = kitchenId;
        k.status = new List<ControlStatus>();
        k.targetControl = new List<KitchenControl>();
        all.Add(go);
        return k;
    }

    /// <summary>A FirePot "{name}" cooking kitchen k (states 0 empty, 1 cooking, 2 done, 3 burnt -> 0) with its make and burn
    /// rings ("Time": MakeProgress), and a Food station "{name}Food" of kitchen k that feeds it; both active.</summary>
    public static KitchenControl FirePot(string name, int k, Vector3 pos)
    {
        var all = new List<GameObject>();
        var pot = Station(name, ControlType.FirePot, k, pos, all);
        pot.status.AddRange(new[] {
            new ControlStatus { stateId = 0, stateType = StateType.FirstStatus },
            new ControlStatus { stateId = 1, needId = k, stateType = StateType.Make, nextStatus = 2 },
            new ControlStatus { stateId = 2, needId = k, stateType = StateType.Complate, nextStatus = 3 },
            new ControlStatus { stateId = 3, needId = k, stateType = StateType.Bad, nextStatus = 0 } });
        var time = new GameObject("Time");
        time.transform.SetParent(pot.transform, false);
        foreach (var ring in new[] { "badGress", "makeGress", "makeVariantGress", "safeTip" })
        {
            var r = new GameObject(ring);
            r.transform.SetParent(time.transform, false);
            var m = new GameObject("material");
            m.transform.SetParent(r.transform, false);
            m.AddComponent<SpriteRenderer>();
        }
        time.AddComponent<MakeProgress>();
        Station(name + "Food", ControlType.Food, k, pos + new Vector3(0, -2.5f, 0), all).targetControl.Add(pot);
        foreach (var go in all) go.SetActive(true);
        return pot;
    }

    // A bowl's states: 0 empty; for a two-food dish, 1 holding its last food; then the complete dish, whose
    // stateId is the need id (as on the dish prefab, which is what an order matches).
    static List<ControlStatus> Recipe(int need, int[] foods)
    {
        var list = new List<ControlStatus> { new ControlStatus { stateId = 0, stateType = StateType.FirstStatus } };
        if (foods.Length > 1)
            list.Add(new ControlStatus { stateId = 100 + need, needId = foods[foods.Length - 1], stateType = StateType.Make, nextStatus = 0 });
        list.Add(new ControlStatus { stateId = need, needId = need, stateType = StateType.Complate, nextStatus = 0 });
        return list;
    }

    // A guest model: its Animator's "feature" state plays the Spine animation once and, on leaving, reports
    // the end of "feature" (what the guest's animator controller holds).
    static void Guest(string res)
    {
        var g = Engine.CreatePrefab(res);
        EngineAnimator.AddStateBehaviour(g.AddComponent<Animator>(), "feature", new SpineStateMachine { callBackAni = "feature" });
    }

    // The order card: its tick ("gou") plays a clip whose end event tells the card the order is done.
    static void NeedListPrefab()
    {
        var card = Engine.CreatePrefab("NeedList");
        var gou = card.transform.Find("gou").gameObject;
        gou.SetActive(false);
        gou.AddComponent<ClipEventAttach>();
        var clip = new AnimationClip { name = "gou" };
        clip.AddEvent(new AnimationEvent { time = 1f, functionName = "OnClipEvent", stringParameter = "OnGouGouEnd" });
        gou.AddComponent<Animation>().clip = clip;
    }

    // The combo tip: one style (line, background, font, sound) for every combo count.
    static void BatterTipPrefab()
    {
        var tip = Engine.CreatePrefab("BatterTip").AddComponent<BatterTip>();
        tip.lines.Add(Resources.Load<Sprite>("batter_line"));
        tip.linebgs.Add(Resources.Load<Sprite>("batter_linebg"));
        tip.fonts.Add(Resources.Load<Font>("batter_font"));
        tip.audioClips.Add(0);
    }

    // A dish on an order card: a Bowl of the same kitchen whose complete state is the need.
    static void Dish(string address, int kitchenId, int need)
    {
        var d = Engine.CreatePrefab(address);
        var k = d.AddComponent<KitchenControl>();
        k.controlType = ControlType.Bowl;
        k.kitchenId = kitchenId;
        k.status = new List<ControlStatus> { new ControlStatus { stateId = need, needId = need, stateType = StateType.Complate } };
        d.AddComponent<BoxCollider>();
    }
}
