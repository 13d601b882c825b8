/*
 * Goal and fail-condition panel shared by the mission popups and the fight screens. SetData shows
 * one goal with its amount, an icon for each fail type in the mission config, and the time limit.
 * It then adapts to the caller's window name: pre-fight windows hide the fail marks, while the
 * fight end screen shows progress toward the goal and marks the fail type that ended the run. A
 * coroutine then toggles parts of the panel over the next frames. Click handlers show hint text,
 * fetched by id from StringConfMgr, next to the tapped icon. GetFailObj returns the icon of the
 * highest-priority fail type.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MissionTargets : MonoBehaviour
{
    GameObject objTag;
    GameObject objGold;
    GameObject objGood;
    GameObject objFood;
    Text txtNum;

    GameObject objBad;
    GameObject objBadFail;

    GameObject objAngry;
    GameObject objAngryFail;

    GameObject objAshcan;
    GameObject objAshcanFail;

    GameObject objLimit;
    GameObject objTime;

    GameObject objPep;
    Text txtLimitNum;

    /// <summary>
    /// Stored by SetData and read by the click handlers and GetFailObj, so SetData must run first.
    /// </summary>
    MissionConf conf;

    void Awake()
    {
        objTag = transform.Find("objTag").gameObject;
        objGold = transform.Find("objTag/objGold").gameObject;
        objGood = transform.Find("objTag/objGood").gameObject;
        objFood = transform.Find("objTag/objFood").gameObject;
        txtNum = transform.Find("objTag/txtNum").GetComponent<Text>();

        objBad = transform.Find("objBad").gameObject;
        objBadFail = transform.Find("objBad/objBadFail").gameObject;

        objAngry = transform.Find("objAngry").gameObject;
        objAngryFail = transform.Find("objAngry/objAngryFail").gameObject;

        objAshcan = transform.Find("objAshcan").gameObject;
        objAshcanFail = transform.Find("objAshcan/objAshcanFail").gameObject;

        objLimit = transform.Find("objLimit").gameObject;
        objTime = transform.Find("objLimit/objTime").gameObject;
        objPep = transform.Find("objLimit/objPep").gameObject;
        txtLimitNum = transform.Find("objLimit/txtLimitNum").GetComponent<Text>();

        Button btnTag = transform.Find("objTag").GetComponent<Button>();
        Button btnBad = transform.Find("objBad").GetComponent<Button>();
        Button btnAngry = transform.Find("objAngry").GetComponent<Button>();
        Button btnAshcan = transform.Find("objAshcan").GetComponent<Button>();
        Button btnLimit = transform.Find("objLimit").GetComponent<Button>();

        UIExp.addClick(btnTag, OnClickTag);
        UIExp.addClick(btnBad, OnClickBad);
        UIExp.addClick(btnAngry, OnClickAngry);
        UIExp.addClick(btnAshcan, OnClickAshcan);
        UIExp.addClick(btnLimit, OnClickLimit);
    }

    public void SetData(MissionConf missionConf,string winName)
    {
        conf = missionConf;

        //是否有目标
        objTag.SetActive(true);
        objFood.SetActive(false);
        objGold.SetActive(false);
        objGood.SetActive(false);

        // Stays 0 when no goal is set, so the count text then shows 0.
        int missionTarget = 0;
        // Only one goal is shown, checked in the order food, gold, then good; the first positive
        // one wins. Its goal-not-met failure is counted only on the end screen, the one caller
        // shown for a failure.
        if (conf.tFood > 0)
        {
            objFood.SetActive(true);
            missionTarget = conf.tFood;
            //关卡目标达标失败次数UV统计
            if (winName == "FightEndWin") U8SDKInterface.Instance.UMCollect("FunctionalPractice", "Complete", "食物未达标失败");
        }
        else if (conf.tGold > 0)
        {
            objGold.SetActive(true);
            missionTarget = conf.tGold;
            //关卡目标达标失败次数UV统计
            if (winName == "FightEndWin") U8SDKInterface.Instance.UMCollect("FunctionalPractice", "Complete", "金币未达标失败");
        }
        else if (conf.tGood > 0)
        {
            objGood.SetActive(true);
            missionTarget = conf.tGood;
            //关卡目标达标失败次数UV统计
            if (winName == "FightEndWin") U8SDKInterface.Instance.UMCollect("FunctionalPractice", "Complete", "点赞未达标失败");
        }
        else
        {
            objTag.SetActive(false);
        }

        UIExp.setText(txtNum, missionTarget);

        // Each fail icon is decided on its own, so one mission can show several.
        objBad.SetActive(conf.HasType(FailType.Bad));

        objAngry.SetActive(conf.HasType(FailType.Angry));

        objAshcan.SetActive(conf.HasType(FailType.Ashcan));

        objTime.SetActive(false);
        // objPep is always hidden here, so only the time icon can appear in the limit slot.
        objPep.SetActive(false);
        objLimit.SetActive(false);

        if(conf.lTime>0)
        {
            objTime.SetActive(true);
            objLimit.SetActive(true);

            UIExp.setText(txtLimitNum, conf.lTime);
        }
        else{
            objLimit.SetActive(false);
        }
        //失败界面屏蔽失败原因
        if (winName == "MissionDataWin" || winName == "FightTargetWin" || winName == "EndLessMissionDataWin") {
            objBadFail.SetActive(false);
            objAngryFail.SetActive(false);
            objAshcanFail.SetActive(false);
        }
        else if(winName == "FightEndWin")
        {
            objLimit.SetActive(false);
            // Example: a current count of 120 toward a goal of 300 shows "120/300".
            UIExp.setText(txtNum, Singleton<MissionComponent>.Instance.CurTargetNum.Value + "/" + missionTarget);
            ReLiveType liveType = Singleton<MissionComponent>.Instance.reliveType;
            // Only the mark matching the run's relive type shows, so at most one is visible.
            objBadFail.SetActive(liveType== ReLiveType.Bad);
            objAngryFail.SetActive(liveType == ReLiveType.Angry);
            objAshcanFail.SetActive(liveType == ReLiveType.Ashcan);
        }


        // Unity can only start a coroutine on an active GameObject, so this panel must be active
        // when SetData runs.
        StartCoroutine(RefreshLayOut());

    }

    /// <summary>
    /// Each step waits one frame. It then deactivates and reactivates the limit row (only if it is
    /// visible), then the goal tag, and finally the whole panel. This re-runs their enable logic
    /// after the new content and text have been set.
    /// </summary>
    IEnumerator RefreshLayOut()
    {
        yield return null;
        if(objLimit.activeSelf)
        {
            objLimit.SetActive(false);
            objLimit.SetActive(true);
        }
        
        yield return null;
        objTag.SetActive(false);
        objTag.SetActive(true);
        yield return null;
        gameObject.SetActive(false);
        gameObject.SetActive(true);

    }
    void OnClickTag()
    {
        // Uses the same order as SetData, so the hint matches the goal that is shown.
        if (conf.tFood > 0)
        {
            UIUtils.ShowPopEffect(Singleton<StringConfMgr>.Instance.GetLanguage(10006), objFood.transform);
        }
        else if (conf.tGold > 0)
        {
            UIUtils.ShowPopEffect(Singleton<StringConfMgr>.Instance.GetLanguage(10007), objGold.transform);
        }
        else if (conf.tGood > 0)
        {
            UIUtils.ShowPopEffect(Singleton<StringConfMgr>.Instance.GetLanguage(10008), objGood.transform);
        }
    }

    void OnClickBad()
    {
        UIUtils.ShowPopEffect(Singleton<StringConfMgr>.Instance.GetLanguage(10009), objBad.transform);
    }

    void OnClickAngry()
    {
        UIUtils.ShowPopEffect(Singleton<StringConfMgr>.Instance.GetLanguage(10010), objAngry.transform);
    }

    void OnClickAshcan()
    {
        UIUtils.ShowPopEffect(Singleton<StringConfMgr>.Instance.GetLanguage(10011), objAshcan.transform);
    }

    void OnClickLimit()
    {
        // The time limit is checked before the people limit, and both hints are anchored at the
        // time icon.
        if (conf.lTime > 0)
        {
            UIUtils.ShowPopEffect(Singleton<StringConfMgr>.Instance.GetLanguage(10012), objTime.transform);
        }
        else if (conf.lPeople > 0)
        {
            UIUtils.ShowPopEffect(Singleton<StringConfMgr>.Instance.GetLanguage(10013), objTime.transform);
        }
    }

    public GameObject GetFailObj()
    {
        // Priority is Angry, then Bad, then Ashcan, which differs from the display order; returns
        // null when the mission has none of them.
        if (conf.HasType(FailType.Angry))
        {
            return objAngry;
        }
        else if (conf.HasType(FailType.Bad))
        {
            return objBad;
        }
        else if (conf.HasType(FailType.Ashcan))
        {
            return objAshcan;
        }
        return null;
    }
}
