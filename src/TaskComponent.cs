/*
 * Keeps main and daily tasks, each stored as a progress count and a received flag under per-id
 * keys. Other components report progress through TaskComplate, which adds to every matching task,
 * caps the count at the config target and saves it. UpdateMainTask rebuilds main tasks from config
 * by following preid chains and mission unlocks, and Sort orders them as claimable, in progress,
 * then received. Daily tasks fill three slots by a weighted draw, redrawn when Init finds the
 * stored refresh time has passed, together with a daily reward package.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TaskComponent : Singleton<TaskComponent>
{
    protected const string MainTaskNumKey = "maintasknumkey_{0}";
    protected const string MainTaskReceovedKey = "maintaskrecevedkey_{0}";
    protected const string DailyTaskNumKey = "dailytasknumkey_{0}";
    protected const string DailyTaskReceovedKey = "dailytaskrecevedkey_{0}";
    /// <summary>
    /// Left in Sort order after every rebuild or match.
    /// </summary>
    public List<Task> mainTask;

    public List<Task> dailyTask;
    /// <summary>
    /// The next refresh moment; Init compares its stored copy with the current time.
    /// </summary>
    public DateTime dailyTime;
    protected const string DailyUpdateTime = "dailyupdatetime";
    protected const string DailyIsReceivedPackage = "dailyisreceivedpackage";
    protected const string DailyReceivedPackage = "dailyreceivedpackage";
    /// <summary>
    /// Parsed once in Init from the stored package string.
    /// </summary>
    public List<DailyRewardPackage> dailyRewardPackage = new List<DailyRewardPackage>();
    /// <summary>
    /// Ids of daily configs eligible for the current draw; cleared at each UpdateDailyTask.
    /// </summary>
    List<int> dailyRandomIndex;

    /// <summary>
    /// Scratch buckets for Sort, cleared on each call.
    /// </summary>
    List<Task> notReceiveMainTask = new List<Task>();
    List<Task> inProgressMainTask = new List<Task>();
    List<Task> receiveMainTask = new List<Task>();

    /// <summary>
    /// Sum of every daily config weight, built once in Init. The random draw in UpdateDailyTask
    /// uses the total of its candidates' weights instead.
    /// </summary>
    float weight = 0;
    List<TipWinData> tipItems;

    protected override void Init()
    {
        base.Init();
        mainTask = new List<Task>();
        tipItems = new List<TipWinData>();
        UpdateMainTask();

        dailyRandomIndex = new List<int>();
        dailyTask = new List<Task>();
        var dailyTaskConf = Singleton<TaskConfMgr>.Instance.DailyConfs;
        int count = dailyTaskConf.Count;
        for (int i = 0; i < count; i++) 
        {
            int id = dailyTaskConf[i].id;

            int savedNum = 0;
            int received = 0;
            // A daily task is restored only if its num key exists. UpdateDailyTask writes that key
            // for each new pick and deletes the keys of the task it replaces.
            if (DataUtils.HasKey(string.Format(DailyTaskNumKey, id)))
            {
                savedNum = DataUtils.GetIntData(string.Format(DailyTaskNumKey, id), 0);
                received = DataUtils.GetIntData(string.Format(DailyTaskReceovedKey, id), 0);
                Task task = new Task();
                task.id = id;
                task.num = savedNum;
                task.received = received == 1;
                dailyTask.Add(task);
            }
            weight += dailyTaskConf[i].weight;
        }

        string date = DataUtils.GetStringData(DailyUpdateTime);
        if (string.IsNullOrEmpty(date) == true) {
            UpdateAllDailyTask();
        }
        else {
            dailyTime = Convert.ToDateTime(date);
            // Once the current time passes the stored refresh time, all three slots are redrawn.
            if (Singleton<TimeUtils>.Instance.GetCurrentTime().Ticks > dailyTime.Ticks) 
            {
                UpdateAllDailyTask();
            }
        }
        // The stored package text is a ';'-separated list of "id,num" pairs, and each pair becomes
        // one DailyRewardPackage.
        var separator = new char[1] { ';' };
        string data = DataUtils.GetStringData(DailyReceivedPackage);
        var splitDatas = data.Split(separator);
        var size = splitDatas.Length;
        for (int i = 0; i < size; i++)
        {
            var pair = splitDatas[i].Split(',');
            var package = new DailyRewardPackage();
            package.id = int.Parse(pair[0]);
            package.num = int.Parse(pair[1]);
            dailyRewardPackage.Add(package);
        }
    }

    /// <summary>
    /// Reorders data in place: claimable tasks first (not received, count at or above target), then
    /// tasks in progress by completion ratio, then received ones.
    /// </summary>
    private void Sort(List<Task> data)
    {
        notReceiveMainTask.Clear();
        inProgressMainTask.Clear();
        receiveMainTask.Clear();
        for (int i = 0; i < data.Count; i++)
        {
            var taskConf = Singleton<TaskConfMgr>.Instance.GetModel(data[i].id);
            if(data[i].received == false && data[i].num >= taskConf.num)
            {
                notReceiveMainTask.Add(data[i]);
            }
            else if(data[i].received == false && data[i].num < taskConf.num)
            {
                inProgressMainTask.Add(data[i]);
            }
            else if(data[i].received == true)
            {
                receiveMainTask.Add(data[i]);
            }
        }

        // Selection sort with the largest ratio first: 3 of 4 (0.75) comes before 2 of 10 (0.2).
        // Because it swaps, equal ratios may change order.
        for (int i = 0; i < inProgressMainTask.Count - 1; ++i)
        {
            var maxIndex = i;
            for (int j = i + 1; j < inProgressMainTask.Count; ++j) {
                var taskConf = Singleton<TaskConfMgr>.Instance.GetModel(inProgressMainTask[maxIndex].id);
                float ratio = (float)inProgressMainTask[maxIndex].num / taskConf.num;

                var taskConf2 = Singleton<TaskConfMgr>.Instance.GetModel(inProgressMainTask[j].id);
                float ratio2 = (float)inProgressMainTask[j].num / taskConf2.num;
                if (ratio2 > ratio) {
                    maxIndex = j;
                }
            }
            if (maxIndex != i) {
                Task displaced = inProgressMainTask[i];
                inProgressMainTask[i] = inProgressMainTask[maxIndex];
                inProgressMainTask[maxIndex] = displaced;
            }
        }

        data.Clear();
        for (int i = 0; i < notReceiveMainTask.Count; i++) {
            data.Add(notReceiveMainTask[i]);
        }

        for (int i = 0; i < inProgressMainTask.Count; i++) {
            data.Add(inProgressMainTask[i]);
        }

        for (int i = 0; i < receiveMainTask.Count; i++) {
            data.Add(receiveMainTask[i]);
        }
    }

    /// <summary>
    /// Daily tasks count only once the DailyTask function is unlocked, while main tasks always
    /// count. Any match re-sorts the main list and fires the red-point and completion events.
    /// </summary>
    public void TaskComplate(TaskType taskType, int data = 1, int num = 1)
    {
        bool dailyMatched = false;
        if (Singleton<FunctionOpenComponent>.Instance.CheckFunctionUnLockState(FunctionType.DailyTask)) {

            dailyMatched = MatchTask(dailyTask, taskType, data, num);
        }

        // The main match sits on the left of ||, so it always runs; the daily match has already
        // run above.
        if (MatchTask(mainTask, taskType, data, num) || dailyMatched) {
            Sort(mainTask);
            Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnTriggleRedPoint);
            Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnCompleteTask);
        }
    }

    /// <summary>
    /// Every task of the reported type whose parameters accept data gains num, so one report can
    /// advance several tasks in one list.
    /// </summary>
    private bool MatchTask(List<Task> tasks, TaskType taskType,int data, int num)
    {
        bool matched = false;
        int count = tasks.Count;
        for (int i = 0; i < count; i++)
        {
            Task task = tasks[i];
            TaskConf taskConf = Singleton<TaskConfMgr>.Instance.GetModel(task.id);
            if(taskConf.mathtype == taskType)
            {
                if (MatchTask(taskConf, data))
                {
                    task.num += num;
                    // Progress is capped at the target, which lets the claim checks compare with
                    // == against the target.
                    if (task.num >= taskConf.num) 
                    {
                        task.num = taskConf.num;
                    }

                    if (taskConf.type == TaskCategory.Daily) 
                    {
                        DataUtils.SaveData(string.Format(DailyTaskNumKey, task.id), task.num);
                    }
                    else 
                    {
                        DataUtils.SaveData(string.Format(MainTaskNumKey, task.id), task.num);
                    }
                    matched = true;
                }
            }
        }
        return matched;
    }

    /// <summary>
    /// param is the config's comma-separated parameter list, and only its first entry is compared.
    /// </summary>
    private bool MatchTask(TaskConf taskConf, int data)
    {
        bool matched = false;
        var chapterId = Singleton<MissionComponent>.Instance.SelectChapter;
        var param = StringUtils.ConvertStrToIntArray(taskConf.param, ',');
        switch (taskConf.mathtype)
        {
            case TaskType.Task1:
                if (param!= null && param[0] == data)
                {
                    matched = true;
                }
                break;
            // Task2 ignores data and matches on the selected chapter instead.
            case TaskType.Task2:
                if(param != null && chapterId == param[0])
                {
                    matched = true;
                }
                break;
            case TaskType.Task5:
                if (param != null && data == param[0])
                {
                    matched = true;
                }
                break;
            case TaskType.Task6:
                if (param != null && data == param[0])
                {
                    matched = true;
                }
                break;
            case TaskType.Task12:
                if (param != null && data == param[0])
                {
                    matched = true;
                }
                break;
            case TaskType.Task9:
                if (param != null && data == param[0])
                {
                    matched = true;
                }
                break;
            // These types match whatever data is reported; a type absent from the switch never
            // matches.
            case TaskType.Task3:
            case TaskType.Task4:
            case TaskType.Task7:
            case TaskType.Task8:
            case TaskType.Task10:
            case TaskType.Task11:
            case TaskType.Task13:
            case TaskType.Task14:
                matched = true;
                break;
        }
        return matched;
    }

    /// <summary>
    /// Looks in the daily list first and falls back to the main list. A claim pays the reward
    /// through AddMoney, shows it, saves the received flag, and counts one toward Task9 tasks
    /// unless the claimed task is itself a Task9 task.
    /// </summary>
    public void OnReceived(int id) {
        int index = dailyTask.FindIndex(value => value.id == id);
        tipItems.Clear();

        if (index >= 0)
        {
            Task task = dailyTask[index];
            TaskConf taskConf = Singleton<TaskConfMgr>.Instance.GetModel(task.id);
            Singleton<ItemComponent>.Instance.AddMoney(taskConf.reward, taskConf.rewardnum);
            TipWinData tipItem = new TipWinData();
            tipItem.itemId = taskConf.reward;
            tipItem.quality = 0;
            tipItem.num = taskConf.rewardnum;
            tipItems.Add(tipItem);
            Singleton<WindowMgr>.Instance.OpenWin("TipWin", tipItems);

            DataUtils.SaveData(string.Format(DailyTaskReceovedKey, task.id), 1);
            // The slot gets a new Task with received set, rather than the old entry being edited.
            Task newTask = new Task();
            newTask.id = task.id;
            newTask.num = task.num;
            newTask.received = true;
            dailyTask[index] = newTask;
            if(taskConf.mathtype != TaskType.Task9)
            {
                // TaskCategory.Daily is the data value that Task9 tasks compare with param[0], so
                // only Task9 tasks configured for that category advance.
                MatchTask(dailyTask, TaskType.Task9, TaskCategory.Daily, 1);
            }
            Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnReceivedDailyTaskReward);

            int taskNum = CompleteDailyTaskNum();
            U8SDKInterface.Instance.UMCollect("FunctionalPractice", "Complete", taskNum.ToString());
        }
        else {
            index = mainTask.FindIndex(value => value.id == id);
            if (index >= 0)
            {
                Task task = mainTask[index];
                TaskConf taskConf = Singleton<TaskConfMgr>.Instance.GetModel(task.id);
                Singleton<ItemComponent>.Instance.AddMoney(taskConf.reward, taskConf.rewardnum);
                TipWinData tipItem = new TipWinData();
                tipItem.itemId = taskConf.reward;
                tipItem.quality = 0;
                tipItem.num = taskConf.rewardnum;
                tipItems.Add(tipItem);
                Singleton<WindowMgr>.Instance.OpenWin("TipWin", tipItems);

                DataUtils.SaveData(string.Format(MainTaskReceovedKey, task.id), 1);
                task.received = true;
                if (taskConf.mathtype != TaskType.Task9)
                {
                    MatchTask(mainTask, TaskType.Task9, TaskCategory.Main, 1);
                }

                // Rebuilding lets tasks whose preid is the task just claimed appear.
                UpdateMainTask();
                Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnReceivedMainTaskReward);
                U8SDKInterface.Instance.UMCollect("FunctionalPractice", "Complete", "成就系统完成总数量");
            }
        }
    }

    /// <summary>
    /// Pays every entry of the day's package, GoldId and GotId through AddMoney and other ids as
    /// items, then marks the package received.
    /// </summary>
    public void OnReceivedDailyPackpageReward() {
        tipItems.Clear();
        for (int i = 0; 
            i < Singleton<TaskComponent>.Instance.dailyRewardPackage.Count; 
            i++) {
            var reward = Singleton<TaskComponent>.Instance.dailyRewardPackage[i];

            if (reward.id == Singleton<ItemComponent>.Instance.GoldId
                || reward.id == Singleton<ItemComponent>.Instance.GotId)
            {
                Singleton<ItemComponent>.Instance.AddMoney(reward.id, reward.num);
            }
            else
            {
                Singleton<ItemComponent>.Instance.AddItemNum(reward.id, reward.num);
            }
            TipWinData tipItem = new TipWinData();
            tipItem.itemId = reward.id;
            tipItem.quality = 0;
            tipItem.num = reward.num;
            tipItems.Add(tipItem);
        }
        Singleton<WindowMgr>.Instance.OpenWin("TipWin", tipItems);
        Singleton<TaskComponent>.Instance.UpdateDailyReceivedPackageState();
    }

    /// <summary>
    /// Rebuilds mainTask from config and storage. A task appears when its preid is 0 or already
    /// claimed, and its unlockmission is 0 or open by IsUnLockMission.
    /// </summary>
    public void UpdateMainTask()
    {
        var taskConfList = Singleton<TaskConfMgr>.Instance.MainConfs;
        int count = taskConfList.Count;
        mainTask.Clear();
        for (int i = 0; i < count; i++)
        {
            int id = taskConfList[i].id;
            if (taskConfList[i].preid == 0 || DataUtils.GetIntData(string.Format(MainTaskReceovedKey, taskConfList[i].preid),0) == 1)//上一任务已完成
            {
                int unlockMission = taskConfList[i].unlockmission;
                if (unlockMission == 0 || Singleton<MissionComponent>.Instance.IsUnLockMission(unlockMission))//章节是否解锁
                {
                    // Task2 progress is always re-synced from the chapter's current star count,
                    // capped at the target as MatchTask caps, before it is read back.
                    if(taskConfList[i].mathtype == TaskType.Task2)
                    {
                        var param = StringUtils.ConvertStrToIntArray(taskConfList[i].param,',');
                        var starNum = Singleton<MissionComponent>.Instance.GetChapterStarNum(param[0]);
                        DataUtils.SaveData(string.Format(MainTaskNumKey,id), Math.Min(starNum, taskConfList[i].num));

                    }
                    int savedNum = DataUtils.GetIntData(string.Format(MainTaskNumKey,id), 0);
                    int received = DataUtils.GetIntData(string.Format(MainTaskReceovedKey,id), 0);
                    Task task = new Task();
                    task.id = id;
                    task.num = savedNum;
                    task.received = received == 1;
                    mainTask.Add(task);
                }
            }
        }
        Sort(mainTask);
    }

    /// <summary>
    /// Draws one daily task for slot index from configs not already held, whose unlockmission is
    /// open and whose mathtype no current daily task uses. The task in the slot being replaced
    /// still counts as held.
    /// </summary>
    public void UpdateDailyTask(int index)
    {
        dailyRandomIndex.Clear();
        float candidateWeight = 0;

        var taskConfList = Singleton<TaskConfMgr>.Instance.DailyConfs;
        int count = taskConfList.Count;

        for (int i = 0; i < count; i++) {
            int id = taskConfList[i].id;
            int unlockMission = taskConfList[i].unlockmission;

            int findIndex = dailyTask.FindIndex(value => value.id == id);

            bool typeInUse = false;
            for (int j = 0; j < dailyTask.Count; j++) {
                if (taskConfList[i].mathtype == Singleton<TaskConfMgr>.Instance.GetModel(dailyTask[j].id).mathtype) {
                    typeInUse = true;
                    break;
                }
            }

            if (findIndex == -1 && Singleton<MissionComponent>.Instance.IsUnLockMission(unlockMission) && typeInUse == false)//章节是否解锁
            {
                dailyRandomIndex.Add(id);
                candidateWeight += taskConfList[i].weight;
            }

        }

        int pickIndex = 0;
        // The draw covers the candidates' total weight, so each candidate is picked in proportion
        // to its weight.
        float roll = UnityEngine.Random.Range(0, candidateWeight);

        // Weighted pick: with candidate weights 10, 30 and 60 and a roll of 45, 45 ≥ 10 leaves 35,
        // 35 ≥ 30 leaves 5, and 5 < 60 picks the third. A roll that passes every candidate keeps
        // pickIndex at 0.
        for (int i = 0; i < dailyRandomIndex.Count; i++)
        {
            TaskConf taskConf = Singleton<TaskConfMgr>.Instance.GetModel(dailyRandomIndex[i]);
            if (roll < taskConf.weight)
            {
                pickIndex = i;
                break;
            }
            else 
            {
                roll -= taskConf.weight;
            }
        }

        Task task = new Task();
        task.id = dailyRandomIndex[pickIndex];
        task.num = 0;
        task.received = false;

        // An index past the end of the list appends; otherwise the old task's keys are deleted and
        // its slot is replaced.
        if (dailyTask.Count <= index)
        {
            dailyTask.Add(task);
        }
        else 
        {
            DataUtils.DeleteKey(string.Format(DailyTaskReceovedKey, dailyTask[index].id));
            DataUtils.DeleteKey(string.Format(DailyTaskNumKey, dailyTask[index].id));
            dailyTask[index] = task;
        }
        // Saving num 0 creates the key Init checks for, so the pick survives a restart.
        DataUtils.SaveData(string.Format(DailyTaskNumKey, task.id), task.num);
    }

    /// <summary>
    /// Fills slots 0 to 2, then sets the next refresh, resets the package flag and draws a new
    /// package.
    /// </summary>
    public void UpdateAllDailyTask()
    {
        for (int i = 0; i < 3; i++)
        {
            UpdateDailyTask(i);
        }

        // Example: at 10:30 the next refresh becomes 17:00 on the following day, because
        // AddDays(1).Date drops the time of day before AddHours(17).
        dailyTime = Singleton<TimeUtils>.Instance.GetCurrentTime();
        dailyTime = dailyTime.AddDays(1).Date;
        dailyTime = dailyTime.AddHours(17);
        DataUtils.SaveData(DailyUpdateTime, dailyTime.ToString());
        DataUtils.SaveData(DailyIsReceivedPackage, 0);

        UpdateDailyRewardPackage();
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnUpdateAllDailyTask);
    }

    private void UpdateDailyRewardPackage() {
        string[] ids = Singleton<GlobalConfMgr>.Instance.GetTaskRewardPackage();
        // The int overload of Range excludes its maximum, so every index of ids can be drawn and
        // none falls outside.
        int randomIndex = UnityEngine.Random.Range(0, ids.Length);
        DataUtils.SaveData(DailyReceivedPackage, ids[randomIndex]);
    }

    public void UpdateDailyReceivedPackageState() {
        DataUtils.SaveData(DailyIsReceivedPackage, 1);
    }

    public bool CheckReceivedPackageState() {
        bool received = true;
        if (DataUtils.GetIntData(DailyIsReceivedPackage, 0) != 1) {
            received = false;
        }
        return received;
    }

    /// <summary>
    /// True when an unreceived daily task has reached its target (any task, or only id when one is
    /// given). Also true when the package is unclaimed and every daily task has been received.
    /// </summary>
    public bool CheckHasCompleteDailyTask(int id = -1)
    {
        for (int i = 0; i < dailyTask.Count; i++)
        {
            var taskConf = Singleton<TaskConfMgr>.Instance.GetModel(dailyTask[i].id);
            if (dailyTask[i].received == false && dailyTask[i].num == taskConf.num)
            {
                if (id == -1)
                {
                    return true;
                }
                else
                {
                    if (dailyTask[i].id == id)
                    {
                        return true;
                    }
                }
            }
        }

        if (CheckReceivedPackageState() == false) {
            bool finish = true;
            for (int i = 0; i < Singleton<TaskComponent>.Instance.dailyTask.Count; i++) {
                if (Singleton<TaskComponent>.Instance.dailyTask[i].received == false) {
                    finish = false;
                    break;
                }
            }
            if (finish) {
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Counts the received daily tasks for the claim report.
    /// </summary>
    private int CompleteDailyTaskNum() {
        int num = 0;
        for (int i = 0; i < dailyTask.Count; i++) {
            if (dailyTask[i].received) {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// True when an unreceived main task has reached its target; with id given, only that task
    /// counts.
    /// </summary>
    public bool CheckHasCompleteMainTask(int id = -1)
    {
        for (int i = 0; i < mainTask.Count; i++)
        {
            var taskConf = Singleton<TaskConfMgr>.Instance.GetModel(mainTask[i].id);
            if (mainTask[i].received == false && mainTask[i].num == taskConf.num)
            {
                if(id == -1)
                {
                    return true;
                }
                else
                {
                    if (mainTask[i].id == id)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
