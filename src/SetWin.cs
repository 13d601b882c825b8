/*
 * Settings popup. Two toggles mirror SoundMgr's music and sound switches, buttons open the SDK's
 * user agreement and privacy pages, and a gift code typed into the input field is redeemed through
 * GiftCodeComponent, with a message chosen by the result.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetWin : WindowBase
{
	private Button btnClose;
	private Button btnUserAgreement;
	private Button btnPrivacyAgreement;
	private Button btnPermissionDes;
	private Button btnLanguage;
	private Button btnExchange;

	private Toggle objToggleMusic;
	private Toggle objToggleSound;
	/// <summary>
	/// Holds the InputField whose text OnClickExchange redeems.
	/// </summary>
	private GameObject objInputField;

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
		btnClose = transform.Find("animObj/btnClose").GetComponent<Button>();
		btnClose.onClick.AddListener(OnClickClose);
		btnUserAgreement = transform.Find("animObj/btnUserAgreement").GetComponent<Button>();
		btnUserAgreement.onClick.AddListener(OnClickUserAgreement);
		btnPrivacyAgreement = transform.Find("animObj/btnPrivacyAgreement").GetComponent<Button>();
		btnPrivacyAgreement.onClick.AddListener(OnClickPrivacyAgreement);
		btnPermissionDes = transform.Find("animObj/btnPermissionDes").GetComponent<Button>();
		btnPermissionDes.onClick.AddListener(OnClickPermissionDes);
		btnLanguage = transform.Find("animObj/Image/btnLanguage").GetComponent<Button>();
		btnLanguage.onClick.AddListener(OnClickLanguage);
		btnExchange = transform.Find("animObj/btnExchange").GetComponent<Button>();
		btnExchange.onClick.AddListener(OnClickExchange);

		objToggleMusic = transform.Find("animObj/Image/ToggleMusic").GetComponent<Toggle>();
		objToggleMusic.onValueChanged.AddListener(OnMusicChange);
		objToggleSound = transform.Find("animObj/Image/ToggleSound").GetComponent<Toggle>();
		objToggleSound.onValueChanged.AddListener(OnSoundChange);
		objInputField = transform.Find("animObj/objInputField").gameObject;
	}

	protected override void AddListener()
	{
	}

	protected override void OnShow()
	{
		base.OnShow();
		// Setting isOn to a different value fires onValueChanged, which writes the same value back
		// to SoundMgr.
		objToggleMusic.isOn = SingletonMono<SoundMgr>.Instance.MusicSwitch;
		objToggleSound.isOn = SingletonMono<SoundMgr>.Instance.AudioSwitch;
	}

	private void OnClickClose()
	{
		this.Hide();
	}

	private void OnClickUserAgreement()
	{
		U8SDKInterface.Instance.ShowUserAgreement();
	}

	private void OnClickPrivacyAgreement()
	{
		U8SDKInterface.Instance.ShowPrivacy();
	}

	private void OnClickPermissionDes()
	{

	}

	private void OnClickLanguage()
	{
		// The language button only shows a fixed alert.
		UIUtils.ShowPopAlert("敬请期待");
	}
	private void OnClickExchange()
	{
		InputField inputField = objInputField.GetComponent<InputField>();

		// The result code picks the feedback: 0, 1 and 2 show language strings 10017, 10018 and
		// 10019; 3 only sends an analytics event; any other value does nothing.
		int result = Singleton<GiftCodeComponent>.Instance.UseGiftCode(inputField.text);

		if (result == 0)
		{
			UIUtils.ShowPopAlert(Singleton<StringConfMgr>.Instance.GetLanguage(10017));
		}
		if (result == 1)
		{
			UIUtils.ShowPopAlert(Singleton<StringConfMgr>.Instance.GetLanguage(10018));
		}
		if (result == 2)
		{
			UIUtils.ShowPopAlert(Singleton<StringConfMgr>.Instance.GetLanguage(10019));
		}
		if (result == 3)
		{
			//埋点
			U8SDKInterface.Instance.UMCollect("FunctionalPractice","Complete","兑换码");
		}
	}

	private void OnMusicChange(bool value)
	{
		// Toggles write straight to SoundMgr, the same switches PauseWin's toggles use.
		SingletonMono<SoundMgr>.Instance.MusicSwitch = value;
	}

	private void OnSoundChange(bool value)
	{
		SingletonMono<SoundMgr>.Instance.AudioSwitch = value;
	}
}
