/*
 * Runs one customer's life in the fight scene as a state machine held in statusType. Enter starts
 * an async model load, and once it arrives Init walks the guest from a random spawn point past the
 * stand slots to its own slot. OnStand then plays the feature animation while the need list loads,
 * and whichever finishes last shows the list and switches to Stand. While standing, Update drains
 * patience, MathFood and OnFoodSell handle dishes, and Leave walks the guest out to a spawn point
 * before pooled objects return to ResMgr. Async callbacks check statusType, so work begun before a
 * Leave is discarded.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using Spine.Unity;
public class GuestActor
{
    protected Vector3[] path;
    protected FightScene fightScene;
    public GuestStatusType statusType;
    public GuestType guestType;
    protected NeedList needList;
    protected GameObject needObj;
    protected GuestConf guestConf;
    private float totalTime;
    public float CurTime
    {
        get
        {
            return curTime;
        }
    }
    private float curTime;
    protected float speed;
    protected AniControl aniControl;
    protected GameObject model;

    public Transform Transform
    {
        get
        {
            return transform;
        }
    }
    protected Transform transform;
    protected SortingGroup sortGroup;
   
    private Transform head;
    private Transform spine;
    private Transform talk;
    private GameObject objTalk;
    /// <summary>
    /// Counts dishes matched but not yet sold; while it is above zero the patience timer is frozen.
    /// </summary>
    private int waitFood = 0;
    protected virtual void Init()
    {
        // While the game is paused, the walk-in is deferred: hasWait is set and OnResume starts
        // MoveIn later.
        if (SingletonMono<GamePlay>.Instance.isPause)
        {
            hasWait = true;
            return;
        }
        MoveIn();
    }
    protected Vector3 standPos;
    protected int standIndex;
    public virtual void Enter(int posIndex, GuestConf guest, float waitTime,int num)
    {
        guestType = GuestType.Nomal;
        fightScene = Singleton<SceneMgr>.Instance.GetCurScene() as FightScene;
        standPos = fightScene.GetStandPos(posIndex);
        standIndex = posIndex;
        statusType = GuestStatusType.LoadModel;
        speed = Singleton<GlobalConfMgr>.Instance.GetGuestSpeed();
        totalTime = waitTime;
        curTime = totalTime;
        guestConf = guest;
        hasWait = false;
        needNum = num;
        waitFood = 0;
        // The guest stays in LoadModel until OnLoadModel runs; a Leave in the meantime only marks
        // it Leaved.
        Singleton<ResMgr>.Instance.InstantiateAsync(guestConf.res, OnLoadModel, null,false,true);
    }
    protected void OnLoadModel(GameObject modelObj)
    {
        model = modelObj;
        // Leave was called during the load, so the model goes straight back to the pool.
        if (statusType == GuestStatusType.Leaved)
        {
            Recover();
        }
        else
        {

            sortGroup = model.GetComponent<SortingGroup>();
            // While walking in, the sorting order is the slot index plus 4, for example 6 for slot
            // 2; OnStand raises it to 8, and MoveOut drops it to the slot index.
            sortGroup.sortingOrder = standIndex + 4;
            transform = model.transform;
            aniControl = new AniControl();
            aniControl.Init(model);
            head = transform.Find("head");
            talk = transform.Find("talk");
            // The first child is the Spine node whose x scale GetFlip and SetFlip use for facing.
            spine = transform.GetChild(0);    
            Init();
        }
    }
    

    /// <summary>
    /// Builds the walk-in path: the spawn point, then every stand slot from that side up to the
    /// guest's own. For slot 2, spawn 0 gives spawn 0, slot 0, slot 1, slot 2 (count 4), and spawn
    /// 1 gives spawn 1, slot 3, slot 2 (count 3, via 4 - i).
    /// </summary>
    protected void ResetInPath(int bornIndex)
    {
        int count = 1;
        int beginIndex = -1;
        for (int i = 0; i < 4; i++)
        {
            if ((bornIndex == 0 && i <= standIndex) || (bornIndex == 1 && i >= standIndex))
            {
                count++;
                if (beginIndex == -1)
                    beginIndex = i;
            }
        }
        
        path = new Vector3[count];
        path[0] = fightScene.GetBornPos(bornIndex);
        for (int i = 1; i < count; i++)
        {
            if (bornIndex == 0)
            {
                path[i] = fightScene.GetStandPos(i - 1);
            }
            else
            {
                path[i] = fightScene.GetStandPos(4 - i);
            }
        }
    }
    protected virtual void MoveIn()
    {
        int bornIndex = Random.value >= 0.5f ? 0 : 1;
        // The model is unflipped when dir is negative and it enters from spawn 1, or when dir is
        // positive and it enters from spawn 0; otherwise it is flipped.
        if ((guestConf.dir < 0 && bornIndex == 1 ) || (guestConf.dir > 0 && bornIndex == 0))
        {
            SetFlip(false);
        }
        else
        {
            SetFlip(true);
        }
        ResetInPath(bornIndex);
        transform.position = path[0];
        // The duration uses the straight-line distance from spawn to slot, not the summed path
        // length, divided by the configured speed.
        float time = Vector3.Distance(path[0], standPos) / speed;
        DTContorl.MovePath(transform, path, time, OnStand);
        PlayMoveAni();
        statusType = GuestStatusType.MoveIn;
    }

    private void Talk()
    {
        if (!string.IsNullOrEmpty(guestConf.Talk))
        {
            FightWin fightWin = Singleton<WindowMgr>.Instance.GetWindow<FightWin>("FightWin");
            Singleton<ResMgr>.Instance.InstantiateAsync("GuestTalk", OnTalkLoad, fightWin.SceneCache);
        }
    }

    /// <summary>
    /// The bubble may arrive after the feature has ended or the guest has left; in any state other
    /// than PlayFeatrue it is recycled unused.
    /// </summary>
    private void OnTalkLoad(GameObject obj)
    {
        if (statusType != GuestStatusType.PlayFeatrue)
        {
            Singleton<ResMgr>.Instance.RecycleObj(obj);
            return;
        }

        objTalk = obj;
        FightWin fightWin = Singleton<WindowMgr>.Instance.GetWindow<FightWin>("FightWin");
        // The bubble is placed at the model's talk anchor, converted from world space into
        // FightWin's UI space.
        obj.transform.localPosition = Singleton<WindowMgr>.Instance.WorldToUIPoints(talk.position, fightWin.RectTransform);
        UIExp.setText(obj.transform.Find("txt").GetComponent<Text>(), guestConf.Talk);
    }

    private void HideTalk()
    {
        if (objTalk != null)
        {   
            Singleton<ResMgr>.Instance.RecycleObj(objTalk);
            objTalk = null;
        }
    }
    protected virtual void OnStand()
    {      
       
        statusType = GuestStatusType.PlayFeatrue;
        sortGroup.sortingOrder = 8;
        if (guestConf.dir == 1)
        {
            SetFlip(false);
        }         
        // Two completions are awaited, the feature animation and the NeedList load; each one
        // decrements loadCount, and the second calls ShowNeedList.
        loadCount = 2;
        PlayAni("feature", OnFeatureEnd);
        Singleton<ResMgr>.Instance.InstantiateAsync("NeedList", OnNeedLoaded, null, false, false);
        Talk();
    }
    protected void OnNeedLoaded(GameObject obj)
    {
        needObj = obj;
        loadCount--;
        if (loadCount == 0)
        {
            ShowNeedList();
        }

    }
    
    protected void OnFeatureEnd()
    {
        loadCount--;
        if (loadCount == 0)
        {
            ShowNeedList();
        }

    }
    protected int loadCount = 2;
    protected virtual void ShowNeedList()
    {
        // The guest started leaving while the list was loading, so the loaded object is recycled
        // and no list is built.
        if (statusType == GuestStatusType.Leaved || statusType == GuestStatusType.MoveOut)
        {
            RecoverNeedObj();
            return;
        }
        needObj.transform.position = fightScene.GetNeedPos(standIndex);
        statusType = GuestStatusType.Stand;
        HideTalk();
        needList = new NeedList();
        // The patience countdown starts only from here, because Update acts only in Stand.
        needList.Init(needObj.transform, this,null, needNum);
    }
    public virtual void Leave()
    {
        HideTalk();
        // Already leaving does nothing, and still loading only marks the guest Leaved. Standing
        // also dispatches OnGuestLeave and hides the need list. Walking in or playing the feature
        // just walks out, and a need list that loads later is then recycled by ShowNeedList.
        switch (statusType)
        {
            case GuestStatusType.MoveOut:
            case GuestStatusType.Leaved:
                return;
            case GuestStatusType.LoadModel:
                statusType = GuestStatusType.Leaved;
                return;
            case GuestStatusType.Stand:
                MoveOut();
                Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnGuestLeave,this);
                needList.Hide();
                needList = null;
                break;
            case GuestStatusType.PlayFeatrue:
                MoveOut();
                break;
            case GuestStatusType.MoveIn:
                MoveOut();
                break;
        }        
    }
    protected int needNum;
    
    /// <summary>
    /// Builds the exit path: the current position, then the stand slots more than 1 unit away on
    /// the chosen spawn's side, then that spawn point. At slot 1, leaving by 1 passes slots 2 and 3
    /// (larger x), so maxCount is 4 and the path is current, slot 2, slot 3, spawn 1; leaving by 0
    /// gives current, slot 0, spawn 0.
    /// </summary>
    protected void RestOutPath(int leaveIndex)
    {
        Vector3 curPos = transform.position;
        int maxCount = 2;
        int beginIndex = -1;

        for (int i = 0; i < 4; i++)
        {
            Vector3 pos = fightScene.GetStandPos(i);
            if (Vector3.Distance(curPos, pos) > 1)
            {
                if ((leaveIndex == 0 && curPos.x > pos.x) || (leaveIndex == 1 && curPos.x < pos.x))
                {
                    maxCount++;
                    if (beginIndex == -1)
                        beginIndex = i;
                }
            }
        }

        path = new Vector3[maxCount];
        path[0] = curPos;
        path[maxCount - 1] = fightScene.GetBornPos(leaveIndex);
        // With no slot to pass, the path is just the current position and the spawn point.
        if (maxCount <= 2)
            return;

        int index = 1;
        if (leaveIndex == 0)
        {
            // Slots are visited from index maxCount - 3 down to 0, which matches the counted slots
            // only when the slots with smaller x have the lower indices.
            for (int i = maxCount - 3; i >= 0; i--)
            {
                Vector3 pos = fightScene.GetStandPos(i);
                path[index] = pos;
                index++;
            }
        }
        else
        {
            for (int i = beginIndex; i < 4; i++)
            {
                Vector3 pos = fightScene.GetStandPos(i);
                path[index] = pos;
                index++;
            }
        }

    }
    protected void MoveOut()
    {
        sortGroup.sortingOrder = standIndex;

        statusType = GuestStatusType.MoveOut;
        // The exit side is random, and the facing is flipped whenever, given the config's dir, it
        // would not match that side.
        int leaveIndex = Random.value < 0.5f ? 1 : 0;
        bool flip = GetFlip();
        if(leaveIndex == 1)
        {
            if ((guestConf.dir == -1 && flip == false) || (guestConf.dir == 1 && flip == true))
            {
                SetFlip(!flip);
            }
        }
        else
        {
            if ((guestConf.dir == -1 && flip == true) || (guestConf.dir == 1 && flip == false))
            {
                SetFlip(!flip);
            }
        }
        RestOutPath(leaveIndex);
        // The duration is the straight-line distance from start to exit spawn divided by speed.
        DTContorl.MovePath(transform, path, Vector3.Distance(path[0], path[path.Length - 1]) / speed, OnLeave);
        PlayMoveAni();
    }

    private void PlayMoveAni()
    {
        if (guestType == GuestType.Nomal)
        {
            PlayAni("move1");
        }
        else
        {
            PlayAni("move2");
        }
    }
    protected bool GetFlip()
    {
        return spine.localScale.x < 0;
    }
    protected void SetFlip(bool flip)
    {
        // Only the sign of the x scale changes; its magnitude and y are kept and z is set to 1.
        // tempV3 is reused to avoid allocating.
        if(flip)
        {
            tempV3.Set(-Mathf.Abs(spine.localScale.x), spine.localScale.y, 1);
        }
        else
        {
            tempV3.Set(Mathf.Abs(spine.localScale.x), spine.localScale.y, 1);
        }
        spine.localScale = tempV3;
    }

    protected virtual void OnLeave()
    {
        statusType = GuestStatusType.Leaved;
        // The config is handed back to the scene only while the fight is still running.
        if(fightScene != null && fightScene.Fighting)
        {
            fightScene.RecoveGuestConf(guestConf);
        }
        
        Recover();
    }
    private Vector3 tempV3 = Vector3.one;
    private GameObject endAni;

    private void Recover()
    {
        // Once the model is gone, repeated calls do nothing.
        if (model == null)
            return;
        Singleton<ResMgr>.Instance.RecycleObj(model);
        model = null;
        transform = null;
        RecoverNeedObj();
        if (endAni != null)
        {            
            Singleton<ResMgr>.Instance.RecycleObj(endAni);
            endAni = null;
        }
    }
    private void RecoverNeedObj()
    {
        if(needObj != null)
        {
            Singleton<ResMgr>.Instance.RecycleObj(needObj);
            needObj = null;
        }
    }

    public void Update()
    {
        // The countdown runs only while the guest is standing with no dish in transit.
        if (statusType != GuestStatusType.Stand)
            return;
        if (waitFood > 0)
            return;
        if (curTime > 0)
        {
            curTime -= Time.deltaTime;
            if (curTime <= 0)
            {
                curTime = 0;
            }
            // The need list gets patience as a fraction, for example 12 of 30 seconds left gives
            // 0.4.
            needList.UpdateTime(curTime / totalTime);
            // When time runs out, the mission may treat it as an angry failure; the guest leaves
            // only if OnFailType returns false. Because the check sits inside curTime > 0, it
            // fires once, and the timer then stays at 0.
            if (curTime == 0 && !Singleton<MissionComponent>.Instance.OnFailType(FailType.Angry, head.position))
            { 
                Leave();
            }
        }
    }
    public void ChangeWaitType(WaitType waitType)
    {
        switch (waitType)
        {
            case WaitType.Green:
                curTime = totalTime;
                break;
            case WaitType.Yellow:
                // Yellow and red set patience to a fraction of the total taken from WaitTimeGear,
                // for example a gear of 0.5 with 30 seconds total gives 15.
                curTime = totalTime * Singleton<GlobalConfMgr>.Instance.WaitTimeGear[0];
                break;
            case WaitType.Red:
                curTime = totalTime * Singleton<GlobalConfMgr>.Instance.WaitTimeGear[1];
                break;
        }
        needList.UpdateTime(curTime / totalTime);
    }

    public KitchenControl MathFood(KitchenControl kitchenControl)
    {
        if (statusType != GuestStatusType.Stand)
            return null;
        // A match raises waitFood, which freezes patience until the matching OnFoodSell lowers it
        // again, so every match must be followed by a sell.
        KitchenControl matched = needList.GetMatchFood(kitchenControl);
        if(matched != null)
        {
            waitFood++;
        }
        return matched;
    }
    public virtual void OnFoodSell(KitchenControl sellfood)
    {
        if (statusType != GuestStatusType.Stand)
            return;   
        waitFood--;
        int sellResult = needList.OnFoodSell(sellfood);
       
        Singleton<MissionComponent>.Instance.OnFoodSell();
        // Only results 1 and 2 change anything here. Result 1 adds wait time capped at the total
        // and may show guide 29; result 2 plays sound 79 and the happy animation unless the list
        // is already red.
        switch (sellResult)
        {
            case 0:
                break;
            case 1:
                curTime += Singleton<GlobalConfMgr>.Instance.GetWaitAddTime();
                curTime = curTime > totalTime ? totalTime : curTime;
                if (!Singleton<GuideComponent>.Instance.Complated(26))
                {
                    // Guide 29 is shown only while guide 26 is incomplete and the selected mission
                    // equals guide 26's first parameter, compared as text.
                    if (Singleton<GuideConfMgr>.Instance.GetModel(26).param[0].ToString() == Singleton<MissionComponent>.Instance.SelectMission.ToString())
                    {
                        needList.UpdateTime(curTime / totalTime);
                        Singleton<GuideComponent>.Instance.Show(29,false);
                    }
                }
                if (needList.IsWaitType(WaitType.Red))
                {                    
                    PlayAni("idle");                   
                }
                break;
            case 2:
            {
                if (!needList.IsWaitType(WaitType.Red))
                {
                    SingletonMono<SoundMgr>.Instance.PlaySound(79);
                    PlayAni("happy");
                }
                else
                {
                    PlayAni("idle"); // 到达红色不开心
                }
            }
            break;
            case 3:
                break;

        }
        
    }
    public bool RecoverTime()
    {
        if (statusType != GuestStatusType.Stand)
           return false;
        curTime = totalTime;
        return true;
    }

    public int GetStandPos()
    {
        return standIndex;
    }

    public GuestConf GetConf()
    {
        return guestConf;
    }

    public void PlaySound(int id)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(id);
    }
    public void PlayAni(string name,System.Action action = null)
    {
        // Happy and angry also play the config's sound, and plot guests swap the happy animation
        // for the config's plothappy name.
        if(name == "happy")
        {
            PlaySound(guestConf.happysound);
            if(guestType == GuestType.Plot)
            {
                name = guestConf.plothappy;
            }
        }else if (name == "angry")
        {
            PlaySound(guestConf.angrysound);
        }
        aniControl.Play(name,action);
    }

    public void OnPause()
    {
        if(aniControl != null)
            aniControl.Pause();
    }
    public void OnResume()
    {
        if (aniControl != null)
            aniControl.Resume();
        // Finishes a walk-in that Init deferred during a pause, or recycles the model if the guest
        // was told to leave in the meantime.
        if (hasWait)
        {
            if (statusType == GuestStatusType.Leaved)
            { 
                Recover(); 
            }
            else
            {
                MoveIn();
                hasWait = false;
            }
        }
    }
    protected bool hasWait;

    /// <summary>
    /// Drops the model, the pooled objects and the need list without walking out, for a scene
    /// switch.
    /// </summary>
    public void OnSceneChange()
    {
        Recover();
        if (needList !=null)
        {
            needList.Hide();
            needList = null;
        }
    }
}
