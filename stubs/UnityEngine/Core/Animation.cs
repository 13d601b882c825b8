// Stand-in for Unity's legacy Animation and AnimationState: only the members this game calls. States advance
// each frame on Engine.Tick; a clip's events fire as its time passes them, sent by name to the object's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationState
    {
        internal readonly Animation owner;
        internal bool started;
        internal AnimationState(Animation owner, string name, AnimationClip clip) { this.owner = owner; this.name = name; this.clip = clip; }
        public string name { get; }
        public AnimationClip clip { get; }
        public bool enabled { get; set; }
        float t;
        /// <summary>Setting it makes an event at the time set fire as the state moves on from there.</summary>
        public float time { get => t; set { t = value; started = false; } }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length => clip.length;
        public float normalizedTime { get => time / length; set => time = value * length; }

        WrapMode Mode => wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode;

        // Fires the events whose time lies in the span passed; false when the animation was stopped or destroyed meanwhile.
        bool Fire(float from, float to, bool forward)
        {
            foreach (var e in clip.events)
            {
                bool hit = forward ? (e.time > from || (e.time == from && !started)) && e.time <= to
                                   : e.time < from && e.time >= to;
                if (!hit) continue;
                started = true;
                e.animationState = this;
                Engine.SendMessage(owner.gameObject, e.functionName, e);
                if ((Object)owner == null || !enabled) return false;
            }
            started = true;
            return true;
        }

        internal void Step(float dt)
        {
            float len = length, prev = t;
            t += dt * speed;
            bool forward = speed >= 0;
            if (Mode == WrapMode.Loop)
            {
                while (forward ? t >= len : t <= 0)
                {
                    if (!Fire(prev, forward ? len : 0, forward)) return;
                    t += forward ? -len : len;
                    prev = forward ? 0 : len;
                    started = false;
                }
                Fire(prev, t, forward);
                return;
            }
            bool end = forward ? t >= len : t <= 0;
            if (!Fire(prev, end ? (forward ? len : 0) : t, forward) || !end) return;
            if (Mode == WrapMode.ClampForever) { t = forward ? len : 0; return; }
            enabled = false;
            time = 0;
        }
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField] AnimationClip m_Clip;
        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        [SerializeField] List<string> m_ClipNames = new List<string>();
        [SerializeField] WrapMode m_WrapMode;
        [SerializeField] bool m_PlayAutomatically = true;
        Dictionary<string, AnimationState> states;

        static Animation()
        {
            Engine.Tick += dt =>
            {
                foreach (var a in Live<Animation>.All())
                {
                    if (!a.isPlaying) { Live<Animation>.Remove(a); continue; }
                    if (a.enabled && Live<Animation>.Active(a)) a.Advance(dt);
                }
            };
        }

        public WrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }

        /// <summary>As in Unity: when the Animation becomes enabled (its object activated) its default clip plays;
        /// a placeholder's blank default clip does not.</summary>

        void OnEnable() { if (m_PlayAutomatically && (Object)m_Clip != null && !m_Clip.m_Blank) Play(m_Clip.name); }

        // A copy made by Instantiate starts with no state playing (the states belong to the original).
        internal override void OnInstantiated(Component original) { states = null; }

        /// <summary>The default clip. A placeholder Animation (no clip set) has a blank clip named after its object.</summary>
        public AnimationClip clip
        {
            get { if ((Object)m_Clip == null) m_Clip = AnimationClip.Blank(gameObject.name); return m_Clip; }
            set => m_Clip = value;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = m_ClipNames.IndexOf(newName);
            if (i >= 0) { m_Clips[i] = clip; } else { m_ClipNames.Add(newName); m_Clips.Add(clip); }
            if (states != null) states.Remove(newName);
        }

        /// <summary>The state of that name; a name the Animation does not hold gets a blank one-second clip, as on a placeholder.</summary>
        public AnimationState this[string name] => State(name);

        AnimationState State(string name)
        {
            states ??= new Dictionary<string, AnimationState>();
            if (states.TryGetValue(name, out var s)) return s;
            int i = m_ClipNames.IndexOf(name);
            AnimationClip c = i >= 0 ? m_Clips[i] : (Object)m_Clip != null && m_Clip.name == name ? m_Clip : AnimationClip.Blank(name);
            return states[name] = new AnimationState(this, name, c);
        }

        public bool isPlaying { get { if (states != null) foreach (var s in states.Values) if (s.enabled) return true; return false; } }

        /// <summary>Stops the other states (rewinding them) and plays this one from its current time.</summary>
        public bool Play(string animation)
        {
            var s = State(animation);
            foreach (var o in states.Values) if (o != s && o.enabled) { o.enabled = false; o.time = 0; }
            s.enabled = true;
            Live<Animation>.Add(this);
            return true;
        }

        public bool Play() => Play(clip.name);

        public void CrossFade(string animation) { Play(animation); }

        public void Stop()
        {
            if (states == null) return;
            foreach (var s in states.Values) { s.enabled = false; s.time = 0; }
        }

        void Advance(float dt)
        {
            foreach (var s in new List<AnimationState>(states.Values))
            {
                if ((Object)this == null) return;
                if (s.enabled) s.Step(dt);
            }
        }
    }
}
