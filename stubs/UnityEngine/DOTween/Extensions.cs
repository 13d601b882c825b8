// Stand-in for DOTween: only the members this game calls. DOTween's static API, settings, controls and shortcuts.
using System;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>A virtual tween: pushes values from startValue to endValue into the setter.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration) =>
            TweenManager.Add(new TweenerCore<float, float, FloatOptions>(null, duration,
                () => p => setter(TweenManager.Lerp(startValue, endValue, p))));

        /// <summary>Tweens only the alpha of the colour read through the getter.</summary>
        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) =>
            TweenManager.Add(new TweenerCore<Color, Color, ColorOptions>(null, duration, () =>
            {
                float a = getter().a;
                return p => { Color c = getter(); c.a = TweenManager.Lerp(a, endValue, p); setter(c); };
            }));

        public static Sequence Sequence() => TweenManager.Add(new Sequence());

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.All) { TweenManager.Kill(t, complete); n++; }
            return n;
        }

        public static int PauseAll()
        {
            int n = 0;
            foreach (var t in TweenManager.All) if (t.playing) { t.playing = false; n++; }
            return n;
        }

        public static int PlayAll()
        {
            int n = 0;
            foreach (var t in TweenManager.All) if (!t.playing && !t.completed) { t.playing = true; n++; }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// A null tween throws here, while DOTween returns a null or killed tween unchanged.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        /// <summary>A null tween is returned as is, as DOTween's settings do.</summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (t == null) return t;
            t.autoKill = autoKillOnCompletion;
            if (autoKillOnCompletion && t.completed) TweenManager.Kill(t);
            return t;
        }

        /// <summary>loops -1 is infinite; 0 counts as 1.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            // Counts below -1 are kept as given, where DOTween turns them into -1 (infinite); a
            // null tween also throws here, unlike DOTween.
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }


        /// <summary>
        /// A null tween throws here, while DOTween returns it unchanged.
        /// </summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        /// <summary>Adds the tween at the end of the sequence; it no longer runs on its own.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (t == null || !t.active || t.parent != null) return s;
            TweenManager.Remove(t);
            t.parent = s;
            s.items.Add((s.duration, t));
            s.duration += t.FullDuration;
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is; with complete, jumps to the end and fires onComplete first.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) TweenManager.Kill(t, complete);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.playing = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.completed) t.playing = true;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<Vector3, Vector3, VectorOptions> Vec(object target, float duration, Func<Action<float>> startup) =>
            TweenManager.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, startup));

        static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vec(target, duration, () =>
            {
                Vector3 a = target.position;
                return p =>
                {
                    Vector3 v = TweenManager.Lerp(a, endValue, p);
                    target.position = new Vector3(Snap(v.x, snapping), Snap(v.y, snapping), Snap(v.z, snapping));
                };
            });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Vec(target, duration, () =>
            {
                float a = target.position.x;
                return p => { Vector3 v = target.position; v.x = Snap(TweenManager.Lerp(a, endValue, p), snapping); target.position = v; };
            });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Vec(target, duration, () =>
            {
                float a = target.position.y;
                return p => { Vector3 v = target.position; v.y = Snap(TweenManager.Lerp(a, endValue, p), snapping); target.position = v; };
            });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Vec(target, duration, () =>
            {
                float a = target.localPosition.x;
                return p => { Vector3 v = target.localPosition; v.x = Snap(TweenManager.Lerp(a, endValue, p), snapping); target.localPosition = v; };
            });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vec(target, duration, () =>
            {
                Vector3 a = target.localScale;
                return p => target.localScale = TweenManager.Lerp(a, endValue, p);
            });

        /// <summary>Walks from the current position through the waypoints (straight segments) at a steady speed.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration) =>
            Vec(target, duration, () =>
            {
                var points = new Vector3[path.Length + 1];
                points[0] = target.position;
                Array.Copy(path, 0, points, 1, path.Length);
                var lengths = new float[points.Length];   // distance from the start to each point
                for (int i = 1; i < points.Length; i++)
                {
                    Vector3 a = points[i - 1], b = points[i];
                    lengths[i] = lengths[i - 1] + (float)Math.Sqrt((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y) + (b.z - a.z) * (b.z - a.z));
                }
                float total = lengths[lengths.Length - 1];
                return p =>
                {
                    if (p >= 1 || total <= 0) { target.position = points[points.Length - 1]; return; }
                    float d = p * total;
                    int i = 1;
                    while (i < points.Length - 1 && lengths[i] < d) i++;
                    float seg = lengths[i] - lengths[i - 1];
                    target.position = TweenManager.Lerp(points[i - 1], points[i], seg > 0 ? (d - lengths[i - 1]) / seg : 1);
                };
            });

        /// <summary>Shakes the camera's local position, fading out, and ends where it started.</summary>
        public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Transform tf = target.transform;
            // The randomness argument is ignored: each axis follows a fixed sine, where DOTween
            // picks random shake directions within that many degrees.
            return Vec(target, duration, () => Shake(() => tf.localPosition, v => tf.localPosition = v, strength, duration, vibrato, fadeOut));
        }

        /// <summary>
        /// The randomness argument is ignored here as well, so repeated shakes with the same
        /// arguments move identically.
        /// </summary>
        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            Vec(target, duration, () => Shake(() => target.localScale, v => target.localScale = v, strength, duration, vibrato, fadeOut));

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            target.DOShakeScale(duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);

        // A vibrato-per-second oscillation around the start value, each axis out of phase.
        static Action<float> Shake(Func<Vector3> get, Action<Vector3> set, Vector3 strength, float duration, int vibrato, bool fadeOut)
        {
            Vector3 a = get();
            return p =>
            {
                if (p >= 1) { set(a); return; }
                float amp = fadeOut ? 1 - p : 1, ph = p * duration * vibrato * 2 * (float)Math.PI;
                set(new Vector3(a.x + strength.x * amp * (float)Math.Sin(ph), a.y + strength.y * amp * (float)Math.Sin(ph * 1.3f + 1),
                    a.z + strength.z * amp * (float)Math.Sin(ph * 0.7f + 2)));
            };
        }

        /// <summary>Kills the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.All)
                if (ReferenceEquals(t.target, target)) { TweenManager.Kill(t, complete); n++; }
            return n;
        }
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            TweenManager.Add(new TweenerCore<Color, Color, ColorOptions>(target, duration, () =>
            {
                Color a = target.color;
                return p => target.color = TweenManager.Lerp(a, endValue, p);
            }));

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration) =>
            TweenManager.Add(new TweenerCore<Color, Color, ColorOptions>(target, duration, () =>
            {
                float a = target.color.a;
                return p => { Color c = target.color; c.a = TweenManager.Lerp(a, endValue, p); target.color = c; };
            }));
    }
}
