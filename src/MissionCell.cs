/*
 * Scroll-list cell for one mission of the selected chapter. OnShow turns the cell index into a
 * mission id and loads its config. It then switches between the unlocked look (bright background,
 * earned stars, mission label) and the locked look (grey background, lock icon); end missions use
 * their own end icon instead of stars and label. Until the mission has been passed, a guardian
 * portrait from the mission's first plot entry can appear, drawn as a locked silhouette while that
 * role is locked. OnClick reads the unlock flag cached by OnShow, so OnShow must run first.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;


public class MissionCell : ZScrollCell
{
    GameObject objStar, objStar1, objStar2, objStar3;
    Text txtMission;
    GameObject objLock;
    Image imgEnd;

    // 守护神
    Image objGuest, imgGuest;
    GameObject objGuestLock;


    //开启或未开启关卡外观 obj
    GameObject objBg, objHuiBg;

    /// <summary>
    /// Set by OnShow and read by OnClick, so it reflects the unlock state at the time the cell was
    /// last shown.
    /// </summary>
    bool unLock;
    MissionConf conf;

    protected override void CacheComponents()
    {
        base.CacheComponents();
        objStar = transform.Find("button/objStar").gameObject;
        objStar1 = transform.Find("button/objStar/objStar1").gameObject;
        objStar2 = transform.Find("button/objStar/objStar2").gameObject;
        objStar3 = transform.Find("button/objStar/objStar3").gameObject;
        txtMission = transform.Find("button/txtMission").GetComponent<Text>();
        objLock = transform.Find("button/objLock").gameObject;
        imgEnd = transform.Find("button/objEnd").GetComponent<Image>();

        objGuest = transform.Find("button/objGuest").GetComponent<Image>();
        imgGuest = transform.Find("button/objGuest/imgGuest").GetComponent<Image>();
        objGuestLock = transform.Find("button/objGuest/objGuestLock").gameObject;

        objBg = transform.Find("button/objBg").gameObject;
        objHuiBg = transform.Find("button/objHuiBg").gameObject;

        Button btn = transform.Find("button").GetComponent<Button>();
        btn.onClick.AddListener(OnClick);
    }

    public override void OnShow(int idx)
    {
        base.OnShow(idx);
        int chapterId = Singleton<MissionComponent>.Instance.SelectChapter;
        // Mission ids are the chapter times 1000 plus a 1-based index: chapter 2 with cell index 0
        // gives 2001.
        int missionId = idx + 1 + chapterId * 1000;
        this.conf = Singleton<ChapterConfigHepler>.Instance.GetMission(chapterId, missionId);
        imgEnd.gameObject.SetActive(conf.end);

        unLock = Singleton<MissionComponent>.Instance.IsUnLockMission(conf.id);
        // Hidden first so a reused cell does not keep the previous mission's guardian; only the
        // plot branch below shows it again.
        objGuest.gameObject.SetActive(false);
        if (unLock)
        {
            objLock.SetActive(false);
            int starNum = Singleton<MissionComponent>.Instance.GetMissionStarNum(conf.id);
            // End missions show no star row. Otherwise, with 2 stars, star1 and star2 show and
            // star3 stays hidden.
            objStar.SetActive(!conf.end);
            objStar1.SetActive(starNum >= 1);
            objStar2.SetActive(starNum >= 2);
            objStar3.SetActive(starNum >= 3);
            objBg.SetActive(true);
            objHuiBg.SetActive(false);
            if (conf.end)
            {
                UIExp.setGray(imgEnd, false);
                UIExp.setText(txtMission, "");
            }
            else
            {
                UIExp.setText(txtMission, conf.tempId);
            }
        }
        else
        {
            objStar.SetActive(false);
            objBg.SetActive(false);
            objHuiBg.SetActive(true);
            if (conf.end)
            {
                UIExp.setGray(imgEnd, true);
                objLock.SetActive(false);
            }
            else
            {
                objLock.SetActive(true);
            }

            // Locked cells never show a mission label, whether or not they are end missions.
            UIExp.setText(txtMission, "");
        }
        
        //做引导 守护神引导优化 首次通关将守护神隐藏
        if (!Singleton<MissionComponent>.Instance.HasPassSomeMission(conf.id))
        {
            // The mission's plot entry with index 1 supplies the guardian role; when there is no
            // such entry, no portrait is shown.
            PlotConf plot = Singleton<PlotComponent>.Instance.GetPlot(conf.id, 1);
            if (plot != null)
            {
                GuestConf guest = Singleton<GuestConfMgr>.Instance.GetModel(plot.role);
                UIExp.setSprite(imgGuest, guest.icon, () =>
                {
                    // Sizing runs in the sprite-set callback so it measures the newly assigned
                    // sprite.
                    imgGuest.SetNativeSize();
                });
                //守护神剪影
                bool isUnlock = Singleton<PlotComponent>.Instance.RoleUnLock(plot.role);
                UIExp.SetSolidColor(imgGuest, !isUnlock);
                objGuestLock.SetActive(!isUnlock);
                UIExp.setGray(objGuest, !isUnlock);
                objGuest.gameObject.SetActive(true);
            }
        }
    }

    protected override void OnClick()
    {
        base.OnClick();
        if (unLock)
        {
            // Only unlocked cells select the mission; locked cells just play a different sound.
            SingletonMono<SoundMgr>.Instance.PlaySound(3);
            Singleton<MissionComponent>.Instance.OnSelectMission(conf.id, true);
        }
        else
        {
            SingletonMono<SoundMgr>.Instance.PlaySound(74);
        }
    }
}
