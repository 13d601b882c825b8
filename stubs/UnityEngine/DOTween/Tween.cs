// Stand-in for DOTween: only the members this game calls. Tween types, eases and the per-frame update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these eases exist here; DOTween's Ease also has the Quart, Quint, Expo, Elastic and
    /// Bounce families and Flash eases.
    /// </summary>
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InCirc, OutCirc, InOutCirc, InBack, OutBack, InOutBack }

    /// <summary>
    /// DOTween's LoopType also has Incremental, which this stub lacks.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>Base of tweeners and sequences. Time runs from the tween's start.</summary>
    public abstract class Tween
    {
        public TweenCallback onComplete;

        internal object target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal bool active = true, playing = true, autoKill = true, started, completed;
        internal Sequence parent;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal abstract void Startup();
        /// <summary>Renders the value at a position (0..1) inside one loop, before the ease.</summary>
        internal abstract void Apply(float position);

        /// <summary>Renders the tween at `time` seconds from its start; fires onComplete on reaching the end.</summary>
        internal void Goto(float t)
        {
            if (t < 0) return;
            if (!started) { started = true; Startup(); }
            bool end = loops >= 0 && t >= duration * loops;
            int loop = 0;
            float pos = 1;
            if (end) loop = loops - 1;
            else if (duration > 0) { loop = (int)(t / duration); pos = (t - loop * duration) / duration; }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) pos = 1 - pos;
            Apply(pos);
            if (!end || completed) return;
            completed = true;
            playing = false;
            onComplete?.Invoke();
            if (autoKill && parent == null) TweenManager.Kill(this);
        }
    }

    public abstract class Tweener : Tween
    {
        internal Func<Action<float>> startup;   // captures the start values, returns the setter of an eased 0..1 value
        Action<float> apply;

        internal override void Startup() { apply = startup(); }
        internal override void Apply(float position) { apply(Eases.Evaluate(ease, position)); }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();

        internal Sequence() { ease = Ease.Linear; }

        internal override void Startup() { }

        internal override void Apply(float position)
        {
            float time = Eases.Evaluate(ease, position) * duration;
            foreach (var (at, tween) in items.ToArray())
                if (!tween.completed) tween.Goto(Math.Min(time - at, tween.FullDuration));
        }
    }

    /// <summary>The list of running tweens, stepped once a frame by Engine.Tick.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static T Add<T>(T tween) where T : Tween
        {
            if (!hooked) { hooked = true; Engine.Tick += Update; Engine.Resetting += Clear; }
            tweens.Add(tween);
            return tween;
        }

        internal static IEnumerable<Tween> All => tweens.ToArray();

        internal static void Remove(Tween tween) { tweens.Remove(tween); }

        internal static void Kill(Tween t, bool complete = false)
        {
            if (!t.active) return;
            if (complete && !t.completed && t.loops >= 0 && t.parent == null)
            {
                t.elapsed = t.FullDuration;
                t.Goto(t.elapsed);
            }
            t.active = false;
            t.playing = false;
            tweens.Remove(t);
            if (t is Sequence s) foreach (var (_, child) in s.items) { child.active = false; child.playing = false; }
        }

        static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !t.playing) continue;
                if (t.target is UnityEngine.Object o && o == null) { Kill(t); continue; }
                // Tweens here have no start delay and no per-tween time scale, both of which
                // DOTween supports; elapsed time grows only by the frame step passed in.
                t.elapsed += dt;
                try { t.Goto(t.elapsed); }
                catch (Exception e)
                {
                    // DOTween's safe mode: an error in a setter or callback kills that tween and is logged.
                    Debug.LogWarning("DOTween: a tween was killed after an error: " + e);
                    Kill(t);
                }
            }
        }

        static void Clear()
        {
            tweens.Clear();
            Engine.Tick -= Update;
            Engine.Resetting -= Clear;
            hooked = false;
        }

        internal static float Lerp(float a, float b, float p) => p == 1f ? b : a + (b - a) * p;

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float p) =>
            p == 1f ? b : new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);

        internal static Color Lerp(Color a, Color b, float p) =>
            p == 1f ? b : new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
    }

    /// <summary>Robert Penner's easing equations; 0 and 1 map exactly to 0 and 1.</summary>
    internal static class Eases
    {
        const float C1 = 1.70158f, C2 = C1 * 1.525f, C3 = C1 + 1;

        internal static float Evaluate(Ease ease, float p)
        {
            if (p <= 0) return 0;
            if (p >= 1) return 1;
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.InSine: return 1 - (float)Math.Cos(p * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(p * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * p) - 1) / 2;
                case Ease.InQuad: return p * p;
                case Ease.InOutQuad: return p < 0.5f ? 2 * p * p : 1 - Sq(-2 * p + 2) / 2;
                case Ease.InCubic: return p * p * p;
                case Ease.OutCubic: return 1 - Cube(1 - p);
                case Ease.InOutCubic: return p < 0.5f ? 4 * p * p * p : 1 - Cube(-2 * p + 2) / 2;
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - p * p);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - Sq(p - 1));
                case Ease.InOutCirc: return p < 0.5f ? (1 - (float)Math.Sqrt(1 - Sq(2 * p))) / 2 : ((float)Math.Sqrt(1 - Sq(-2 * p + 2)) + 1) / 2;
                case Ease.InBack: return C3 * p * p * p - C1 * p * p;
                case Ease.OutBack: return 1 + C3 * Cube(p - 1) + C1 * Sq(p - 1);
                case Ease.InOutBack: return p < 0.5f ? Sq(2 * p) * ((C2 + 1) * 2 * p - C2) / 2 : (Sq(2 * p - 2) * ((C2 + 1) * (p * 2 - 2) + C2) + 2) / 2;
                default: return 1 - Sq(1 - p);   // OutQuad, DOTween's default ease (also for Unset)
            }
        }

        static float Sq(float x) => x * x;
        static float Cube(float x) => x * x * x;
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// These option structs are empty, while DOTween's carry settings such as snapping and axis
    /// constraints, so none of those settings exist here.
    /// </summary>
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct FloatOptions { }
}
