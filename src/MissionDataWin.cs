/*
 * Pre-fight popup for a normal mission. OnShow reads the current mission config, shows the mission
 * name, the stars earned so far and the shared MissionTargets panel, then calls Refresh. Refresh
 * binds the four boost-item slots and shows an upgrade hint when the selected chapter can be
 * upgraded. Every button handler calls UIUtils.HidePop before its own action. Start checks energy:
 * with energy it hides the popup and starts the fight; without energy it opens the energy window
 * with this window named in SetHideBackWin.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class MissionDataWin : WindowBase
{
    Button btnClose;
    Text txtMission;
    GameObject objStar1, objStar2, objStar3;
    GameObject objGot1, objGot2, objGot3;
    MissionTargets objMissionTag;

    Button btnStart;
    Button btnUp;

    MissionItem item1, item2, item3, item4;

    //风魔法 属性描述 按钮
    Button btnItemDes;
    //升级提示
    GameObject objUpgradeTip;

    public override WinType winType => WinType.Pop;

    protected override void CacheComponent()
    {
        base.CacheComponent();
        btnClose = transform.Find("animObj/btnClose").GetComponent<Button>();
        btnClose.onClick.AddListener(OnClickClose);
        txtMission = transform.Find("animObj/txtMission").GetComponent<Text>();
        objStar1 = transform.Find("animObj/objStar1").gameObject;
        objStar2 = transform.Find("animObj/objStar2").gameObject;
        objStar3 = transform.Find("animObj/objStar3").gameObject;

        objGot1 = transform.Find("animObj/objGot1").gameObject;
        objGot2 = transform.Find("animObj/objGot2").gameObject;
        objGot3 = transform.Find("animObj/objGot3").gameObject;
        objMissionTag = transform.Find("animObj/objMissionTag").GetComponent<MissionTargets>();

        btnStart = transform.Find("animObj/btnStart").GetComponent<Button>();
        btnStart.onClick.AddListener(OnClickStart);
        btnUp = transform.Find("animObj/btnUp").GetComponent<Button>();
        btnUp.onClick.AddListener(OnClickUp);
        item1 = transform.Find("animObj/MissionItem1").GetComponent<MissionItem>();
        item2 = transform.Find("animObj/MissionItem2").GetComponent<MissionItem>();
        item3 = transform.Find("animObj/MissionItem3").GetComponent<MissionItem>();
        item4 = transform.Find("animObj/MissionItem4").GetComponent<MissionItem>();

        btnItemDes = transform.Find("animObj/btnItemDes").GetComponent<Button>();
        btnItemDes.onClick.AddListener(OnClickPropDescription);

        objUpgradeTip = transform.Find("animObj/btnUp/objUpgradeTip").gameObject;
    }

    protected override void AddListener()
    {
    }

    protected override void OnShow()
    {
        base.OnShow();
        MissionConf missionConf = Singleton<MissionComponent>.Instance.GetCurMissionConf();
        UIExp.setText(txtMission, Singleton<MissionComponent>.Instance.GetMissionName());
        int starNum = Singleton<MissionComponent>.Instance.GetMissionStarNum(missionConf.id);
        objStar1.SetActive(starNum >= 1);
        objStar2.SetActive(starNum >= 2);
        objStar3.SetActive(starNum >= 3);

        // The objGot marks are the complement of the stars. With 1 star, star1 shows together with
        // got2 and got3; with 3 stars, no got mark shows.
        objGot1.SetActive(starNum < 1);
        objGot2.SetActive(starNum < 2);
        objGot3.SetActive(starNum < 3);

        objMissionTag.SetData(missionConf, winName);

        Refresh();
    }

    public override void Refresh()
    {
        base.Refresh();
        MissionItemConf[] models = Singleton<MissionItemConfMgr>.Instance.GetAllModel();
        // Entries 1 to 4 of the table fill the slots and entry 0 is skipped, so the table needs at
        // least five entries.
        item1.SetData(models[1]);
        item2.SetData(models[2]);
        item3.SetData(models[3]);
        item4.SetData(models[4]);

        // The hint depends only on the selected chapter. Because Refresh is public, it can be
        // called again without OnShow to re-evaluate the hint and the slots.
        int chapterIdx = Singleton<MissionComponent>.Instance.SelectChapter;
        if(Singleton<KitchenComponent>.Instance.CheckIsCanUpGrade(chapterIdx))
        {
            objUpgradeTip.SetActive(true);
        }
        else
        {
            objUpgradeTip.SetActive(false);
        }

    }

    void OnClickClose()
    {
        UIUtils.HidePop();
        Hide();
    }

    void OnClickStart()
    {

        // HidePop runs before the energy check, so it happens on both branches.
        UIUtils.HidePop();
        
        int curEnergy = Singleton<ItemComponent>.Instance.Energy;
        if(curEnergy > 0)
        {
            // The popup is hidden before StartFight is called.
            DufaltHide(false);
            Singleton<MissionComponent>.Instance.StartFight();
        }
        else
        {
            Singleton<WindowMgr>.Instance.OpenWin("GetPhysicalStrengthWin").SetHideBackWin(winName);
        }

    }

    void OnClickUp()
    {
        UIUtils.HidePop();
        Singleton<WindowMgr>.Instance.OpenWin("UpGradeWin").SetHideBackWin(winName);
    }

    void OnClickPropDescription()
    {
        UIUtils.HidePop();
        // Unlike the other windows opened from this popup, this one is opened without
        // SetHideBackWin.
        Singleton<WindowMgr>.Instance.OpenWin("PropDescriptionWin");
    }
}
