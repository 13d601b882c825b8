/*
 * Main menu window that wires each function button to its window, grays or hides buttons whose
 * function is still locked, and shows red-point badges. When components are cached, it also counts
 * a daily-login task completion if the stored login date differs from today. OnShow closes the
 * loading window and refreshes lock states and badges. The OnTriggleRedPoint event refreshes the
 * badges again, and OnGetGoods animates received items toward the store button. A click on a
 * locked button shows a pop-up built from that function's config instead of opening its window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainWin : WindowBase
{
    public override WinType winType { get { return WinType.Main; } }
    private Button btnTurnTable;
    private Button btnTask;
    private Button btnAchievement;
    private Button btnStore;
    private Button btnSign;
    private Button btnIllustrated;
    private Button btnReceive;
    private Button btnSet;
    /// <summary>
    /// Buttons that take part in lock and red-point handling; btnReceive and btnSet are left out,
    /// so this class never grays, hides or badges them.
    /// </summary>
    private Button[] btnList;
    /// <summary>
    /// Key under which DataUtils keeps the last login time as DateTime.ToString() text.
    /// </summary>
    private const string LastLoginTimeKey = "lastlogintimekey";

    protected override void CacheComponent()
    {
        base.CacheComponent();
        FitUi();
        btnSign = transform.Find("btnSign").GetComponent<Button>();
        btnSign.onClick.AddListener(OnClickSign);
        btnAchievement = transform.Find("GameObject/btnAchievement").GetComponent<Button>();
        btnAchievement.onClick.AddListener(OnClickAchievement);
        btnTask = transform.Find("GameObject/btnTask").GetComponent<Button>();
        btnTask.onClick.AddListener(OnClickTask);
        btnStore = transform.Find("GameObject/btnStore").GetComponent<Button>();
        btnStore.onClick.AddListener(OnClickStore);
        btnIllustrated = transform.Find("GameObject/btnIllustrated").GetComponent<Button>();
        btnIllustrated.onClick.AddListener(OnClickIllustrated);
        btnTurnTable = transform.Find("btnTurnTable").GetComponent<Button>();
        btnTurnTable.onClick.AddListener(OnClickTurnTable);
        btnReceive = transform.Find("GameObject/btnReceive").GetComponent<Button>();
        btnReceive.onClick.AddListener(OnClickReceive);
        btnSet = transform.Find("btnSet").GetComponent<Button>();
        btnSet.onClick.AddListener(OnClickSet);

        btnList = new Button[] {btnSign, btnAchievement, btnTask, btnStore, btnIllustrated, btnTurnTable };
        transform.Find("GM").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<MissionComponent>.Instance.GMUnLockAllMission(1027);
            Singleton<MissionComponent>.Instance.GMUnLockAllMission(2027);
        });

        // An empty stored value means no login was recorded yet, and it is handled the same as a
        // new day.
        string lastLoginTime = DataUtils.GetStringData(LastLoginTimeKey);
        if (lastLoginTime != "")
        {
            // The saved string and this parse both use the current culture's date format.
            DateTime lastTime = Convert.ToDateTime(lastLoginTime);
            // Only the calendar dates are compared. A time saved at 23:50 followed by an opening
            // at 00:05 the next day counts as a new day, while two openings on the same date do
            // nothing and leave the stored time unchanged.
            if (!DateTime.Equals(Singleton<TimeUtils>.Instance.GetCurrentTime().Date, lastTime.Date))
            {
                // 增加每日登陆次数
                Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task14, 1, 1);
                DataUtils.SaveData(LastLoginTimeKey, Singleton<TimeUtils>.Instance.GetCurrentTime().ToString());
            }
        }
        else
        {
            // 增加每日登陆次数
            Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task14, 1, 1);
            DataUtils.SaveData(LastLoginTimeKey, Singleton<TimeUtils>.Instance.GetCurrentTime().ToString());
        }
    }

    protected override void AddListener()
    {
        AddListen(EvtName.OnGetGoods, OnGetGoods);
        AddListen(EvtName.OnTriggleRedPoint, OnTriggleRedPoint);
    }

    protected override void OnShow()
    {
        // Closes the loading window first, then applies each listed button's lock state and badge.
        Singleton<WindowMgr>.Instance.CloseLoading();

        for (int i = 0; i < btnList.Length; i++)
        {
            UpdateUnLockState(btnList[i]);
        }

        OnRedPoint();
    }

    #region 功能解锁显隐
    /// <summary>
    /// Applies a function's lock state to its button. QINAIDAO and TURNTABLE buttons are shown or
    /// hidden outright. Every other button stays visible, and its imgBg and imgIcon images are
    /// grayed when locked and ungrayed when unlocked; a missing child is skipped.
    /// </summary>
    private void UpdateUnLockState(Button btn)
    {
        int id = GetFunId(btn);
        if (Singleton<FunctionOpenComponent>.Instance.CheckFunctionUnLockState(id))
        {
            if (id == FunctionId.QINAIDAO || id == FunctionId.TURNTABLE)
            {
                btn.gameObject.SetActive(true);
            }
            else
            {
                Transform objBg = btn.transform.Find("imgBg");
                Transform objIcon = btn.transform.Find("imgIcon");
                if (objBg != null)
                {
                    UIExp.setGray(objBg.GetComponent<Image>(), false);
                }
                if (objIcon != null)
                {
                    UIExp.setGray(objIcon.GetComponent<Image>(), false);
                }
            }
        }
        else
        {
            if (id == FunctionId.QINAIDAO || id == FunctionId.TURNTABLE)
            {
                btn.gameObject.SetActive(false);
            }
            else
            {
                Transform objBg = btn.transform.Find("imgBg");
                Transform objIcon = btn.transform.Find("imgIcon");
                if (objBg != null)
                {
                    UIExp.setGray(objBg.GetComponent<Image>(), true);
                }
                if (objIcon != null)
                {
                    UIExp.setGray(objIcon.GetComponent<Image>(), true);
                }
            }
        }
    }


    /// <summary>
    /// True when the button's function is unlocked; the click handlers use it to choose between
    /// opening a window and showing the lock pop-up.
    /// </summary>
    private bool CheckUnLockState(Button btn)
    {
        int id = GetFunId(btn);
        if (!Singleton<FunctionOpenComponent>.Instance.CheckFunctionUnLockState(id))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Maps a button to its function id by its GameObject name, so renaming a button in the
    /// hierarchy changes its id; any name not listed returns 1.
    /// </summary>
    private int GetFunId(Button btn)
    {
        int id = 1;

        string btnName = btn.name;
        switch (btnName)
        {
            case "btnSign":
                id = FunctionId.QINAIDAO;
                break;
            case "btnTurnTable":
                id = FunctionId.TURNTABLE;
                break;
            case "btnIllustrated":
                id = 3;
                break;
            case "btnStore":
                id = 4;
                break;
            case "btnTask":
                id = 5;
                break;
            case "btnAchievement":
                id = 6;
                break;
            default:
                break;
        }
        return id;
    }
    #endregion

    #region 按钮事件
    /// <summary>
    /// Opens SignWin when unlocked. Otherwise it formats the function's des text with limit split
    /// into limit / 1000 and limit % 1000; for example, a limit of 2005 gives 2 and 5.
    /// </summary>
    private void OnClickSign()
    {
        if (CheckUnLockState(btnSign))
        {
            Singleton<WindowMgr>.Instance.OpenWin("SignWin");
            return;
        }
        var conf = Singleton<FunctionOpenComponent>.Instance.GetFunctionClData(GetFunId(btnSign));
        UIUtils.ShowPopAlert(Singleton<StringConfMgr>.Instance.GetLanguage(conf.des,
            Mathf.FloorToInt(conf.limit / 1000),
            conf.limit % 1000));
    }

    /// <summary>
    /// Same unlock-or-explain pattern as OnClickSign, opening AchievementWin.
    /// </summary>
    private void OnClickAchievement()
    {
        if (CheckUnLockState(btnAchievement))
        {
            Singleton<WindowMgr>.Instance.OpenWin("AchievementWin");
            return;
        }
        var conf = Singleton<FunctionOpenComponent>.Instance.GetFunctionClData(GetFunId(btnAchievement));
        UIUtils.ShowPopAlert(Singleton<StringConfMgr>.Instance.GetLanguage(conf.des,
            Mathf.FloorToInt(conf.limit / 1000),
            conf.limit % 1000));
    }

    /// <summary>
    /// Same pattern, opening TaskWin.
    /// </summary>
    private void OnClickTask()
    {
        if (CheckUnLockState(btnTask))
        {
            Singleton<WindowMgr>.Instance.OpenWin("TaskWin");
            return;
        }
        var conf = Singleton<FunctionOpenComponent>.Instance.GetFunctionClData(GetFunId(btnTask));
        UIUtils.ShowPopAlert(Singleton<StringConfMgr>.Instance.GetLanguage(conf.des,
            Mathf.FloorToInt(conf.limit / 1000),
            conf.limit % 1000));
    }

    /// <summary>
    /// Same pattern; StoreWin is opened with StoreTagType.Money as its show data.
    /// </summary>
    private void OnClickStore()
    {
        if (CheckUnLockState(btnStore))
        {
            Singleton<WindowMgr>.Instance.OpenWin("StoreWin", StoreTagType.Money);
            return;
        }
        var conf = Singleton<FunctionOpenComponent>.Instance.GetFunctionClData(GetFunId(btnStore));
        UIUtils.ShowPopAlert(Singleton<StringConfMgr>.Instance.GetLanguage(conf.des,
            Mathf.FloorToInt(conf.limit / 1000),
            conf.limit % 1000));
    }

    /// <summary>
    /// Same pattern, opening IllustratedWin.
    /// </summary>
    private void OnClickIllustrated()
    {
        if (CheckUnLockState(btnIllustrated))
        {
            Singleton<WindowMgr>.Instance.OpenWin("IllustratedWin");
            return;
        }
        var conf = Singleton<FunctionOpenComponent>.Instance.GetFunctionClData(GetFunId(btnIllustrated));
        UIUtils.ShowPopAlert(Singleton<StringConfMgr>.Instance.GetLanguage(conf.des,
            Mathf.FloorToInt(conf.limit / 1000),
            conf.limit % 1000));
    }

    /// <summary>
    /// Same pattern, opening TurnTableWin.
    /// </summary>
    private void OnClickTurnTable()
    {
        if (CheckUnLockState(btnTurnTable))
        {
            Singleton<WindowMgr>.Instance.OpenWin("TurnTableWin");
            return;
        }
        var conf = Singleton<FunctionOpenComponent>.Instance.GetFunctionClData(GetFunId(btnTurnTable));
        UIUtils.ShowPopAlert(Singleton<StringConfMgr>.Instance.GetLanguage(conf.des,
            Mathf.FloorToInt(conf.limit / 1000),
            conf.limit % 1000));
    }

    /// <summary>
    /// The analytics event is sent right after the ad is requested, whatever the ad's outcome; the
    /// reward itself is granted in OnShowReward.
    /// </summary>
    private void OnClickReceive()
    {
        SingletonMono<AdManager>.Instance.ShowRewardAd(OnShowReward);
        //埋点，领取钻石
        U8SDKInterface.Instance.UMCollect("LookAd", "GetCurrency", "免费领取");
    }

    /// <summary>
    /// Called by AdManager with whether the reward video finished. Only a finished video counts
    /// Task8 progress, adds GetFreeGetGot of the GotId currency and opens TipWin with that one
    /// entry at quality 0.
    /// </summary>
    private void OnShowReward(bool result)
    {
        ZLogger.Log("视屏是否播放完成：" + result.ToString());
        if (result)
        {
            Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task8, 1, 1);
            Singleton<ItemComponent>.Instance.AddMoney(Singleton<ItemComponent>.Instance.GotId, Singleton<GlobalConfMgr>.Instance.GetFreeGetGot());
            TipWinData tip = new TipWinData();
            tip.itemId = Singleton<ItemComponent>.Instance.GotId;
            tip.quality = 0;
            tip.num = Singleton<GlobalConfMgr>.Instance.GetFreeGetGot();
            List<TipWinData> tipDatas = new List<TipWinData>();
            tipDatas.Add(tip);
            Singleton<WindowMgr>.Instance.OpenWin("TipWin", tipDatas);
        }
    }

    /// <summary>
    /// Opens without any unlock check, since btnSet has no function id here.
    /// </summary>
    private void OnClickSet()
    {
        Singleton<WindowMgr>.Instance.OpenWin("SetWin");
    }
    #endregion

    #region 事件
    /// <summary>
    /// Raised through EvtManager, for example by TurnTableWin after a free spin, and recomputes
    /// every badge.
    /// </summary>
    private void OnTriggleRedPoint(params object[] data)
    {
        OnRedPoint();
    }

    /// <summary>
    /// Expects data laid out as [List&lt;TipWinData&gt;, source Transform, float delay]; any other
    /// layout makes these casts throw. Items other than GoldId, GotId and EnergyId fly from the
    /// source to the store button through UIUtils.GetGoods, and those three ids are skipped here.
    /// </summary>
    private void OnGetGoods(params object[] data)
    {
        List<TipWinData> list = (List<TipWinData>)data[0];
        var fromeTran = (Transform)data[1];
        var delayTime =(float)data[2];
        for (int i = 0; i < list.Count; i++)
        {
            Transform toTran = null;
            if (list[i].itemId != Singleton<ItemComponent>.Instance.GoldId &&
                    list[i].itemId != Singleton<ItemComponent>.Instance.GotId &&
                        list[i].itemId != Singleton<ItemComponent>.Instance.EnergyId)
            {
                toTran = btnStore.transform;
                UIUtils.GetGoods(list[i].itemId, list[i].num, fromeTran, toTran, delayTime);
            }
        }
    }
    #endregion

    #region 红点处理
    private void OnRedPoint()
    {
        for (int i = 0; i < btnList.Length; i++)
        {
            Button btn = btnList[i];

            int id = GetFunId(btn);
            // Any id without a case below leaves hasRed false, so that button shows no badge.
            bool hasRed = false;

            switch (id)
            {
                case FunctionId.QINAIDAO:
                    hasRed = !Singleton<SignComponent>.Instance.TodayIsSign();
                    break;
                case FunctionId.TURNTABLE:
                    hasRed = Singleton<TurnTableComponent>.Instance.CheckTodayIsFreeGet();
                    break;
                case 5:
                    hasRed = Singleton<TaskComponent>.Instance.CheckHasCompleteDailyTask();
                    break;
                case 6:
                    hasRed = Singleton<TaskComponent>.Instance.CheckHasCompleteMainTask();
                    break;
                default:
                    break;
            }

            // Each button in btnList must have a redPoint child with an Image, or this lookup
            // throws.
            Image imgRedPoint = btn.transform.Find("redPoint").GetComponent<Image>();

            // A locked function hides its badge even when its pending check reports something.
            if (Singleton<FunctionOpenComponent>.Instance.CheckFunctionUnLockState(id))
            {
                if (hasRed)
                {
                    imgRedPoint.gameObject.SetActive(true);
                }
                else
                {
                    imgRedPoint.gameObject.SetActive(false);
                }
            }
            else
            {
                imgRedPoint.gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
