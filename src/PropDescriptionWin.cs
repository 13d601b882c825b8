/*
 * Popup that lists every item config entry in a scroll view rebuilt on each show, with a close
 * button that hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PropDescriptionWin : WindowBase
{
	private Button btnClose;
	private ZScrollView zScroll;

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
		zScroll = transform.Find("animObj/ZScrollView").GetComponent<ZScrollView>();
	}

	protected override void AddListener()
	{
	}

	protected override void OnShow()
	{
		base.OnShow();
		// One cell for each row of the item table.
		zScroll.Init(Singleton<ItemConfMgr>.Instance.GetAllModel().Length, true);
	}

	private void OnClickClose()
	{
		this.Hide();
	}
}
