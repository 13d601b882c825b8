/*
 * Plays a first-run comic cutscene through Animation clips chained by clip events: CartoonPag1Ani,
 * 2 and 3, then CartoonPag6Ani to open the dialog page. Next acts only on step 4, so pages 1–3
 * always run to their ends. On the dialog page, Update plays a fixed list of sound ids back to
 * back and advances the dialog text whenever a sound other than 93 or 134 starts. A roleId 3
 * dialog plays CartoonPag4Ani and sets step 5. That clip's end event starts CartoonPag5Ani, whose
 * own end calls Exit.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CartoonWin : WindowBase
{
    private Text txtDes, txtSystemDes, txtTipDes;
    private Button btnSkip;
    private Button btnNext;
    private GameObject objNextTip;
    private GameObject objPag4, objPag5;
    private CartoonConf curConf;
    private GameObject objEnergy;
    private List<GameObject> imgEnergyList;
    /// <summary>
    /// Next cartoonSystemDialog entry, read and post-incremented by OnClickNext.
    /// </summary>
    private int desIndext;
    /// <summary>
    /// Position in dialogList of the next sound Update will start.
    /// </summary>
    private int dialogIndext;
    private List<SystemDialogStruect> cartoonSystemDialog;
    private AudioSource audioSource, audioSourceBg;
    private Animation ani;
    private ClipEventAttach clipEventAttach;
    /// <summary>
    /// Step counter: 1–3 are the comic pages, 4 is the sound-driven dialog and 5 covers the closing
    /// clips.
    /// </summary>
    private int stup;
    /// <summary>
    /// Sound ids played back to back on the dialog page. Any id other than 93 and 134 also advances
    /// the dialog text when it starts.
    /// </summary>
    private int[] dialogList;
    private float dialogdeltaTime;
    /// <summary>
    /// Seconds the current dialogList sound has played. It is compared with the clip length to
    /// decide when to start the next one.
    /// </summary>
    private float playtime;
    private float energyAddTime;
    private int energyAddIndex;
    public override WinType winType
    {
        get { return WinType.Main; }
    }

    protected override void CacheComponent()
    {
        base.CacheComponent();
        txtDes = transform.Find("objPag4/txtDes").GetComponent<Text>();
        txtSystemDes = transform.Find("objPag4/SystemDialogBox/txtSystemDes").GetComponent<Text>();
        txtTipDes = transform.Find("objPag5/txtTipDes").GetComponent<Text>();
        objEnergy = transform.Find("objPag4/SystemDialogBox/objEnergy").gameObject;
        objEnergy.SetActive(false);
        btnSkip = transform.Find("btnSkip").GetComponent<Button>();
        btnSkip.onClick.AddListener(OnClickSkip);
        btnNext = transform.Find("btnNext").GetComponent<Button>();
        btnNext.onClick.AddListener(OnClickNext);
        objNextTip = transform.Find("nextTip").gameObject;
        objNextTip.SetActive(false);

        ani = transform.GetComponent<Animation>();
        clipEventAttach = transform.GetComponent<ClipEventAttach>();
        // Hands the page-end and sound-cue handlers to ClipEventAttach, whose clip events drive
        // the page chain.
        clipEventAttach.SetEventBack(OnCartoonPag1AniOver);
        clipEventAttach.SetEventBack(OnCartoonPag2AniOver);
        clipEventAttach.SetEventBack(OnCartoonPag3AniOver);
        clipEventAttach.SetEventBack(OnCartoonPag6AniOver);
        clipEventAttach.SetEventBack(OnCartoonPag4AniOver);
        clipEventAttach.SetEventBack(OnCartoonPag5AniOver);
        clipEventAttach.SetEventBack(OnSound1);
        clipEventAttach.SetEventBack(OnSound2);
        clipEventAttach.SetEventBack(OnSound3);
        clipEventAttach.SetEventBack(OnSound4);
        clipEventAttach.SetEventBack(OnSound5);
        clipEventAttach.SetEventBack(OnSound6);
        clipEventAttach.SetEventBack(OnSound7);
        clipEventAttach.SetEventBack(OnSound8);
        clipEventAttach.SetEventBack(OnSound10);
        clipEventAttach.SetEventBack(OnSound11);
        clipEventAttach.SetEventBack(OnSound12);
        clipEventAttach.SetEventBack(OnSound13);
        clipEventAttach.SetEventBack(OnSound14);
        clipEventAttach.SetEventBack(OnSound15);

        objPag4 = transform.Find("objPag4").gameObject;
        objPag5 = transform.Find("objPag5").gameObject;

        cartoonSystemDialog = new List<SystemDialogStruect>();
        var dialogArry = Singleton<GlobalConfMgr>.Instance.GetCartoonSystemDialog();
        for (int i = 0; i < dialogArry.Length; i += 2)
        {
            SystemDialogStruect dialog = new SystemDialogStruect();
            dialog.roleId = dialogArry[i];
            dialog.dialogId = dialogArry[i + 1];
            cartoonSystemDialog.Add(dialog);
        }
        desIndext = 0;
        dialogIndext = 0;
        // 13 of these 21 ids advance the text, 119 through 131 once each. The seven 93s and the
        // single 134 play without advancing.
        dialogList = new int[]
        {
            93, 119, 120, 93, 121, 93, 122, 93, 123, 124, 93, 125,
            126, 93, 127, 128, 129, 134, 93, 130, 131,
        };
        imgEnergyList = new List<GameObject>();
        // Caches gauge images imgEnergy1 to imgEnergy20, which Update lights one by one.
        for (int i = 0; i < 20; i++)
        {
            var energy = transform.Find("objPag4/SystemDialogBox/objEnergy/imgEnergy" + (i + 1)).gameObject;
            imgEnergyList.Add(energy);
        }
    }
    protected override void AddListener()
    {
        AddListen(EvtName.OnWinShow, OnWinShow);
    }

    protected override void OnShow()
    {
        base.OnShow();
        Singleton<WindowMgr>.Instance.CloseLoading();
        ShowData(1);
    }

    private void OnWinShow(params object[] datas)
    {
        if (datas[0].ToString() == "PlotDialogWin")
            Hide();
    }

    private void OnClickSkip()
    {
        // Confirming runs Exit. No cancel action is passed.
        UIUtils.ShowConfirmationPopUpWin(Singleton<StringConfMgr>.Instance.GetLanguage(10500), Exit);
    }

    private void OnClickNext()
    {
        // Only step 4 gets past these checks, so clicks on pages 1–3 are ignored.
        if (stup >= 5)
            return;
        if (stup != 4)
            return;
        // Post-increment: the text steps forward by one entry. Update's sound queue calls this for
        // every sound other than 93 and 134.
        var dialog = cartoonSystemDialog[desIndext++];
        if (dialog.roleId == 1)
        {
            txtDes.gameObject.SetActive(false);
            txtSystemDes.gameObject.SetActive(true);
            UIExp.setText(txtSystemDes, Singleton<StringConfMgr>.Instance.GetLanguage(dialog.dialogId));
        }
        else if (dialog.roleId == 2)
        {
            txtDes.gameObject.SetActive(true);
            txtSystemDes.gameObject.SetActive(false);
            UIExp.setText(txtDes, Singleton<StringConfMgr>.Instance.GetLanguage(dialog.dialogId));
        }
        else if (dialog.roleId == 3)
        {
            // roleId 3 plays the closing clip and sets stup to 5, which ends Update's sound queue.
            ani.Play("CartoonPag4Ani");
            UIExp.setText(txtTipDes, Singleton<StringConfMgr>.Instance.GetLanguage(dialog.dialogId));
            stup = 5;
        }
    }

    private void ShowData(int id)
    {
        curConf = Singleton<CartoonConfMgr>.Instance.GetModel(id);
        if (curConf == null)
        {
            Exit();
            return;
        }
        ani.Play("CartoonPag1Ani");
        stup = 1;
        objNextTip.SetActive(true);
        btnNext.interactable = true;
        SingletonMono<SoundMgr>.Instance.PlaySound(107);
    }

    /// <summary>
    /// Stops animation and audio, saves firstplay as 1, hides and announces FirstPlayChanged. The
    /// window is hidden but not disposed here.
    /// </summary>
    private void Exit()
    {
        ani.Stop();
        SingletonMono<SoundMgr>.Instance.StopAllAudio();
        DataUtils.SaveData("firstplay", 1);
        Hide();
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.FirstPlayChanged);
    }

    public override void Update()
    {
        base.Update();
        if (stup == 4)
        {
            // Once the 123 sound has shown the gauge, one image is lit every 1.87 s, so all 20
            // take about 37.4 s.
            if (objEnergy.activeSelf && energyAddIndex < imgEnergyList.Count)
            {
                energyAddTime += Time.deltaTime;
                if (energyAddTime >= 1.87)
                {
                    energyAddTime = 0;
                    imgEnergyList[energyAddIndex].SetActive(true);
                    energyAddIndex++;
                }
            }
            // Queue exhausted: once the last clip has played out, OnClickNext runs every frame,
            // because playtime is not reset here, until a roleId 3 entry sets stup to 5.
            if (dialogIndext >= dialogList.Length)
            {
                playtime += Time.deltaTime;
                if (playtime >= audioSource.clip.length)
                {
                    OnClickNext();
                }
                return;
            }
            // First frame on step 4: nothing is playing yet, so the first id starts at once
            // without waiting.
            if (audioSource == null)
            {
                audioSource = SingletonMono<SoundMgr>.Instance.PlaySound(dialogList[dialogIndext]);
                if (dialogList[dialogIndext] != 93)
                {
                    OnClickNext();
                }
                dialogIndext++;
                playtime += Time.deltaTime;
                return;
            }
            // When the current clip has run its full length, the next id starts. OnClickNext goes
            // first so the text matches the sound, and the id checks still see that entry because
            // dialogIndext is bumped afterwards. For example, with 93 done and 119 next, 119 plays
            // and the first dialog entry is shown.
            if (playtime >= audioSource.clip.length)
            {
                audioSource = SingletonMono<SoundMgr>.Instance.PlaySound(dialogList[dialogIndext]);
                if (dialogList[dialogIndext] != 93 && dialogList[dialogIndext] != 134)
                {
                    OnClickNext();
                    if (dialogList[dialogIndext] == 123)
                    {
                        // The 123 sound reveals the gauge and restarts its timer.
                        objEnergy.SetActive(true);
                        energyAddTime = 0;
                    }
                    else if (dialogList[dialogIndext] == 122)
                    {
                        // The 122 sound is paired with sound 132.
                        SingletonMono<SoundMgr>.Instance.PlaySound(132);
                    }
                }
                dialogIndext++;
                playtime = 0;
            }
            playtime += Time.deltaTime;
        }
    }

    private void OnCartoonPag1AniOver(AnimationEvent evt)
    {
        // Each page's end event starts the next page and advances stup.
        ani.Play("CartoonPag2Ani");
        stup = 2;
    }

    private void OnCartoonPag2AniOver(AnimationEvent evt)
    {
        ani.Play("CartoonPag3Ani");
        stup = 3;
    }

    private void OnCartoonPag3AniOver(AnimationEvent evt)
    {
        // End of page 3: stops the background music, shows objPag4 and plays CartoonPag6Ani. The
        // OnClickNext here returns at once because stup is still 3.
        SingletonMono<SoundMgr>.Instance.StopSoundBySource(SingletonMono<SoundMgr>.Instance.BGAudioSource);
        objPag4.SetActive(true);
        SingletonMono<SoundMgr>.Instance.PlaySound(135);
        ani.Play("CartoonPag6Ani");
        OnClickNext();
    }
    private void OnCartoonPag4AniOver(AnimationEvent evt)
    {
        // The closing clip is done, so the last page starts and the last queued sound is stopped.
        ani.Play("CartoonPag5Ani");
        audioSource.Stop();
    }

    private void OnCartoonPag5AniOver(AnimationEvent evt)
    {
        Exit();
    }

    private void OnCartoonPag6AniOver(AnimationEvent evt)
    {
        // The dialog page is up, so step 4 starts Update's sound queue.
        stup = 4;
    }

    /// <summary>
    /// Sound cues fired by clip events. None of them store their source in audioSource.
    /// </summary>
    private void OnSound1(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(68);
    }

    private void OnSound2(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(69);
    }

    private void OnSound3(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(106);
    }

    private void OnSound4(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(70);
    }

    private void OnSound5(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(118);
        SingletonMono<SoundMgr>.Instance.PlaySound(133);
    }

    private void OnSound6(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(93);
    }

    private void OnSound7(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(94);
    }

    private void OnSound8(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(110);
    }

    private void OnSound10(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(112);
    }

    private void OnSound11(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(113);
    }

    private void OnSound12(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(114);
    }

    private void OnSound13(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(115);
    }

    private void OnSound14(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(116);
    }

    private void OnSound15(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(117);
    }
}
