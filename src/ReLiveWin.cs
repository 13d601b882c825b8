/*
 * Revival pop-up shown after a fight is lost. On show it mutes audio and picks fail markers and
 * text strings according to MissionComponent.reliveType. For Bad, Ashcan, Angry and any unlisted
 * type it first shows a tip, with HoleImage cutting holes around the failure spot and FightWin's
 * fail marker. Tapping the tip removes the holes and reveals the revival panel. Paying the Got
 * cost or finishing a rewarded ad both lead to OnClickReLive, which restores audio, dispatches
 * OnReLive and runs the mission's one-shot revive callback. Closing calls CanelReLive instead.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ReLiveWin : WindowBase
{

    public override WinType winType
    {
        get
        {
            return WinType.Pop;
        }
    }
    #region 组件声明
    private HoleImage holeImage;
    private GameObject objReliveContent;
    private Button btnAdd;
    private Text txtGot;
    private Text txtFailTip2;
    private GameObject objBad;
    private GameObject objAshcan;
    private GameObject objAngry;
    private Text txtTip;
    private Text txtCost;
    private Button btnClose;
    private Button btnFailTip;
    private Text txtFailTip1;
    private RectTransform desTip;
    private Transform traOk;
    private Transform traAd;
    #endregion

    #region 生命周期
    protected override void CacheComponent()
    {
        base.CacheComponent();
        holeImage = transform.GetComponent<HoleImage>();
        objReliveContent = transform.Find("objReliveContent").gameObject;
        btnAdd = transform.Find("objReliveContent/btnAdd").GetComponent<Button>();
        btnAdd.onClick.AddListener(OnClickAdd);
        txtGot = transform.Find("objReliveContent/txtGot").GetComponent<Text>();
        txtFailTip2 = transform.Find("objReliveContent/GameObject/txtFailTip2").GetComponent<Text>();
        objBad = transform.Find("objReliveContent/GameObject/objBad").gameObject;
        objAshcan = transform.Find("objReliveContent/GameObject/objAshcan").gameObject;
        objAngry = transform.Find("objReliveContent/GameObject/objAngry").gameObject;
        txtTip = transform.Find("objReliveContent/txtTip").GetComponent<Text>();
        txtCost = transform.Find("objReliveContent/objLayut/btnOk/txtCost").GetComponent<Text>();
        btnClose = transform.Find("objReliveContent/btnClose").GetComponent<Button>();
        btnClose.onClick.AddListener(OnClickClose);

        btnFailTip = transform.Find("btnFailTip").GetComponent<Button>();
        btnFailTip.onClick.AddListener(OnClickFailTip);

        txtFailTip1 = transform.Find("btnFailTip/tranTip/txtFailTip1").GetComponent<Text>();
        desTip = transform.Find("btnFailTip/tranTip").GetComponent<RectTransform>();

        traOk = transform.Find("objReliveContent/objLayut/btnOk");
        traOk.GetComponent<Button>().onClick.AddListener(OnClickOk);

        traAd = transform.Find("objReliveContent/objLayut/btnAd");
        traAd.GetComponent<Button>().onClick.AddListener(OnClickAd);
    }

    protected override void AddListener()
    {
    }



    /// <summary>
    /// Audio is muted as the window opens. OnClickReLive is the path in this class that restores
    /// it.
    /// </summary>
    public override void Show(params object[] data)
    {
        base.Show(data);
        SingletonMono<SoundMgr>.Instance.MuteAllAudio();
    }

    protected override void OnShow()
    {
        base.OnShow();
        ReLiveType reliveType = Singleton<MissionComponent>.Instance.reliveType;
        objAngry.SetActive(reliveType == ReLiveType.Angry);
        objAshcan.SetActive(reliveType == ReLiveType.Ashcan);
        objBad.SetActive(reliveType == ReLiveType.Bad);
        // These defaults apply to Angry and to any type not listed below; each case overrides only
        // the strings it needs.
        string tip1 = Singleton<StringConfMgr>.Instance.GetLanguage(90001);
        string tip2 = Singleton<StringConfMgr>.Instance.GetLanguage(90002);
        string reTip = Singleton<StringConfMgr>.Instance.GetLanguage(90011);
        bool showFailTip = true;
        switch (reliveType)
        {
            case ReLiveType.Bad:
                tip1 = Singleton<StringConfMgr>.Instance.GetLanguage(90003);
                tip2 = Singleton<StringConfMgr>.Instance.GetLanguage(90004);
                // Each listed fail type also sends a collect call through U8SDKInterface tagged
                // with its own label.
                U8SDKInterface.Instance.UMCollect("FunctionalPractice", "Complete", "食物烤糊失败");
                break;
            case ReLiveType.Ashcan:
                tip1 = Singleton<StringConfMgr>.Instance.GetLanguage(90005);
                tip2 = Singleton<StringConfMgr>.Instance.GetLanguage(90006);
                U8SDKInterface.Instance.UMCollect("FunctionalPractice", "Complete", "丢弃食物失败");
                break;
            // Time and Pep skip the tip and show the revival panel directly. Their retry text is
            // formatted with the values from GetReLiveTime or GetReLivePep.
            case ReLiveType.Time:
                showFailTip = false;
                tip2 = Singleton<StringConfMgr>.Instance.GetLanguage(90007);
                reTip = Singleton<StringConfMgr>.Instance.GetLanguage(90008, Singleton<GlobalConfMgr>.Instance.GetReLiveTime());
                break;
            case ReLiveType.Pep:
                showFailTip = false;
                tip2 = Singleton<StringConfMgr>.Instance.GetLanguage(90009);
                reTip = Singleton<StringConfMgr>.Instance.GetLanguage(90010, Singleton<GlobalConfMgr>.Instance.GetReLivePep());
                U8SDKInterface.Instance.UMCollect("FunctionalPractice", "Complete", "客人走完失败");
                break;
            case ReLiveType.Angry:
                U8SDKInterface.Instance.UMCollect("FunctionalPractice", "Complete", "客人生气失败");
                break;
        }
        txtFailTip1.setText(tip1);
        txtFailTip2.setText(tip2);
        txtTip.setText(reTip);
        txtCost.setText(Singleton<GlobalConfMgr>.Instance.GetReLiveCost());
        if (showFailTip)
        {
            btnFailTip.gameObject.SetActive(true);
            objReliveContent.SetActive(false);
            // winDatas[0] must be a boxed Vector3 world position passed by the opener, or this
            // cast throws. It is converted with the main camera. FightWin's marker is converted
            // with a null camera because it is a UI position.
            Vector3 worldPos = (Vector3)winDatas[0];
            Vector3 failImgInWorldpos = Singleton<WindowMgr>.Instance.GetWindow<FightWin>("FightWin").GetFailPos();

            worldPos = holeImage.WorldToScreenPoints(worldPos, Camera.main);
            failImgInWorldpos = holeImage.WorldToScreenPoints(failImgInWorldpos, null);
            // The tip is placed 300 units below the hole when the hole's converted y is above
            // zero, and 300 above otherwise, so it sits on the other side from the spot.
            if (worldPos.y > 0)
            {
                desTip.localPosition = new Vector3(0, worldPos.y - 300, 0);
            }
            else
            {
                desTip.localPosition = new Vector3(0, worldPos.y + 300, 0);
            }
            // The hole around the failure spot has radius 80, and the hole around the marker has
            // radius 50.
            holeImage.SetDBPointHole(worldPos, 80, failImgInWorldpos, 50);
        }
        else
        {
            btnFailTip.gameObject.SetActive(false);
            objReliveContent.SetActive(true);
        }
        Refresh();
        // The ad button appears only when SelectMission is greater than the integer in config
        // 1031's param. int.Parse throws if that param is not numeric.
        if (int.Parse(Singleton<GlobalConfMgr>.Instance.GetModel(1031).param) < Singleton<MissionComponent>.Instance.SelectMission)
        {
            traAd.gameObject.SetActive(true);
        }
        else
        {
            traAd.gameObject.SetActive(false);
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
    }

    #endregion

    #region 接口

    /// <summary>
    /// Shows the current Got balance and colors the cost red when the balance cannot cover the
    /// revival cost, white otherwise.
    /// </summary>
    public override void Refresh()
    {
        base.Refresh();
        txtGot.setText(Singleton<ItemComponent>.Instance.Got);
        if (Singleton<ItemComponent>.Instance.GotEnoug(Singleton<GlobalConfMgr>.Instance.GetReLiveCost()))
        {
            txtCost.setTextColor(Color.white);
        }
        else
        {
            txtCost.setTextColor(Color.red);
        }

    }


    #endregion

    #region 内部实现
    /// <summary>
    /// reLiveBack is cleared after it is invoked, so a second revival cannot run the same callback.
    /// </summary>
    void OnClickReLive()
    {
        Hide();
        SingletonMono<SoundMgr>.Instance.RemuteAllAudio();
        SingletonMono<SoundMgr>.Instance.PlaySound(28);
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnReLive);
        Singleton<MissionComponent>.Instance.reLiveBack?.Invoke();
        Singleton<MissionComponent>.Instance.reLiveBack = null;
        U8SDKInterface.Instance.UMCollect("StoreShop", "ShopItem", "消耗钻石复活次数");
    }
    void OnClickClose()
    {
        Hide();
        Singleton<MissionComponent>.Instance.CanelReLive();
    }

    /// <summary>
    /// Opens the free-currency window and passes this window's name through SetHideBackWin.
    /// </summary>
    void OnClickAdd()
    {
        Singleton<WindowMgr>.Instance.OpenWin("FreeGetGotWin").SetHideBackWin(winName);
        U8SDKInterface.Instance.UMCollect("LookAd", "GetCurrency", "复活钻石不足观看视屏");
    }
    /// <summary>
    /// With enough Got, the cost is deducted from GotId and the revival runs. Otherwise the click
    /// goes to the same path as the add button.
    /// </summary>
    void OnClickOk()
    {
        if (Singleton<ItemComponent>.Instance.GotEnoug(Singleton<GlobalConfMgr>.Instance.GetReLiveCost()))
        {
            Singleton<ItemComponent>.Instance.SubMoney(Singleton<ItemComponent>.Instance.GotId, Singleton<GlobalConfMgr>.Instance.GetReLiveCost());
            OnClickReLive();
        }
        else
        {
            OnClickAdd();
        }
    }

    void OnClickAd()
    {
        SingletonMono<AdManager>.Instance.ShowRewardAd(OnAdResult);
    }

    /// <summary>
    /// A false result leaves the panel open, so the player can still pay, close or try again.
    /// </summary>
    void OnAdResult(bool result)
    {
        if (result)
        {
            OnClickReLive();
        }
    }


    /// <summary>
    /// Removes the holes and swaps the tip for the revival panel.
    /// </summary>
    void OnClickFailTip()
    {
        holeImage.RestHole();
        btnFailTip.gameObject.SetActive(false);
        objReliveContent.SetActive(true);
    }
    #endregion
}
