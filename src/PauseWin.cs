/*
 * In-fight pause popup that mirrors SoundMgr's music and sound switches in two toggles, resumes
 * the mission when hidden, and, once exit is confirmed, ends the fight and returns to the main
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseWin : WindowBase
{
	private Button btnExit;
	private Button btnGoOn;
	private Toggle objToggleMusic;
	private Toggle objToggleSound;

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
		btnExit = transform.Find("animObj/btnExit").GetComponent<Button>();
		// Toggle changes write straight to SoundMgr, so nothing has to be saved when the popup
		// closes.
		btnExit.onClick.AddListener(OnClickExit);
		btnGoOn = transform.Find("animObj/btnGoOn").GetComponent<Button>();
		btnGoOn.onClick.AddListener(OnClickGoOn);
		objToggleMusic = transform.Find("animObj/objToggleMusic").GetComponent<Toggle>();
		objToggleMusic.onValueChanged.AddListener(OnMusicChange);
		objToggleSound = transform.Find("animObj/objToggleSound").GetComponent<Toggle>();
		objToggleSound.onValueChanged.AddListener(OnSoundChange);
	}

	protected override void AddListener()
	{
	}

	protected override void OnShow()
	{
		base.OnShow();
		// Setting isOn to a different value fires onValueChanged, which writes the same switch
		// value back to SoundMgr.
		objToggleMusic.isOn = SingletonMono<SoundMgr>.Instance.MusicSwitch;
		objToggleSound.isOn = SingletonMono<SoundMgr>.Instance.AudioSwitch;
	}

	private void OnMusicChange(bool value)
	{
		SingletonMono<SoundMgr>.Instance.MusicSwitch = value;
	}

	private void OnSoundChange(bool value)
	{
		SingletonMono<SoundMgr>.Instance.AudioSwitch = value;
	}

	private void OnClickExit()
	{
		// Runs only after the confirmation is accepted: the window is hidden, OnFightEnd is
		// dispatched with -1, MainScene is loaded, and a callback then calls ComeFormFight(4) on
		// the new scene.
		UIUtils.ShowConfirmationPopUpWin(Singleton<StringConfMgr>.Instance.GetLanguage(10501), delegate
		{
			this.DufaltHide();
			Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnFightEnd, -1);
			Singleton<SceneMgr>.Instance.EnterScene("MainScene");
			Singleton<SceneMgr>.Instance.SetEnterCallBack(delegate
			{
				(Singleton<SceneMgr>.Instance.GetCurScene() as MainScene).ComeFormFight(4);
			});
		});
	}

	private void OnClickGoOn()
	{
		Hide();
	}

	protected override void OnHide()
	{
		base.OnHide();
		// Every path through Hide, including the continue button, resumes the mission here.
		Singleton<MissionComponent>.Instance.Continue();
	}
}
