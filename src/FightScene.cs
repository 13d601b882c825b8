/*
 * Runs one cooking level: it reads counter, spawn and kitchen markers from the loaded scene, then
 * starts either the opening cartoon, a plot dialog or the normal timed fight. Scene events drive
 * the flow. OnPlotRoleStand and OnPlotDialogEnd zoom the camera in and out around the dialog, and
 * OnWinHide on the target or guide window starts the fight. Update then counts down the level
 * time, ticks guests and spawns the next guest when the check-in timer expires. Guests take one of
 * four counter slots tracked in standPosIndex, and each slot is freed again by OnGuestLeave.
 * Listeners added in Enter are removed in OnLeave.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class FightScene : SceneBase
{
    /// <summary>
    /// True while the normal fight or the plot food making runs. Update does nothing while it is
    /// false.
    /// </summary>
    public bool Fighting => fighting;

    /// <summary>
    /// Set by EnterPlot and cleared by ShowMissionTarget. Update does nothing while it is true,
    /// even when fighting is set.
    /// </summary>
    public bool InPlot => inPlot;

    /// <summary>
    /// Every Kitchen-tagged object except the Lajitong one. They are reset, paused, resumed and
    /// tipped as a group.
    /// </summary>
    private List<KitchenControl> kitchenControls;

    /// <summary>
    /// The kitchen whose controlType is Lajitong. If several match, the last one found wins. It is
    /// left out of every group operation on kitchenControls.
    /// </summary>
    private KitchenControl lajitong;

    /// <summary>
    /// One flag per counter slot, with the same index as standPosList. RandomPos sets a flag false
    /// and OnGuestLeave sets it back.
    /// </summary>
    private List<bool> standPosIndex; //true表示可以走过去

    /// <summary>
    /// Positions of standPos1 to standPos4, stored at indices 0 to 3.
    /// </summary>
    private Vector3[] standPosList;

    /// <summary>
    /// Index 0 is leftBorn and index 1 is rightBorn.
    /// </summary>
    private Vector3[] bornPos;

    /// <summary>
    /// The needPos child of each stand marker, indexed like standPosList.
    /// </summary>
    private Vector3[] needPosList;

    /// <summary>
    /// Includes the plot actor. MathFood sorts this list in place.
    /// </summary>
    private List<GuestActor> guestActors;

    /// <summary>
    /// Pool of guest configs that CreatGuest draws from without replacement and refills from
    /// GetActiveGuests when it is empty.
    /// </summary>
    private List<GuestConf> guestList;

    private MissionConf missionConf;

    /// <summary>
    /// Remaining level seconds. When it starts at zero there is no countdown and no time-out.
    /// </summary>
    private float fightTime;

    /// <summary>
    /// Seconds counted in Update while the fight runs, reported in milliseconds by OnFightEnd.
    /// </summary>
    private float fightDur;

    private bool fighting;

    /// <summary>
    /// Guests still allowed to spawn. It is -1 for an unlimited mission: CreatGuest then takes it
    /// to -2, -3 and so on, so it never reaches the zero that UpdateGuest stops at.
    /// </summary>
    private int totalGuest;

    /// <summary>
    /// Guests spawned and not yet left.
    /// </summary>
    private int curGuestNum;

    /// <summary>
    /// Countdown to the next spawn. Once it drops below zero it stays there, so after a spawn
    /// attempt that fails for lack of a slot, the next spawn only comes from OnGuestLeave.
    /// </summary>
    private float checkintime;

    /// <summary>
    /// Duration in seconds of every tween in CamerAni.
    /// </summary>
    private float camerAniTime = 1;

    /// <summary>
    /// Start of the current dialog showing, used by OnDialogEnd to bucket its duration.
    /// </summary>
    public System.DateTime plotStartTime;

    private bool inPlot = false;

    /// <summary>
    /// Orthographic size read in the constructor. CamerAni zooms from it and back to it.
    /// </summary>
    private float camerSize;

    /// <summary>
    /// Camera Y right after ResetCamerPos in OnEnter, the target when zooming out.
    /// </summary>
    private float camerY;

    private Transform kitchenRoot;

    /// <summary>
    /// Kitchen root Y saved in OnEnter, restored when zooming out.
    /// </summary>
    private float kitchenRootY;

    /// <summary>
    /// Name of the window whose OnWinHide starts the fight. OnEnter nulls it, and no window name
    /// then equals it, so no hide starts a fight until ShowMissionTarget sets it.
    /// </summary>
    private string StartWinHide = "";

    /// <summary>
    /// Remaining guest count per type key 1 to 3, filled by ResetLPepole and drawn down by
    /// RandomNum.
    /// </summary>
    private Dictionary<int, int> lPepoles;
    /// <summary>
    /// Source of the countdown sound, or null when it is not playing.
    /// </summary>
    private AudioSource timeAudio;
    /// <summary>
    /// Needs a main camera to exist at construction. Array sizes match the four stand markers and
    /// two spawn markers.
    /// </summary>
    public FightScene()
    {
        kitchenControls = new List<KitchenControl>();
        guestActors = new List<GuestActor>();

        camerSize = Camera.main.orthographicSize;

        standPosList = new Vector3[4];
        needPosList = new Vector3[4];
        bornPos = new Vector3[2];
        standPosIndex = new List<bool>();
        lPepoles = new Dictionary<int, int>();
    }

    /// <summary>
    /// Each Enter adds four free slot flags and OnLeave clears them, so a paired Enter and OnLeave
    /// keeps the list at four.
    /// </summary>
    public override void Enter()
    {
        base.Enter();
        Singleton<SceneMgr>.Instance.LoadScene(Singleton<MissionComponent>.Instance.GetScenePath());
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnGuestLeave, OnGuestLeave);
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnReLive, OnReLive);
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnFightEnd, OnFightEnd);
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnPlotRoleStand, OnPlotRoleStand);
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnPlotRoleLeave, ShowMissionTarget);
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnPlotDialgAgin, OnPlotDialogAgin);
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnWinHide, EnterNomarlFight);
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnPlotDialogEnd, OnDialogEnd);
        Singleton<EvtManager>.Instance.AddListener(EvtName.FirstPlayChanged, OnFirstPlayChanged);

        //初始化柜台走路虚位
        standPosIndex.Add(true);
        standPosIndex.Add(true);
        standPosIndex.Add(true);
        standPosIndex.Add(true);
    }

    /// <summary>
    /// Removes the same listeners Enter added, lets every actor react to the scene change, empties
    /// the shared collections, closes FightWin, resumes gameplay and stops the countdown sound.
    /// </summary>
    protected override void OnLeave()
    {
        base.OnLeave();
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnGuestLeave, OnGuestLeave);
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnReLive, OnReLive);
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnFightEnd, OnFightEnd);
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnPlotRoleStand, OnPlotRoleStand);
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnPlotRoleLeave, ShowMissionTarget);
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnPlotDialgAgin, OnPlotDialogAgin);
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnWinHide, EnterNomarlFight);
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnPlotDialogEnd, OnDialogEnd);
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.FirstPlayChanged, OnFirstPlayChanged);

        for (int i = 0; i < guestActors.Count; i++)
        {
            guestActors[i].OnSceneChange();
            guestActors[i] = null;
        }
        guestActors.Clear();
        kitchenControls.Clear();
        lPepoles.Clear();
        standPosIndex.Clear();
        Singleton<WindowMgr>.Instance.CloseWin("FightWin");
        SingletonMono<GamePlay>.Instance.Continue();
        Singleton<MissionComponent>.Instance.OnLeaveFight();
        StopTimeAudio();
    }

    /// <summary>
    /// Needs a GuestPath-tagged object with leftBorn, rightBorn and standPos1 to standPos4
    /// children, each stand marker holding a needPos child, plus an object named kitchenRoot. The
    /// loop maps standPos1 to index 0.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        fightDur = 0;
        StartWinHide = null;
        Singleton<SceneMgr>.Instance.ResetCamerPos();
        Camera camera = Camera.main;
        camerY = camera.transform.position.y;
        fighting = false;
        inPlot = false;
        guestList = Singleton<MissionComponent>.Instance.GetActiveGuests();

        GameObject path = GameObject.FindGameObjectWithTag("GuestPath");
        Transform borntrans = path.transform.Find("leftBorn");
        bornPos[0] = borntrans.position;
        borntrans = path.transform.Find("rightBorn");
        bornPos[1] = borntrans.position;

        Transform standTrans, needTrans;
        for (int i = 1; i < 5; i++)
        {
            standTrans = path.transform.Find("standPos" + i.ToString());
            standPosList[i - 1] = standTrans.position;
            needTrans = standTrans.Find("needPos");
            needPosList[i - 1] = needTrans.position;
        }
        kitchenRoot = GameObject.Find("kitchenRoot").transform;
        kitchenRootY = kitchenRoot.position.y;
        var kitchens = GameObject.FindGameObjectsWithTag("Kitchen");
        for (int i = 0, iMax = kitchens.Length; i < iMax; i++)
        {
            GameObject kitchenObj = kitchens[i];
            KitchenControl kitchen = kitchenObj.GetComponent<KitchenControl>();
            if (kitchen.controlType == ControlType.Lajitong)
            {
                lajitong = kitchen;
                lajitong.InitShow();
            }
            else
            {
                kitchenControls.Add(kitchen);
                // Working kitchens start hidden here.
                kitchenObj.SetActive(false);
            }
        }

        // An unset firstplay reads as 0, so a first run plays the cartoon, and OnFirstPlayChanged
        // continues once the flag becomes 1.
        if (DataUtils.GetIntData("firstplay", 0) == 0)
        {
            EnterCarToon();
        }
        else
        {
            EnterMission();
        }
    }

    /// <summary>
    /// Acts only when the flag reads 1. It zooms back to the saved camera values, then enters the
    /// plot directly without checking PlotConf.
    /// </summary>
    private void OnFirstPlayChanged(params object[] data)
    {
        if (DataUtils.GetIntData("firstplay", 0) == 1)
        {
            CamerAni(false, EnterPlot);
        }
    }

    private void EnterCarToon()
    {
        U8SDKInterface.Instance.UMCollect("Novice", "LoginEnter", "开场动画");
        Singleton<WindowMgr>.Instance.OpenWin("CartoonSimpleWin");
    }

    /// <summary>
    /// Sets inPlot so Update idles, resets the kitchens and adds the plot role. The dialog opens
    /// later, in the OnPlotRoleStand handler.
    /// </summary>
    private void EnterPlot()
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(67);
        Singleton<WindowMgr>.Instance.CloseLoading();
        inPlot = true;
        fighting = false;
        RestKitchenStatus();
        CreatPlotRole();
        U8SDKInterface.Instance.UMCollect("Novice", "NoviceFigth", "剧情开始_" + Singleton<MissionComponent>.Instance.SelectMission.ToString());
    }

    /// <summary>
    /// Levels with a PlotConf start with the plot. Other levels go straight to the target window.
    /// </summary>
    private void EnterMission()
    {
        if (Singleton<MissionComponent>.Instance.PlotConf != null)
        {
            EnterPlot();
        }
        else
        {
            ShowMissionTarget();
        }
    }

    /// <summary>
    /// Touches only kitchenControls, so the Lajitong kitchen is never reset.
    /// </summary>
    private void RestKitchenStatus()
    {
        for (int i = kitchenControls.Count, j = 0; j < i; j++)
        {
            kitchenControls[j].ResetStatus();
        }
    }

    private void OnPlotRoleStand(params object[] data)
    {
        // The first dialog is timed from here, as a repeated one is from OnPlotDialogAgin.
        plotStartTime = Singleton<TimeUtils>.Instance.GetCurrentTime();
        // The dialog text is shown only after the zoom, because CamerAni runs its callback when
        // the camera Y tween completes.
        PlotDialogWin dialogWin = Singleton<WindowMgr>.Instance.OpenWin("PlotDialogWin", Singleton<MissionComponent>.Instance.PlotConf) as PlotDialogWin;
        CamerAni(true, delegate ()
        {
            dialogWin.ShowDialog();
        });
    }

    /// <summary>
    /// Reuses the already open dialog window instead of opening a new one, then zooms in as for the
    /// first showing.
    /// </summary>
    private void OnPlotDialogAgin(params object[] data)
    {
        plotStartTime = Singleton<TimeUtils>.Instance.GetCurrentTime();
        PlotDialogWin dialogWin = Singleton<WindowMgr>.Instance.GetWindow<PlotDialogWin>("PlotDialogWin");
        dialogWin.ReShow();
        CamerAni(true, delegate ()
        {
            dialogWin.ShowDialog();
        });
    }

    /// <summary>
    /// With zoomIn true, zooms the camera in to 0.703125 of the base size, moves it and the kitchen
    /// down, and moves the first actor to its plot pose. With zoomIn false, everything returns to the
    /// values saved in OnEnter. The callback runs when the camera's Y move finishes.
    /// </summary>
    private void CamerAni(bool zoomIn, TweenCallback callback)
    {
        if (zoomIn)
        {
            FightWin fightWin = Singleton<WindowMgr>.Instance.GetWindow<FightWin>("FightWin");
            // Item display is switched off only when FightWin exists and is shown.
            if (fightWin != null && fightWin.IsShow)
            {
                fightWin.UpdateItemShowForCamer(false);
            }

            // For example, a base size of 5 gives 3.515625.
            float zoomedSize = camerSize * 0.703125f;
            DTContorl.DoToValue(camerSize, zoomedSize, camerAniTime, (float value) =>
            {
                Camera.main.orthographicSize = value;
            });
            // With zoomedSize 3.515625 the target Y is 3.61 + 3.515625 - 6.75 = 0.375625.
            float to = (3.61f + zoomedSize) - 6.75f;
            // The callback is attached only to the Y tween, so it runs when the camera finishes
            // moving.
            Camera.main.transform.DOMoveY(to, camerAniTime).onComplete += callback;

            if (guestActors.Count > 0)
            {
                // Uses whichever actor is first in guestActors, and MathFood's sort can change
                // which one that is.
                var trans = guestActors[0].Transform;
                // The plot pose comes from PlotPosConf, looked up by the actor's config id.
                PlotPosConf conf = Singleton<PlotPosConfMgr>.Instance.GetModel(guestActors[0].GetConf().id);
                DTContorl.Move(trans, conf.pos, camerAniTime);
                DTContorl.Scale(trans, conf.scale, camerAniTime);
            }
            // The kitchen root goes to a fixed Y, not one relative to kitchenRootY.
            kitchenRoot.DOMoveY(-3.78f, camerAniTime);
            RestKitchenStatus();
        }
        else
        {
            // Starts from the current size, so it also works after a partial zoom.
            DTContorl.DoToValue(Camera.main.orthographicSize, camerSize, camerAniTime, (float value) =>
            {
                Camera.main.orthographicSize = value;
                // FightWin items come back only on the step whose value equals camerSize exactly,
                // which is expected to be the final one.
                if (value == camerSize)
                {
                    FightWin fightWin = Singleton<WindowMgr>.Instance.GetWindow<FightWin>("FightWin");
                    if (fightWin != null)
                    {
                        fightWin.UpdateItemShowForCamer(true);
                    }
                }

            });

            Camera.main.transform.DOMoveY(camerY, camerAniTime).onComplete += callback;
            if (guestActors.Count > 0)
            {
                var trans = guestActors[0].Transform;
                // The actor goes back to slot index 1 at unit scale, whatever slot it came from.
                DTContorl.Move(trans, standPosList[1], camerAniTime);
                DTContorl.Scale(trans, Vector3.one, camerAniTime);
            }
            kitchenRoot.DOMoveY(kitchenRootY, camerAniTime);
        }
    }

    private void OnDialogEnd(params object[] data)
    {
        System.TimeSpan span = Singleton<TimeUtils>.Instance.GetCurrentTime() - plotStartTime;
        // Integer division buckets the dialog time into 20-second steps that are rounded up. 45 s
        // gives 45 / 20 = 2, then 2 * 20 + 20 = 60. Anything from 0 to 19 s gives 20.
        int durTime = Mathf.FloorToInt((int)span.TotalSeconds / 20) * 20 + 20;
        fighting = false;
        U8SDKInterface.Instance.UMCollect("PlotAnimation", "PlotAnimation_" + durTime.ToString(), "true");
        CamerAni(false, delegate ()
        {
            // After the zoom-out, a dialog that needs food starts plot cooking, and any other
            // dialog ends the plot. fighting becomes true while inPlot stays true, so Update's
            // timers do not run during plot cooking.
            if (Singleton<DialogComponent>.Instance.NeedMake())
            {
                fighting = true;
                MakeAutoMachine();
                Singleton<EvtManager>.Instance.DispatchEvent(EvtName.MakePlotFood);
                Singleton<GuideComponent>.Instance.OnPlotEnd(Singleton<MissionComponent>.Instance.PlotConf.id.ToString());
                ShowKitchenUpTip();
            }
            else
            {
                Singleton<DialogComponent>.Instance.PlotEnd();
            }
        });
    }

    /// <summary>
    /// Ends plot cooking: fighting goes false and the kitchens are reset.
    /// </summary>
    public void OnPlotFoodMakeEnd()
    {
        fighting = false;
        RestKitchenStatus();
    }

    private void MakeAutoMachine()
    {
        // With item 2 selected, auto-food kitchens jump straight to Complate. Otherwise each
        // advances one status.
        bool hasQuicken = Singleton<MissionComponent>.Instance.HasSelectItem(2);
        foreach (KitchenControl kitchen in kitchenControls)
        {
            if (kitchen.controlType == ControlType.AutoFood)
            {
                if (hasQuicken)
                {
                    kitchen.ChangeByAndType(StateType.Complate);
                }
                else
                {
                    kitchen.ChangeNextStatus();
                }
            }
        }
    }

    /// <summary>
    /// Also handles OnPlotRoleLeave, so the data argument is ignored. Setting StartWinHide first
    /// means hiding the target window starts the fight.
    /// </summary>
    private void ShowMissionTarget(params object[] data)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(2);
        StartWinHide = "FightTargetWin";
        inPlot = false;
        RestKitchenStatus();
        Singleton<WindowMgr>.Instance.OpenWin("FightWin");
        Singleton<WindowMgr>.Instance.OpenWin("FightTargetWin");
    }

    private void EnterNomarlFight(params object[] data)
    {
        // data[0] is the hidden window's name. Hides of other windows are ignored.
        if (data[0].ToString() != StartWinHide)
        {
            return;
        }

        // While a guide shows, the start waits for the guide window to hide instead. A later
        // target-window hide no longer matches, and a guide-window hide while the guide still
        // shows keeps waiting.
        if (Singleton<GuideComponent>.Instance.Showing())
        {
            if (StartWinHide == "FightTargetWin")
            {
                StartWinHide = "GuideWin";
            }
            return;
        }
        // The listener is removed so that later window hides cannot restart the fight.
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnWinHide, EnterNomarlFight);

        Singleton<SDKUtils>.Instance.UMCollectMission(0, 0);

        fighting = true;
        MakeAutoMachine();
        missionConf = Singleton<MissionComponent>.Instance.GetCurMissionConf();
        fightTime = missionConf.lTime;
        // A zero people limit becomes -1, meaning unlimited (see totalGuest).
        totalGuest = missionConf.lPeople == 0 ? -1 : missionConf.lPeople;
        curGuestNum = 0;
        checkintime = 0;
        ResetLPepole();
        // The first guest spawns at once, and CreatGuest then sets the check-in timer.
        CreatGuest();
        ShowKitchenUpTip();
    }

    /// <summary>
    /// Normally adds one entry per type with a positive npc count. After a relive it holds only the
    /// type with the largest npc count, with ties going to the lower key. For example, npc1 = 2,
    /// npc2 = 5 and npc3 = 5 give key 2 with the relive count.
    /// </summary>
    private void ResetLPepole(bool outPepole = false)
    {
        lPepoles.Clear();
        if (outPepole)
        {
            int relivePep = Singleton<GlobalConfMgr>.Instance.GetReLivePep();
            if (missionConf.npc1 >= missionConf.npc2 && missionConf.npc1 >= missionConf.npc3)
            {
                lPepoles.Add(1, relivePep);
            }
            else if (missionConf.npc2 >= missionConf.npc1 && missionConf.npc2 >= missionConf.npc3)
            {
                lPepoles.Add(2, relivePep);
            }
            else
            {
                lPepoles.Add(3, relivePep);
            }
        }
        else
        {
            if (missionConf.npc1 > 0)
            {
                lPepoles.Add(1, missionConf.npc1);
            }
            if (missionConf.npc2 > 0)
            {
                lPepoles.Add(2, missionConf.npc2);
            }
            if (missionConf.npc3 > 0)
            {
                lPepoles.Add(3, missionConf.npc3);
            }
        }
    }

    private void CreatPlotRole()
    {
        GuestConf conf = Singleton<GuestConfMgr>.Instance.GetModel(Singleton<MissionComponent>.Instance.PlotConf.role);
        PlotActor actor = new PlotActor();
        // The plot actor enters at slot 1 with zero wait time and number 0.
        actor.Enter(1, conf, 0, 0);

        guestActors.Add(actor);
        Singleton<DialogComponent>.Instance.SetRole(actor);
    }

    /// <summary>
    /// 生成一个Guest
    /// </summary>
    private bool CreatGuest()
    {
        // With no free slot the method returns false and changes nothing, the check-in timer
        // included.
        int pos = RandomPos();
        if (pos == -1)
        {
            return false;
        }


        if (guestList.Count == 0)
        {
            guestList = Singleton<MissionComponent>.Instance.GetActiveGuests();
        }

        int confIndex = UnityEngine.Random.Range(0, guestList.Count);
        GuestConf conf = guestList[confIndex];
        // Removing only while more than one config remains means the pool never empties here. Its
        // last config is drawn every time until RecoveGuestConf adds others back.
        if (guestList.Count > 1)
        {
            guestList.RemoveAt(confIndex);
        }

        GuestActor actor = new GuestActor();
        actor.Enter(pos, conf, missionConf.waittime, RandomNum());

        guestActors.Add(actor);
        curGuestNum++;
        totalGuest--;
        // Limited-people missions also count each spawned guest down from CurLimitNum.
        if (missionConf.lPeople > 0)
        {
            Singleton<MissionComponent>.Instance.CurLimitNum.Value -= 1;
        }
        // Restarts the spawn countdown, so Update calls UpdateGuest after checkintime seconds.
        checkintime = missionConf.checkintime;
        return true;
    }

    /// <summary>
    /// 随机生成位置
    /// </summary>
    private int RandomPos()
    {
        // Middle slots 1 and 2 come first, with Random.Range(1, 3) choosing 1 or 2 because its int
        // upper bound is exclusive. The outer slots 0 and 3 come next, and -1 is returned when all
        // four are taken.
        int index = -1;
        //先选中间的
        if (standPosIndex[1] && standPosIndex[2])
        {
            //左边的是1 右边的是2
            index = UnityEngine.Random.Range(1, 3);
        }
        else if (standPosIndex[1])
        {
            index = 1;
        }
        else if (standPosIndex[2])
        {
            index = 2;
        }
        else if (standPosIndex[0] && standPosIndex[3])
        {
            //左边的是0 右边的是3
            index = UnityEngine.Random.value > 0.5f ? 0 : 3;
        }
        else if (standPosIndex[0])
        {
            index = 0;
        }
        else if (standPosIndex[3])
        {
            index = 3;
        }
        else
        {
            return index;
        }

        // The override applies only while guestActors is empty.
        if (guestActors.Count == 0 && !Singleton<GuideComponent>.Instance.Complated(26))
        {
            //引导关3只有1个npc
            if (Singleton<GuideConfMgr>.Instance.GetModel(26).param[0].ToString()
                == Singleton<MissionComponent>.Instance.SelectMission.ToString())
            {
                index = 1;
            }
                
        }

        // The chosen slot is marked taken before the guest walks there.
        standPosIndex[index] = false;
        return index;
    }

    /// <summary>
    /// Returns a guest type from 1 to 3 and consumes one from its remaining count.
    /// </summary>
    private int RandomNum()
    {
        if (guestActors.Count == 0 && !Singleton<GuideComponent>.Instance.Complated(26))
        {
            //引导关3只有1个npc
            if (Singleton<GuideConfMgr>.Instance.GetModel(26).param[0].ToString()
                == Singleton<MissionComponent>.Instance.SelectMission.ToString())
            {
                // lPepoles must already hold key 2 here, or the indexer throws.
                lPepoles[2] -= 1;
                return 2;
            }
        }
        int count = lPepoles.Count;
        if (count > 0)
        {
            // After this line, count is the number of types that still have guests.
            foreach (int value in lPepoles.Values) if (value == 0) count--;   // count the types with guests left
            // Each nonzero type is taken with a 50% chance, and the last one is forced. With {1:3,
            // 2:0, 3:1}, count starts at 2. Key 1 lowers it to 1 and wins half the time, otherwise
            // key 3 lowers it to 0 and is taken.
            foreach (int key in lPepoles.Keys)
            {
                if (lPepoles[key] != 0)
                {
                    count--;
                    if (count == 0 || UnityEngine.Random.value > 0.5f)
                    {
                        lPepoles[key] -= 1;
                        // Returns right after changing the value, so the key enumeration does not
                        // continue past the change.
                        return key;
                    }
                }
            }
            // When every type is used up, one type is refilled with the relive count and the draw
            // is retried.
            ResetLPepole(true);
            return RandomNum();
        }
        // With no entries, any type is equally likely, since the int upper bound 4 is exclusive.
        return UnityEngine.Random.Range(1, 4);
    }

    public override void Update()
    {
        // Timers, guest updates and spawning run only in the normal fight.
        if (!fighting || inPlot)
        {
            return;
        }

        if (fightTime > 0)
        {
            fightTime -= Time.deltaTime;
            // CurLimitNum is lowered by one per frame while it is at least 1 above fightTime. With
            // 30 and 28.9 it drops to 29 and then stops.
            if (Singleton<MissionComponent>.Instance.CurLimitNum.Value - fightTime >= 1)
            {
                //由于timescale问题 可能会跳过几个数字
                Singleton<MissionComponent>.Instance.CurLimitNum.Value -= 1;
            }
            //时间小于等于10秒，开始播放计时音效
            if (timeAudio == null && fightTime <= 10)
            {
                timeAudio = SingletonMono<SoundMgr>.Instance.PlaySound(29);
            }else if(fightTime > 10)
            {
                StopTimeAudio();
            }
            // On time-out the frame ends here, so guests are not updated and no spawn happens.
            if (fightTime <= 0)
            {
                StopTimeAudio();
                //关卡结束消息
                Singleton<MissionComponent>.Instance.OnTimeEnd();
                return;
            }
        }

        //客人状态更新
        int count = guestActors.Count;
        for (int i = 0; i < count; i++)
        {
            guestActors[i].Update();
        }

        //新客人生成
        if (checkintime > 0)
        {
            checkintime -= Time.deltaTime;
            // Fires once when the countdown crosses zero, then stays idle until CreatGuest sets it
            // again.
            if (checkintime < 0)
            {
                UpdateGuest();
            }
        }

        //统计关卡时间
        fightDur += Time.deltaTime;
    }

    /// <summary>
    /// 停止无时间播放音效
    /// </summary>
    private void StopTimeAudio()
    {
        if (timeAudio != null)
        {
            SingletonMono<SoundMgr>.Instance.StopSoundBySource(timeAudio);
            timeAudio = null;
        }
    }

    /// <summary>
    /// CurLimitNum is not raised here, so Update stops lowering it until fightTime falls back to
    /// CurLimitNum - 1. Going above 10 s stops the countdown sound on the next frame.
    /// </summary>
    public void AddFightTime(float value)
    {
        fightTime += value;
    }

    /// <summary>
    /// 新客人生成部分
    /// </summary>
    private void UpdateGuest()
    {
        if (!fighting)
        {
            return;
        }

        if (curGuestNum == 0 && totalGuest == 0 && missionConf.lPeople > 0)
        {
            Singleton<MissionComponent>.Instance.OnPepEnd();
            return;
        }

        if (totalGuest == 0)
        {
            //新客人已经到达上限
            return;
        }

        if (checkintime > 0)
        {
            return;
        }

        CreatGuest();
    }

    /// <summary>
    /// 恢复所有客人心情
    /// </summary>
    /// <returns></returns>
    public bool RecoverGuestTime()
    {
        // Every actor is asked even after one recovers. The result is true if any did.
        bool recover = false;
        int count = guestActors.Count;
        for (int i = 0; i < count; i++)
        {
            if (guestActors[i].RecoverTime())
            {
                recover = true;
            }
        }
        return recover;
    }

    public KitchenControl MathFood(KitchenControl kitchenControl, ref GuestActor guest)
    {
        //按等待时间排序，优先匹配等待时间最长的
        guestActors.Sort(SortWaitTime);

        int count = guestActors.Count;
        for (int i = 0; i < count; i++)
        {
            KitchenControl find = guestActors[i].MathFood(kitchenControl);
            if (find != null)
            {
                guest = guestActors[i];
                return find;
            }
        }
        return null;
    }

    /// <summary>
    /// Sorts ascending by CurTime. Equal values return 1, so ties keep no fixed order.
    /// </summary>
    private int SortWaitTime(GuestActor a, GuestActor b)
    {
        if (a.CurTime < b.CurTime)
        {
            return -1;
        }
        return 1;
    }

    public void OnGuestLeave(params object[] data)
    {
        // Frees the leaving actor's slot, then lets UpdateGuest either spawn at once, if the timer
        // has already run out, or end the mission.
        GuestActor actor = data[0] as GuestActor;
        if (actor != null)
        {
            standPosIndex[actor.GetStandPos()] = true;
            curGuestNum--;
            UpdateGuest();
        }
    }

    /// <summary>
    /// Puts a config back into the draw pool without adding a duplicate.
    /// </summary>
    public void RecoveGuestConf(GuestConf guestConf)
    {
        if (!guestList.Contains(guestConf))
        {
            guestList.Add(guestConf);
        }
    }

    public void OnReLive(params object[] data)
    {
        ReLiveType type = Singleton<MissionComponent>.Instance.reliveType;
        switch (type)
        {
            case ReLiveType.Angry:
                RecoverGuestTime();
                break;
            case ReLiveType.Bad:
                int count = kitchenControls.Count;
                for (int i = 0; i < count; i++)
                {
                    kitchenControls[i].ReLiveBad();
                }
                break;
            // The time relive resets both the clock and its displayed counter, and limits further
            // guests to a single type.
            case ReLiveType.Time:
                fightTime = Singleton<GlobalConfMgr>.Instance.GetReLiveTime();
                Singleton<MissionComponent>.Instance.CurLimitNum.Value = (int)fightTime;
                ResetLPepole(true);
                break;
            // The people relive grants a new spawn allowance and spawns a guest at once.
            // CreatGuest then lowers both totalGuest and, for limited missions, CurLimitNum.
            case ReLiveType.Pep:
                totalGuest = Singleton<GlobalConfMgr>.Instance.GetReLivePep();
                Singleton<MissionComponent>.Instance.CurLimitNum.Value = totalGuest;
                ResetLPepole(true);
                CreatGuest();
                break;
        }
        Singleton<MissionComponent>.Instance.Continue();
    }


    public void OnFightEnd(params object[] data)
    {
        SingletonMono<SoundMgr>.Instance.StopAllAudio();
        PauseKitchen();
        fighting = false;
        int i = guestActors.Count;
        for (int j = 0; j < i; j++)
        {
            guestActors[j].Leave();
        }

        // data[0] must parse as an int. Duration is sent in milliseconds, so 83.4567 s becomes
        // 83456.
        Singleton<SDKUtils>.Instance.UMCollectMission(int.Parse(data[0].ToString()), Mathf.FloorToInt(fightDur * 1000));
    }

    /// <summary>
    /// Valid indices are 0 to 3 for stand and need positions, and 0 or 1 for spawn positions.
    /// </summary>
    public Vector3 GetStandPos(int index)
    {
        return standPosList[index];
    }

    public Vector3 GetNeedPos(int index)
    {
        return needPosList[index];
    }

    public Vector3 GetBornPos(int index)
    {
        return bornPos[index];
    }

    /// <summary>
    /// Pausing covers every actor and the working kitchens. The Lajitong kitchen is not paused.
    /// </summary>
    public override void OnPause()
    {
        base.OnPause();
        PauseActors();
        PauseKitchen();
    }

    public void PauseActors()
    {
        int i = guestActors.Count;
        for (int j = 0; j < i; j++)
        {
            guestActors[j].OnPause();
        }
    }

    public void PauseKitchen()
    {
        int i = kitchenControls.Count;
        for (int j = 0; j < i; j++)
        {
            kitchenControls[j].Pause();
        }
    }

    /// <summary>
    /// Mirrors OnPause, and likewise leaves the Lajitong kitchen alone.
    /// </summary>
    public override void OnResume()
    {
        base.OnResume();
        int i = guestActors.Count;
        for (int j = 0; j < i; j++)
        {
            guestActors[j].OnResume();
        }
        i = kitchenControls.Count;
        for (int j = 0; j < i; j++)
        {
            kitchenControls[j].Resume();
        }
    }

    /// <summary>
    /// Plays the Lajitong kitchen's animation and returns its transform.
    /// </summary>
    public Transform ThrowAway()
    {
        lajitong.PlayAnimation("");
        return lajitong.transform;
    }

    /// <summary>
    /// Only kitchens whose showing flag is set get the upgrade tip.
    /// </summary>
    private void ShowKitchenUpTip()
    {
        for (int i = 0; i < kitchenControls.Count; i++)
        {
            KitchenControl item = kitchenControls[i];
            if (item.showing)
            {
                item.ShowUpTip();
            }
        }
    }
}
