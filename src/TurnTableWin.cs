/*
 * Pop-up prize wheel with eight slots filled from the turntable config, which is sorted by
 * ascending probability so that slot i shows configArr[i]. Pressing the spin button uses today's
 * free spin if one is left; otherwise it plays a reward ad and spins only when the ad finishes. A
 * spin draws a weighted random entry and tweens a lamp around the slots from where the last spin
 * stopped to the prize. It then grants the item and opens TipWin. The spin and close buttons stay
 * hidden from the start of a spin until the tip opens; closing plays an animation whose clip event
 * hides the window.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TurnTableWin : WindowBase
{
    public override WinType winType { get { return WinType.Pop; } }
    private GameObject objTurnTable;
    private GameObject imgAd;
    private Button btnAd;
    private Button btnClos;
    private GameObject objLamp;
    /// <summary>
    /// Slot transforms keyed by config id, used to re-activate the last prize's slot; filled with
    /// Dictionary.Add, so config ids must be unique.
    /// </summary>
    private Dictionary<int, Transform> itemList;
    private TurnTableConf[] configArr;
    /// <summary>
    /// Total probability of all configs and the upper bound of each draw; it is added to on every
    /// CacheComponent call.
    /// </summary>
    private float sum;
    /// <summary>
    /// Config id of the last drawn prize; 0 until the first spin.
    /// </summary>
    private int prizeId;
    /// <summary>
    /// Element 0 adds that many full laps of 8 steps to each spin; element 1 is the tween duration.
    /// </summary>
    private int[] paramConfig;
    private ClipEventAttach clipEventAttach;
    private Animation ani;
    private GameObject selectGame;
    private List<TipWinData> tipItems;

    private int rewardIndex;
    /// <summary>
    /// Slot where the lamp last stopped; it is -1 before any spin and becomes 0 when the first spin
    /// starts.
    /// </summary>
    private int lastRewardIndex = -1;
    /// <summary>
    /// Slot and light transforms kept in slot order, indexed by tween value % 8 and matched to
    /// rewardIndex.
    /// </summary>
    private List<Transform> objItems;
    private List<Transform> objLights;
    private Tweener tweener;
    protected override void CacheComponent()
    {
        base.CacheComponent();

        tipItems = new List<TipWinData>();

        itemList = new Dictionary<int, Transform>();
        objItems = new List<Transform>();
        objLights = new List<Transform>();

        objTurnTable = transform.Find("animObj/objTurnTable").gameObject;
        imgAd = transform.Find("animObj/btnAd/imgAd").gameObject;

        btnAd = transform.Find("animObj/btnAd").GetComponent<Button>();
        btnAd.onClick.AddListener(OnBtnOk);

        btnClos = transform.Find("animObj/btnClose").GetComponent<Button>();
        btnClos.onClick.AddListener(OnBtnClos);

        objLamp = transform.Find("animObj/objTurnTable/objNode/objLamp").gameObject;

        ani = transform.GetComponent<Animation>();

        clipEventAttach = transform.GetComponent<ClipEventAttach>();
        clipEventAttach.SetEventBack(OnCloseWin);

        paramConfig = Singleton<GlobalConfMgr>.Instance.GetTurnTable();

        configArr = Singleton<TurnTableConfMgr>.Instance.GetAllModel();
        // Sorting in place before the slots are built ties slot order to probability order, so
        // imgItem_1 shows the least likely entry.
        Orederby(configArr);
        for (int i = 0; i < configArr.Length; i++)
        {
            sum+=configArr[i].probability;
        }

        // Exactly eight slots are built, reading configArr[0] through configArr[7], so at least
        // eight configs are required.
        for (int i = 1; i <= 8; i++)
        {
            var item = transform.Find("animObj/objTurnTable/objNode/" + "imgItem_" + i.ToString());
            var light = transform.Find("animObj/objBg/" + "light_0" + i.ToString());
            Text txtNum = item.Find("txtNum").GetComponent<Text>();
            Text txtName = item.Find("txtName").GetComponent<Text>();
            Image icon = item.Find("imgIcon").GetComponent<Image>();
            var conf = configArr[i - 1];
            if (conf != null)
            {
                txtNum.text = Convert.ToString(conf.num);
                var itemConf = Singleton<ItemConfMgr>.Instance.GetModel(conf.itemid);
                txtName.text = itemConf.Name;
                string iconName = "";
                // Gold and GotId icons have quality variants; for example, quality 2 gives the
                // icon name plus "_2".
                if (itemConf.id == Singleton<ItemComponent>.Instance.GoldId || itemConf.id == Singleton<ItemComponent>.Instance.GotId)
                {
                    iconName = itemConf.icon + "_" + conf.quality;
                }
                else
                {
                    iconName = itemConf.icon;
                }
                // Icons whose name contains _Prefab are instantiated asynchronously under the icon
                // image, centred on it, and the Image itself is turned off.
                if (itemConf.icon.Contains("_Prefab"))
                {
                    Singleton<ResMgr>.Instance.InstantiateAsync(itemConf.icon, (obj) =>
                    {
                        obj.transform.localPosition = Vector3.zero;
                    }, icon.transform, false, true);
                    icon.enabled = false;
                }
                else
                {
                    icon.enabled = true;
                    // Native size is applied only after the sprite has loaded.
                    UIExp.setSprite(icon, iconName, () =>
                   {
                       icon.SetNativeSize();
                   });
                }
                itemList.Add(conf.id, item);
                objItems.Add(item);
                objLights.Add(light);
            }
        }
    }

    protected override void AddListener()
    {
    }

    protected override void OnShow()
    {
        base.OnShow();
        if (selectGame != null)
        {
            selectGame.SetActive(true);
        }

        objLamp.SetActive(false);
        // The ad badge on the spin button shows whenever no free spin is left today.
        if (Singleton<TurnTableComponent>.Instance.CheckTodayIsFreeGet())
        {
            imgAd.gameObject.SetActive(false);
        }
        else
        {
            imgAd.gameObject.SetActive(true);
        }
       
        if (itemList.ContainsKey(prizeId))
        {
            itemList[prizeId].gameObject.SetActive(true);
        }
        
    }

    #region Func

    /// <summary>
    /// Free path: spins at once, marks today's free spin as used with UpdateLastRewardTime, and
    /// raises OnTriggleRedPoint so MainWin refreshes its turntable badge. Otherwise a reward ad
    /// must finish before Task8 progress is counted and the wheel spins.
    /// </summary>
    private void OnBtnOk()
    {
        //  开始转盘
        if (Singleton<TurnTableComponent>.Instance.CheckTodayIsFreeGet())
        {
            startTurnTable();
            // The ad badge appears at once because the free spin has just been spent.
            imgAd.gameObject.SetActive(true);
            Singleton<TurnTableComponent>.Instance.UpdateLastRewardTime();
            Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnTriggleRedPoint);
        }
        else
        {
            SingletonMono<AdManager>.Instance.ShowRewardAd((over) =>
            {
                ZLogger.LogWarning("视屏是否播放完成：" + over.ToString());
                if (over)
                {
                    //埋点，每日任务领取
                    Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task8, 1,1);
                    startTurnTable();

                    //埋点，转盘观看视屏次数
                    U8SDKInterface.Instance.UMCollect("LookAd", "GetCurrency", "转盘观看视屏获取次数");
                }
            });
        }

    }

    private void startTurnTable()
    {
        // Spin and close buttons stay hidden until OnSelectEffect restores them, so a spin cannot
        // be restarted and the window cannot be closed mid-spin.
        btnAd.gameObject.SetActive(false);
        btnClos.gameObject.SetActive(false);
        objLamp.SetActive(true);
        if (selectGame != null)
        {
            selectGame.SetActive(true);
        }
        if (itemList.ContainsKey(prizeId))
        {
            itemList[prizeId].gameObject.SetActive(true);
        }

        // Weighted draw: with weights 10, 30, 60 and rate 35, entry 0 fails (35 ≥ 10, rate 25),
        // entry 1 wins (25 < 30). rewardIndex stays 0 if nothing matches by float
        // rounding.
        float rate = UnityEngine.Random.Range(0, sum);
        rewardIndex = 0;
        for (int i = 0; i < configArr.Length; i++)
        {
            if (rate < configArr[i].probability)
            {
                //直接能查找的中奖的规则值
                prizeId = configArr[i].id;
                rewardIndex = i;
                break;
            }
            rate -= configArr[i].probability;
        }
        ZLogger.Log("中奖ID:" + prizeId);
        ZLogger.Log("转盘下标:" + rewardIndex);
        SingletonMono<SoundMgr>.Instance.PlaySound(16);

        //将转盘数值叠加
        if (tweener != null)
        {
            // Kills any running spin tween without completing it, so that tween's OnComplete
            // reward is not granted.
            tweener.Kill(false);
            tweener = null;
        }
        if (lastRewardIndex == -1)
        {
            lastRewardIndex = 0;
        }
        // Example: with paramConfig[0] = 3, a last stop of 2 and a prize index of 5, the value
        // runs from 2 to 29. That lights 27 steps, about three and a third laps, and stops on slot
        // 29 % 8 = 5.
        var endValue = paramConfig[0] * 8 + rewardIndex;
        var duration = paramConfig[1];
        tweener = DTContorl.DoToValue(lastRewardIndex, endValue, duration, (value) =>
        {
            // Maps the running value onto one of the eight slots and moves the lamp there.
            int objIndex = value % 8;
            objLamp.transform.position = objItems[objIndex].transform.position;

            // Light i shows child 0 when it is the lamp's slot and child 1 otherwise.
            for (int i = 0; i < objLights.Count; i++)
            {
                if (i == objIndex)
                {
                    objLights[i].GetChild(0).gameObject.SetActive(true);
                    objLights[i].GetChild(1).gameObject.SetActive(false);
                }
                else
                {
                    objLights[i].GetChild(0).gameObject.SetActive(false);
                    objLights[i].GetChild(1).gameObject.SetActive(true);
                }
            }

        }).SetEase(Ease.InOutQuad).OnComplete(() =>
        {
            //加奖品
            if (configArr[rewardIndex].itemid == Singleton<ItemComponent>.Instance.GoldId||
                configArr[rewardIndex].itemid == Singleton<ItemComponent>.Instance.GotId)
            {
                // Currency rewards (GoldId, GotId) are added with AddMoney; all other items take
                // the AddItemNum branch below.
                Singleton<ItemComponent>.Instance.AddMoney(configArr[rewardIndex].itemid, configArr[rewardIndex].num);
            }
            else
            {
                Singleton<ItemComponent>.Instance.AddItemNum(configArr[rewardIndex].itemid, configArr[rewardIndex].num);
            }

            ItemConf itemConf = Singleton<ItemConfMgr>.Instance.GetModel(configArr[rewardIndex].itemid);
            string iconName;
            if (itemConf.id == Singleton<ItemComponent>.Instance.GoldId || itemConf.id == Singleton<ItemComponent>.Instance.GotId)
            {
                iconName = itemConf.icon + "_" + configArr[rewardIndex].quality;
            }
            else
            {
                iconName = itemConf.icon;
            }

            // Remembering the stop slot makes the next spin start where the lamp rests.
            lastRewardIndex = rewardIndex;
            //发送弹窗
            this.OnSelectEffect();
        });
    }
    #endregion

    /// <summary>
    /// Callback registered with ClipEventAttach; it runs on the close animation's clip event and
    /// hides the window.
    /// </summary>
    private void OnCloseWin(AnimationEvent evt)
    {
        Hide();
    }

    private void OnBtnClos()
    {
        // Hiding happens later, from the animation event, not here.
        ani.Play("turnTableCloseAni");
    }

    private void OnSelectEffect()
    {
        // tipItems is reused between spins, so it is cleared before the single prize entry is
        // added.
        tipItems.Clear();
        TipWinData tipWinData = new TipWinData();
        tipWinData.itemId = configArr[rewardIndex].itemid;
        tipWinData.quality = configArr[rewardIndex].quality;
        tipWinData.num = configArr[rewardIndex].num;
        tipItems.Add(tipWinData);
        Singleton<WindowMgr>.Instance.OpenWin("TipWin", tipItems);
        btnAd.gameObject.SetActive(true);
        btnClos.gameObject.SetActive(true);
    }

    /// <summary>
    /// Selection sort in place by ascending probability; entries with equal probability get no
    /// guaranteed order among themselves.
    /// </summary>
    private void Orederby(TurnTableConf[] configs)
    {
        for (var i = 0; i < configs.Length - 1; i++)
        {
            var minIndex = i;
            for (var j = i + 1; j < configs.Length; j++)
            {
                if (configs[j].probability < configs[minIndex].probability)
                    minIndex = j;
            }
            if (minIndex != i)
            {
                var smallest = configs[minIndex];
                configs[minIndex] = configs[i];
                configs[i] = smallest;
            }
        }
    }

    /// <summary>
    /// Empty and does not call base.Update; the spin runs on the tween instead of per-frame code.
    /// </summary>
    public override void Update()
    {

    }
}
