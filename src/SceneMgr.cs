/*
 * SceneBase gives each logical scene a lifecycle, and SceneMgr switches between them while the
 * Unity scene loads through ResMgr without activating. EnterScene leaves the current scene, which
 * empties the ResMgr pool, then reuses or creates the new one by type name and calls Enter, which
 * opens the loading window. Activation needs two events in either order: the scene finishing
 * loading (OnSceneLoaded) and LoadingShow being set. Whichever comes second calls ActivateAsync.
 * When the active scene changes, clicks are re-enabled and, if the loading window is done, OnEnter
 * and a one-shot enter callback run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

public class SceneBase
{
    /// <summary>
    /// False between Enter and OnEnter; SceneMgr forwards Update, Pause and Resume only while it is
    /// true.
    /// </summary>
    public bool isActive;
    public string name;
    public DateTime enterTime;
    public virtual void Enter()
    {
        DTContorl.KillAll();
        WindowMgr.Instance.OpenWin("LoadingWin");
        isActive = false;
    }

    public virtual void OnEnter()
    {
        isActive = true;
        enterTime = TimeUtils.Instance.GetCurrentTime();
    }

    public void Leave()
    {
        DTContorl.KillAll();
        isActive = false;
        OnLeave();
        ResMgr.Instance.ReleaseAllCache();
    }

    protected virtual void OnLeave()
    {
        var time = TimeUtils.Instance.GetCurrentTime() - enterTime;
        // Rounds the stay up to the next 20-second bucket, e.g. 45 s gives 45/20 = 2, so 2*20+20 =
        // 60; 0 s gives 20.
        int s = Mathf.FloorToInt((int)time.TotalSeconds / 20) * 20 + 20;
        if (name == "MainScene")
            U8SDKInterface.Instance.UMCollect("LengthOfTime", "MainScence_" + s.ToString(), "true");
        else if (name == "FightScene")
        {
            U8SDKInterface.Instance.UMCollect("LengthOfTime", "Fight_" + s.ToString(), "true");
            U8SDKInterface.Instance.UMCollect("LengthOfTime", "Fight_" + MissionComponent.Instance.SelectMission.ToString() + "_" + s.ToString(), "true");
        }
    }

    public virtual void Update()
    {

    }

    public virtual void OnPause()
    {

    }

    public virtual void OnResume()
    {

    }
}

public class SceneMgr : Singleton<SceneMgr>
{
    private SceneBase curScene;
    private SceneBase lastScene;
    private Dictionary<string, SceneBase> sceneMap;

    private Action enterCallBack;
    private AsyncOperationHandle<SceneInstance> handle;
    /// <summary>
    /// Set once the loading window has finished; scene activation and OnEnter wait for it.
    /// </summary>
    bool loadingShowend = false;
    protected override void Init()
    {
        base.Init();
        sceneMap = new Dictionary<string, SceneBase>();
        SceneManager.sceneUnloaded += OnSceneUnLoad;
        SceneManager.activeSceneChanged += OnSceneChanged;
    }

    public void EnterScene(string sceneType)
    {
        loadingShowend = false;
        WindowMgr.Instance.SetClickStatus(false);
        SceneBase baseScene = null;
        // Scenes are cached by type name, so re-entering one reuses the same instance and its
        // fields.
        if (!sceneMap.TryGetValue(sceneType, out baseScene))
        {
            baseScene = CreateScene(sceneType);
            sceneMap.Add(sceneType, baseScene);
        }

        if (curScene != null)
        {
            curScene.Leave();
        }

        lastScene = curScene;
        curScene = baseScene;
        curScene.name = sceneType;
        curScene.Enter();

    }

    public void SetEnterCallBack(Action action)
    {
        enterCallBack = action;
    }

    public void LoadScene(string name)
    {
        ResMgr.Instance.LoadSceneAsync(name, OnSceneLoaded, LoadSceneMode.Single);
    }

    private SceneBase CreateScene(string sceneType)
    {
        // sceneType must be a type name that Type.GetType can resolve, or this throws; a type not
        // derived from SceneBase yields null.
        return Activator.CreateInstance(System.Type.GetType(sceneType, true)) as SceneBase;
    }

    private void OnSceneLoaded(AsyncOperationHandle<SceneInstance> hd)
    {
        handle = hd;
        if (loadingShowend)
        {
            // The loading window already finished, so the scene is activated as soon as it is
            // loaded.
            handle.Result.ActivateAsync();
        }
    }


    public bool LoadingShow {

        set {
            loadingShowend = true;
            // Before any load the handle is invalid, so an early set only records the flag and
            // OnSceneLoaded activates later.
            if (handle.IsValid() && handle.Status == AsyncOperationStatus.Succeeded)
            {
                if (!handle.Result.Scene.isLoaded)
                {
                    handle.Result.ActivateAsync();
                }
            }
        }
    }


    public void ActiveScence()
    {
        // Reads the handle's result, so it needs a completed load; an already loaded scene only
        // gets the flag set.
        if(!handle.Result.Scene.isLoaded)
        {
            handle.Result.ActivateAsync();
        }
        else
        {
            loadingShowend = true;
        }
    }

    private void OnSceneUnLoad(Scene scene)
    {
        // Unloading any scene also frees Resources assets that nothing references.
        Resources.UnloadUnusedAssets();
    }

    private void OnSceneChanged(Scene oldScene, Scene newScene)
    {
        WindowMgr.Instance.SetClickStatus(true);

        // OnEnter runs only after the loading window is done; the callback is cleared so it fires
        // once per entry.
        if (loadingShowend)
        {
            curScene.OnEnter();
            enterCallBack?.Invoke();
            enterCallBack = null;
        }

    }

    public override void Update()
    {
        if (curScene != null && curScene.isActive)
        {
            curScene.Update();
        }
    }

    public SceneBase GetLastScene()
    {
        return lastScene;
    }

    public SceneBase GetCurScene()
    {
        return curScene;
    }

    public void Pause()
    {
        if (curScene != null && curScene.isActive)
        {
            curScene.OnPause();
        }
    }

    public void Resume()
    {
        if (curScene != null && curScene.isActive)
        {
            curScene.OnResume();
        }
    }

    public void ResetCamerPos()
    {
        // Places the camera at y = orthographicSize - 9.6 and z = -1, e.g. a size of 9.6 gives y =
        // 0.
        Camera.main.transform.position = new Vector3(0, Camera.main.orthographicSize - 9.6f, -1);
    }

}
