/*
 * Shows the energy, gold and Got balances in the top bar and runs the timed recovery of energy.
 * energyConfig[0] is the energy cap and energyConfig[1] is the minutes per recovered point. The
 * start time of the current recovery interval is saved as a string under EnergyUpdateKey; an empty
 * value means no timer is running. On enable, points for whole intervals spent offline are
 * granted. Update then adds one point per finished interval and shows an mm:ss countdown, or the
 * time left in unlimited energy mode. It also flies reward icons to the matching balance.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class CurrencyMenu : MonoBehaviour
{
    public const string EnergyUpdateKey = "energyUpdateKey";
    private Button btnAddStrength;
    private Button btnAddGoldCoins;
    private Button btnAddYanBao;

    private Text strengthNum;
    private Text countDown;
    private Text goldCoinsNum;
    private Text yanBaoNum;
    private Image imgEnergy;
    private Image imgGold;
    private Image imgYB;

    private Animation ani;

    private ClipEventAttach clipEventAttach;
    private string lastUpdateTime;

    private int[] energyConfig;


    void Awake()
    {
        btnAddStrength = transform.Find("PhysicalStrength").GetComponent<Button>();
        btnAddStrength.onClick.AddListener(OnclickAddStrength);
        btnAddGoldCoins = transform.Find("GoldCoins").GetComponent<Button>();
        btnAddGoldCoins.onClick.AddListener(OnclickAddGoldCoins);
        btnAddYanBao = transform.Find("YanBao").GetComponent<Button>();
        btnAddYanBao.onClick.AddListener(OnclickAddYanBao);

        imgEnergy = transform.Find("PhysicalStrength/imgEnergy").GetComponent<Image>();
        strengthNum = transform.Find("PhysicalStrength/strengthNum").GetComponent<Text>();
        countDown = transform.Find("PhysicalStrength/countDown").GetComponent<Text>();
        goldCoinsNum = transform.Find("GoldCoins/goldCoinsNum").GetComponent<Text>();
        yanBaoNum = transform.Find("YanBao/yanBaoNum").GetComponent<Text>();
        imgGold = transform.Find("GoldCoins/imgGold").GetComponent<Image>();
        imgYB = transform.Find("YanBao/imgYB").GetComponent<Image>();
        clipEventAttach = transform.GetComponent<ClipEventAttach>();
        clipEventAttach.SetEventBack(OnEffectAni);
        ani = transform.GetComponent<Animation>();
    }

    private void OnEnable()
    {
        // Reset so that Update swaps the energy icon again after the menu is re-enabled.
        unlimitedIconShown = false;
        EvtManager.Instance.AddListener(EvtName.OnCurrencyUpdate, UpdateCurrencyNum);
        EvtManager.Instance.AddListener(EvtName.OnGetGoods, OnGetGoods);

        // Must run first: it loads energyConfig, which UpdateCurrencyNum indexes.
        // UpdateCurrencyNum then clears the timer if energy is already at the cap.
        UpdateCountTime();
        UpdateCurrencyNum();
    }

    private void OnDisable()
    {
        EvtManager.Instance.RemoveListener(EvtName.OnCurrencyUpdate, UpdateCurrencyNum);
        EvtManager.Instance.RemoveListener(EvtName.OnGetGoods, OnGetGoods);
    }

    private void UpdateCountTime()
    {
        energyConfig = GlobalConfMgr.Instance.GetEnergy();
        lastUpdateTime = DataUtils.GetStringData(EnergyUpdateKey);
        if (lastUpdateTime != "")
        {
            System.DateTime lastUpdateDataTime = System.Convert.ToDateTime(lastUpdateTime);
            TimeSpan ts = TimeUtils.Instance.GetCurrentTime() - lastUpdateDataTime;
            // Whole intervals elapsed since the saved time. With 5 minutes per point (300 s) and
            // 1000 s elapsed, 3 points are granted and the saved time moves forward 900 s, keeping
            // 100 s toward the next point.
            int energyNum = (int)(ts.TotalSeconds / (60 * energyConfig[1]));
            lastUpdateDataTime = lastUpdateDataTime.AddSeconds(60 * energyConfig[1] * energyNum);
            DataUtils.SaveData(EnergyUpdateKey, lastUpdateDataTime.ToString());
            ItemComponent.Instance.AddMoney(ItemComponent.Instance.EnergyId, energyNum);
        }
        else
        {
            lastUpdateTime = TimeUtils.Instance.GetCurrentTime().ToString();
            DataUtils.SaveData(EnergyUpdateKey, lastUpdateTime);
        }

        if (ItemComponent.Instance.Energy < energyConfig[0])
        {
            lastUpdateTime = DataUtils.GetStringData(EnergyUpdateKey);
            System.DateTime lastUpdateDataTime = System.Convert.ToDateTime(lastUpdateTime);
            // Seconds left in the current interval. In the example above, 300 - 100 = 200 s, shown
            // as 3:20.
            double doubleResidueSeconds = 60 * energyConfig[1] - (TimeUtils.Instance.GetCurrentTime() - lastUpdateDataTime).TotalSeconds;
            int minutes = (int)doubleResidueSeconds / 60;
            int seconds = (int)doubleResidueSeconds % 60;
            countDown.text = minutes.ToString() + ":" + seconds.ToString();
            countDown.gameObject.SetActive(true);
        }
        else
        {
            countDown.text = "满";
        }
    }

    private void UpdateCurrencyNum(params object[] data)
    {
        strengthNum.text = ItemComponent.Instance.Energy.ToString();
        goldCoinsNum.text = ItemComponent.Instance.Gold.ToString();
        yanBaoNum.text = ItemComponent.Instance.Got.ToString();
        // At or above the cap the timer stops: the saved time is cleared, so recovery restarts
        // from the moment energy next drops.
        if (ItemComponent.Instance.Energy >= energyConfig[0])
        {
            countDown.text = "满";
            lastUpdateTime = "";
            DataUtils.SaveData(EnergyUpdateKey, lastUpdateTime);
        }
    }

    private void OnGetGoods(params object[] data)
    {
        // Expects data[0] as the list of rewards, data[1] as the Transform the icons start from,
        // and data[2] as a float delay. Rewards other than gold, Got and energy are skipped.
        List<TipWinData> reward = (List<TipWinData>)data[0];
        Transform trans = (Transform)data[1];
        float waitTime = (float)data[2];
        for (int i = 0; i < reward.Count; i++)
        {
            Transform endTrans = null;
            if (reward[i].itemId == ItemComponent.Instance.GoldId)
            {
                endTrans = imgGold.transform;
            }
            else if (reward[i].itemId == ItemComponent.Instance.GotId)
            {
                endTrans = imgYB.transform;
            }
            else if (reward[i].itemId == ItemComponent.Instance.EnergyId)
            {
                endTrans = imgEnergy.transform;
            }
            else
            {
                continue;
            }
            UIUtils.GetGoods(reward[i].itemId, reward[i].num, trans, endTrans, waitTime,null);
        }
    }

    //添加体力
    private void OnclickAddStrength()
    {
        // Opens GetPhysicalStrengthWin only below the cap; at the cap it shows an alert instead.
        if (ItemComponent.Instance.Energy >= energyConfig[0])
        {
            UIUtils.ShowPopAlert("体力值已满");
            return;
        }
        WindowMgr.Instance.OpenWin("GetPhysicalStrengthWin");
    }

    //添加金币
    private void OnclickAddGoldCoins()
    {
        WindowMgr.Instance.OpenWin("StoreWin", StoreTagType.Money);
    }

    //添加砖石
    private void OnclickAddYanBao()
    {
        WindowMgr.Instance.OpenWin("FreeGetGotWin");
        U8SDKInterface.Instance.UMCollect("LookAd", "GetCurrency", "增加钻石");
    }

    bool unlimitedIconShown = false;
    void Update()
    {
        // energyConfig is set only in UpdateCountTime, so Update does nothing until OnEnable has
        // run it.
        if (energyConfig != null)
        {
            if (ItemComponent.Instance.unlimitedEnergyMode)
            {
                double s = (ItemComponent.Instance.unlimitedEnergyEndTime - TimeUtils.Instance.GetCurrentTime()).TotalSeconds;
                // The unlimited period has ended: the mode is switched off and the number, sprite
                // and full label are restored.
                if (s < 0)
                {
                    ItemComponent.Instance.unlimitedEnergyMode = false;
                    strengthNum.gameObject.SetActive(true);
                    unlimitedIconShown = false;

                    UIExp.setSprite(imgEnergy, "bg_energy_progress", delegate () { imgEnergy.SetNativeSize(); });
                    countDown.text = "满";
                }
                else
                {
                    // The sprite is swapped once per unlimited period rather than every frame.
                    if (!unlimitedIconShown)
                    {
                        UIExp.setSprite(imgEnergy, "unlimitedEnergy", delegate () { imgEnergy.SetNativeSize(); });
                        strengthNum.gameObject.SetActive(false);
                        unlimitedIconShown = true;
                    }

                    // Seconds are truncated and then split. For example, 125.7 s gives 2 and 5,
                    // padded to 02:05.
                    int minutes = (int)s / 60;
                    int seconds = (int)s % 60;
                    string min = minutes < 10 ? "0" + minutes.ToString() : minutes.ToString();
                    string sec = seconds < 10 ? "0" + seconds.ToString() : seconds.ToString();
                    countDown.text = min + ":" + sec;
                    countDown.gameObject.SetActive(true);
                }
            }
            else
            {
                if (ItemComponent.Instance.Energy >= energyConfig[0])
                {
                    return;
                }
                else
                {
                    // A running timer with no saved time means energy has just dropped below the
                    // cap, so the interval starts now.
                    if (lastUpdateTime == "")
                    {
                        lastUpdateTime = TimeUtils.Instance.GetCurrentTime().ToString();
                        DataUtils.SaveData(EnergyUpdateKey, lastUpdateTime);
                    }


                    System.DateTime lastUpdateDataTime = System.Convert.ToDateTime(lastUpdateTime);
                    System.DateTime nextRecoverTime = lastUpdateDataTime.AddSeconds(60 * energyConfig[1]);
                    // One point is granted once a full interval has passed since the saved time,
                    // and the saved time moves on by that interval.
                    if ((TimeUtils.Instance.GetCurrentTime() - nextRecoverTime).TotalSeconds >= 0)
                    {
                        lastUpdateTime = nextRecoverTime.ToString();
                        DataUtils.SaveData(EnergyUpdateKey, lastUpdateTime);
                        ItemComponent.Instance.AddMoney(ItemComponent.Instance.EnergyId, 1);
                    }
                    // Recomputed from the possibly advanced saved time. With a 300 s interval and
                    // 120 s elapsed, 180 s remain, shown as 03:00.
                    if (ItemComponent.Instance.Energy < energyConfig[0])
                    {
                        lastUpdateDataTime = System.Convert.ToDateTime(lastUpdateTime);
                        TimeSpan s = TimeUtils.Instance.GetCurrentTime() - lastUpdateDataTime;

                        double doubleResidueSeconds = 60 * energyConfig[1] - s.TotalSeconds;
                        int minutes = (int)doubleResidueSeconds / 60;
                        int seconds = (int)doubleResidueSeconds % 60;
                        string min = minutes < 10 ? "0" + minutes.ToString() : minutes.ToString();
                        string sec = seconds < 10 ? "0" + seconds.ToString() : seconds.ToString();
                        countDown.text = min + ":" + sec;
                        countDown.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    private void OnDestroy()
    {
        EvtManager.Instance.RemoveListener(EvtName.OnCurrencyUpdate, UpdateCurrencyNum);
    }

    /// <summary>
    /// Registered with ClipEventAttach in Awake. Each clip event received plays the effectAni clip.
    /// </summary>
    private void OnEffectAni(AnimationEvent evt)
    {
        ani.Play("effectAni");
    }
}
