/*
 * Shows the current chapter's mission list, a star progress bar toward the next chapter gift, and
 * a gift preview that can be toggled open and shut. OnShow fills the scroll view from the
 * chapter's missions, works out the star target from the chapter config, and scrolls near the
 * first mission without full stars. The gift button and a TimerMgr timer share giftShow and timer.
 * Opening the preview starts the timer, and HideGift, the button or OnHide clears it.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public class MissionWin : WindowBase
{
	private Text txtName;
	private Text txtStar;

	private Button btnClose;
	private Button btnGift;
	private ZScrollView zScroll;

	/// <summary>
	/// True while the gift preview is open; each gift button click flips between showing and hiding
	/// on this flag.
	/// </summary>
	private bool giftShow = false;
	private GiftItems giftItems;
	private Image imgProgress;
	private RectTransform rectGift;
	/// <summary>
	/// Auto-hide timer from TimerMgr, set back to null by HideGift and OnHide.
	/// </summary>
	private TimerData timer;
	private ZHorizontalLayoutGroup giftLayout;
	private GameObject objOpen;
	private GameObject objClose;
	private Animation aniGift;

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
		giftItems = transform.Find("animObj/objGift/GiftItems").GetComponent<GiftItems>();
		rectGift = transform.Find("animObj/objGift").GetComponent<RectTransform>();
		txtName = transform.Find("animObj/txtName").GetComponent<Text>();
		btnClose = transform.Find("animObj/btnClose").GetComponent<Button>();
		btnGift = transform.Find("animObj/btnGift").GetComponent<Button>();

		// Opening refreshes the layout before the showgift animation and starts a timer of 3 that
		// calls HideGift, so the preview closes by itself unless it is clicked shut first.
		btnGift.onClick.AddListener(() =>
		{
			if (giftShow)
			{
				HideGift();
			}
			else
			{
				giftLayout.Refresh();
				giftShow = true;
				aniWin.Play("showgift");
				timer = SingletonMono<TimerMgr>.Instance.AddTimer(3, HideGift);
			}
		});

		imgProgress = transform.Find("animObj/imgProgress").GetComponent<Image>();
		zScroll = transform.Find("animObj/ZScrollView").GetComponent<ZScrollView>();
		txtStar = transform.Find("animObj/txtStar").GetComponent<Text>();

		btnClose.onClick.AddListener(OnClickClose);
		giftLayout = giftItems.GetComponent<ZHorizontalLayoutGroup>();

		objOpen = transform.Find("animObj/btnGift/objOpen").gameObject;
		objClose = transform.Find("animObj/btnGift/objClose").gameObject;
		aniGift = btnGift.GetComponent<Animation>();
	}

	protected override void AddListener()
	{
	}

	protected override void OnHide()
	{
		base.OnHide();
		// Collapses the gift panel and hands any pending auto-hide timer back to TimerMgr, so the
		// next show starts with the preview hidden.
		rectGift.sizeDelta = Vector2.zero;
		SingletonMono<TimerMgr>.Instance.Reset(timer);
		timer = null;
	}
	private void HideGift()
	{
		SingletonMono<TimerMgr>.Instance.Reset(timer);
		timer = null;
		aniWin.Play("hidegift");
		giftShow = false;
	}

	protected override void OnShow()
	{
		base.OnShow();
		giftShow = false;
		ChapterConf chapterConf = Singleton<MissionComponent>.Instance.GetCurChapterConf();
		Dictionary<int, MissionConf> missions = Singleton<ChapterConfigHepler>.Instance.GetMissions(chapterConf.id);
		zScroll.Init(missions.Count);

		int starNum = Singleton<MissionComponent>.Instance.GetChapterStarNum(Singleton<MissionComponent>.Instance.SelectChapter);
		// Star count needed for the next gift; it is also the key into chapterConf.gifts.
		int getGiftStar = chapterConf.GetGiftStar(starNum);

		// When 999 comes back, the target becomes the current star count, so the bar reads full
		// (for example 12/12), and the gift button is disabled with its animation stopped.
		if (getGiftStar == 999)
		{
			getGiftStar = starNum;
			objClose.SetActive(false);
			objOpen.SetActive(true);
			btnGift.enabled = false;
			aniGift.Stop();
		}
		else
		{
			objClose.SetActive(true);
			objOpen.SetActive(false);
			btnGift.enabled = true;
			aniGift.Play();
			giftItems.SetData(chapterConf.gifts[getGiftStar]);
		}

		UIExp.setText(txtStar, string.Format("{0}/{1}", starNum, getGiftStar));
		imgProgress.fillAmount = starNum * 1.0f / getGiftStar;
		UIExp.setText(txtName, chapterConf.Name);


		// Looks for the first mission, in dictionary order, with fewer than 3 stars; the break
		// keeps only that first match.
		int firstUnfinished = 0;
		int minStar = 3;
		for (int i = 0; i < missions.Count; i++)
		{
			int missionStar = Singleton<MissionComponent>.Instance.GetMissionStarNum(missions.ElementAt(i).Value.id);
			if (missionStar < minStar)
			{
				minStar = missionStar;
				firstUnfinished = i;
				break;
			}
		}
		// Passes the index minus 3. If the first unfinished mission is at index 5, the call gets
		// 2; if every mission has 3 stars, the index stays 0 and the call gets -3.
		zScroll.UpdateContentPosition(firstUnfinished - 3);
	}

	private void OnClickClose()
	{
		this.Hide();
	}
}
