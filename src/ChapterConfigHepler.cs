/*
 * Reads each chapter's mission, kitchen and need CSV tables asynchronously into configs, keyed by
 * chapter id, and answers lookups from them. LoadCfgs takes the chapter ids from ChapterConfMgr
 * and starts one chain per chapter. Each reader parses its lines, stores its dictionary and asks
 * LoadConfig for the next table, and ReadNeeds ends the chain. All chains share the chapterNum
 * countdown, which drives the single loadBack call, so getters belong after loadBack, when every
 * remaining chapter has all three dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChapterConfigHepler : Singleton<ChapterConfigHepler>
{
    /// <summary>
    /// Filled with the chapter id and table name; for example, chapter 2 and "kitchen" give
    /// Assets/Configs/Chapter2_kitchen.csv.
    /// </summary>
    const string TABLE_PATH = "Assets/Configs/Chapter{0}_{1}.csv";
    /// <summary>
    /// An entry exists from the start of LoadCfgs until its asset fails to load, and its three
    /// dictionaries stay null until the matching reader assigns them.
    /// </summary>
    Dictionary<int, ChapterConfigs> configs;
    System.Action loadBack;
    int chapterNum;

    protected override void Init()
    {
        base.Init();
        configs = new Dictionary<int, ChapterConfigs>();
    }

    public void LoadCfgs(System.Action callBack)
    {
        loadBack = callBack;
        ChapterConf[] chapters = Singleton<ChapterConfMgr>.Instance.GetAllModel();
        chapterNum = chapters.Length;
        // Each chapter runs its own chain: mission, then kitchen, then need. chapterNum counts
        // down as chapters finish the need step or drop out on a missing asset, so the loop
        // walks the table, not the countdown.
        for (int i = 0; i < chapters.Length; i++) 
        {
            var chapterId = chapters[i].id;
            // Dictionary.Add throws on a key that is already present, so chapter ids must be
            // unique and LoadCfgs can run only once per instance.
            configs.Add(chapterId, new ChapterConfigs());
            LoadConfig(chapterId, "mission", ReadMission);
        }
    }

    /// <summary>
    /// Returns null when the chapter or the mission is absent. mission is the full id from column 0
    /// of the mission table, not tempId.
    /// </summary>
    public MissionConf GetMission(int chapter, int mission)
    {
        ChapterConfigs chapterConfigs = null;
        if (configs.TryGetValue(chapter, out chapterConfigs))
        {
            MissionConf missionConf = null;
            if (chapterConfigs.missions.TryGetValue(mission, out missionConf))
            {
                return missionConf;
            }
        }
        return null;
    }

    public Dictionary<int, MissionConf> GetMissions(int chapter)
    {
        ChapterConfigs chapterConfigs = null;
        if (configs.TryGetValue(chapter, out chapterConfigs))
        {
            return chapterConfigs.missions;
        }
        return null;
    }

    public KitchenConf GetKitchen(int chapter, int kitchen)
    {
        ChapterConfigs chapterConfigs = null;
        if (configs.TryGetValue(chapter, out chapterConfigs))
        {
            KitchenConf kitchenConf = null;
            if (chapterConfigs.kitchens.TryGetValue(kitchen, out kitchenConf))
            {
                return kitchenConf;
            }
        }
        return null;
    }

    /// <summary>
    /// Indexes configs directly, so an unknown chapter throws KeyNotFoundException instead of
    /// returning null.
    /// </summary>
    public Dictionary<int, KitchenConf> GetAllKitchen(int chapter)
    {
        return configs[chapter].kitchens;
    }

    public NeedConf GetNeed(int chapter, int need)
    {
        if (configs.ContainsKey(chapter))
        {
            var needs = configs[chapter].needs;
            if (needs.ContainsKey(need))
            {
                return needs[need];
            }
        }
        return null;
    }

    /// <summary>
    /// For an unknown chapter the fresh ChapterConfigs has needs unset, so the result is null.
    /// </summary>
    public Dictionary<int, NeedConf> GetAllNeed(int chapter)
    {
        ChapterConfigs chapterConf = null;
        if (!configs.TryGetValue(chapter,out chapterConf))
        {
            chapterConf = new ChapterConfigs();
        }
        return chapterConf.needs;
    }

    #region 载入配置文件
    /// <summary>
    /// Loads the table at TABLE_PATH, splits it into lines and hands them to callBack with the
    /// chapter id. The asset is unloaded only after callBack returns, so readers must copy out
    /// everything they keep, as they do by parsing into new objects.
    /// </summary>
    void LoadConfig(int chapterId, string cfgName, System.Action<string[], int> callBack)
    {
        string path = string.Format(TABLE_PATH, chapterId, cfgName);
        Singleton<ResMgr>.Instance.LoadAssetAsync<TextAsset>(path, asset =>
        {
            // A missing asset drops the chapter and counts it as finished, so loadBack still fires
            // once, after the last chapter.
            if (asset == null)
            {
                configs.Remove(chapterId);
                chapterNum--;
                if (chapterNum == 0)
                    loadBack();
                return;
            }
            // Each of the two characters is its own separator and empty pieces are dropped, so
            // both CRLF and LF endings work and blank lines vanish.
            var lines = asset.text.Split("\r\n".ToCharArray(),
                    System.StringSplitOptions.RemoveEmptyEntries);

            callBack(lines, chapterId);
            Singleton<ResMgr>.Instance.UnLoadAsset(asset);
        });
    }

    void ReadMission(string[] lines, int chapterId)
    {
        int size = lines.Length;
        var missions = new Dictionary<int, MissionConf>();

        for (int i = 1; i < size; i++)
        {
            var datas = TableParser.ParseLine(lines[i]);
            MissionConf missionData = new MissionConf();

            int.TryParse(datas[0], out missionData.id);
            // tempId is the id within the chapter; for example, id 2005 in chapter 2 gives 2005 -
            // 2000 = 5.
            missionData.tempId = missionData.id - chapterId * 1000;
            int.TryParse(datas[1], out missionData.tGood);
            int.TryParse(datas[2], out missionData.tFood);
            int.TryParse(datas[3], out missionData.tGold);



            // Column 4 is a bit set: 1 is Angry, 2 is Bad and 4 is Ashcan, so 5 adds Angry and
            // Ashcan. Zero or negative leaves fail null, and values above 7 give an empty list.
            int fail;
            int.TryParse(datas[4], out fail);
            if (fail > 0)
            {
                missionData.fail = new List<FailType>();
            }

            switch (fail)
            {
                case 1:
                    missionData.fail.Add(FailType.Angry);
                    break;
                case 2:
                    missionData.fail.Add(FailType.Bad);
                    break;
                case 4:
                    missionData.fail.Add(FailType.Ashcan);
                    break;
                case 3:
                    missionData.fail.Add(FailType.Angry);
                    missionData.fail.Add(FailType.Bad);
                    break;
                case 5:
                    missionData.fail.Add(FailType.Angry);
                    missionData.fail.Add(FailType.Ashcan);
                    break;
                case 6:
                    missionData.fail.Add(FailType.Bad);
                    missionData.fail.Add(FailType.Ashcan);
                    break;
                case 7:
                    missionData.fail.Add(FailType.Ashcan);
                    missionData.fail.Add(FailType.Angry);
                    missionData.fail.Add(FailType.Bad);
                    break;
            }

            int.TryParse(datas[5], out missionData.lTime);
            int.TryParse(datas[6], out missionData.npc1);
            int.TryParse(datas[7], out missionData.npc2);
            int.TryParse(datas[8], out missionData.npc3);
           
                // With lTime 0 the people limit is the NPC total, for example 3 + 2 + 1 = 6;
                // otherwise lPeople is -1.
                if (missionData.lTime == 0)
                {
                    missionData.lPeople = missionData.npc1 + missionData.npc2 + missionData.npc3;
                }
                else
                {
                    missionData.lPeople = -1;
                }
            
            int.TryParse(datas[9], out missionData.recommend);
            missionData.starreward = StringUtils.ConvertStrToIntArray(datas[10], ',');

            missionData.batterlevel = StringUtils.ConvertStrToIntArray(datas[11], ',');
            missionData.battertime = StringUtils.ConvertStrToFloatArray(datas[12], ',');

            float.TryParse(datas[13], out missionData.waittime);

            float.TryParse(datas[14], out missionData.checkintime);
            // The column is scaled by 0.001, so 1500 becomes 1.5.
            missionData.checkintime *= 0.001f;

            missionData.foodmap = StringUtils.ConvertStrToIntArray(datas[15], ',');

            var starPercents = StringUtils.ConvertStrToFloatArray(datas[16], ',');
            // A null array falls back to the global star percentages; otherwise each value is
            // scaled by 0.0001, so 5000 becomes 0.5.
            if (starPercents == null)
            {
                missionData.starpercent = Singleton<GlobalConfMgr>.Instance.GetStarPercent();
            }
            else
            {
                missionData.starpercent = new float[starPercents.Length];
                for (int j = 0; j < starPercents.Length; j++)
                {
                    missionData.starpercent[j] = starPercents[j] * 0.0001f;
                }
            }
            missionData.giftmap = StringUtils.ConvertStrToDicInt_Int(datas[17], ';', ',');
            // end is true only for the last non-empty line of the file, so row order decides which
            // mission ends the chapter.
            missionData.end = i == size - 1;
            // Add throws on a repeated mission id.
            missions.Add(missionData.id, missionData);
        }
        configs[chapterId].missions = missions;
        // Requested only after missions is stored, so the kitchen table never loads ahead of the
        // mission table for the same chapter.
        LoadConfig(chapterId, "kitchen", ReadKitchen);
    }


    void ReadKitchen(string[] lines, int chapterId)
    {
        int size = lines.Length;
        var kitchens = new Dictionary<int, KitchenConf>();

        for (int i = 1; i < size; i++)
        {
            var datas = TableParser.ParseLine(lines[i]);

            KitchenConf kitchenData = new KitchenConf();

            int.TryParse(datas[0], out kitchenData.id);

            // Columns 1-2 and 3-4 each fill a two-element array, upGot and upGold.
            kitchenData.upGot = new int[2];
            int.TryParse(datas[1], out kitchenData.upGot[0]);
            int.TryParse(datas[2], out kitchenData.upGot[1]);

            kitchenData.upGold = new int[2];
            int.TryParse(datas[3], out kitchenData.upGold[0]);
            int.TryParse(datas[4], out kitchenData.upGold[1]);

            int.TryParse(datas[5], out kitchenData.upPrice_1);
            int.TryParse(datas[6], out kitchenData.upPrice_2);
            int.TryParse(datas[7], out kitchenData.upPrice_3);

            kitchenData.makeTime = StringUtils.ConvertStrToFloatArray(datas[8], ',');

            float.TryParse(datas[9], out kitchenData.badTime);

            kitchenData.levelNum = StringUtils.ConvertStrToIntArray(datas[10], ',');
            int.TryParse(datas[11], out kitchenData.unLook);


            int.TryParse(datas[12], out kitchenData.recommend);
            kitchenData.icon_prefab = datas[13];
            int.TryParse(datas[14], out kitchenData.name);

            // The entry is added before columns 15-17 are read. KitchenConf is a class, so the
            // dictionary holds the same object and still sees variant, initial and sort.
            kitchens.Add(kitchenData.id, kitchenData);

            int.TryParse(datas[15], out kitchenData.variant);

            int.TryParse(datas[16], out kitchenData.initial);

            int.TryParse(datas[17], out kitchenData.sort);
        }

        configs[chapterId].kitchens = kitchens;

        LoadConfig(chapterId, "need", ReadNeeds);
    }

    void ReadNeeds(string[] lines,int chapterId)
    {
        int size = lines.Length;
        var needs = new Dictionary<int, NeedConf>();
        for (int i = 1; i < size; i++)
        {
            // Columns are the id, a comma-separated integer list for foods, and control kept as
            // raw text.
            var datas = TableParser.ParseLine(lines[i]);

            NeedConf needData = new NeedConf();

            int.TryParse(datas[0], out needData.id);
            needData.foods =  StringUtils.ConvertStrToIntArray(datas[1], ',');
            needData.control = datas[2];
            needs.Add(needData.id, needData);
        }

        configs[chapterId].needs = needs;
        // Counted down only here and on a missing asset, once per chapter, after all three of its
        // tables are stored.
        chapterNum--;
        // loadBack fires once, after the last chapter's need table is read or its chain is dropped.
        if (chapterNum == 0) {
            loadBack();
        }
    }


    #endregion

}
