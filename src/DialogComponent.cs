/*
 * Steps a plot's dialogue chain one line per UpdateDialog call, publishing text and speaker
 * through observable properties and driving actor animation, music, voice and camera shake. Start
 * seeds the dialogId cursor from the plot config, UpdateDialog and Skip advance it, and End
 * decides when the chain stops. A line with food value 1 pauses the chain for food making, after
 * which OnFoodMakeEnd either resumes it or ends the plot.
 */
using LitJson;
using UnityEngine;
using DG.Tweening;
public class DialogComponent : Singleton<DialogComponent>
{
    private int dialogId;
    private int endType;
    private PlotConf curConf;
    private PlotActor curRole;
    public bool NeedMake()
    {
        return endType == 1;
    }
    public ZProperty<string> Des
    {
        get;
        private set;
    }
    public ZProperty<int> Talker
    {
        get;
        private set;
    }
    public ZProperty<float> DesSpeed
    {
        get;
        private set;
    }

    protected override void Init()
    {
        base.Init();
        Des = new ZProperty<string>();
        Talker = new ZProperty<int>();
        DesSpeed = new ZProperty<float>();
    }

    public void SetRole(PlotActor plotActor)
    {
        curRole = plotActor;
    }
    public void Start(PlotConf plotConf)
    {
        curConf = plotConf;
        dialogId = curConf.dialog;
        Talker.Value = 0;
        Des.Value = "";
        endType = 0;
    }

    public PlotConf CurConf {
        get {
            return curConf;
        }
    }
    private Vector3 shakePos = Vector3.zero;
    public void UpdateDialog()
    {
        // End is checked before the line is read, so a line with food 1 is still shown, and only
        // the next call hides the window; NeedMake turns true once that line has been shown.
        if (End())
            return;
        DialogConf conf = Singleton<DialogConfMgr>.Instance.GetModel(dialogId);
        Des.Value = conf.Des;
        Talker.Value = conf.talker;
        dialogId = conf.next;
        endType = conf.food;
        if(curRole !=null)
        {
            if(conf.talker == (int)DialogueType.npc)
            {
                curRole.PlayAni(conf.ani);
            }            
        }
        if (SingletonMono<SoundMgr>.Instance.HasSoundPlay(conf.music, SoundType.Music) == null)
        {
            SingletonMono<SoundMgr>.Instance.PlaySound(conf.music);
        }

        // If this voice id is already playing, it is stopped first, so the line restarts instead
        // of overlapping.
        AudioSource source = SingletonMono<SoundMgr>.Instance.HasSoundPlay(conf.audio, SoundType.Audio);
        if (source != null)
        {
            SingletonMono<SoundMgr>.Instance.StopSoundBySource(source);
        }
        SingletonMono<SoundMgr>.Instance.PlaySound(conf.audio);

        if (conf.shake > 0)
        {
            shakePos.Set(conf.shake, conf.shake, 0);
            Camera.main.DOShakePosition(1, shakePos, 10);
        }
    }
    public void Skip()
    {
        if (End()  || dialogId <= 0)
            return;
        // Follows the next links without showing any line until End stops the walk.
        while (true)
        {
            DialogConf conf = Singleton<DialogConfMgr>.Instance.GetModel(dialogId);
            dialogId = conf.next;
            endType = conf.food;
            if (End())
            {             
                  break;                          
            }           
        }
    }
    bool End()
    {
        // Whenever this reports the end, it also resets Talker and hides the dialog window, even
        // when it is called only as a check.
        if(endType == 1 || dialogId ==0)
        {
            Talker.Value = 0;
            Singleton<WindowMgr>.Instance.GetWindow<PlotDialogWin>("PlotDialogWin").WaiteHide();
            return true;
        }      
        return false;
    }

    public void OnFoodMakeEnd()
    {
        Singleton<PlotComponent>.Instance.OnPlotComplate(curConf);
        if (dialogId > 0)
        {
            // Reads the next line's food flag so that NeedMake answers for the resumed chain.
            DialogConf conf = Singleton<DialogConfMgr>.Instance.GetModel(dialogId);
            endType = conf.food;
            Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnPlotDialgAgin);
        }
        else
        {
            PlotEnd();
        }
        FightScene scene = Singleton<SceneMgr>.Instance.GetCurScene() as FightScene;
        scene.OnPlotFoodMakeEnd();
        System.TimeSpan timeSpan = Singleton<TimeUtils>.Instance.GetCurrentTime() - scene.plotStartTime;
        int seconds = (int)timeSpan.TotalSeconds;
        // Rounds elapsed seconds up to a 20-second bucket for analytics, using integer division:
        // 47 gives 2 * 20 + 20 = 60, and 0 gives 20.
        seconds = Mathf.FloorToInt(seconds/ 20) * 20+20;
        U8SDKInterface.Instance.UMCollect("PlotFight", "PlotFight_"+ seconds.ToString(),"true");
    }

    public  void PlotEnd()
    {
        Singleton<WindowMgr>.Instance.CloseWin("PlotDialogWin");
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnPlotEnd,curConf.id);
    }
}
