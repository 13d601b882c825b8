/*
 * Shows a pop-up after a chapter is unlocked: it reads the chapter id from winDatas[0], shows that
 * chapter's icon and name from ChapterConfMgr, and plays sound 7 on opening and sound 3 on
 * closing.
 */
using UnityEngine;
using UnityEngine.UI;
public class ChapterUnlockTipWin : WindowBase
{
    private Button btnClose;
    private AutoSizeImage icon;
    private Text txtName;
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
        // The close button is the object named "Image", not a child of animObj. Closing hides the
        // window before playing the sound.
        btnClose = transform.Find("Image").GetComponent<Button>();
        btnClose.onClick.AddListener(OnClickClose);

        icon = transform.Find("animObj/objItemList/objItem1/img_icon").GetComponent<AutoSizeImage>();
        txtName = transform.Find("animObj/objItemList/objItem1/txtDes").GetComponent<Text>();
    }


    protected override void AddListener()
    {

    }

    protected override void OnShow()
    {
        base.OnShow();
        SoundMgr.Instance.PlaySound(7);
        int chapterId = (int)winDatas[0];
        ChapterConf cf = ChapterConfMgr.Instance.GetModel(chapterId);

        icon.SetSprite(cf.icon);
        UIExp.setText(txtName, cf.Name);
    }

    private void OnClickClose()
    {
        Hide();
        SoundMgr.Instance.PlaySound(3);
    }
}
