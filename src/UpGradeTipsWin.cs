/*
 * Popup that shows one kitchen's upgrade from its current level to the next. OnShow takes the
 * kitchen id from the window data, and initData reads that kitchen's level and config for the
 * selected chapter. It then loads the icon, builds attribute rows, shows costs coloured by
 * affordability and shows one grade image per level. Rows are pooled: OnUpdateTtributeShow takes
 * them from objUpGradeDesPool and records them in currentList, and OnRestPool hands them back at
 * each show. OnClickOk checks diamonds, then gold, and sends the player to another window on a
 * shortfall; otherwise OnUpgradeSuccess spends both currencies and raises the level.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpGradeTipsWin : WindowBase
{
    private Image imgIcon;
    private Text txtName;
    private Button btnClose;
    private Image imgGrade1;
    private Image imgGrade2;
    private Image imgGrade3;
    private Button btnOk;
    private Text txtCostNum;
    private Text txtCostDiamondsNum;
    private GameObject objttribute;
    private GameObject objUpGradeDes;
    KitchenConf kitchenConf;
    /// <summary>
    /// Hidden attribute rows ready for reuse; currentList holds the rows shown now. A row is always
    /// in exactly one of the two.
    /// </summary>
    Queue<GameObject> objUpGradeDesPool;
    List<GameObject> currentList;

    public override WinType winType
    {
        get
        {
            return WinType.Pop;
        }
    }

    /// <summary>
    /// Filled in CacheComponent in grade order, so index i is shown when i is below the current
    /// level.
    /// </summary>
    Image[] imgGrades;
    protected override void CacheComponent()
    {
        base.CacheComponent();
        objUpGradeDesPool = new Queue<GameObject>();
        currentList = new List<GameObject>();
        this.imgIcon = transform.Find("animObj/Image/imgIcon").GetComponent<Image>();
        this.txtName = transform.Find("animObj/Image/txtName").GetComponent<Text>();
        this.btnClose = transform.Find("animObj/btnClose").GetComponent<Button>();
        this.btnClose.onClick.AddListener(OnClickClose);
        this.imgGrade1 = transform.Find("animObj/imgGrade1").GetComponent<Image>();
        this.imgGrade2 = transform.Find("animObj/imgGrade2").GetComponent<Image>();
        this.imgGrade3 = transform.Find("animObj/imgGrade3").GetComponent<Image>();
        this.btnOk = transform.Find("animObj/btnOk").GetComponent<Button>();
        this.btnOk.onClick.AddListener(OnClickOk);
        this.txtCostNum = transform.Find("animObj/btnOk/txtCostNum").GetComponent<Text>();
        this.txtCostDiamondsNum = transform.Find("animObj/btnOk/txtCostDiamondsNum").GetComponent<Text>();
        this.objttribute = transform.Find("animObj/objttribute").gameObject;
        this.objUpGradeDes = transform.Find("animObj/objttribute/objUpGradeDes").gameObject;
        this.objUpGradeDes.gameObject.SetActive(false);
        imgGrades = new Image[] { imgGrade1, imgGrade2, imgGrade3 };
    }

    protected override void AddListener()
    {
    }

    /// <summary>
    /// Kitchen id taken from the first window datum; every level, config and upgrade lookup in this
    /// popup uses it.
    /// </summary>
    int id;
    protected override void OnShow()
    {
        base.OnShow();
        // The first window datum must be a boxed int, or this cast throws.
        id = (int)winDatas[0];

        initData();
    }
    UpGradeScript upGradeScript;
    private void initData()
    {
        // Rows from the previous show go back to the pool first, so rows do not pile up across
        // openings.
        OnRestPool();
        int selectChapter = Singleton<MissionComponent>.Instance.SelectChapter;
        int curLevel = Singleton<KitchenComponent>.Instance.GetKitchenLevel(selectChapter, id);
        this.kitchenConf = Singleton<ChapterConfigHepler>.Instance.GetKitchen(selectChapter,id);

        // The icon is instantiated only once per opening; the close paths destroy it and null this
        // field so the next show builds it again. An icon that arrives after the popup closed is
        // dropped, as the close paths found nothing to destroy.
        if (upGradeScript == null)
        {
            Singleton<ResMgr>.Instance.InstantiateAsync(this.kitchenConf.icon_prefab, (obj) => {
                if (obj != null)
                {
                    if (!IsShow)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    // The level is read again when the icon arrives, so the icon shows the level
                    // current at load time rather than curLevel.
                    int kitchenLevel = Singleton<KitchenComponent>.Instance.GetKitchenLevel(selectChapter, kitchenConf.id);
                    upGradeScript = obj.GetComponent<UpGradeScript>();
                    upGradeScript.SetLevel(kitchenLevel);
                }
            }, this.imgIcon.transform, false, true);
        }
        else
        {
            upGradeScript.SetLevel(curLevel);
        }


        this.txtName.text = Singleton<StringConfMgr>.Instance.GetLanguage(this.kitchenConf.name);
        // Level 1 compares config values at index 0 and 1, and level 2 compares index 1 and 2.
        // Level 3 passes a null current value, so only the final value is shown. The price row
        // appears only when the next price is higher. Any other level adds no rows.
        switch (curLevel)
        {
            case 1:
                if (this.kitchenConf.upPrice_2 > this.kitchenConf.upPrice_1)
                    OnUpdateTtributeShow("imgGold", this.kitchenConf.upPrice_1.ToString(), this.kitchenConf.upPrice_2.ToString(), "售价升高");

                if (this.kitchenConf.makeTime != null)
                    OnUpdateTtributeShow("imgTime", this.kitchenConf.makeTime[0].ToString(), this.kitchenConf.makeTime[1].ToString(), "烹饪时间");

                if (this.kitchenConf.levelNum != null)
                    OnUpdateTtributeShow("imgNum", this.kitchenConf.levelNum[0].ToString(), this.kitchenConf.levelNum[1].ToString(), "烹饪个数");

                break;
            case 2:
                if (this.kitchenConf.upPrice_3 > this.kitchenConf.upPrice_2)
                    OnUpdateTtributeShow("imgGold", this.kitchenConf.upPrice_2.ToString(), this.kitchenConf.upPrice_3.ToString(), "售价升高");

                if (this.kitchenConf.makeTime != null)
                    OnUpdateTtributeShow("imgTime", this.kitchenConf.makeTime[1].ToString(), this.kitchenConf.makeTime[2].ToString(), "烹饪时间");

                if (this.kitchenConf.levelNum != null)
                    OnUpdateTtributeShow("imgNum", this.kitchenConf.levelNum[1].ToString(), this.kitchenConf.levelNum[2].ToString(), "烹饪个数");

                break;
            case 3:
                if (this.kitchenConf.upPrice_3 > this.kitchenConf.upPrice_2)
                    OnUpdateTtributeShow("imgGold", null, this.kitchenConf.upPrice_3.ToString(), "售价升高");

                if (this.kitchenConf.makeTime != null)
                    OnUpdateTtributeShow("imgTime", null, this.kitchenConf.makeTime[2].ToString(), "烹饪时间");

                if (this.kitchenConf.levelNum != null)
                    OnUpdateTtributeShow("imgNum", null, this.kitchenConf.levelNum[2].ToString(), "烹饪个数");

                break;
        }

        // Cost arrays are indexed by curLevel - 1, so level 1 reads upGold[0] and upGot[0]. At
        // level 3 no cost is written and the button is hidden below.
        if (curLevel != 3)
        {
            int upGold = this.kitchenConf.upGold[curLevel - 1];
            int upGot = this.kitchenConf.upGot[curLevel - 1];
            UIExp.setText(this.txtCostNum, upGold);
            UIExp.setText(this.txtCostDiamondsNum, upGot);
            // True means the player holds enough of the currency; the text colour follows that
            // flag.
            UIUtils.SetRedOrWirte(this.txtCostNum, upGold <= Singleton<ItemComponent>.Instance.Gold);
            UIUtils.SetRedOrWirte(this.txtCostDiamondsNum, upGot <= Singleton<ItemComponent>.Instance.Got);
        }

        btnOk.gameObject.SetActive(curLevel == 3 ? false : true);

        // For example, curLevel 2 shows imgGrade1 and imgGrade2 and hides imgGrade3.
        for (int i = 0; i < imgGrades.Length; i++)
        {
            if (i < curLevel)
            {
                imgGrades[i].gameObject.SetActive(true);
            }
            else
            {
                imgGrades[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Adds one attribute row. It reuses a pooled row or clones the hidden objUpGradeDes template
    /// under objttribute, then fills in the icon, the next value and the description. A null
    /// curValue hides the current-value text.
    /// </summary>
    void OnUpdateTtributeShow(string icon, string curValue, string nextValue, string des)
    {
        GameObject row = null;
        if (objUpGradeDesPool.Count > 0)
        {
            row = objUpGradeDesPool.Dequeue();
        }
        else
        {
            row = GameObject.Instantiate(objUpGradeDes, this.objttribute.transform);
        }
        // A pooled row may still show the icon from its last use, so all three icons are cleared
        // before the requested one is enabled.
        row.transform.Find("objNextLevel/GameObject/imgTTributeIcon/imgGold").gameObject.SetActive(false);
        row.transform.Find("objNextLevel/GameObject/imgTTributeIcon/imgTime").gameObject.SetActive(false);
        row.transform.Find("objNextLevel/GameObject/imgTTributeIcon/imgNum").gameObject.SetActive(false);

        currentList.Add(row);
        row.transform.Find("objNextLevel/GameObject/imgTTributeIcon/" + icon).gameObject.SetActive(true);
        row.transform.Find("objNextLevel/GameObject/txtNextValue").GetComponent<Text>().text = nextValue;
        row.transform.Find("objNextLevel/txtDes").GetComponent<Text>().text = des;
        row.gameObject.SetActive(true);

        if (curValue != null)
        {
            row.transform.Find("objNextLevel/GameObject/txtCurValue").gameObject.SetActive(true);
            row.transform.Find("objNextLevel/GameObject/txtCurValue").GetComponent<Text>().text = curValue;
        }
        else
        {
            row.transform.Find("objNextLevel/GameObject/txtCurValue").gameObject.SetActive(false);
        }
    }

    private void OnClickClose()
    {
        Hide();
        // upGradeScript is still null while the async load has not returned; the load's callback
        // then drops the icon.
        if (upGradeScript != null)
            GameObject.Destroy(upGradeScript.transform.gameObject);
        upGradeScript = null;
    }

    /// <summary>
    /// Hides every shown row and queues it for reuse, then empties currentList.
    /// </summary>
    void OnRestPool()
    {
        for (int i = 0; i < currentList.Count; i++)
        {
            var row = currentList[i];
            row.gameObject.SetActive(false);
            objUpGradeDesPool.Enqueue(row);
        }
        currentList.Clear();
    }

    /// <summary>
    /// The level is read again at click time. Diamonds are checked before gold, so when both are
    /// short only the diamond path runs. Every path that closes the popup also destroys the icon
    /// and clears upGradeScript, so the next show loads it again.
    /// </summary>
    void OnClickOk()
    {
        int selectChapter = Singleton<MissionComponent>.Instance.SelectChapter;
        int curLevel = Singleton<KitchenComponent>.Instance.GetKitchenLevel(selectChapter, id);
        if (curLevel >= 3) return;
        int upGold = this.kitchenConf.upGold[curLevel - 1];
        int upGot = this.kitchenConf.upGot[curLevel - 1];
        if (Singleton<ItemComponent>.Instance.Got < upGot)
        {
            Singleton<WindowMgr>.Instance.OpenWin("FreeGetGotWin");
            U8SDKInterface.Instance.UMCollect("LookAd", "GetCurrency", "升级钻石不足观看视屏");
            Hide();
            if (upGradeScript != null)
                GameObject.Destroy(upGradeScript.transform.gameObject);
            upGradeScript = null;
            return;
        }

        if (Singleton<ItemComponent>.Instance.Gold < upGold)
        {
            Singleton<WindowMgr>.Instance.OpenWin("StoreWin", StoreTagType.Money);
            Hide();
            if (upGradeScript != null)
                GameObject.Destroy(upGradeScript.transform.gameObject);
            upGradeScript = null;
            UIUtils.ShowPopAlert("铜币不足，请先兑换铜币");
            return;
        }
        SingletonMono<SoundMgr>.Instance.PlaySound((int)EnumSound.UpgradeSuccess);
        OnUpgradeSuccess();
        Hide();
        if (upGradeScript != null)
            GameObject.Destroy(upGradeScript.transform.gameObject);
        upGradeScript = null;
    }

    /// <summary>
    /// The cost is read at the old level before UpKitchenLevel raises it. grade is read after the
    /// raise, so an upgrade from level 1 reports grade 2.
    /// </summary>
    private void OnUpgradeSuccess()
    {
        int selectChapter = Singleton<MissionComponent>.Instance.SelectChapter;
        int curLevel = Singleton<KitchenComponent>.Instance.GetKitchenLevel(selectChapter, id);
        int upGold = this.kitchenConf.upGold[curLevel - 1];
        int upGot = this.kitchenConf.upGot[curLevel - 1];
        Singleton<ItemComponent>.Instance.SubMoney(Singleton<ItemComponent>.Instance.GoldId, upGold);
        Singleton<ItemComponent>.Instance.SubMoney(Singleton<ItemComponent>.Instance.GotId, upGot);
        Singleton<KitchenComponent>.Instance.UpKitchenLevel(selectChapter, id);
        // Task progress is reported with the amount of gold spent.
        Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task12, Singleton<ItemComponent>.Instance.GoldId, upGold);
        // Listeners get the chapter and kitchen id, so views of this kitchen can refresh.
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnUpGradeUpdate, selectChapter, id);
        var grade = Singleton<KitchenComponent>.Instance.GetKitchenLevel(selectChapter, id);
        U8SDKInterface.Instance.UMCollect("StoreShop", "ShopItem", "消耗钻石美食升级次数");
        if (grade == 2)
            U8SDKInterface.Instance.UMCollect("GoldBill", "GoldBill", "美食(1-2)升级次数");
        else if (grade == 3)
            U8SDKInterface.Instance.UMCollect("GoldBill", "GoldBill", "美食(2-3)升级次数");

        UIUtils.ShowPopAlert("<color=#FEAF3F>" + Singleton<StringConfMgr>.Instance.GetLanguage(this.kitchenConf.name) + "</color>升到<color=#FCEC53>" + grade + "级</color>了");
    }

    protected override void OnHide()
    {
        base.OnHide();
        // When kitchen 111 in SceneType.NORAML is at level 1 and guide step 15 is not complete,
        // closing the popup shows that step.
        if (Singleton<KitchenComponent>.Instance.GetKitchenLevel(SceneType.NORAML, 111) == 1)
        {
            if (!Singleton<GuideComponent>.Instance.Complated(15))
            {
                Singleton<GuideComponent>.Instance.Show(15);
            }
        }
    }
}
