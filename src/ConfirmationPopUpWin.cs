/*
 * Runs a reusable yes/no panel that shows a message and calls back on the player's choice.
 * InitData must be called once before OnShowConfirmationPopUpWin, because it caches the text and
 * buttons. Each show replaces both callbacks, and either callback may be null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationPopUpWin : MonoBehaviour
{
    private Text txtOkDes;
    private Button btnCancel;
    private Button btnOk;

    private Action callBackOk;
    private Action callBackCancel;
    void Start()
    {

    }

    public void InitData()
    {
        txtOkDes = transform.Find("objAni/txtOkDes").GetComponent<Text>();
        btnCancel = transform.Find("objAni/btnCancel").GetComponent<Button>();
        btnCancel.onClick.AddListener(OnClickCancel);
        btnOk = transform.Find("objAni/btnOk").GetComponent<Button>();
        btnOk.onClick.AddListener(OnClickOk);
    }

    private void OnClickCancel()
    {
        if (callBackCancel != null)
        {
            callBackCancel();
        }

        WinPopAni aniTween = transform.GetComponent<WinPopAni>();
        if (aniTween != null)
        {
            // The panel is deactivated only when the WinPopAni close animation completes. This
            // happens after the cancel callback has already run.
            aniTween.Close(() =>
            {
                transform.gameObject.SetActive(false);
            });
        }
    }

    public void OnShowConfirmationPopUpWin(string des, Action callBackOK, Action callBackCANCEL)
    {
        txtOkDes.text = des;
        callBackOk = callBackOK;
        callBackCancel = callBackCANCEL;
        transform.gameObject.SetActive(true);
    }

    private void OnClickOk()
    {
        // Hiding comes before the callback, so a callback that reopens this panel with a new
        // message leaves it visible.
        transform.gameObject.SetActive(false);
        if (callBackOk != null)
        {
            callBackOk();
        }
    }
}
