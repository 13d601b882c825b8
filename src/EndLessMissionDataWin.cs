/*
 * Pre-fight popup for an endless mission. OnShow reads the current mission config and the stored
 * endless record from MissionComponent, fills the shared MissionTargets panel and the record text,
 * and shows the reward marker while the record is below the goal. It then calls Refresh, which
 * binds the four boost-item slots. Start checks energy first: with energy it hides the popup and
 * starts the fight; without energy it opens the energy window. The upgrade button also opens a
 * window, and both pass this window's name to SetHideBackWin.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class EndLessMissionDataWin : WindowBase
{
    Button btnClose;
    Text txtTargetNum;
    MissionTargets objMissionTag;
    GameObject objReward;

    Button btnStart;
    Button btnUp;

    MissionItem item1, item2, item3, item4;

    public override WinType winType => WinType.Pop;

    protected override void CacheComponent()
    {
        base.CacheComponent();
        btnClose = transform.Find("animObj/btnClose").GetComponent<Button>();
        btnClose.onClick.AddListener(OnClickClose);

        txtTargetNum = transform.Find("animObj/txtTargetNum").GetComponent<Text>();
        objMissionTag = transform.Find("animObj/Target/objMissionTag").GetComponent<MissionTargets>();
        objReward = transform.Find("animObj/Target/objReward").gameObject;


        btnStart = transform.Find("animObj/btnStart").GetComponent<Button>();
        btnStart.onClick.AddListener(OnClickStart);
        btnUp = transform.Find("animObj/btnUp").GetComponent<Button>();
        btnUp.onClick.AddListener(OnClickUp);

        item1 = transform.Find("animObj/MissionItem1").GetComponent<MissionItem>();
        item2 = transform.Find("animObj/MissionItem2").GetComponent<MissionItem>();
        item3 = transform.Find("animObj/MissionItem3").GetComponent<MissionItem>();
        item4 = transform.Find("animObj/MissionItem4").GetComponent<MissionItem>();
    }

    protected override void AddListener()
    {
    }

    protected override void OnShow()
    {
        base.OnShow();
        MissionConf missionConf = Singleton<MissionComponent>.Instance.GetCurMissionConf();
        objMissionTag.SetData(missionConf, winName);

        // The record is looked up by SelectMission, so it belongs to the mission that was selected
        // before this popup opened.
        int oldPassCount = Singleton<MissionComponent>.Instance.GetEndLessTargetRecord(Singleton<MissionComponent>.Instance.SelectMission);
        UIExp.setText(txtTargetNum, oldPassCount);

        // Example: food 0, gold 500 and good 0 give a goal of 500. A record of 300 is below 500,
        // so the reward marker stays visible; a record of 500 or more hides it.
        int missionTarget = Mathf.Max(new int[] { missionConf.tFood, missionConf.tGold, missionConf.tGood });
        objReward.SetActive(oldPassCount < missionTarget);


        Refresh();
    }

    public override void Refresh()
    {
        base.Refresh();
        MissionItemConf[] models = Singleton<MissionItemConfMgr>.Instance.GetAllModel();
        // Table entries 1 to 4 fill the four slots and entry 0 is never shown, so the table needs
        // at least five entries.
        item1.SetData(models[1]);
        item2.SetData(models[2]);
        item3.SetData(models[3]);
        item4.SetData(models[4]);
    }

    void OnClickClose()
    {
        Hide();
        UIUtils.HidePop();
    }

    void OnClickStart()
    {
        int curEnergy = Singleton<ItemComponent>.Instance.Energy;
        if (curEnergy > 0)
        {
            DufaltHide(false);
            Singleton<MissionComponent>.Instance.StartFight();
        }
        else
        {
            Singleton<WindowMgr>.Instance.OpenWin("GetPhysicalStrengthWin").SetHideBackWin(winName);
        }
    }

    private void OnClickUp()
    {
        Singleton<WindowMgr>.Instance.OpenWin("UpGradeWin").SetHideBackWin(winName);
    }
}
