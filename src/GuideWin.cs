/*
 * Shows a dimmed overlay that cuts a hole over one configured target, rings it with an outline,
 * points a hand at it and shows a text bubble, pausing GamePlay while it is visible.
 * CacheComponent indexes the HolePos and TalkPos children by a number in their names. OnShow takes
 * a GuideConf from winDatas[0], and DelayShow runs either at once or after the configured delay.
 * DelayShow looks up the hole and bubble by the config id, shifts them for the screen inset and
 * sets how clicks are handled. A reported click hides the guide through GuideComponent, and OnHide
 * resumes play and clears the HoleImage callbacks.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GuideWin : WindowBase
{
    //png
    private Image image;

    //content
    Dictionary<int, RectTransform> holePosMap;
    /// <summary>
    /// Bubble objects keyed the same way as holePosMap; all start inactive, and only the one
    /// matching the config id is shown.
    /// </summary>
    Dictionary<int, GameObject> talkMap;
    /// <summary>
    /// Hole picked for the current config; TryGetValue leaves it null when the id has no entry,
    /// which ClickInTarget and OnHide check.
    /// </summary>
    RectTransform curHole;
    HoleImage holeImage;
    GameObject curTalk;
    Transform hand;
    private GuideConf guideConf;
    /// <summary>
    /// Shape handed to HoleImage, kept so OnClickBlack can reapply the same hole.
    /// </summary>
    private HoleType holeType;

    /// <summary>
    /// Outline ring; DelayShow reparents it under the current hole so it sits on the hole's
    /// position.
    /// </summary>
    private RectTransform line;

    /// <summary>
    /// Position used to move the hand or a hole out of the way instead of deactivating it.
    /// </summary>
    private Vector3 offScreenPos = new Vector3(2000, 0, 0);


    public override WinType winType => WinType.Tip;

    protected override void CacheComponent()
    {
        base.CacheComponent();

        image = transform.GetComponent<Image>();
        holePosMap = new Dictionary<int, RectTransform>();
        talkMap = new Dictionary<int, GameObject>();
        holeImage = transform.GetComponent<HoleImage>();
        line = transform.Find("line").GetComponent<RectTransform>();
        line.gameObject.SetActive(false);

        var holeRoot = transform.Find("HolePos");
        holeRoot.gameObject.SetActive(true);
        // Each child name is split on '_': part 1 is parsed as the int key and part 2 is read
        // later as the shape. int.Parse throws on a non-number and Add throws on a repeated id.
        // The Image is disabled, so the child only supplies a position and size for HoleImage.
        foreach (Transform tran in holeRoot)
        {
            var nameParts = tran.name.Split('_');
            var holeRect = tran.GetComponent<RectTransform>();
            tran.GetComponent<Image>().enabled = false;
            holePosMap.Add(int.Parse(nameParts[1]), holeRect);
            tran.gameObject.SetActive(true);
        }

        var talkRoot = transform.Find("TalkPos");
        // Bubble children need the same id at part 1 of the name; they are hidden here and shown
        // one at a time.
        foreach (Transform tran in talkRoot)
        {
            var nameParts = tran.name.Split('_');
            talkMap.Add(int.Parse(nameParts[1]), tran.gameObject);
            tran.gameObject.SetActive(false);
        }
        talkRoot.gameObject.SetActive(true);

        hand = transform.Find("objHandle");
    }

    /// <summary>
    /// Moves a hole or bubble down by adapt mode: 1 shifts it by half the inset height, 2 by curY,
    /// 3 by the full inset; 0 or any other value leaves it. Example: an inset of 80 UI units with
    /// adapt 1 moves y from 400 to 360. The shift is added to the current position, so a second
    /// call on the same object moves it again.
    /// </summary>
    private void FitPos(RectTransform tran,GuideConf guideConf,float curY,float hairHight)
    {
        if (guideConf == null)
            return;

        switch (guideConf.adapt)
        {
            case 0:
                break;
            case 1:
                tran.anchoredPosition = new Vector2(tran.anchoredPosition.x, tran.anchoredPosition.y - hairHight*0.5f);
                break;
            case 2:
                tran.anchoredPosition = new Vector2(tran.anchoredPosition.x, tran.anchoredPosition.y - curY);
                break;
            case 3:
                tran.anchoredPosition = new Vector2(tran.anchoredPosition.x, tran.anchoredPosition.y - hairHight);
                break;
            default:
                break;
        }
    }

    protected override void AddListener()
    {

    }

    protected override void OnShow()
    {
        base.OnShow();
        // The window expects a GuideConf as its first data item.
        guideConf = winDatas[0] as GuideConf;

        // With a delay the overlay is made fully transparent and the hand is parked, so nothing is
        // visible until the timer calls DelayShow.
        if (guideConf.delay > 0)
        {
            image.color = new Color(0, 0, 0, 0);
            SingletonMono<TimerMgr>.Instance.AddTimer(guideConf.delay, DelayShow);
            hand.position = offScreenPos;
        }
        else
        {
            DelayShow();
        }

        ZLogger.Log("开始新手：" + guideConf.id);
    }

    private void DelayShow()
    {
        // The pause here is matched by Continue in OnHide.
        SingletonMono<GamePlay>.Instance.Pause();
        var height = Screen.height;
        var camera = Camera.main;
        var safeheight = Screen.safeArea.height;
        var rect = transform.GetComponent<RectTransform>().rect;
        // rateH is UI units per world unit: the window height over the camera's visible world
        // height. Example: rect height 1920 and orthographicSize 5 give 192, so a camera at y = 2
        // gives curY = 384.
        var rateH = rect.height / (camera.orthographicSize * 2);
        var pos = camera.transform.position;
        float curY = rateH * pos.y;
        // The notch inset is screen height minus safe-area height, in pixels, turned into UI units
        // (the window spans the canvas); 0 on screens without a notch.
        float hairHight = (height - safeheight) * rect.height / height;
        // Dim to 35% black; the overlay may have been transparent during the delay.
        image.color = new Color(0, 0, 0, 0.35f);
        if(holePosMap.TryGetValue(guideConf.id,out curHole))
        {
            // Name part 2 picks the shape. "none" parks the hole off screen but still takes the
            // circle setup below. "rect" uses the rectangle outline at 1.3 times the hole size.
            // Anything else gets a circle outline scaled by HoleImage.ScaleRange.
            string[] nameParts = curHole.name.Split('_');
            holeType = HoleType.Circel;
            if (nameParts[2] == "none")
            {
                curHole.position = offScreenPos;
            }
            if (nameParts[2] == "rect")
            {
                holeType = HoleType.Rect;
                UIExp.setSprite(line.GetComponent<Image>(), "guide_rectline");
                line.sizeDelta = curHole.sizeDelta * 1.3f;
            }
            else
            {
                UIExp.setSprite(line.GetComponent<Image>(), "guide_cicleline");
                line.sizeDelta = curHole.sizeDelta * holeImage.ScaleRange;
            }

            // The hole is shifted before HoleImage reads it and before the hand copies its
            // position, so all three line up.
            FitPos(curHole,guideConf, curY, hairHight);
            holeImage.SetSingleTargetHole(curHole, holeType);

            hand.position = curHole.position;

            // Parenting the outline to the hole centres it there; the rectangle outline is raised
            // by a tenth of its own height.
            line.SetParent(curHole);
            if (holeType == HoleType.Rect)
            {
                line.anchoredPosition = new Vector2(0, line.rect.height * 0.1f);
            }
            else
            {
                line.anchoredPosition = Vector2.zero;
            }
            // Turning the outline off and then on again makes Unity run its components' disable
            // and enable handling anew.
            line.gameObject.SetActive(false);
            line.gameObject.SetActive(true);
        }
        else
        {
            // No hole for this id: the hand is parked, but the dimmed overlay and any bubble still
            // show.
            hand.position = offScreenPos;
        }
        if (talkMap.TryGetValue(guideConf.id, out curTalk))
        {
            FitPos(curTalk.GetComponent<RectTransform>(), guideConf, curY, hairHight);
            curTalk.gameObject.SetActive(true);
            UIExp.setText(curTalk.transform.Find("text").GetComponent<Text>(), guideConf.Talk);
        }
        // ClickHole passes events through the hole and re-cuts the hole when the dark area is
        // tapped. ClickScreen blocks passing, clears that callback and parks the hand. Other
        // values just pass events through.
        switch (guideConf.hidec)
        {
            case GuideHideC.ClickHole:
                holeImage.isPassEvent = true;
                holeImage.SetClickBlakBack(OnClickBlack);//由于站在原地不动无法点到目标，添加这个方法
                break;
            case GuideHideC.ClickScreen:
                holeImage.isPassEvent = false;
                holeImage.SetClickBlakBack(null);
                hand.position = offScreenPos;
                break;
            default:
                holeImage.isPassEvent = true;
                break;
        }

        // Any click HoleImage reports closes the guide through OnClick.
        holeImage.SetClickBack(OnClick);
    }

    private void OnClickBlack()
    {
        holeImage.SetSingleTargetHole(curHole, holeType);
    }

    /// <summary>
    /// Hides the used hole and bubble, resumes play and drops both callbacks, so the hidden window
    /// reacts to no clicks.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        if (curHole != null)
        {
            curHole.gameObject.SetActive(false);
        }
        if (curTalk != null)
        {
            curTalk.SetActive(false);
        }
        SingletonMono<GamePlay>.Instance.Continue();

        holeImage.SetClickBack(null);
        holeImage.SetClickBlakBack(null);
    }

    /// <summary>
    /// Returns false whenever events are not passed through (ClickScreen mode). Otherwise it
    /// returns true when there is no hole, or HoleImage's hit test against the hole.
    /// </summary>
    public bool ClickInTarget(Vector2 pos)
    {
        if (!holeImage.isPassEvent)
            return false;

        if (curHole != null)
            return holeImage.ClickOnHole(pos);
        else
            return true;


    }

    private void OnClick()
    {
        Singleton<GuideComponent>.Instance.Hide();
    }
}
