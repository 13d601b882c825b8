/*
 * Tip window shown during ad loading. It hides itself after a short countdown, or when close is
 * called, even if close arrives before loading finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdLoadWin : WindowBase
{
    int showTime;
    bool needClose;
    public override WinType winType
    {
        get
        {
            return WinType.Tip;
        }
    }

    protected override void CacheComponent()
    {
        base.CacheComponent();
    }

    protected override void AddListener()
    {
    }

    public override void Show(params object[] data)
    {
        base.Show(data);
        needClose = false;
    }

    protected override void OnShow()
    {
        base.OnShow();
        IntervalTime = 1;
        showTime = 5;
        if(needClose)
        {
            Hide();
        }
    }

    public override void Update()
    {
        base.Update();

        if(EnableUpdate())
        {
            showTime--;
            // showTime starts at 5 and the window hides once it drops below zero. That takes six
            // ticks of EnableUpdate: 4, 3, 2, 1, 0, then -1.
            if(showTime<0)
            {
                Hide();
            }
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        needClose = false;
    }

    public void close()
    {
        if(IsLoaded)
        {
            Hide();
        }
        else
        {
            // The window is not loaded yet, so the request is stored and OnShow hides the window
            // as soon as it runs. OnHide clears the flag again.
            needClose = true;
        }
    }
    
}
