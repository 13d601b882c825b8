/*
 * Manages UI windows: Init finds the UI root and its layers, and cacheWins keeps one window per
 * name. On first open, OpenWin creates the window by reflection and parents it under a layer
 * chosen by its WinType; later opens reuse the cached instance. Each call then shows the window.
 * Update passes the frame tick to windows that are shown and loaded. Besides this, the class
 * toggles a click-blocking shield, converts between world, screen and UI coordinates, and tests
 * whether a touch hits UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class WindowMgr : Singleton<WindowMgr>
{
    /// <summary>
    /// Keyed by window name, which OpenWin also uses as the type name to create.
    /// </summary>
    private Dictionary<string, WindowBase> cacheWins;
    private Canvas canvas;
    private Transform uiRoot;

    private Transform mainPanel;
    public Transform MainPanel
    {
        get { return mainPanel; }
    }
    private Transform popPanel;
    public Transform PopPanel
    {
        get { return popPanel; }
    }
    private Transform tipPanel;
    public Transform TipPanel
    {
        get { return tipPanel; }
    }

    /// <summary>
    /// While active, this panel blocks clicks; SetClickStatus(true) hides it.
    /// </summary>
    private GameObject shieldPanel;
    private bool isPause;

    /// <summary>
    /// Needs an object tagged UIRoot that has a Canvas and children MainPanel, PopPanel, TipPanel
    /// and ShieldPanel. If the tagged object or ShieldPanel is missing, a null reference is
    /// dereferenced here.
    /// </summary>
    protected override void Init()
    {
        uiRoot = GameObject.FindGameObjectWithTag("UIRoot").transform;
        canvas = uiRoot.GetComponent<Canvas>();
        mainPanel = uiRoot.Find("MainPanel");
        popPanel = uiRoot.Find("PopPanel");
        tipPanel = uiRoot.Find("TipPanel");

        shieldPanel = uiRoot.Find("ShieldPanel").gameObject;
        SetClickStatus(true);

        cacheWins = new Dictionary<string, WindowBase>();
    }

    public void FitPanelDis()
    {
        // Converts half the field of view to radians; its tangent is half the view height per unit
        // of distance. For a 60° FOV, tan(30°) is about 0.577.
        float tmpHight = Mathf.Tan((Mathf.PI * canvas.worldCamera.fieldOfView * 0.5f) / 180);
        // At this distance the canvas height exactly fills the view: 1080 high gives 540 / 0.577,
        // about 935.
        float tmpDis = canvas.GetComponent<RectTransform>().rect.height * 0.5f / tmpHight;
        canvas.planeDistance = tmpDis;
        // The far plane sits 500 units past the canvas and is rounded up, so 935.3 gives 1436.
        canvas.worldCamera.farClipPlane = Mathf.Ceil(tmpDis + 500f);
    }

    public void SetClickStatus(bool enable)
    {
        shieldPanel.SetActive((!enable));
    }

    public WindowBase OpenWin(string winName, params object[] datas)
    {
        WindowBase tmpWin = null;
        // Runs only on first open. A WinType other than the three cases leaves the parent null.
        if (!cacheWins.TryGetValue(winName, out tmpWin))
        {
            tmpWin = CreateWindow(winName);
            // The window is cached before Init, so it stays cached even if Init throws.
            cacheWins.Add(winName, tmpWin);
            Transform tmpTran = null;
            switch (tmpWin.winType)
            {
                case WinType.Main:
                    tmpTran = mainPanel;
                    break;
                case WinType.Pop:
                    tmpTran = popPanel;
                    break;
                case WinType.Tip:
                    tmpTran = tipPanel;
                    break;
            }

            tmpWin.Init(winName, tmpTran);
        }

        // Runs on every open, new or cached, and passes along that call's data.
        tmpWin.Show(datas);
        return tmpWin;
    }
    public WindowBase CreateWindow(string winName)
    {
      // Type.GetType throws if the name can't be resolved; `as` yields null when the type isn't a
      // WindowBase.
      return Activator.CreateInstance(Type.GetType(winName, true)) as WindowBase;
    }

    public void RefreshWin(string winName)
    {
        WindowBase tmpWin = null;
        // Unknown names and windows not yet loaded are ignored.
        if (cacheWins.TryGetValue(winName, out tmpWin) && tmpWin.IsLoaded)
        {
            tmpWin.Refresh();
        }
    }

    public void CloseWin(string winName)
    {
        WindowBase tmpWin = null;
        // Hides the window but keeps it cached, so reopening reuses it.
        if (cacheWins.TryGetValue(winName, out tmpWin))
        {
            tmpWin.Hide();
        }
    }

    public void DefaultCloseWin(string winName)
    {
        WindowBase tmpWin = null;
        if (cacheWins.TryGetValue(winName, out tmpWin))
        {
            tmpWin.DufaltHide(true);
        }
    }

    public T GetWindow<T>(string winName)
    {
        if (cacheWins.ContainsKey(winName))
        {
            // Names not in the cache give default(T).
            return (T)Convert.ChangeType(cacheWins[winName], typeof(T));
        }
        return default(T);
    }

    public bool HasShow(string winName)
    {
        WindowBase tmpWin = null;
        return cacheWins.TryGetValue(winName, out tmpWin) && tmpWin.IsShow;
    }

    public override void Update()
    {
        // Windows that are hidden or not yet loaded get no per-frame update.
        foreach (var entry in cacheWins)
        {
            if (entry.Value.IsShow && entry.Value.IsLoaded)
                entry.Value.Update();
        }
    }

    /// <summary>
    /// 世界坐标转换屏幕坐标
    /// </summary>
    /// <param name="camer">用于转换的相机，为空时使用Canvas的相机</param>
    public Vector2 WorldToScreenPoints(Vector3 world, Camera camer = null)
    {
        // A null camera falls back to the canvas camera.
        if (camer == null) camer = canvas.worldCamera;
        return RectTransformUtility.WorldToScreenPoint(camer, world);
    }

    /// <summary>
    /// 屏幕坐标转换UI坐标
    /// </summary>
    public Vector2 ScreenToUIPoints(RectTransform rect, Vector2 screen)
    {
        Vector2 local;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screen, canvas.worldCamera, out local);
        return local;
    }

    /// <summary>
    /// 世界坐标转换uigui坐标
    /// </summary>
    public Vector2 WorldToUIPoints(Vector3 world, RectTransform rect)
    {
        // Projects with Camera.main but maps into the rect with the canvas camera.
        Vector2 screen = RectTransformUtility.WorldToScreenPoint(Camera.main, world);
        Vector2 local;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screen, canvas.worldCamera, out local);
        return local;
    }

    public bool ClickOnUI()
    {
        var tmpOn = false;
        //PointerEventData，有许多属性来描述屏幕上的触摸或点击事件，例如它的屏幕坐标和世界坐标等参数。
        PointerEventData evenData = new PointerEventData(EventSystem.current);
        //鼠标点击的位置lol
        evenData.position = new Vector2(Input.touchCount > 0 ? Input.GetTouch(0).position.x : 0, Input.touchCount > 0 ? Input.GetTouch(0).position.y : 0);
        //GraphicRaycaster和PhysicsRaycaster：向场景中发射射线，并返回接触点的详细信息。
        List<RaycastResult> list = new List<RaycastResult>();
        EventSystem.current.RaycastAll(evenData, list);
        if (list.Count > 0)
        {
            //有新手层存在&&新手层处于显示状态
            GuideWin guideWin = GetWindow<GuideWin>("GuideWin");
            // With a shown, loaded guide, a touch inside its target counts as UI only when the
            // raycast hits two or more objects; a single hit returns false.
            if (guideWin != null && guideWin.IsShow && guideWin.IsLoaded)
            {
                //触摸gui点是否在指引系统里，没有点击的话是屏蔽ui的
                if (guideWin.ClickInTarget(evenData.position))
                {
                    tmpOn = list.Count > 1 ? true : false;       //如果要点击的gui在第2层级以内，都算在点击UI里
                }
                else
                {
                    //触摸gui点不在指引系统，正在点击UI
                    tmpOn = true;
                }
            }
            else
            {
                //未进行新手检测，正在点击UI
                tmpOn = true;
            }
        }
        else
        {
            //这地方一定要返回false要不频繁点击ui整个系统就会不能用了
            tmpOn = false;
        }
        return tmpOn;
    }
    /// <summary>
    /// Counts any raycast hit as UI, even when the guide window is showing.
    /// </summary>
    public bool ClickOnUIIncludeGuide()
    {
        var tmpOn = false;
        //PointerEventData，有许多属性来描述屏幕上的触摸或点击事件，例如它的屏幕坐标和世界坐标等参数。
        PointerEventData evenData = new PointerEventData(EventSystem.current);
        //鼠标点击的位置lol
        evenData.position = new Vector2(Input.touchCount > 0 ? Input.GetTouch(0).position.x : 0, Input.touchCount > 0 ? Input.GetTouch(0).position.y : 0);
        //GraphicRaycaster和PhysicsRaycaster：向场景中发射射线，并返回接触点的详细信息。
        List<RaycastResult> list = new List<RaycastResult>();
        EventSystem.current.RaycastAll(evenData, list);
        if (list.Count > 0)
        {
            tmpOn = true;
        }
        else
        {
            //这地方一定要返回false要不频繁点击ui整个系统就会不能用了
            tmpOn = false;
        }
        return tmpOn;
    }

    public void CloseLoading()
    {
        // Closes the loading window only if it is cached and showing.
        LoadingWin tmpLoadingWindow = GetWindow<LoadingWin>("LoadingWin");
        if (tmpLoadingWindow != null && tmpLoadingWindow.IsShow)
        {
            tmpLoadingWindow.Close();
        }
    }
    public void DisposWin(string winname)
    {
        WindowBase winbase = null;
        if (cacheWins.TryGetValue(winname, out winbase))
        {
            // Unloads the window's GameObject and removes it from the cache, so the next OpenWin
            // creates a new instance.
            ResMgr.Instance.UnLoadAsset(winbase.Transform.gameObject);
            cacheWins.Remove(winname);
            winbase = null;
        }
    }
}
