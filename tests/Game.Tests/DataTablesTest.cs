// The start's loading of the data: every table, both chapters' CSVs and the atlas map, as ResUpdate
// loads them, and a fact from each table that shows its columns landed in the right fields.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Both tests start with TestWorld.Reset and InitConfigs, then step Engine.Frame in bounded loops,
/// so a load that never calls back ends the test with a failed assert instead of hanging.
/// </summary>
public class DataTablesTest
{
    [Fact]
    public void StartLoadsEveryTableAndBothChapters()
    {
        TestWorld.Reset();
        // InitConfigs runs before LoadCfgs because the chapter loader works from the chapter
        // table's rows, which the second test edits between the two calls to change what gets
        // loaded.
        ConfigsMgr.Instance.InitConfigs();
        bool chaptersLoaded = false, atlasLoaded = false;
        ChapterConfigHepler.Instance.LoadCfgs(() => chaptersLoaded = true);
        // At most ten frames of 0.02 s each; the loop stops as soon as the callback sets the flag.
        for (int i = 0; i < 10 && !chaptersLoaded; i++) Engine.Frame(0.02f);
        Assert.True(chaptersLoaded);
        AtlasMgr.Instance.InitRes(() => atlasLoaded = true);
        for (int i = 0; i < 3 && !atlasLoaded; i++) Engine.Frame(0.02f);
        Assert.True(atlasLoaded);

        // Every table must hold at least one row; the System.Array element type lets model arrays
        // of different types share one list.
        Assert.All(new System.Array[] { GlobalConfMgr.Instance.GetAllModel(), StringConfMgr.Instance.GetAllModel(),
            MissionItemConfMgr.Instance.GetAllModel(), GuestConfMgr.Instance.GetAllModel(), TurnTableConfMgr.Instance.GetAllModel(),
            TaskConfMgr.Instance.GetAllModel(), StoreConfMgr.Instance.GetAllModel(), SignConfMgr.Instance.GetAllModel(),
            SoundConfMgr.Instance.GetAllModel(), PlotConfMgr.Instance.GetAllModel(), GiftCodeConfMgr.Instance.GetAllModel(),
            FunctionOpenConfMgr.Instance.GetAllModel(), ItemConfMgr.Instance.GetAllModel(), GiftPackConfMgr.Instance.GetAllModel(),
            CartoonConfMgr.Instance.GetAllModel(), GuideConfMgr.Instance.GetAllModel(), PlotPosConfMgr.Instance.GetAllModel(),
            ChapterConfMgr.Instance.GetAllModel(), DialogConfMgr.Instance.GetAllModel() }, rows => Assert.NotEmpty(rows));

        // Columns land in their fields: scalars, quoted lists, dictionaries, enums, vectors, empty cells.
        Assert.Equal("1", GlobalConfMgr.Instance.GetModel(1022).param);
        Assert.Equal("1", GlobalConfMgr.Instance.GetModel(1025).param);
        // A list cell read as four ints, in the order they stand in the cell.
        Assert.Equal(new[] { 30, 5, 20, 5 }, GlobalConfMgr.Instance.GetEnergy());
        Assert.Equal(new[] { 0.3f, 0.6f, 0.9f }, GlobalConfMgr.Instance.GetStarPercent());
        Assert.NotNull(GlobalConfMgr.Instance.GetModel(EGlobalConf.POPADCONF));
        // Cross-table check: the YUYUE row's param must parse as an int that is an id in the
        // gift-pack table.
        Assert.NotNull(GiftPackConfMgr.Instance.GetModel(int.Parse(GlobalConfMgr.Instance.GetModel(EGlobalConf.YUYUE).param)));
        var chapter2 = ChapterConfMgr.Instance.GetModel(2);
        Assert.Equal(102, chapter2.gifts[3]);
        Assert.Equal(new[] { 3, 500, 20 }, ChapterConfMgr.Instance.GetUnLockCondition(2)[0]);
        // An empty cell leaves the field null rather than an empty value.
        Assert.Null(ChapterConfMgr.Instance.GetModel(1).unlock_3);
        // Index 6 is the last of the seven sign rows counted below.
        Assert.Equal(new[] { 1001, 1002, 3 }, SignConfMgr.Instance.GetAllModel()[6].itemid);
        Assert.Equal(7, SignConfMgr.Instance.GetAllModel().Length);
        Assert.Equal(8, TurnTableConfMgr.Instance.GetAllModel().Length);
        Assert.Equal(new Vector3(1.4f, 1.4f, 1f), PlotPosConfMgr.Instance.GetModel(2).scale);
        Assert.Equal(SoundType.Music, SoundConfMgr.Instance.GetModel(1).soundType);
        Assert.True(SoundConfMgr.Instance.GetModel(29).isloop);
        Assert.NotNull(SoundConfMgr.Instance.GetModel((int)EnumSound.BTN_CLICK));
        Assert.Equal(FunctionOpenCondition.PassLevel, FunctionOpenConfMgr.Instance.GetModel(FunctionType.DailyTask).type);
        Assert.Equal(TaskType.Task6, TaskConfMgr.Instance.GetModel(104).mathtype);
        // The daily tasks must span exactly four distinct math types, so a fifth type or two types
        // merged into one both fail.
        Assert.Equal(4, TaskConfMgr.Instance.GetAllModel(t => t.type == TaskCategory.Daily).Select(t => t.mathtype).Distinct().Count());
        Assert.Equal(3, GiftCodeConfMgr.Instance.GetModel("ONCE").Items[0].num);
        Assert.Equal(1, GiftCodeConfMgr.Instance.GetModel("ONCE").Times);
        Assert.Equal(0, GiftCodeConfMgr.Instance.GetModel("TEST").Times);
        var guide7 = GuideConfMgr.Instance.GetModel(7);
        Assert.Equal(new List<int> { 8 }, guide7.group);
        Assert.Null(guide7.param);
        Assert.Equal(GuideShowC.WinShow, guide7.showc);
        Assert.Equal("9999", GuideConfMgr.Instance.GetModel(26).param[0]);
        // StringUtils parses the talk cell into nested int lists; [1][0] is the first number of
        // its second group.
        Assert.Equal(23101, StringUtils.ConvertStrToDBKey_ListInt(GuestConfMgr.Instance.GetModel(1).talk)[1][0]);
        // Single also fails if more than one plot row matches mission 1001 with attach 1, so a
        // duplicate row is caught here.
        var plot = PlotConfMgr.Instance.GetAllModel().Single(p => p.mission == 1001 && p.attach == 1);
        Assert.Equal(1, DialogConfMgr.Instance.GetModel(plot.dialog).talker);
        // GetLanguage fills string 10001 with the two arguments.
        Assert.Equal("Chapter 1 - Mission 1", StringConfMgr.Instance.GetLanguage(10001, 1, 1));

        // From here on the values come from the chapters' CSVs loaded by LoadCfgs, not from the
        // tables.
        var mission = ChapterConfigHepler.Instance.GetMission(1, 1001);
        Assert.Equal(4, mission.tFood);
        Assert.Equal(3, mission.lPeople);
        Assert.Equal(new[] { 1, 2 }, mission.foodmap);
        // Compared to four decimal places, since the value is a parsed float.
        Assert.Equal(0.25f, mission.starpercent[0], 4);
        Assert.Equal(1, mission.giftmap[201]);
        Assert.False(mission.end);
        // Both sides are sorted, so only the set of fail types is checked, not their order in the
        // cell.
        Assert.Equal(new[] { FailType.Angry, FailType.Bad, FailType.Ashcan }.OrderBy(f => f), ChapterConfigHepler.Instance.GetMission(1, 1002).fail.OrderBy(f => f));
        Assert.Equal(0.3f, ChapterConfigHepler.Instance.GetMission(1, 1002).starpercent[0], 4);
        Assert.True(ChapterConfigHepler.Instance.GetMission(1, 1003).end);
        Assert.True(ChapterConfigHepler.Instance.GetMission(2, 2002).end);
        Assert.Equal(new[] { 3f, 2.5f, 2f }, ChapterConfigHepler.Instance.GetKitchen(SceneType.NORAML, 111).makeTime);
        Assert.Equal(2, ChapterConfigHepler.Instance.GetAllKitchen(2).Count);
        Assert.Equal(new[] { 211, 212 }, ChapterConfigHepler.Instance.GetNeed(2, 2).foods);
        Assert.Equal("Need_3", ChapterConfigHepler.Instance.GetNeed(1, 3).control);
    }

    // A chapter of the table whose CSVs are not there is dropped, and the start goes on once, after the
    // other chapters have loaded.
    [Fact]
    public void AChapterWithoutItsTablesIsDroppedAfterTheOthersLoad()
    {
        TestWorld.Reset();
        ConfigsMgr.Instance.InitConfigs();
        // The row is changed in place, after InitConfigs has filled the table and before LoadCfgs
        // reads it.
        ChapterConfMgr.Instance.GetAllModel()[1].id = 3;   // chapter 2's row as a chapter 3 with no CSVs
        int calls = 0;
        NeedConf need = null;
        // The callback reads chapter 1's need when it runs, so a callback made before chapter 1
        // had loaded would leave control null.
        ChapterConfigHepler.Instance.LoadCfgs(() => { calls++; need = ChapterConfigHepler.Instance.GetNeed(1, 3); });
        // All ten frames run with no early exit, so a second callback within them would be
        // counted.
        for (int i = 0; i < 10; i++) Engine.Frame(0.02f);
        Assert.Equal(1, calls);
        Assert.Equal("Need_3", need?.control);
        // The dropped chapter gives null missions rather than an empty set.
        Assert.Null(ChapterConfigHepler.Instance.GetMissions(3));
    }
}
