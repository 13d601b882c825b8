/*
 * Fills and runs the result pop-up shown after an endless-mode fight. When the window opens, it
 * reads gold, combo and target data from MissionComponent, stores a new best target count, decides
 * whether to offer the ad-doubling button, and works out hasGift. A rewarded ad can pay out the
 * gold a second time and animates the shown total. An animation clip event counts the combo bonus
 * into the gold total. Next and Close both load MainScene and pass hasGift along with a different
 * code, 5 or 3.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EndLessFightEndWin:WindowBase {
	
	public override WinType winType => WinType.Pop;

	private Text txtWinGold;

	private Button btnNext;
	
	private Button btnDouble;

	private Button btnClose;

	private MissionConf conf;
	
	private Text txtLjReward;
	
	private Image imgMultiply;
	
	private Text txtLjNum;
	
	private Image imgNewRecord;
	
	
	private Text txtCurScore;

	
	private Text txtHisScore;

	private int rewardGold;

	public FightEndWinBatter batter;
	
	private Tweener tweener;
	
	private Vector3 centerPosition;
	
	private Vector3 defaultPosition;
	
	private bool hasGift;
	

	private ClipEventAttach clipEventAttachLjReward;

	protected override void CacheComponent() {
		base.CacheComponent();
		txtWinGold = transform.Find("animObj/txtWinGold").GetComponent<Text>();
		
		btnNext = transform.Find("animObj/btnNext").GetComponent<Button>();
		btnNext.onClick.AddListener(OnClickNext);
		
		btnDouble = transform.Find("animObj/btnDouble").GetComponent<Button>();
		btnDouble.onClick.AddListener(OnClickDouble);

		btnClose = transform.Find("animObj/btnClose").GetComponent<Button>();
		btnClose.onClick.AddListener(OnClickClose);
		
		txtLjReward = transform.Find("animObj/objLjReward/txtLjReward").GetComponent<Text>();

		imgMultiply = transform.Find("animObj/objMaxLianJi/imgMultiply").GetComponent<Image>();

		txtLjNum = transform.Find("animObj/objMaxLianJi/txtLjNum").GetComponent<Text>();

		imgNewRecord = transform.Find("animObj/imgNewRecord").GetComponent<Image>();

		batter = transform.GetComponent<FightEndWinBatter>();
		// defaultPosition is the Next button's placed position. centerPosition keeps its y and z
		// but sets x to 0, so Next sits centred when Double is hidden.
		defaultPosition = new Vector3(btnNext.transform.localPosition.x,btnNext.transform.localPosition.y,btnNext.transform.localPosition.z);
		centerPosition = new Vector3(0,btnNext.transform.localPosition.y,btnNext.transform.localPosition.z);
		txtCurScore = transform.Find("animObj/txtCurTargetNum").GetComponent<Text>();
		
		txtHisScore = transform.Find("animObj/txtRecordTarget").GetComponent<Text>();

		clipEventAttachLjReward = transform.GetComponent<ClipEventAttach>();
		// The clip event on this object calls LjRewardAnimation.
		clipEventAttachLjReward.SetEventBack(LjRewardAnimation);
	}
	
	protected override void AddListener() {}
	
	protected override void OnShow() {
		base.OnShow();
		conf = MissionComponent.Instance.GetCurMissionConf();
		rewardGold = 0;
		UpdateWinData();
	}

	private void UpdateWinData() {
		btnDouble.gameObject.SetActive(true);
		rewardGold = MissionComponent.Instance.CurGold;
		UIExp.setText(txtWinGold,rewardGold);
		
		txtLjReward.text = "+" + MissionComponent.Instance.BatterGold;
		txtLjNum.text = MissionComponent.Instance.MaxBatterNum.ToString();
		// Combo count modulo 3 chooses the font and background; for example, a combo of 7 uses
		// index 1. Both arrays need at least three entries.
		txtLjNum.font = batter.fonts[MissionComponent.Instance.MaxBatterNum % 3];
		imgMultiply.sprite = batter.multiplybgs[MissionComponent.Instance.MaxBatterNum % 3];
		btnNext.transform.localPosition = new Vector3(-200,btnNext.transform.localPosition.y,btnNext.transform.localPosition.z);
		if (MissionComponent.Instance.BatterGold <= 0) {
			txtLjReward.gameObject.SetActive(false);
		}
		else {
			txtLjReward.gameObject.SetActive(true);
		}

		// Stops a gold tween left over from an earlier showing so it cannot overwrite the new
		// text.
		if (tweener != null) {
			tweener.Kill();
		}
		if (MissionComponent.Instance.UpdateBatterRecord()) {
			imgNewRecord.gameObject.SetActive(true);
		}
		else {
			imgNewRecord.gameObject.SetActive(false);
		}
		// Double is offered only when the selected mission is not in the no-double list and
		// LookAdDouble accepts this reward.
		if (!GlobalConfMgr.Instance.GetNoDoubleLevel().Contains(MissionComponent.Instance.SelectMission)&&MissionComponent.Instance.LookAdDouble(rewardGold)) {
			btnNext.transform.localPosition = defaultPosition;
			btnDouble.gameObject.SetActive(true);
		}
		else {
			btnNext.transform.localPosition = centerPosition;
			btnDouble.gameObject.SetActive(false);
		}
		
		
		// The old record is read before it is saved, so hasGift compares the previous best with
		// this run.
		var record = MissionComponent.Instance.GetEndLessTargetRecord(conf.id);
		UIExp.setText(txtHisScore,record);
		var curNum = MissionComponent.Instance.CurTargetNum.Value;
		if (record < curNum) {
			MissionComponent.Instance.SaveEndLessTargetRecord(conf.id,curNum);
		}
		UIExp.setText(txtCurScore,curNum);
		
		
		var max = Mathf.Max(conf.tGold,conf.tGood,conf.tFood);
		
		// True only when this run first reaches the highest of the three thresholds. For example,
		// thresholds 10, 20 and 15 give max 20; an old record of 18 with 22 now gives true, and an
		// old record of 20 gives false.
		hasGift = record < max && curNum >= max;
	}

	private void OnClickNext() {
		DufaltHide();
		SceneMgr.Instance.EnterScene("MainScene");
		// The callback runs once MainScene is entered; code 5 marks leaving through Next.
		SceneMgr.Instance.SetEnterCallBack(() => {
			(SceneMgr.Instance.GetCurScene() as MainScene).ComeFormFight(5,hasGift);
		});
	}

	private void OnClickDouble() {
		AdManager.Instance.ShowRewardAd(OnReward);
	}
	
	/// <summary>
	/// A failed or skipped ad leaves the window as it was.
	/// </summary>
	private void OnReward(bool result) {
		if (result) {
			TaskComponent.Instance.TaskComplate(TaskType.Task8,1,1);
			// Zero gold skips the payout and the tween, but Task8 still counts and the button
			// still hides.
			if (rewardGold > 0) {
				ItemComponent.Instance.AddMoney(ItemComponent.Instance.GoldId,rewardGold);
				TaskComponent.Instance.TaskComplate(TaskType.Task6,ItemComponent.Instance.GoldId,rewardGold);
				if (tweener != null) {
					tweener.Kill();
				}
				// Counts the shown gold up to twice the reward in one second, rounded down; 120
				// becomes 240.
				tweener = DOTween.To(value =>
				{
					var reward = Math.Floor(value);
					txtWinGold.text = reward.ToString();
				}, rewardGold, rewardGold * 2, 1).SetEase(Ease.OutCirc);
			}
			btnDouble.gameObject.SetActive(false);
			btnNext.transform.localPosition = centerPosition;
		}
	}

	private void OnClickClose() {
		DufaltHide();
		SceneMgr.Instance.EnterScene("MainScene");
		// Same as Next, but passes code 3.
		SceneMgr.Instance.SetEnterCallBack(() => {
			(SceneMgr.Instance.GetCurScene() as MainScene).ComeFormFight(3,hasGift);
		});
	}
	
	private void LjRewardAnimation(AnimationEvent evt) {
		if (MissionComponent.Instance.BatterGold > 0) {
			// Starts below the total by the combo bonus so the bonus appears to flow in: with 300
			// total and 50 bonus, gold goes from 250 to 300 while the bonus text drops from 50 to
			// 0. It is stored in tweener so that later refreshes or payouts can stop it.
			tweener = DOTween.To(value =>
			{
				var reward = Math.Floor(value);
				txtWinGold.text = reward.ToString();
			}, rewardGold - MissionComponent.Instance.BatterGold, rewardGold, 1.5f).SetEase(Ease.OutCirc);
			var tr = DOTween.To(value =>
			{
				var reward = Math.Floor(value);
				txtLjReward.text = reward.ToString();
			}, MissionComponent.Instance.BatterGold, 0, 1.5f).SetEase(Ease.OutCirc);
			tr.onComplete += delegate
			{
				tr.Kill();
			};
		}
	}
}
