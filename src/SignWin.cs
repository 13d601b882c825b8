/*
 * Seven-day sign-in popup. CacheComponent binds the seven day buttons to the first seven
 * SignComponent configs once and fills in each reward's name, count and icon. initData runs on
 * every show to bind the clicks again, paint each day by its SignState and record the claimable
 * day in todaySign. OnClickReceive claims that day's reward. The close button plays a closing
 * animation, and its event handler OnCloseAni hides the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SignWin : WindowBase
{
	private Button objSign1;
	private Button objSign2;
	private Button objSign3;
	private Button objSign4;
	private Button objSign5;
	private Button objSign6;
	private Button objSign7;
	private Button btnClose;

	/// <summary>
	/// Day buttons in order, so index i is day i + 1.
	/// </summary>
	private Button[] btnSign;
	/// <summary>
	/// 今日可领取的奖励
	/// </summary>
	private int todaySign;
	private Animation ani;
	private ClipEventAttach clipEventAttach;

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
		objSign1 = transform.Find("animObj/GameObject/btnSign1").GetComponent<Button>();
		objSign2 = transform.Find("animObj/GameObject/btnSign2").GetComponent<Button>();
		objSign3 = transform.Find("animObj/GameObject/btnSign3").GetComponent<Button>();
		objSign4 = transform.Find("animObj/GameObject/btnSign4").GetComponent<Button>();
		objSign5 = transform.Find("animObj/GameObject/btnSign5").GetComponent<Button>();
		objSign6 = transform.Find("animObj/GameObject/btnSign6").GetComponent<Button>();
		objSign7 = transform.Find("animObj/GameObject/btnSign7").GetComponent<Button>();
		btnClose = transform.Find("animObj/btnClose").GetComponent<Button>();
		btnClose.onClick.AddListener(OnClickClose);

		clipEventAttach = transform.GetComponent<ClipEventAttach>();
		// OnCloseAni and OnOpenAni are registered with ClipEventAttach; OnCloseAni is where the
		// window is hidden after the close animation.
		clipEventAttach.SetEventBack(OnCloseAni);
		clipEventAttach.SetEventBack(OnOpenAni);
		ani = transform.GetComponent<Animation>();

		btnSign = new Button[7] { objSign1, objSign2, objSign3, objSign4, objSign5, objSign6, objSign7 };

		// At least seven configs are needed, since datas[i] is read for each button; only the
		// first item, count and quality of each config are shown.
		SignConf[] datas = Singleton<SignComponent>.Instance.signConfs;
		for (int i = 0; i < btnSign.Length; i++)
		{
			SignConf signConf = datas[i];
			Image imgIcon = btnSign[i].transform.Find("imgIcon").GetComponent<Image>();
			Text TxtName = btnSign[i].transform.Find("txtName").GetComponent<Text>();
			Text TxtNum = btnSign[i].transform.Find("txtNum").GetComponent<Text>();

			ItemConf itemConf = Singleton<ItemConfMgr>.Instance.GetModel(signConf.itemid[0]);
			TxtName.text = itemConf.Name;
			TxtNum.text = "x" + signConf.num[0].ToString();

			string icon = "";
			// Gold and the GotId item add a quality suffix to their sprite name, so quality 2
			// loads the icon name followed by _2.
			if (itemConf.id == Singleton<ItemComponent>.Instance.GoldId || itemConf.id == Singleton<ItemComponent>.Instance.GotId)
			{
				icon = itemConf.icon + "_" + signConf.quality[0].ToString();
			}
			else
			{
				icon = itemConf.icon;
			}

			// The prefab test and load use the raw itemConf.icon, so the quality suffix applies
			// only to sprites. A prefab icon disables the Image, so only the instance shows.
			if (itemConf.icon.Contains( "_Prefab")==true)
			{
				Singleton<ResMgr>.Instance.InstantiateAsync(itemConf.icon, (obj) =>
				{

					obj.transform.localPosition = Vector3.zero;
					

				}, imgIcon.transform, false);

				imgIcon.enabled = false;
			}
			else
			{
				imgIcon.enabled = true;

				UIExp.setSprite(imgIcon, icon, () =>
				{
					imgIcon.SetNativeSize();
				});
			}
		}
	}

    protected override void AddListener()
    {
    }

    protected override void OnShow()
    {
        base.OnShow();
        initData();
    }

    private void initData()
    {
        SignConf[] datas = Singleton<SignComponent>.Instance.signConfs;
        for (int i = 0; i < btnSign.Length; i++)
        {
            SignConf signConf = datas[i];
            Image imgState = btnSign[i].transform.Find("img_ylq").GetComponent<Image>();
            ItemConf itemConf = Singleton<ItemConfMgr>.Instance.GetModel(signConf.itemid[0]);
            Button btnIn = btnSign[i];
            // A fresh copy on each pass, so each click handler keeps its own day; a captured i
            // would give every handler the loop's final value.
            int day = i + 1;
            // Clearing first keeps one handler per button across repeated shows.
            btnIn.onClick.RemoveAllListeners();
            btnIn.onClick.AddListener(() =>
            {
                OnClickReceive(day);
            });
            Image btnBg = btnIn.GetComponent<Image>();
            SignState state = Singleton<SignComponent>.Instance.CheckSignState(i + 1);
            switch (state)
            {
				case SignState.Signed:
					#region 
					string signedBg = "btn_neikuang2";
					// The seventh button has its own background for each state.
					if (i == btnSign.Length - 1)
					{
						signedBg = "btnSign7Bg1";
					}
					UIExp.setSprite(btnBg, signedBg, () =>
					{
						btnBg.SetNativeSize();
					});
					imgState.gameObject.SetActive(true);
					#endregion
					break;
				case SignState.CanSign:
						#region
						string canSignBg = "btn_yilingqu";
					if (i == btnSign.Length - 1)
					{
						canSignBg = "btnSign7Bg2";
					}
					UIExp.setSprite(btnBg, canSignBg, () =>
					{
						btnBg.SetNativeSize();
					});
					imgState.gameObject.SetActive(false);
                    // Remembers the claimable day for OnClickReceive.
                    todaySign = i + 1;
					#endregion
					break;
				case SignState.NoSign:
					#region 
					string noSignBg = "btn_neikuang1";
					if (i == btnSign.Length - 1)
					{
						noSignBg = "btnSign7Bg";
					}
					UIExp.setSprite(btnBg, noSignBg, () =>
					{
						btnBg.SetNativeSize();
					});
					imgState.gameObject.SetActive(false);
					#endregion
					break;
                default:
                    break;
            }
        }
    }

    private void OnClickReceive(int day)
    {
        // The state is checked again on click, not taken from what initData painted.
        SignState state = Singleton<SignComponent>.Instance.CheckSignState(day);
        switch (state)
        {
            case SignState.Signed:
				//应该播放的是灰色声效
				SingletonMono<SoundMgr>.Instance.PlaySound(3);
				UIUtils.ShowPopAlert(Singleton<StringConfMgr>.Instance.GetLanguage(10550));
				break;
            case SignState.CanSign:
                // Only the day recorded in todaySign can be claimed. Setting it to 0 afterwards
                // makes this branch ignore further clicks until initData records a day again.
                if (day == todaySign)
                {
                    SingletonMono<SoundMgr>.Instance.PlaySound(65);
                    Singleton<SignComponent>.Instance.UpdateSignData(day);
                    // Repaints only the claimed button: day 3, for example, gets btnSign[2]
                    // switched to the signed background with its claimed mark shown.
                    Image btnBg = btnSign[todaySign - 1].GetComponent<Image>();
                    Image imgState = btnSign[todaySign - 1].transform.Find("img_ylq").GetComponent<Image>();
                    string bg = "btn_neikuang2";
                    if (day == btnSign.Length)
                    {
                        bg = "btnSign7Bg1";
                    }
                    UIExp.setSprite(btnBg, bg,()=>{
                        btnBg.SetNativeSize();
                    });
                    imgState.gameObject.SetActive(true);
                    todaySign = 0;
                    Singleton<SignComponent>.Instance.GetReward(day);
                    // After the reward is granted, listeners are told to refresh red points, and
                    // the day number goes out as the analytics label.
                    Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnTriggleRedPoint);
                    U8SDKInterface.Instance.UMCollect("FunctionalPractice", "Complete", day.ToString());
                }
                break;
            case SignState.NoSign:
				//应该播放的是灰色声效
				SingletonMono<SoundMgr>.Instance.PlaySound(3);
				UIUtils.ShowPopAlert(Singleton<StringConfMgr>.Instance.GetLanguage(10551));
                break;
            default:
                break;
        }
    }

    private void OnClickClose()
    {
         // Only starts the closing animation; Hide runs from OnCloseAni.
         ani.Play("signCloseAni");
    }

    private void OnOpenAni(AnimationEvent evt)
    {
    
    }

    private void OnCloseAni(AnimationEvent evt)
    {
        Hide();
    }
}
