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
		// The cell count is fixed at 5, so items past index 4 are never listed.
		zScroll.Init(5, true);
	}

	private void OnClickClose()
	{
		this.Hide();
	}
}
