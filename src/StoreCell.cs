/*
 * Renders one row of the shop list and handles buying it. The row belongs to one of two lists,
 * chosen by the shared StoreConfMgr.tag, which StoreWin sets before it builds the scroll view. The
 * row index picks an entry from GoldConfs or ItemConfs. Every click handler reads that entry again
 * from cellIndex instead of relying on the one last drawn. The gold tab shows a currency amount
 * that is bought for a price or earned by watching a reward ad. The item tab shows an item, how
 * many are owned and whether its mission is unlocked. Tapping the icon raises OnSelectStoreItem so
 * the window can show details.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreCell : ZScrollCell
{
    GameObject objItem;//道具类型脚本物体
    Image imgicon;//图标
    Text txtNum;//道具数量
    Text txtName;//道具名字
    Text txtOwn;//已拥有数量
    Button btnShop;//购买按钮
    Image imgCurrencyIcon;//货币
    Text txtPrice;//货币数量
    Text txtDes;//描述
    GameObject objGold;//货币类型脚本物体
    Text txtGoldNum;//货币数量
    Image imgGoldIcon;//图标
    Button btnItem;//图标点击

    /// <summary>
    /// Entry last drawn or clicked. initData, OnClickShop and OnClickItem overwrite it from the
    /// current tag and cellIndex.
    /// </summary>
    StoreConf storeConfig;
    /// <summary>
    /// Index this cell was last shown with. The click handlers use it to find the same config entry
    /// again.
    /// </summary>
    int cellIndex;
    /// <summary>
    /// Scale given to the currency icon whenever it shows the diamond sprite. initData first resets
    /// the scale to one, so the ad icon keeps full size.
    /// </summary>
    Vector3 gotScaleValue;
    /// <summary>
    /// Reused reward list that is handed to TipWin. Each purchase clears it first, so it holds at
    /// most one entry.
    /// </summary>
    List<TipWinData> tipItems;
    /// <summary>
    /// Looks up child widgets by fixed paths under this cell and wires both buttons. If a child in
    /// the prefab is renamed, Find returns null and this method throws.
    /// </summary>
    protected override void CacheComponents()
    {
        base.CacheComponents();
        objItem = this.transform.Find("objItem").gameObject;
        imgicon = this.transform.Find("objItem/imgicon").GetComponent<Image>();
        txtNum = this.transform.Find("objItem/txtNum").GetComponent<Text>();
        txtName = this.transform.Find("objItem/txtName").GetComponent<Text>();
        txtOwn = this.transform.Find("objItem/txtOwn").GetComponent<Text>();
        btnShop = this.transform.Find("btnShop").GetComponent<Button>();
        btnShop.onClick.AddListener(OnClickShop);
        imgCurrencyIcon = this.transform.Find("btnShop/imgCurrencyIcon").GetComponent<Image>();
        txtPrice = this.transform.Find("btnShop/txtPrice").GetComponent<Text>();

        objGold = this.transform.Find("objGold").gameObject;
        txtGoldNum = this.transform.Find("objGold/txtGoldNum").GetComponent<Text>();
        imgGoldIcon = this.transform.Find("objGold/imgGoldIcon").GetComponent<Image>();
        txtDes = this.transform.Find("objGold/txtDes").GetComponent<Text>();

        btnItem = this.transform.Find("btnItem").GetComponent<Button>();
        btnItem.onClick.AddListener(OnClickItem);

        tipItems = new List<TipWinData>();
        gotScaleValue = new Vector3(0.4f, 0.4f, 0.4f);
    }
    /// <summary>
    /// Receives the row index, stores it for the click handlers and draws the row.
    /// </summary>
    public override void OnShow(int idx)
    {
        base.OnShow(idx);
        cellIndex = idx;
        initData(idx);
    }
    /// <summary>
    /// Draws the row for the active tab. On the gold tab, the price button is always enabled and
    /// ungrayed, and the price is either a fixed label for ad entries or the numeric price. On the
    /// item tab, the button is grayed while the item's unlock mission is still locked. A tag that
    /// matches neither tab leaves the cell as it was.
    /// </summary>
    void initData(int idx)
    {
        // Reset before branching, so an ad-entry row never inherits the 0.4 scale from a reused
        // diamond row.
        imgCurrencyIcon.transform.localScale = Vector3.one;
        if (Singleton<StoreConfMgr>.Instance.tag == Singleton<StoreConfMgr>.Instance.GoldTag)
        {
            UIExp.setGray(btnShop.GetComponent<Image>(), false);
            btnShop.enabled = true;
            objItem.gameObject.SetActive(false);
            objGold.gameObject.SetActive(true);
            storeConfig = Singleton<StoreConfMgr>.Instance.GoldConfs[idx];
            // Shows the quantity as x followed by the number; for example, num 100 gives x100.
            txtGoldNum.text = ("x" + storeConfig.num.ToString());
            txtDes.text = storeConfig.Des;
            if (storeConfig.type == Singleton<StoreConfMgr>.Instance.LooKVideo)
            {
                UIExp.setSprite(imgCurrencyIcon, "icon_ad", () =>
                {
                    imgCurrencyIcon.SetNativeSize();
                });
                txtPrice.text = "领取";
            }
            else
            {
                // The diamond icon is set again, as a reused cell may still show the ad icon.
                imgCurrencyIcon.transform.localScale = gotScaleValue;
                UIExp.setSprite(imgCurrencyIcon, "icon_diamonds", () =>
                {
                    imgCurrencyIcon.SetNativeSize();
                });
                txtPrice.text = (storeConfig.price.ToString());
            }
            var itemCf = Singleton<ItemConfMgr>.Instance.GetModel(storeConfig.itemId);
            // The reward sprite name joins the item icon and the entry quality; for example, icon
            // coin and quality 2 load coin_2.
            UIExp.setSprite(imgGoldIcon, itemCf.icon + "_" + storeConfig.quality, () =>
            {
                imgGoldIcon.SetNativeSize();
            });
        }
        else if (Singleton<StoreConfMgr>.Instance.tag == Singleton<StoreConfMgr>.Instance.ItemTag)
        {
            imgCurrencyIcon.transform.localScale = gotScaleValue;
            UIExp.setSprite(imgCurrencyIcon, "icon_diamonds", () =>
            {
                imgCurrencyIcon.SetNativeSize();
            });
            objItem.gameObject.SetActive(true);
            objGold.gameObject.SetActive(false);
            storeConfig = Singleton<StoreConfMgr>.Instance.ItemConfs[idx];

            var itemCf = Singleton<ItemConfMgr>.Instance.GetModel(storeConfig.itemId);
            txtNum.text = ("x" + storeConfig.num.ToString());
            txtName.text = itemCf.Name;
            // The owned count is read live from ItemComponent, which is why OnClickShop redraws
            // the row after an item purchase.
            txtOwn.text = "已拥有：" + Singleton<ItemComponent>.Instance.GetItemNum(storeConfig.itemId).ToString();

            txtPrice.text = (storeConfig.price.ToString());
            // Lock state comes from the mission config keyed by item id. Graying here is only
            // visual; OnClickShop checks the lock again before charging.
            var missionItemConf = Singleton<MissionItemConfMgr>.Instance.GetModel(itemCf.id);
            if (!Singleton<MissionComponent>.Instance.IsUnLockMission(missionItemConf.unlockMission))
            {
                UIExp.setGray(btnShop.GetComponent<Image>(), true);
            }
            else
            {
                UIExp.setGray(btnShop.GetComponent<Image>(), false);
            }
            //如果是prefab
            if (itemCf.icon.Contains("_Prefab"))
            {
                int children = imgicon.transform.childCount;
                for (int i = 0; i < children; ++i)
                    Singleton<ResMgr>.Instance.RecycleObj(imgicon.transform.GetChild(i).gameObject);
                //读取prefab对象
                Singleton<ResMgr>.Instance.InstantiateAsync(itemCf.icon, obj =>
                {
                    obj.transform.localPosition = Vector3.zero;
                    // The animation clip name is the icon text before the first underscore plus
                    // Ani; for example, Bomb_Prefab plays BombAni.
                    var aniName = itemCf.icon.Split('_')[0] + "Ani";
                    obj.GetComponent<Animation>().Play(aniName);
                }, imgicon.transform);
                imgicon.enabled = false;
            }
            else
            {
                imgicon.enabled = true;
                UIExp.setSprite(imgicon, itemCf.icon, () =>
                {
                    imgicon.SetNativeSize();
                });
                // Sprite icons still clear any prefab that an earlier row left under imgicon in
                // this reused cell.
                int children = imgicon.transform.childCount;
                for (int i = 0; i < children; ++i)
                    Singleton<ResMgr>.Instance.RecycleObj(imgicon.transform.GetChild(i).gameObject);
            }

        }
    }
    /// <summary>
    /// Buys or claims the shown entry. The tip list is cleared first because the same list object
    /// is passed to TipWin on every purchase. Each path that grants something opens TipWin and then
    /// calls the UMCollect reporting methods.
    /// </summary>
    void OnClickShop()
    {
        tipItems.Clear();
        if (Singleton<StoreConfMgr>.Instance.tag == Singleton<StoreConfMgr>.Instance.GoldTag)
        {
            storeConfig = Singleton<StoreConfMgr>.Instance.GoldConfs[cellIndex];
            if (storeConfig.type == Singleton<StoreConfMgr>.Instance.LooKVideo)
            {
                // The reward is granted inside the ad callback, and only when finished is true. A
                // skipped or failed ad grants nothing and opens no window. storeConfig is a field,
                // so its value is read when the callback runs, not when the ad starts.
                SingletonMono<AdManager>.Instance.ShowRewardAd((finished) =>
                {
                    ZLogger.Log("视屏是否播放完成：" + finished.ToString());
                    if (finished)
                    {
                        // Counts one ad watch toward Task8 before granting the currency.
                        Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task8, 1, 1);
                        Singleton<ItemComponent>.Instance.AddMoney(storeConfig.itemId, storeConfig.num);
                        TipWinData tipItem = new TipWinData();
                        tipItem.itemId = storeConfig.itemId;
                        tipItem.quality = storeConfig.quality;
                        tipItem.num = storeConfig.num;
                        tipItems.Add(tipItem);
                        Singleton<WindowMgr>.Instance.OpenWin("TipWin", tipItems);
                        U8SDKInterface.Instance.UMCollect("LookAd", "GetCurrency", "商店观看视屏获取金币");
                        Singleton<SDKUtils>.Instance.UMCollectItemBuy(storeConfig.itemId, storeConfig.num);
                    }
                });
            }
            else
            {
                // Affordability is checked against the Got balance, while SubMoney charges the
                // currency id held in storeConfig.type. Too little balance opens FreeGetGotWin and
                // charges nothing.
                if (Singleton<ItemComponent>.Instance.Got < storeConfig.price)
                {
                    Singleton<WindowMgr>.Instance.OpenWin("FreeGetGotWin");
                    return;
                }
                Singleton<ItemComponent>.Instance.SubMoney(storeConfig.type, storeConfig.price);
                Singleton<ItemComponent>.Instance.AddMoney(storeConfig.itemId, storeConfig.num);
                TipWinData tipItem = new TipWinData();
                tipItem.itemId = storeConfig.itemId;
                tipItem.quality = storeConfig.quality;
                tipItem.num = storeConfig.num;
                tipItems.Add(tipItem);
                Singleton<WindowMgr>.Instance.OpenWin("TipWin", tipItems);
                U8SDKInterface.Instance.UMCollect("StoreShop", "ShopItem", storeConfig.num.ToString());
                Singleton<SDKUtils>.Instance.UMCollectItemBuy(storeConfig.itemId, storeConfig.num, storeConfig.price);
            }

        }
        else if (Singleton<StoreConfMgr>.Instance.tag == Singleton<StoreConfMgr>.Instance.ItemTag)
        {
            storeConfig = Singleton<StoreConfMgr>.Instance.ItemConfs[cellIndex];
            var itemCf = Singleton<ItemConfMgr>.Instance.GetModel(storeConfig.itemId);
            var missionItemConf = Singleton<MissionItemConfMgr>.Instance.GetModel(itemCf.id);
            // A locked item shows where to unlock it instead of being bought. unlockMission is
            // read as chapter times 1000 plus stage, so 2015 points to chapter 2, stage 15.
            if (!Singleton<MissionComponent>.Instance.IsUnLockMission(missionItemConf.unlockMission))
            {
                ChapterConf chapterCf = Singleton<ChapterConfMgr>.Instance.GetModel(missionItemConf.unlockMission / 1000);
                UIUtils.ShowPopAlert("请前往" + chapterCf.Name + "解锁第" + missionItemConf.unlockMission % 1000 + "关");
                return;
            }
            else
            {
                if (Singleton<ItemComponent>.Instance.Got < storeConfig.price)
                {
                    Singleton<WindowMgr>.Instance.OpenWin("FreeGetGotWin");
                    U8SDKInterface.Instance.UMCollect("LookAd", "GetCurrency", "购买道具钻石不足观看视屏");
                    return;
                }
                Singleton<ItemComponent>.Instance.SubMoney(storeConfig.type, storeConfig.price);
                // Items go to AddItemNum rather than AddMoney, and their tip uses quality 0.
                Singleton<ItemComponent>.Instance.AddItemNum(storeConfig.itemId, storeConfig.num);
                TipWinData tipItem = new TipWinData();
                tipItem.itemId = storeConfig.itemId;
                tipItem.quality = 0;
                tipItem.num = storeConfig.num;
                tipItems.Add(tipItem);
                Singleton<WindowMgr>.Instance.OpenWin("TipWin", tipItems);
            }
            // Redraws the row so the owned count shows the purchase. The locked and low-balance
            // paths return before reaching this.
            initData(cellIndex);
            // Item purchases report the store entry id here, whereas gold purchases report the
            // amount.
            U8SDKInterface.Instance.UMCollect("StoreShop", "ShopItem", storeConfig.id.ToString());
            Singleton<SDKUtils>.Instance.UMCollectItemBuy(storeConfig.itemId, storeConfig.num, storeConfig.price);
        }
    }


    /// <summary>
    /// Reads the entry for the current tab again and broadcasts it; StoreWin.OnSelectStoreItem
    /// shows details only on the item tab. If the tag matches neither tab, the last drawn entry is
    /// sent.
    /// </summary>
    void OnClickItem()
    {
        if (Singleton<StoreConfMgr>.Instance.tag == Singleton<StoreConfMgr>.Instance.GoldTag)
        {
            storeConfig = Singleton<StoreConfMgr>.Instance.GoldConfs[cellIndex];
        }
        else if (Singleton<StoreConfMgr>.Instance.tag == Singleton<StoreConfMgr>.Instance.ItemTag)
        {
            storeConfig = Singleton<StoreConfMgr>.Instance.ItemConfs[cellIndex];
        }
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnSelectStoreItem, storeConfig);
    }
}
