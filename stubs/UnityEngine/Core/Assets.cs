// Stand-in for Unity's asset types (Sprite, AudioClip, Material, Shader, Font, AnimationClip, AnimationEvent):
// only the members this game calls. Assets nothing supplies are blank named objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Live instances of one stand-in component type, for the per-frame tick and for lookups
    /// (cameras, colliders). Destroyed ones are dropped; cleared on Engine.Resetting.</summary>
    internal static class Live<T> where T : Object
    {
        static readonly List<T> items = new List<T>();
        static Live() { Engine.Resetting += items.Clear; }
        internal static void Add(T x) { if (!items.Contains(x)) items.Add(x); }
        internal static void Remove(T x) { items.Remove(x); }
        internal static int Count => items.Count;
        /// <summary>A snapshot of the instances that are not destroyed.</summary>
        internal static T[] All() { items.RemoveAll(x => (Object)x == null); return items.ToArray(); }
        internal static bool Active(Component c) => (Object)c != null && c.gameObject.activeInHierarchy;
    }

    public class Sprite : Object
    {
        internal Sprite() { }
        internal static Sprite Blank(string name) => new Sprite { name = name };
    }

    public class Font : Object
    {
        internal Font() { }
        internal static Font Blank(string name) => new Font { name = name };
    }

    public sealed class AudioClip : Object
    {
        internal float m_Length = 1f;
        internal AudioClip() { }
        /// <summary>A blank clip lasts one second.</summary>
        internal static AudioClip Blank(string name, float length = 1f) => new AudioClip { name = name, m_Length = length };
        public float length => m_Length;
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static Shader() { Engine.Resetting += shaders.Clear; }
        internal Shader() { }
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        public Shader shader { get; set; }
        Material() { }   // for asset loads by type
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.vectors) vectors[kv.Key] = kv.Value;
        }
        internal static Material Blank(string name) => new Material((Shader)null) { name = name };
        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

    public sealed class AnimationEvent
    {
        public string functionName = "";
        public string stringParameter = "";
        public int intParameter;
        public float time;
        /// <summary>The state that fired the event (set when it fires).</summary>
        public AnimationState animationState { get; internal set; }
    }

    /// <summary>A legacy clip: no curves; it lasts one second, or up to its last event if that is later.</summary>
    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        public AnimationClip() { }
        internal bool m_Blank;   // a placeholder's clip: never played automatically
        internal static AnimationClip Blank(string name) => new AnimationClip { name = name, m_Blank = true };
        public bool legacy { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public float length { get { float l = 1f; foreach (var e in m_Events) l = Math.Max(l, e.time); return l; } }
        public AnimationEvent[] events
        {
            get => m_Events.ToArray();
            set { m_Events.Clear(); if (value != null) foreach (var e in value) AddEvent(e); }
        }
        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
            m_Events.Sort((a, b) => a.time.CompareTo(b.time));
        }
    }
}
