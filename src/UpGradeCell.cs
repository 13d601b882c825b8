/*
 * Renders one entry of a chapter's kitchen-appliance upgrade list inside a ZScrollView.
 * OnShow(idx) maps the index through KitchenComponent's sorted list to a KitchenConf. initData
 * then builds the locked or unlocked look, the model, the level marks and the next upgrade cost.
 * Models load asynchronously and are kept per cell by prefab name, so a reused cell shows its
 * current appliance's model and hides the rest. OnRecommend badges the one appliance suggested for
 * upgrading. An OnUpGradeUpdate event, subscribed in CacheComponents and removed in OnDestroy,
 * animates the upgraded cell and refreshes badges in each cell that has an appliance.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UpGradeCell : ZScrollCell
{
    Image imgBg1;

    Image imgBg2;

    Image gradeGray1;

    Image gradeGray2;

    Image gradeGray3;

    Image imgGrade1;

    Image imgGrade2;

    Image imgGrade3;

    Image imgIcon;

    Text txtGrade;

    Text txtGold;

    Text txtDiamonds;

    GameObject objRecommend;

    Image imgLock;

    Button btnIcon;

    GameObject objCost;

    List<KitchenConf> afterSortConf;

    KitchenConf kitchenConf;

    int selectChapter;

    /// <summary>
    /// The UpGradeScript on the model being shown, used to pass it the appliance level.
    /// </summary>
    UpGradeScript upGradeScript;

    /// <summary>
    /// Models this cell has loaded, keyed by icon_prefab. They stay as children of imgIcon and are
    /// only toggled here, never removed.
    /// </summary>
    Dictionary<string, GameObject> iconPrefabsDictionary;

    protected override void CacheComponents()
    {
        base.CacheComponents();

        imgBg1 = transform.Find("imgBg1").GetComponent<Image>();
        imgBg2 = transform.Find("imgBg2").GetComponent<Image>();
        gradeGray1 = transform.Find("gradeGray1").GetComponent<Image>();
        gradeGray2 = transform.Find("gradeGray2").GetComponent<Image>();
        gradeGray3 = transform.Find("gradeGray3").GetComponent<Image>();
        imgGrade1 = transform.Find("imgGrade1").GetComponent<Image>();
        imgGrade2 = transform.Find("imgGrade2").GetComponent<Image>();
        imgGrade3 = transform.Find("imgGrade3").GetComponent<Image>();
        imgIcon = transform.Find("imgIcon").GetComponent<Image>();
        txtGrade = transform.Find("txtGrade").GetComponent<Text>();
        txtGold = transform.Find("objCost/txtGold").GetComponent<Text>();
        txtDiamonds = transform.Find("objCost/txtDiamonds").GetComponent<Text>();
        objRecommend = transform.Find("objRecommend").gameObject;
        imgLock = transform.Find("imgLock").GetComponent<Image>();
        btnIcon = transform.Find("imgIcon").GetComponent<Button>();
        btnIcon.onClick.AddListener(OnClickBtnIcon);
        objCost = transform.Find("objCost").gameObject;
        iconPrefabsDictionary = new Dictionary<string, GameObject>();
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnUpGradeUpdate, UpGradeUpdate);
    }

    public override void OnShow(int idx)
    {
        base.OnShow(idx);

        // The chapter is captured here, so later checks in this cell keep using it even if
        // SelectChapter changes while the cell is alive.
        selectChapter = Singleton<MissionComponent>.Instance.SelectChapter;

        afterSortConf = Singleton<KitchenComponent>.Instance.GetSortKitchenConfData(Singleton<MissionComponent>.Instance.SelectChapter);

        // idx indexes the sorted list, but the conf itself comes from ChapterConfigHepler for that
        // chapter and id. It may be null, and initData then does nothing.
        kitchenConf = Singleton<ChapterConfigHepler>.Instance.GetKitchen(selectChapter, afterSortConf[idx].id);

        // Cleared so that a script found for the previous index is not reused; initData sets it
        // again.
        upGradeScript = null;

        initData();
    }

    void initData()
    {
        if (kitchenConf == null) return;

        // 根据厨具是否解锁来设置UI
        if (!Singleton<KitchenComponent>.Instance.checkeIsUnLock(selectChapter, kitchenConf.id))
        {
            // A locked appliance shows only the lock and grayed frames. Its model stays under the
            // hidden imgIcon, and this path returns before the recommendation is evaluated.
            this.imgLock.gameObject.SetActive(true);
            this.imgIcon.gameObject.SetActive(false);
            objCost.SetActive(false);
            this.txtGrade.gameObject.SetActive(false);
            this.objRecommend.gameObject.SetActive(false);
            UIExp.setGray(imgBg1, true);
            UIExp.setGray(imgBg2, true);
            this.imgGrade1.gameObject.SetActive(false);
            this.imgGrade2.gameObject.SetActive(false);
            this.imgGrade3.gameObject.SetActive(false);
            UIExp.setGray(gradeGray1, true);
            UIExp.setGray(gradeGray2, true);
            UIExp.setGray(gradeGray3, true);
            return;
        }
        this.imgLock.gameObject.SetActive(false);
        objCost.SetActive(true);
        UIExp.setGray(imgBg1, false);
        UIExp.setGray(imgBg2, false);
        UIExp.setGray(gradeGray1, false);
        UIExp.setGray(gradeGray2, false);
        UIExp.setGray(gradeGray3, false);
        this.imgIcon.gameObject.SetActive(true);
        // The level drives both the model's look, through SetLevel, and the switch below.
        int level = Singleton<KitchenComponent>.Instance.GetKitchenLevel(selectChapter, kitchenConf.id);

        // 根据厨具id获取对应展示预制件
        if (!iconPrefabsDictionary.TryGetValue(kitchenConf.icon_prefab, out GameObject iconPrefab))
        {
            // The load is asynchronous, and the cell can be reused for another index in the
            // meantime, so the callback caches the model under the appliance it was loaded for
            // (level and conf are fixed when the load starts); kitchenConf is then the current one.
            KitchenConf conf = kitchenConf;
            Singleton<ResMgr>.Instance.InstantiateAsync(conf.icon_prefab,
                obj =>
                {
                    if (obj != null)
                    {
                        // A second load of the same model, started before the first one finished,
                        // is not kept.
                        if (iconPrefabsDictionary.ContainsKey(conf.icon_prefab))
                        {
                            GameObject.Destroy(obj);
                            return;
                        }
                        upGradeScript = obj.GetComponent<UpGradeScript>();
                        upGradeScript.SetLevel(level);
                        iconPrefabsDictionary.Add(conf.icon_prefab, obj);
                        foreach (string key in iconPrefabsDictionary.Keys)
                        {
                            if (key == kitchenConf.icon_prefab)
                            {
                                iconPrefabsDictionary[key].SetActive(true);
                            }
                            else
                            {
                                iconPrefabsDictionary[key].SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        return;
                    }

                }, imgIcon.transform);
        }
        else
        {
            // Cached model: show only the one for this appliance and take its script to set the
            // level.
            foreach (string key in iconPrefabsDictionary.Keys)
            {
                if (key == kitchenConf.icon_prefab)
                {
                    iconPrefabsDictionary[key].SetActive(true);
                    upGradeScript = iconPrefabsDictionary[key].GetComponent<UpGradeScript>();
                }
                else
                {
                    iconPrefabsDictionary[key].SetActive(false);
                }
            }
            upGradeScript.SetLevel(level);
        }

        // Level n shows n marks and the cost of the next step from upGold[n-1] and upGot[n-1], so
        // level 2 shows upGold[1] and upGot[1]. Level 3 shows all marks and txtGrade and hides the
        // cost. Any other level leaves the marks and texts as they were.
        switch (level)
        {
            case 1:
                this.imgGrade1.gameObject.SetActive(true);
                this.imgGrade2.gameObject.SetActive(false);
                this.imgGrade3.gameObject.SetActive(false);
                this.txtGrade.gameObject.SetActive(false);
                this.txtGold.text = kitchenConf.upGold[0].ToString();
                this.txtDiamonds.text = kitchenConf.upGot[0].ToString();
                break;
            case 2:
                this.imgGrade1.gameObject.SetActive(true);
                this.imgGrade2.gameObject.SetActive(true);
                this.imgGrade3.gameObject.SetActive(false);
                this.txtGrade.gameObject.SetActive(false);
                this.txtGold.text = kitchenConf.upGold[1].ToString();
                this.txtDiamonds.text = kitchenConf.upGot[1].ToString();
                break;
            case 3:
                this.imgGrade1.gameObject.SetActive(true);
                this.imgGrade2.gameObject.SetActive(true);
                this.imgGrade3.gameObject.SetActive(true);
                this.txtGrade.gameObject.SetActive(true);
                objCost.SetActive(false);
                break;
            default:
                break;
        }

        OnRecommend();
    }

    void OnRecommend()
    {
        var recommendIdx = -1;
        // The cell's own chapter: a pooled cell left from another chapter's list still gets the
        // upgrade event, and its unlock checks below use selectChapter.
        var afterSortKitchenConf = Singleton<KitchenComponent>.Instance.GetSortKitchenConfData(selectChapter);
        // Each unlocked item i is compared with item i+1. recommendIdx is set once item i is unlocked, and
        // the loop runs to the last item too, so a chapter with only one item, or only its last
        // item unlocked, still gets one; the last item has no i+1 to compare.
        for (int i = 0; i < afterSortKitchenConf.Count; i++)
        {
            if (Singleton<KitchenComponent>.Instance.checkeIsUnLock(selectChapter, afterSortKitchenConf[i].id))
            {
                if (recommendIdx == -1)
                {
                    recommendIdx = i;
                }
                // Example: three unlocked items at levels 2, 1, 1. The pick starts at 0 and moves
                // to 1 because 1 < 2. At equal levels it then moves to 2 only if item 1's
                // recommend value is greater than item 2's.
                if (i + 1 < afterSortKitchenConf.Count && Singleton<KitchenComponent>.Instance.checkeIsUnLock(selectChapter, afterSortKitchenConf[i + 1].id))
                {
                    var curKitchenConf = afterSortKitchenConf[recommendIdx];
                    var nextKitchenConf = afterSortKitchenConf[i + 1];
                    var curLevel = Singleton<KitchenComponent>.Instance.GetKitchenLevel(selectChapter, curKitchenConf.id);
                    var nextLevel = Singleton<KitchenComponent>.Instance.GetKitchenLevel(selectChapter, nextKitchenConf.id);
                    // The next unlocked item is compared with the current pick at recommendIdx,
                    // not with item i. A lower level wins, and at an equal level the lower config
                    // recommend value wins.
                    if (nextLevel < curLevel)
                    {
                        recommendIdx = i + 1;
                    }
                    else if (nextLevel == curLevel)
                    {
                        var configCurKitchenConf = Singleton<ChapterConfigHepler>.Instance.GetKitchen(selectChapter, curKitchenConf.id);
                        var configNextKitchenConf = Singleton<ChapterConfigHepler>.Instance.GetKitchen(selectChapter, nextKitchenConf.id);
                        if (configCurKitchenConf.recommend > configNextKitchenConf.recommend)
                        {
                            recommendIdx = i + 1;
                        }
                    }
                }
            }
        }
        var recomendConf = Singleton<ChapterConfigHepler>.Instance.GetKitchen(selectChapter, afterSortKitchenConf[recommendIdx].id);
        var curKitchenLevel = Singleton<KitchenComponent>.Instance.GetKitchenLevel(selectChapter, kitchenConf.id);

        // The badge appears only on the picked appliance's cell, and not at level 3, the level at
        // which initData hides the cost.
        if (kitchenConf.id == recomendConf.id && curKitchenLevel != 3)
        {
            objRecommend.gameObject.SetActive(true);
        }
        else
        {
            objRecommend.gameObject.SetActive(false);
        }
    }

    void OnClickBtnIcon()
    {
        if (!Singleton<KitchenComponent>.Instance.checkeIsUnLock(selectChapter, kitchenConf.id))
        {
            // unLook is split into a thousands part and a remainder, so 2015 is shown as "2-15".
            UIUtils.ShowPopAlert("需解锁关卡" + Mathf.Floor(kitchenConf.unLook / 1000).ToString() + "-" + (kitchenConf.unLook % 1000).ToString());
            return;
        }
        // Clicks are ignored while the shared upgrade particle is playing, so the tips window
        // cannot open during that animation.
        if (UIUtils.upGradeParticle != null && UIUtils.upGradeParticle.GetComponent<UpGradeParticleScript>().isPlay)
        {
            return;
        }
        Singleton<WindowMgr>.Instance.OpenWin("UpGradeTipsWin", kitchenConf.id);
    }

    void UpGradeUpdate(params object[] data)
    {
        if (this.kitchenConf != null)
        {
            // data[1] must be the upgraded appliance's id as a boxed int; unboxing any other type
            // throws.
            if (this.kitchenConf.id == (int)data[1])
            {
                // Only the matching cell shakes its icon's scale for one second and plays the
                // particle. initData is handed to PlayUpGradeParticle rather than being called
                // here.
                imgIcon.transform.DOShakeScale(1, new Vector3(0.2f, 0.2f, 0.2f), 10, 90, true).SetAutoKill(true);
                UIUtils.PlayUpGradeParticle(imgIcon.transform, initData);
            }
        }
        // Every cell with a conf recalculates its badge, since one upgrade can move the pick to
        // another appliance.
        if (this.kitchenConf != null)
        {
            OnRecommend();
        }
    }

    void OnDestroy()
    {
        // Removes the listener added in CacheComponents, so a destroyed cell is not called by
        // later upgrade events.
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnUpGradeUpdate, UpGradeUpdate);
    }
}
