/*
 * Redeems a gift code and reports the outcome as a number: 0 for an unknown code, 1 if this code
 * was already used, 2 if its type has reached its limit, and 3 once the items are granted. Each
 * code's use and each type's redemption count are persisted under keys formatted with the code id
 * or type.
 */
using System.Collections.Generic;
public class GiftCodeComponent : Singleton<GiftCodeComponent>
{
    private const string GiftCodeTypeTimesKey = "giftcodetypetimeskey_{0}";
    private const string GiftCodeKey = "giftcodekey_{0}";
    private List<TipWinData> tipItems;
    protected override void Init()
    {
        base.Init();
        tipItems = new List<TipWinData>();
    }

    public int UseGiftCode(string code)
    {
        var conf = Singleton<GiftCodeConfMgr>.Instance.GetModel(code);
        if (conf == null)
            return 0;

        if (DataUtils.GetIntData(string.Format(GiftCodeKey, conf.id), 0) == 1)
            return 1;

        // Times 0 means the type has no redemption limit.
        if (conf.Times != 0)
        {
            if (DataUtils.GetIntData(string.Format(GiftCodeTypeTimesKey, conf.Type), 0) >= conf.Times)
                return 2;
        }

        tipItems.Clear();
        for (int i = 0; i < conf.Items.Count; i++)
        {
            var item = conf.Items[i];
            // Gold and the other currency id go through AddMoney; every other id is added as an
            // item.
            if (item.id == Singleton<ItemComponent>.Instance.GoldId || item.id == Singleton<ItemComponent>.Instance.GotId)
            {
                Singleton<ItemComponent>.Instance.AddMoney(item.id, item.num);
            }
            else
            {
                Singleton<ItemComponent>.Instance.AddItemNum(item.id, item.num);
            }

            var itemData = new TipWinData();
            itemData.itemId = item.id;
            itemData.quality = 0;
            itemData.num = item.num;
            tipItems.Add(itemData);
        }

        Singleton<WindowMgr>.Instance.OpenWin("TipWin", tipItems);
        DataUtils.SaveData(string.Format(GiftCodeKey, conf.id), 1);
        if (conf.Times != 0)
        {
            var value = DataUtils.GetStringData(string.Format(GiftCodeTypeTimesKey, conf.Type));
            // With no count stored yet, this is the first redemption, so the count starts at 1;
            // otherwise the stored value is parsed and incremented, for example 2 becomes 3.
            var curTimes = value == "" ? 1 : int.Parse(value) + 1;
            DataUtils.SaveData(string.Format(GiftCodeTypeTimesKey, conf.Type), curTimes);
        }
        return 3;
    }
}
