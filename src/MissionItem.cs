/*
 * One boost-item slot on the pre-fight popups. SetData uses the selected mission to decide whether
 * the item is unlocked. If it is, SetData shows the icon (a sprite, or an animated prefab when the
 * icon name contains "_Prefab"), the owned count, the recommended mark and the selection state
 * held by MissionComponent. An OnItemChanged listener, added in Awake and removed in OnDestroy,
 * keeps the count current. A click toggles the selection in MissionComponent, or opens the item
 * store when none are owned.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;


public class MissionItem : MonoBehaviour
{
    Image imgIcon;

    Image ImgSelectBg;

    GameObject objAdd;
    GameObject objSelect;
    Text txtNum;
    GameObject objRecd;
    GameObject objLock;

    MissionItemConf itemConf;
    /// <summary>
    /// unLock, curNum and selected are cached by SetData and then read by OnClick and
    /// OnItemChanged.
    /// </summary>
    bool unLock;
    int curNum;
    int itemId;
    bool selected=false;


    /// <summary>
    /// Instantiated prefab icon; it is created once and reused by later SetData calls.
    /// </summary>
    GameObject objItemIcon;

    private Animation itemAni;

    void Awake()
    {
        imgIcon = transform.Find("objItem").GetComponent<Image>();

        ImgSelectBg = transform.Find("ImgSelectBg").GetComponent<Image>();

        txtNum = transform.Find("objNum/txtNum").GetComponent<Text>();
        objRecd = transform.Find("objRecd").gameObject;
        objLock = transform.Find("objLock").gameObject;

        objAdd = transform.Find("objAdd").gameObject;
        objSelect = transform.Find("objSelect").gameObject;

        UIExp.addClick(GetComponent<Button>(), OnClick);

        Singleton<EvtManager>.Instance.AddListener(EvtName.OnItemChanged, OnItemChanged);
    }

    public void SetData(MissionItemConf conf)
    {
        itemConf = conf;
        itemId = itemConf.id;
        int chapterIdx = Singleton<MissionComponent>.Instance.SelectChapter;
        int missionIdx = Singleton<MissionComponent>.Instance.SelectMission;

        // The item unlocks once the selected mission reaches its unlock mission. With an unlock
        // mission of 1003, selecting 1003 or 1005 unlocks it and selecting 1002 does not.
        unLock = itemConf.unlockMission <= missionIdx;
        objLock.SetActive(!unLock);

        if (unLock)
        {
            ItemConf item = Singleton<ItemConfMgr>.Instance.GetModel(itemConf.itemid);
            if (item.icon.Contains("_Prefab"))
            {
                if(objItemIcon == null)
                {
                    // Loaded asynchronously and parented under imgIcon. A failed load leaves
                    // objItemIcon null, so a later SetData tries again.
                    Singleton<ResMgr>.Instance.InstantiateAsync(item.icon, (obj) =>
                    {
                        if(obj != null)
                        {
                            objItemIcon = obj;
                            
                            objItemIcon.transform.localPosition = Vector3.zero;
                            
                            itemAni = objItemIcon.GetComponent<Animation>();
                            // The clip name is the text before the first underscore plus "Ani": an
                            // icon named "Fan_Prefab" plays "FanAni".
                            string aniName = item.icon.Split('_')[0] + "Ani";
                            itemAni.Play(aniName);
                        }
                    }, imgIcon.transform, false, true);
                }
                else
                {
                    itemAni = objItemIcon.GetComponent<Animation>();
                    string aniName = item.icon.Split('_')[0] + "Ani";
                    itemAni.Play(aniName);
                }
                // The sprite image is disabled so only the prefab shows, even before the
                // asynchronous load has finished.
                imgIcon.enabled = false;
            }
            else
            {
                UIExp.setSprite(imgIcon, item.icon);
                imgIcon.enabled = true;
            }

            curNum =Singleton<ItemComponent>.Instance.GetItemNum(itemId);
            // First-time grant on the item's own unlock mission. Because && short-circuits,
            // OnMissionItemUnLock is called only on that mission, and it runs before the count
            // check. A granted item is added to the inventory as well as to curNum.
            if(itemConf.unlockMission == missionIdx && Singleton<GuideComponent>.Instance.OnMissionItemUnLock(itemId) 
                && curNum==0)
            {
                curNum = 1;
                Singleton<ItemComponent>.Instance.AddItemNum(itemId,1);
            }

            // The add marker shows only on an empty slot.
            objAdd.SetActive(curNum == 0);

            UIExp.setText(txtNum, curNum);

            MissionConf missionConf = Singleton<MissionComponent>.Instance.GetCurMissionConf();
            objRecd.SetActive(missionConf.recommend == itemId);

            // A selected slot hides its count text; deselecting restores it.
            selected = Singleton<MissionComponent>.Instance.HasSelectItem(itemId);

            if (selected)
            {
                objSelect.SetActive(true);
                ImgSelectBg.gameObject.SetActive(true);
                UIExp.setText(txtNum, "");
            }
            else
            {
                objSelect.SetActive(false);
                ImgSelectBg.gameObject.SetActive(false);
            }
        }
        else
        {
            objSelect.SetActive(false);
            ImgSelectBg.gameObject.SetActive(false);
            objAdd.SetActive(false);
            objRecd.SetActive(false);
            UIExp.setText(txtNum, "");
        }

    }

    /// <summary>
    /// Updates curNum and, unless the slot is selected (which hides the count), the count text.
    /// </summary>
    void OnItemChanged(params object[] data)
    {
        // The first event argument is parsed from its string form, so any value that prints as an
        // integer works.
        int itemId = Int32.Parse(data[0].ToString());

        if(itemId ==this.itemId)
        {
            curNum = Singleton<ItemComponent>.Instance.GetItemNum(itemId);
            if (!selected)
                UIExp.setText(txtNum, curNum);
        }
        
    }

    void OnClick()
    {
        if(unLock)
        {
            // With none owned, the click opens the store's item tab instead of selecting. The
            // return window name depends on whether the selected mission is an end mission.
            if (curNum <= 0)
            {
                MissionConf conf = Singleton<ChapterConfigHepler>.Instance.GetMission(Singleton<MissionComponent>.Instance.SelectChapter, Singleton<MissionComponent>.Instance.SelectMission);
                if(conf.end)
                {
                    Singleton<WindowMgr>.Instance.OpenWin("StoreWin", StoreTagType.Item).SetHideBackWin("EndLessMissionDataWin");
                }
                else
                {
                    Singleton<WindowMgr>.Instance.OpenWin("StoreWin", StoreTagType.Item).SetHideBackWin("MissionDataWin");
                }
                UIUtils.HidePop();
                // Returning here means an empty slot can never become selected.
                return;
            }

            ItemConf item = Singleton<ItemConfMgr>.Instance.GetModel(itemConf.itemid);

            // The local flag and MissionComponent are toggled together to keep them in step. The
            // description pops up in both cases, anchored to this slot only when selecting.
            if (selected)
            {
                selected = false;

                objSelect.SetActive(false);
                ImgSelectBg.gameObject.SetActive(false);

                Singleton<MissionComponent>.Instance.CancelItem(itemId);
                UIExp.setText(txtNum, curNum);

                UIUtils.ShowPopEffect(item.Des, null);
            }
            else
            {
                selected = true;

                objSelect.SetActive(true);
                ImgSelectBg.gameObject.SetActive(true);

                Singleton<MissionComponent>.Instance.OnSelectItem(itemId);
                UIExp.setText(txtNum, "");

                UIUtils.ShowPopEffect(item.Des, transform);
            }
        }
    }

    void OnDestroy()
    {
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnItemChanged, OnItemChanged);
    }
}
