/*
 * Drives one kitchen station in a cooking fight scene. From chapter unlocks and kitchen levels it
 * decides whether the station and its level-dependent parts are shown. It then walks a list of
 * ControlStatus entries as a small state machine, and turns touches into single or double clicks
 * that pass food to target stations or sell it to a guest. The first ResetStatus call runs Init,
 * which sets up scaling, the MakeProgress timer and every status; later calls return the station
 * to status 0. Stations call each other's ChangeStatus, ChangeByIdAndType and ChangeNextStatus, so
 * a click on one station moves others, and OnEnterNext reacts to whichever status was just
 * entered.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

/// <summary>
/// Requires a KitchenAniCtr on the same object, which Awake fetches and the Play, Stop and trigger
/// helpers forward to.
/// </summary>
[Serializable]
[RequireComponent(typeof(KitchenAniCtr))]
public class KitchenControl : MonoBehaviour
{
    /// <summary>
    /// Selects the branch taken in InitShow, OnEnterNext, OnSingleClick, OnDoubleClick and
    /// AutoSellFood; Item and Lajitong stations skip the chapter unlock check in InitShow.
    /// </summary>
    public ControlType controlType;

    /// <summary>
    /// Key for this station's chapter config and kitchen level, the id reported to the guide, and
    /// the last fallback of OutPutFood; MatchControl compares it with another station's.
    /// </summary>
    public int kitchenId;

    /// <summary>
    /// When non-zero, this is the id the station hands on, taken by OutPutFood ahead of kitchenId.
    /// </summary>
    public int foodId;
    [Header("此材料添加成功音效")]
    public int addedAudio;

    /// <summary>
    /// If its kitchenId is non-zero, the station stays hidden until that kitchen reaches this
    /// level; ShowUpTip also reads its level.
    /// </summary>
    public KitchenShowLevel showLevel;

    /// <summary>
    /// Stations this one feeds: Food pushes its output into them, Machine and FirePot advance or
    /// fill them, AutoSelect forwards a click to the first shown one that takes it, and AutoFood
    /// reads its make time from the first entry.
    /// </summary>
    public List<KitchenControl> targetControl;

    /// <summary>
    /// Each entry uses sprites[level - 1] of another kitchen's level, so its list needs an entry
    /// for every level that kitchen can reach.
    /// </summary>
    public List<LevelSprite> levelSprite;

    /// <summary>
    /// Targets shown once this station's level reaches the entry's level, hidden below it.
    /// </summary>
    public List<LevelShow> levelShow;

    /// <summary>
    /// The reverse of levelShow: targets shown only below the entry's level.
    /// </summary>
    public List<LevelShow> levelHide;

    /// <summary>
    /// Targets shown only at exactly the entry's level.
    /// </summary>
    public List<LevelShow> curLevelShow;

    /// <summary>
    /// Targets shown only when another kitchen's level equals the entry's level.
    /// </summary>
    public List<LevelShowFromOther> levelShowFromOther;

    /// <summary>
    /// Extra object that Init switches on or off to match what InitShow returns.
    /// </summary>
    public GameObject hideOutOnHide;

    public List<GameObject> ActiveTargets;

    /// <summary>
    /// Ordered states; index 0 is the start state, and nextStatus values and ChangeStatusByStatusId
    /// index into this list.
    /// </summary>
    public List<ControlStatus> status;

    /// <summary>
    /// Stations tried in order by SellOther when this one's own click does nothing.
    /// </summary>
    public List<KitchenControl> otherSell; //制作好的食物可以卖给哪些

    /// <summary>
    /// Pressed scale; InitData multiplies both scales by the Scale root's starting scale, so with a
    /// base of 2 the pressed scale becomes 2.2 and the released scale 2.
    /// </summary>
    private Vector3 downScale = new Vector3(1.1f, 1.1f, 1);

    private Vector3 upScale = new Vector3(1, 1, 1);

    /// <summary>
    /// The child named Scale, or this transform when there is none; it is the object pressed and
    /// released, and its start scale sets both scales.
    /// </summary>
    private Transform scaleRoot;

    /// <summary>
    /// Picks the id to pass on: a status with needId above zero gives its own food id, else a
    /// non-zero foodId, else kitchenId. With no status, or needId 0, and foodId 0, the result is
    /// kitchenId.
    /// </summary>
    private int OutPutFood //1个状态播放结束后,转换到另外状态的时候,传给那个状态的id
    {
        get
        {
            if (curStatus != null && curStatus.needId > 0)
            {
                return curStatus.GetFoodId();
            }
            if (foodId != 0)
            {
                return foodId;
            }
            return kitchenId;
        }
    }

    private MakeProgress makeProgress;
    public MakeProgress MakeProgress => makeProgress;

    private KitchenAniCtr kitchenAniCtr;

    /// <summary>
    /// Status entered last; it is null until Init or ResetStatus enters status 0, and many methods
    /// read it without a null check, so they need the station to be initialised.
    /// </summary>
    private ControlStatus curStatus;

    /// <summary>
    /// Set by InitShow; false keeps the station out of ChangeStatus, CanAddFood and the loops of
    /// other stations.
    /// </summary>
    [HideInInspector] public bool showing;

    /// <summary>
    /// Ids added since the last reset; ChangeStatus passes it to CanAth so a status can need
    /// several ids together, and CanAddFood refuses a repeat id.
    /// </summary>
    private List<int> curIds;

    private float moveTime;

    /// <summary>
    /// The copy currently in flight; only one per station is tracked, and the sell and bin
    /// callbacks put this one back.
    /// </summary>
    private GameObject moveObj;

    /// <summary>
    /// Idle flying copies keyed by the stateId they were made for.
    /// </summary>
    private Dictionary<string, GameObject> moveObjPool;

    /// <summary>
    /// This station's kitchen level for the selected chapter, read once in InitShow; GetMakeTime
    /// indexes makeTime with it minus one.
    /// </summary>
    private int curLevel;

    private KitchenConf conf;

    private FightScene fightScene;

    /// <summary>
    /// Matched station of a sale in flight; while it is non-null a second sale is blocked until
    /// OnFoodSell clears it and sellGuest.
    /// </summary>
    private KitchenControl sellFood;

    private GuestActor sellGuest;

    /// <summary>
    /// Makes ResetStatus run Init just once.
    /// </summary>
    private bool inited;

    /// <summary>
    /// While true, Update returns at once, so the timer, auto-selling and touches are all skipped.
    /// </summary>
    [HideInInspector]
    public bool IsNeed = false;

    /// <summary>
    /// Set by a guided FirePot make; IgnoreClick then drops every touch until the station goes Bad
    /// or is enabled again.
    /// </summary>
    private bool guide;

    /// <summary>
    /// Looks up a NewShow child; an Inspector value is kept when there is none, and either way the
    /// object starts hidden.
    /// </summary>
    private void Awake()
    {
        Transform newShow = transform.Find("NewShow");
        if (newShow != null)
        {
            newFoodShowAni = newShow.gameObject;
        }
        if (newFoodShowAni != null)
        {
            newFoodShowAni.SetActive(false);
        }

        kitchenAniCtr = transform.GetComponent<KitchenAniCtr>();
    }

    /// <summary>
    /// Runs on each activation, refreshing the scene reference and scale root that Init and touch
    /// handling read, and clearing the guide lock.
    /// </summary>
    private void OnEnable()
    {
        if (newFoodShowAni != null)
        {
            newFoodShowAni.SetActive(false);
        }
        // Null when the current scene is no FightScene; IgnoreUpdate then skips the frame.
        fightScene = Singleton<SceneMgr>.Instance.GetCurScene() as FightScene;
        scaleRoot = transform.Find("Scale");
        if (scaleRoot == null)
        {
            scaleRoot = transform;
        }
        guide = false;
    }

    void Start()
    {

    }

    /// <summary>
    /// Removes the listeners added in Init and gives the current status its Leave call.
    /// </summary>
    void OnDestroy()
    {
        clickTime = 0;
        sellFood = null;
        sellGuest = null;
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnNeedLoaded, OnNeedLoaded);
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnGuideHide, OnGuideHide);
        if (moveObjPool != null)
        {
            moveObjPool.Clear();
        }
        if (curStatus != null)
        {
            curStatus.Leave();
        }
    }

    /// <summary>
    /// The first call initialises; later calls on a shown station clear ids and progress and go
    /// back to status 0 with its entry handling. A hidden station that is already initialised is
    /// left as it is.
    /// </summary>
    public void ResetStatus()
    {
        if (inited && showing)
        {
            curIds.Clear();
            if (makeProgress != null)
            {
                makeProgress.ResetGress();
            }

            if (status.Count > 0)
            {
                EnterStatus(status[0]);
                // OnEnterNext runs the entry effects of status 0, such as clearing curIds again
                // for a FirstStatus start.
                OnEnterNext();
            }

            if (this.name == "Jitui")
            {
                StopAnimation();
            }

            // Item stations recheck the unlock and plot flag on each reset and show their stock as
            // a status; the local showing here only drives visibility, and the field keeps its
            // value from InitShow.
            if (controlType == ControlType.Item)
            {
                bool showing = Singleton<ItemComponent>.Instance.ItemHasUnLock(1);
                gameObject.SetActive(showing && !fightScene.InPlot);
                if (showing && !fightScene.InPlot)
                {
                    UpdateItemData();
                    // Needs a SpeedMake child with an Animation that holds a clip named SpeedMake.
                    transform.Find("SpeedMake").GetComponent<Animation>().Play("SpeedMake");
                }
            }
        }
        else if(!inited)
        {
            Init();
        }
    }

    /// <summary>
    /// Order matters: InitShow decides visibility and reads levels, InitData then builds curIds and
    /// the timer, each status gets Init before status 0 is entered, and listeners are added last.
    /// When InitShow returns false none of this runs, so curIds and curStatus stay null while
    /// inited still blocks a second attempt.
    /// </summary>
    private void Init()
    {
        inited = true;
        if (!InitShow())
        {
            if (hideOutOnHide != null)
            {
                hideOutOnHide.SetActive(false);
            }
            return;
        }
        else
        {
            if (hideOutOnHide != null)
            {
                hideOutOnHide.SetActive(true);
            }
        }

        // Clears IsNeed so Update runs for this station.
        SetIsNeed(false);
        InitData();
        for (int i = 0, max = status.Count; i < max; i++)
        {
            status[i].Init(this);
        }

        if (status.Count > 0)
        {
            EnterStatus(status[0]);
        }

        if (controlType == ControlType.Item)
        {
            UpdateItemData();
        }

        Singleton<EvtManager>.Instance.AddListener(EvtName.OnNeedLoaded, OnNeedLoaded);
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnGuideHide, OnGuideHide);
    }

    /// <summary>
    /// Runs once per station, since upScale and downScale are multiplied in place.
    /// </summary>
    private void InitData()
    {
        Vector3 baseScale = scaleRoot.localScale;
        upScale.Set(upScale.x * baseScale.x, upScale.y * baseScale.y, 1);
        downScale.Set(downScale.x * baseScale.x, downScale.y * baseScale.y, 1);

        curIds = new List<int>();

        // AutoFood, Machine, Pot and FirePot stations reach makeProgress without a null check, so
        // they need a Time child with a MakeProgress.
        Transform makeTimeTran = transform.Find("Time");
        if (makeTimeTran != null)
        {
            makeProgress = makeTimeTran.GetComponent<MakeProgress>();
            makeProgress.Init(this);
        }

        // Flight time in seconds, shared by the move and the scale tween in MoveControl.
        moveTime = 0.3f;

        moveObjPool = new Dictionary<string, GameObject>();
    }

    public void SetIsNeed(bool isneed = false)
    {
        IsNeed = isneed;
    }

    /// <summary>
    /// Returns whether the station takes part. Item always does; Lajitong is shown but returns
    /// false, so it gets no states. Other types need their chapter kitchen unlocked and, if
    /// showLevel names a kitchen, that kitchen at showLevel.level or above. Only shown stations get
    /// their level-dependent objects set.
    /// </summary>
    public bool InitShow()
    {
        if (controlType == ControlType.Item)
        {
            bool showing = Singleton<ItemComponent>.Instance.ItemHasUnLock(1);
            gameObject.SetActive(showing && !fightScene.InPlot);
            if (showing)
            {
                if (!Singleton<GuideComponent>.Instance.Complated(26))
                {
                    // Guide 26's first param is compared with the selected mission as text; on a
                    // match with a stock of 0, 3 units of item 1 are granted.
                    if (Singleton<GuideConfMgr>.Instance.GetModel(26).param[0].ToString() == Singleton<MissionComponent>.Instance.SelectMission.ToString())
                    {
                        if (Singleton<ItemComponent>.Instance.GetItemNum(1) == 0)
                        {
                            Singleton<ItemComponent>.Instance.AddItemNum(1, 3);
                        }
                    }
                }
            }
            // Item stations record the unlock result but still return true, so Init sets them up
            // even while hidden.
            this.showing = showing;
            return true;
        }

        if (controlType == ControlType.Lajitong)
        {
            gameObject.SetActive(true);
            return false;
        }

        int selectChapter = Singleton<MissionComponent>.Instance.SelectChapter;
        // conf stays null for Item and Lajitong stations, so GetMakeTime's config fallback serves
        // chapter kitchens only.
        conf = Singleton<ChapterConfigHepler>.Instance.GetKitchen(selectChapter, kitchenId);
        if (!Singleton<KitchenComponent>.Instance.IsUnLock(conf))
        {
            showing = false;
            gameObject.SetActive(false);
            return false;
        }

        if (showLevel != null && showLevel.kitchenId != 0 &&
            Singleton<KitchenComponent>.Instance.GetKitchenLevel(selectChapter, showLevel.kitchenId) < showLevel.level)
        {
            showing = false;
            gameObject.SetActive(false);
            return false;
        }

        showing = true;
        gameObject.SetActive(true);

        // Example: at level 2, levelShow entries of levels 1 and 2 are shown, a levelHide entry of
        // level 3 stays shown, and only curLevelShow entries of level 2 are shown.
        curLevel = Singleton<KitchenComponent>.Instance.GetKitchenLevel(selectChapter, kitchenId);

        if (levelSprite != null)
        {
            for (int i = 0; i < levelSprite.Count; i++)
            {
                LevelSprite curLevelSp = levelSprite[i];
                int level = Singleton<KitchenComponent>.Instance.GetKitchenLevel(selectChapter, curLevelSp.kitchenId);
                for (int j = 0; j < curLevelSp.targets.Count; j++)
                {
                    // A kitchen at level 1 picks sprites[0].
                    curLevelSp.targets[j].sprite = curLevelSp.sprites[level - 1];
                }
            }
        }
        if (levelShow != null)
        {
            for (int i = 0; i < levelShow.Count; i++)
            {
                var curLevelShow = levelShow[i];
                curLevelShow.target.SetActive(curLevel >= curLevelShow.level);
            }
        }

        if (levelHide != null)
        {
            for (int i = 0; i < levelHide.Count; i++)
            {
                LevelShow curLevelHide = levelHide[i];
                curLevelHide.target.SetActive(curLevel < curLevelHide.level);
            }
        }

        if (curLevelShow != null)
        {
            for (int i = 0; i < curLevelShow.Count; i++)
            {
                LevelShow curShow = curLevelShow[i];
                curShow.target.SetActive(curLevel == curShow.level);
            }
        }

        if (levelShowFromOther != null && levelShowFromOther.Count > 0)
        {
            for (int i = 0; i < levelShowFromOther.Count; i++)
            {
                LevelShowFromOther levelFromOther = levelShowFromOther[i];
                int level = Singleton<KitchenComponent>.Instance.GetKitchenLevel(selectChapter, levelFromOther.kitchenId);
                for (int j = 0; j < levelFromOther.targets.Count; j++)
                {
                    levelFromOther.targets[j].SetActive(levelFromOther.level == level);
                }
            }
        }

        // Optional child that SingleFood and Bowl stations shake on Complate.
        shakeAni = transform.Find("ani");

        Transform speedMake = transform.Find("SpeedMake");
        if (speedMake != null)
        {
            aniSpeedMake = speedMake.GetComponent<Animation>();
        }

        return true;
    }

    public ControlStatus GetCurStatus()
    {
        return curStatus;
    }

    /// <summary>
    /// A status time above zero wins; otherwise the chapter config time for the current level is
    /// used, so at level 3 it is makeTime[2].
    /// </summary>
    public float GetMakeTime()
    {
        if (curStatus != null)
        {
            float time = curStatus.GetMakeTime();
            if (time > 0)
                return time;
        }
        return conf.makeTime[curLevel - 1];
    }

    /// <summary>
    /// Answers whether tg would be visible under the levelShow and levelShowFromOther rules that
    /// InitShow applies; objects in neither list count as visible, and levelHide and curLevelShow
    /// are not consulted.
    /// </summary>
    public bool LevelShow(GameObject tg)
    {
        if (levelShow != null)
        {
            for (int i = 0; i < levelShow.Count; i++)
            {
                LevelShow curLevelShow = levelShow[i];
                if (curLevelShow.target == tg)
                {
                    if (curLevel < curLevelShow.level)
                    {
                        return false;
                    }
                }
            }
        }

        if (levelShowFromOther != null && levelShowFromOther.Count > 0)
        {
            int selectChapter = Singleton<MissionComponent>.Instance.SelectChapter;
            for (int i = 0; i < levelShowFromOther.Count; i++)
            {
                LevelShowFromOther levelFromOther = levelShowFromOther[i];
                int level = Singleton<KitchenComponent>.Instance.GetKitchenLevel(selectChapter, levelFromOther.kitchenId);
                for (int j = 0; j < levelFromOther.targets.Count; j++)
                {
                    if (levelFromOther.level != level && levelFromOther.targets[j] == tg)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// False for a hidden station and for an id already in curIds, so a Machine cannot feed a
    /// target the same id twice before that target clears its ids.
    /// </summary>
    public bool CanAddFood(int foodId)
    {
        if (!showing)
            return false;
        return !curIds.Contains(foodId);
    }

    public void AddFood(int foodId)
    {
        curIds.Add(foodId);
    }

    /// <summary>
    /// The old status gets Leave before the new one's Enter, and whatever Enter returns becomes
    /// current.
    /// </summary>
    private void EnterStatus(ControlStatus st)
    {
        if (curStatus != null)
        {
            curStatus.Leave();
        }
        curStatus = st.Enter();
    }

    /// <summary>
    /// First status of the type in list order, or null.
    /// </summary>
    ControlStatus GetStatusByType(StateType stateType)
    {
        for (int i = 0, max = status.Count; i < max; i++)
        {
            ControlStatus s = status[i];
            if (s.stateType == stateType)
            {
                return s;
            }
        }
        return null;
    }
    /// <summary>
    /// Tries statuses in list order and enters the first whose CanAth accepts the held ids plus
    /// addId; addId is recorded only on success, so a refused id is not remembered.
    /// </summary>
    public bool ChangeStatus(int addId)//当前状态完成后则开始播放下个状态,每个状态需要的id是可以叠加的如:a+b c,c需要a和b才触发
    {
        if (!showing) return false;
        for (int i = 0, max = status.Count; i < max; i++)
        {
            ControlStatus s = status[i];
            if (s.CanAth(curIds, addId))
            {
                curIds.Add(addId);
                EnterStatus(s);
                OnEnterNext();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Searches only Complate statuses; the match gets Init again before it is entered, and
    /// OnEnterNext does not run, so no completion effects or guide events fire.
    /// </summary>
    public void ChangeStatusByIds(int needId)
    {
        for (int i = 0, max = status.Count; i < max; i++)
        {
            ControlStatus s = status[i];
            if (s.stateType == StateType.Complate)
            {
                if (s.MatchId(needId))
                {
                    s.Init(this);
                    EnterStatus(s);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Like ChangeStatus but chosen by type and MatchId and without touching curIds; used to put
    /// food straight into a Pot or FirePot Make or Complate state.
    /// </summary>
    bool ChangeByIdAndType(int needid, StateType stateType)//当前状态完成后则开始播放下个状态,每个状态需要的id是可以叠加的如:a+b c,c需要a和b才触发
    {
        for (int i = 0, max = status.Count; i < max; i++)
        {
            ControlStatus s = status[i];
            if (s.stateType == stateType)
            {
                if (s.MatchId(needid))
                {
                    EnterStatus(s);
                    OnEnterNext();
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Enters the first status of the type, whatever ids are held.
    /// </summary>
    public bool ChangeByAndType(StateType stateType)
    {
        if (status == null || !showing) return false;
        for (int i = 0, max = status.Count; i < max; i++)
        {
            ControlStatus s = status[i];
            if (s.stateType == stateType)
            {
                EnterStatus(s);
                OnEnterNext();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Follows curStatus.nextStatus as a list index; with no current status it goes to index 0.
    /// </summary>
    public void ChangeNextStatus()
    {
        if (status == null || !showing) return;
        int id = 0;
        if (curStatus != null)
        {
            id = curStatus.nextStatus;
        }

        EnterStatus(status[id]);
        OnEnterNext();
    }

    /// <summary>
    /// Needs curIds and status from Init; the ids are cleared before status 0 is entered, so its
    /// entry handler starts from an empty set.
    /// </summary>
    public void ChangeStartStatus()
    {
        curIds.Clear();
        EnterStatus(status[0]);
        OnEnterNext();
    }

    /// <summary>
    /// Enters by index without running OnEnterNext; UpdateItemData uses it to show the item stock.
    /// </summary>
    public void ChangeStatusByStatusId(int id)
    {
        EnterStatus(status[id]);
    }

    /// <summary>
    /// Flies a copy to the bin given by fightScene, tells the guide, clears held ids and moves on
    /// by nextStatus.
    /// </summary>
    private void ThrowAway()
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(11);
        // The flying copy hides itself when it reaches the bin and goes back to the pool.
        MoveControl(fightScene.ThrowAway(), () => { moveObj.SetActive(false); moveObjPool.Add(moveObj.name, moveObj); });
        Singleton<GuideComponent>.Instance.OnThrowAway(kitchenId);
        curIds.Clear();
        ChangeNextStatus();
    }

    /// <summary>
    /// Called when the timer ends; every control type follows nextStatus.
    /// </summary>
    public void OnMakeEnd()
    {
        switch (controlType)
        {
            default:
                ChangeNextStatus();
                break;
        }
    }

    /// <summary>
    /// Runs the side effects of the state just entered: Make starts the timer, MakeVariant reports
    /// completion, Complate passes output on or arms the bad timer, Bad reports a failure and
    /// FirstStatus clears ids.
    /// </summary>
    private void OnEnterNext()
    {
        if (curStatus.stateType == StateType.Make)
        {
            var type = controlType;
            if (type == ControlType.AutoFood || type == ControlType.Machine || type == ControlType.Pot || type == ControlType.FirePot)
            {
                // For a FirePot, two guide checks can cut the make to 1 second; each records a
                // judge so it happens once, and the second also sets guide, which blocks touches.
                if (controlType == ControlType.FirePot)
                {
                    if (!Singleton<GuideComponent>.Instance.Complated(1) && !Singleton<GuideComponent>.Instance.HasJudge(1))
                    {
                        if (Singleton<GuideConfMgr>.Instance.GetModel(2).param[1].ToString() == Singleton<MissionComponent>.Instance.SelectMission.ToString())
                        {
                            makeProgress.SetMakeTime(1, false);
                            Singleton<GuideComponent>.Instance.AddJudge(1);
                            return;
                        }
                    }

                    if (!Singleton<GuideComponent>.Instance.Complated(22) && !Singleton<GuideComponent>.Instance.HasJudge(2))
                    {
                        if (Singleton<GuideConfMgr>.Instance.GetModel(22).param[1].ToString() == Singleton<MissionComponent>.Instance.SelectMission.ToString())
                        {
                            guide = true;
                            makeProgress.SetMakeTime(1, false);
                            Singleton<GuideComponent>.Instance.AddJudge(2);
                            return;
                        }
                    }
                }

                float time = 0;
                if (controlType == ControlType.AutoFood)
                {
                    // AutoFood times its make by its first target's make time.
                    time = targetControl[0].GetMakeTime();
                }
                else
                {
                    time = GetMakeTime();
                }

                makeProgress.SetMakeTime(time, false);
            }
        }
        else if (curStatus.stateType == StateType.MakeVariant)
        {
            // A FirePot's MakeVariant starts its own timer with the flag true; other types only
            // report completion.
            if (controlType == ControlType.FirePot)
            {
                makeProgress.SetMakeTime(GetMakeTime(), true);
            }
            Singleton<GuideComponent>.Instance.OnKitchenComplate(kitchenId, curStatus.GetFoodId());
        }
        else if (curStatus.stateType == StateType.Complate)
        {

            int needid = curStatus.GetFoodId();

            switch (controlType)
            {
                // Machine hands OutPutFood to each target that has not yet got it and advances
                // that target by nextStatus, then forgets its own ids; OutPutFood is read while
                // the Complate status is current.
                case ControlType.Machine:
                    for (int i = 0, max = targetControl.Count; i < max; i++)
                    {
                        KitchenControl target = targetControl[i];
                        if (target.CanAddFood(OutPutFood))
                        {
                            target.AddFood(OutPutFood);
                            target.ChangeNextStatus();
                        }
                    }
                    curIds.Clear();
                    break;
                // With item 3 selected the timer is set safe; otherwise the status bad time
                // starts, cut once to 0.2 seconds for the mission named by guide 22.
                case ControlType.FirePot:
                    if (Singleton<MissionComponent>.Instance.HasSelectItem(3))
                    {
                        makeProgress.SetSafe();
                    }
                    else
                    {
                        float time = curStatus.GetBadTime();
                        if (!Singleton<GuideComponent>.Instance.Complated(22) && !Singleton<GuideComponent>.Instance.HasJudge(22))
                        {
                            GuideConf curGuide = Singleton<GuideConfMgr>.Instance.GetModel(22);
                            if (Singleton<MissionComponent>.Instance.SelectMission.ToString() == curGuide.param[1])
                            {
                                time = 0.2f;
                                Singleton<GuideComponent>.Instance.AddJudge(22);
                            }
                        }
                        makeProgress.SetBadTime(time);
                    }
                    break;
                case ControlType.SingleFood:
                case ControlType.Bowl:
                    // DOKill stops an earlier shake and the scale is reset first, so quick repeats
                    // do not stack.
                    if (shakeAni != null)
                    {
                        shakeAni.DOKill();
                        shakeAni.localScale = Vector3.one;
                        shakeAni.DOShakeScale(0.1f, 0.2f);
                    }
                    break;
            }
            Singleton<GuideComponent>.Instance.OnKitchenComplate(kitchenId, needid);
        }
        else if (curStatus.stateType == StateType.Bad)
        {
            Singleton<MissionComponent>.Instance.OnFailType(FailType.Bad, GetBadTipPos());
            Singleton<GuideComponent>.Instance.OnKitchenBad(kitchenId);
            guide = false;
        }
        else if (curStatus.stateType == StateType.FirstStatus)
        {
            curIds.Clear();
        }
    }

    /// <summary>
    /// True while IsNeed is set, with no GamePlay or fight scene, or outside fighting.
    /// </summary>
    bool IgnoreUpdate()
    {
        if (IsNeed)
            return true;
        if (SingletonMono<GamePlay>.Instance == null || fightScene == null || !fightScene.Fighting)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pause stops the timer and auto-selling, but touches are still read; IgnoreClick lets them
    /// through while paused only when a guide shows.
    /// </summary>
    void Update()
    {
        if (IgnoreUpdate()) return;
        if (!SingletonMono<GamePlay>.Instance.isPause)
        {
            if (makeProgress != null)
            {
                makeProgress.UpdateGress();
            }

            AutoSellFood();
        }

        int touchCount = Input.touchCount;
        if (touchCount > 0 && !IgnoreClick())
        {
            // Touches over UI are not taken by stations.
            if (Singleton<WindowMgr>.Instance.ClickOnUI()) return;

            // Only the first finger is checked, plus the second when two or more touch; a press or
            // release on finger 0 returns at once.
            int state = TouchDownOrUp(0);
            if (state == 1)
            {
                OnMousedown();
                return;
            }
            else if (state == 2)
            {
                OnMouseup();
                return;
            }

            if (touchCount > 1)
            {
                state = TouchDownOrUp(1);
                if (state == 1)
                {
                    OnMousedown();
                }
                else if (state == 2)
                {
                    OnMouseup();
                }
            }
        }
    }

    /// <summary>
    /// True only when the nearest collider under the point belongs to this object, so a station
    /// behind another gets no press.
    /// </summary>
    bool IsClckThis(Vector3 pos)
    {
        Ray ray = Camera.main.ScreenPointToRay(pos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            if (hit.collider.gameObject == gameObject)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Finger that pressed this station; only its Ended phase releases it.
    /// </summary>
    private int fingerId;
    /// <summary>
    /// Returns 1 for a new press on this station, 2 for the end of the pressing finger, and 0
    /// otherwise.
    /// </summary>
    int TouchDownOrUp(int index)
    {
        var touch = Input.touches[index];
        if (!hasDown && touch.phase == TouchPhase.Began)
        {
            if (IsClckThis(touch.position))
            {
                fingerId = touch.fingerId;
                return 1;
            }
        }
        else if (hasDown)
        {
            if (fingerId == touch.fingerId && touch.phase == TouchPhase.Ended)
            {
                return 2;
            }
        }
        return 0;
    }

    /// <summary>
    /// Touches are dropped while guide is set, while paused unless a guide shows, outside fighting,
    /// and always for AutoFoodMachine.
    /// </summary>
    bool IgnoreClick()
    {
        if (guide)
            return true;
        if (SingletonMono<GamePlay>.Instance.isPause && !Singleton<GuideComponent>.Instance.Showing())
        {
            return true;
        }
        if (!fightScene.Fighting)
        {
            return true;
        }
        if (controlType == ControlType.AutoFoodMachine)
        {
            return true;
        }
        // While making, taps are only ignored when there is no other station to sell to. Otherwise
        // a tap can serve from otherSell. The release of the tap that started the making still
        // counts, so the station is lifted and takes its next tap.
        if (curStatus != null && curStatus.stateType == StateType.Make)
        {
            if ((otherSell == null || otherSell.Count == 0) && !hasDown)
            {
                return true;
            }
        }
        return false;
    }

    void OnMouseDown()
    {

    }

    void OnMouseUp()
    {

    }

    /// <summary>
    /// realtimeSinceStartup is not scaled by Time.timeScale, so the gap between presses is measured
    /// the same during a pause.
    /// </summary>
    float clickTime = 0;
    bool hasDown;
    /// <summary>
    /// Presses less than 0.25 s apart count as a double click: presses at 10.0 and 10.2 give 0.2,
    /// so the second calls OnDoubleClick. A single click that does nothing falls back to SellOther.
    /// </summary>
    void OnMousedown()
    {
        if (this.name == "Jitui")
        {
            StopAnimation();
        }
        scaleRoot.DOScale(downScale, 0.1f);
        hasDown = true;
        float interval = Time.realtimeSinceStartup - clickTime;
        clickTime = Time.realtimeSinceStartup;
        if (interval > 0.25f) //单击
        {
            if (!OnSingleClick())
            {
                SellOther();
            }
        }
        else  //双击
        {
            OnDoubleClick();
        }
    }

    /// <summary>
    /// Scale and sound 6 come back only after a press on this station.
    /// </summary>
    void OnMouseup()
    {
        if (hasDown)
        {
            scaleRoot.DOScale(upScale, 0.1f);
            hasDown = false;
            SingletonMono<SoundMgr>.Instance.PlaySound(6);
        }
    }

    /// <summary>
    /// Gives the click to the first shown otherSell station whose own single click succeeds.
    /// </summary>
    void SellOther()
    {
        if (otherSell != null && otherSell.Count > 0)
        {
            for (int i = 0; i < otherSell.Count; i++)
            {
                var target = otherSell[i];
                if (target.showing)
                {
                    if (target.OnSingleClick())
                    {
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true when the click did something, so callers can fall back to SellOther. Each case
    /// acts on this station's role: Food feeds targets, ready dishes are sold to a matched guest,
    /// Machine and FirePot start or pass on, Item spends stock and AutoSelect forwards.
    /// </summary>
    bool OnSingleClick()
    {
        switch (controlType)
        {
            case ControlType.Food:
                // Food is ready when it has no status or is Complate; it goes to the first shown
                // target that takes it, and later targets are skipped.
                if (curStatus == null || curStatus.stateType == StateType.Complate)
                {
                    bool hasQuicken = Singleton<MissionComponent>.Instance.HasSelectItem(2);
                    for (int i = 0; i < targetControl.Count; i++)
                    {
                        var target = targetControl[i];
                        if (target.showing)
                        {
                            // A FirePot or Pot takes food only in FirstStatus. With item 2
                            // selected it skips the timer to MakeVariant or Complate and plays the
                            // speed animation; otherwise it enters Make.
                            if (target.controlType == ControlType.FirePot)
                            {
                                if (target.curStatus.stateType != StateType.FirstStatus)
                                {
                                    continue;
                                }

                                if (hasQuicken)
                                {
                                    var status = target.GetStatusByType(StateType.MakeVariant);
                                    if (status != null)
                                    {
                                        target.EnterStatus(status);
                                    }
                                    else
                                    {
                                        target.ChangeByIdAndType(OutPutFood, StateType.Complate);
                                    }
                                    target.PlayeSpeedMake();
                                }
                                else
                                {
                                    target.ChangeByIdAndType(OutPutFood, StateType.Make);
                                }
                            }
                            else if (target.controlType == ControlType.Bowl)
                            {
                                if (!target.ChangeStatus(OutPutFood))
                                    continue;
                            }
                            else if (target.controlType == ControlType.Pot)
                            {
                                if (target.curStatus.stateType != StateType.FirstStatus)
                                {
                                    continue;
                                }

                                if (hasQuicken)
                                {
                                    target.ChangeByIdAndType(OutPutFood, StateType.Complate);
                                    target.PlayeSpeedMake();
                                }
                                else
                                {
                                    target.ChangeByIdAndType(OutPutFood, StateType.Make);
                                }
                            }
                            else if (target.controlType == ControlType.Machine)
                            {
                                if (!MachineMake(target))
                                {
                                    continue;
                                }
                            }
                            else if (target.controlType == ControlType.SingleFood)
                            {
                                if (!target.ChangeStatus(OutPutFood))
                                    continue;
                            }
                            // A Complate food station goes back to its start after handing off.
                            SingletonMono<SoundMgr>.Instance.PlaySound(addedAudio);
                            if (curStatus != null && curStatus.stateType == StateType.Complate)
                            {
                                ChangeStartStatus();
                            }
                            return true;
                        }
                    }
                }
                break;

            case ControlType.SingleFood:
            case ControlType.AutoFood:
            case ControlType.Bowl:
            case ControlType.Pot:
                // A ready dish sells only when fightScene.MathFood finds a match; it then flies to
                // that station, clears ids and moves on, and with item 2 an AutoFood re-enters
                // Complate at once.
                if (curStatus.stateType == StateType.Complate && sellFood == null)
                {
                    sellFood = fightScene.MathFood(this, ref sellGuest);
                    if (sellFood != null)
                    {
                        curIds.Clear();
                        MoveControl(sellFood.transform, OnFoodSell);
                        if (controlType == ControlType.AutoFood && Singleton<MissionComponent>.Instance.HasSelectItem(2))
                        {
                            ChangeByAndType(StateType.Complate);
                            PlayeSpeedMake();
                        }
                        else
                        {
                            ChangeNextStatus();
                        }

                        // Sellers other than AutoFood also advance each of their targets by
                        // nextStatus.
                        if (targetControl != null && controlType != ControlType.AutoFood)
                        {
                            for (int i = 0; i < targetControl.Count; i++)
                            {
                                targetControl[i].ChangeNextStatus();
                            }
                        }
                        return true;
                    }
                }
                break;
            case ControlType.Machine:
                StateType type = curStatus.stateType;
                if (type == StateType.FirstStatus || type == StateType.Complate)
                {
                    return MachineMake(this);
                }
                break;
            // A cooked or variant FirePot hands its food to the first shown target that accepts it
            // through ChangeStatus, then resets its timer and returns to start.
            case ControlType.FirePot:
                type = curStatus.stateType;
                if (type == StateType.Complate || type == StateType.MakeVariant)
                {
                    bool sucess = false;
                    for (int i = 0; i < targetControl.Count; i++)
                    {
                        var target = targetControl[i];
                        if (target.showing)
                        {
                            if (target.ChangeStatus(OutPutFood))
                            {
                                sucess = true;
                                break;
                            }
                        }
                    }
                    if (sucess)
                    {
                        SingletonMono<SoundMgr>.Instance.PlaySound(addedAudio);
                        makeProgress.ResetGress();
                        ChangeStartStatus();
                        return true;
                    }
                }
                break;
            // Item needs stock of item 1 and no sale in flight; a match spends one unit and
            // refreshes the shown stock.
            case ControlType.Item:
                bool hasItem = Singleton<ItemComponent>.Instance.GetItemNum(1) > 0;
                if (hasItem && sellFood == null)
                {
                    sellFood = fightScene.MathFood(this, ref sellGuest);
                    if (sellFood != null)
                    {
                        SingletonMono<SoundMgr>.Instance.PlaySound(50);
                        MoveControl(sellFood.transform, OnFoodSell);
                        Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task5, 1, 1);
                        Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task13, 1, 1);
                        Singleton<ItemComponent>.Instance.SubItem(1, 1);
                        UpdateItemData();
                        return true;
                    }
                }
                break;
            case ControlType.AutoSelect:
                for (int i = 0; i < targetControl.Count; i++)
                {
                    var target = targetControl[i];
                    if (target.showing)
                    {
                        if (target.OnSingleClick())
                        {
                            return true;
                        }
                    }
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Uses a badTipPos child when present, cached once found, else the station position.
    /// </summary>
    Vector3 GetBadTipPos()
    {
        if (badTipPos == null)
        {
            badTipPos = transform.Find("badTipPos");
        }

        if (badTipPos != null)
        {
            return badTipPos.position;
        }
        else
        {
            return transform.position;
        }
    }

    /// <summary>
    /// A double tap on a ready Bowl or a Bad FirePot throws it away; OnFailType gets ThrowAway as a
    /// callback, and when it returns false ThrowAway runs here at once. Other types treat the
    /// second tap as a single click.
    /// </summary>
    void OnDoubleClick()
    {
        switch (controlType)
        {
            case ControlType.Bowl:
                if (curStatus.stateType == StateType.Complate)
                {
                    if (!Singleton<MissionComponent>.Instance.OnFailType(FailType.Ashcan, GetBadTipPos(), ThrowAway))
                    {
                        ThrowAway();
                    }
                }
                return;
            case ControlType.FirePot:
                if (curStatus.stateType == StateType.Bad)
                {
                    if (!Singleton<MissionComponent>.Instance.OnFailType(FailType.Ashcan, GetBadTipPos(), ThrowAway))
                    {
                        ThrowAway();
                    }
                }
                return;
        }

        if (!OnSingleClick())
        {
            SellOther();
        }
    }

    /// <summary>
    /// Refuses while kitchen is making. Without item 2, the first shown target lets kitchen advance
    /// by nextStatus. With item 2, each shown target not yet Complate is advanced and sped up
    /// instead, kitchen is not advanced, and the call returns false.
    /// </summary>
    bool MachineMake(KitchenControl kitchen)
    {
        bool hasQuicken = Singleton<MissionComponent>.Instance.HasSelectItem(2);
        bool sucess = false;
        if (kitchen.curStatus.stateType == StateType.Make)
        {
            return false;
        }
        
        bool canMake = false;
        List<KitchenControl> targets = kitchen.targetControl;
        for (int i = 0; i < targets.Count; i++)
        {
            KitchenControl t = targets[i];
            if (t.showing)
            {
                if (hasQuicken)
                {
                    if (t.curStatus.stateType != StateType.Complate)
                    {
                        t.ChangeNextStatus();
                        t.PlayeSpeedMake();
                    }
                }
                else
                {
                    canMake = true;
                    break;
                }
            }
        }
        
        if (canMake)
        {
            sucess = true;
            kitchen.ChangeNextStatus();
        }
        return sucess;
    }

    /// <summary>
    /// Each frame, a ready seller with item 5 selected runs its own single click, which does
    /// nothing while a sale is in flight.
    /// </summary>
    void AutoSellFood()
    {
        if (curStatus == null || curStatus.stateType != StateType.Complate || sellFood != null)
        {
            return;
        }

        switch (controlType)
        {
            case ControlType.SingleFood:
            case ControlType.AutoFood:
            case ControlType.Bowl:
            case ControlType.Pot:
                if (Singleton<MissionComponent>.Instance.HasSelectItem(5))
                {
                    OnSingleClick();
                }
                break;
        }
    }

    void MoveControl(Transform target, Action callback = null)
    {
        // Flying copies are pooled by the stateId of the current status. A copy is taken out of
        // the pool while it is in flight and put back in OnFoodSell or at the bin. Because
        // Dictionary.Add throws on a duplicate key, a key must be absent when the copy returns.
        string key = curStatus.stateId.ToString();
        if (moveObjPool.TryGetValue(key, out moveObj))
        {
            moveObj.transform.position = transform.position;
            moveObj.SetActive(true);
            moveObjPool.Remove(key);
        }
        else
        {
            moveObj = Instantiate(gameObject, transform.parent);
            moveObj.name = key;
            // The copy is no station: its uninitialised control must not take touches.
            moveObj.GetComponent<KitchenControl>().enabled = false;
            var sortGroup = moveObj.GetComponent<SortingGroup>();
            if (sortGroup != null)
            {
                sortGroup.sortingLayerName = "SceneFront";
            }

            // A new copy has its Pot child hidden.
            HidePot(moveObj.transform);
        }

        // The copy starts at this station's scale and eases to the target's scale over moveTime,
        // while DTContorl.Move takes it to the target position with callback passed along.
        moveObj.transform.localScale = transform.localScale;
        moveObj.transform.DOScale(target.localScale, moveTime).SetEase(Ease.OutBack);
        DTContorl.Move(moveObj.transform, target.position, moveTime, callback, true);
    }

    /// <summary>
    /// Returns the copy to the pool, gives the food to the guest, reports the id from the matched
    /// station, then frees sellFood and sellGuest for the next sale.
    /// </summary>
    void OnFoodSell()
    {
        moveObj.SetActive(false);
        moveObjPool.Add(moveObj.name, moveObj);
        sellGuest.OnFoodSell(sellFood);
        Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task1, sellFood.OutPutFood, 1);
        Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task10, 1, 1);

        sellFood = null;
        sellGuest = null;
    }

    /// <summary>
    /// Item stations match any station; otherwise both the kitchen ids and the current stateIds
    /// must agree.
    /// </summary>
    public bool MatchControl(KitchenControl kitchen)
    {
        if (kitchen.controlType == ControlType.Item)
        {
            return true;
        }
        return kitchen.kitchenId == kitchenId && curStatus.stateId == kitchen.GetCurStatus().stateId;
    }

    public int GetGold()
    {
        return curStatus.GetGold();
    }

    /// <summary>
    /// Only a shown FirePot reacts: Complate restarts its bad timer, and Bad restarts it and
    /// returns to the Complate status that matches its needId.
    /// </summary>
    public void ReLiveBad()
    {
        if (!showing)
            return;
        if (controlType == ControlType.FirePot)
        {
            var type = curStatus.stateType;
            if (type == StateType.Complate)
            {
                makeProgress.SetBadTime(curStatus.GetBadTime());
            }
            else if (type == StateType.Bad)
            {
                makeProgress.SetBadTime(curStatus.GetBadTime());
                ChangeByIdAndType(curStatus.needId, StateType.Complate);
            }
        }
    }

    public void Pause()
    {
        if (kitchenAniCtr != null)
        {
            kitchenAniCtr.PauseAni();
        }

        if (curStatus != null)
        {
            curStatus.Pause();
        }
    }

    public void Resume()
    {
        if (kitchenAniCtr != null)
        {
            kitchenAniCtr.ResumeAni();
        }

        if (curStatus != null)
        {
            curStatus.Resume();
        }
    }

    /// <summary>
    /// Shows the stock as a status index capped at 3: 5 units enter status 3 and 0 units enter
    /// status 0, so the status list needs at least 4 entries.
    /// </summary>
    void UpdateItemData()
    {
        var fightWin = Singleton<WindowMgr>.Instance.GetWindow<FightWin>("FightWin");
        if (fightWin != null)
        {
            fightWin.UpdateItemCount();
        }

        int itemCount = Singleton<ItemComponent>.Instance.GetItemNum(1);
        if (itemCount > 3) itemCount = 3;
        ChangeStatusByStatusId(itemCount);
    }

    void OnNeedLoaded(params object[] datas)
    {
        if (controlType == ControlType.Item && showing)
        {
            Singleton<GuideComponent>.Instance.OnMissionItemUnLock(1);
        }
    }

    void OnGuideHide(params object[] datas)
    {
        // datas[0] is parsed as text into a guide id; for 3 or 51, a station named Jitui plays
        // GuideTip.
        int guideId = int.Parse(datas[0].ToString());
        if (guideId == 3 || guideId == 51)
        {
            if (this.name=="Jitui")
            {
                PlayAnimation("GuideTip");
            }
        }
    }

    /// <summary>
    /// Shows the new-food animation once per object name, stored through DataUtils under that name;
    /// the guide is told only for show levels 0 and 1.
    /// </summary>
    public void ShowUpTip()
    {
        if (newFoodShowAni == null)
            return;

        if (!DataUtils.HasKey(gameObject.name))
        {
            if (showLevel.level == 1 || showLevel.level == 0)
            {
                Singleton<GuideComponent>.Instance.OnFoodNewShow(kitchenId);
            }
            SingletonMono<SoundMgr>.Instance.PlaySound(5);
            newFoodShowAni.SetActive(true);
            DataUtils.SaveData(gameObject.name, 1);
        }
    }

    public void HidePot(Transform tran)
    {
        var pot = tran.Find("Pot");
        if (pot != null)
        {
            pot.gameObject.SetActive(false);
        }
    }

    public void PlayStatusAni(ControlStatus status)
    {
        if (kitchenAniCtr != null)
        {
            kitchenAniCtr.OnEnterStatus(status);
        }
    }

    public void PlayAnimator(string name)
    {
        if (kitchenAniCtr != null)
        {
            kitchenAniCtr.PlayAnimator(name);
        }
    }

    public void PlayAnimation(string name="")
    {
        if (kitchenAniCtr != null)
        {
            kitchenAniCtr.PlayAnimation(name);
        }
    }

    public void StopAnimation(string name="")
    {
        if (kitchenAniCtr != null)
        {
            kitchenAniCtr.StopAnimation();
        }
    }

    public void PlayeSpeedMake()
    {
        if (aniSpeedMake != null)
        {
            aniSpeedMake.Play();
        }
    }

    public void ResetTrigger(string name)
    {
        if (kitchenAniCtr != null)
        {
            kitchenAniCtr.ResetTrigger(name);
        }
    }
    /// <summary>
    /// 添加动作播放延时
    /// </summary>
    public void AddDelayTrigger(string name)
    {
        if (kitchenAniCtr != null)
        {
            kitchenAniCtr.AddDelayTrigger(name);
        }
    }

    private Transform shakeAni;

    /// <summary>
    /// Awake replaces an Inspector value with a NewShow child when one is found.
    /// </summary>
    public GameObject newFoodShowAni;
    private Animation aniSpeedMake;

    private Transform badTipPos;
}
