/*
 * A window of type Main that only runs the base setup and show steps, adding no behaviour of its
 * own.
 */
using UnityEngine;
using UnityEngine.UI;
public class KitchenUpWin : WindowBase
{
    public override WinType winType => WinType.Main;
    protected override void CacheComponent()
    {
        base.CacheComponent();
    }
    protected override void AddListener()
    {
    }

    protected override void OnShow()
    {
        base.OnShow();
    }
}
