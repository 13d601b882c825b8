/*
 * Draws one daily task row and lets the player claim its reward or pay to replace the task. The
 * row index picks an entry from TaskComponent.dailyTask, and that entry's config supplies the
 * text, reward and target. The cell redraws itself on show, after its own clicks, and on the
 * OnCompleteTask and OnUpdateAllDailyTask events. The refresh cost comes from GlobalConfMgr as a
 * currency item id and an amount. Which buttons appear follows the task state: received, complete
 * or still in progress.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TaskCell : ZScrollCell
{
    Image imgProgressBg;
    Image imgProgress;
    Image imgReward;
    Text txtTaskDescribe;
    Text txtName;
    Text txtNum;
    Text txtProgress;

    GameObject objReceived;
    Button btnReceive;
    Button btnRefresh;
    Image imgCurrencyIcon;
    Text txtRefreshCost;
    Image imgRedPoint;

    /// <summary>
    /// Row index from OnShow. Every redraw and click uses it to read the same dailyTask entry.
    /// </summary>
    int taskIndex;
    protected override void CacheComponents()
    {
        base.CacheComponents();
        imgProgressBg = transform.Find("imgProgressBg").GetComponent<Image>();
        imgProgress = transform.Find("imgProgress").GetComponent<Image>();
        imgReward = transform.Find("imgReward").GetComponent<Image>();
        txtTaskDescribe = transform.Find("txtTaskDescribe").GetComponent<Text>();
        txtName = transform.Find("txtName").GetComponent<Text>();
        txtNum = transform.Find("txtNum").GetComponent<Text>();

        txtProgress = transform.Find("txtProgress").GetComponent<Text>();
        objReceived = transform.Find("objReceived").gameObject;

        btnReceive = transform.Find("btnReceive").GetComponent<Button>();
        btnReceive.onClick.AddListener(OnClickReceive);
        btnRefresh = transform.Find("btnRefresh").GetComponent<Button>();
        btnRefresh.onClick.AddListener(OnClickRefresh);
        imgCurrencyIcon = transform.Find("btnRefresh/imgCurrencyIcon").GetComponent<Image>();
        txtRefreshCost = transform.Find("btnRefresh/txtRefreshCost").GetComponent<Text>();
        imgRedPoint = transform.Find("btnReceive/imgRedPoint").GetComponent<Image>();


        // Refreshes on any task completion and when all daily tasks update, so progress shows
        // without scrolling; OnDestroy removes both.
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnCompleteTask, OnCompleteTask);
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnUpdateAllDailyTask, OnCompleteTask);
    }
    public override void OnShow(int idx)
    {
        base.OnShow(idx);
        taskIndex = idx;
        initData();
    }

    void OnCompleteTask(params object[] data)
    {
        initData();
    }
    /// <summary>
    /// For the listed types, Task2 names are formatted with taskCf.param and all other names take
    /// no argument, while each description takes the target count. A type outside Task1 to Task13
    /// keeps the text left by a reused row.
    /// </summary>
    void initData()
    {
        var task = Singleton<TaskComponent>.Instance.dailyTask[taskIndex];
        TaskConf taskCf = Singleton<TaskConfMgr>.Instance.GetModel(task.id);
        // Read on every draw. Element 0 is the currency item id and element 1 is the amount, the
        // same layout OnClickRefresh uses.
        var refreshCost = Singleton<GlobalConfMgr>.Instance.GetRefreshTaskCost();
        switch (taskCf.mathtype)
        {
            case TaskType.Task1:
                txtName.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.name);
                txtTaskDescribe.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.des, taskCf.num);
                break;
            case TaskType.Task2:
                txtName.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.name, taskCf.param);
                txtTaskDescribe.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.des, taskCf.num);
                break;
            case TaskType.Task3:
                txtName.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.name);
                txtTaskDescribe.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.des, taskCf.num);
                break;
            case TaskType.Task4:
                txtName.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.name);
                txtTaskDescribe.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.des, taskCf.num);
                break;
            case TaskType.Task5:
                txtName.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.name);
                txtTaskDescribe.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.des, taskCf.num);
                break;
            case TaskType.Task6:
                txtName.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.name);
                txtTaskDescribe.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.des, taskCf.num);
                break;
            case TaskType.Task7:
                txtName.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.name);
                txtTaskDescribe.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.des, taskCf.num);
                break;
            case TaskType.Task8:
                txtName.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.name);
                txtTaskDescribe.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.des, taskCf.num);
                break;
            case TaskType.Task9:
                txtName.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.name);
                txtTaskDescribe.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.des, taskCf.num);
                break;
            case TaskType.Task10:
                txtName.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.name);
                txtTaskDescribe.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.des, taskCf.num);
                break;
            case TaskType.Task11:
                txtName.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.name);
                txtTaskDescribe.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.des, taskCf.num);
                break;
            case TaskType.Task12:
                txtName.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.name);
                txtTaskDescribe.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.des, taskCf.num);
                break;
            case TaskType.Task13:
                txtName.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.name);
                txtTaskDescribe.text = Singleton<StringConfMgr>.Instance.GetLanguage(taskCf.des, taskCf.num);
                break;
        }
        txtNum.text = ("x" + taskCf.rewardnum.ToString());
        ItemConf itemCf = Singleton<ItemConfMgr>.Instance.GetModel(taskCf.reward);
        UIExp.setSprite(imgReward, itemCf.icon);
        // Progress reads current over target; for example, 3/5.
        txtProgress.text = string.Format($"{task.num}/{taskCf.num}");
        ItemConf refreshCurrency = Singleton<ItemConfMgr>.Instance.GetModel(refreshCost[0]);
        UIExp.setSprite(imgCurrencyIcon, refreshCurrency.icon, () => { imgCurrencyIcon.SetNativeSize(); });
        txtRefreshCost.text = (refreshCost[1].ToString());
        // Cast to float so 3 of 5 fills 0.6 instead of the integer result 0.
        imgProgress.fillAmount = (float)task.num / taskCf.num;
        // Received tasks show only the received marker. Otherwise the claim button appears only
        // when progress equals the target exactly, with its red point set by
        // CheckHasCompleteDailyTask. Any other progress shows the refresh button.
        if (task.received)
        {
            btnReceive.gameObject.SetActive(false);
            btnRefresh.gameObject.SetActive(false);
            objReceived.gameObject.SetActive(true);
        }
        else
        {
            objReceived.gameObject.SetActive(false);
            if (task.num == taskCf.num)
            {
                btnReceive.gameObject.SetActive(true);
                btnRefresh.gameObject.SetActive(false);
                if (Singleton<TaskComponent>.Instance.CheckHasCompleteDailyTask(task.id))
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
                btnReceive.gameObject.SetActive(false);
                btnRefresh.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Claims through TaskComponent.OnReceived and redraws this row from the updated task. It then
    /// raises OnTriggleRedPoint so other indicators can update.
    /// </summary>
    void OnClickReceive()
    {
        var task = Singleton<TaskComponent>.Instance.dailyTask[taskIndex];
        Singleton<TaskComponent>.Instance.OnReceived(task.id);
        initData();
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnTriggleRedPoint);
    }
    /// <summary>
    /// 刷新
    /// </summary>
    void OnClickRefresh()
    {
        // Only the Gold and Got balances are read. Any other currency id leaves haveCost at 0, so
        // a positive cost stops below without opening a window.
        int haveCost = 0;
        var refreshCost = Singleton<GlobalConfMgr>.Instance.GetRefreshTaskCost();
        if (refreshCost[0] == Singleton<ItemComponent>.Instance.GoldId)
        {
            haveCost = Singleton<ItemComponent>.Instance.Gold;
        }
        else if (refreshCost[0] == Singleton<ItemComponent>.Instance.GotId)
        {
            haveCost = Singleton<ItemComponent>.Instance.Got;
        }
        // For example, a cost of GoldId 50 with 30 gold opens StoreWin on the Money tab, and too
        // little Got opens FreeGetGotWin. Nothing is charged in either case.
        if (haveCost < refreshCost[1])
        {
            if (refreshCost[0] == Singleton<ItemComponent>.Instance.GoldId)
                Singleton<WindowMgr>.Instance.OpenWin("StoreWin", StoreTagType.Money);
            else if (refreshCost[0] == Singleton<ItemComponent>.Instance.GotId)
            {
                Singleton<WindowMgr>.Instance.OpenWin("FreeGetGotWin");
            }
            return;
        }
        // Charges first, then replaces the task at this index and redraws the row.
        Singleton<ItemComponent>.Instance.SubMoney(refreshCost[0], refreshCost[1]);
        Singleton<TaskComponent>.Instance.UpdateDailyTask(taskIndex);
        initData();
        U8SDKInterface.Instance.UMCollect("GoldBill", "GoldBill", "日常任务消耗次数");
    }

    /// <summary>
    /// Removes the two subscriptions made in CacheComponents so later events do not redraw a
    /// destroyed cell.
    /// </summary>
    void OnDestroy()
    {
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnCompleteTask, OnCompleteTask);
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnUpdateAllDailyTask, OnCompleteTask);
    }
}
