/*
 * Calls GetAllModel on a fixed list of table managers, one after another, so each manager's
 * Instance is created and its rows requested during InitConfigs rather than at first lookup
 * elsewhere. ChapterConfMgr is not in the list; ChapterConfigHepler.LoadCfgs requests its rows
 * itself.
 */
using UnityEngine;

public class ConfigsMgr : Singleton<ConfigsMgr>
{
    public void InitConfigs() 
    {
        GlobalConfMgr.Instance.GetAllModel();
        StringConfMgr.Instance.GetAllModel();
        MissionItemConfMgr.Instance.GetAllModel();
        GuestConfMgr.Instance.GetAllModel();
        TurnTableConfMgr.Instance.GetAllModel();
        TaskConfMgr.Instance.GetAllModel();
        StoreConfMgr.Instance.GetAllModel();
        SignConfMgr.Instance.GetAllModel();
        SoundConfMgr.Instance.GetAllModel();
        PlotConfMgr.Instance.GetAllModel();
        GiftCodeConfMgr.Instance.GetAllModel();
        FunctionOpenConfMgr.Instance.GetAllModel();
        ItemConfMgr.Instance.GetAllModel();
        GiftPackConfMgr.Instance.GetAllModel();
        CartoonConfMgr.Instance.GetAllModel();
        GuideConfMgr.Instance.GetAllModel();
        PlotPosConfMgr.Instance.GetAllModel();
    }
}
