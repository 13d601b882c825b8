// The chapter map, chapter unlock, the mission list and data windows, boost items, item
// descriptions and the start of a fight. The map (scene "Main") and the list windows' cell templates
// are authored content, built here with Unity's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MapMissionTest : IDisposable
{
    const string Pop = TestWorld.UI + "/PopPanel/";
    const string List = Pop + "MissionWin/animObj/ZScrollView";
    const string Cell = List + "/m_Content/m_Content/MissionCell(Clone)/button/";
    const string Data = Pop + "MissionDataWin/animObj/";
    const string UnLock = Pop + "ChapterUnLockWin/animObj/";
    const string Ok = TestWorld.UI + "/TipPanel/ConfirmationPopUpWin/objAni/btnOk";

    // Exceptions the game logs (callbacks do not throw): each test ends asserting there were none.
    readonly List<string> errors = new List<string>();
    public MapMissionTest() { Application.logMessageReceived += OnLog; }
    public void Dispose() { Application.logMessageReceived -= OnLog; }
    void OnLog(string msg, string trace, LogType type) { if (type == LogType.Exception) errors.Add(msg); }

    // Scene "Main": the map bounds and one node per chapter id (tag "Chapter", ChapterControl, its
    // lock child, an Animation and a collider), 5 units apart going up.
    static void AuthorMap(params int[] chapters)
    {
        Engine.SceneBuilders["Main"] = () =>
        {
            new GameObject("MapBounds").AddComponent<BoxCollider2D>().size = new Vector2(10.8f, 40f);
            foreach (int id in chapters)
            {
                var node = new GameObject("Chapter" + id) { tag = "Chapter" };
                node.SetActive(false);
                node.transform.position = new Vector3(0, id * 5f, 0);
                new GameObject("objlock").transform.SetParent(node.transform, false);
                node.AddComponent<Animation>();
                node.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
                node.AddComponent<ChapterControl>().chapterId = id;
                node.SetActive(true);
            }
        };
    }

    // A window prefab whose vertical ZScrollView (one cell high) clones a template carrying T.
    static void AuthorList<T>(string win) where T : ZScrollCell
    {
        var list = Engine.CreatePrefab(win).transform.Find("animObj/ZScrollView").gameObject;
        list.AddComponent<ScrollRect>().horizontal = false;
        var cell = list.transform.Find(typeof(T).Name).gameObject;
        cell.AddComponent<T>();
        list.AddComponent<ZScrollView>().templeCell = cell;
    }

    // Boots a returning player (mission 1001 passed, the map guide done, no energy unless saved) with
    // the given save, builds the content, enters the map and waits for MainWin.
    void EnterMap(Action author, params (string, object)[] save)
    {
        TestWorld.Boot(save.Concat(new (string, object)[] { ("chapterstarkey_1_1001", 3), ("firstplay", 1), ("yuyue", 1), ("guidekey_7", 1) })
            .GroupBy(s => s.Item1).Select(g => g.First()).ToArray());
        author();
        TestWorld.Until(() => Engine.Lookup(TestWorld.Enter)?.activeInHierarchy == true);
        TestWorld.Tap(TestWorld.Enter);
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MainWin") && !WindowMgr.Instance.HasShow("LoadingWin"));
    }

    // The map and the mission list (and what `also` builds); taps chapter 1 and scrolls the list to
    // the given slot.
    void OpenMissionList(int slot, params (string, object)[] save) { OpenMissionList(null, slot, save); }
    void OpenMissionList(Action also, int slot, params (string, object)[] save)
    {
        EnterMap(() => { AuthorMap(1, 2); AuthorList<MissionCell>("MissionWin"); also?.Invoke(); }, save);
        TestWorld.Tap("Chapter1");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MissionWin"));
        Scroll(slot);
    }

    // Moves the list's content as a drag would, so that the given slot is the one in view.
    static void Scroll(int slot, string list = List)
    {
        Engine.Lookup(list).GetComponent<ScrollRect>().content.localPosition = new Vector3(0, slot * 100f, 0);
        TestWorld.Frames(2);
    }

    static bool Playing(string clip) => Engine.BootRoot.GetComponents<AudioSource>().Any(a => a.isPlaying && a.clip?.name == clip);

    [Fact]
    public void TappingChapterNodesOpensTheListOrTheUnlockOffer()
    {
        EnterMap(() => AuthorMap(1, 2, 3));
        Assert.Equal(5f, Camera.main.transform.position.y);   // focused on the current chapter
        Program.Run("drag 540 1000 540 800");                  // the map follows a finger down: the camera goes up
        TestWorld.Frames(8);
        Assert.Equal(7f, Camera.main.transform.position.y, 2);
        Program.Run("drag 540 1800 540 0");                    // far past the top: held inside MapBounds
        TestWorld.Frames(8);
        Assert.Equal(20f - Camera.main.orthographicSize, Camera.main.transform.position.y, 3);
        Assert.False(WindowMgr.Instance.HasShow("MissionWin"));   // a drag opens no chapter
        TestWorld.Tap("Chapter1");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MissionWin"));
        Assert.Equal(1, MissionComponent.Instance.SelectChapter);
        Assert.Equal("Harbor Street", TestWorld.Text(Pop + "MissionWin/animObj/txtName"));
        TestWorld.Tap(Pop + "MissionWin/animObj/btnClose");
        TestWorld.Frames(2);
        TestWorld.Tap("Chapter2");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("ChapterUnLockWin"));
        Assert.False(WindowMgr.Instance.HasShow("MissionWin"));
        TestWorld.Tap(UnLock + "btnClose");
        TestWorld.Seconds(1.5f);   // the locked sound of the tap on chapter 2 ends
        TestWorld.Tap("Chapter3");   // past the last chapter of the table
        TestWorld.Until(() => TestWorld.Alert() != null);
        Assert.Equal(StringConfMgr.Instance.GetLanguage(10016), TestWorld.Alert());
        Assert.True(Playing("locked"));
        Assert.Equal(1, MissionComponent.Instance.CurChapter);
        Assert.Empty(errors);
    }

    [Fact]
    public void PayingDiamondsUnlocksTheNextChapter()
    {
        EnterMap(() => AuthorMap(1, 2), ("chapterstarkey_1_1001", 1), ("itemnumkey_1002", 60));
        Assert.True(TestWorld.Shown("Chapter2/objlock"));
        TestWorld.Tap("Chapter2");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("ChapterUnLockWin"));
        Assert.True(Engine.Lookup(UnLock + "btnUnLock1").GetComponent<Button>().interactable);   // 1 star < 3
        Assert.Equal("50", TestWorld.Text(UnLock + "btnUnLock1/txtDiamonds"));
        TestWorld.Tap(UnLock + "btnUnLock1");
        TestWorld.Until(() => TestWorld.Shown(Ok));
        TestWorld.Tap(Ok);
        TestWorld.Until(() => !WindowMgr.Instance.HasShow("ChapterUnLockWin"), 2);
        Assert.Equal(10, ItemComponent.Instance.Got);
        Assert.Equal(2, DataUtils.GetIntData("curchapter", 1));
        Assert.True(WindowMgr.Instance.HasShow("ChapterUnlockTipWin"));
        Assert.False(TestWorld.Shown("Chapter2/objlock"));
        Assert.Empty(errors);
    }

    [Fact]
    public void UnlockOptionsFollowTheStarsAndShortDiamondsAreRefused()
    {
        EnterMap(() => AuthorMap(1, 2), ("itemnumkey_1001", 600), ("itemnumkey_1002", 19));
        TestWorld.Tap("Chapter2");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("ChapterUnLockWin"));
        // 3 stars in chapter 1: the gold-and-diamonds option (3 stars, 500 gold, 20 diamonds) only.
        Assert.False(Engine.Lookup(UnLock + "btnUnLock1").GetComponent<Button>().interactable);
        Assert.True(Engine.Lookup(UnLock + "btnUnLock2").GetComponent<Button>().interactable);
        Assert.False(Engine.Lookup(UnLock + "btnUnLock3").GetComponent<Button>().interactable);
        TestWorld.Tap(UnLock + "btnUnLock2");
        Assert.True(WindowMgr.Instance.HasShow("FreeGetGotWin"));
        TestWorld.Until(() => !WindowMgr.Instance.HasShow("ChapterUnLockWin"), 2);
        Assert.Equal((600, 19), (ItemComponent.Instance.Gold, ItemComponent.Instance.Got));
        Assert.Equal(1, MissionComponent.Instance.CurChapter);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheListShowsTheMissionsAndOpensTheirDetails()
    {
        OpenMissionList(0);
        Assert.Equal("3/3", TestWorld.Text(Pop + "MissionWin/animObj/txtStar"));   // no gift tier left
        Assert.True(TestWorld.Shown(Cell + "objStar/objStar3"));   // 1001: 3 stars
        Scroll(1);
        Assert.Equal("2", TestWorld.Text(Cell + "txtMission"));
        Assert.False(TestWorld.Shown(Cell + "objStar/objStar1"));
        TestWorld.Tap(Cell.TrimEnd('/'));
        Assert.True(WindowMgr.Instance.HasShow("MissionDataWin"));
        Assert.Equal(1002, MissionComponent.Instance.SelectMission);
        Assert.Equal(MissionComponent.Instance.GetMissionName(), TestWorld.Text(Data + "txtMission"));
        Assert.True(TestWorld.Shown(Data + "objGot1") && !TestWorld.Shown(Data + "objStar1"));
        // 1002: 100 gold in 60 seconds; fail types 7 = all three.
        Assert.True(TestWorld.Shown(Data + "objMissionTag/objTag/objGold"));
        Assert.Equal("100", TestWorld.Text(Data + "objMissionTag/objTag/txtNum"));
        Assert.Equal("60", TestWorld.Text(Data + "objMissionTag/objLimit/txtLimitNum"));
        Assert.True(TestWorld.Shown(Data + "objMissionTag/objBad") && TestWorld.Shown(Data + "objMissionTag/objAngry") && TestWorld.Shown(Data + "objMissionTag/objAshcan"));
        TestWorld.Tap(Data + "btnClose");
        TestWorld.Until(() => WindowMgr.Instance.HasShow("MissionWin"), 2);
        Scroll(2);
        // 1003: the endless mission, locked while 1002 is not passed.
        Assert.True(TestWorld.Shown(Cell + "objEnd") && TestWorld.Shown(Cell + "objHuiBg"));
        TestWorld.Tap(Cell.TrimEnd('/'));
        TestWorld.Frames(2);
        Assert.True(Playing("locked"));
        Assert.False(WindowMgr.Instance.HasShow("EndLessMissionDataWin"));
        Assert.Empty(errors);
    }

    [Fact]
    public void TheEndlessMissionOpensItsOwnWindowWithTheRecord()
    {
        OpenMissionList(2, ("chapterstarkey_1_1002", 1), ("endlesstargetrecord_1003", 2));
        TestWorld.Tap(Cell.TrimEnd('/'));
        Assert.True(WindowMgr.Instance.HasShow("EndLessMissionDataWin"));
        Assert.False(WindowMgr.Instance.HasShow("MissionDataWin"));
        const string win = Pop + "EndLessMissionDataWin/animObj/";
        Assert.Equal("2", TestWorld.Text(win + "txtTargetNum"));
        Assert.True(TestWorld.Shown(win + "Target/objReward"));   // record 2 < goal 3
        Assert.Empty(errors);
    }

    [Fact]
    public void BoostSlotsSelectOwnedItemsOrOpenTheItemStore()
    {
        OpenMissionList(1, ("itemnumkey_2", 2));
        TestWorld.Tap(Cell.TrimEnd('/'));
        Assert.True(WindowMgr.Instance.HasShow("MissionDataWin"));
        TestWorld.Tap(Data + "MissionItem1");
        Assert.Equal(new[] { 2 }, MissionComponent.Instance.CurSelectItems);
        Assert.True(TestWorld.Shown(Data + "MissionItem1/objSelect"));
        TestWorld.Tap(Data + "MissionItem1");
        Assert.Empty(MissionComponent.Instance.CurSelectItems);
        Assert.Equal("2", TestWorld.Text(Data + "MissionItem1/objNum/txtNum"));
        TestWorld.Tap(Data + "MissionItem2");   // item 3: none owned
        Assert.True(WindowMgr.Instance.HasShow("StoreWin"));
        Assert.True(Engine.Lookup(Pop + "StoreWin/animObj/tGroup/objToggle2").GetComponent<Toggle>().isOn);
        Assert.Empty(errors);
    }

    [Fact]
    public void ItemDescriptionsListTheItemRows()
    {
        OpenMissionList(0);
        AuthorList<PropDescriptionCell>("PropDescriptionWin");
        TestWorld.Tap(Cell.TrimEnd('/'));
        TestWorld.Tap(Data + "btnItemDes");
        Assert.True(WindowMgr.Instance.HasShow("PropDescriptionWin"));
        var item = ItemConfMgr.Instance.GetAllModel()[0];
        const string cell = Pop + "PropDescriptionWin/animObj/ZScrollView/m_Content/m_Content/PropDescriptionCell(Clone)/";
        Assert.Equal(item.Name, TestWorld.Text(cell + "txtName"));
        Assert.Equal(item.Des, TestWorld.Text(cell + "txtDes"));
        var items = ItemConfMgr.Instance.GetAllModel();   // every row is listed, the sixth and on too
        Scroll(items.Length - 1, Pop + "PropDescriptionWin/animObj/ZScrollView");
        Assert.Equal(items[items.Length - 1].Name, TestWorld.Text(cell + "txtName"));
        Assert.Empty(errors);
    }

    [Fact]
    public void StartSpendsEnergyAndItemsAndEntersTheChapterScene()
    {
        OpenMissionList(0, ("itemnumkey_1003", 5), ("itemnumkey_2", 2));
        TestWorld.Tap(Cell.TrimEnd('/'));
        TestWorld.Tap(Data + "MissionItem1");
        TestWorld.Tap(Data + "btnStart");
        Assert.Equal(4, ItemComponent.Instance.Energy);
        Assert.Equal(1, ItemComponent.Instance.GetItemNum(2));
        Assert.Equal(1, DataUtils.GetIntData("alreadyenterlevel_1001", 0));
        Assert.IsType<FightScene>(SceneMgr.Instance.GetCurScene());
        TestWorld.Until(() => SceneManager.GetActiveScene().name == "Chapter1");
        Assert.False(WindowMgr.Instance.HasShow("MissionDataWin"));
        Assert.Empty(errors);
    }

    [Fact]
    public void NoEnergyOpensTheEnergyWindowAndUnlimitedEnergyIsNotSpent()
    {
        // MainWin's currency bar keeps the energy refill time that the energy window counts from.
        OpenMissionList(() => Engine.CreatePrefab("MainWin").transform.Find("CurrencyMenu").gameObject.AddComponent<CurrencyMenu>(), 0);
        TestWorld.Tap(Cell.TrimEnd('/'));
        TestWorld.Tap(Data + "btnStart");
        Assert.True(WindowMgr.Instance.HasShow("GetPhysicalStrengthWin"));
        Assert.Equal(0, DataUtils.GetIntData("alreadyenterlevel_1001", 0));
        Assert.Equal("Main", SceneManager.GetActiveScene().name);

        OpenMissionList(0, ("itemnumkey_1003", 5), ("unlimitedenergyendtime", DateTime.Now.AddHours(1).ToString()));
        TestWorld.Tap(Cell.TrimEnd('/'));
        TestWorld.Tap(Data + "btnStart");
        Assert.Equal(5, ItemComponent.Instance.Energy);
        Assert.IsType<FightScene>(SceneMgr.Instance.GetCurScene());
        Assert.Empty(errors);
    }
}
