/*
 * Holds item counts and the three currencies Gold, Got and Energy; each is read from and written
 * back to DataUtils under itemnumkey_{id}, and changes are announced through EvtManager. Energy is
 * kept between 0 and the first value of the global energy setting. Item 1004 adds time to an
 * unlimited-energy mode that makes energy spending free until a saved end time. Init fills the
 * item table, so it must run before any item getter.
 */
using Google.Protobuf.Collections;
using System.Collections.Generic;
using System;

public class ItemComponent : Singleton<ItemComponent>
{

    public const string ItemNumKey = "itemnumkey_{0}";
    public const string UnlimitedEnergyEndTimeKey = "unlimitedenergyendtime";

    private Dictionary<int, int> items;
    public readonly int GoldId = 1001;
    public readonly int GotId = 1002;
    public readonly int EnergyId = 1003;
    public int Gold { get; private set; }
    public int Got { get; private set; }
    public int Energy { get; private set; }
    public bool unlimitedEnergyMode;
    public DateTime unlimitedEnergyEndTime;

    protected override void Init()
    {
        base.Init();
        items = new Dictionary<int, int>();
        var itemConfs = Singleton<MissionItemConfMgr>.Instance.GetAllModel();
        for (int i = 0; i < itemConfs.Length; i++)
        {
            // Items are keyed 1 to the number of mission item configs, by position, so GetItemNum,
            // SubItem and the items branch of AddItemNum throw for any other id.
            int num = DataUtils.GetIntData(string.Format(ItemNumKey, i + 1), 0);
            items.Add(i + 1, num);
        }
        //money
        Gold = DataUtils.GetIntData(string.Format(ItemNumKey, GoldId), 0);
        Got = DataUtils.GetIntData(string.Format(ItemNumKey, GotId), 0);

        // On a first play, with no firstplay value saved, energy starts full; the flag itself is
        // not set here.
        if (0 == DataUtils.GetIntData("firstplay", 0))
        {
            var energy = Singleton<GlobalConfMgr>.Instance.GetEnergy();
            DataUtils.SaveData(string.Format(ItemNumKey, EnergyId), energy[0]);
        }

        Energy = DataUtils.GetIntData(string.Format(ItemNumKey, EnergyId), 0);
        string time = DataUtils.GetStringData(UnlimitedEnergyEndTimeKey);
        // An empty saved string means unlimited mode was never started; otherwise the mode is on
        // only while the end time is still ahead of the current time.
        if(time != "")
        {
            unlimitedEnergyEndTime = Convert.ToDateTime(time);
            var secs = (int)(unlimitedEnergyEndTime - Singleton<TimeUtils>.Instance.GetCurrentTime()).TotalSeconds;
            if (secs < 0)
            {
                unlimitedEnergyMode = false;
            }
            else
            {
                unlimitedEnergyMode = true;
            }
        }
    }

    public int GetItemNum(int id)
    {
        return items[id];
    }

    public void AddItemNum(int id, int num = 1)
    {
        // 1004 extends unlimited mode by 60 seconds per unit, counting from now if the mode was
        // off (5 units add 300 seconds), and refills energy, which the clamp in AddMoney caps at
        // full.
        if (id == 1004)
        {
            if(!unlimitedEnergyMode)
            {
                unlimitedEnergyEndTime = Singleton<TimeUtils>.Instance.GetCurrentTime();
                unlimitedEnergyMode = true;
            }

            unlimitedEnergyEndTime = unlimitedEnergyEndTime.AddSeconds(60 * num);
            DataUtils.SaveData(UnlimitedEnergyEndTimeKey, unlimitedEnergyEndTime.ToString());
            var energy = Singleton<GlobalConfMgr>.Instance.GetEnergy();
            AddMoney(EnergyId, energy[0]);
        }
        else if(id == GoldId || id == GotId || id == EnergyId)
        {
            AddMoney(id, num);
        }
        else
        {
            items[id] += num;
            SaveItemNum(id, items[id]);
        }
    }

    public void SubItem(int id, int num = 1)
    {
        items[id] -= num;
        SaveItemNum(id, items[id]);
        ItemConf itemConf = Singleton<ItemConfMgr>.Instance.GetModel(id);
        U8SDKInterface.Instance.UMCollect("FunctionalPractice", "Complete", itemConf.Name);
        Singleton<SDKUtils>.Instance.UMCollectItemUse(id, num, Singleton<MissionComponent>.Instance.SelectMission);
    }

    private void SaveItemNum(int id, int num)
    {
        DataUtils.SaveData(string.Format(ItemNumKey, id), num);
        // Currency saves go through here too, so a currency change raises OnItemChanged as well as
        // OnCurrencyUpdate.
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnItemChanged, id);
    }

    public void AddMoney(int id,int num, bool isUpdateWin = true)
    {
        // Zero changes nothing and sends no event; ids that are not currencies still send
        // OnCurrencyUpdate when isUpdateWin is set.
        if (num == 0) return;
        if (id == GoldId)
        {
            Gold += num;
            SaveItemNum(id, Gold);
        }
        else if (id == GotId)
        {
            Got += num;
            SaveItemNum(id, Got);
        }
        else if (id == EnergyId)
        {
            Energy += num;
            var energy = Singleton<GlobalConfMgr>.Instance.GetEnergy();
            // Example: with a cap of 30 and 25 energy, adding 10 stores 30.
            if (Energy > energy[0])
            {
                Energy = energy[0];
            }
            else if (Energy < 0)
            {
                Energy = 0;
            }
            SaveItemNum(id, Energy);
        }
        if (isUpdateWin)
        {
            Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnCurrencyUpdate, id);
        }
    }

    public void SubMoney(int id,int num)
    {
        if (num == 0) return;

        // Gold and Got are subtracted with no floor, unlike energy.
        if (id == GoldId)
        {
            Gold -= num;
            SaveItemNum(id, Gold);
        }
        else if (id == GotId)
        {
            Got -= num;
            SaveItemNum(id, Got);
        }
        else if (id == EnergyId)
        {
            // While unlimited mode is on, spending energy neither changes it nor sends an event.
            if (unlimitedEnergyMode)
            {
                return;
            }
            Energy -= num;
            var energy = Singleton<GlobalConfMgr>.Instance.GetEnergy();
            if (Energy > energy[0])
            {
                Energy = energy[0];
            }
            else if (Energy < 0)
            {
                Energy = 0;
            }

            SaveItemNum(id, Energy);
        }
        else
        {
            // Unknown ids return before the currency event.
            return;
        }
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnCurrencyUpdate, id);
    }

    public bool GoldEnough(int num)
    {
        return Gold >= num;
    }

    public bool GotEnoug(int num)
    {
        return Got >= num;
    }

    public bool ItemHasUnLock(int id)
    {
        var conf = Singleton<MissionItemConfMgr>.Instance.GetModel(id);
        int curMissionId = Singleton<MissionComponent>.Instance.SelectMission;
        // The item counts as unlocked once the selected mission id is at least its unlock mission.
        return conf.unlockMission <= curMissionId;
    }

}
