/*
 * Fills one row of a dialogue list from the plot selected in IllustratedComponent. It loads that
 * row's DialogConf and localized text, then shows either the player bubble or the guest bubble
 * with the selected guest's name. Both branches size the bubble background and the text box to fit
 * the longest line of text, within the cell width.
 */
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

    /// <summary>
    /// The cell's own rect; its width caps the bubble width.
    /// </summary>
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
        // idx indexes the dialogue ids for selectplotId and must be below that list's count.
        List<int> plots =Singleton<IllustratedComponent>.Instance.GetDialogData(Singleton<IllustratedComponent>.Instance.selectplotId);
        DialogConf dialogInfo=Singleton<DialogConfMgr>.Instance.GetModel(plots[idx]);
        GuestConf guest = Singleton<GuestConfMgr>.Instance.GetModel(Singleton<IllustratedComponent>.Instance.selectRoleId);
        string lanstr = Singleton<StringConfMgr>.Instance.GetLanguage(dialogInfo.des);

        // Player lines use the objOwn bubble without a name; every other talker uses the guest
        // bubble with the guest name.
        if (dialogInfo.talker == (int)DialogueType.player)
        {
            objOwn.gameObject.SetActive(true);
            objguest.gameObject.SetActive(false);
            txtOwnDes.text = lanstr;
            // Width estimate: (longest line length + 1) × font size, capped at cell width − 50 and
            // raised to at least 300; the background gets 50 more. Example: font 30 with a
            // 20-character longest line gives 630; in a 600-wide cell that caps to 550, and the
            // background is 600.
            string[] lines = lanstr.Split('\n');
            int longest = lines[0].Length;
            for (int i = 1; i < lines.Length; ++i)
            {
                if (longest < lines[i].Length)
                {
                    longest = lines[i].Length;
                }
            }
            int textWidth = txtOwnDes.fontSize * (longest + 1);
            int width = Mathf.FloorToInt(textWidth <= rt.rect.width - 50 ? textWidth : (rt.rect.width - 50));
            if (width < 300) width = 300;

            imgOwn.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width + 50);

            txtOwnDes.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }
        else
        {
            txtGuest.text = guest.Name;
            objOwn.gameObject.SetActive(false);
            objguest.gameObject.SetActive(true);
            txtGuestDes.text = lanstr;
            // Same sizing as the player branch, applied to the guest bubble.
            string[] lines = lanstr.Split('\n');
            int longest = lines[0].Length;
            for (int i = 1; i < lines.Length; ++i)
            {
                if (longest < lines[i].Length)
                {
                    longest = lines[i].Length;
                }
            }
            int textWidth = txtGuestDes.fontSize * (longest + 1);
            int width = Mathf.FloorToInt(textWidth <= rt.rect.width - 50 ? textWidth : (rt.rect.width - 50));
            if (width < 300) width = 300;
            imgGuest.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width + 50);
            txtGuestDes.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }
    }
}
