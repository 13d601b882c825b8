using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IllustratedDialogCell : ZScrollCell
{
    private GameObject objOwn;
    private Text txtOwn;
    private Text txtOwnDes;

    private GameObject objguest;
    private Text txtGuest;
    private Text txtGuestDes;
    private Image imgOwn;
    private Image imgGuest;

    private RectTransform rt;

    protected override void CacheComponents()
    {
        base.CacheComponents();
        objOwn = transform.Find("objOwn").gameObject;
        txtOwn = transform.Find("objOwn/txtOwn").GetComponent<Text>();
        txtOwnDes = transform.Find("objOwn/txtOwnDes").GetComponent<Text>();
        imgOwn = transform.Find("objOwn/imgOwn").GetComponent<Image>();

        objguest = transform.Find("objguest").gameObject;
        txtGuest = transform.Find("objguest/txtGuest").GetComponent<Text>();
        txtGuestDes = transform.Find("objguest/txtGuestDes").GetComponent<Text>();
        imgGuest = transform.Find("objguest/imgGuest").GetComponent<Image>();

        rt = transform.GetComponent<RectTransform>();
    }

    public override void OnShow(int idx)
    {
        base.OnShow(idx);
        // Line list for the selected plot; idx must be within its range.
        List<int> plots =Singleton<IllustratedComponent>.Instance.GetDialogData(Singleton<IllustratedComponent>.Instance.selectplotId);
        DialogConf dialogInfo=Singleton<DialogConfMgr>.Instance.GetModel(plots[idx]);
        GuestConf guest = Singleton<GuestConfMgr>.Instance.GetModel(Singleton<IllustratedComponent>.Instance.selectRoleId);
        string lanstr = Singleton<StringConfMgr>.Instance.GetLanguage(dialogInfo.des);

        if (dialogInfo.talker == (int)DialogueType.player)
        {
            objOwn.gameObject.SetActive(true);
            objguest.gameObject.SetActive(false);
            txtOwnDes.text = lanstr;
            string[] strs = lanstr.Split('\n');
            // Width comes from the longest line's character count.
            int count = strs[0].Length;
            for (int i = 1; i < strs.Length; ++i)
            {
                if (count < strs[i].Length)
                {
                    count = strs[i].Length;
                }
            }
            // Width is fontSize × (longest + 1), capped at cell width − 50 and at least 300. For
            // example, size 30 with 12 chars gives 390, and the bubble is 50 wider than the text.
            int y = txtOwnDes.fontSize * (count + 1);
            int sizeY = Mathf.FloorToInt(y <= rt.rect.width - 50 ? y : (rt.rect.width - 50));
            if (sizeY < 300) sizeY = 300;

            imgOwn.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sizeY + 50);

            txtOwnDes.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sizeY);
        }
        else
        {
            txtGuest.text = guest.Name;
            objOwn.gameObject.SetActive(false);
            objguest.gameObject.SetActive(true);
            txtGuestDes.text = lanstr;
            string[] strs = lanstr.Split('\n');
            int count = strs[0].Length;
            for (int i = 1; i < strs.Length; ++i)
            {
                if (count < strs[i].Length)
                {
                    count = strs[i].Length;
                }
            }
            int y = txtGuestDes.fontSize * (count + 1);
            int sizeY = Mathf.FloorToInt(y <= rt.rect.width - 50 ? y : (rt.rect.width - 50));
            if (sizeY < 300) sizeY = 300;
            imgGuest.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sizeY + 50);
            txtGuestDes.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sizeY);
        }
    }
}
