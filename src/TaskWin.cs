/*
 * Drives the daily-task popup. On show it fills a scroll list with one entry per daily task,
 * writes the gold and got counts of the bonus bundle, and sets the claim button's state.
 * CheckPackageState sets the button to one of three looks, and it is called from OnShow, from the
 * claim click and from the OnReceivedDailyTaskReward event, so the button follows each of these.
 * Each frame, Update counts down to TaskComponent.dailyTime, writes the time left and, once the
 * deadline has passed, asks TaskComponent to refresh all daily tasks.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TaskWin : WindowBase
{

    Image imgTaskBg01;

    Image imgTaskBg02;

    Image imgTaskBg03;

    Image imgTaskBg04;

    GameObject objReward;

    Button btnReward;

    Image imgRedPoint;

    GameObject objReceived;

    Text txtTime;

    Text txtRewardDescribe;

    Button btnClose;

    Text txtGotNum;

    Text txtGoldNum;

    ZScrollView zScroll;

    public override WinType winType
    {
        get { return WinType.Pop; }
    }

    /// <summary>
    /// Set on the first frame after the deadline passes and not cleared in this class, so each
    /// window object asks for UpdateAllDailyTask at most once.
    /// </summary>
    bool isUpdateAllDailyTask;

    protected override void CacheComponent()
    {
        base.CacheComponent();
        imgTaskBg01 = transform.Find("animObj/imgTaskBg01").GetComponent<Image>();
        imgTaskBg02 = transform.Find("animObj/imgTaskBg02").GetComponent<Image>();
        imgTaskBg03 = transform.Find("animObj/imgTaskBg03").GetComponent<Image>();
        imgTaskBg04 = transform.Find("animObj/imgTaskBg04").GetComponent<Image>();
        objReward = transform.Find("animObj/objReward").gameObject;
        btnReward = transform.Find("animObj/objReward/btnReward").GetComponent<Button>();
        btnReward.onClick.AddListener(OnClickReward);
        imgRedPoint = transform.Find("animObj/objReward/btnReward/imgRedPoint").GetComponent<Image>();
        objReceived = transform.Find("animObj/objReward/objReceived").gameObject;
        txtTime = transform.Find("animObj/txtTime").GetComponent<Text>();
        txtRewardDescribe = transform.Find("animObj/txtRewardDescribe").GetComponent<Text>();
        btnClose = transform.Find("animObj/btnClose").GetComponent<Button>();
        zScroll = transform.Find("animObj/ZScrollView").GetComponent<ZScrollView>();
        btnClose.onClick.AddListener(OnClickClose);
        txtGotNum = transform.Find("animObj/txtGotNum").GetComponent<Text>();
        txtGoldNum = transform.Find("animObj/txtGoldNum").GetComponent<Text>();
        // The reward-received event is subscribed here, so the claim button is refreshed whenever
        // that event is dispatched, including while the popup is open.
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnReceivedDailyTaskReward, OnReceivedDailyTaskReward);
    }

    protected override void AddListener()
    {

    }

    protected override void OnShow()
    {
        base.OnShow();
        var dailyTaskCount = Singleton<TaskComponent>.Instance.dailyTask.Count;
        // The task count is read on every show, so the list follows changes to the tasks between
        // openings.
        zScroll.Init(dailyTaskCount, true, null);
        CheckPackageState();

        // Only the gold and got entries of the bundle are displayed and any other item id is
        // skipped. If one is absent, its text keeps whatever it showed before.
        for (var i = 0; i < Singleton<TaskComponent>.Instance.dailyRewardPackage.Count; i++)
        {
            var item = Singleton<TaskComponent>.Instance.dailyRewardPackage[i];
            if (item.id == Singleton<ItemComponent>.Instance.GoldId)
            {
                txtGoldNum.text = "x" + item.num.ToString();
            }
            else if (item.id == Singleton<ItemComponent>.Instance.GotId)
            {
                txtGotNum.text = "x" + item.num.ToString();
            }
        }
    }

    void OnClickReward()
    {
        // The claim is recorded first so that CheckPackageState reads the new received state.
        // OnTriggleRedPoint is broadcast only after the button is refreshed.
        Singleton<TaskComponent>.Instance.OnReceivedDailyPackpageReward();
        CheckPackageState();
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnTriggleRedPoint);
    }




    void OnClickClose()
    {
        Hide();
    }

    public override void Update()
    {
        // This is the time left until the daily deadline, and it is negative once the deadline has
        // passed. The test below fires when no part is positive and the seconds are negative, for
        // example 0h 0m -1s.
        var span = Singleton<TaskComponent>.Instance.dailyTime - Singleton<TimeUtils>.Instance.GetCurrentTime();
        if (span.Hours <= 0 && span.Minutes <= 0 && span.Seconds < 0)
        {
            if (!isUpdateAllDailyTask)
            {
                isUpdateAllDailyTask = true;
                Singleton<TaskComponent>.Instance.UpdateAllDailyTask();
            }
        }
        var timeText = "";
        // The three checks below pick a format: H:MM:SS above an hour, MM:SS above a minute,
        // otherwise 00:SS. After the deadline the negative parts match none of them except the
        // last, so timeText can read "00:-5".
        if (span.Hours > 0)
        {
            timeText = span.Hours.ToString("00") + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
        }
        if (span.Hours == 0 && span.Minutes > 0)
        {
            timeText = span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
        }
        if (span.Hours == 0 && span.Minutes == 0)
        {
            timeText = "00:" + span.Seconds.ToString("00");
        }
        if (txtTime != null)
        {
            txtTime.text = timeText;
        }
    }
    void OnReceivedDailyTaskReward(params object[] data)
    {
        CheckPackageState();

    }
    void CheckPackageState()
    {
        // The three looks are: bundle already claimed (gray, disabled, received badge shown);
        // every task received but bundle unclaimed (enabled, red point shown); otherwise gray and
        // disabled with neither marker.
        if (Singleton<TaskComponent>.Instance.CheckReceivedPackageState())
        {
            btnReward.enabled = false;
            UIExp.setGray(btnReward.GetComponent<Image>(), true);
            objReceived.gameObject.SetActive(true);
            imgRedPoint.gameObject.SetActive(false);
            return;
        }
        var allReceived = true;
        // With an empty task list allReceived stays true, so the bundle is shown as claimable.
        for (var i = 0; i < Singleton<TaskComponent>.Instance.dailyTask.Count; i++)
        {
            if (!Singleton<TaskComponent>.Instance.dailyTask[i].received)
            {
                allReceived = false;
                break;
            }
        }
        if (allReceived)
        {
            btnReward.enabled = true;
            UIExp.setGray(btnReward.GetComponent<Image>(), false);
            objReceived.gameObject.SetActive(false);
            imgRedPoint.gameObject.SetActive(true);
            return;
        }
        else
        {
            btnReward.enabled = false;
            UIExp.setGray(btnReward.GetComponent<Image>(), true);
            objReceived.gameObject.SetActive(false);
            imgRedPoint.gameObject.SetActive(false);
            return;
        }
    }
}
