/*
 * Popup that lists the selected chapter's kitchens in a ZScrollView, sized by the count of sorted
 * kitchen configs. On show it plays an animation on CurrencyMenu chosen by the current scene's
 * name, and it may start guide step 15.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UpGradeWin : WindowBase
{
    private Button btnClose;
    ZScrollView zScroll;
    Image imgTipUp;
    Image imgTipDown;
    private GameObject CurrencyMenu;
    Animation ani;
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
        FitUi();
        this.zScroll = transform.Find("animObj/ZScrollView").GetComponent<ZScrollView>();
        this.btnClose = transform.Find("animObj/btnClose").GetComponent<Button>();
        this.btnClose.onClick.AddListener(OnClickClose);
        this.imgTipUp = transform.Find("animObj/imgTipUp").GetComponent<Image>();
        this.imgTipDown = transform.Find("animObj/imgTipDown").GetComponent<Image>();
        this.CurrencyMenu = transform.Find("CurrencyMenu").gameObject;
        this.ani = CurrencyMenu.GetComponent<Animation>();
    }

    protected override void AddListener()
    {
    }

    protected override void OnShow()
    {
        base.OnShow();
        var kitchenConfs = Singleton<KitchenComponent>.Instance.GetSortKitchenConfData(Singleton<MissionComponent>.Instance.SelectChapter);
        // Only the count is passed, so the scroll view must get each item's data elsewhere.
        this.zScroll.Init(kitchenConfs.Count);
        var curScene = Singleton<SceneMgr>.Instance.GetCurScene();
        // Scenes other than these two play no CurrencyMenu animation.
        if (curScene.name == "MainScene")
        {
            this.ani.Play("effectAni");

        }
        else if (curScene.name == "FightScene")
        {
            this.ani.Play("openAni");
        }

        // Step 15 opens only after guide step 12 is complete, while kitchen 111 is still at level
        // 1 and step 15 is not done yet.
        if (Singleton<KitchenComponent>.Instance.GetKitchenLevel(SceneType.NORAML, 111) == 1)
        {
            if (Singleton<GuideComponent>.Instance.Complated(12))
            {
                if (!Singleton<GuideComponent>.Instance.Complated(15))
                {
                    Singleton<GuideComponent>.Instance.Show(15);
                }
            }
        }
    }
    private void OnClickClose()
    {
        Hide();
    }
}
