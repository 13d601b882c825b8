/*
 * Shows one role from PlotComponent's full role list with its icon; a locked role gets a
 * solid-colour icon, a grey background and a mark. Each cell listens for OnSelectRoleId and
 * redraws itself. A click on an unlocked role stores it in IllustratedComponent and dispatches
 * that same event.
 */
using UnityEngine;
using UnityEngine.UI;

public class IllustratedRoleCell : ZScrollCell
{
    private Button btnRole;
    private Image imgIcon;
    private Image imgBg;
    private Image imgMark;
    private bool isUnLock;
    private int roleId;
    protected override void CacheComponents()
    {
        base.CacheComponents();
        btnRole = transform.Find("btnRole").GetComponent<Button>();
        btnRole.onClick.AddListener(OnClickRole);
        imgIcon = btnRole.GetComponent<Image>();
        imgBg = transform.Find("imgBg").GetComponent<Image>();
        imgMark = transform.Find("imgMark").GetComponent<Image>();
        // Registered once per cell when components are cached, so every cell refreshes its lock
        // state whenever any role is selected.
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnSelectRoleId, UpdateSelectRole);
    }

    public override void OnShow(int idx)
    {
        base.OnShow(idx);
        roleId = Singleton<PlotComponent>.Instance.GetAllRoleList()[idx];
        InitData();
    }

    private void InitData()
    {
        // isUnLock also gates OnClickRole, so clicks follow the latest refresh.
        isUnLock = Singleton<PlotComponent>.Instance.RoleUnLock(roleId);

        GuestConf info = Singleton<GuestConfMgr>.Instance.GetModel(roleId);
        if (info.icon != null)
        {
            // Native size is applied in the callback, after the sprite has been assigned.
            UIExp.setSprite(imgIcon, info.icon, () => { imgIcon.SetNativeSize(); });
        }

        if (isUnLock)
        {
            UIExp.SetSolidColor(imgIcon , false);
            UIExp.setGray(imgBg , false);
            imgMark.gameObject.SetActive(false);
        }
        else
        {
            UIExp.SetSolidColor(imgIcon, true);
            UIExp.setGray(imgBg, true);
            imgMark.gameObject.SetActive(true);
        }
        
    }

    private void UpdateSelectRole(params object[] data)
    {
        InitData();
    }

    private void OnClickRole()
    {
        // Locked roles ignore clicks.
        if (!isUnLock) return;
        Singleton<IllustratedComponent>.Instance.OnSelectRoleId(roleId);
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnSelectRoleId);
    }
}
