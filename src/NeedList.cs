/*
 * Manages one guest's order ticket. It picks dish configs, either from given ids or by random
 * draws, then loads each dish prefab asynchronously one after another and lays them out. A wait
 * bar's colour band sets the gold multiplier and the guest's animation. Serving takes two steps:
 * GetMatchFood moves a matching shown dish into sellFood, then OnFoodSell pays gold and returns 1
 * when more dishes remain, 2 when the order is done, or 3 when the dish was not found. On
 * completion the checkmark plays, and its end event either hides the ticket for a plot guest or
 * makes the guest leave.
 */
using UnityEngine;
using System.Collections.Generic;

public class NeedList
{
    GuestActor owner;                       // 备餐单的拥有者
    Transform transform;
    Transform mask;

    GameObject objGreen;
    GameObject objYellow;
    GameObject objRed;
    GameObject objGoodTip;

    /// <summary>
    /// Full mask width read at Init; UpdateTime scales it by the remaining fraction.
    /// </summary>
    float totalWidth;

    //备菜单相关索引列表
    List<KitchenControl> kitchenControls;   // 待展示页面上的单餐
    List<NeedConf> needConfs;               
    List<KitchenControl> sellFood;          // 已经交付了的菜肴

    /// <summary>
    /// tempSize is the reused scale vector; oldSize is restored by Hide so a reused ticket starts
    /// full.
    /// </summary>
    Vector3 tempSize;
    Vector3 oldSize;
    Vector2 tempPos;
    Vector3 batterPos;

    /// <summary>
    /// Comparing these two lets UpdateTime apply its colour and animation changes once per band
    /// change, not on every call.
    /// </summary>
    WaitType lastType;
    WaitType curType;

    int needNum;                            // 总需求
    int sellNum;                            // 已售卖菜肴

    int loadCount;                          // 已加载菜肴数量

    int[] needIds;
    ClipEventAttach endAttach;  
    bool needGoodTip;

    public Transform Transform {
        get { return transform; }
    }

    /// <summary>
    /// When need is given, its length replaces num in RandomNeedConfs; otherwise num dishes are
    /// drawn. The lists are recreated on every call, so one root can be reinitialised after Hide.
    /// </summary>
    public void Init(Transform root, GuestActor actor, int[] need = null, int num = 0)
    {
        owner = actor;
        transform = root;
        root.gameObject.SetActive(true);
        
        // 菜肴ID列表
        needIds = need;
        // 菜肴总数
        needNum = num;
        // 已完成菜肴数量为0
        sellNum = 0;
        //gouGou 的结束触发器
        endAttach = transform.Find("gou").GetComponent<ClipEventAttach>();
        endAttach.gameObject.SetActive(false);
        //保证在OnGouGouEnd只被监听一次   先移除再重新添加
        endAttach.RemoveEventBack(OnGouGouEnd);
        endAttach.SetEventBack(OnGouGouEnd);

        // The good tip is shown only when the current mission's tGood is positive, and only in the
        // green band.
        needGoodTip = MissionComponent.Instance.GetCurMissionConf().tGood > 0;
        
        objGoodTip = transform.Find("tip_good").gameObject;
        objGoodTip.SetActive(needGoodTip);
        // This world position, captured at Init, anchors the combo tip in PlayBatterAni.
        batterPos = objGoodTip.transform.position;
        mask = transform.Find("mask");
        objGreen = transform.Find("needbg_green").gameObject;
        objYellow = transform.Find("needbg_yellow").gameObject;
        objRed = transform.Find("needbg_red").gameObject;
        tempSize = mask.localScale;
        oldSize = tempSize;
        totalWidth = tempSize.x;
        lastType = WaitType.Green;
        curType = WaitType.Green;
        UpdateColor();

        loadCount = 0;

        sellFood = new List<KitchenControl>();
        kitchenControls = new List<KitchenControl>();
        needConfs = new List<NeedConf>();

        RandomNeedConfs();
        
        LoadFood();
    }

    private void RandomNeedConfs()
    {
        if (needIds != null) {//涉及到任务是 随机个数需求
            needNum = needIds.Length;      
            for (int i = 0; i < needIds.Length; ++i) {
                // In this branch, configs are added as returned, in the order of needIds.
                NeedConf nc = ChapterConfigHepler.Instance.GetNeed(MissionComponent.Instance.SelectChapter, needIds[i]);
                needConfs.Add(nc);
            }
        }else{
            int remaining = needNum;
            // Draws until needNum non-null configs are found; if GetNeedFood never yields a known id,
            // this loop never ends.
            while (remaining > 0) {
                var needId = MissionComponent.Instance.GetNeedFood();
                NeedConf nc = ChapterConfigHepler.Instance.GetNeed(MissionComponent.Instance.SelectChapter, needId);
                if (nc == null) {
                    continue;
                }
                needConfs.Add(nc);
                remaining--;
            }
        }
    }

    public void LoadFood()
    {
        // Loads the dish at index loadCount. OnFoodLoad calls this again until all are loaded, so
        // dishes arrive in order and kitchenControls[i] lines up with needConfs[i].
        ResMgr.Instance.InstantiateAsync(needConfs[loadCount].control, OnFoodLoad, transform, false, false);
    }

    // 加载下一个菜肴单位
    private void OnFoodLoad(GameObject objFood)
    {
        // Once the guest is no longer standing, the object is recycled and the chain stops.
        // loadCount then stays below needNum, so GetMatchFood keeps returning null.
        if (owner.statusType != GuestStatusType.Stand) {//客人正在离开
            ZLogger.LogWarning("加载需求时客人不是站立状态");
            ResMgr.Instance.RecycleObj(objFood);
            return;
        }
        KitchenControl control = objFood.GetComponent<KitchenControl>();
        control.SetIsNeed(true);
        
            
        kitchenControls.Add(control);
        
        loadCount++;
        
        if (loadCount == needNum)
        {
            UpdateFoodPos();
            // Statuses are applied only after the last dish arrives, using the config id at the
            // same index.
            for (int i = 0; i < needNum; i++)
            {
                KitchenControl needFood = kitchenControls[i];
                needFood.InitShow();
                needFood.ChangeStatusByIds(needConfs[i].id);
                if (kitchenControls[i].GetCurStatus() == null) {
                    ZLogger.Log("状态切换失败+"+needConfs[i].id.ToString());
                }
                // 将控制器和碰撞体都禁用掉
                needFood.GetComponent<BoxCollider>().enabled = false;
                needFood.HidePot(needFood.transform);
                needFood.gameObject.SetActive(true);
            }

            // While guide 26 is unfinished and its first param equals the selected mission, the
            // guest is forced red and the guide is shown instead of dispatching OnNeedLoaded.
            if (!GuideComponent.Instance.Complated(26)) {
                if (GuideConfMgr.Instance.GetModel(26).param[0].ToString() == MissionComponent.Instance.SelectMission.ToString()) {
                    owner.ChangeWaitType(WaitType.Red);
                    GuideComponent.Instance.Show(26,false);
                }else{
                    EvtManager.Instance.DispatchEvent(EvtName.OnNeedLoaded);
                }
            }else{
                EvtManager.Instance.DispatchEvent(EvtName.OnNeedLoaded);
            }
        }
        else
        {
            LoadFood();
        }
    }

    public KitchenControl GetMatchFood(KitchenControl control)
    {
        // No dish can be matched until every one has loaded.
        if (loadCount < needNum)
        {
            return null;
        }
        for (int i = 0; i < kitchenControls.Count; ++i)
        {
            KitchenControl needFood = kitchenControls[i];
            // The first shown dish that matches wins; moving it to sellFood stops it from matching
            // again before OnFoodSell runs.
            if (needFood.MatchControl(control))
            {
                kitchenControls.RemoveAt(i);
                sellFood.Add(needFood);
                return needFood;
            }
        }
        return null;
    }

    public int OnFoodSell(KitchenControl sellControl)
    {
        for (int i = 0; i < sellFood.Count; ++i)
        {
            if (sellFood[i] == sellControl)
            {
                // Example: gold of 10 is doubled by the item to 20, then in the yellow band with a
                // WaitTimePrice[0] of 0.75 it is floored to 15; green leaves it unchanged.
                int addGold = sellControl.GetGold();
                
                
                if (MissionComponent.Instance.HasSelectItem(ItemType.DoubleItem)) {
                    addGold *= 2;
                }
                
                // 计算极速奖励
                switch (curType) {
                    case WaitType.Yellow:
                        addGold = Mathf.FloorToInt(addGold * GlobalConfMgr.Instance.WaitTimePrice[0]);
                        break;
                    case WaitType.Red:
                        addGold = Mathf.FloorToInt(addGold * GlobalConfMgr.Instance.WaitTimePrice[1]);
                        break;
                }
                sellFood.RemoveAt(i);
                sellNum += 1;

                // 全部菜肴完成，点亮勾
                int returnNum = 0; 
                // HasGood reads the band at the moment the last dish is sold, so only a green
                // finish counts toward tGood and task 4.
                if (sellNum == needNum)
                {
                    TaskComponent.Instance.TaskComplate(TaskType.Task3, 1);
                    if (HasGood()) {
                        if (MissionComponent.Instance.GetCurMissionConf().tGood > 0) {
                            MissionComponent.Instance.AddTartgetNum(1);
                        }
                        TaskComponent.Instance.TaskComplate(TaskType.Task4, 1);
                    }
                    returnNum = 2;
                }
                else
                {
                    returnNum = 1;
                }
                
                // Combo gold from UpdateBatter is added on top and counted together with the dish
                // gold for task 6.
                var batterGold = MissionComponent.Instance.UpdateBatter();                
                TaskComponent.Instance.TaskComplate(TaskType.Task6, ItemComponent.Instance.GoldId, addGold + batterGold);
                PlayBatterAni(batterGold,batterPos);
                MissionComponent.Instance.AddGold(batterGold + addGold);
                // 动画
                var scalex = sellControl.transform.localScale.x;
                // Pops the dish to 1.5 times its scale for 0.07 s and back for 0.09 s. The
                // completion callbacks then relay the remaining dishes, recycle the served one
                // and, when the order is complete, show the checkmark.
                DTContorl.Scale(sellControl.transform, new Vector3(scalex * 1.5f, scalex * 1.5f, 1), 0.07f, () =>
                {
                    DTContorl.Scale(sellControl.transform, new Vector3(scalex, scalex, 1), 0.09f, () =>
                    {
                        UpdateFoodPos();
                        // 释放资源
                        ResMgr.Instance.RecycleObj(sellControl.gameObject);
                        if (returnNum == 2) {
                            ShowGouGou();
                        }
                    }, true);
                }, true);
                
                return returnNum;
            }
        }
        // 3 means sellControl was not in sellFood, for example when GetMatchFood never returned
        // it.
        return 3;
    }

    private void PlayBatterAni(int gold,Vector3 worldPos){
        // With no combo gold, only a sound plays and no tip is created.
        if (gold == 0) {
            SoundMgr.Instance.PlaySound(49);
            return;
        }
        var win = WindowMgr.Instance.GetWindow<FightWin>("FightWin");
        ResMgr.Instance.InstantiateAsync("BatterTip", tipObj => {
            if (tipObj == null){return;}
            // The load is asynchronous, so the window is checked again when it finishes; if
            // FightWin is hidden by then, the tip is recycled.
            if (!win.IsShow) {
                ResMgr.Instance.RecycleObj(tipObj);
                return;
            }
            tipObj.GetComponent<BatterTip>().Play(gold);
            tipObj.transform.localPosition = WindowMgr.Instance.WorldToUIPoints(worldPos,win.RectTransform);
        },win.SceneCache, false, true);
    }

    /// <summary>
    /// value is the remaining wait fraction. The bands use strict comparisons: with WaitTimeGear of
    /// 0.6 and 0.3, 0.7 is green, exactly 0.6 is yellow and 0.3 is red.
    /// </summary>
    public void UpdateTime(float value)
    {        
        tempSize.x = totalWidth * value;
        mask.localScale = tempSize;
        if (value > GlobalConfMgr.Instance.WaitTimeGear[0]) {
            curType = WaitType.Green;
        }else if(value > GlobalConfMgr.Instance.WaitTimeGear[1]) {
            curType = WaitType.Yellow;
        }else{
            curType = WaitType.Red;
        }

        if (curType != lastType) {
            switch (curType) {
                case WaitType.Green:
                    objGoodTip.SetActive(needGoodTip);
                    owner.PlayAni("idle");
                    UpdateColor();
                    break;
                // The yellow band changes the tip and colour but leaves the guest animation as it
                // was.
                case WaitType.Yellow:                    
                    objGoodTip.SetActive(false);                    
                    UpdateColor();
                    break;
                case WaitType.Red:
                    objGoodTip.SetActive(false);
                    owner.PlayAni("angry");
                    UpdateColor();
                    break;
            }
            lastType = curType;
        }
    }

    /// <summary>
    /// Recycles both the dishes still shown and those matched but not yet sold; the lists
    /// themselves are replaced on the next Init.
    /// </summary>
    public void Hide()
    {
        mask.localScale = oldSize;
        for (int i = 0; i < kitchenControls.Count; ++i)
        {
            ResMgr.Instance.RecycleObj(kitchenControls[i].gameObject);
        }
        for (int i = 0; i < sellFood.Count; ++i)
        {
            ResMgr.Instance.RecycleObj(sellFood[i].gameObject);
        }
        transform.gameObject.SetActive(false);
    }

    /// <summary>
    /// True only when the band is green at the time of the call.
    /// </summary>
    public bool HasGood(){
        return curType == WaitType.Green;
    }

    public bool IsWaitType(WaitType waitType){
        return curType == waitType;
    }

    private void UpdateColor()
    {
        objGreen.SetActive(curType == WaitType.Green);
        objYellow.SetActive(curType == WaitType.Yellow);
        objRed.SetActive(curType == WaitType.Red);
    }

    // 更新每个菜肴排列位置
    private void UpdateFoodPos()
    {
        // Positions are laid out for one, two or three dishes according to the current count, so
        // after each sale the remaining dishes shift into the smaller layout.
        int count = kitchenControls.Count;
        for (int i = 0; i < count; ++i)
        {
            switch (count)
            {
                case 3:
                    switch (i)
                    {
                        case 0:
                            tempPos.Set(-0.607f,0.426f);
                            break;
                        case 1:
                            tempPos.Set(0.607f,0.426f);
                            break;
                        case 2:
                            tempPos.Set(0f, -0.358f);
                            break;
                    }
                    break;
                case 2:
                    switch (i)
                    {
                        case 0:
                            tempPos.Set(-0.607f,0f);
                            break;
                        case 1:
                            tempPos.Set(0.607f,0f);
                            break;
                    }
                    break;
                case 1:
                    switch (i)
                    {
                        case 0:
                            tempPos.Set(0f,0f);
                            break;
                    }
                    break;
            }
            kitchenControls[i].transform.localPosition = tempPos;
        }
    }

    public void ShowGouGou()
    {
        // 展示勾勾
        endAttach.gameObject.SetActive(true);
    }

    // 勾勾动画播完后触发，需要客人离开
    public void OnGouGouEnd(AnimationEvent evt)
    {
        // Removing the listener keeps it from firing twice; Init adds it back when the ticket is
        // reused.
        endAttach.gameObject.SetActive(false);
        //把监听移除
        endAttach.RemoveEventBack(OnGouGouEnd);

        // Plot guests hide the ticket here and notify DialogComponent; other guests are sent away
        // through Leave.
        if (owner.guestType == GuestType.Plot){
            Hide();
            DialogComponent.Instance.OnFoodMakeEnd();
        }else{
            owner.Leave();
        }
    }
}
