/*
 * Drives the in-fight top bar, which shows a progress bar with three star markers, the target
 * count, a time or people limit, a BatterNum countdown ring, item icons and fail markers.
 * CacheComponent resolves the child objects by path once. AddListener subscribes to window
 * show/hide events and to the MissionComponent value changes, and OnHide removes those value
 * subscriptions again. OnShow reads the selected mission's config to lay out the bar, the tags and
 * the limit text. Update runs the countdown ring and cycles item icons. Tip copies that float over
 * the bar are pooled between the target-change callback and timers.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FightWin : WindowBase
{
    private Text txtBatter;
    private Image imgBatter;
    private Text txtLimt;
    private GameObject objLimtTime;
    private GameObject objLimtPep;
    private Image imgProgress;
    private GameObject objTagGold;
    private GameObject objTagFood;
    private GameObject objTagGood;
    private GameObject objTagChangTip;
    private GameObject objTagGoldChangTip;
    private GameObject objTagFoodChangTip;
    private GameObject objTagGoodChangTip;
    private GameObject objStar1;
    private GameObject objStar2;
    private GameObject objStar3;
    private Text txtGetNum;
    private GameObject objFailAngry;
    private GameObject objFailBad;
    private GameObject objFailAshcan;
    private Button btnPause;
    private Text txtItemNum;
    private GameObject objItem;
    private GameObject objFight;
    private Animation animation;
    private RectTransform proRect;
    private Image imgItem;
    private Transform BuHuiZhuHu_Prefab;
    private Transform KuaiSuShangCai_Prefab;
    private Transform LiKePengRen_Prefab;
    private Transform ShuangBeiJinBi_Prefab;
    public Transform SceneCache;
    private RectTransform rectTransform;
    /// <summary>
    /// Seconds left on the countdown ring. Update only advances it while it is positive, and
    /// UpdateBatterNum refills it from BatterTime.
    /// </summary>
    private float batterInterval;
    /// <summary>
    /// Seconds until the next item icon swap. Zero stops the rotation, which keeps a single or
    /// empty item selection static.
    /// </summary>
    private float itemsShowInterval;
    /// <summary>
    /// Index in CurSelectItems of the next icon to show. It starts at 1 because InitItemsShow
    /// already shows index 0, and it wraps to 0 after the last item.
    /// </summary>
    private int curItemShowIndex;
    private MissionConf missionConf;
    /// <summary>
    /// The tween for the counted number and, next line, the one for the bar fill. Each is killed
    /// before it is replaced, so a quick second change starts from the value currently on screen.
    /// </summary>
    private Tweener targetTweener1;
    private Tweener targetTweener2;
    /// <summary>
    /// A reused rotation for imgBatter. Only z changes: it is the fraction of time left times 360.
    /// </summary>
    private Vector3 eulerAngles = Vector3.zero;
    private Vector3 itemIconScale = new Vector3(0.6f, 0.6f, 0.6f);
    /// <summary>
    /// Idle copies of the change-tip template that are ready for reuse.
    /// </summary>
    private Queue<GameObject> tagTipPool = new Queue<GameObject>();
    /// <summary>
    /// Tip copies in flight, oldest first. Each timer returns the front entry to the pool, which
    /// matches start order because every tip waits the same targetChangeTime.
    /// </summary>
    private List<GameObject> tagTipList = new List<GameObject>();
    /// <summary>
    /// Seconds used both for the number and fill tweens and for how long a tip copy stays out of
    /// the pool.
    /// </summary>
    private float targetChangeTime = 0.75f;

    public override WinType winType
    {
        get
        {
            return WinType.Main;
        }
    }

    /// <summary>
    /// Looked up lazily on first use and then cached. InitItemPos uses it as the target space for
    /// world-to-UI conversion.
    /// </summary>
    public RectTransform RectTransform
    {
        get
        {
            if (rectTransform == null)
            {
                rectTransform = transform.GetComponent<RectTransform>();
            }
            return rectTransform;
        }
    }

    /// <summary>
    /// Every lookup uses a fixed hierarchy path, so renaming or moving a node in the prefab makes
    /// the matching lookup return null and the following call throw.
    /// </summary>
    protected override void CacheComponent()
    {
        base.CacheComponent();
        FitUi();
        txtBatter = transform.Find("objFight/txtBatter").GetComponent<Text>();
        imgBatter = transform.Find("objFight/imgBatter").GetComponent<Image>();
        txtLimt = transform.Find("objFight/txtLimt").GetComponent<Text>();
        objLimtTime = transform.Find("objFight/objLimtTime").gameObject;
        objLimtPep = transform.Find("objFight/objLimtPep").gameObject;
        imgProgress = transform.Find("objFight/imgProgress").GetComponent<Image>();
        imgProgress.fillAmount = 0;
        objTagGold = transform.Find("objFight/objTagGold").gameObject;
        objTagFood = transform.Find("objFight/objTagFood").gameObject;
        objTagGood = transform.Find("objFight/objTagGood").gameObject;
        // The template is hidden. PlayTargetTipAni clones it and positions the copies along the
        // bar.
        objTagChangTip = transform.Find("objFight/objTagChangeTip").gameObject;
        objTagChangTip.SetActive(false);

        objTagGoldChangTip = transform.Find("objFight/objTagChangeTip/objTagGold").gameObject;
        objTagFoodChangTip = transform.Find("objFight/objTagChangeTip/objTagFood").gameObject;
        objTagGoodChangTip = transform.Find("objFight/objTagChangeTip/objTagGood").gameObject;

        objStar1 = transform.Find("objFight/StarBg1/objStar1").gameObject;
        objStar2 = transform.Find("objFight/StarBg2/objStar2").gameObject;
        objStar3 = transform.Find("objFight/StarBg3/objStar3").gameObject;
        txtGetNum = transform.Find("objFight/txtGetNum").GetComponent<Text>();
        objFailAngry = transform.Find("objFight/Fail/objFailAngry").gameObject;
        objFailBad = transform.Find("objFight/Fail/objFailBad").gameObject;
        objFailAshcan = transform.Find("objFight/Fail/objFailAshcan").gameObject;
        btnPause = transform.Find("objFight/btnPause").GetComponent<Button>();
        btnPause.onClick.AddListener(OnClickPause);
        objItem = transform.Find("objItem").gameObject;
        txtItemNum = transform.Find("objItem/txtItemNum").GetComponent<Text>();
        imgItem = transform.Find("objFight/imgItem").GetComponent<Image>();
        BuHuiZhuHu_Prefab = transform.Find("objFight/imgItem/BuHuiZhuHu_Prefab");
        KuaiSuShangCai_Prefab = transform.Find("objFight/imgItem/KuaiSuShangCai_Prefab");
        LiKePengRen_Prefab = transform.Find("objFight/imgItem/LiKePengRen_Prefab");
        ShuangBeiJinBi_Prefab = transform.Find("objFight/imgItem/ShuangBeiJinBi_Prefab");
        // The whole top bar starts hidden and is revealed by ShowTop.
        objFight = transform.Find("objFight").gameObject;
        objFight.SetActive(false);
        SceneCache = transform.Find("sceneCache");

        // SetPercentPos measures positions against this rect's width and local x.
        proRect = imgProgress.GetComponent<RectTransform>();
        animation = transform.GetComponent<Animation>();
    }

    protected override void AddListener()
    {
        // Other windows send their name as the first data item. OnFightTargetShow and
        // OnFightTargetHide switch on that name.
        AddListen(EvtName.OnWinShow, OnFightTargetShow);
        AddListen(EvtName.OnWinHide, OnFightTargetHide);

        // These three subscriptions are paired with the RemoveChange calls in OnHide.
        Singleton<MissionComponent>.Instance.CurTargetNum.AddChange(OnTargetNumChanged, true);
        Singleton<MissionComponent>.Instance.CurLimitNum.AddChange(OnLimitNumChanged, true);
        Singleton<MissionComponent>.Instance.BatterNum.AddChange(UpdateBatterNum, true);
    }

    protected override void OnHide()
    {
        base.OnHide();
        Singleton<MissionComponent>.Instance.CurTargetNum.RemoveChange(OnTargetNumChanged);
        Singleton<MissionComponent>.Instance.CurLimitNum.RemoveChange(OnLimitNumChanged);
        Singleton<MissionComponent>.Instance.BatterNum.RemoveChange(UpdateBatterNum);


        // Only active children of sceneCache are handed back to ResMgr; inactive ones stay where
        // they are.
        int count = SceneCache.childCount;
        for(int i=0;i<count;i++)
        {
            GameObject child = SceneCache.GetChild(i).gameObject;
            if(child.activeSelf)
            {
                Singleton<ResMgr>.Instance.RecycleObj(child);
            }
        }
        // The tweens are killed so their callbacks stop writing to text and fill once the window
        // is hidden.
        if(targetTweener1!=null)
        {
            targetTweener1.Kill();
            targetTweener1 = null;
        }
        if (targetTweener2 != null)
        {
            targetTweener2.Kill();
            targetTweener2 = null;
        }
        // Both idle and in-flight tip copies are destroyed, so the pool starts empty on the next
        // show. A timer that fires later finds the list empty and does nothing.
        for(int i=tagTipPool.Count;i>0;i--)
        {
            Object.Destroy(tagTipPool.Dequeue());
        }
        for(int i=0;i< tagTipList.Count;i++)
        {
            Object.Destroy(tagTipList[i]);
        }
        tagTipList.Clear();
    }

    protected override void OnShow()
    {
        base.OnShow();
        // The fill is reset so the first target change tweens from zero.
        imgProgress.fillAmount = 0;
        int curChapter = Singleton<MissionComponent>.Instance.SelectChapter;
        int curMisson = Singleton<MissionComponent>.Instance.SelectMission;
        missionConf = Singleton<ChapterConfigHepler>.Instance.GetMission(curChapter, curMisson);

        // The pause button is hidden on missions 1001 and 1002 until that mission has been passed.
        bool showBack = true;
        if ((missionConf.id == 1001 && Singleton<MissionComponent>.Instance.HasPassSomeMission(1001) == false) ||
            (missionConf.id == 1002 && Singleton<MissionComponent>.Instance.HasPassSomeMission(1002) == false))
        {
            showBack = false;
        }
        btnPause.gameObject.SetActive(showBack);

        // A tag and its change-tip counterpart appear only when the matching target field in the
        // config is above zero.
        objTagFood.SetActive(missionConf.tFood > 0);
        objTagGold.SetActive(missionConf.tGold > 0);
        objTagGood.SetActive(missionConf.tGood > 0);

        objTagFoodChangTip.SetActive(missionConf.tFood > 0);
        objTagGoldChangTip.SetActive(missionConf.tGold > 0);
        objTagGoodChangTip.SetActive(missionConf.tGood > 0);

        // Stars are placed by moving their background parents along the bar. starpercent must have
        // at least three entries.
        Transform star1Tran = objStar1.transform.parent.transform;
        SetPercentPos(missionConf.starpercent[0],star1Tran);
        Transform star2Tran = objStar2.transform.parent.transform;
        SetPercentPos(missionConf.starpercent[1], star2Tran);
        Transform star3Tran = objStar3.transform.parent.transform;
        SetPercentPos(missionConf.starpercent[2], star3Tran);
        objFight.SetActive(false);
        objFailBad.SetActive(false);
        objFailAngry.SetActive(false);
        objFailAshcan.SetActive(false);

        objLimtTime.SetActive(false);
        objLimtPep.SetActive(false);

        // A time limit takes precedence over a people limit. When both are zero the text is
        // blanked and both limit icons stay hidden.
        if (missionConf.lTime > 0)
        {
            txtLimt.setText(missionConf.lTime);
            objLimtTime.SetActive(true);
        }
        else if(missionConf.lPeople>0)
        {
            txtLimt.setText(missionConf.lPeople);
            objLimtPep.SetActive(true);
        }
        else
        {
            txtLimt.setText(string.Empty);
        }

        InitItemPos();
        // This covers FightTargetWin already being visible when this window shows. The top bar is
        // then revealed here rather than through the OnWinShow event.
        FightTargetWin fightTargetWindow = Singleton<WindowMgr>.Instance.GetWindow<FightTargetWin>("FightTargetWin");
        if (fightTargetWindow != null && fightTargetWindow.IsShow)
        {
            ShowTop();
        }

        InitItemsShow();
    }

    /// <summary>
    /// Moves ptran to the point that is percent of the way along the bar, keeping ptran's own y.
    /// The left edge is taken as local x minus half the width, which is the true edge when the
    /// bar's pivot is centered. Example: a bar at x 0 with width 400 and percent 0.25 gives -200 +
    /// 100 = -100.
    /// </summary>
    void SetPercentPos(float percent,Transform ptran)
    {
        float width = proRect.rect.width;
        float x = proRect.localPosition.x - width * 0.5f;
        Vector3 pos = new Vector3();
        pos.Set(x + width * percent, ptran.localPosition.y, 0);
        ptran.localPosition = pos;
    }

    /// <summary>
    /// The click is ignored while a FightScene exists but is not fighting. If the current scene is
    /// not a FightScene, the pause still goes ahead.
    /// </summary>
    void OnClickPause()
    {
        FightScene fightScene = Singleton<SceneMgr>.Instance.GetCurScene() as FightScene;
        if (fightScene != null && fightScene.Fighting == false)
        {
            return;
        }
        Singleton<MissionComponent>.Instance.Pause();
        Singleton<WindowMgr>.Instance.OpenWin("PauseWin");
    }

    /// <summary>
    /// Each change restarts the countdown at the full BatterTime and resets the ring to empty with
    /// no rotation. Update fills the ring from the remaining fraction on the next frame.
    /// </summary>
    void UpdateBatterNum(int oldValue, int newValue)
    {
        txtBatter.setText(newValue);
        imgBatter.fillAmount = 0;
        eulerAngles = Vector3.zero;
        imgBatter.transform.eulerAngles= eulerAngles;
        batterInterval = Singleton<MissionComponent>.Instance.BatterTime;
    }
    void OnLimitNumChanged(int oldValue, int newValue)
    {
        txtLimt.setText(newValue);
    }

    /// <summary>
    /// RefreshStarNum supplies the completion fraction that becomes the bar target. The count
    /// tweens from the number currently displayed, or from 0 if that text does not parse, up to
    /// newValue.
    /// </summary>
    void OnTargetNumChanged(int oldValue, int newValue)
    {
        float per = Singleton<MissionComponent>.Instance.RefreshStarNum();
        PlayTargetTipAni(per);
        int curNum = 0;
        int.TryParse(txtGetNum.text, out curNum);
        if (targetTweener1 != null)
        {
            targetTweener1.Kill();
            targetTweener1 = null;
        }
        targetTweener1 = DTContorl.DoToValue(curNum, newValue, targetChangeTime, (int value) =>
        {
            txtGetNum.setText(value);
        });

        if (targetTweener2 != null)
        {
            targetTweener2.Kill();
            targetTweener2 = null;
        }
        // Each star follows the animated fill, so it lights as the bar passes its threshold and
        // goes dark again if the value falls below it.
        targetTweener2 = DTContorl.DoToValue(imgProgress.fillAmount, per, targetChangeTime, (float value) =>
        {
            imgProgress.fillAmount = value;
            objStar1.SetActive(value >= missionConf.starpercent[0]);
            objStar2.SetActive(value >= missionConf.starpercent[1]);
            objStar3.SetActive(value >= missionConf.starpercent[2]);
        });
    }


    /// <summary>
    /// Shows a floating tip at the new progress point, and none when percent is 0. A copy is taken
    /// from the pool or cloned from the template.
    /// </summary>
    void PlayTargetTipAni(float percent)
    {
        if (percent == 0)
        {
            return;
        }
        GameObject child = null;
        if (tagTipPool.Count > 0)
        {
            child=tagTipPool.Dequeue();
        }
        else
        {
            // The clone is parented under objFight and keeps its world position, then
            // SetPercentPos overwrites its local position.
            child= GameObject.Instantiate(objTagChangTip, objFight.transform, true);
        }
        SetPercentPos(percent,child.transform);
        // Turning the copy off and then on re-triggers its enable, even for a pooled copy that is
        // still active.
        child.SetActive(false);
        child.SetActive(true);
        tagTipList.Add(child);
        // After targetChangeTime the oldest tip goes back to the pool. It is not deactivated, only
        // made available to be repositioned.
        SingletonMono<TimerMgr>.Instance.AddTimer(targetChangeTime, () =>
        {
            if (tagTipList.Count > 0)
            {
                tagTipPool.Enqueue(tagTipList[0]);
                tagTipList.RemoveAt(0);
            }
        });
    }


    /// <summary>
    /// Example: with BatterTime 5 and 2.5 seconds left, the fill is 0.5 and the z rotation is 180.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if(batterInterval>0)
        {
            batterInterval -= Time.deltaTime;
            imgBatter.fillAmount = batterInterval / Singleton<MissionComponent>.Instance.BatterTime;
            eulerAngles.z = (batterInterval / Singleton<MissionComponent>.Instance.BatterTime) * 360;
            imgBatter.transform.eulerAngles = eulerAngles;
            // RestBatterNum runs once, on the frame the countdown crosses zero. After that
            // batterInterval is no longer positive, so the block stops running.
            if (batterInterval <= 0)
            {
                Singleton<MissionComponent>.Instance.RestBatterNum();
            }
        }
        LoopShowItems();
    }

    /// <summary>
    /// Checks Angry first, then Ashcan, and falls back to Bad even if Bad is hidden. ReLiveWin uses
    /// the result to place its second highlight hole.
    /// </summary>
    public Vector3 GetFailPos()
    {
        if(objFailAngry.activeSelf)
        {
            return objFailAngry.transform.position;
        }
        else if(objFailAshcan.activeSelf)
        {
            return objFailAshcan.transform.position;
        }
        else
        {
            return objFailBad.transform.position;
        }
    }

    /// <summary>
    /// Places the item counter over the "num" child of the scene object WanNengCai by converting
    /// its world position into this window's space. If that object is absent, the counter is
    /// hidden.
    /// </summary>
    void InitItemPos()
    {
        GameObject wanNengCai = GameObject.Find("WanNengCai");
        if (wanNengCai != null)
        {
            Transform numTrans = wanNengCai.transform.Find("num");
            objItem.transform.localPosition = Singleton<WindowMgr>.Instance.WorldToUIPoints(numTrans.position, RectTransform);
            UpdateItemCount();
        }
        else
        {
            objItem.SetActive(false);
        }
    }

    /// <summary>
    /// Hiding skips the count refresh. Showing defers to UpdateItemCount, which can still hide the
    /// counter again.
    /// </summary>
    public void UpdateItemShowForCamer(bool active)
    {
        objItem.SetActive(active);
        if(active)
        {
            UpdateItemCount();
        }
    }

    /// <summary>
    /// The counter is visible only when item 1 is unlocked and more than 3 are held, but its text
    /// updates either way.
    /// </summary>
    public void UpdateItemCount()
    {
        if (objItem != null)
        {
            int itemnum = Singleton<ItemComponent>.Instance.GetItemNum(1);
            bool hasShowItem = Singleton<ItemComponent>.Instance.ItemHasUnLock(1);
            objItem.SetActive(hasShowItem && itemnum>3);
            txtItemNum.setText(itemnum);
        }
    }

    /// <summary>
    /// A FightTargetWin name reveals the top bar, a FightEndWin name hides it, and any other name
    /// is ignored.
    /// </summary>
    public void OnFightTargetShow(params object[] datas)
    {
        string win = datas[0].ToString();
        if (win == "FightTargetWin")
        {
            ShowTop();
        }
        else if (win == "FightEndWin")
        {
            HideTop();
        }
    }

    void ShowTop()
    {
        objFight.SetActive(true);
        animation.Play("TopShow");
    }

    void HideTop()
    {
        objFight.SetActive(false);
        animation.Play("TopHide");
    }

    /// <summary>
    /// When FightTargetWin closes, each fail marker is shown only if the mission config includes
    /// its fail type.
    /// </summary>
    public void OnFightTargetHide(params object[] datas)
    {
        string win = datas[0].ToString();
        if (win == "FightTargetWin")
        {
            objFailBad.SetActive(missionConf.HasType(FailType.Bad));
            objFailAngry.SetActive(missionConf.HasType(FailType.Angry));
            objFailAshcan.SetActive(missionConf.HasType(FailType.Ashcan));
        }
    }

    /// <summary>
    /// The first selected item is shown at once. With two or more items a 2-second rotation starts
    /// at index 1; with none the icon is hidden.
    /// </summary>
    void InitItemsShow()
    {
        List<int> items = Singleton<MissionComponent>.Instance.CurSelectItems;
        int count= items.Count;
        imgItem.gameObject.SetActive(count>0);
        if (count>0)
        {
            ItemConf item1 = Singleton<ItemConfMgr>.Instance.GetModel(items[0]);
            SetItemIcon(item1.icon);
            if (count == 1)
            {
                itemsShowInterval = 0;
            }
            else
            {
                itemsShowInterval = 2;
            }
            curItemShowIndex = 1;
        }
        else
        {
            itemsShowInterval = 0;
        }
    }

    /// <summary>
    /// Example with three items: index 1 shows 2 seconds after start, then 2, then the index wraps
    /// to 0, each 2 seconds apart.
    /// </summary>
    void LoopShowItems()
    {
        if (itemsShowInterval > 0)
        {
            itemsShowInterval -= Time.deltaTime;
            if (itemsShowInterval <= 0)
            {
                List<int> items = Singleton<MissionComponent>.Instance.CurSelectItems;
                ItemConf item = Singleton<ItemConfMgr>.Instance.GetModel(items[curItemShowIndex]);
                SetItemIcon(item.icon);
                curItemShowIndex++;
                curItemShowIndex = curItemShowIndex == items.Count? 0 : curItemShowIndex;
                itemsShowInterval = 2;
            }
        }
    }

    public void ShowTalk()
    {

    }

    void SetItemIcon(string name)
    {
        // Names containing "_Prefab" load as a child object in place of the sprite, which is
        // hidden. Old children are recycled first so icons do not stack.
        if(name.Contains("_Prefab"))
        {
            int count = imgItem.transform.childCount;
            for(int i=0;i<count;i++)
            {
                Singleton<ResMgr>.Instance.RecycleObj(imgItem.transform.GetChild(i).gameObject);
            }
            // The spawned icon is parented under imgItem, then centered and scaled to
            // itemIconScale once loading completes.
            Singleton<ResMgr>.Instance.InstantiateAsync(name, (GameObject obj) =>
            {
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = itemIconScale;
            }, imgItem.transform, false, true);
            imgItem.enabled = false;
        }
        else
        {
            imgItem.enabled = true;
            imgItem.setSprite(name, () =>
            {
                imgItem.SetNativeSize();
            });
            // The sprite path also recycles any prefab children, so only the sprite remains
            // visible.
            int count = imgItem.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                Singleton<ResMgr>.Instance.RecycleObj(imgItem.transform.GetChild(i).gameObject);
            }
        }
    }
}
