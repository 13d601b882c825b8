/*
 * Plays a first-run comic cutscene as a chain of Animation clips whose events move a step counter,
 * stup, through pages 1–3, a transition, a dialog page and a closing page. On pages 1–3 the Next
 * button jumps the running clip to its next stop point from aniMap, and each clip's end event
 * starts the following clip. On step 4, Update advances the dialog list built from GlobalConfMgr
 * on a timer while filling an energy gauge of 20 images. A roleId 3 entry closes the dialog page,
 * and the last clip's event calls Exit, which saves firstplay as 1 and disposes the window.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CartoonSimpleWin : WindowBase
{
    private Text txtDes, txtSystemDes, txtTipDes;
    private Button btnSkip;
    private Button btnNext;
    private GameObject objNextTip;
    private CartoonConf curConf;
    private GameObject objEnergy;
    private List<GameObject> imgEnergyList;
    /// <summary>
    /// Index of the next cartoonSystemDialog entry. OnClickNext reads it and post-increments it, so
    /// in Update it names the entry still waiting to be shown.
    /// </summary>
    private int desIndext;
    /// <summary>
    /// Last sound started by a clip event. It is kept so OnClickNext can stop it when skipping
    /// ahead within a page.
    /// </summary>
    private AudioSource audioSource;
    private List<SystemDialogStruect> cartoonSystemDialog;
    private Animation ani;
    private ClipEventAttach clipEventAttach;
    /// <summary>
    /// Current step: 1–3 are the comic pages, 0 is the transition into the dialog page, 4 is the
    /// timed dialog and 5 covers the closing clips. OnClickNext and Update branch on it.
    /// </summary>
    private int stup;
    private bool stop;
    /// <summary>
    /// Keyed by stup 1–3, these are ascending normalized times at which a Next click may stop the
    /// clip. Each list ends at 1f, the clip's end.
    /// </summary>
    private Dictionary<int, float[]> aniMap;
    /// <summary>
    /// Seconds since the last dialog advance on step 4. OnClickNext resets it, so a manual click
    /// restarts the wait.
    /// </summary>
    private float playtime;
    /// <summary>
    /// Seconds counted toward lighting the gauge image at energyAddIndex.
    /// </summary>
    private float energyAddTime;
    private int energyAddIndex;
    public override WinType winType
    {
        get
        {
            return WinType.Main;
        }
    }

    protected override void CacheComponent()
    {
        base.CacheComponent();
        txtDes = transform.Find("objPag4/txtDes").GetComponent<Text>();
        txtSystemDes = transform.Find("objPag4/SystemDialogBox/txtSystemDes").GetComponent<Text>();
        txtTipDes = transform.Find("objPag5/txtTipDes").GetComponent<Text>();
        objEnergy = transform.Find("objPag4/SystemDialogBox/objEnergy").gameObject;
        // Stays hidden until dialog 30504 is shown.
        objEnergy.SetActive(false);
        btnSkip = transform.Find("btnSkip").GetComponent<Button>();
        btnSkip.onClick.AddListener(OnClickSkip);
        btnNext = transform.Find("btnNext").GetComponent<Button>();
        btnNext.onClick.AddListener(OnClickNext);
        objNextTip = transform.Find("nextTip").gameObject;
        objNextTip.SetActive(false);
        ani = transform.GetComponent<Animation>();
        clipEventAttach = transform.GetComponent<ClipEventAttach>();
        // Hands every AnimationEvent handler below to ClipEventAttach. The clip events are what
        // move the cutscene from page to page.
        clipEventAttach.SetEventBack(OnP1Over);
        clipEventAttach.SetEventBack(OnPhotograph);
        clipEventAttach.SetEventBack(OnP1Sound1);
        clipEventAttach.SetEventBack(OnP1Sound2);
        clipEventAttach.SetEventBack(OnP1Sound3);
        clipEventAttach.SetEventBack(OnP1Sound4);
        clipEventAttach.SetEventBack(OnCheer);
        clipEventAttach.SetEventBack(OnP2Over);
        clipEventAttach.SetEventBack(OnP3Sound1);
        clipEventAttach.SetEventBack(OnP3Sound2);
        clipEventAttach.SetEventBack(OnP3Sound3);
        clipEventAttach.SetEventBack(OnP3Sound4);
        clipEventAttach.SetEventBack(OnP3Sound5);
        clipEventAttach.SetEventBack(OnP3Over);
        clipEventAttach.SetEventBack(OnP4ShowOver);
        clipEventAttach.SetEventBack(OnP4CloseOver);
        clipEventAttach.SetEventBack(OnP5Over);
        // Stop points for p1_ani: a Next click at normalized time 0.4 jumps to 0.5538462, and one
        // at 0.9 jumps to 1f, the clip's end.
        float[] p1 = new float[] { 0.18461539f, 0.32307693f, 0.5538462f, 0.64615387f, 0.8153846f, 1f };
        float[] p2 = new float[] { 0.33333334f, 0.5833333f, 0.6333333f, 0.81805557f, 1f };
        float[] p3 = new float[] { 0.0625f, 0.15625f, 0.25f, 0.40104166f, 0.49479166f, 0.7291667f, 0.875f, 0.9583333f, 1f };
        aniMap = new Dictionary<int, float[]>();
        aniMap.Add(1, p1);
        aniMap.Add(2, p2);
        aniMap.Add(3, p3);
        cartoonSystemDialog = new List<SystemDialogStruect>();
        var dialogArry = Singleton<GlobalConfMgr>.Instance.GetCartoonSystemDialog();
        // The config array is a flat list of (roleId, dialogId) pairs read two at a time, so it
        // needs an even length. For example, {1, 30500, 2, 30501} gives two entries.
        for (int i = 0; i < dialogArry.Length; i += 2)
        {
            SystemDialogStruect dialog = new SystemDialogStruect();
            dialog.roleId = dialogArry[i];
            dialog.dialogId = dialogArry[i + 1];
            cartoonSystemDialog.Add(dialog);
        }
        desIndext = 0;
        imgEnergyList = new List<GameObject>();
        // Caches gauge images imgEnergy1 to imgEnergy20. Update lights them one by one, and a
        // roleId 3 dialog lights them all.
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
        // Closes the loading screen before page 1 starts.
        Singleton<WindowMgr>.Instance.CloseLoading();
        ShowData(1);
    }

    /// <summary>
    /// Hides this window when the window-shown event's first argument is PlotDialogWin.
    /// </summary>
    private void OnWinShow(params object[] datas)
    {
        if (datas[0].ToString() == "PlotDialogWin")
            Hide();
    }

    private void OnClickSkip()
    {
        // OnPlayOrPause is called before the confirmation popup and again from its cancel
        // callback. Confirming runs Exit instead.
        OnPlayOrPause();
        UIUtils.ShowConfirmationPopUpWin(Singleton<StringConfMgr>.Instance.GetLanguage(10500),
            Exit, () => { OnPlayOrPause(); });
    }

    private void OnPlayOrPause()
    {
    }
    /// <summary>
    /// On pages 1–3 a click fast-forwards the running clip to its next stop point. On step 4 it
    /// shows the next dialog entry. On steps 0 and 5 it does nothing.
    /// </summary>
    private void OnClickNext()
    {
        if (stup == 1 || stup == 2 || stup == 3)
        {
            string ani_name = "";
            if (stup == 1)
                ani_name = "p1_ani";
            else if (stup == 2)
                ani_name = "p2_ani";
            else if (stup == 3)
                ani_name = "p3_ani";
            // The click is ignored once the clip has reached its end, which leaves the next page
            // to the clip's end event.
            if (ani[ani_name].normalizedTime >= 1f)
                return;
            // Stops the last event-started sound so it does not carry past the skip. Sounds from
            // the OnP1Sound handlers are not stored and keep playing.
            if (audioSource != null)
                audioSource.Stop();
            // Takes the first stop strictly after the current time. Each list ends at 1f and the
            // clip is below 1 here, so a stop is always found. For example, p3_ani at exactly 0.25
            // jumps to 0.40104166, not to 0.25.
            float time = 1f;
            var aniGroup = aniMap[stup];
            for (int i = 0; i < aniGroup.Length; i++)
            {
                var stopTime = aniGroup[i];
                if (stopTime > ani[ani_name].normalizedTime)
                {
                    time = stopTime;
                    break;
                }
            }
            ani[ani_name].normalizedTime = time;
        }
        else
        {
            if (stup == 4)
            {
                // Restarts Update's auto-advance timer, so a manual click also delays the next
                // automatic step.
                playtime = 0;
                // Post-increment: this entry is shown now, and desIndext moves to the entry Update
                // will wait on.
                var dialog = cartoonSystemDialog[desIndext++];
                // Dialog 30504 reveals the energy gauge, which Update then fills.
                if (dialog.dialogId == 30504)
                    objEnergy.SetActive(true);
                if (dialog.dialogId == 30500)
                {
                    SingletonMono<SoundMgr>.Instance.PlaySound(119);
                }
                // roleId 1 writes into the system dialog box with sound 93. roleId 2 writes into
                // the plain text. roleId 3 ends the dialog page.
                if (dialog.roleId == 1)
                {
                    SingletonMono<SoundMgr>.Instance.PlaySound(93);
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
                    // Lights the whole gauge at once, including images Update had not reached,
                    // then plays the closing clip. Setting stup to 5 stops both Update's dialog
                    // logic and further clicks.
                    for (int i = 0; i < imgEnergyList.Count; i++)
                    {
                        imgEnergyList[i].SetActive(true);
                    }
                    ani.Play("p4_close_ani");
                    UIExp.setText(txtTipDes, Singleton<StringConfMgr>.Instance.GetLanguage(dialog.dialogId));
                    stup = 5;
                }
            }
        }
    }

    /// <summary>
    /// Loads the cartoon config for id. If it is absent the cutscene exits at once; otherwise page
    /// 1 starts at step 1 with the Next hint shown and the button enabled.
    /// </summary>
    private void ShowData(int id)
    {
        curConf = Singleton<CartoonConfMgr>.Instance.GetModel(id);
        if (curConf == null)
        {
            Exit();
            return;
        }
        ani.Play("p1_ani");
        stup = 1;
        objNextTip.SetActive(true);
        btnNext.interactable = true;
        SingletonMono<SoundMgr>.Instance.PlaySound(107);
    }

    /// <summary>
    /// Reached from the skip confirmation, a missing config and the last clip's event. It stops
    /// animation and all audio, saves firstplay as 1, hides, announces FirstPlayChanged, then
    /// disposes the window and the transfer particle.
    /// </summary>
    private void Exit()
    {
        ani.Stop();
        SingletonMono<SoundMgr>.Instance.StopAllAudio();
        DataUtils.SaveData("firstplay", 1);
        Hide();
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.FirstPlayChanged);
        Singleton<WindowMgr>.Instance.DisposWin(winName);
        UIUtils.DestroyTransferParticle();
    }

    public override void Update()
    {
        base.Update();
        if (stup == 4)
        {
            // Nothing sets this flag, so step 4 always runs.
            if (stop)
                return;
            // While the gauge is visible, one more of the 20 images is lit every 0.7 s, so a full
            // fill takes 14 s.
            if (objEnergy.activeSelf && energyAddIndex < imgEnergyList.Count)
            {
                energyAddTime += Time.deltaTime;
                if (energyAddTime >= 0.7f)
                {
                    energyAddTime = 0;
                    imgEnergyList[energyAddIndex].SetActive(true);
                    energyAddIndex++;
                }
            }
           // Waits on the entry not yet shown: 3 s before dialogs 30507 and 30501, 2 s before any
           // other, then advances as a Next click would. For example, with 30501 next, it appears
           // after 3 s.
           var content = cartoonSystemDialog[desIndext];
            if (content.dialogId == 30507)
            {
                if (playtime >= 3f)
                {
                    OnClickNext();
                    playtime = 0;
                }
            }
            else if (content.dialogId == 30501)
            {
                if (playtime >= 3f)
                {
                    OnClickNext();
                    playtime = 0;
                }
            }
            else
            {
                if (playtime >= 2f)
                {
                    OnClickNext();
                    playtime = 0;
                }
            }
            // Added after the check, so the first frame after a reset compares against 0.
            playtime += Time.deltaTime;
        }
    }

    /// <summary>
    /// End of p1_ani: starts p2_ani with sound 106, which is kept in audioSource so Next can cut
    /// it.
    /// </summary>
    private void OnP1Over(AnimationEvent evt)
    {
        audioSource = SingletonMono<SoundMgr>.Instance.PlaySound(106);
        ani.Play("p2_ani");
        stup = 2;
    }

    private void OnPhotograph(AnimationEvent evt)
    {
        audioSource = SingletonMono<SoundMgr>.Instance.PlaySound(68);
    }

    private void OnCheer(AnimationEvent evt)
    {
        audioSource = SingletonMono<SoundMgr>.Instance.PlaySound(69);
    }

    /// <summary>
    /// End of p2_ani: starts the third page.
    /// </summary>
    private void OnP2Over(AnimationEvent evt)
    {
        ani.Play("p3_ani");
        stup = 3;
    }

    private void OnP3Sound1(AnimationEvent evt)
    {
        audioSource = SingletonMono<SoundMgr>.Instance.PlaySound(115);
    }

    private void OnP3Sound2(AnimationEvent evt)
    {
        audioSource = SingletonMono<SoundMgr>.Instance.PlaySound(70);
    }

    private void OnP3Sound3(AnimationEvent evt)
    {
        audioSource = SingletonMono<SoundMgr>.Instance.PlaySound(116);
    }

    private void OnP3Sound4(AnimationEvent evt)
    {
        audioSource = SingletonMono<SoundMgr>.Instance.PlaySound(117);
    }

    private void OnP3Sound5(AnimationEvent evt)
    {
        audioSource = SingletonMono<SoundMgr>.Instance.PlaySound(118);
    }

    /// <summary>
    /// End of p3_ani: reports an event through U8SDKInterface, stops the background music, plays
    /// the transition clip with the transfer particle, and sets stup to 0 so clicks and Update stay
    /// idle until OnP4ShowOver.
    /// </summary>
    private void OnP3Over(AnimationEvent evt)
    {
        U8SDKInterface.Instance.UMCollect("Novice", "LoginEnter", "漫画转场");
        SingletonMono<SoundMgr>.Instance.StopSoundBySource(SingletonMono<SoundMgr>.Instance.BGAudioSource);
        SingletonMono<SoundMgr>.Instance.PlaySound(94);
        ani.Play("p4_show_ani");
        UIUtils.PlayTransferParticle();
        stup = 0;
    }

    private void OnP4ShowOver(AnimationEvent evt)
    {
        // The dialog page is up, so step 4 lets Update and Next advance the dialog.
        stup = 4;
    }

    private void OnP4CloseOver(AnimationEvent evt)
    {
        // The closing clip has finished, so the transfer particle is removed before the last page.
        // Exit also removes it.
        UIUtils.DestroyTransferParticle();
        ani.Play("p5_ani");
    }

    private void OnP5Over(AnimationEvent evt)
    {
        // The end of the last page ends the cutscene.
        Exit();
    }

    /// <summary>
    /// Page 1 sound cues. Unlike the other sound handlers, these do not store their source in
    /// audioSource.
    /// </summary>
    private void OnP1Sound1(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(98);
    }

    private void OnP1Sound2(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(98);
    }

    private void OnP1Sound3(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(98);
    }

    private void OnP1Sound4(AnimationEvent evt)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(98);
    }
}

/// <summary>
/// One (roleId, dialogId) pair of the dialog script. roleId selects the text box or, for 3, the end
/// of the dialog page.
/// </summary>
class SystemDialogStruect
{
    public int roleId;
    public int dialogId;
}
