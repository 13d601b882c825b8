/*
 * Persistent singleton that configures the app at launch, fits the orthographic camera to the
 * screen, and routes the start action either into MainScene or straight into the first fight. Each
 * frame it ticks WindowMgr and SceneMgr unless paused. It also records when the app goes to the
 * background, through startType and a saved "BackGroundTimer" timestamp. A long enough absence
 * then shows an ad on the map or leaves startType at 2 during a fight.
 */
using System;
using UnityEngine;

public class GamePlay : SingletonMono<GamePlay> {
    #region 属性层
    
    public bool isPause { get; private set; }

    
    public int ChannelId { get; private set; }

    private int startType = 0;
    
    #endregion

    #region 方法层

    protected override void Awake()
    {
        base.Awake();
        Application.targetFrameRate = 30;        
        isPause = false;
        TimeUtils.Instance.InitTime();
        GameObject.DontDestroyOnLoad(this.gameObject);
        
        // 设置不自动屏幕、不锁定、禁止自动休眠
        Screen.sleepTimeout = SleepTimeout.NeverSleep;     
        
        Debug.Log(Input.multiTouchEnabled);
        Input.multiTouchEnabled = true;
    }

    protected override void Start()
    {
        WindowMgr.Instance.FitPanelDis();
        FitCamer();        
        GuideComponent.Instance.Switch = GlobalConfMgr.Instance.GetModel(1022).param == "1";        
    }

    void FitCamer(){
        Camera mainCamera = Camera.main;
        // The height is rescaled to a 1080-wide reference so the visible world width stays fixed.
        // A 1080x1920 screen gives 1920, then 1920 * 0.005 - 0.001 = 9.599.
        float ortho = 1080f / Screen.width * Screen.height;
        mainCamera.orthographicSize = ortho * 0.005f - 0.001f;
    }


    public void OnStart()
    {
        // Players who have passed mission 1001 go to MainScene, whose enter callback casts the
        // current scene to MainScene. Anyone else is put straight into chapter 1, mission 1001 and
        // a fight.
        if (MissionComponent.Instance.HasPassSomeMission(1001)) {
            SceneMgr.Instance.EnterScene("MainScene");
            SceneMgr.Instance.SetEnterCallBack(() => {
                (SceneMgr.Instance.GetCurScene() as MainScene).ComeFormStart();
            });
        }else{
            MissionComponent.Instance.OnSelectChapter(1,false);
            MissionComponent.Instance.OnSelectMission(1001 ,false);
            MissionComponent.Instance.StartFight();
        }
    }

    protected override void Update()
    {
        base.Update();
        // Only base.Update runs while paused; window and scene updates stop until Continue.
        if (isPause)
        {
            return;
        }

        WindowMgr.Instance.Update();
        SceneMgr.Instance.Update();
    }

    public void Pause()
    {
        isPause = true;
        SceneMgr.Instance.Pause();

    }

    public void Continue()
    {
        isPause = false;
        SceneMgr.Instance.Resume();

    }

    public int StartType
    {
        get { return startType; }
        set { startType = value; }
    }

    /// <summary>
    /// startType is 1 after backgrounding, and the first focus return clears it; focus returning
    /// after config 1029's time, once that config's mission is passed, shows an ad on the map or
    /// sets 2 during a fight.
    /// </summary>
    void OnApplicationFocus(bool focus){       
    
        if (focus) {   
            if (startType == 1) {
                startType = 0;
                // Index 0 of the parsed list is the threshold in seconds, and index 1 is the
                // mission that must be passed.
                var refocusAdConf = StringUtils.ConvertStrToIntArray(GlobalConfMgr.Instance.GetModel(1029).param, ',');
                if (MissionComponent.Instance.HasPassSomeMission(refocusAdConf[1])) {
                    var backgroundTime = DataUtils.GetStringData("BackGroundTimer", "");
                    if (!string.IsNullOrEmpty(backgroundTime)) {
                        // The timestamp is written with DateTime.ToString and read back with
                        // Convert.ToDateTime. A gap of 120 seconds triggers only when index 0 is
                        // below 120.
                        if ((TimeUtils.Instance.GetCurrentTime() - Convert.ToDateTime(backgroundTime)).TotalSeconds > refocusAdConf[0]) {
                            var curScene = SceneMgr.Instance.GetCurScene();
                            if (curScene != null) {
                                if (curScene.name == "MainScene") {
                                    AdManager.Instance.ShowPopAd();
                                }else if(curScene.name == "FightScene"){
                                    startType = 2;
                                }
                            }
                        }
                    }
                }
            }else{
                // Any focus gain not preceded by a pause resets startType to 0, including when it
                // had been set to 2.
                startType = 0;
            }
        }
    }

    void OnApplicationPause(bool pause)
    {
        if(pause){
            startType = 1;
            DataUtils.SaveData("BackGroundTimer",TimeUtils.Instance.GetCurrentTime().ToString());
        }
    }
    #endregion
}
