/*
 * Drives the end-of-level popup, which shows either a win screen (stars, gold, combo reward,
 * optional ad doubling) or a fail screen (mission targets, upgrade and replay) based on the data
 * passed when it opens. On a win, handlers hooked to animation events on the win panel reveal
 * newly earned stars and start the gold and combo count-up tweens, which all share one tweener
 * field. Leaving through Next or Close may first play a chapter star-progress animation and a gift
 * chest; that chain ends by opening TipWin, and its hide event triggers the exit. Every exit path
 * goes through Eixt, which loads the main scene and hands it the exit type and the level result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.UI;
using DG.Tweening;

//关卡胜利界面
public class FightEndWin : WindowBase
{
    GameObject objFail;

    Text txtFailGold;

    Button btnUp;

    Button btnRePlay;

    GameObject objWin;

    GameObject objGold;

    Text txtWinGot;

    Text txtWinGold;

    Button btnNext;

    Button btnDouble;

    /// <summary>
    /// Shown for the stars earned in this run, regardless of earlier best.
    /// </summary>
    GameObject objStar1;
    GameObject objStar2;
    GameObject objStar3;

    Text txtMission;

    MissionTargets targets;

    Button btnClose;//右上角的关闭

    MissionConf conf;

    Text txtLjReward;

    Animation txtLjRewardAni;

    Image imgMultiply;

    Text txtLjNum;

    Image imgNewRecord;

    GameObject littleStart;

    GameObject objFaileTitle;

    ClipEventAttach clipEventAttach;

    /// <summary>
    /// "Got" markers, shown only for stars earned for the first time in this run.
    /// </summary>
    GameObject objGot1;
    GameObject objGot2;
    GameObject objGot3;

    Animation ani; 

    GameObject objDoubleAni;

    Animation doubleItemAni;

    ClipEventAttach clipEventAttachDouble;

    /// <summary>
    /// Total gold of the win (CurGold), combo gold included; the ad reward adds this same amount
    /// again.
    /// </summary>
    int rewardGold;

    int rewardGot;

    FightEndWinBatter batter;

    /// <summary>
    /// Shared gold-label tween; each new gold count-up kills the running one first so only one
    /// tween writes txtWinGold.
    /// </summary>
    Tweener tweener;

    /// <summary>
    /// Next button positions: defaultPosition leaves room for the double button, centerPosition is
    /// used when that button is hidden.
    /// </summary>
    Vector3 centerPosition;
    Vector3 defaultPosition;

    /// <summary>
    /// winDatas[0]: true for a win, false for a failure.
    /// </summary>
    bool result;

    Image starGress;

    Text txtStar;

    GameObject objChapterGift;
    Animation aniChapterGift;

    //触发礼包出现的动画
    GameObject objLjReward;
    ClipEventAttach clipEventAttachLjReward;

    /// <summary>
    /// Set once the ad doubling has been granted, so the combo count-up does not overwrite the
    /// doubled gold label.
    /// </summary>
    bool isClickDoubleBtn;

    /// <summary>
    /// Chapter star totals after and before this run, and the gift threshold lastTotalStar is
    /// measured against; filled by ShowChapterGift.
    /// </summary>
    int curTotalStar;
    int lastTotalStar;
    int lGiftStar;
    /// <summary>
    /// Finds every child by fixed path under animObj, so renaming a node in the prefab breaks this
    /// lookup; button listeners and animation-event callbacks are hooked here once.
    /// </summary>
    protected override void CacheComponent()
    {
        base.CacheComponent();
        objFail = transform.Find("animObj/objFail").gameObject;
        txtFailGold = transform.Find("animObj/objFail/txtFailGold").GetComponent<Text>();
        btnUp = transform.Find("animObj/objFail/btnUp").GetComponent<Button>();
        btnUp.onClick.AddListener(OnClickUp);
        btnRePlay = transform.Find("animObj/objFail/btnRePlay").GetComponent<Button>();
        btnRePlay.onClick.AddListener(OnClickRePlay);

        objWin = transform.Find("animObj/objWin").gameObject;
        objGold = transform.Find("animObj/objWin/objGotAndGold/objGot").gameObject;
        txtWinGot = transform.Find("animObj/objWin/objGotAndGold/objGot/txtWinGot").GetComponent<Text>();
        txtWinGold = transform.Find("animObj/objWin/objGotAndGold/objGold/txtWinGold").GetComponent<Text>();
        btnNext = transform.Find("animObj/objWin/btnNext").GetComponent<Button>();
        btnNext.onClick.AddListener(OnClickNext);
        btnDouble = transform.Find("animObj/objWin/btnDouble").GetComponent<Button>();
        btnDouble.onClick.AddListener(OnClickDouble);

        objStar1 = transform.Find("animObj/objWin/objStar1").gameObject;
        objStar2 = transform.Find("animObj/objWin/objStar2").gameObject;
        objStar3 = transform.Find("animObj/objWin/objStar3").gameObject;

        txtMission = transform.Find("animObj/txtMission").GetComponent<Text>();

        targets = transform.Find("animObj/objFail/objMissionTag").GetComponent<MissionTargets>();

        btnClose = transform.Find("animObj/btnClose").GetComponent<Button>();
        btnClose.onClick.AddListener(OnClickClose);

        txtLjReward = transform.Find("animObj/objWin/objLjReward/txtLjReward").GetComponent<Text>();
        objLjReward = transform.Find("animObj/objWin/objLjReward").gameObject;
        txtLjRewardAni = objLjReward.GetComponent<Animation>();

        imgMultiply = transform.Find("animObj/objWin/objMaxLianJi/imgMultiply").GetComponent<Image>();
        txtLjNum = transform.Find("animObj/objWin/objMaxLianJi/txtLjNum").GetComponent<Text>();

        imgNewRecord = transform.Find("animObj/objWin/imgNewRecord").GetComponent<Image>();

        littleStart = transform.Find("animObj/objWin/littleStart").gameObject;

        ani = transform.Find("animObj/objWin").GetComponent<Animation>();
        objGot1 = transform.Find("animObj/objWin/getGot/objGot1").gameObject;
        objGot2 = transform.Find("animObj/objWin/getGot/objGot2").gameObject;
        objGot3 = transform.Find("animObj/objWin/getGot/objGot3").gameObject;
        objFaileTitle = transform.Find("animObj/objFail/objFaileTitle").gameObject;

        batter = transform.GetComponent<FightEndWinBatter>();

        // Read from the prefab layout before UpdateWinData moves the button, so this must run
        // before any show.
        defaultPosition = new Vector3(btnNext.transform.localPosition.x, btnNext.transform.localPosition.y, btnNext.transform.localPosition.z);
        centerPosition = new Vector3(0f,btnNext.transform.localPosition.y, btnNext.transform.localPosition.z);

        clipEventAttach = objWin.GetComponent<ClipEventAttach>();
        // These handlers drive the star reveal sequence of the win panel's animation: stars 1 to
        // 3, then the record animation.
        clipEventAttach.SetEventBack(StarArrived1);
        clipEventAttach.SetEventBack(StarArrived2);
        clipEventAttach.SetEventBack(StarArrived3);
        clipEventAttach.SetEventBack(StarArrivedOver);
        objDoubleAni = transform.Find("animObj/objWin/objDoubleAni").gameObject;
        clipEventAttachDouble = objDoubleAni.GetComponent<ClipEventAttach>();
        doubleItemAni = objDoubleAni.GetComponent<Animation>();
        clipEventAttachDouble.SetEventBack(DoubleItemAnimation);

        clipEventAttachLjReward = objLjReward.GetComponent<ClipEventAttach>();
        clipEventAttachLjReward.SetEventBack(LjRewardAnimation);

        // The chapter gift panel sits outside animObj, so it stays visible when ShowChapterGift
        // hides animObj.
        starGress = transform.Find("objChapterGift/imgProgress").GetComponent<Image>();
        txtStar = transform.Find("objChapterGift/txtStar").GetComponent<Text>();
        objChapterGift = transform.Find("objChapterGift").gameObject;
        objChapterGift.SetActive(false);

        aniChapterGift = objChapterGift.GetComponent<Animation>();

        objChapterGift.GetComponent<ClipEventAttach>().SetEventBack(OnChapterGiftAni);


    }

    /// <summary>
    /// OnWinHide listens for any window closing, to notice when the gift TipWin is dismissed.
    /// </summary>
    protected override void AddListener()
    {
        AddListen(EvtName.OnWinHide, OnWinHide);
    }

    public override WinType winType =>WinType.Pop;

    protected override void OnShow()
    {
        base.OnShow();
        // ShowChapterGift deactivates animObj, so it is re-enabled on every show.
        objWin.transform.parent.gameObject.SetActive(true);//防止以前闪烁动画没有结束
        objChapterGift.SetActive(false);
        littleStart.gameObject.SetActive(false);
        // winDatas layout used here: [0] result bool, [1] got reward count, [2] star count held
        // before this run.
        result = (bool)winDatas[0];
        conf = Singleton<MissionComponent>.Instance.GetCurMissionConf();
        UIExp.setText(txtMission, Singleton<MissionComponent>.Instance.GetMissionName());
        rewardGold = 0;
        rewardGot = 0;
        if (result)
        {
            UpdateWinData();
        }
        else
        {
            UpdateFailData();
        }

        // On a failed first tutorial mission not yet passed, guide 53 points the player at
        // retrying.
        if (!result && (conf.id == 1001 || conf.id == 1002))
        {
            if (!Singleton<MissionComponent>.Instance.HasPassSomeMission(conf.id))
            {
                Singleton<GuideComponent>.Instance.Show(53, false);
            }
        }
    }

    /// <summary>
    /// Resets the win panel for a fresh show; reward values are read from MissionComponent after
    /// the fight.
    /// </summary>
    void UpdateWinData()
    {
        isClickDoubleBtn = false;
        objFail.SetActive(false);
        objWin.SetActive(true);
        objFaileTitle.SetActive(false);
        txtMission.gameObject.SetActive(true);
        btnDouble.gameObject.SetActive(true);
        //星级
        int starnum = Singleton<MissionComponent>.Instance.CurStarNum;
        // For example 2 stars turn on objStar1 and objStar2 and leave objStar3 off.
        objStar1.SetActive(starnum >= 1);
        objStar2.SetActive(starnum >= 2);
        objStar3.SetActive(starnum >= 3);

        objGot1.SetActive(false);
        objGot2.SetActive(false);
        objGot3.SetActive(false);
        // winDatas[1] is cast to int, so the caller must pass a boxed int here.
        rewardGot = (int)winDatas[1];
        objGold.gameObject.SetActive((int)winDatas[1] > 0);
        UIExp.setText(txtWinGot, rewardGot);

        rewardGold = Singleton<MissionComponent>.Instance.CurGold;

        // The gold label starts without the combo gold; LjRewardAnimation later counts it up to
        // the full rewardGold.
        UIExp.setText(txtWinGold, rewardGold - Singleton<MissionComponent>.Instance.BatterGold);
        //连击

        txtLjReward.text = Singleton<MissionComponent>.Instance.BatterGold.ToString();
        txtLjNum.text = Singleton<MissionComponent>.Instance.MaxBatterNum.ToString();
        // The style cycles with the combo count: 7 gives index 1, so both lists need at least 3
        // entries.
        txtLjNum.font = batter.fonts[Singleton<MissionComponent>.Instance.MaxBatterNum % 3];
        imgMultiply.sprite = batter.multiplybgs[Singleton<MissionComponent>.Instance.MaxBatterNum % 3];

        btnNext.transform.localPosition = new Vector3(-200f, btnNext.transform.localPosition.y, btnNext.transform.localPosition.z);
        objLjReward.gameObject.SetActive(false);
        imgNewRecord.gameObject.SetActive(false);
        objDoubleAni.gameObject.SetActive(false);
        littleStart.gameObject.SetActive(true);
        // When the double item was used, its animation plays; its event calls DoubleItemAnimation.
        if (Singleton<MissionComponent>.Instance.HasSelectItem(ItemType.DoubleItem))
        {
            objDoubleAni.gameObject.SetActive(true);
            doubleItemAni.Play("DaoublitemAni");
        }
        // The ad double button appears only for levels not on the no-double list and when
        // MissionComponent allows an ad for this gold amount; otherwise Next is centered.
        if (!Singleton<GlobalConfMgr>.Instance.GetNoDoubleLevel().Contains(Singleton<MissionComponent>.Instance.SelectMission)
            && Singleton<MissionComponent>.Instance.LookAdDouble(rewardGold))
        {
            btnNext.transform.localPosition = defaultPosition;
            btnDouble.gameObject.SetActive(true);
        }
        else
        {
            btnNext.transform.localPosition = centerPosition;
            btnDouble.gameObject.SetActive(false);
        }
    }

    void OnBatterAni()
    {
        // A running gold count tween is stopped when the combo count-up follows, so two tweens
        // never write the gold label at once; with no combo gold it runs on to its end.
        if (tweener != null && Singleton<MissionComponent>.Instance.BatterGold > 0)
        {
            tweener.Kill(false);
        }
        if (Singleton<MissionComponent>.Instance.BatterGold <= 0)
        {
            objLjReward.gameObject.SetActive(false);
            return;
        }
        objLjReward.gameObject.SetActive(true);
        txtLjRewardAni.Play("txtBatterReward");
    }

    /// <summary>
    /// The fail panel shows the mission targets and the gold collected before losing.
    /// </summary>
    void UpdateFailData()
    {
        objFail.SetActive(true);
        objWin.SetActive(false);
        objFaileTitle.SetActive(true);
        txtMission.gameObject.SetActive(false);
        targets.SetData(conf, "FightEndWin");
        UIExp.setText(txtFailGold, Singleton<MissionComponent>.Instance.CurGold);
    }
    void OnClickUp()
    {
        var win = Singleton<WindowMgr>.Instance.OpenWin("UpGradeWin");
        win.SetHideBackWin(winName);
    }

    /// <summary>
    /// Sound 9 is stopped before leaving, as in the fail-screen close path.
    /// </summary>
    void OnClickRePlay()
    {
        SingletonMono<SoundMgr>.Instance.StopSoundById(9);

        // Unpassed tutorial missions restart straight into a new fight in chapter 1 instead of
        // returning to the main scene.
        if (conf.id == 1001 || conf.id == 1002)
        {
            if (!Singleton<MissionComponent>.Instance.HasPassSomeMission(conf.id))
            {
                DufaltHide(false);
                Singleton<MissionComponent>.Instance.OnSelectChapter(1, false);
                Singleton<MissionComponent>.Instance.OnSelectMission(conf.id, false);
                Singleton<MissionComponent>.Instance.StartFight();
                return;
            }
        }
        Eixt(2);
    }
    /// <summary>
    /// Exit reason passed to MainScene.ComeFormFight: 1 Next, 2 replay, 3 close; kept in a field
    /// because the gift chain exits later.
    /// </summary>
    int exitType;
    /// <summary>
    /// Exits at once unless the chapter gift animation takes over, which exits when it finishes.
    /// </summary>
    void OnClickNext()
    {
        exitType = 1;
        if (!ShowChapterGift())
        {
            Eixt(exitType);
        }
    }

    /// <summary>
    /// A failed level has no new stars, so it leaves directly; a won level may first show the
    /// chapter gift.
    /// </summary>
    void OnClickClose()
    {
        exitType = 3;
        if (!result)
        {
            SingletonMono<SoundMgr>.Instance.StopSoundById(9);
            Eixt(exitType);
        }
        else
        {
            if (!ShowChapterGift())
            {
                Eixt(exitType);
            }
        }
    }

    /// <summary>
    /// The callback is set after EnterScene and reads the current scene as MainScene when it runs.
    /// </summary>
    void Eixt(int et)
    {
        DufaltHide(false);
        Singleton<SceneMgr>.Instance.EnterScene("MainScene");
        Singleton<SceneMgr>.Instance.SetEnterCallBack(() => { (Singleton<SceneMgr>.Instance.GetCurScene() as MainScene).ComeFormFight(et,result); });
    }

    void OnClickDouble()
    {
        SingletonMono<AdManager>.Instance.ShowRewardAd(OnReward);
    }

    /// <summary>
    /// rewarded is the ad outcome, not the level outcome.
    /// </summary>
    void OnReward(bool rewarded)
    {
        if (rewarded)
        {
            Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task8, 1, 1);
            // With zero gold, the ad still counts for Task8 and hides the button, but grants
            // nothing.
            if (rewardGold > 0)
            {
                isClickDoubleBtn = true;
                Singleton<ItemComponent>.Instance.AddMoney(Singleton<ItemComponent>.Instance.GoldId, rewardGold, true);
                Singleton<TaskComponent>.Instance.TaskComplate(TaskType.Task6, Singleton<ItemComponent>.Instance.GoldId, rewardGold);
                if (tweener != null)
                {
                    tweener.Kill(false);
                }
                // Counts the label from rewardGold to twice that, e.g. 130 to 260, matching the
                // extra 130 just added.
                tweener = DOTween.To((value) =>
                {
                    int gold = (int)(Math.Floor(value));
                    txtWinGold.text = gold.ToString();
                },rewardGold,rewardGold*2,1f).SetEase(Ease.Linear);
            }

            btnDouble.gameObject.SetActive(false);
            btnNext.transform.localPosition = centerPosition;
        }
    }

    /// <summary>
    /// Each star handler marks a star as newly earned when the earlier best is below it and this
    /// run reached it; e.g. earlier 1 and now 3 marks stars 2 and 3.
    /// </summary>
    void StarArrived1(AnimationEvent evt)
    {
        int starNum = Singleton<MissionComponent>.Instance.CurStarNum;
        if ((int)winDatas[2] < 1 && starNum >= 1)
        {
            objGot1.SetActive(true);
            SingletonMono<SoundMgr>.Instance.PlaySound(45);
        }
        else
        {
            objGot1.SetActive(false);
        }
        // The combo reward presentation starts together with the first star.
        OnBatterAni();
    }

    void StarArrived2(AnimationEvent evt)
    {
        int starNum = Singleton<MissionComponent>.Instance.CurStarNum;
        if ((int)winDatas[2] < 2 && starNum >= 2)
        {
            objGot2.SetActive(true);
            SingletonMono<SoundMgr>.Instance.PlaySound(45);
        }
        else
        {
            objGot2.SetActive(false);
        }
    }

    void StarArrived3(AnimationEvent evt)
    {
        int starNum = Singleton<MissionComponent>.Instance.CurStarNum;
        if ((int)winDatas[2] < 3 && starNum >= 3)
        {
            objGot3.SetActive(true);
            SingletonMono<SoundMgr>.Instance.PlaySound(45);
        }
        else
        {
            objGot3.SetActive(false);
        }
        // Whether the combo beat the saved record is decided here, at the third star, and drives
        // the new-record badge.
        if (Singleton<MissionComponent>.Instance.UpdateBatterRecord())
        {
            imgNewRecord.gameObject.SetActive(true);
        }
        else
        {
            imgNewRecord.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays after the star sequence finishes.
    /// </summary>
    void StarArrivedOver(AnimationEvent evt)
    {
        ani.Play("recordAni");
    }

    /// <summary>
    /// Runs from the double item animation's event and counts the non-combo gold up from half.
    /// </summary>
    void DoubleItemAnimation(AnimationEvent evt)
    {
        // Treats the non-combo gold as already doubled by the item: rewardGold 130 with BatterGold
        // 30 gives 50, counted from 50 to 100.
        int lastGold = (rewardGold - Singleton<MissionComponent>.Instance.BatterGold) / 2;
        if (tweener != null)
        {
            tweener.Kill(false);
        }
        tweener = DOTween.To((value) =>
        {
            int gold = (int)(Math.Floor(value));
            txtWinGold.text = gold.ToString();
        }, lastGold, lastGold * 2, 1.5f).SetEase(Ease.Linear);
        // After the doubling count-up, the combo reward presentation starts.
        tweener.onComplete = () =>
        {
            tweener.Kill(false);
            OnBatterAni();
        };
    }

    /// <summary>
    /// Event from the combo reward animation; moves the combo gold into the gold label.
    /// </summary>
    void LjRewardAnimation(AnimationEvent evt)
    {
        // Skipped after the ad doubling so the doubled figure stays on the label.
        if (Singleton<MissionComponent>.Instance.BatterGold > 0 && !isClickDoubleBtn)
        {
            if(tweener!=null)
            {
                tweener.Kill(false);
            }
            tweener = DOTween.To((value) =>
            {
                int gold = (int)(Math.Floor(value));
                txtWinGold.text = gold.ToString();
            }, rewardGold - Singleton<MissionComponent>.Instance.BatterGold, rewardGold, 1.5f).SetEase(Ease.Linear);
            // Counts the combo label down as the gold label counts up, e.g. 30 to 0 while the gold
            // goes 100 to 130; this tween is not stored in the shared field.
            Tweener tr = DOTween.To((value) =>
            {
                int gold = (int)(Math.Floor(value));
                txtLjReward.text = gold.ToString();
            }, Singleton<MissionComponent>.Instance.BatterGold, 0, 1.5f).SetEase(Ease.Linear);
            tr.onComplete = () => {
                tr.Kill(false);
            };
        }
        else
        {
            txtLjReward.text = 0.ToString();
        }
    }

    /// <summary>
    /// Returns true and starts the chapter progress animation only when this run raised the
    /// mission's stars; the caller must then wait for the gift chain to exit.
    /// </summary>
    bool ShowChapterGift()
    {
        int starNum = Singleton<MissionComponent>.Instance.CurStarNum;
        int lastStarNum = (int)winDatas[2];
        if (lastStarNum < starNum)
        {
            curTotalStar = Singleton<MissionComponent>.Instance.GetChapterStarNum(Singleton<MissionComponent>.Instance.SelectChapter);
            ChapterConf chapter = Singleton<MissionComponent>.Instance.GetCurChapterConf();

            // Chapter total before this run: cur 10, now 3 stars, earlier 1 gives 8.
            lastTotalStar = curTotalStar - starNum + lastStarNum;
            lGiftStar = chapter.GetGiftStar(lastTotalStar);

            UIExp.setText(txtStar, string.Format("{0}/{1}", lastTotalStar, lGiftStar));
            // With 8 stars and a threshold of 10 the text reads 8/10 and the bar is 0.8 full.
            starGress.fillAmount = 1.0f * lastTotalStar / lGiftStar;

            objChapterGift.SetActive(true);
            aniChapterGift.Play("showProgress");

            SingletonMono<SoundMgr>.Instance.StopAllAudio();
            SingletonMono<SoundMgr>.Instance.PlaySound(99);
            // Hides the whole win/fail panel so only the gift progress remains on screen.
            this.objWin.transform.parent.gameObject.SetActive(false);
            return true;
        }
        return false;
    }



    /// <summary>
    /// Animation events on the gift panel pass 1 when the progress bar has appeared and 2 when the
    /// chest move ends; other values are ignored.
    /// </summary>
    void OnChapterGiftAni(AnimationEvent evt)
    {
        switch (evt.intParameter)
        {
            case 1: OnProgressShowEnd(); break;
            case 2: OnGiftAniEnd(); break;
        }
    }

    //进度动画结束
    void OnProgressShowEnd()
    {
        // Counts from the old to the new chapter total over 1.5 seconds, updating text and bar
        // each step.
        DTContorl.DoToValue(lastTotalStar, curTotalStar, 1.5f, (value) =>
        {
            UIExp.setText(txtStar, string.Format("{0}/{1}", value, lGiftStar));
            starGress.fillAmount = 1.0f * value / lGiftStar;
        }, null).onComplete = OnStarChangend;
    }

    //进度变化
    void OnStarChangend()
    {
        // The chest is awarded only when this run crossed the threshold, e.g. 8 to 10 with
        // threshold 10; otherwise the window exits after one second.
        if (curTotalStar >= lGiftStar && lastTotalStar < lGiftStar)
        {
            //宝箱移动
            aniChapterGift.Play("giftMove");
        }
        else
        {
            SingletonMono<TimerMgr>.Instance.AddTimer(1f, () => { Eixt(exitType); });
        }
    }

    /// <summary>
    /// Builds the reward list from the gift pack of the crossed threshold and shows it in TipWin;
    /// closing TipWin exits via OnWinHide.
    /// </summary>
    void OnGiftAniEnd()
    {
        List<TipWinData> list = new List<TipWinData>();
        ChapterConf chapter = Singleton<MissionComponent>.Instance.GetCurChapterConf();
        // Pack items are paired by index from itemid and num, so both arrays must be the same
        // length.
        GiftPackConf packconf = Singleton<GiftPackConfMgr>.Instance.GetModel(chapter.gifts[lGiftStar]);
        for (int i = 0; i < packconf.itemid.Length; i++)
        {
            TipWinData data = new TipWinData();

            data.itemId = packconf.itemid[i];
            data.num = packconf.num[i];

            list.Add(data);
        }
        SingletonMono<SoundMgr>.Instance.PlaySound(48);
        Singleton<WindowMgr>.Instance.OpenWin("TipWin", list);
        objChapterGift.SetActive(false);
    }

    /// <summary>
    /// datas[0] is the closed window's name; only TipWin's closing leaves this window.
    /// </summary>
    void OnWinHide(params object[] datas)
    {
        if (datas[0].ToString() == "TipWin")
        {
            Eixt(exitType);
        }
    }
}

/// <summary>
/// Holds the per-combo styling lists, picked by MaxBatterNum modulo 3.
/// </summary>
public class FightEndWinBatter:MonoBehaviour
{
    /// <summary>
    /// Background sprites behind the combo multiplier, indexed 0 to 2.
    /// </summary>
    public List<Sprite> multiplybgs;

    public List<Font> fonts;
}
