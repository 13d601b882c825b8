/*
 * Sets up the main map scene: it collects the chapter objects, bounds the camera, focuses it on
 * the current chapter, opens MainWin and listens for window-hide events. Arriving from the start
 * screen or from a fight runs a chain of popups: the yuyue gift, the guide, sign-in, the turntable
 * and the mission gifts. Each step that opens a window stops there. queueWin names the window
 * whose hiding should continue the chain, and OnWinClose picks up from that point. After a fight,
 * interstitial ads are gated by a config threshold and a counter kept in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class MainScene : SceneBase
{
    /// <summary>
    /// The list is created once in Enter and reused. OnEnter fills it and OnLeave clears it.
    /// </summary>
    private List<ChapterControl> chapterControls;
    private CameraController cameraController;
    /// <summary>
    /// Null means no chain is pending. OnWinClose ignores any hidden window other than the one
    /// named here.
    /// </summary>
    private string queueWin = null;

    public override void Enter()
    {
        // Only prepares the list and requests the Main scene. The object lookups are done in
        // OnEnter.
        base.Enter();
        if (chapterControls == null)
        {
            chapterControls = new List<ChapterControl>();
        }
        Singleton<SceneMgr>.Instance.LoadScene("Main");
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Requires a MapBounds object with a BoxCollider2D in the scene and a CameraController on
        // the main camera.
        BoxCollider2D boxCollider =  GameObject.Find("MapBounds").GetComponent<BoxCollider2D>();
        cameraController = Camera.main.GetComponent<CameraController>();
        cameraController.SetBounds(boxCollider);
        var chapters = GameObject.FindGameObjectsWithTag("Chapter");
        foreach (var chapter in chapters)
		{
            var chapterControl = chapter.GetComponent<ChapterControl>();
            chapterControls.Add(chapterControl);
            if (chapterControl.chapterId == Singleton<MissionComponent>.Instance.CurChapter)
            {
                Vector2 focusPos = chapter.transform.position;
                // Only the vertical position follows the chapter. For example, a chapter at (3.5,
                // 12) gives a focus of (0, 12). If several chapters match, the last one focused
                // wins.
                focusPos.x = 0;
                cameraController.FocusPoint(focusPos);
            }
		}
        Singleton<WindowMgr>.Instance.OpenWin("MainWin");
        SingletonMono<SoundMgr>.Instance.PlaySound(1);
        // This listener is paired with RemoveListener in OnLeave.
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnWinHide, OnWinClose);
	}

    protected override void OnLeave()
    {
        base.OnLeave();
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnWinHide, OnWinClose);
        Singleton<WindowMgr>.Instance.CloseWin("MainWin");
        chapterControls.Clear();
        cameraController.SetBounds(null);
    }

    /// <summary>
    /// datas[0] is the name of the hidden window. From TipWin the chain goes to the guide, else
    /// sign-in, else the turntable, else the old mission gift. SignWin leads to the turntable or
    /// the old gift, TurnTableWin to the old gift, and GiftWin to the next mission. Branches that
    /// open a window set queueWin and return, and the final steps clear it.
    /// </summary>
    private void OnWinClose(params object[] datas)
    {
        string winName = datas[0].ToString();
        if (queueWin != winName)
        {
            return;
        }
        if (winName == "TipWin")
        {
            if (!ShowGuide())
            {
                if (ShowQianDao())
                {
                    queueWin = "SignWin";
                    return;
                }
                else if (ShowZhuanPan())
                {
                    queueWin = "TurnTableWin";
                    return;
                }
                else
                {
                    ShowOldMissionGift();
                    // queueWin is cleared even if ShowOldMissionGift opened GiftWin, so hiding
                    // that gift continues nothing.
                    queueWin = null;
                }
            }
            else
            {
                // The guide takes over and the chain ends here.
                queueWin = null;
            }
        }
        else if (winName == "SignWin")
        {
            if (ShowZhuanPan())
            {
                queueWin = "TurnTableWin";
                return;
            }
            else
            {
                ShowOldMissionGift();
                queueWin = null;
            }
        }
        else if (winName == "GiftWin")
        {
            ShowNextMission();
            queueWin = null;
        }
        else if (winName == "TurnTableWin")
        {
            ShowOldMissionGift();
            queueWin = null;
        }

    }

    #region 进场检查
    /// <summary>
    /// Uses the same order as the TipWin branch but starts with the yuyue gift. When that gift is
    /// shown, the remaining steps wait until TipWin hides.
    /// </summary>
    public void ComeFormStart()
    {
        if (ShowYuYueGift())
        {
            queueWin = "TipWin";
            return;
        }
        else
        {
            if (!ShowGuide())
            {
                if (ShowQianDao())
                {
                    queueWin = "SignWin";
                    return;
                }
                else if (ShowZhuanPan())
                {
                    queueWin = "TurnTableWin";
                    return;
                }
                else
                {
                    ShowOldMissionGift();
                }
            }
        }
    }

    //退场状态 true胜利 false失败
    public void ComeFormFight(int eixtAway, bool fightresult = false)
    {
        // Chooses the follow-up by exit mode. fightresult matters only for modes 3 and 5. The
        // yuyue gift and the guide take priority over everything, including ads.
        if (ShowYuYueGift())
        {
            queueWin = "TipWin";
            return;
        }
        if (ShowGuide()) return;
        bool isShowAd = false;
        switch (eixtAway)
        {
            //主线
            case 1:
                // If a gift opens, ShowNextMission runs later when GiftWin hides. Otherwise it
                // runs immediately.
                if (ShowMissionGift()) queueWin = "GiftWin";
                else ShowNextMission();
                isShowAd = true;
                break;

            //末日
            case 2:
                ShowMissionData();
                break;
            //风雪
            case 3:
                if(fightresult)
                {
                    ShowMissionGift();
                    isShowAd = true;
                }
                break;
            //远征
            case 5:
                if (fightresult)
                {
                    ShowMissionGift();
                    isShowAd = true;
                }
                else
                {
                    Singleton<WindowMgr>.Instance.OpenWin("MissionWin");
                }
                break;
        }
        // Modes that set isShowAd go through the config-gated ShowPopAd. Every other mode,
        // including unlisted values such as 4, falls to ShowBackAd.
        if (isShowAd)
        {
            ShowPopAd();
        }
        else
        {
            ShowBackAd();
        }
    }

    //显示插屏广告
    private void ShowBackAd()
    {
        // Fires only when StartType is 2. It then resets StartType to 0, so each setting of 2
        // yields at most one ad.
        if (SingletonMono<GamePlay>.Instance.StartType == 2)
        {
            SingletonMono<AdManager>.Instance.ShowPopAd();
            SingletonMono<GamePlay>.Instance.StartType = 0;
        }
    }

    private void ShowPopAd()
    {
        // The POPADCONF param is parsed as comma-separated integers and needs at least two
        // entries. For example, with "3,5" ads are considered only when SelectMission > 5. The
        // stored counter steps 1, 2, 3, and on the call where it equals 3 it resets to 1 and an ad
        // shows.
        int[] popadconf = StringUtils.ConvertStrToIntArray(Singleton<GlobalConfMgr>.Instance.GetModel(EGlobalConf.POPADCONF).param, ',');
        int selectMission = Singleton<MissionComponent>.Instance.SelectMission; 
        if (selectMission > popadconf[1])
        {
            //本次插屏控制位置
            int popAdState = PlayerPrefs.GetInt("popadshow", 1);
            if (popAdState == popadconf[0])
            {
                PlayerPrefs.SetInt("popadshow", 1);
                SingletonMono<AdManager>.Instance.ShowPopAd();
                SingletonMono<GamePlay>.Instance.StartType = 0;
            }
            else 
            {
                PlayerPrefs.SetInt("popadshow", popAdState+1);
                // Calls that do not show this ad still fall back to ShowBackAd.
                ShowBackAd();
            }
        }
        else
        {
            ShowBackAd();
        }
    }
    #endregion

    #region 各种奖励
    /// <summary>
    /// A one-time gift: the saved key "yuyue" marks it as claimed. Items are added to inventory
    /// here, and TipWin only displays them. If the gift config is missing, the key is not saved, so
    /// the check runs again next time. itemid and num are paired by index.
    /// </summary>
    private bool ShowYuYueGift()
    {
        if (!DataUtils.HasKey("yuyue"))//领取预约奖励
        {
            int giftId = int.Parse(Singleton<GlobalConfMgr>.Instance.GetModel(EGlobalConf.YUYUE).param);
            GiftPackConf conf = Singleton<GiftPackConfMgr>.Instance.GetModel(giftId);
            if (conf != null)
            {
                List<TipWinData> tipItems = new List<TipWinData>();
                for (int i = 0; i < conf.itemid.Length; i++)
                {
                    TipWinData data = new TipWinData();
                    data.itemId = conf.itemid[i];
                    data.quality = 0;
                    data.num = conf.num[i];
                    tipItems.Add(data);
                    Singleton<ItemComponent>.Instance.AddItemNum(conf.itemid[i], conf.num[i]);
                }
                Singleton<WindowMgr>.Instance.OpenWin("TipWin", tipItems, "YuYue");
                DataUtils.SaveData("yuyue", 1);
                return true;
            }
        }
        return false;
    }

    private bool ShowQianDao()
    {
        // Opens SignWin only when the feature is unlocked and today has not been signed.
        if (Singleton<FunctionOpenComponent>.Instance.CheckFunctionUnLockState(FunctionId.QINAIDAO))
        {
            if (!Singleton<SignComponent>.Instance.TodayIsSign())//领取签到奖励
            {
                Singleton<WindowMgr>.Instance.OpenWin("SignWin");
                return true;
            }
        }
        return false;
    }

    private bool ShowZhuanPan()
    {
        if (Singleton<FunctionOpenComponent>.Instance.CheckFunctionUnLockState(FunctionId.TURNTABLE))
        {
            if (Singleton<TurnTableComponent>.Instance.CheckTodayIsFreeGet())
            {
                Singleton<WindowMgr>.Instance.OpenWin("TurnTableWin");
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Scans the missions of every chapter in config order and opens the first unclaimed gift for a
    /// mission that is passed or marked end. An end mission qualifies only once its record reaches
    /// the largest of tFood, tGold and tGood. For example, with 10, 30 and 20 it needs a record of
    /// at least 30.
    /// </summary>
    private bool ShowOldMissionGift()
    {
        ChapterConf[] chapters = Singleton<ChapterConfMgr>.Instance.GetAllModel();
        for (int k = 0; k < chapters.Length; k++)
        {
            foreach (var mission in Singleton<ChapterConfigHepler>.Instance.GetMissions(chapters[k].id).Values)
            {
                if (mission.end || Singleton<MissionComponent>.Instance.HasPassSomeMission(mission.id))
                {
                    if (mission.end)
                    {
                        int maxTarget = Mathf.Max(mission.tFood, mission.tGold);
                        maxTarget = Mathf.Max(maxTarget, mission.tGood);
                        if (Singleton<MissionComponent>.Instance.GetEndLessTargetRecord(mission.id) < maxTarget)//无尽地图没有吃满次数没领取
                        {
                            continue;
                        }
                    }
                    GiftPackConf giftPack = Singleton<MissionComponent>.Instance.GetGiftPack(mission.giftmap);
                    if (giftPack != null && !DataUtils.HasKey(string.Format("missiongif_{0}", mission.id)))
                    {
                        Singleton<WindowMgr>.Instance.OpenWin("GiftWin", giftPack, mission);
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private bool ShowMissionGift()
    {
        MissionConf mission = Singleton<MissionComponent>.Instance.GetCurMissionConf();
        GiftPackConf giftPack = Singleton<MissionComponent>.Instance.GetGiftPack(mission.giftmap);
        // The claim key is built from SelectMission, while the gift comes from GetCurMissionConf.
        if (giftPack != null && !DataUtils.HasKey(string.Format("missiongif_{0}", Singleton<MissionComponent>.Instance.SelectMission)))
        {
            Singleton<WindowMgr>.Instance.OpenWin("GiftWin", giftPack, mission);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows guide 7 and returns true if that guide is not completed. Otherwise the result comes
    /// from HasGuideWhenMainScene. A true result stops every entry chain.
    /// </summary>
    private bool ShowGuide()
    {
        if (!Singleton<GuideComponent>.Instance.Complated(7))
        {
            Singleton<GuideComponent>.Instance.Show(7, false);
            return true;
        }
        return Singleton<GuideComponent>.Instance.HasGuideWhenMainScene();

    }

    //下一个关卡详情
    private void ShowNextMission()
    {
        // Takes the next index in the selected chapter. If that mission exists and is not an end
        // mission, it is selected. Otherwise the mission list opens.
        int missionIndex = Singleton<MissionComponent>.Instance.SelectMission + 1;
        MissionConf conf = Singleton<ChapterConfigHepler>.Instance.GetMission(Singleton<MissionComponent>.Instance.SelectChapter, missionIndex);
        if (conf != null && !conf.end)
        {
            Singleton<MissionComponent>.Instance.OnSelectMission(missionIndex, true);
            Singleton<WindowMgr>.Instance.GetWindow<MissionDataWin>("MissionDataWin").SetHideBackWin(null);
        }
        else
            Singleton<WindowMgr>.Instance.OpenWin("MissionWin");
    }

    //主线关卡详情
    private void ShowMissionData()
    {
        Singleton<WindowMgr>.Instance.OpenWin("MissionDataWin");
    }
    #endregion
}
