/*
 * Pop-up loading window that, on show, sets a tip from GetLoadingTip, plays a sound picked by the
 * current scene name and shows the selected chapter's icon. Each frame, Update cycles trailing
 * dots and counts down a two-second minimum; when that ends, a 0.1 s timer sets
 * SceneMgr.LoadingShow. Show, OnHide and the timer's own callback all share the timer handle and
 * each resets it, so a pending timer does not outlive a hide or a reopen.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoadingWin : WindowBase
{
    public override WinType winType { get { return WinType.Pop;} }

    private AutoSizeImage chapterIcon;

    /// <summary>
    /// Seconds left before loading may end; set to 2 on each show and counted down in Update until
    /// it reaches zero or below.
    /// </summary>
    private float minTime;

    private Text txtDian;

    private Text txtTip;

    private int dianIndex;

    private Transform tranGuest;

    private GameObject objGuest;

    private readonly string[] dian = new string[] { ".", "..", "..." };

    private readonly int[] guest = new int[]{ 3,5,7,10};

    private TimerData timerData;

    public override void Show(params object[] data)
    {
        base.Show(data);

        // Cancels a timer still pending from an earlier showing.
        if (timerData != null)
        {
            SingletonMono<TimerMgr>.Instance.Reset(timerData);
        }
    }

    protected override void CacheComponent()
    {
        base.CacheComponent();
        chapterIcon = transform.Find("imgShop").GetComponent<AutoSizeImage>();
        txtDian = transform.Find("Text/dian").GetComponent<Text>();
        txtTip = transform.Find("txtTip").GetComponent<Text>();
        tranGuest = transform.Find("tranGuest");
    }

    protected override void AddListener()
    {
    }

    protected override void OnShow()
    {
        base.OnShow();
        minTime = 2f;

        dianIndex = 0;
        // Update steps the dots only when EnableUpdate returns true, paced by this interval.
        IntervalTime = 0.2f;
        UIExp.setText(txtDian, "");

        UIExp.setText(txtTip, Singleton<GlobalConfMgr>.Instance.GetLoadingTip());
        var curScene = Singleton<SceneMgr>.Instance.GetCurScene();
        if (curScene.name.Equals("MainScene"))
        {
            // Scenes other than these two play no sound on show.
            SingletonMono<SoundMgr>.Instance.PlaySound(97);
        }
        else if (curScene.name.Equals("FightScene"))
        {
            SingletonMono<SoundMgr>.Instance.PlaySound(96);
        }
        
        chapterIcon.gameObject.SetActive(true);
         // A SelectChapter of 0 falls back to chapter 1 for the icon lookup.
         int chapter = Singleton<MissionComponent>.Instance.SelectChapter == 0 ? 1 : Singleton<MissionComponent>.Instance.SelectChapter;
        var chapterConf = Singleton<ChapterConfMgr>.Instance.GetModel(chapter);
        chapterIcon.SetSprite(chapterConf.icon);
    }

    protected override void OnHide()
    {
        base.OnHide();
        
        if (timerData != null)
        {
            SingletonMono<TimerMgr>.Instance.Reset(timerData);
        }
        if (objGuest != null)
        {
            Singleton<ResMgr>.Instance.RecycleObj(objGuest);
            objGuest = null;
        }

        chapterIcon.gameObject.SetActive(false);
        
    }

    public override void Update()
    {
        base.Update();
        if (EnableUpdate())
        {
            // Shows dian[dianIndex] and then advances, wrapping from index 2 back to 0.
            UIExp.setText(txtDian, dian[dianIndex]);
            dianIndex++;
            if (dianIndex > 2)
            {
                dianIndex = 0;
            }
        }



        if (minTime > 0)
        {
            minTime -= Time.deltaTime;
            // Only the frame on which minTime crosses zero adds the timer; later frames skip this
            // branch because minTime is no longer positive.
            if (minTime <= 0)
            {
                timerData = SingletonMono<TimerMgr>.Instance.AddTimer(0.1f, () =>
                {
                    // The callback resets and clears its own handle before setting the SceneMgr
                    // flag, so OnHide finds nothing left to cancel.
                    SingletonMono<TimerMgr>.Instance.Reset(timerData);
                    timerData = null;
                    Singleton<SceneMgr>.Instance.LoadingShow = true;
                });
            }
        }
    }

    public void Close()
    {
        Hide();
    }
}
