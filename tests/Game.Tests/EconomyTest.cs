// The economy (kitchen upgrades, store, free diamonds, energy, sign-in, turntable).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test boots a save, authors the prefabs and scene it needs, then drives the game as a player
/// does: it taps by hierarchy path, steps frames or seconds, and checks items through ItemComponent
/// and saved keys through DataUtils. Most collect exceptions first and end by asserting that none
/// were thrown.
/// </summary>
public class EconomyTest
{
    const string Main = TestWorld.UI + "/MainPanel/MainWin", Pop = TestWorld.UI + "/PopPanel/";
    /// <summary>
    /// Day buttons are named btnSign plus the day number, so tests append "2", "3" or "6" to this
    /// prefix.
    /// </summary>
    const string Days = Pop + "SignWin/animObj/GameObject/btnSign";
    const string Store = Pop + "StoreWin/animObj", Rows = Store + "/ZScrollView/viewport/content";

    // A returning player (mission 1001 passed) whose entry chain opens nothing, plus the given keys;
    // today's daily tasks include 103 (watch an ad). The content is authored once the world is fresh.
    static void EnterMap(Action author, params (string key, object value)[] more)
    {
        // Dates are written with DateTime.ToString, the same form the tests read back with
        // Convert.ToDateTime. With lastsigntimeKey at now, today counts as signed, and
        // dailytasknumkey_103 at 0 lets tests check that one watched ad raises it to 1.
        var save = new List<(string, object)> { ("chapterstarkey_1_1001", 3), ("firstplay", 1), ("yuyue", 1), ("guidekey_7", 1),
            ("missiongif_1001", 1), ("lastsigntimeKey", DateTime.Now.ToString()),
            ("dailyupdatetime", DateTime.Now.AddDays(1).ToString()), ("dailyreceivedpackage", "1001,100"), ("dailytasknumkey_103", 0) };
        // Extra keys go after the base ones; the sign-in tests repeat lastsigntimeKey with
        // yesterday's date and expect SignWin to open, so they rely on Boot letting the later
        // entry of a key win.
        save.AddRange(more);
        TestWorld.Boot(save.ToArray());
        // The author runs after Boot has reset the world and before Enter is tapped, so its
        // prefabs and scene builders are in place before the game first asks for them.
        author?.Invoke();
        TestWorld.Until(() => Engine.Lookup(TestWorld.Enter)?.activeInHierarchy == true);
        TestWorld.Tap(TestWorld.Enter);
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MainWin") && !WindowMgr.Instance.HasShow("LoadingWin"));
    }

    /// <summary>
    /// The first item's description in TipWin holds the granted amount, such as "x500" or "x20".
    /// </summary>
    static string Tip() => Engine.Lookup(Pop + "TipWin/animObj/objItemList/objItem1/txtDes").GetComponent<Text>().text;

    // A window prefab whose animObj/ZScrollView lists cells of type T, top to bottom, all in view.
    static GameObject AuthorList<T>(string winName) where T : ZScrollCell
    {
        // The prefab is kept under the window's name; tests later reach it through Engine.Prefabs
        // to change it before the window opens.
        var win = Engine.CreatePrefab(winName);
        var view = win.transform.Find("animObj/ZScrollView");
        var scroll = view.gameObject.AddComponent<ScrollRect>();
        scroll.horizontal = false;
        scroll.viewport = view.Find("viewport").GetComponent<RectTransform>();
        // A viewport far taller than the rows keeps every row in view; tests that want a single
        // row in view shrink it to 100 high.
        scroll.viewport.sizeDelta = new Vector2(1000, 2000);
        scroll.content = view.Find("viewport/content").GetComponent<RectTransform>();
        var list = view.gameObject.AddComponent<ZScrollView>();
        list.templeCell = view.Find("viewport/content/cell").gameObject;
        // The cell script goes on the template, so every clone the list makes carries it.
        list.templeCell.AddComponent<T>();
        return win;
    }

    // Clip whose last frame calls the window's handler through ClipEventAttach.
    static void AddClip(GameObject win, string clip, string handler)
    {
        win.AddComponent<ClipEventAttach>();
        var c = new AnimationClip { name = clip };
        // The event fires one second into the clip; tests that close such a window wait 1.5 s
        // before checking that it is gone.
        c.AddEvent(new AnimationEvent { time = 1f, functionName = "OnClipEvent", stringParameter = handler });
        win.AddComponent<Animation>().AddClip(c, clip);
    }

    // The path of the i-th shown cell of a list (cells are clones of one template and share its name).
    static string Row(string content, int i)
    {
        var cells = Engine.Lookup(content).GetComponentsInChildren<ZScrollCell>();
        // A lookup by name would reach the first of the same-named clones. The new name stays on
        // that object, so later steps may reuse the path without calling Row again, as long as the
        // list has not moved that cell.
        cells[i].name = "row" + i;
        return content + "/row" + i;
    }

    // The way to a mission: the chapters' nodes on the map (5 units apart going up) and the mission list.
    static void AuthorMissions(int chapters = 1)
    {
        // The builder runs when the Main scene is built, not now; chapter 1's node sits at y 0 and
        // chapter 2's at y 5.
        Engine.SceneBuilders["Main"] = () =>
        {
            new GameObject("MapBounds").AddComponent<BoxCollider2D>().size = new Vector2(10.8f, 60f);
            for (int id = 1; id <= chapters; id++)
            {
                var node = new GameObject("Chapter" + id) { tag = "Chapter" };
                // The node stays inactive while its parts are added, so its components start
                // together once chapterId is set and it is activated.
                node.SetActive(false);
                node.transform.position = new Vector3(0, (id - 1) * 5f, 0);
                new GameObject("objlock").transform.SetParent(node.transform, false);
                node.AddComponent<Animation>();
                node.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
                node.AddComponent<ChapterControl>().chapterId = id;
                node.SetActive(true);
            }
        };
        // MissionWin's list shows MissionCell rows; OpenMission taps the first row's button.
        AuthorList<MissionCell>("MissionWin");
    }

    // ... and on to the kitchen list.
    static void AuthorUpgradeRoute()
    {
        AuthorMissions();
        AuthorList<UpGradeCell>("UpGradeWin");
    }

    const string Kitchens = Pop + "UpGradeWin/animObj/ZScrollView/viewport/content", Tips = Pop + "UpGradeTipsWin/animObj";

    // Map → chapter 1 → mission 1001.
    static void OpenMission()
    {
        TestWorld.Tap("Chapter1");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MissionWin"));
        TestWorld.Tap(Row(Pop + "MissionWin/animObj/ZScrollView/viewport/content", 0) + "/button");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MissionDataWin"));
    }

    // ... → its upgrade button.
    static void OpenKitchens()
    {
        OpenMission();
        TestWorld.Tap(Pop + "MissionDataWin/animObj/btnUp");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("UpGradeWin"));
        // Two more frames let the list fill its rows and the parts that load after the window
        // shows.
        TestWorld.Frames(2);
    }

    [Fact]
    public void KitchenUpgradeChargesGoldAndDiamondsAndRaisesTheLevel()
    {
        var errors = TestWorld.Exceptions();
        // The Gold and Got checks show itemnumkey_1001 is gold and itemnumkey_1002 diamonds: 100
        // gold and 2 diamonds here.
        EnterMap(AuthorUpgradeRoute, ("alreadyenterlevel_1001", 1), ("itemnumkey_1001", 100), ("itemnumkey_1002", 2),
            ("maintaskrecevedkey_1", 1));
        OpenKitchens();
        // Names the first three kitchen cells row0 to row2 for the paths below.
        Row(Kitchens, 0); Row(Kitchens, 1); Row(Kitchens, 2);
        Assert.Equal(("50", "0"), (TestWorld.Text(Kitchens + "/row0/objCost/txtGold"), TestWorld.Text(Kitchens + "/row0/objCost/txtDiamonds")));
        Assert.True(TestWorld.Shown(Kitchens + "/row0/objRecommend"));
        Assert.True(TestWorld.Shown(Kitchens + "/row2/imgLock"));                // 113 opens with mission 1002

        TestWorld.Tap(Kitchens + "/row0/imgIcon");                       // 111 at level 1
        TestWorld.Until(() => WindowMgr.Instance.HasShow("UpGradeTipsWin"));
        TestWorld.Frames(2);
        const string Price = Tips + "/objttribute/objUpGradeDes(Clone)/objNextLevel";
        // The price line goes from 10 now to 15 at the next level.
        Assert.Equal(("售价升高", "10", "15"), (TestWorld.Text(Price + "/txtDes"), TestWorld.Text(Price + "/GameObject/txtCurValue"), TestWorld.Text(Price + "/GameObject/txtNextValue")));
        Assert.Equal(("50", "0"), (TestWorld.Text(Tips + "/btnOk/txtCostNum"), TestWorld.Text(Tips + "/btnOk/txtCostDiamondsNum")));
        TestWorld.Tap(Tips + "/btnOk");
        // 100 − 50 leaves 50 gold; the 0-diamond cost leaves the 2 diamonds untouched.
        Assert.Equal((50, 2), (ItemComponent.Instance.Gold, ItemComponent.Instance.Got));
        Assert.Equal(2, DataUtils.GetIntData("kitchen_1_111", 1));
        Assert.Equal(50, DataUtils.GetIntData("maintasknumkey_4", 0));   // task 12: gold spent on upgrades
        Assert.Equal("<color=#FEAF3F>Burger</color>升到<color=#FCEC53>2级</color>了", TestWorld.Alert());
        // The tips window closes by itself within these three seconds.
        TestWorld.Seconds(3);
        Assert.False(WindowMgr.Instance.HasShow("UpGradeTipsWin"));
        // Level 2 of kitchen 111 costs 150 gold and 5 diamonds.
        Assert.Equal(("150", "5"), (TestWorld.Text(Kitchens + "/row0/objCost/txtGold"), TestWorld.Text(Kitchens + "/row0/objCost/txtDiamonds")));
        Assert.True(TestWorld.Shown(Kitchens + "/row0/imgGrade2"));
        Assert.True(TestWorld.Shown(Kitchens + "/row1/objRecommend"));             // now the lowest level
        Assert.False(TestWorld.Shown(Kitchens + "/row0/objRecommend"));

        System.Threading.Thread.Sleep(600);                              // alerts are half a second apart
        TestWorld.Tap(Kitchens + "/row1/imgIcon");                       // 112: 80 gold, 2 diamonds
        TestWorld.Until(() => WindowMgr.Instance.HasShow("UpGradeTipsWin"));
        TestWorld.Frames(2);
        // 80 gold are needed and 50 are held: the gold shortfall opens the store with an alert,
        // and nothing is charged.
        TestWorld.Tap(Tips + "/btnOk");
        Assert.True(WindowMgr.Instance.HasShow("StoreWin"));
        Assert.Equal("铜币不足，请先兑换铜币", TestWorld.Alert());
        TestWorld.Tap(Pop + "StoreWin/animObj/btnClose");
        TestWorld.Seconds(1);
        TestWorld.Tap(Kitchens + "/row0/imgIcon");                       // 111 at level 2: 5 diamonds
        TestWorld.Until(() => WindowMgr.Instance.HasShow("UpGradeTipsWin"));
        TestWorld.Frames(2);
        // Both 150 gold and 5 diamonds are short; the free-diamonds offer opens instead of the
        // store, so the diamond shortfall is acted on first.
        TestWorld.Tap(Tips + "/btnOk");
        Assert.True(WindowMgr.Instance.HasShow("FreeGetGotWin"));
        Assert.Equal((50, 2), (ItemComponent.Instance.Gold, ItemComponent.Instance.Got));
        // Neither refusal charged anything or raised a level.
        Assert.Equal((2, 1), (DataUtils.GetIntData("kitchen_1_111", 1), DataUtils.GetIntData("kitchen_1_112", 1)));
        Assert.Empty(errors);
    }

    // The upgrade popup closed, or confirmed short of gold or with it, before its icon has loaded (the
    // first opening loads the popup, and its icon a frame later): nothing throws and no late icon stays.
    [Fact]
    public void KitchenUpgradeTipsCloseOrConfirmBeforeTheIconLoads()
    {
        var errors = TestWorld.Exceptions();
        // 50 gold and no diamonds: kitchen 112 is out of reach and 111 is affordable.
        EnterMap(AuthorUpgradeRoute, ("alreadyenterlevel_1001", 1), ("itemnumkey_1001", 50));
        OpenKitchens();
        Row(Kitchens, 0); Row(Kitchens, 1);
        TestWorld.Tap(Kitchens + "/row0/imgIcon");
        // Closed at once, in the same frame as the tap, while the icon is still loading.
        TestWorld.Tap(Tips + "/btnClose");
        TestWorld.Frames(2);
        // After the frames in which the icon would land, its holder is still empty.
        Assert.Equal(0, Engine.Lookup(Tips + "/Image/imgIcon").transform.childCount);
        Program.Tap(Kitchens + "/row1/imgIcon");                        // 112: 2 diamonds
        // Confirmed with no diamonds: the offer opens and nothing is spent.
        TestWorld.Tap(Tips + "/btnOk");
        Assert.True(WindowMgr.Instance.HasShow("FreeGetGotWin"));
        Program.Tap(Kitchens + "/row0/imgIcon");                        // 111: 50 gold
        TestWorld.Tap(Tips + "/btnOk");
        // 50 − 50 leaves 0 gold, and kitchen 111 reaches level 2.
        Assert.Equal((0, 2), (ItemComponent.Instance.Gold, DataUtils.GetIntData("kitchen_1_111", 1)));
        TestWorld.Frames(2);
        // The late icon of the confirmed popup must not stay either.
        Assert.Equal(0, Engine.Lookup(Tips + "/Image/imgIcon").transform.childCount);
        Assert.Empty(errors);
    }

    // A list one row high, scrolled at once from 111 to 112 while 111's model is loading: each model is
    // kept under its own kitchen, and the shown one is active.
    [Fact]
    public void KitchenCellReusedBeforeItsModelLoadsKeepsEachModel()
    {
        var errors = TestWorld.Exceptions();
        EnterMap(() =>
        {
            AuthorUpgradeRoute();
            // A 100-high viewport shows a single row, so scrolling reuses the same cell for the
            // next kitchen.
            Engine.Prefabs["UpGradeWin"].transform.Find("animObj/ZScrollView/viewport").GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 100);
        }, ("alreadyenterlevel_1001", 1));
        OpenMission();
        TestWorld.Tap(Pop + "MissionDataWin/animObj/btnUp");            // the list shows; its models come a frame later
        var scroll = Engine.Lookup(Pop + "UpGradeWin/animObj/ZScrollView").GetComponent<ScrollRect>();
        // Moving the content up 100 scrolls the list one row on. onValueChanged is raised here
        // directly, in the same frame as the tap, rather than waiting for ScrollRect.Update to
        // notice the move on a later frame.
        scroll.content.localPosition = new Vector3(0, 100, 0);
        scroll.onValueChanged.Invoke(Vector2.zero);
        TestWorld.Frames(2);
        // The one visible cell's imgIcon holds a model for each kitchen it has shown.
        var models = Engine.Lookup(Kitchens).GetComponentsInChildren<UpGradeCell>()[0].transform.Find("imgIcon");
        Assert.Equal(2, models.childCount);
        Assert.False(models.Find("Up_111").gameObject.activeSelf);
        Assert.True(models.Find("Up_112").gameObject.activeSelf);
        Assert.Empty(errors);
    }

    // Chapter 1's list (three kitchens), then chapter 2's (two): the third cell, left over from chapter 1,
    // still hears chapter 2's upgrade and must not break it.
    [Fact]
    public void KitchenUpgradeInChapter2AfterChapter1sList()
    {
        var errors = TestWorld.Exceptions();
        // Two chapter nodes, with chapter 2's first mission already entered; 100 gold and 2
        // diamonds cover 211's 80 gold and 2 diamonds.
        EnterMap(() => { AuthorMissions(2); AuthorList<UpGradeCell>("UpGradeWin"); }, ("alreadyenterlevel_1001", 1), ("alreadyenterlevel_2001", 1),
            ("curchapter", 2), ("itemnumkey_1001", 100), ("itemnumkey_1002", 2));
        // OpenKitchens goes through Chapter1, so chapter 1's three-kitchen list is built first.
        OpenKitchens();
        TestWorld.Tap(Pop + "UpGradeWin/animObj/btnClose");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MissionDataWin"));
        TestWorld.Tap(Pop + "MissionDataWin/animObj/btnClose");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MissionWin"));
        TestWorld.Tap(Pop + "MissionWin/animObj/btnClose");
        TestWorld.Seconds(1);
        TestWorld.Tap("Chapter2");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MissionWin"));
        TestWorld.Tap(Row(Pop + "MissionWin/animObj/ZScrollView/viewport/content", 0) + "/button");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MissionDataWin"));
        TestWorld.Tap(Pop + "MissionDataWin/animObj/btnUp");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("UpGradeWin"));
        TestWorld.Frames(2);
        TestWorld.Tap(Row(Kitchens, 0) + "/imgIcon");                  // 211: 80 gold, 2 diamonds
        TestWorld.Frames(2);
        TestWorld.Tap(Tips + "/btnOk");
        Assert.Equal(2, DataUtils.GetIntData("kitchen_2_211", 1));
        Assert.False(WindowMgr.Instance.HasShow("UpGradeTipsWin"));
        Assert.Empty(errors);
    }

    // An upgrade of a kitchen whose level was not read this session, and of a variant, which raises the
    // level of the kitchen it points to.
    [Fact]
    public void KitchenUpgradeOfAnUnreadOrVariantKitchenRaisesItsSavedLevel()
    {
        // No map taps here: the kitchen calls are made directly on KitchenComponent once the world
        // has been entered.
        EnterMap(null, ("kitchen_1_111", 2));
        // Kitchen 112 has no saved key and was not read, so it starts at the default level 1 and
        // is saved as 2.
        KitchenComponent.Instance.UpKitchenLevel(1, 112);
        Assert.Equal(2, DataUtils.GetIntData("kitchen_1_112", 1));
        // Edits the config row in place, making 113 a variant of 111.
        ChapterConfigHepler.Instance.GetKitchen(1, 113).variant = 111;
        KitchenComponent.Instance.UpKitchenLevel(1, 113);
        // Kitchen 111 goes from 2 to 3, and 113's level is read through 111.
        Assert.Equal((3, 3), (DataUtils.GetIntData("kitchen_1_111", 1), KitchenComponent.Instance.GetKitchenLevel(1, 113)));
        Assert.False(DataUtils.HasKey("kitchen_1_113"));
    }

    [Fact]
    public void EnergyRegeneratesAndIsBoughtOrWatchedFor()
    {
        var errors = TestWorld.Exceptions();
        // Saved 15 min less 8 s ago: two 5-minute points came while the game was closed, the third comes 8 s in.
        var saved = Convert.ToDateTime(DateTime.Now.AddMinutes(-15).AddSeconds(8).ToString());
        EnterMap(() =>
        {
            AuthorUpgradeRoute();
            Engine.Prefabs["UpGradeWin"].transform.Find("CurrencyMenu").gameObject.AddComponent<CurrencyMenu>();
        }, ("alreadyenterlevel_1001", 1), ("itemnumkey_1003", 20), ("itemnumkey_1002", 25), ("energyUpdateKey", saved.ToString()));
        OpenKitchens();
        const string Bar = Pop + "UpGradeWin/CurrencyMenu";
        // Two points came while the game was closed: 20 + 2 = 22.
        Assert.Equal(22, ItemComponent.Instance.Energy);
        // The saved time moves on by whole intervals, 2 × 5 minutes, so the 8 seconds still owed
        // carry over to the next point.
        Assert.Equal(saved.AddMinutes(10).ToString(), DataUtils.GetStringData("energyUpdateKey"));
        Assert.Equal("22", TestWorld.Text(Bar + "/PhysicalStrength/strengthNum"));
        // Regeneration follows the wall clock, not frame time, so frames are stepped with real 50
        // ms sleeps until the point comes, for at most 15 s.
        for (var end = DateTime.Now.AddSeconds(15); ItemComponent.Instance.Energy == 22 && DateTime.Now < end; System.Threading.Thread.Sleep(50))
            TestWorld.Frames(1);
        TestWorld.Frames(10);                                            // one point, then the next interval
        Assert.Equal(23, ItemComponent.Instance.Energy);
        // Now three 5-minute intervals past the saved time.
        Assert.Equal(saved.AddMinutes(15).ToString(), DataUtils.GetStringData("energyUpdateKey"));

        const string Refill = Pop + "GetPhysicalStrengthWin/animObj";
        TestWorld.Tap(Bar + "/PhysicalStrength");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("GetPhysicalStrengthWin"));
        TestWorld.Frames(2);
        Assert.Equal(("每5分钟恢复一点体力", "20"), (TestWorld.Text(Refill + "/txtDes"), TestWorld.Text(Refill + "/btnSop/txtCost")));
        TestWorld.Tap(Refill + "/btnAdd");                               // an ad: 5 points
        TestWorld.Frames(2);
        // 23 + 5 = 28, and the watched ad counts once for daily task 103.
        Assert.Equal(28, ItemComponent.Instance.Energy);
        Assert.Equal(1, DataUtils.GetIntData("dailytasknumkey_103", 0));
        TestWorld.Tap(Refill + "/btnSop");                               // 20 diamonds: full
        // 25 − 20 leaves 5 diamonds; energy is filled to 30.
        Assert.Equal((30, 5), (ItemComponent.Instance.Energy, ItemComponent.Instance.Got));
        Assert.Equal(30, DataUtils.GetIntData("itemnumkey_1003", 0));
        // A full bar clears the regeneration time.
        Assert.Equal("", DataUtils.GetStringData("energyUpdateKey"));
        Assert.Equal("体力值已满", TestWorld.Alert());
        TestWorld.Seconds(1);
        Assert.False(WindowMgr.Instance.HasShow("GetPhysicalStrengthWin"));
        Assert.Empty(errors);
    }

    [Fact]
    public void UnlimitedEnergyFromSignInIsNotSpentByAFight()
    {
        // Day 5 was signed yesterday, so day 6 is today's; 10 energy is saved.
        EnterMap(() => { AuthorMissions(); AddClip(Engine.CreatePrefab("SignWin"), "signCloseAni", "OnCloseAni"); },
            ("alreadyenterlevel_1001", 1), ("itemnumkey_1003", 10), ("lastsigndayKey", 5), ("lastsigntimeKey", DateTime.Now.AddDays(-1).ToString()));
        TestWorld.Until(() => WindowMgr.Instance.HasShow("SignWin"));
        TestWorld.Tap(Days + "6");                                      // item 1004: 30 minutes
        // The grant lifts energy from 10 to 30, and the saved count too, as the end of the test
        // checks.
        Assert.Equal(30, ItemComponent.Instance.Energy);
        // Some time passes between the grant and this check, so the end lies 29 to 30 minutes
        // ahead.
        Assert.InRange((Convert.ToDateTime(DataUtils.GetStringData("unlimitedenergyendtime")) - DateTime.Now).TotalMinutes, 29, 30);
        Assert.Equal("x30分钟", Tip());
        TestWorld.Tap(Pop + "SignWin/animObj/btnClose");
        TestWorld.Seconds(1.5f);
        OpenMission();
        TestWorld.Tap(Pop + "MissionDataWin/animObj/btnStart");
        // LoadingWin shows that the start went through; the energy, both current and saved, stays
        // at 30.
        Assert.True(WindowMgr.Instance.HasShow("LoadingWin"));          // on the way to the fight
        Assert.Equal(30, ItemComponent.Instance.Energy);
        Assert.Equal(30, DataUtils.GetIntData("itemnumkey_1003", 0));
    }

    // The store's list and its two tabs.
    static void AuthorStore()
    {
        var win = AuthorList<StoreCell>("StoreWin");
        var group = win.transform.Find("animObj/tGroup").gameObject.AddComponent<ToggleGroup>();
        // Both tabs share one ToggleGroup, so turning one on turns the other off.
        win.transform.Find("animObj/tGroup/objToggle1").gameObject.AddComponent<Toggle>().group = group;
        win.transform.Find("animObj/tGroup/objToggle2").gameObject.AddComponent<Toggle>().group = group;
    }

    [Fact]
    public void StoreSellsGoldAndUnlockedItemsForDiamondsOrAnAd()
    {
        var errors = TestWorld.Exceptions();
        // 15 diamonds and no gold.
        EnterMap(AuthorStore, ("itemnumkey_1002", 15));
        TestWorld.Tap(Main + "/GameObject/btnStore");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("StoreWin"));

        TestWorld.Tap(Row(Rows, 1) + "/btnShop");                      // 500 gold for 10 diamonds
        // 15 − 10 leaves 5 diamonds.
        Assert.Equal((500, 5), (ItemComponent.Instance.Gold, ItemComponent.Instance.Got));
        Assert.Equal(5, DataUtils.GetIntData("itemnumkey_1002", 0));
        Assert.Equal("x500", Tip());
        // row1 kept the name Row gave it; 5 diamonds are short of the 10 needed.
        TestWorld.Tap(Rows + "/row1/btnShop");                          // short: the free-diamonds offer
        Assert.True(WindowMgr.Instance.HasShow("FreeGetGotWin"));
        Assert.Equal((500, 5), (ItemComponent.Instance.Gold, ItemComponent.Instance.Got));
        TestWorld.Seconds(5);
        TestWorld.Tap(Pop + "FreeGetGotWin/animObj/btnOk");             // its ad: 20 diamonds
        TestWorld.Frames(2);
        // 5 + 20 = 25 diamonds.
        Assert.Equal(25, ItemComponent.Instance.Got);
        Assert.Equal("x20", Tip());
        TestWorld.Seconds(5);
        Assert.False(WindowMgr.Instance.HasShow("FreeGetGotWin"));
        TestWorld.Tap(Row(Rows, 0) + "/btnShop");                      // 100 gold for an ad
        TestWorld.Frames(2);
        // 500 + 100 gold, with the diamonds unchanged.
        Assert.Equal((600, 25), (ItemComponent.Instance.Gold, ItemComponent.Instance.Got));

        TestWorld.Tap(Store + "/tGroup/objToggle2");
        TestWorld.Tap(Row(Rows, 0) + "/btnShop");                      // item 2 for 5 diamonds
        // 25 − 5 leaves 20 diamonds.
        Assert.Equal((1, 20), (ItemComponent.Instance.GetItemNum(2), ItemComponent.Instance.Got));
        Assert.Equal(1, DataUtils.GetIntData("itemnumkey_2", 0));
        TestWorld.Tap(Row(Rows, 1) + "/btnShop");                      // item 5 opens at mission 2001
        // The locked item grants nothing and only shows an alert.
        Assert.Equal(0, ItemComponent.Instance.GetItemNum(5));
        Assert.StartsWith("请前往", TestWorld.Alert());
        Assert.EndsWith("解锁第1关", TestWorld.Alert());
        Assert.Empty(errors);
    }

    // Closing each purchase's TipWin flies the item to the store button (the Goods clip's event starts the
    // move): a second flight gets its own object while the first still flies; a landed one is reused, and
    // the caller is called back on arrival.
    [Fact]
    public void BoughtItemsFlyToTheStoreButtonEachOnItsOwn()
    {
        var errors = TestWorld.Exceptions();
        // 15 diamonds cover both 5-diamond purchases below.
        EnterMap(() => { AuthorStore(); AddClip(Engine.CreatePrefab("Goods"), "getItem", "OnEffect"); }, ("itemnumkey_1002", 15));
        TestWorld.Tap(Main + "/GameObject/btnStore");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("StoreWin"));
        TestWorld.Tap(Store + "/tGroup/objToggle2");
        var tips = Engine.Lookup(TestWorld.UI + "/TipPanel");
        for (int i = 0; i < 2; i++)
        {
            TestWorld.Tap(Row(Rows, 0) + "/btnShop");                  // item 2 for 5 diamonds
            // Tapping the tip's Image closes TipWin, and that starts the flight.
            TestWorld.Tap(Pop + "TipWin/Image");
            TestWorld.Frames(3);
        }
        // Only active GetGoods are counted here: both flights are under way at once.
        Assert.Equal(2, tips.GetComponentsInChildren<GetGoods>().Length);
        TestWorld.Seconds(2);
        // After two seconds both have landed and gone inactive.
        Assert.Empty(tips.GetComponentsInChildren<GetGoods>());         // both landed
        bool arrived = false;
        // A direct flight of half a second to the store button, with a callback.
        UIUtils.GetGoods(2, 1, tips.transform, Engine.Lookup(Main + "/GameObject/btnStore").transform, 0.5f, () => arrived = true);
        TestWorld.Seconds(2);
        Assert.True(arrived);
        // Counting inactive ones too there are still two, so the third flight reused a landed
        // object.
        Assert.Equal(2, tips.GetComponentsInChildren<GetGoods>(true).Length);
        Assert.Equal(2, ItemComponent.Instance.GetItemNum(2));
        Assert.Empty(errors);
    }

    // A store list one row high, scrolled from the ad entry to the priced one: the reused row's price
    // button shows the diamond icon, not the ad icon.
    [Fact]
    public void StoreRowReusedForAPricedEntryShowsTheDiamondIcon()
    {
        // The viewport is 100 high, so one row shows at a time.
        EnterMap(() => AuthorList<StoreCell>("StoreWin").transform.Find("animObj/ZScrollView/viewport").GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 100));
        TestWorld.Tap(Main + "/GameObject/btnStore");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("StoreWin"));
        TestWorld.Frames(2);
        // The first row is the entry paid for with an ad.
        Assert.Equal("icon_ad", Engine.Lookup(Row(Rows, 0) + "/btnShop/imgCurrencyIcon").GetComponent<Image>().sprite.name);
        // The content is moved in place; ScrollRect.Update notices the move on the next frame and
        // raises onValueChanged, and that scrolls the list.
        Engine.Lookup(Rows).transform.localPosition = new Vector3(0, 100, 0);
        TestWorld.Frames(2);
        // Row names the cell now showing, which is the reused one.
        Assert.Equal("x500", TestWorld.Text(Row(Rows, 0) + "/objGold/txtGoldNum"));
        Assert.Equal("icon_diamonds", Engine.Lookup(Rows + "/row0/btnShop/imgCurrencyIcon").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void FreeDiamondsForAWatchedAd()
    {
        var errors = TestWorld.Exceptions();
        EnterMap(null);
        TestWorld.Seconds(5);
        TestWorld.Tap(Main + "/GameObject/btnReceive");
        TestWorld.Frames(2);
        // 20 diamonds from none, saved too, and the ad counts for daily task 103.
        Assert.Equal(20, ItemComponent.Instance.Got);
        Assert.Equal(20, DataUtils.GetIntData("itemnumkey_1002", 0));
        Assert.Equal(1, DataUtils.GetIntData("dailytasknumkey_103", 0));
        Assert.True(WindowMgr.Instance.HasShow("TipWin"));
        Assert.Equal("x20", Tip());

        // From here on the reward ad fails.
        SDKInterfaceAndroid.RewardFails = true;
        TestWorld.Seconds(5);
        TestWorld.Tap(Main + "/GameObject/btnReceive");
        TestWorld.Frames(2);
        // Still 20: a failed ad grants nothing.
        Assert.Equal(20, ItemComponent.Instance.Got);
        Assert.Equal("广告加载失败", TestWorld.Alert());
        Assert.Empty(errors);
    }

    [Fact]
    public void SignInGrantsTodaysReward()
    {
        var errors = TestWorld.Exceptions();
        // Day 1 was signed yesterday, so day 2 is today's.
        EnterMap(() => AddClip(Engine.CreatePrefab("SignWin"), "signCloseAni", "OnCloseAni"), ("lastsigndayKey", 1), ("lastsigntimeKey", DateTime.Now.AddDays(-1).ToString()));
        TestWorld.Until(() => WindowMgr.Instance.HasShow("SignWin"));
        TestWorld.Tap(Days + "2");                                      // today: 5 diamonds
        Assert.Equal(5, ItemComponent.Instance.Got);
        // The saved day and date move on to today.
        Assert.Equal(2, DataUtils.GetIntData("lastsigndayKey", 0));
        Assert.Equal(DateTime.Now.Date, Convert.ToDateTime(DataUtils.GetStringData("lastsigntimeKey")).Date);
        Assert.Equal("x5", Tip());
        TestWorld.Tap(Days + "2");                                      // signed: nothing more
        Assert.Equal(5, ItemComponent.Instance.Got);
        // A second tap on today's day grants nothing and shows string 10550.
        Assert.Equal(StringConfMgr.Instance.GetLanguage(10550), TestWorld.Alert());
        System.Threading.Thread.Sleep(600);                              // alerts are half a second apart
        TestWorld.Tap(Days + "3");                                      // tomorrow's
        // A future day grants nothing and shows string 10551.
        Assert.Equal(0, ItemComponent.Instance.GetItemNum(2));
        Assert.Equal(StringConfMgr.Instance.GetLanguage(10551), TestWorld.Alert());
        TestWorld.Tap(Pop + "SignWin/animObj/btnClose");
        Assert.True(WindowMgr.Instance.HasShow("SignWin"));             // until the close clip ends
        TestWorld.Seconds(1.5f);
        Assert.False(WindowMgr.Instance.HasShow("SignWin"));
        Assert.Empty(errors);
    }

    // Seeds the draw so that the wheel (weights summing to 100, ascending) lands on its last slot: 100 gold.
    static void NextSpinIsGold()
    {
        // Tries seeds from 0 upward until the first Range(0f, 100f) draw is 80 or more, a value
        // that falls in the wheel's last slot.
        int seed = 0;
        for (; ; seed++) { UnityEngine.Random.InitState(seed); if (UnityEngine.Random.Range(0f, 100f) >= 80) break; }
        // Reseeds with the found seed so the game's next draw repeats that value; this holds only
        // if the spin's first random call is the same Range(0f, 100f).
        UnityEngine.Random.InitState(seed);
    }

    [Fact]
    public void TurntableSpinsFreeOnceADayThenForAnAd()
    {
        var errors = TestWorld.Exceptions();
        // With mission 1002 at three stars and missiongif_1002 set, this save opens TurnTableWin
        // on entry.
        EnterMap(() => AddClip(Engine.CreatePrefab("TurnTableWin"), "turnTableCloseAni", "OnCloseWin"), ("chapterstarkey_1_1002", 3), ("missiongif_1002", 1));
        TestWorld.Until(() => WindowMgr.Instance.HasShow("TurnTableWin"));
        const string Wheel = Pop + "TurnTableWin/animObj";
        NextSpinIsGold();
        // The first spin of the day is free, and today's date is saved.
        TestWorld.Tap(Wheel + "/btnAd");
        Assert.Equal(DateTime.Now.Date, Convert.ToDateTime(DataUtils.GetStringData("lastrewardtime")).Date);
        // Close stays hidden while the wheel turns.
        Assert.False(Engine.Lookup(Wheel + "/btnClose").activeSelf);
        // The spin and its reward take a little over four seconds.
        TestWorld.Seconds(4.2f);
        Assert.Equal(100, ItemComponent.Instance.Gold);
        Assert.Equal("x100", Tip());
        // imgAd shows: the next spin needs an ad.
        Assert.True(Engine.Lookup(Wheel + "/btnAd/imgAd").activeSelf);

        SDKInterfaceAndroid.RewardFails = true;                         // the next spin needs an ad
        TestWorld.Tap(Wheel + "/btnAd");
        TestWorld.Seconds(4.2f);
        // The failed ad gives no spin and no gold.
        Assert.Equal(100, ItemComponent.Instance.Gold);
        Assert.Equal("广告加载失败", TestWorld.Alert());
        SDKInterfaceAndroid.RewardFails = false;
        TestWorld.Seconds(1);
        NextSpinIsGold();
        TestWorld.Tap(Wheel + "/btnAd");
        TestWorld.Seconds(4.2f);
        // 100 + 100 gold.
        Assert.Equal(200, ItemComponent.Instance.Gold);
        // Only the ad that played counts for task 103.
        Assert.Equal(1, DataUtils.GetIntData("dailytasknumkey_103", 0));

        TestWorld.Tap(Wheel + "/btnClose");
        // Closing waits for the close clip's event at one second.
        TestWorld.Seconds(1.5f);
        Assert.False(WindowMgr.Instance.HasShow("TurnTableWin"));
        Assert.Empty(errors);
    }
}
