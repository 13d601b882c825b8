/*
 * Runs a pop-up window that offers three ways to unlock a chapter, chosen by the stars earned in
 * the previous chapter: pay the Got currency only, pay gold plus Got once the first star threshold
 * is met, or unlock free once the second threshold is met. OnShow reads the chapter id, loads its
 * config and unlock conditions, and sets each cost label and button state. Each click handler
 * checks balances, records its choice in type and opens a shared confirmation through UIUtils.
 * OnCallBackOk then charges by that choice and unlocks the chapter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChapterUnLockWin : WindowBase
{
    private Text txtStartNum;
    private Text txtShopName;
    private AutoSizeImage imgShopIcon;
    private Button btnUnLock1;

    private Text txtDiamonds;
    private Button btnUnLock2;
    private Text txtStarNum2;
    private Text txtCostGold;
    private Text txtCostNiamonds;
    private Button btnUnLock3;
    private Text txtStarNum3;

    private Text txtDes;
    private Button btnClose;

    private Button btnDes;
    private GameObject objDes;

    /// <summary>
    /// Rows from ChapterConfMgr: row 0 holds the star count, gold cost and Got cost of the gold
    /// option, in that order. Only element 0 of row 1 is read, and it is the star count for the
    /// free option.
    /// </summary>
    List<int[]> unLockCondition;
    /// <summary>
    /// Stars earned in the previous chapter (chapterId - 1). OnShow compares it against both
    /// thresholds to decide which buttons work.
    /// </summary>
    private int lastStarNum;
    private ChapterConf cf;
    /// <summary>
    /// Option picked by the last click. OnCallBackOk reads it later to decide what to charge, so
    /// each click handler sets it before opening the confirmation.
    /// </summary>
    private ChapterUnlockType type;

    private int chapterId;

    public override WinType winType
    {
        get
        {
            return WinType.Pop;
        }
    }

    /// <summary>
    /// Layout position of the free button, plus a copy that keeps its y but takes the Got button's
    /// x. Both are captured once so that OnShow can switch between them each time the window opens.
    /// </summary>
    Vector3 btnUnLockPos3;
    Vector3 btnUnLockPos3Center;
    protected override void CacheComponent()
    {
        base.CacheComponent();
        txtStartNum = transform.Find("animObj/txtStartNum").GetComponent<Text>();
        txtShopName = transform.Find("animObj/txtShopName").GetComponent<Text>();
        imgShopIcon = transform.Find("animObj/imgShopIcon").GetComponent<AutoSizeImage>();
        btnUnLock1 = transform.Find("animObj/btnUnLock1").GetComponent<Button>();
        btnUnLock1.onClick.AddListener(OnClickUnLock1);
        txtDiamonds = transform.Find("animObj/btnUnLock1/txtDiamonds").GetComponent<Text>();
        btnUnLock2 = transform.Find("animObj/btnUnLock2").GetComponent<Button>();
        btnUnLock2.onClick.AddListener(OnClickUnLock2);
        txtStarNum2 = transform.Find("animObj/btnUnLock2/txtStartNum1").GetComponent<Text>();
        txtCostGold = transform.Find("animObj/btnUnLock2/txtCostGold").GetComponent<Text>();
        txtCostNiamonds = transform.Find("animObj/btnUnLock2/txtCostNiamonds").GetComponent<Text>();
        btnUnLock3 = transform.Find("animObj/btnUnLock3").GetComponent<Button>();
        btnUnLockPos3 = btnUnLock3.transform.localPosition;
        btnUnLockPos3Center = btnUnLockPos3;
        btnUnLockPos3Center.x = btnUnLock1.transform.localPosition.x;
        btnUnLock3.onClick.AddListener(OnClickUnLock3);
        txtStarNum3 = transform.Find("animObj/btnUnLock3/txtStartNum2").GetComponent<Text>();
        txtDes = transform.Find("animObj/objDes/txtDes").GetComponent<Text>();

        btnClose = transform.Find("animObj/btnClose").GetComponent<Button>();
        btnClose.onClick.AddListener(OnClickClose);

        btnDes = transform.Find("animObj/btnDes").GetComponent<Button>();
        btnDes.onClick.AddListener(OnClickDes);
        objDes = transform.Find("animObj/objDes").gameObject;
        type = ChapterUnlockType.Free;
    }

    protected override void AddListener()
    {

    }

    protected override void OnShow()
    {
        base.OnShow();
        objDes.gameObject.SetActive(false);
        // winDatas[0] must hold the chapter id as an int. It is kept in chapterId for the click
        // handlers and for the unlock itself.
        chapterId = (int)winDatas[0];
        cf = ChapterConfMgr.Instance.GetModel(chapterId);
        unLockCondition = ChapterConfMgr.Instance.GetUnLockCondition(chapterId);
        lastStarNum = MissionComponent.Instance.GetChapterStarNum(chapterId - 1);
        txtShopName.text = cf.Name;
        txtStartNum.text = lastStarNum.ToString();
        txtDes.text = StringConfMgr.Instance.GetLanguage(10005, cf.Name);
        imgShopIcon.SetSprite(cf.icon);

        int unlock_2Diamonds = cf.unlock_2;
        UIExp.setText(txtDiamonds, unlock_2Diamonds);
        // The bool passed is whether the balance covers the cost. For example, a cost of 50 with a
        // balance of 30 passes false.
        UIUtils.SetRedOrWirte(txtDiamonds, unlock_2Diamonds <= ItemComponent.Instance.Got);

        int star2Num = unLockCondition[0][0];
        UIExp.setText(txtStarNum2, star2Num);
        UIUtils.SetRedOrWirte(txtStarNum2, lastStarNum >= star2Num);
        int costGold = unLockCondition[0][1];
        UIExp.setText(txtCostGold, costGold);
        UIUtils.SetRedOrWirte(txtCostGold, costGold <= ItemComponent.Instance.Gold);
        int costDiamonds = unLockCondition[0][2];
        UIExp.setText(txtCostNiamonds, costDiamonds);
        UIUtils.SetRedOrWirte(txtCostNiamonds, costDiamonds <= ItemComponent.Instance.Got);

        int star3Num = unLockCondition[1][0];
        UIExp.setText(txtStarNum3, star3Num);
        UIUtils.SetRedOrWirte(txtStarNum3, lastStarNum >= star3Num);

        // The Got-only option is usable only below the first threshold. With thresholds of 10 and
        // 20 stars, 5 stars leaves only the Got option active. 12 stars disables it and enables
        // the gold option. 25 stars hides the gold option and enables the centred free button.
        btnUnLock1.interactable = lastStarNum < star2Num;
        UIUtils.SetGray(btnUnLock1.transform, lastStarNum >= star2Num);

        btnUnLock3.interactable = lastStarNum >= star3Num;
        UIUtils.SetGray(btnUnLock3.transform, lastStarNum < star3Num);

        // Once the free threshold is met, the gold option is hidden and the free button moves to
        // the centre. Otherwise the gold option is shown and the free button's original position
        // restored, because the window may have been shown centred before.
        if (lastStarNum >= star3Num)
        {
            btnUnLock2.gameObject.SetActive(false);
            btnUnLock3.transform.localPosition = btnUnLockPos3Center;
        }
        else
        {
            btnUnLock2.gameObject.SetActive(true);
            btnUnLock2.interactable = lastStarNum >= star2Num;
            UIUtils.SetGray(btnUnLock2.transform, !btnUnLock2.interactable);
            btnUnLock3.transform.localPosition = btnUnLockPos3;
        }
    }


    private void OnClickUnLock1()
    {
        // A short balance opens FreeGetGotWin and closes this window instead of asking for
        // confirmation. The charge itself is taken only in OnCallBackOk.
        if (ItemComponent.Instance.Got < cf.unlock_2)
        {
            //提示钻石不足 看视屏
            WindowMgr.Instance.OpenWin("FreeGetGotWin");
            U8SDKInterface.Instance.UMCollect("LookAd", "GetCurrency", "解锁商店钻石不足观看视屏");
            Hide();
            return;
        }
        type = ChapterUnlockType.CostDiamonds;
        cf = ChapterConfMgr.Instance.GetModel(chapterId);
        UIUtils.ShowConfirmationPopUpWin(StringConfMgr.Instance.GetLanguage(10021, cf.Name), OnCallBackOk);
    }

    private void OnClickUnLock2()
    {
        // Gold is checked before Got, so a player who lacks both is sent to the money tab of
        // StoreWin.
        if (ItemComponent.Instance.Gold < unLockCondition[0][1])
        {
            //提示金币不足 弹出商店
            WindowMgr.Instance.OpenWin("StoreWin", StoreTagType.Money);
            Hide();
            return;
        }
        if (ItemComponent.Instance.Got < unLockCondition[0][2])
        {
            //提示钻石不足 看视屏
            WindowMgr.Instance.OpenWin("FreeGetGotWin");
            Hide();
            return;
        }
        type = ChapterUnlockType.CostDiamondsAndGold;
        cf = ChapterConfMgr.Instance.GetModel(chapterId);
        UIUtils.ShowConfirmationPopUpWin(StringConfMgr.Instance.GetLanguage(10021, cf.Name), OnCallBackOk);
        
    }

    /// <summary>
    /// There is no balance check here because OnShow makes this button interactable only when the
    /// free threshold is met.
    /// </summary>
    private void OnClickUnLock3()
    {
        type = ChapterUnlockType.Free;
        cf = ChapterConfMgr.Instance.GetModel(chapterId);

        UIUtils.ShowConfirmationPopUpWin(StringConfMgr.Instance.GetLanguage(10021, cf.Name), OnCallBackOk);
    }

    /// <summary>
    /// Runs only after the player confirms. It charges by type, then hides this window, unlocks the
    /// chapter, shows ChapterUnlockTipWin and dispatches OnUnLockChapter, so listeners see the
    /// chapter as already unlocked.
    /// </summary>
    private void OnCallBackOk()
    {
        switch (type)
        {
            case ChapterUnlockType.CostDiamonds:
            {
                ItemComponent.Instance.SubMoney(ItemComponent.Instance.GotId, cf.unlock_2);
                U8SDKInterface.Instance.UMCollect("StoreShop", "ShopItem", "消耗钻石解锁店铺次数");
                U8SDKInterface.Instance.UMCollect("GoldBill", "GoldBill", "解锁店铺低星解锁次数");
                    
                }
                break;
            case ChapterUnlockType.CostDiamondsAndGold:
            {
                // Gold is taken before Got. Both amounts come from row 0 of unLockCondition, the
                // same values that OnClickUnLock2 checked.
                ItemComponent.Instance.SubMoney(ItemComponent.Instance.GoldId, unLockCondition[0][1]);
                ItemComponent.Instance.SubMoney(ItemComponent.Instance.GotId, unLockCondition[0][2]);
                U8SDKInterface.Instance.UMCollect("GoldBill", "GoldBill", "解锁店铺中星解锁次数");
                    
                }
                break;
            case ChapterUnlockType.Free:
                U8SDKInterface.Instance.UMCollect("GoldBill", "GoldBill", "解锁店铺高星解锁次数");
                break;
        }
        Hide();
        MissionComponent.Instance.UnLockChapter(chapterId);
        WindowMgr.Instance.OpenWin("ChapterUnlockTipWin", chapterId);
        EvtManager.Instance.DispatchEvent(EvtName.OnUnLockChapter);
    }

    private void OnClickClose()
    {
        Hide();
    }

    private void OnClickDes()
    {
        // Toggles the description panel, which OnShow always starts hidden.
        if (objDes.activeSelf)
        {
            objDes.gameObject.SetActive(false);
        }
        else
        {
            objDes.gameObject.SetActive(true);
        }
    }
}
