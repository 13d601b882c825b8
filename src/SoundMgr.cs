/*
 * Plays and manages game audio, and also holds a timer record and a base class for UI windows.
 * SoundMgr plays music on one dedicated AudioSource and effects on pooled sources. It loads clips
 * through ResMgr into a cache and keeps music and effect on/off switches through DataUtils. Its
 * Update lowers volumes for timed weakening and fade-outs. TimerData stores an id, a callback and
 * time values. WindowBase loads a window prefab asynchronously, runs its show/hide lifecycle,
 * tracks the event listeners it adds so it can remove them on hide, and throttles per-window work
 * with a countdown.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Fade state that PlayAudio builds and SoundMgr.Update consumes. Update removes the entry once the
/// source volume reaches minvolume.
/// </summary>
public class WeakenSound
{
    public AudioSource source;
    /// <summary>
    /// Volume removed per frame at Application.targetFrameRate. Update applies four frames' worth
    /// per pass.
    /// </summary>
    public float speed;
    public float delay;
    public float minvolume;
}

/// <summary>
/// Every AudioSource it uses is a component added to its own gameObject.
/// </summary>
public class SoundMgr : SingletonMono<SoundMgr>
{
    /// <summary>
    /// DataUtils stores 1 for on and 0 for off. Awake reads them with a default of 1, so both
    /// switches start on when nothing is saved.
    /// </summary>
    private const string MusicSwitchKey = "musicswitch";
    private const string AudioSwitchKey = "audioswitch";
    //背景音乐播放器
    AudioSource bgAudioSource;
    //缓存音乐资源
    Dictionary<string, AudioClip> cacheClips;
    //缓存音效播放器
    List<AudioSource> cacheSource;
    //背景音乐状态
    bool musicSwitch;
    //音效状态
    bool audioSwitch;

    /// <summary>
    /// Builds every collection before any play call can use it. bgAudioSource is never added to
    /// cacheSource, so pool-wide operations leave the music alone.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        fadeZero = new List<AudioSource>();
        fadeOut = new Dictionary<AudioSource, float>();
        weakenSounds = new List<WeakenSound>();
        cacheClips = new Dictionary<string, AudioClip>();
        audioLoadingList = new List<string>();
        cacheSource = new List<AudioSource>();
        audioSwitch = DataUtils.GetIntData(AudioSwitchKey, 1) == 1;
        musicSwitch = DataUtils.GetIntData(MusicSwitchKey, 1) == 1;
        bgAudioSource = gameObject.AddComponent<AudioSource>();
    }

    public AudioSource BGAudioSource {
        get {
            return bgAudioSource;
        }
    }
    //音效状态
    public bool AudioSwitch
    {
        get
        {
            return audioSwitch;
        }
        // Mutes or unmutes, right away, every pooled effect source that holds a clip, then saves
        // the choice. Sources started later read audioSwitch in PlayAudio.
        set
        {
            audioSwitch = value;
            MuteSound(!audioSwitch, SoundType.Audio);
            DataUtils.SaveData(AudioSwitchKey, audioSwitch ? 1 : 0);
        }
    }
    //背景音乐状态
    public bool MusicSwitch
    {
        get
        {
            return musicSwitch;
        }
        // Applies to the music source at once. PlayMusic also rereads musicSwitch each time it
        // starts a track.
        set
        {
            musicSwitch = value;
            MuteSound(!musicSwitch, SoundType.Music);
            DataUtils.SaveData(MusicSwitchKey, musicSwitch ? 1 : 0);
        }
    }

    #region 播放类
    /// <summary>
    /// 播放声音（ 返回播放的音频 ）
    /// </summary>
    /// <param name="id"></param>
    public AudioSource PlaySound(int id)
    {
        // Zero, like an id with no config, yields null and plays nothing.
        if (id == 0)
        {
            return null;
        }
        SoundConf soundConf = SoundConfMgr.Instance.GetModel(id);
        if (soundConf != null) {
            // Music plays on the music source, so only an effect takes a source from the pool.
            AudioSource audioSource = soundConf.soundType == SoundType.Music ? bgAudioSource : GetIdleSource(false);
            // The clip may load asynchronously, so the returned source is not necessarily playing
            // yet.
            PlaySound(soundConf, audioSource, soundConf.soundType);
            return audioSource;
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// 播放某类型的声音
    /// 背景音乐：滤波,3d
    /// 音频：滤波，音量，优先级,静音，延时播放,3d,是否循环
    /// </summary>
    /// <param name="soundConf"></param>
    /// <param name="source"></param>
    /// <param name="soundType"></param>
    void PlaySound(SoundConf soundConf,AudioSource source, SoundType soundType = SoundType.Audio)
    {
        // Clearing the flags here means only a pause, mute or stop issued while this clip is
        // loading reaches the new source in PlayAudio. A soundType other than Music or Audio plays
        // nothing.
        pauseAllAudio = false;
        muteAllAudio = false;
        stopAllAudio = false;
        switch (soundType)
        {
            case SoundType.Music:
                LoadClip(soundConf, (clip) =>
                {
                    PlayMusic(clip, soundConf);
                });
                break;
            case SoundType.Audio:
                LoadClip(soundConf,(clip) =>
                {
                    PlayAudio(clip, soundConf, source);
                });
                break;
        }
    }


    /// <summary>
    /// （外部播放声音只能通过clip）
    /// </summary>
    /// <param name="clip"></param>
    /// <param name="soundType"></param>
    public void PlaySoundByClip(AudioClip audioClip, SoundType soundType = SoundType.Audio)
    {
        pauseAllAudio = false;
        muteAllAudio = false;
        stopAllAudio = false;
        switch (soundType)
        {
            case SoundType.Music:
                PlayMusic(audioClip, null);
                break;
            case SoundType.Audio:
                PlayAudio(audioClip, null, GetIdleSource(false));
                break;
        }
    }

    /// <summary>
    /// 播放音乐
    /// </summary>
    void PlayMusic(AudioClip clip, SoundConf soundConf)
    {
        // A null clip leaves the current music untouched. Otherwise the single music source takes
        // the new clip, replacing any track that was playing.
        if (clip != null)
        {
            bgAudioSource.clip = clip;
            if (soundConf != null) {
                bgAudioSource.loop = soundConf.isloop;
                bgAudioSource.volume = soundConf.volume;
            } else {
                bgAudioSource.loop = true;
                bgAudioSource.volume = 1;
            }
            // A switched-off track still plays, muted, so turning music on makes it audible from
            // its current position.
            bgAudioSource.mute = !musicSwitch;
            bgAudioSource.Play();
        }
    }

    /// <summary>
    /// 播放音频
    /// </summary>
    void PlayAudio(AudioClip clip, SoundConf soundConf, AudioSource audioSource)
    {
        if (clip == null)
        {
            return;
        }
        audioSource.clip = clip;
        if (soundConf != null) {
            audioSource.loop = soundConf.isloop;
            audioSource.volume = soundConf.volume;
            //音量衰减{等待时间，衰减时间，衰减到的音量}
            if (soundConf.weaken != null && soundConf.weaken.Length == 3) {
                WeakenSound sound = new WeakenSound();
                sound.source = audioSource;
                sound.delay = soundConf.weaken[0];
                sound.speed = ((soundConf.volume - soundConf.weaken[2]) / soundConf.weaken[1] / Application.targetFrameRate);
                sound.minvolume = soundConf.weaken[2];
                weakenSounds.Add(sound);
                // Kept equal to weakenSounds.Count, because Update indexes the list from this
                // count.
                weakenCount++;
            }
        }
        else
        {
            audioSource.loop = false;
            audioSource.volume = 1;
        }
        audioSource.mute = !audioSwitch;
        audioSource.Play();
        // Flags set by PauseSound, MuteAllAudio or StopAllAudio while the clip was loading are
        // applied right after Play.
        if (pauseAllAudio)
        {
            audioSource.Pause();
        }
        if (muteAllAudio)
        {
            audioSource.mute = true;
        }
        if (stopAllAudio)
        {
            audioSource.Stop();
        }
        // Each flag therefore affects only the first effect that starts after it was set.
        pauseAllAudio = false;
        muteAllAudio = false;
        stopAllAudio = false;
        // Returning the source to the pool makes it visible again to CicleSourceBack,
        // StopSoundById, HasSoundPlay and GetIdleSource.
        cacheSource.Add(audioSource);
    }

    /// <summary>
    /// Mirrors fadeOut.Count. fadeOut maps each source to its fade duration in seconds.
    /// </summary>
    int fadeCount;// 需要衰减的音源数量
    Dictionary<AudioSource,float> fadeOut;// 需要衰减的音源
    /// <summary>
    /// Collects sources that reached zero, because fadeOut cannot be changed while it is being
    /// enumerated.
    /// </summary>
    List<AudioSource> fadeZero;
    List<WeakenSound> weakenSounds;
    int weakenCount;
    /// <summary>
    /// Frames still to skip before Update does work again.
    /// </summary>
    int updateInterval;
    /// <summary>
    /// After any pass that weakens or fades, the next three frames return early, so the work runs
    /// once every four frames. With nothing pending, it checks every frame. Weakening halts while
    /// GamePlay.Instance.isPause is set, but fades continue.
    /// </summary>
    protected override void Update()
    {
        if (updateInterval > 0) {
            updateInterval--;
            return;
        }
        if (weakenCount > 0 && !GamePlay.Instance.isPause) {
            updateInterval = 3;
            // Walking backward keeps RemoveAt from shifting entries not yet visited.
            for (int i = weakenCount - 1; i >= 0; i--) {
                WeakenSound sound = weakenSounds[i];
                // Each pass stands for the three skipped frames plus this one, so the wait counts
                // down and the volume drops four frames' worth per pass.
                sound.delay -= (updateInterval + 1) * Time.deltaTime;
                if (sound.delay <= 0) {
                    sound.source.volume -= sound.speed * (updateInterval + 1);
                }
                // This runs even during the wait, so a source that starts at or below minvolume is
                // dropped on its first pass.
                if (sound.source.volume <= sound.minvolume) {
                    weakenSounds.RemoveAt(i);
                    weakenCount--;
                }
            }
        }
        if (fadeCount > 0) {
            updateInterval = 3;
            Dictionary<AudioSource, float>.Enumerator it = fadeOut.GetEnumerator();
            while (it.MoveNext()) {
                AudioSource audioSource = it.Current.Key;
                // Each pass removes 4·deltaTime/fadeTime. Example: 2 s fade and deltaTime 0.016
                // give 0.032 per pass, so volume 1 reaches zero after about 32 passes, roughly 2
                // s. A source starting below 1 finishes sooner.
                float volume = audioSource.volume - (1f / (it.Current.Value / (Time.deltaTime * (updateInterval + 1))));
                if (volume <= 0f) {
                    fadeCount--;
                    fadeZero.Add(audioSource);
                    // Faded out, it is stopped and freed as a stop without a fade does.
                    audioSource.Stop();
                    audioSource.clip = null;
                }
                audioSource.volume = volume;
            }
            // Removal happens after enumeration has finished.
            for (int i = 0; i < fadeZero.Count; i++) {
                fadeOut.Remove(fadeZero[i]);
            }
            fadeZero.Clear();
        }
    }
    #endregion

    #region 停止类
    /// <summary>
    /// 停止指定声音
    /// </summary>
    /// <param name="id"></param>
    public void StopSoundById(int id)
    {
        // Stops every pooled source whose clip name matches the configured name, leaving the clip
        // in place. An unknown id does nothing, and the music source is not searched.
        SoundConf soundConf = SoundConfMgr.Instance.GetModel(id);
        if (soundConf != null) {
            foreach (var soundsouce in cacheSource) {
                if (soundsouce.clip != null && soundsouce.clip.name == soundConf.name) {
                    soundsouce.Stop();
                }
            }
        }
    }

    // fadeoutT：淡出时间
    public void StopSoundBySource(AudioSource source, float fadeoutTime = 0)
    {
        // With a positive time, Update fades the source. Calling again on a fading source restarts
        // the fade with the new duration from the current volume. Zero or less stops at once and
        // clears the clip, so GetIdleSource hands it out first and CicleSourceBack skips it.
        if (source != null) {
            if (fadeoutTime > 0) {
                if (fadeOut.ContainsKey(source)) {
                    fadeOut[source] = (fadeoutTime);
                }
                else {
                    fadeOut.Add(source, fadeoutTime);
                    fadeCount++;
                }
            }
            else {
                source.Stop();
                source.clip = null;
            }
        }
    }

    /// <summary>
    /// Applies only to pooled effect sources; music is not muted.
    /// </summary>
    bool muteAllAudio;
    public void MuteAllAudio()
    {
        muteAllAudio = true;
        CicleSourceBack((value) =>
        {
            value.mute = true;
        });
    }

    /// <summary>
    /// Unmutes only while audioSwitch is on, so the saved setting still wins.
    /// </summary>
    public void RemuteAllAudio()
    {
        muteAllAudio = false;
        CicleSourceBack((value) =>
        {
            if (audioSwitch) {
                value.mute = false;
            }
        });
    }

    private bool stopAllAudio;
    /// <summary>
    /// 停止所有声音
    /// </summary>
    public void StopAllAudio()
    {
        // Stops pooled effects but keeps their clips; music keeps playing.
        stopAllAudio = true;
        CicleSourceBack((value) =>
        {
            value.Stop();
        });
    }

    /// <summary>
    /// 暂停某类型声音
    /// </summary>
    /// <param name="soundType"></param>
    public void PauseSound(SoundType soundType)
    {
        // Music pauses only the music source. Audio pauses pooled effects and sets a flag, so an
        // effect that finishes loading next starts paused.
        switch (soundType)
        {
            case SoundType.Music:
                bgAudioSource.Pause();
                break;
            case SoundType.Audio:
                pauseAllAudio = true;
                CicleSourceBack(PauseSound);
                break;
        }
    }
    bool pauseAllAudio = false;
    void PauseSound(AudioSource audioSource)
    {
        audioSource.Pause();
    }

    /// <summary>
    /// 恢复某类型声音
    /// </summary>
    /// <param name="soundType"></param>
    public void ResumeSound(SoundType soundType)
    {
        // Clears the pause flag, so effects still loading start normally.
        switch (soundType)
        {
            case SoundType.Music:
                bgAudioSource.UnPause();
                break;
            case SoundType.Audio:
                pauseAllAudio = false;
                CicleSourceBack(ResumeSound);
                break;
        }
    }
    void ResumeSound(AudioSource audioSource)
    {
        audioSource.UnPause();
    }
    #endregion

    #region 关闭、打开音量
    /// <summary>
    /// 静音某类型声音
    /// </summary>
    /// <param name="mute"></param>
    /// <param name="soundType"></param>
    public void MuteSound(bool mute, SoundType soundType)
    {
        // For Audio, only sources that currently hold a clip change. Others take their mute from
        // audioSwitch when played.
        switch (soundType)
        {
            case SoundType.Music:
                bgAudioSource.mute = mute;
                break;
            case SoundType.Audio:
                CicleSourceBack((value) =>
                {
                    value.mute = mute;
                });
                break;
        }
    }
    #endregion

    #region 声音资源加载及管理
    //载入音效资源
    List<string> audioLoadingList;


    /// <summary>
    /// 获得待机的audiosource
    /// </summary>
    /// <param name="isplay">true返回正在播放的，false返回空闲的</param>
    /// <returns></returns>
    public AudioSource GetIdleSource(bool isplay)
    {
        // Takes a source out of the cache, and the caller owns it until PlayAudio puts it back. A
        // source with no clip is always handed out. A playing looping one counts as busy, and any
        // other counts as busy while playing or paused partway, so a stopped one is free. With no
        // match, a new AudioSource is added to this object, so the pool grows with the number of
        // concurrent sounds.
        for (int i = cacheSource.Count - 1; i >= 0; i--) {
            AudioSource audioSource = cacheSource[i];
            bool busy = audioSource.isPlaying;
            if (audioSource.clip != null) {
                if (audioSource.loop && audioSource.isPlaying) {
                    busy = true;
                } else {
                    // Example: a non-looping source paused at 1.5 s has isPlaying false and time
                    // 1.5, so it counts as busy and stays in the pool.
                    busy = audioSource.isPlaying || audioSource.time > 0;
                }
            } else {
                cacheSource.RemoveAt(i);
                return audioSource;
            }
            if (busy == isplay) {
                cacheSource.RemoveAt(i);
                return audioSource;
            }
        }
        return gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// 循环对AudioSource的操作
    /// </summary>
    /// <param name="back"></param>
    void CicleSourceBack(Action<AudioSource> back)
    {
        // The count is read once before the loop. Sources with no clip are skipped.
        for (int i = 0, c = cacheSource.Count; i < c; i++) {
            if (cacheSource[i].clip != null) {
                back(cacheSource[i]);
            }
        }
    }
    /// <summary>
    /// Returns the first source that is actually playing the configured clip name. Paused sources
    /// are not reported. Music checks only the music source, and any other type scans the pool,
    /// which excludes sources handed out by GetIdleSource and not yet returned.
    /// </summary>
    public AudioSource HasSoundPlay(int id, SoundType soundType)
    {
        if (id == 0) {
            return null;
        }
        SoundConf soundConf = SoundConfMgr.Instance.GetModel(id);
        if (soundType == SoundType.Music) {
            if (bgAudioSource.clip != null && bgAudioSource.clip.name == soundConf.name && bgAudioSource.isPlaying) {
                return bgAudioSource;
            }
        }else {
            for(int i = cacheSource.Count, n = 0; n < i; n++) {
                if (cacheSource[n].isPlaying && cacheSource[n].clip.name == soundConf.name) {
                    return cacheSource[n];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// On a cache hit the callback runs synchronously, inside the play call. Otherwise ResMgr loads
    /// the clip by the config name, which also serves as the cache key.
    /// </summary>
    void LoadClip(SoundConf soundConf, Action<AudioClip> callBack)
    {
        AudioClip clip = null;
        string soundName = soundConf.name;
        if (!cacheClips.TryGetValue(soundName, out clip)) {
            // A second request for a name that is still loading loads the clip again, and its
            // callback runs when that load finishes.
            if (audioLoadingList.IndexOf(soundName) == -1) {
                audioLoadingList.Add(soundName);
                ResMgr.Instance.LoadAssetAsync<AudioClip>(soundName, (value) =>
                {
                    cacheClips.Add(soundName, value);
                    callBack(value);
                    // Removed only after the callback has run.
                    audioLoadingList.Remove(soundName);
                });
            } else {
                ResMgr.Instance.LoadAssetAsync<AudioClip>(soundName, callBack);
            }
        } else {
            callBack(clip);
        }
    }

    #endregion
}

/// <summary>
/// Holds a timer id, type and callback, with either a time value or a start/end pair. Excute
/// invokes whatever callbacks are attached.
/// </summary>
public class TimerData
{
    public long id;
    public TimerType type;
    public event Action Callback;
    public long time;

    public float start;
    public float end;

    public TimerData()
    {
    }
    public TimerData(long id)
    {
        this.id = id;
    }

    public TimerData(long id, TimerType type, Action callback, long time)
    {
        this.id = id;
        this.type = type;
        Callback = callback;
        this.time = time;
    }

    /// <summary>
    /// The int id is widened to long. Adding to the fresh event leaves just this callback attached.
    /// </summary>
    public TimerData(int id, Action callback, float start, float end)
    {
        this.id = id;
        Callback += callback;
        this.start = start;
        this.end = end;
    }

    public void Excute()
    {
        if (Callback != null)
            Callback();
    }

    /// <summary>
    /// Leaves type and time unchanged.
    /// </summary>
    public void Reset()
    {
        id = -1;
        Callback = null;
        start = 0;
        end = 0;
    }
}
/// <summary>
/// WinShow父类
/// </summary>
public abstract class WindowBase
{
    /// <summary>
    /// Asset name given to Init, also sent as the payload of the OnWinShow and OnWinHide events.
    /// </summary>
    protected string winName;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="name"></param>
    public void Init(string name, Transform uiRoot)
    {
        isLoaded = false;
        winName = name;
        ResMgr.Instance.InstantiateAsync(name, OnWinLoaded, uiRoot, false, true);
    }
    public void SetParent(Transform uiRoot)
    {
        transform.SetParent(uiRoot);
    }
    /// <summary>
    /// transform must be set before CacheComponent reads components from it.
    /// </summary>
    void OnWinLoaded(GameObject winObject)
    {
        isLoaded = true;
        transform = winObject.transform;
        CacheComponent();
        OnWinInit();
    }
    protected string hideBackWin = null;
    /// <summary>
    /// True only from Hide until DoHideAni, so only Hide, not DufaltHide, refreshes hideBackWin.
    /// </summary>
    bool initiative = false;
    /// <summary>
    /// Order: activate, OnShow setup, show event, listeners, bring to front, then re-enable clicks.
    /// </summary>
    void OnWinInit()
    {
        transform.gameObject.SetActive(true);
        OnShow();
        DoShowAni();
        AddListener();
        transform.SetAsLastSibling();
        // Show turned clicks off, so input is blocked from Show until the window is loaded and
        // initialised.
        WindowMgr.Instance.SetClickStatus(true);
        initiative = false;
    }
    protected abstract void AddListener();
    protected Animation aniWin;
    /// <summary>
    /// 窗口按钮缓存
    /// </summary>
    protected virtual void CacheComponent()
    {
        winPopAni = transform.GetComponent<WinPopAni>();
        aniWin = transform.GetComponent<Animation>();
    }
    /// <summary>
    /// If the rect spans the screen with a centred pivot, height ends as the out-of-safe-area pixel
    /// count in local units. The rect shrinks by that amount and its centre moves down by half, so
    /// the bottom edge stays put and the top edge drops by the full amount.
    /// </summary>
    protected virtual void FitUi()
    {
        var rect = transform.GetComponent<RectTransform>();
        var height = Screen.height - Screen.safeArea.height;
        Vector2 safePointCenter = new Vector2(0, height);
        Vector2 localPoint = WindowMgr.Instance.ScreenToUIPoints(rect, safePointCenter);
        height = rect.rect.height / 2.0f + localPoint.y;
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.rect.height - height);
        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y - height * 0.5f);
    }
    /// <summary>
    /// 显示
    /// </summary>
    /// <param name="data"></param>
    public virtual void Show(params object[] data)
    {
        // Setting curInterval to 1 makes EnableUpdate first return true about a second after
        // showing.
        WindowMgr.Instance.SetClickStatus(false);
        winDatas = data;
        isShow = true;
        curInterval = 1;
        if (isLoaded) {
            OnWinInit();
        }
    }


    /// <summary>
    /// 隐藏
    /// </summary>
    public virtual void Hide()
    {
        // initiative makes DoHideAni refresh the hideBackWin window. The close animation, when
        // present, runs before OnHideWin.
        initiative = true;
        WinPopAni ani = transform.GetComponent<WinPopAni>();
        if (ani != null)
        {
            ani.Close(OnHideWin);
        }
        else
        {
            OnHideWin();
        }
    }

    /// <summary>
    /// Passing false skips the close animation. Because initiative is false, hideBackWin is kept
    /// rather than refreshed.
    /// </summary>
    public void DufaltHide(bool isPlay = true)
    {
        initiative = false;
        WinPopAni ani = transform.GetComponent<WinPopAni>();
        if (ani != null & isPlay)
        {
            ani.Close(OnHideWin);
        }
        else
        {
            OnHideWin();
        }
    }

    /// <summary>
    /// 界面隐藏
    /// </summary>
    public void OnHideWin()
    {
        // Listeners are removed before the subclass's OnHide runs.
        isShow = false;
        RemoveAllListener();
        OnHide();
        DoHideAni();
    }

    #region 界面调用接口
    /// <summary>
    /// 窗口显示时
    /// </summary>
    protected virtual void OnShow()
    {
        // Sets both the period and the counter. With a period of 0, EnableUpdate returns true on
        // every frame once the counter is at or below zero.
        IntervalTime = 1;
    }

    /// <summary>
    /// 窗口隐藏时
    /// </summary>
    protected virtual void OnHide()
    {

    }


    /// <summary>
    /// 初始界面位置
    /// </summary>
    protected virtual void DoShowAni()
    {
        EvtManager.Instance.DispatchEvent(EvtName.OnWinShow, winName);
    }

    protected virtual void DoHideAni()
    {
        // The previous window is refreshed only on the Hide path, and the name is cleared after
        // use.
        transform.gameObject.SetActive(false);
        if (!string.IsNullOrEmpty(hideBackWin) && initiative)
        {
            WindowMgr.Instance.RefreshWin(hideBackWin);
            hideBackWin = null;
        }
        EvtManager.Instance.DispatchEvent(EvtName.OnWinHide, winName);
    }

    /// <summary>
    /// 当此界面关闭时需刷新的上一界面名字
    /// </summary>
    /// <param name="winname"></param>
    public void SetHideBackWin(string winname)
    {
        // The named window is closed immediately and reopened by this window's Hide. Null or empty
        // just clears the name.
        hideBackWin = winname;
        if (!string.IsNullOrEmpty(winname))
        {
            WindowMgr.Instance.DefaultCloseWin(winname);
        }
    }

    /// <summary>
    /// 刷新页面
    /// </summary>
    public virtual void Refresh()
    {
        // Only while hidden, this re-adds listeners and reactivates the window without OnShow, the
        // show event or the open animation.
        if (!isShow)
        {
            if (winPopAni != null)
            {
                winPopAni.SetIsPlayAni(false);
            }
            AddListener();
            transform.gameObject.SetActive(true);
            isShow = true;
        }
    }
    #endregion

    #region UI游戏事件相关操作
    /// <summary>
    /// Mirrors registrations made with EvtManager so RemoveAllListener can undo them. It is created
    /// lazily.
    /// </summary>
    private Dictionary<EvtName, List<Action<object[]>>> eventMap;
    protected void AddListen(EvtName evtName, Action<object[]> action)
    {
        List<Action<object[]>> list = null;
        if (eventMap == null)
        {
            eventMap = new Dictionary<EvtName, List<Action<object[]>>>();
        }
        if (eventMap.TryGetValue(evtName, out list))
        {
            // An equal delegate already recorded for the event is logged and ignored, so
            // EvtManager receives each pair once.
            if (list.Find((value) => { return value == action; }) != null)
            {
                ZLogger.LogWarning("添加重复事件:" + evtName);
                return;
            }
            list.Add(action);
        }
        else
        {
            list = new List<Action<object[]>>();
            list.Add(action);
            eventMap.Add(evtName, list);
        }
        EvtManager.Instance.AddListener(evtName, action);
    }



    protected void RemoveListen(EvtName evtName, Action<object[]> action, bool find = true)
    {
        if (eventMap == null)
        {
            return;
        }
        // With find true, only recorded pairs are removed, and empty lists are dropped. With find
        // false, the call goes straight to EvtManager and leaves the map unchanged.
        if (find)
        {
            List<Action<object[]>> list = null;
            if (eventMap.TryGetValue(evtName, out list))
            {
                if (list.Contains(action))
                {
                    EvtManager.Instance.RemoveListener(evtName, action);
                    list.Remove(action);
                    if (list.Count == 0)
                    {
                        eventMap.Remove(evtName);
                    }
                }
            }
        }
        else
        {
            EvtManager.Instance.RemoveListener(evtName, action);
        }
    }

    private void RemoveAllListener()
    {
        if (eventMap == null)
        {
            return;
        }
        foreach (EvtName eName in eventMap.Keys)
        {
            List<Action<object[]>> list = null;
            if (eventMap.TryGetValue(eName, out list))
            {
                foreach (var action in list)
                {
                    // Passes false because changing eventMap inside this foreach would throw.
                    RemoveListen(eName, action, false);
                }
            }
        }
        // The map is emptied only after every listener has been unregistered.
        eventMap.Clear();
    }
    #endregion

    #region 生命周期
    public abstract WinType winType { get; }
    /// <summary>
    /// 窗口数据缓存
    /// </summary>
    protected object[] winDatas;

    private bool isShow = false;//窗体是否显示
    private bool isLoaded = false;//窗体是否被实例化

    public Transform Transform
    {
        get { return transform; }
    }
    public bool IsShow
    {
        get { return isShow; }
    }

    public bool IsLoaded
    {
        get { return isLoaded; }
    }

    protected Transform transform;

    private WinPopAni winPopAni;

    /// <summary>
    /// Counts down in Update. _IntervalTime is the period it resets to.
    /// </summary>
    private float curInterval = 0;//当前存货周期

    private float _IntervalTime = 0;//存货周期

    protected float IntervalTime
    {
        set
        {
            this._IntervalTime = value;
            this.curInterval = value;
        }
    }

    /// <summary>
    /// WindowBase is not a component, so this runs only when something calls it each frame.
    /// </summary>
    public virtual void Update()
    {
        this.curInterval -= Time.deltaTime;
    }

    /// <summary>
    /// Example: period 1 and deltaTime 0.02 give true on the 50th call, then the counter resets to
    /// 1 and any overshoot below zero is dropped.
    /// </summary>
    protected bool EnableUpdate()
    {
        if (this.curInterval <= 0)
        {
            this.curInterval = this._IntervalTime;
            return true;
        }
        return false;
    }
    #endregion
}
