/*
 * Plays a story dialogue driven by DialogComponent and types each line out one character at a
 * time. OnShow starts DialogComponent with the PlotConf passed as the first window datum. Its Des,
 * Talker and DesSpeed values then feed UpdateDes, UpdateTalker and UpdateDesSpeed through the
 * listeners added in AddListener. Update reveals the text, OnNext either finishes the line or asks
 * for the next one, and WaiteHide ends the plot. curDes, desCount and desLength are shared by
 * UpdateDes, Update and OnNext.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlotDialogWin : WindowBase
{
    private GameObject objRole;
    private Text txtRole;
    private Text txtRoleName;
    private GameObject objPlayer;
    private Text txtPlayer;
    private Text txtPlayerName;
    private Button btnNext;
    private Button btnSkip;
    private Animation aniMation;
    private string curDes;
    /// <summary>
    /// desCount is the number of characters still to reveal; desLength is the full length of
    /// curDes.
    /// </summary>
    private int desCount;
    private int desLength;
    private PlotConf plotConf;

    public override WinType winType
    {
        get
        {
            return WinType.Pop;
        }
    }

    protected override void CacheComponent()
    {
        base.CacheComponent();
        objRole = transform.Find("objRole").gameObject;
        txtRole = transform.Find("objRole/txtRole").GetComponent<Text>();
        txtRoleName = transform.Find("objRole/txtRoleName").GetComponent<Text>();
        objPlayer = transform.Find("objPlayer").gameObject;
        txtPlayer = transform.Find("objPlayer/txtPlayer").GetComponent<Text>();
        txtPlayerName = transform.Find("objPlayer/txtPlayerName").GetComponent<Text>();
        aniMation = transform.GetComponent<Animation>();
        // The window's own Button is the next button, so a click anywhere on it advances the
        // dialogue.
        btnNext = transform.GetComponent<Button>();
        btnSkip = transform.Find("btnSkip").GetComponent<Button>();
        UIExp.addClick(btnSkip, OnClickSkip);
        btnSkip.gameObject.SetActive(false);
    }

    protected override void AddListener()
    {
        Singleton<DialogComponent>.Instance.Des.AddChange(UpdateDes, true);
        Singleton<DialogComponent>.Instance.Talker.AddChange(UpdateTalker, true);
        Singleton<DialogComponent>.Instance.DesSpeed.AddChange(UpdateDesSpeed, true);
    }

    protected override void OnHide()
    {
        base.OnHide();
        Singleton<DialogComponent>.Instance.Des.RemoveChange(UpdateDes);
        Singleton<DialogComponent>.Instance.Talker.RemoveChange(UpdateTalker);
        Singleton<DialogComponent>.Instance.DesSpeed.RemoveChange(UpdateDesSpeed);
        // Drops OnNext, so the window reacts to clicks again only after ShowDialog binds it again.
        btnNext.onClick.RemoveAllListeners();
    }
	protected override void OnShow()
	{
		base.OnShow();
        Singleton<WindowMgr>.Instance.CloseLoading();
        IntervalTime = 0.1f;
        // plotConf must be the first window datum; its role picks the GuestConf whose name labels
        // the role panel.
        plotConf = winDatas[0] as PlotConf;
        objRole.SetActive(false);
        objPlayer.SetActive(false);
        GuestConf guestConf = Singleton<GuestConfMgr>.Instance.GetModel(plotConf.role);
        UIExp.setText(txtRoleName, guestConf.Name);
        Singleton<DialogComponent>.Instance.Start(plotConf);
        aniMation.Play("Start");
    }

	private void AddNextClick()
	{
		// Removing first keeps exactly one OnNext handler, however often ShowDialog runs.
		btnNext.onClick.RemoveAllListeners();
		UIExp.addClick(btnNext, OnNext);
	}

	public void ShowDialog()
	{
		AddNextClick();
		btnNext.interactable = true;
		btnNext.image.raycastTarget = true;
		
		btnSkip.gameObject.SetActive(true);
		Singleton<DialogComponent>.Instance.UpdateDialog();
	}
	public void ReShow()
	{
		aniMation.Play("Start");
	}
	public void WaiteHide()
    {
        // Announces the end of the plot, then hides both panels and the skip button, disables
        // input and plays the Hide animation.
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnPlotDialogEnd);
        objPlayer.SetActive(false);
        objRole.SetActive(false);
        btnSkip.gameObject.SetActive(false);
        btnNext.interactable = false;
        btnNext.image.raycastTarget = false;
        aniMation.Play("Hide");
    }

    private void UpdateDesSpeed(float oldValue, float newValue)
    {
        IntervalTime = newValue;
    }

    private void UpdateTalker(int oldValue, int newValue)
    {
        // The role panel shows for npc talkers and for the value 3; the player panel shows only
        // for the player type.
        objRole.SetActive(newValue == (int)DialogueType.npc || newValue == 3);
        objPlayer.SetActive(newValue == (int)DialogueType.player);
    }

    private void UpdateDes(string oldValue, string newValue)
    {
        // A null line is ignored and leaves the previous text in place.
        if (newValue == null)
        {
            return;
        }
        curDes = newValue;
        // Restarts the typing. An empty line gives desCount 0, so nothing is typed and the next
        // click advances.
        desCount = curDes.Length;
        desLength = desCount;
        txtRole.text = "";
        txtPlayer.text = "";
    }

    private void OnNext()
    {
		// While a line is still typing, a click shows the whole line at once; only a click after
		// the line is complete advances the dialogue.
		if (desCount > 0)
        {
            desCount = 0;
            txtRole.text = curDes;
            txtPlayer.text = curDes;
		}
		else
		{
			Singleton<DialogComponent>.Instance.UpdateDialog();
		}
    }

    private void OnClickSkip()
    {
        UIUtils.ShowConfirmationPopUpWin(Singleton<StringConfMgr>.Instance.GetLanguage(10500), delegate
        {
			Singleton<DialogComponent>.Instance.Skip();
        });
    }

    public override void Update()
    {
        base.Update();
        // Each step allowed by EnableUpdate reveals one more character. For a 5-character line,
        // desCount runs from 5 down to 1, showing prefixes of 1 to 5 characters, and then stops at
        // 0.
        if (desCount > 0 && EnableUpdate())
        {
            // Both labels get the text; only the panel that UpdateTalker enabled is visible.
            string shownText = curDes.Substring(0, desLength - desCount + 1);
            txtRole.text = shownText;
            txtPlayer.text = shownText;
            desCount--;
        }
    }
}
