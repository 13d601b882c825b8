/*
 * Lets the player refill energy by spending the GotId currency or by watching a reward ad. It
 * shows the current energy, a fill bar and a countdown to the next point. energyConfig is reloaded
 * from GlobalConfMgr on each show and is read by index: [0] is the full amount, [1] the minutes
 * per recovered point, [2] the GotId price of a refill and [3] the energy given per ad.
 * UpdateCurrencyNum redraws the count and bar on every OnCurrencyUpdate, and Update redraws the
 * countdown each frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class GetPhysicalStrengthWin : WindowBase
{

    /// <summary>
    /// Key of the stored time string that Update parses as the moment of the last recovery.
    /// </summary>
    public const string EnergyUpdateKey = "energyUpdateKey";

    private Button btnClose;
    private Button btnSop;
    private Text txtCost;
    private Button btnAdd;

    private Image imgLight;
    private Image imgProgress;
    private Text txtnum;
    private Text txtCountDown;
    private Text txtDes;

    private int[] energyConfig;

    private Tweener tweer;

    public override WinType winType
    {
        get
        {
            return WinType.Pop;
        }
    }

    protected override void CacheComponent()
    {
        base.CacheComponent();
        btnClose = transform.Find("animObj/btnClose").GetComponent<Button>();
        btnClose.onClick.AddListener(OnClickClose);
        btnSop = transform.Find("animObj/btnSop").GetComponent<Button>();
        btnSop.onClick.AddListener(OnClickSop);
        txtCost = transform.Find("animObj/btnSop/txtCost").GetComponent<Text>();
        btnAdd = transform.Find("animObj/btnAdd").GetComponent<Button>();
        btnAdd.onClick.AddListener(OnClickAdd);
        imgLight = transform.Find("animObj/imgLight").GetComponent<Image>();
        imgProgress = transform.Find("animObj/imgProgress").GetComponent<Image>();
        txtnum = transform.Find("animObj/txtnum").GetComponent<Text>();
        txtCountDown = transform.Find("animObj/txtCountDown").GetComponent<Text>();
        txtDes = transform.Find("animObj/txtDes").GetComponent<Text>();

        // Subscribed once, when components are cached; each OnCurrencyUpdate then redraws the
        // count and bar.
        EvtManager.Instance.AddListener(EvtName.OnCurrencyUpdate, UpdateCurrencyNum);
    }

    protected override void AddListener()
    {
    }

    protected override void OnShow()
    {
        base.OnShow();
        // Loaded before UpdateCurrencyNum, which divides by energyConfig[0].
        energyConfig = GlobalConfMgr.Instance.GetEnergy();
        UpdateCurrencyNum();
        txtnum.text = ItemComponent.Instance.Energy.ToString();
        txtDes.text = "每" + energyConfig[1] + "分钟恢复一点体力";
        txtCost.text = energyConfig[2] + "";
        //display
        imgLight.color = new Color(imgLight.color.r, imgLight.color.g, imgLight.color.b, 1);
        // Loops the light's alpha between 1 and 0 every half second without end; Hide kills it.
        tweer = DOTween.ToAlpha(() =>
        {
            return imgLight.color;
        }, x =>
        {
            imgLight.color = x;
        }, 0, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }


    void Pingpong(float fromValue, float toValue, float duration)
    {
        DOTween.ToAlpha(() =>
        {
            return imgLight.color;
        }, x =>
        { imgLight.color = x; }, toValue, duration).OnComplete(() =>
        {
            DOTween.ToAlpha(() =>
            {
                return imgLight.color;
            }, x =>
            { imgLight.color = x; }, fromValue, duration).OnComplete(() =>
            {
                Pingpong(toValue, fromValue, duration);
            });
        });
    }


    void OnClickClose()
    {
        Hide();
    }

    void OnClickSop()
    {
        if (ItemComponent.Instance.Energy >= energyConfig[0])
        {
            UIUtils.ShowPopAlert("体力值已满");
            return;
        }
        // Example: with [0] = 5, [2] = 10 and a balance of 12, the balance drops to 2 and 5 energy
        // is added. With a balance of 8, FreeGetGotWin opens instead and receives this window's
        // name through SetHideBackWin.
        if (ItemComponent.Instance.Got >= energyConfig[2])
        {
            ItemComponent.Instance.SubMoney(ItemComponent.Instance.GotId, energyConfig[2]);
            ItemComponent.Instance.AddMoney(ItemComponent.Instance.EnergyId, energyConfig[0], true);
            U8SDKInterface.Instance.UMCollect("StoreShop", "ShopItem", "消耗钻石购买体力次数");
        }
        else
        {
            WindowMgr.Instance.OpenWin("FreeGetGotWin").SetHideBackWin("GetPhysicalStrengthWin");
            U8SDKInterface.Instance.UMCollect("LookAd", "GetCurrency", "观看视屏补充钻石");
        }
        // The window closes only when energy equals [0] exactly after this step.
        if (ItemComponent.Instance.Energy == energyConfig[0])
        {
            UIUtils.ShowPopAlert("体力值已满");
            Hide();
        }
    }

    void OnClickAdd()
    {

        // At full energy the window hides before the alert, and no ad is offered.
        if (ItemComponent.Instance.Energy >= energyConfig[0])
        {
            Hide();
            UIUtils.ShowPopAlert("体力值已满");
            return;
        }

        AdManager.Instance.ShowRewardAd((over) =>
        {
            ZLogger.Log("视屏是否播放完成：" + over.ToString());
            // Only a completed ad grants energy; on failure nothing changes and the window stays
            // open.
            if (over)
            {
                TaskComponent.Instance.TaskComplate(TaskType.Task8, 1, 1);
                ItemComponent.Instance.AddMoney(ItemComponent.Instance.EnergyId, energyConfig[3], true);
                U8SDKInterface.Instance.UMCollect("LookAd", "GetCurrency", "观看视屏获取1点体力");
                if (ItemComponent.Instance.Energy == energyConfig[0])
                {
                    UIUtils.ShowPopAlert("体力值已满");
                    Hide();
                }

            }
        });
    }

    void UpdateCurrencyNum(params object[] data)
    {
        txtnum.text = ItemComponent.Instance.Energy.ToString();
        // The float cast avoids integer division, so 3 of 5 gives 0.6, not 0.
        imgProgress.fillAmount = (float)ItemComponent.Instance.Energy / energyConfig[0];
        // The countdown is hidden here only at full energy; Update shows it again whenever energy
        // is below [0].
        if (ItemComponent.Instance.Energy >= energyConfig[0])
            txtCountDown.gameObject.SetActive(false);
    }

    public override void Update()
    {
        // Nothing is drawn until OnShow has loaded energyConfig, or while energy is full.
        if (energyConfig == null)
            return;
        if (ItemComponent.Instance.Energy >= energyConfig[0])
            return;
        if (ItemComponent.Instance.Energy < energyConfig[0])
        {
            string savedTime = DataUtils.GetStringData(EnergyUpdateKey);
            DateTime lastRecoverTime = Convert.ToDateTime(savedTime);
            //计算两个时间的差
            double residueSeconds = energyConfig[1] * 60 - (TimeUtils.Instance.GetCurrentTime() - lastRecoverTime).TotalSeconds;
            int m = (int)residueSeconds / 60;
            int s = (int)residueSeconds % 60; //余数是秒
            // Values under 10 get a leading zero, so 3 prints as 03.
            string mStr = m >= 10 ? m.ToString() : "0" + m.ToString();
            string sStr = s >= 10 ? s.ToString() : "0" + s.ToString();
            txtCountDown.text = "恢复下一点体力 " + mStr + ":" + sStr;
            txtCountDown.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The looping alpha tween is paused and killed, so it stops updating the light once the
    /// window is hidden; OnShow starts a new one.
    /// </summary>
    public override void Hide()
    {
        tweer.Pause();
        tweer.Kill();
        base.Hide();
    }

}
