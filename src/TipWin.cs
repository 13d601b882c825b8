/*
 * Shows a popup of received items in up to three prefab slots, fed by a List of TipWinData passed
 * as winDatas[0]. An optional second argument equal to "YuYue" picks the other title image. OnShow
 * hides all slots, then fills slot i for list entry i with a sprite or a loaded prefab and an
 * "x"-prefixed count. Closing hides the window and dispatches OnGetGoods with the same list and
 * this window's transform.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// One item to show: its config id, a quality used as a sprite suffix (0 means none) and its count.
/// </summary>
public class TipWinData
{
    public int itemId;
    public int quality;
    public int num;
}

public class TipWin : WindowBase
{
    public override WinType winType
    {
        get { return WinType.Pop; }
    }

    Button btnClose;

    GameObject objItem1;

    GameObject objItem2;

    GameObject objItem3;

    GameObject[] objItemList;

    GameObject objNormalTipDes;

    GameObject objYuYueTipDes;

    List<TipWinData> data;

    protected override void CacheComponent()
    {
        base.CacheComponent();
        btnClose = transform.Find("Image").GetComponent<Button>();
        btnClose.onClick.AddListener(OnClickClose);
        objNormalTipDes = transform.Find("animObj/imgNormalTitle").gameObject;
        objYuYueTipDes = transform.Find("animObj/imgYuYueTitle").gameObject;

        // Both titles start hidden, and OnShow turns on exactly one of them.
        objYuYueTipDes.SetActive(false);
        objNormalTipDes.SetActive(false);

        objItem1 = transform.Find("animObj/objItemList/objItem1").gameObject;
        objItem1.gameObject.SetActive(false);
        objItem2 = transform.Find("animObj/objItemList/objItem2").gameObject;
        objItem2.gameObject.SetActive(false);
        objItem3 = transform.Find("animObj/objItemList/objItem3").gameObject;
        objItem3.gameObject.SetActive(false);

        objItemList = new GameObject[] { objItem1, objItem2, objItem3 };
    }

    protected override void AddListener()
    {

    }

    protected override void OnShow()
    {
        base.OnShow();
        SingletonMono<SoundMgr>.Instance.PlaySound(7);
        data = ((List<TipWinData>)winDatas[0]);
        // Anything other than a second argument whose ToString gives "YuYue" shows the normal
        // title.
        if (winDatas.Length > 1 && winDatas[1].ToString() == "YuYue")
        {
            objYuYueTipDes.SetActive(true);
            objNormalTipDes.SetActive(false);
        }
        else
        {
            objYuYueTipDes.SetActive(false);
            objNormalTipDes.SetActive(true);
        }
        for (var i = 0; i < objItemList.Length; i++)
        {
            objItemList[i].gameObject.SetActive(false);
        }
        for (var i = 0; i < data.Count; i++)
        {
            var icon = objItemList[i].transform.Find("img_icon").GetComponent<Image>();
            var itemConf = Singleton<ItemConfMgr>.Instance.GetModel(data[i].itemId);
            string sprName = "";
            // Quality picks a sprite variant. For example, icon "a" with quality 2 gives "a_2",
            // while quality 0 uses the plain icon name.
            if (data[i].quality != 0)
            {
                sprName = itemConf.icon + "_" + data[i].quality.ToString();
            }
            else
            {
                sprName = itemConf.icon;
            }

            //更换图片
            if (itemConf.icon.Contains("_Prefab"))
            {
                for (int j = icon.transform.childCount, k = 0; k < j; k++)
                {
                    Singleton<ResMgr>.Instance.RecycleObj(icon.transform.GetChild(k).gameObject);
                }
                Singleton<ResMgr>.Instance.InstantiateAsync(itemConf.icon, (GameObject obj) =>
                {
                    obj.transform.localPosition = Vector3.zero;
                }, icon.transform);
                icon.enabled = false;
            }
            else
            {
                icon.enabled = true;
                UIExp.setSprite(icon, sprName, () =>
                {
                    icon.SetNativeSize();
                });
                // Recycles any prefab left under this slot from an earlier show that used a prefab
                // icon.
                for (int j = icon.transform.childCount, k = 0; k < j; k++)
                {
                    Singleton<ResMgr>.Instance.RecycleObj(icon.transform.GetChild(k).gameObject);
                }
            }

            var numText = "";
            // Config id 1004 gets a minutes suffix, so num 30 shows "x30分钟". Other ids show the
            // bare count.
            if (itemConf.id == 1004)
            {
                numText = data[i].num.ToString() + "分钟";
            }
            else
            {
                numText = data[i].num.ToString();
            }
            objItemList[i].transform.Find("txtDes").GetComponent<Text>().text = "x" + numText;
            objItemList[i].gameObject.SetActive(true);
        }
    }
    void OnClickClose()
    {
        Hide();
        SingletonMono<SoundMgr>.Instance.PlaySound(3);
        // data is the list stored by the most recent OnShow, sent on together with this window's
        // transform and 0.5f.
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnGetGoods, data, transform, 0.5f);
    }
}
