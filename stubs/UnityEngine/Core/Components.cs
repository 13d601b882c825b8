// Stand-in for Unity's AudioSource, ParticleSystem, Renderer and SpriteRenderer: only the members this game calls.
// Play time advances on Engine.Tick; a clip or a particle system with nothing authored lasts one second.
using System;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop, m_Mute;
        bool playing, paused;
        float m_Time;

        static AudioSource()
        {
            Engine.Tick += dt =>
            {
                foreach (var a in Live<AudioSource>.All())
                {
                    if (!a.playing) { Live<AudioSource>.Remove(a); continue; }
                    if (!a.paused) a.Advance(dt);
                }
            };
        }

        internal override void OnInstantiated(Component original) { playing = paused = false; m_Time = 0; }

        public AudioClip clip { get => m_Clip; set { m_Clip = value; } }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public float time { get => m_Time; set => m_Time = value; }
        public bool isPlaying => playing && !paused;

        /// <summary>Plays the clip from the start; nothing plays without a clip.</summary>
        public void Play()
        {
            if ((Object)m_Clip == null) return;
            playing = true; paused = false; m_Time = 0;
            Live<AudioSource>.Add(this);
        }
        public void Stop() { playing = paused = false; m_Time = 0; }
        public void Pause() { if (playing) paused = true; }
        public void UnPause() { paused = false; }

        void Advance(float dt)
        {
            if ((Object)m_Clip == null) { Stop(); return; }
            float len = m_Clip.length;
            // Time always moves forward by the absolute pitch, so a negative pitch counts the same
            // as a positive one here, while in Unity a negative pitch plays the clip backward.
            m_Time += dt * Math.Abs(m_Pitch);
            if (m_Time < len) return;
            if (m_Loop && len > 0) m_Time %= len;
            else Stop();
        }
    }

    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }

    /// <summary>A particle system with no particles authored: it plays for one second, then stops; on stopping with stopAction Callback it sends OnParticleSystemStopped to its object.</summary>
    public sealed class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 1f;
        [SerializeField] ParticleSystemStopAction m_StopAction;
        bool playing;
        float elapsed;

        static ParticleSystem()
        {
            Engine.Tick += dt =>
            {
                foreach (var p in Live<ParticleSystem>.All())
                {
                    if (!p.playing) { Live<ParticleSystem>.Remove(p); continue; }
                    if (!Live<ParticleSystem>.Active(p)) continue;
                    p.elapsed += dt;
                    // Every system stops once its duration has passed, because this stub has no
                    // looping, while in Unity a looping system keeps playing until it is stopped.
                    if (p.elapsed >= p.m_Duration) p.Stop();
                }
            };
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public ParticleSystemStopAction stopAction { get => ps.m_StopAction; set => ps.m_StopAction = value; }
        }

        internal override void OnInstantiated(Component original) { playing = false; elapsed = 0; }

        public MainModule main => new MainModule(this);
        public bool isPlaying => playing;

        public void Play() { playing = true; elapsed = 0; Live<ParticleSystem>.Add(this); }

        public void Stop()
        {
            if (!playing) return;
            playing = false;
            switch (m_StopAction)
            {
                case ParticleSystemStopAction.Callback: Engine.SendMessage(gameObject, "OnParticleSystemStopped"); break;
                case ParticleSystemStopAction.Disable: gameObject.SetActive(false); break;
                case ParticleSystemStopAction.Destroy: Object.Destroy(gameObject); break;
            }
        }
    }

    public abstract class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_SharedMaterial;
        [SerializeField] int m_SortingOrder;
        Material instance;
        internal override void OnInstantiated(Component original) { instance = null; }
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        /// <summary>This renderer's own copy of its material, made on first read (a blank "Sprites-Default" when none is set).</summary>
        public Material material
        {
            get
            {
                if ((Object)instance == null)
                {
                    var src = (Object)m_SharedMaterial != null ? m_SharedMaterial : new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
                    instance = new Material(src) { name = src.name + " (Instance)" };
                    m_SharedMaterial = instance;
                }
                return instance;
            }
            set { m_SharedMaterial = value; instance = value; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
    }
}
