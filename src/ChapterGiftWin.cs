/*
 * Main-layer window that, when components are cached, looks up a progress image, a star text and a
 * gift object under its transform; it registers no listeners, and showing it runs only the base
 * logic.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChapterGiftWin : WindowBase
{
    public override WinType winType { get { return WinType.Main;} }
    private Image imgProgress;
    private Text txtStar;
    private GameObject objGift;

    protected override void CacheComponent()
    {
        base.CacheComponent();
        imgProgress = transform.Find("imgProgress").GetComponent<Image>();
        txtStar = transform.Find("txtStar").GetComponent<Text>();
        objGift = transform.Find("objGift").gameObject;
    }

    protected override void AddListener()
    {
    }

    protected override void OnShow()
    {
        base.OnShow();
    }
}
