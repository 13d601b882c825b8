using DG.Tweening;
using DG.Tweening.Plugins.Options;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IllustratedWin : WindowBase
{
    private GameObject objRole;
    private GameObject objPlote;
    private GameObject objAni;
    private Button imgRanderAniBtn;
    private Image imgName;
    private GameObject objRoleAni;
    private Button btnPloteBack;
    private GameObject objDialog;
    private Button btnDialogBack;
    private Button btnClose;
    private Button btnGo;
    private Image imgGo;

    /// <summary>
    /// Role, plot and dialogue lists; each is sized by Init with its item count.
    /// </summary>
    ZScrollView zScrollRole;
    ZScrollView zScrollPlote;
    ZScrollView zScrollDialog;

    private Button btnDialogOver;
    private GameObject model;
    private AniControl aniControl;
    /// <summary>
    /// Looping fade on the continue hint, created in OnSelectPlot and killed on leaving the
    /// dialogue or when the close animation ends.
    /// </summary>
    Tweener tweer;
    private ClipEventAttach clipEventAttach;
    private Animation ani;


    /// <summary>
    /// One-based count of dialogue lines shown so far in the current plot.
    /// </summary>
    private int index;

    public override WinType winType => WinType.Pop;

    protected override void CacheComponent()
    {
        base.CacheComponent();
        objRole = transform.Find("animObj/objJuan/objRole").gameObject;
        objPlote = transform.Find("animObj/objJuan/objPlote").gameObject;
        objAni = transform.Find("animObj/objJuan/objAni").gameObject;
        imgRanderAniBtn = transform.Find("animObj/objJuan/objAni/imgRanderAniBtn").GetComponent<Button>();
        imgRanderAniBtn.onClick.AddListener(OnClickRanderAni);
        imgName = transform.Find("animObj/objJuan/objAni/imgName").GetComponent<Image>();
        objRoleAni = transform.Find("animObj/objJuan/objAni/objRoleAni").gameObject;
        btnPloteBack = transform.Find("animObj/objJuan/objPlote/btnPloteBack").GetComponent<Button>();
        btnPloteBack.onClick.AddListener(OnClickPloteBack);
        objDialog = transform.Find("animObj/objJuan/objDialog").gameObject;
        btnDialogBack = transform.Find("animObj/objJuan/objDialog/btnDialogBack").GetComponent<Button>();
        btnDialogBack.onClick.AddListener(OnClickDialogBack);
        // The dialogue scroll view doubles as the continue button, so any tap on it advances one
        // line.
        btnGo = transform.Find("animObj/objJuan/objDialog/ZScrollView").GetComponent<Button>();
        btnGo.onClick.AddListener(OnClickBtnGo);
        imgGo = transform.Find("animObj/objJuan/objDialog/imgGo").GetComponent<Image>();

        btnClose = transform.Find("animObj/objJuan/shangZou/btnClose").GetComponent<Button>();
        btnClose.onClick.AddListener(OnClickClose);

        zScrollRole = transform.Find("animObj/objJuan/objRole/ZScrollView").GetComponent<ZScrollView>();
        zScrollPlote = transform.Find("animObj/objJuan/objPlote/ZScrollView").GetComponent<ZScrollView>();
        zScrollDialog = transform.Find("animObj/objJuan/objDialog/ZScrollView").GetComponent<ZScrollView>();

        btnDialogOver = transform.Find("animObj/objJuan/btnDialogOver").GetComponent<Button>();
        // The finish button returns to the plot list, as the dialogue back button does.
        btnDialogOver.onClick.AddListener(OnClickDialogBack);
        ani = transform.GetComponent<Animation>();
        clipEventAttach = transform.GetComponent<ClipEventAttach>();
        // Hiding waits for the close animation's event; see CloseAniOver.
        clipEventAttach.SetEventBack(CloseAniOver);
        // These listeners drive the panel changes and are added once, when components are cached.
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnSelectRoleId, OnSelectRole);
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnSelectPlot, OnSelectPlot);

        
    }

    protected override void AddListener()
    {

    }

    protected override void OnShow()
    {
        base.OnShow();
        SingletonMono<SoundMgr>.Instance.PlaySound(71);
        // Each show starts on the role list with the other panels hidden.
        objPlote.gameObject.SetActive(false);
        objDialog.gameObject.SetActive(false);
        objAni.gameObject.SetActive(false);
        objRole.gameObject.SetActive(true);
        btnDialogOver.gameObject.SetActive(false);
        zScrollRole.Init(Singleton<PlotComponent>.Instance.GetAllRoleList().Count);
        ani.Play("illustratedAni");
    }

    private void OnClickRanderAni()
    {
        // The integer form of Random.Range excludes the upper bound, so the index runs from 0 to
        // Length − 1.
        int aniIndex = Mathf.FloorToInt(UnityEngine.Random.Range(0, AniName.animations.Length));
        // aniControl exists only after a model has loaded; a tap earlier plays nothing.
        aniControl?.Play(AniName.animations[aniIndex]);
    }

    private void OnClickPloteBack()
    {
        objPlote.gameObject.SetActive(false);
        objDialog.gameObject.SetActive(false);
        objRole.gameObject.SetActive(true);
        objAni.gameObject.SetActive(false);
    }

    private void OnClickDialogBack()
    {
        objPlote.gameObject.SetActive(true);
        objDialog.gameObject.SetActive(false);
        objRole.gameObject.SetActive(false);
        objAni.gameObject.SetActive(true);
        btnDialogOver.gameObject.SetActive(false);
        // Stops the hint fade started in OnSelectPlot.
        tweer.Pause();
        tweer.Kill();
    }

    private void OnClickBtnGo()
    {
        index++;
        OnRefreshDialog(index);
    }

    private void OnRefreshDialog(int index)
    {
        List<int> plots = Singleton<IllustratedComponent>.Instance.GetDialogData(Singleton<IllustratedComponent>.Instance.selectplotId);
        if (index > plots.Count) return;
        UpdateDialog(index);

        DialogConf dialogInfo = Singleton<DialogConfMgr>.Instance.GetModel(plots[index - 1]);

        // Only NPC lines animate the model; aniControl stays null until a model has loaded.
        if (dialogInfo.talker == (int)DialogueType.npc)
        {
            aniControl?.Play(dialogInfo.ani);
        }
        zScrollDialog.UpdateContentPosition(index,true);

        if (index == plots.Count)
        {
            imgGo.gameObject.SetActive(false);
            btnDialogOver.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Called by the clip event at the end of the close animation.
    /// </summary>
    private void CloseAniOver(AnimationEvent evt)
    {
        Hide();
        tweer.Pause();
        tweer.Kill();
    }

    private void OnClickClose()
    {
        ani.Play("illustratedCloseAni");
    }

    private void OnSelectRole(params object[] data)
    {
        objDialog.gameObject.SetActive(false);
        objRole.gameObject.SetActive(false);
        objPlote.gameObject.SetActive(true);
        objAni.gameObject.SetActive(true);
        // The plot list is sized from the selected role's plots, which each cell reads by index.
        List<int> plots = Singleton<PlotComponent>.Instance.GetPlotsList(Singleton<IllustratedComponent>.Instance.selectRoleId);
        zScrollPlote.Init(plots.Count);
        // Recycles any earlier role's model now; OnLoadModel recycles again before attaching, so a
        // later load replaces an earlier one.
        Recover();
        GuestConf roleInfo = Singleton<GuestConfMgr>.Instance.GetModel(Singleton<IllustratedComponent>.Instance.selectRoleId);
        // The model resource is the role's res name with "_UI" appended.
        Singleton<ResMgr>.Instance.InstantiateAsync(roleInfo.res + "_UI", OnLoadModel);
        UIExp.setSprite(imgName, roleInfo.nameImage, () => {
            imgName.SetNativeSize();
        });

    }

    protected override void OnHide()
    {
        base.OnHide();
        Recover();
    }

    protected void OnLoadModel(GameObject sp)
    {
        // The loaded object is placed under objRoleAni at its origin with unit scale, then given a
        // fresh AniControl playing the idle clip.
        Recover();
        model = sp;
        model.transform.SetParent(objRoleAni.transform);
        model.transform.localPosition = Vector3.zero;
        model.transform.localScale = Vector3.one;
        aniControl = new AniControl();
        aniControl.Init(model);
        aniControl.Play("plotidle1");
    }

    private void OnSelectPlot(params object[] data)
    {
        objRole.gameObject.SetActive(false);
        objPlote.gameObject.SetActive(false);
        objDialog.gameObject.SetActive(true);
        objAni.gameObject.SetActive(true);
        imgGo.gameObject.SetActive(true);
        btnDialogOver.gameObject.SetActive(false);
        imgGo.color = new Color(imgGo.color.r, imgGo.color.g, imgGo.color.b, 1);
        // Fades to 0 over 2 s and back forever, until killed on leaving the dialog or closing.
        tweer = DOTween.ToAlpha(() => imgGo.color,
            x => imgGo.color = x, 0, 2).SetLoops(-1, LoopType.Yoyo);
        // Dialogue always restarts at the first line, showing one cell.
        index = 1;
        OnRefreshDialog(index);
    }

    private void UpdateDialog(int idx)
    {
        // Init with idx makes the list hold exactly idx cells.
        zScrollDialog.Init(idx);
    }

    private void Recover()
    {
        if (model != null)
        {
            // Returns the model to ResMgr and clears the reference so the next call does not
            // recycle it again.
            Singleton<ResMgr>.Instance.RecycleObj(model); model = null;
        }
    }
}
