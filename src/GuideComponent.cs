/*
 * Drives the tutorial guides: it listens for window show and hide events and for game events that
 * callers pass in, then opens the first unfinished guide config whose trigger matches in the
 * GuideWin window. With no group running, only type 1 configs are eligible; a shown config may
 * name a group of follow-up ids, and while that group runs only its type 2 configs are accepted,
 * one at a time in list order, tracked by curGroupIds and nextIndex. When a guide flagged end is
 * hidden, the id of the config that started the group is saved as completed and skipped from then
 * on. Every trigger handler does nothing while Switch is off, except the WinHide close in
 * OnWinHide.
 */
using Google.Protobuf.Collections;
using System.Collections.Generic;
using System;

public class GuideComponent:Singleton<GuideComponent>
{
    /// <summary>
    /// Persisted flag key per completed group, filled with the group starter's id; Init only checks
    /// whether it exists.
    /// </summary>
    private const string GuideKey = "guidekey_{0}";
    /// <summary>
    /// 可完成的引导组
    /// </summary>
    private List<int> complateGroup;
    private GuideConf[] configs;
    /// <summary>
    /// The guide now open in GuideWin, or null; Hide clears it before it dispatches OnGuideHide.
    /// </summary>
    private GuideConf curGuide;
    /// <summary>
    /// Follow-up ids of the running group, or null when none runs; Show never leaves an empty list
    /// here.
    /// </summary>
    private List<int> curGroupIds;
    
    /// <summary>
    /// Id of the config that started the running group; it is kept after curGroupIds is cleared, so
    /// Hide can still save it when the last guide of the group ends.
    /// </summary>
    private int curGroupId;

    /// <summary>
    /// Index into curGroupIds of the next id Show will accept, or -1 with no group. Example: for
    /// group [11,12] it is 0 after the starter shows and 1 after 11 shows; after 12 shows it
    /// reaches 2, equal to Count, so the group is cleared.
    /// </summary>
    private int nextIndex;

    /// <summary>
    /// Master toggle read by the trigger handlers and by Complated and HasGuideWhenMainScene;
    /// nothing here sets it.
    /// </summary>
    public bool Switch;

    protected override void Init()
    {
        base.Init();
        configs = Singleton<GuideConfMgr>.Instance.GetAllModel();
        complateGroup = new List<int>();
        

        // Restores completion from earlier sessions; keys are only ever saved under group-starting
        // ids, so only those configs are marked.
        for (int i = 0, max = configs.Length; i < max; i++)
        {
            if (DataUtils.HasKey(string.Format(GuideKey, this.configs[i].id)))
            {
                this.complateGroup.Add(this.configs[i].id);
            }
        }
        nextIndex = -1;
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnWinShow, OnWinShow);
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnWinHide, OnWinHide);
    }

    /// <summary>
    /// Unknown ids are ignored; gm lets a type 2 config skip the group order check.
    /// </summary>
    public void Show(int id,bool gm = false)
    {
        var conf = Singleton<GuideConfMgr>.Instance.GetModel(id);
        if (conf!=null)
        {
            Show(conf, gm);
        }
    }

    private void Show(GuideConf conf,bool gm = false)
    {
        // Hide runs first and may itself open the group's next Manual guide through a nested Show
        // before this call continues.
        if(curGuide!=null && curGuide.hidec == GuideHideC.OnNextShow)
        {
            Hide();
        }
        if (conf.guidetype == 2 && gm== false)
        {

            // A type 2 guide is accepted only when it is exactly the id at nextIndex of the
            // running group; out of order, or with no group running, it is dropped.
            if (this.curGroupIds == null || this.curGroupIds.Count <= this.nextIndex || this.curGroupIds[this.nextIndex] != conf.id)
            {
                return;
            }
        }

        // No group running: this conf starts one, and its own id becomes the group id saved on
        // completion. An empty group list runs no group, as a missing one.
        if (this.curGroupIds == null)
        {
            this.curGroupIds = conf.group;
            curGroupId = conf.id;

            if(this.curGroupIds!=null && this.curGroupIds.Count > 0)
            {
                nextIndex = 0;

            }
            else
            {
                nextIndex = -1;
                this.curGroupIds = null;
            }
        }
        else
        {
            // Moving past the last id ends the group, but curGroupId stays set for Hide's
            // completion save.
            nextIndex++;
            if (nextIndex == curGroupIds.Count)
            {
                nextIndex = -1;
                this.curGroupIds = null;
            }
        }
        
        this.curGuide = conf;
        Singleton<WindowMgr>.Instance.OpenWin("GuideWin",conf);
    }

    public void Hide()
    {
        if(this.curGuide!=null)
        {
            // Completion is recorded for the whole group under curGroupId, not under the hidden
            // guide's own id.
            if(this.curGuide.end)
            {
                complateGroup.Add(curGroupId);
                DataUtils.SaveData(string.Format(GuideKey, curGroupId), 1);
            }
            var id = curGuide.id;
            // Cleared before the event and before chaining, so listeners see no guide and the
            // chained Show does not hide again.
            this.curGuide = null;
            Singleton<WindowMgr>.Instance.CloseWin("GuideWin");
            Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnGuideHide, id);
            if (nextIndex >=0 && curGroupIds != null)
            {
                // Chains straight into the next group guide only when its show condition is
                // Manual; other conditions wait for their own trigger through ForBack.
                var next = Singleton<GuideConfMgr>.Instance.GetModel(curGroupIds[nextIndex]);
                if (next.showc == GuideShowC.Manual)
                {
                    Show(next);
                }
            }
        }
        

    }

    /// <summary>
    /// Passes eligible configs to action in config order, skipping completed groups and the running
    /// group's starter: type 1 configs when no group runs, otherwise the type 2 configs listed in
    /// the group. The scan stops after the first call that leaves a different guide showing; a
    /// guide that is only hidden does not stop it.
    /// </summary>
    private void ForBack(Action<GuideConf> action)
    {
        for (int i = 0, max = configs.Length; i < max; i++)
        {
            GuideConf config = configs[i];
            if (complateGroup.Contains(config.id))continue;
            if (config.id == curGroupId) continue;
            var shownId = 0;
            if (curGuide != null)
            {
                shownId = curGuide.id;
            }
            if (curGroupIds == null)
            {
                if (config.guidetype == 1)
                {
                    action(config);
                }
            }
            else
            {
                if (config.guidetype != 2)continue;
                if (curGroupIds.Contains(config.id))
                {
                    action(config);
                }
            }

            if (curGuide != null && curGuide.id != shownId)
            {
                break;
            }
        }
    }

    public void OnWinShow(params object[] data)
    {
        if (Switch == false) return;

        // data[0] is the window name; the selected mission is turned into a string to compare with
        // param[0].
        string winName = data[0].ToString();
        var curMission = Singleton<MissionComponent>.Instance.SelectMission.ToString();
        this.ForBack(delegate (GuideConf conf)
        {
            if (conf.showwin != winName) return;

            if(conf.showc == GuideShowC.WinShow || conf.showc == GuideShowC.WinShowCurMission)
            {
                if(conf.param != null)
                {
                    if (conf.showc == GuideShowC.WinShow && conf.param[0] == curMission)
                    {
                        
                        Show(conf, false);
                        return;
                    }
                    if (conf.showc == GuideShowC.WinShowCurMission)
                    {
                        // param[0] is read as a number split by 1000: e.g. 2005 shows when
                        // GetPassMissionNum(2) returns 5.
                        int missionId = int.Parse(conf.param[0]);
                        int passNum = Singleton<MissionComponent>.Instance.GetPassMissionNum(missionId / 1000);
                        if (missionId % 1000 == passNum)
                        {
                            Show(conf, false);
                            return;
                        }

                    }
                }
                else
                {
                    // With no param, both window-show kinds match as soon as their window shows.
                    Show(conf, false);
                    return;
                }
            }
            else if(conf.showc == GuideShowC.FunctionUnlock)
            {
                // FunctionUnlock reads param[0] as the function id and shows only once that
                // function is unlocked.
                if (Singleton<FunctionOpenComponent>.Instance.CheckFunctionUnLockState(int.Parse(conf.param[0])))
                {
                    Show(conf, false);
                    return;
                }
            }

        });
    }

    public void OnWinHide(params object[] data)
    {
        string winName = data[0].ToString();

        // WinHide-closing guides close when their own window hides; unlike OnWinShow this runs
        // even when Switch is off, but a new guide shows only while it is on.
        if (this.curGuide != null && this.curGuide.hidec == GuideHideC.WinHide && winName == this.curGuide.showwin)
        {
            Hide();
        }
        if (Switch == false) return;
        var curMission = Singleton<MissionComponent>.Instance.SelectMission.ToString();
        this.ForBack(delegate (GuideConf conf)
        {
            // A WinHide trigger with params needs exactly one, equal to the selected mission; with
            // none it always matches.
            if (conf.showwin == winName && conf.showc == GuideShowC.WinHide)
            {
                if (conf.param != null)
                {
                    if (conf.param.Length == 1 && conf.param[0] == curMission)
                    {
                        Show(conf,false);return;
                    }
                }
                else
                {
                    
                    Show(conf, false);
                }
            }
        });
    }

    public void OnPlotEnd(string id)
    {
        if (Switch == false) return;

        this.ForBack(delegate (GuideConf conf)
        {
            // Compares the ended plot id with param[0] as strings.
            if (conf.showc == GuideShowC.PlotEnd && id == conf.param[0])
            {
                Show(conf,false);
            }
        });
    }

    public void OnKitchenMake(int kitchenId,int foodid)
    {
        if (Switch == false) return;

        this.ForBack(delegate (GuideConf conf)
        {
            if (conf.showc != GuideShowC.KitchenMake) return;

            // param[0] is a nonzero id matched against either the kitchen or the food id, and
            // param[1] is the mission; text that fails to parse becomes 0, so a bad id skips the
            // config.
            if (conf.param != null && conf.param.Length > 1)
            {
                int id = 0;
                int.TryParse(conf.param[0], out id);
                if (id == 0) return;
                int mission = 0;
                int.TryParse(conf.param[1], out mission);
                if (mission != Singleton<MissionComponent>.Instance.SelectMission) return;
                if (kitchenId == id || id == foodid)
                {
                    // Any open guide is hidden first, which may chain a Manual group guide before
                    // this one is shown.
                    if (this.curGuide != null)
                    {
                        Hide();
                    }

                    this.Show(conf,false);
                }
            }
        });
    }
    public void OnKitchenComplate(int kitchenId, int foodid)
    {
        if (Switch == false) return;

        this.ForBack(delegate (GuideConf conf)
        {
            if (conf.showc != GuideShowC.KitchenComplate) return;

            if (conf.param != null && conf.param.Length > 1)
            {
                int id = 0;
                int.TryParse(conf.param[0], out id);
                if (id == 0) return;

                // With three params, both the kitchen id and the food id must match and the
                // mission is in param[2]; otherwise param[1] is the mission and either id may
                // match.
                if(conf.param.Length == 3)
                {
                    int mission = 0;
                    int.TryParse(conf.param[2], out mission);
                    if (mission != Singleton<MissionComponent>.Instance.SelectMission) return;
                    if (kitchenId == id && int.Parse(conf.param[1]) == foodid)
                    {
                        if (this.curGuide != null)
                        {
                            Hide();
                        }

                        this.Show(conf, false);
                        return;
                    }
                }
                else
                {
                    int mission = 0;
                    int.TryParse(conf.param[1], out mission);
                    if (mission != Singleton<MissionComponent>.Instance.SelectMission) return;
                    if (kitchenId == id || id == foodid)
                    {
                        if (this.curGuide != null)
                        {
                            Hide();
                        }

                        this.Show(conf, false);
                    }
                }
                
            }
        });
    }


    public void OnKitchenBad(int id)
    {
        if (Switch == false) return;

        this.ForBack(delegate (GuideConf conf)
        {
            if (conf.showc != GuideShowC.KitchenBad) return;

            // param[0] is parsed as the id to compare.
            if (id == int.Parse(conf.param[0]))
            {
                if (this.curGuide != null)
                {
                    Hide();
                }
                this.Show(conf, false);
            }
        });

    }

    public void OnThrowAway(int id)
    {
        if (Switch == false) return;


        // Throwing something away only closes a guide; it never opens one.
        if (this.curGuide != null && this.curGuide.hidec == GuideHideC.ThrowAway)
        {
            Hide();
        }
    }
    public bool OnMissionItemUnLock(int id)
    {
        if (Switch == false) return false;

        bool showGuide = false;
        this.ForBack(delegate (GuideConf conf)
        {
            if (conf.showc != GuideShowC.ItemUnLock) return;

            if (id == int.Parse(conf.param[0]))
            {
                if (this.curGuide != null)
                {
                    Hide();
                }
                this.Show(conf, false);
                // Reports that a matching config was passed to Show.
                showGuide = true;
            }
        });

        return showGuide;
    }

    public void OnFoodNewShow(int kitchenId)
    {
        if (Switch == false) return;

        var curMission = Singleton<MissionComponent>.Instance.SelectMission.ToString();
        this.ForBack(delegate (GuideConf conf)
        {
            // KitchenShow needs param[0] to equal the kitchen id and param[1] to equal the
            // selected mission.
            if (conf.showc == GuideShowC.KitchenShow && kitchenId == int.Parse(conf.param[0]) && conf.param[1] == curMission)
            {
                if (this.curGuide != null)
                {
                    Hide();
                }
                this.Show(conf,false);
            }
        });
    }
    public bool Complated(int guideId)
    {
        // With guides switched off, every guide counts as completed.
        if (Switch == false) return true;
        return complateGroup.Contains(guideId);
    }
    public bool Showing()
    {
        return curGuide != null;
    }

    /// <summary>
    /// Checks, without showing anything, whether an unfinished type 1 guide on MainWin would pass
    /// the WinShow or WinShowCurMission test for the current mission; unlike ForBack, it does not
    /// skip the running group's starter.
    /// </summary>
    public bool HasGuideWhenMainScene()
    {
        if (Switch == false) return false;

        bool result = false;
        for (int i= 0;i< configs.Length; i++)
        {
            var conf = configs[i];
            if (conf.guidetype != 1) continue;
            if (complateGroup.Contains(conf.id)) continue;
            if (conf.showwin != "MainWin") continue;
            if(conf.showc == GuideShowC.WinShow)
            {
                if(conf.param == null)
                {
                    result = true;
                    break;
                }
                if (conf.param[0] != Singleton<MissionComponent>.Instance.SelectMission.ToString()) continue;
                result = true;
                break;
            }
            else if(conf.showc == GuideShowC.WinShowCurMission)
            {
                if (conf.param == null)
                {
                    result = true;
                    break;
                }
                int missionId = int.Parse(conf.param[0]);
                int passNum = Singleton<MissionComponent>.Instance.GetPassMissionNum(missionId / 1000);
                if (missionId % 1000 == passNum)
                {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// In-memory set of ids, created on the first AddJudge; nothing here saves it.
    /// </summary>
    Dictionary<int, bool> complateJudge;
    public void AddJudge(int id)
    {
        if (complateJudge == null)
        {
            complateJudge = new Dictionary<int, bool>();
        }
        // Duplicate ids are ignored.
        if (!complateJudge.ContainsKey(id))
        {
            complateJudge.Add(id, true);
        }
    }
    public bool HasJudge(int id)
    {
        if (complateJudge == null)
        {
            return false;
        }
        return complateJudge.ContainsKey(id);
    }
}
