/*
 * A story-character version of the guest: it walks in the same way, but on standing it shows no
 * feature or need list and only dispatches OnPlotRoleStand. Its need list appears when the
 * MakePlotFood event fires and is built from the mission's plot config; it leaves when OnPlotEnd
 * fires. Init adds the event listeners and Leave removes them.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class PlotActor : GuestActor
{
    /// <summary>
    /// Unlike the base class, this does not set the patience time or the need count.
    /// </summary>
    public override void Enter(int posIndex, GuestConf guest, float waitTime, int num)
    {
        guestType = GuestType.Plot;
        fightScene = Singleton<SceneMgr>.Instance.GetCurScene() as FightScene;
        speed = Singleton<GlobalConfMgr>.Instance.GetGuestSpeed();
        guestConf = guest;
        statusType = GuestStatusType.LoadModel;
        standIndex = posIndex;
        standPos = fightScene.GetStandPos(standIndex);
        Singleton<ResMgr>.Instance.InstantiateAsync(guestConf.res, OnLoadModel,null,false,true);
    }

    protected override void Init()
    {      
       
        if (SingletonMono<GamePlay>.Instance.isPause)
        {
            hasWait = true;
        }
        else
        {
            MoveIn();
        }
        // The listeners are registered even when a pause defers the walk-in.
        Singleton<EvtManager>.Instance.AddListener(EvtName.MakePlotFood, MakePlotFood);
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnPlotEnd, OnPlotEnd);
        

    }

    public override void Leave()
    {
        switch (statusType)
        {
            case GuestStatusType.MoveOut:
            case GuestStatusType.Leaved:
                return;            
        }
        // Unsubscribing here stops a later plot's events from reaching this departed actor.
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.MakePlotFood, MakePlotFood);
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnPlotEnd, OnPlotEnd);
        if (needList != null)
        {
            needList.Hide();
        }
        needList = null;        
        MoveOut();
    }

    protected override void OnLeave()
    {
        base.OnLeave();
        PlayAni("empty");
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnPlotRoleLeave);
    }
    protected override void OnStand()
    {       
        sortGroup.sortingOrder = 1;
        if (guestConf.dir == 1)
        {
            if(GetFlip())
            {
                SetFlip(false);
            }
                
        }else if(guestConf.dir == -1)
        {
            // A dir of -1 flips the model, except for the Daoke resource, which keeps its current
            // facing.
            if(!GetFlip() && guestConf.res!="Daoke")
            {
                SetFlip(true);
            }
        }
        
        PlayAni("plotidle1");
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnPlotRoleStand);
    }


    private void MakePlotFood(params object[] data)
    {
        // Only the NeedList load is awaited, so a single OnNeedLoaded call shows the list;
        // DialogComponent.OnFoodMakeEnd measures elapsed time from the start time recorded here.
        loadCount = 1;
        Singleton<ResMgr>.Instance.InstantiateAsync("NeedList", OnNeedLoaded, null, false,true);
        FightScene fightScene = Singleton<SceneMgr>.Instance.GetCurScene() as FightScene;
        fightScene.plotStartTime = Singleton<TimeUtils>.Instance.GetCurrentTime();
    }

    protected override void ShowNeedList()
    {
        statusType = GuestStatusType.Stand;
        needObj.transform.position = fightScene.GetNeedPos(standIndex);
        needList = new NeedList();
        needList.Init(needObj.transform, this,Singleton<MissionComponent>.Instance.PlotConf.need,0);
        // The patience bar is shown full.
        needList.UpdateTime(1);

    }

    private void OnPlotEnd(params object[] data)
    {
        U8SDKInterface.Instance.UMCollect("Novice","NoviceFigth","剧情结束_"+ Singleton<MissionComponent>.Instance.SelectMission.ToString());
        Leave();
    }
}
