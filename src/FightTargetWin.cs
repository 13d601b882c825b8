/*
 * Pops up the current mission's targets. It plays the window clip forward on show and backward
 * before hiding, and can fly a failure marker toward FightWin. DoShowAni schedules the reverse run
 * on a timer, except while a guide is showing; in that case OnGuideHide starts it when GuideWin
 * closes. HideAni hides the window either when the marker lands or after one clip length.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class FightTargetWin : WindowBase
{
    private MissionTargets objMissionTag;
    Animation animation;
    AnimationClip clip;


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
        objMissionTag = this.transform.Find("Content/bg/objMissionTag").GetComponent<MissionTargets>();
        animation = this.transform.GetComponent<Animation>();
        clip = animation.clip;
    }


    protected override void AddListener()
    {
        AddListen(EvtName.OnWinHide, OnGuideHide);
    }

    public override void Show(params object[] data)
    {
        base.Show(data);
        SoundMgr.Instance.PlaySound((int)EnumSound.SceneVictory);

    }


    protected override void OnShow()
    {
        base.OnShow();
        WindowMgr.Instance.CloseLoading();
        MissionConf config = MissionComponent.Instance.GetCurMissionConf();
        objMissionTag.SetData(config, winName);
        // Time 0 and speed 1 undo the reversed settings that HideAni leaves on the clip state, so
        // a window shown again plays forward from the start.
        animation[clip.name].time = 0;
        animation[clip.name].speed = 1;
        animation.CrossFade(clip.name);
    }

    protected override void DoShowAni()
    {
        base.DoShowAni();
        // The reverse run waits for the clip length plus two seconds; for example, a 1.5 s clip
        // waits 3.5 s.
        if (!GuideComponent.Instance.Showing())
            TimerMgr.Instance.AddTimer(animation.clip.length + 2, HideAni);
    }


    void HideAni()
    {
        // Starting at the clip's end with speed -1 plays the clip backwards, undoing the show
        // animation.
        animation[clip.name].time = animation[clip.name].clip.length;
        animation[clip.name].speed = -1;

        animation.CrossFade(clip.name);

        //失败飞入
        GameObject failObj = objMissionTag.GetFailObj();
        if (failObj != null)
        {
            // Passing true keeps the copy at the marker's world position when it is parented here,
            // so the flight starts where the marker is shown.
            GameObject tmpFail = GameObject.Instantiate(failObj, transform, true);
            FightWin win = WindowMgr.Instance.GetWindow<FightWin>("FightWin");
            if (win != null)
            {
                Vector3 failPos = win.GetFailPos();
                tmpFail.transform.DOMoveX(failPos.x, clip.length).SetEase(Ease.InBack);
                tmpFail.transform.DOMoveY(failPos.y, clip.length).SetEase(Ease.InCubic).onComplete += () =>
                {
                    GameObject.Destroy(tmpFail);
                    this.Hide();
                };
            }
            else
            {
                // With no FightWin to fly to, the copy goes and the window hides as it does
                // without a marker.
                GameObject.Destroy(tmpFail);
                TimerMgr.Instance.AddTimer(animation.clip.length, Hide);
            }
        }
        else
        {
            TimerMgr.Instance.AddTimer(animation.clip.length, Hide);
        }

    }


    void OnGuideHide(params object[] datas)
    {
        if (datas[0].ToString() == "GuideWin")
            HideAni();
    }

}
