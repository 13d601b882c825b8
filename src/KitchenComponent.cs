/*
 * Stores each kitchen's upgrade level per chapter and works out upgrade prices from that level.
 * Levels are read lazily from DataUtils under kitchen_{chapter}_{kitchen} into a cache and default
 * to 1; a kitchen with a variant id shares that variant's level. Init also builds a display order
 * for each chapter with entered-level kitchens first, reflecting progress at the moment
 * SortKitchenConf runs.
 */
using Google.Protobuf.Collections;
using System.Collections.Generic;
using System.Linq;
public class KitchenComponent : Singleton<KitchenComponent>
{
    private const string KitchenDataKey = "kitchen_{0}_{1}";
    
    Dictionary<int, List<KitchenConf>> chapterAfterSortConf = new Dictionary<int, List<KitchenConf>>();
    Dictionary<string, int> kitchenData = new Dictionary<string, int>();
    protected override void Init()
    {
        base.Init();
        SortKitchenConf();
        
    }

    public int GetKitchenLevel(int chapterId,int kitchenId)
    {
        KitchenConf conf = Singleton<ChapterConfigHepler>.Instance.GetKitchen(chapterId, kitchenId);
        // Example: kitchen 4 with variant 2 in chapter 1 reads and writes key kitchen_1_2.
        if (conf.variant > 0)
        {
            kitchenId = conf.variant;
        }
        string key = string.Format(KitchenDataKey,chapterId, kitchenId);
        int level = 1;
        if(!this.kitchenData.TryGetValue(key, out level))
        {
            level = DataUtils.GetIntData(key, 1);
            this.kitchenData.Add(key, level);
        }
        return level;
    }

    public int GetKitchenGold(int foodid)
    {
        int curChapterId = Singleton<MissionComponent>.Instance.SelectChapter;
        var conf = Singleton<ChapterConfigHepler>.Instance.GetKitchen(curChapterId, foodid);
        // A food with an initial id is priced from that kitchen's config and level.
        if(conf.initial >0)
        {
            conf = Singleton<ChapterConfigHepler>.Instance.GetKitchen(curChapterId, conf.initial);
        }
        int level = GetKitchenLevel(curChapterId, conf.id);
        int requireGold = 0;
        // Levels 1 to 3 map to the three upPrice fields; any other level gives 0.
        switch (level)
        {
            case 1:
                requireGold = conf.upPrice_1;
                break;
            case 2:
                requireGold = conf.upPrice_2;
                break;
            case 3:
                requireGold = conf.upPrice_3;
                break;
        }
        return requireGold;
    }

    public void UpKitchenLevel(int chapterId,int kitchenId)
    {
        // Variant kitchens raise the level of the kitchen they point to, read into the cache first.
        KitchenConf conf = Singleton<ChapterConfigHepler>.Instance.GetKitchen(chapterId, kitchenId);
        if (conf.variant > 0)
        {
            kitchenId = conf.variant;
        }
        string key = string.Format(KitchenDataKey, chapterId, kitchenId);
        // GetKitchenLevel runs first, so a level not yet cached starts from its saved value or 1.
        kitchenData[key] = GetKitchenLevel(chapterId, kitchenId) + 1;
        DataUtils.SaveData(key, kitchenData[key]);
    }

    /// <summary>
    /// Compares the unlock value directly with the selected mission id, whereas checkeIsUnLock asks
    /// MissionComponent whether that level was entered.
    /// </summary>
    public bool IsUnLock(KitchenConf kitchenConf)
    {
        return kitchenConf.unLook <= Singleton<MissionComponent>.Instance.SelectMission;
    }

    //已开锁的放在前面，已开锁的按照sort值从小到大排序
    public void SortKitchenConf()
    {
        // The first pass puts kitchens whose unlock level was entered at the front, inserting each
        // at index 0 so they end up in reverse order; the rest keep config order at the back.
        chapterAfterSortConf.Clear();
        var chapters = Singleton<ChapterConfMgr>.Instance.GetAllModel();
        for(int i = 0; i < chapters.Length; i++)
        {
            List<KitchenConf> kitchens = new List<KitchenConf>();
            int chapterId = chapters[i].id;
            var confDic = Singleton<ChapterConfigHepler>.Instance.GetAllKitchen(chapterId);
            for (int k = 0; k < confDic.Count; k++)
            {
                var current = confDic.ElementAt(k).Value;
                if (Singleton<MissionComponent>.Instance.CheckIsAlreadyEnterLevel(current.unLook))
                {
                    kitchens.Insert(0, current);
                }
                else
                {
                    kitchens.Add(current);
                }
            }

            int minIdex = 0;
            // Selection sort over the unlocked prefix only: the inner scan stops at the first
            // locked kitchen, so locked ones never move. Example: unlocked sort values 3, 1, 2
            // become 1, 2, 3.
            for (int j = 0; j < kitchens.Count - 1; j++)
            {
                minIdex = j;
                for (int p = j + 1; p < kitchens.Count; p++)
                {
                    if (!Singleton<MissionComponent>.Instance.CheckIsAlreadyEnterLevel(kitchens[p].unLook))
                        break;
                    if (kitchens[p].sort < kitchens[minIdex].sort)
                    {
                        minIdex = p;
                    }
                }

                if (kitchens[minIdex] != kitchens[j])
                {
                    KitchenConf temp = kitchens[j];
                    kitchens[j] = kitchens[minIdex];
                    kitchens[minIdex] = temp;
                }
            }

            chapterAfterSortConf.Add(chapterId,kitchens);
        }
    }

    public List<KitchenConf> GetSortKitchenConfData(int chapterId)
    {
        // Throws for a chapter that was not present when SortKitchenConf last ran.
        return chapterAfterSortConf[chapterId];
    }

    /// <summary>
    /// True when any kitchen whose unlock level was entered is still below level 3.
    /// </summary>
    public bool CheckIsCanUpGrade(int chapterId)
    {

            foreach (KitchenConf kitchen in chapterAfterSortConf[chapterId])
            {
                if (checkeIsUnLock(chapterId,kitchen.id))
                    if (GetKitchenLevel(chapterId, kitchen.id) < 3)
                    {
                        return true;
                    }
            }

        return false;
    }

    public bool checkeIsUnLock(int chapterId, int id)
    {
        var conf = Singleton<ChapterConfigHepler>.Instance.GetKitchen(chapterId, id);
        if (Singleton<MissionComponent>.Instance.CheckIsAlreadyEnterLevel(conf.unLook))
            return true;
        return false;

    }
}
