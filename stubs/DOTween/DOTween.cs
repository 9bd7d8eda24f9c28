// Stand-in for DOTween (DG.Tweening): tweens move their values frame by frame, with delay, loops, eases and OnComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, OutQuad }
    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool started;
        internal abstract void Begin();
        internal abstract void Apply(float t, int loop);
    }

    public class Tweener : Tween
    {
        internal Func<float[]> get;
        internal Action<float[]> set;
        internal float[] start, end;
        /// <summary>The value at eased time t from start; the default runs in a line to end.</summary>
        internal Func<float[], float, float[]> shape;

        internal override void Begin()
        {
            start = get();
            shape ??= (s, t) => s.Select((v, i) => v + (end[i] - v) * t).ToArray();
        }

        internal override void Apply(float t, int loop)
        {
            float[] v = shape(start, t);
            if (loopType == LoopType.Incremental)
            {
                float[] step = shape(start, 1);
                for (int i = 0; i < v.Length; i++) v[i] += loop * (step[i] - start[i]);
            }
            set(v);
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        internal static int Kill(UnityEngine.Object target) => tweens.RemoveAll(t => t.target == target);

        static float Eased(Ease e, float t) => e == Ease.Linear ? t : 1 - (1 - t) * (1 - t);

        /// <summary>Advances every tween by dt; a tween whose target is destroyed is dropped.</summary>
        internal static void Step(float dt)
        {
            foreach (var t in tweens.ToList())
            {
                if (t.target == null) { tweens.Remove(t); continue; }
                t.elapsed += dt;
                float run = t.elapsed - t.delay;
                if (run < 0) continue;
                try
                {
                    if (!t.started) { t.started = true; t.Begin(); }
                    int loop = t.duration <= 0 ? 0 : (int)(run / t.duration);
                    bool done = t.loops >= 0 && loop >= Math.Max(1, t.loops);
                    if (done) loop = Math.Max(1, t.loops) - 1;
                    float local = done || t.duration <= 0 ? 1 : run / t.duration - loop;
                    if (t.loopType == LoopType.Yoyo && loop % 2 == 1) local = 1 - local;
                    t.Apply(Eased(t.ease, local), loop);
                    if (!done) continue;
                    tweens.Remove(t);
                    t.onComplete?.Invoke();
                }
                catch (Exception e)
                {
                    tweens.Remove(t);
                    Engine.Report(e);
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static float[] V(Vector3 v) => new[] { v.x, v.y, v.z };
        static Vector3 V(float[] a) => new Vector3(a[0], a[1], a[2]);
        static float[] C(Color c) => new[] { c.r, c.g, c.b, c.a };

        static Tweener To(UnityEngine.Object target, Func<float[]> get, Action<float[]> set, float[] end, float duration) =>
            DOTween.Add(new Tweener { target = target, get = get, set = set, end = end, duration = duration });

        /// <summary>Stops the target's tweens where they stand.</summary>
        public static int DOKill(this Component t) => DOTween.Kill(t);

        public static Tweener DOMove(this Transform t, Vector3 end, float duration) =>
            To(t, () => V(t.position), v => t.position = V(v), V(end), duration);
        public static Tweener DOMoveX(this Transform t, float end, float duration) =>
            To(t, () => new[] { t.position.x }, v => t.position = new Vector3(v[0], t.position.y, t.position.z), new[] { end }, duration);
        public static Tweener DOMoveY(this Transform t, float end, float duration) =>
            To(t, () => new[] { t.position.y }, v => t.position = new Vector3(t.position.x, v[0], t.position.z), new[] { end }, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration) =>
            To(t, () => V(t.localPosition), v => t.localPosition = V(v), V(end), duration);
        public static Tweener DOLocalMoveY(this Transform t, float end, float duration) =>
            To(t, () => new[] { t.localPosition.y }, v => t.localPosition = new Vector3(t.localPosition.x, v[0], t.localPosition.z), new[] { end }, duration);
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration) =>
            To(t, () => V(t.localEulerAngles), v => t.localEulerAngles = V(v), V(end), duration);
        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            To(t, () => V(t.localScale), v => t.localScale = V(v), V(end), duration);
        public static Tweener DOScale(this Transform t, float end, float duration) => DOScale(t, Vector3.one * end, duration);
        public static Tweener DOScaleX(this Transform t, float end, float duration) =>
            To(t, () => new[] { t.localScale.x }, v => t.localScale = new Vector3(v[0], t.localScale.y, t.localScale.z), new[] { end }, duration);
        public static Tweener DOScaleY(this Transform t, float end, float duration) =>
            To(t, () => new[] { t.localScale.y }, v => t.localScale = new Vector3(t.localScale.x, v[0], t.localScale.z), new[] { end }, duration);

        /// <summary>Shakes from the start value by punch, fading out over the duration, and ends where it began.</summary>
        static Tweener Punch(Tweener tw, Vector3 punch, int vibrato, float elasticity)
        {
            tw.ease = Ease.Linear;
            tw.shape = (s, t) =>
            {
                float f = t >= 1 ? 0 : Mathf.Sin(t * Mathf.PI * 2 * Math.Max(1, vibrato)) * (1 - t) * (0.5f + elasticity / 2);
                return new[] { s[0] + punch.x * f, s[1] + punch.y * f, s[2] + punch.z * f };
            };
            return tw;
        }
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            Punch(To(t, () => V(t.localScale), v => t.localScale = V(v), null, duration), punch, vibrato, elasticity);
        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            Punch(To(t, () => V(t.localEulerAngles), v => t.localEulerAngles = V(v), null, duration), punch, vibrato, elasticity);

        public static Tweener DOColor(this Graphic g, Color end, float duration) =>
            To(g, () => C(g.color), v => g.color = new Color(v[0], v[1], v[2], v[3]), C(end), duration);

        /// <summary>Types the text out over the duration.</summary>
        public static Tweener DOText(this Text text, string end, float duration)
        {
            var tw = To(text, () => new[] { 0f }, null, new[] { 1f }, duration);
            string from = null;
            tw.ease = Ease.Linear;
            tw.set = v =>
            {
                from ??= text.text ?? "";
                int n = (int)Math.Round(end.Length * v[0]);
                text.text = end.Substring(0, n) + (from.Length > n ? from.Substring(n) : "");
            };
            return tw;
        }
    }
}
