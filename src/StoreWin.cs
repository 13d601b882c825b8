/*
 * Pop-up shop window with two tabs, gold and items, that share one ZScrollView of StoreCell rows.
 * On show it counts store entries per tag, selects the tab given in winDatas[0] and rebuilds the
 * list. Each rebuild sets StoreConfMgr.tag before Init, and each cell reads that tag to choose its
 * config array and layout. When a cell's icon is tapped it raises OnSelectStoreItem, and on the
 * item tab the window answers with a detail panel.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreWin : WindowBase
{
    Toggle objToggle1;//第一个标签按钮
    Toggle objToggle2;//第二个标签按钮
    Button btnClose;
    GameObject objTip;//悬浮框
    Button btnCloseTip;//悬浮框关闭按钮
    Text txtName;//道具名称
    Text txtDes;//描述
    Image imgicon;//道具图标
    ZScrollView zScroll;

    int goldCellCount;//金币类型子对象数量
    int itemCellCount;//道具类型子对象数量
    Dictionary<string, GameObject> iconPrefabs;
    /// <summary>
    /// Finds widgets by fixed paths under animObj and subscribes to OnSelectStoreItem here, once;
    /// the AddListener override below is empty.
    /// </summary>
    protected override void CacheComponent()
    {
        base.CacheComponent();
        zScroll = transform.Find("animObj/ZScrollView").GetComponent<ZScrollView>();
        objToggle1 = this.transform.Find("animObj/tGroup/objToggle1").GetComponent<Toggle>();
        objToggle2 = this.transform.Find("animObj/tGroup/objToggle2").GetComponent<Toggle>();
        objToggle1.onValueChanged.AddListener(SetEveryToggle);
        objToggle2.onValueChanged.AddListener(SetEveryToggle);

        btnClose = transform.Find("animObj/btnClose").GetComponent<Button>();
        btnClose.onClick.AddListener(OnClickClose);

        objTip = this.transform.Find("animObj/objTip").gameObject;
        btnCloseTip = this.transform.Find("animObj/objTip/animObj1/btnCloseTip").GetComponent<Button>();
        btnCloseTip.onClick.AddListener(OnClickCloseTip);
        txtName = this.transform.Find("animObj/objTip/animObj1/txtName").GetComponent<Text>();
        txtDes = this.transform.Find("animObj/objTip/animObj1/txtDes").GetComponent<Text>();
        imgicon = this.transform.Find("animObj/objTip/animObj1/imgicon").GetComponent<Image>();
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnSelectStoreItem, OnSelectStoreItem);
        iconPrefabs = new Dictionary<string, GameObject>();
    }
    protected override void AddListener()
    {

    }
    public override WinType winType { get { return WinType.Pop; } }
    protected override void OnShow()
    {
        base.OnShow();
        goldCellCount = 0;
        itemCellCount = 0;
        // Counts are rebuilt from all store entries on every show, and entries whose tag is
        // neither GoldTag nor ItemTag are not counted. For example, tags gold, gold, item give
        // counts of 2 and 1.
        StoreConf[] confs = Singleton<StoreConfMgr>.Instance.GetAllModel();
        for (int i = 0; i < confs.Length; i++)
        {
            if (confs[i].tag == Singleton<StoreConfMgr>.Instance.GoldTag)
            {
                goldCellCount++;
            }
            else if (confs[i].tag == Singleton<StoreConfMgr>.Instance.ItemTag)
            {
                itemCellCount++;
            }
        }
        // toggleChanged is true when the toggle changes. In that case onValueChanged
        // already calls initData, so it is called here only when the tab was already on, which
        // still rebuilds the list.
        bool toggleChanged = false;
        // winDatas needs at least one element. Any value other than Item or Money leaves both
        // toggles as they were and only rebuilds the current tab.
        if ((StoreTagType)winDatas[0] == StoreTagType.Item)
        {
            if (!objToggle2.isOn)
                toggleChanged = true;
            objToggle2.isOn = true;
        }
        else if ((StoreTagType)winDatas[0] == StoreTagType.Money)
        {
            if (!objToggle1.isOn)
                toggleChanged = true;
            objToggle1.isOn = true;
        }
        if (!toggleChanged)
            initData();
    }
    /// <summary>
    /// Both toggles share this handler. Calls with false are ignored, so a tab switch rebuilds the
    /// list once, from the toggle that turns on.
    /// </summary>
    void SetEveryToggle(bool value)
    {
        if (value)
        {
            initData();
        }
    }
    /// <summary>
    /// The tag is set before zScroll.Init because cells read StoreConfMgr.tag when they draw.
    /// StoreCell indexes GoldConfs or ItemConfs by row, so the counts from OnShow need to agree
    /// with those arrays. With neither toggle on, nothing is rebuilt.
    /// </summary>
    void initData()
    {
        if (objToggle1.isOn)
        {
            Singleton<StoreConfMgr>.Instance.tag = Singleton<StoreConfMgr>.Instance.GoldTag;
            zScroll.Init(goldCellCount);
        }
        else if (objToggle2.isOn)
        {
            Singleton<StoreConfMgr>.Instance.tag = Singleton<StoreConfMgr>.Instance.ItemTag;
            zScroll.Init(itemCellCount);
        }
    }
    void OnClickClose()
    {
        Hide();
    }
    void OnClickCloseTip()
    {
        objTip.gameObject.SetActive(false);
    }
    /// <summary>
    /// Shows the detail panel for a tapped store entry, on the item tab only. Gold and Got entries
    /// add the quality to the icon name; for example, icon gem and quality 3 give gem_3, while
    /// other items use the icon as it is. Prefab icons are spawned under imgicon after its children
    /// are recycled, with the Image hidden.
    /// </summary>
    void OnSelectStoreItem(params object[] data)
    {
        if (objToggle1.isOn)
        {
            return;
        }
        else
        {
            StoreConf conf = (StoreConf)data[0];
            ItemConf itemCf = Singleton<ItemConfMgr>.Instance.GetModel(conf.itemId);
            txtName.text = itemCf.Name;
            txtDes.text = itemCf.Des;
            string iconStr = "";
            if (itemCf.id == Singleton<ItemComponent>.Instance.GoldId || itemCf.id == Singleton<ItemComponent>.Instance.GotId)
            {
                iconStr = itemCf.icon + "_" + conf.quality;
            }
            else
            {
                iconStr = itemCf.icon;
            }
            //如果是prefab
            if (iconStr.Contains("_Prefab"))
            {
                int children = imgicon.transform.childCount;
                for (int i = 0; i < children; ++i)
                    Singleton<ResMgr>.Instance.RecycleObj(imgicon.transform.GetChild(i).gameObject);
                //读取prefab对象
                Singleton<ResMgr>.Instance.InstantiateAsync(iconStr, obj =>
                {
                    obj.transform.localPosition = Vector3.zero;
                }, imgicon.transform);
                imgicon.enabled = false;
            }
            else
            {
                imgicon.enabled = true;
                UIExp.setSprite(imgicon, iconStr, () =>
                {
                    imgicon.SetNativeSize();
                });
                int children = imgicon.transform.childCount;
                for (int i = 0; i < children; ++i)
                    Singleton<ResMgr>.Instance.RecycleObj(imgicon.transform.GetChild(i).gameObject);
            }
            objTip.gameObject.SetActive(true);
        }
    }
}
