/*
 * Pop-up window that lists main tasks through a ZScrollView, sized to the number of entries in
 * TaskComponent.mainTask.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementWin : WindowBase {

    Button btnClose;
    ZScrollView zScroll;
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
        zScroll = transform.Find("animObj/ZScrollView").GetComponent<ZScrollView>();

        btnClose = transform.Find("animObj/btnClose").GetComponent<Button>();
        btnClose.onClick.AddListener(OnClickClose);

        // Subscribed here rather than in the empty AddListener. When the reward event fires, the
        // whole list is re-initialised with the current task count.
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnReceivedMainTaskReward, OnReceivedMainTaskReward);
    }

    protected override void AddListener()
    {
    }

    void OnReceivedMainTaskReward(params object[] data)
    {
        var taskCount = Singleton<TaskComponent>.Instance.mainTask.Count;
        zScroll.Init(taskCount, true);
    }

    protected override void OnShow()
    {
        base.OnShow();
        var taskCount = Singleton<TaskComponent>.Instance.mainTask.Count;
        // Each show rebuilds the list from the current count, so the list matches mainTask as it
        // is at show time.
        zScroll.Init(taskCount, true);
    }

    void OnClickClose()
    {
        Hide();
    }
}
