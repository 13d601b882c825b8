/*
 * Plays sounds from Resources through a growing pool of AudioSource components kept per Type, with
 * one on/off switch for background music and one for beat sounds. Awake registers the component as
 * Instance, and every static method goes through Instance, so Awake must run before any of those
 * calls. The switches are loaded from PlayerPrefs in Start and saved in OnDestroy. Changing a
 * switch mutes or unmutes only the sources of that type that are playing at that moment.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;
    /// <summary>
    /// 0 means on and 1 means off, which is the form saved to PlayerPrefs; a missing key reads as
    /// 0, so both switches start on.
    /// </summary>
    private int BeatSwitch = 0;
    private int BackSwitch = 0;
    /// <summary>
    /// Turning this off mutes the Beat sources playing now, and Play refuses new Beat sounds while
    /// it stays off.
    /// </summary>
    public bool mBeatSwitch
    {
        get { return Instance.BeatSwitch == 0; }
        set
        {
            Instance.BeatSwitch = value ? 0 : 1;
            Mute(Type.Beat, !value);
        }
    }
    /// <summary>
    /// Off does not stop background music: Play still starts it, but muted.
    /// </summary>
    public bool mBackSwitch
    {
        get { return Instance.BackSwitch == 0; }
        set
        {
            Instance.BackSwitch = value ? 0 : 1;
            Mute(Type.Background, !value);
        }
    }
    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        BackSwitch = PlayerPrefs.GetInt("AudioBackSwitch", 0);
        BeatSwitch = PlayerPrefs.GetInt("AudioBeatSwitch", 0);
    }
    void OnDestroy()
    {
        PlayerPrefs.SetInt("AudioBackSwitch", BackSwitch);
        PlayerPrefs.SetInt("AudioBeatSwitch", BeatSwitch);
    }

    //音效类型
    public enum Type : int
    {
        Background = 0, //背景音乐
        Beat = 1, //节奏音效
    }
    /// <summary>
    /// GetIdle adds sources and nothing removes them, so each list holds finished and playing
    /// sources alike.
    /// </summary>
    Dictionary<Type, List<AudioSource>> audioSourceDict = new Dictionary<Type, List<AudioSource>>();
    /// <summary>
    /// Prefix under Resources: Play(Type.Background, "bgm") loads "Musics/bgm".
    /// </summary>
    private Dictionary<Type, string> audioClipPathDict = new Dictionary<Type, string>() {
            { Type.Background, "Musics/"},{ Type.Beat, "Sounds/" }
        };
    /// <summary>
    /// 播放
    /// </summary>
    /// <param name="type"></param>
    /// <param name="clipName"></param>
    /// <param name="loop"></param>
    /// <param name="speed"></param>
    /// <param name="volume"></param> 
    /// <returns>返回音频时长</returns>
    public static float Play(Type type, string clipName, bool loop = false, float speed = 1.0f, float volume = 1.0f)
    {
        if (type == Type.Beat && !Instance.mBeatSwitch)
        {
            return 0;
        }
        // The source is taken before the clip loads, so a missing clip leaves this source idle in
        // the pool.
        AudioSource source = Instance.GetIdle(type);
        AudioClip clip = Resources.Load<AudioClip>(Instance.audioClipPathDict[type] + clipName);
        if (clip == null)
        {
            Debug.LogError("没有找到音效资源:" + clipName);
            return 0;
        }
        source.clip = clip;
        source.pitch = speed;
        source.volume = volume;
        source.loop = loop;
        // Reset on every play because a reused source keeps its last mute state; Beat reaches this
        // line only when its switch is on, so it plays unmuted.
        source.mute = type == Type.Background && !Instance.mBackSwitch;
        source.Play();
        // Length in seconds of the clip itself, not scaled by speed.
        return clip.length;
    }

    public static void RePlay(Type type, string clipName)
    {
        // With a name, GetIdle only searches playing sources, so nothing restarts when that clip
        // is not playing.
        AudioSource source = Instance.GetIdle(type, clipName);
        if (source)
        {
            source.Stop();
            source.Play();
        }
    }

    public static void Stop(Type type, string clipName = "")
    {
        // An empty name stops all playing sources of the type; otherwise only those whose clip
        // name matches.
        if (string.IsNullOrEmpty(clipName))
        {
            List<AudioSource> sources;
            // A type not used yet gets an empty list here, so the loop does nothing.
            if (!Instance.audioSourceDict.TryGetValue(type, out sources))
            {
                sources = new List<AudioSource>();
                Instance.audioSourceDict.Add(type, sources);
            }
            foreach (var audioSource in sources)
            {
                if (audioSource.isPlaying)
                {
                    audioSource.Stop();
                }
            }
        }
        else
        {
            List<AudioSource> sources;
            if (!Instance.audioSourceDict.TryGetValue(type, out sources))
            {
                sources = new List<AudioSource>();
                Instance.audioSourceDict.Add(type, sources);
            }
            foreach (var audioSource in sources)
            {
                if (audioSource.isPlaying && audioSource.clip.name == clipName)
                    audioSource.Stop();
            }
        }
    }

    public static void StopAll()
    {
        foreach (KeyValuePair<Type, List<AudioSource>> pair in Instance.audioSourceDict)
        {
            for (int i = 0; i < pair.Value.Count; i++)
            {
                if (pair.Value[i].isPlaying)
                {
                    pair.Value[i].Stop();
                }
            }
        }
    }

    /// <summary>
    /// Touches playing sources only; idle ones keep their old mute state until Play resets it.
    /// </summary>
    private void Mute(Type type, bool mute = false, string clipName = "")
    {
        if (string.IsNullOrEmpty(clipName))
        {
            List<AudioSource> sources;
            if (!audioSourceDict.TryGetValue(type, out sources))
            {
                sources = new List<AudioSource>();
                audioSourceDict.Add(type, sources);
            }
            foreach (var audioSource in sources)
            {
                if (audioSource.isPlaying)
                {
                    audioSource.mute = mute;
                }
            }
        }
        else
        {
            List<AudioSource> sources;
            if (!audioSourceDict.TryGetValue(type, out sources))
            {
                sources = new List<AudioSource>();
                audioSourceDict.Add(type, sources);
            }
            foreach (var audioSource in sources)
            {
                if (audioSource.isPlaying && audioSource.clip.name == clipName)
                    audioSource.mute = mute;
            }
        }
    }

    private void MuteAll(bool mute)
    {
        foreach (KeyValuePair<Type, List<AudioSource>> pair in audioSourceDict)
        {
            for (int i = 0; i < pair.Value.Count; i++)
            {
                if (pair.Value[i].isPlaying)
                {
                    pair.Value[i].mute = mute;
                }
            }
        }
    }

    /// <summary>
    /// Without a name, returns the first non-playing source, or else a new one on a fresh
    /// GameObject. With a name, returns the first playing source with that clip, or else null.
    /// </summary>
    private AudioSource GetIdle(Type type, string clipName = "")
    {
        List<AudioSource> sources;
        if (!audioSourceDict.TryGetValue(type, out sources))
        {
            sources = new List<AudioSource>();
            audioSourceDict.Add(type, sources);
        }
        if (string.IsNullOrEmpty(clipName))
        {
            foreach (AudioSource s in sources)
            {
                if (!s.isPlaying)
                    return s;
            }
        }
        else
        {
            foreach (AudioSource s in sources)
            {
                if (s.isPlaying && s.clip.name == clipName)
                    return s;
            }
            return null;
        }

        AudioSource newSource = new GameObject().AddComponent<AudioSource>();
        sources.Add(newSource);
        return newSource;
    }
}
