/*
 * Offers an amount of the GotId currency, read from GlobalConfMgr.GetFreeGetGot, in exchange for
 * watching a reward ad. The OK button starts the ad. Only a completed ad records task progress,
 * adds the currency, opens TipWin with that one reward and hides the window; a failed ad leaves
 * the window open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FreeGetGotWin : WindowBase
{

    private Button btnClose;
    private Image imgIcon;
    private Image imgEffects;
    private Text txtNum;
    private Button btnOk;

    private Tweener tweener;

    private Vector3 angle;

    private List<TipWinData> tipItems;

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
        imgIcon = transform.Find("animObj/imgIcon").GetComponent<Image>();
        imgEffects = transform.Find("animObj/imgEffects").GetComponent<Image>();
        txtNum = transform.Find("animObj/txtNum").GetComponent<Text>();
        btnOk = transform.Find("animObj/btnOk").GetComponent<Button>();
        btnOk.onClick.AddListener(OnClickOk);
        angle = new Vector3(0, 0, 360);
        tipItems = new List<TipWinData>();
    }

    protected override void AddListener()
    {
    }

    protected override void OnShow()
    {
        base.OnShow();
        // The amount is read again on every show, so the label follows the current config value.
        txtNum.text = "x" + GlobalConfMgr.Instance.GetFreeGetGot().ToString();
    }


    void OnClickClose()
    {
        Hide();
    }

    void OnClickOk()
    {
        AdManager.Instance.ShowRewardAd(OnShowReward);
    }

    void OnShowReward(bool result)
    {
        ZLogger.Log("视屏是否播放完成：" + result.ToString());
        if (result)
        {
            TaskComponent.Instance.TaskComplate(TaskType.Task8, 1, 1);
            // The same GetFreeGetGot value is used for the amount added and for the amount in the
            // tip, so both match the label.
            ItemComponent.Instance.AddMoney(ItemComponent.Instance.GotId, GlobalConfMgr.Instance.GetFreeGetGot(), false);
            // The list is reused between rewards and is cleared first, so TipWin receives only
            // this single entry.
            tipItems.Clear();
            TipWinData data = new TipWinData();
            data.itemId = ItemComponent.Instance.GotId;
            data.quality = 0;
            data.num = GlobalConfMgr.Instance.GetFreeGetGot();
            tipItems.Add(data);
            WindowMgr.Instance.OpenWin("TipWin", tipItems);
            Hide();
        }
    }
}
