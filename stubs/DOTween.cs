// Stand-in for DOTween (not DOTween): tweens advance each frame by Time.deltaTime, linear easing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// All three arguments are ignored and nothing is returned, whereas real DOTween.Init
        /// applies the recycling, safe-mode and logging settings and returns an IDOTweenInit.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

        /// <summary>
        /// Every tween in this stub interpolates linearly, while real DOTween eases with OutQuad
        /// unless told otherwise.
        /// </summary>
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Add(new Tweener<Vector3>(null, duration, () => getter(), (s, rel) => rel ? s + endValue : endValue,
                (s, e, k) => setter(s + (e - s) * k)));

        public static Sequence Sequence() => Add(new Sequence());

        public static int KillAll()
        {
            int n = 0;
            foreach (var t in tweens.ToArray()) if (t.active) { t.Kill(); n++; }
            tweens.Clear();
            return n;
        }

        public static int Kill(object target)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && t.target != null && Equals(t.target, target)) { t.Kill(); n++; }
            return n;
        }

        internal static T Add<T>(T t) where T : Tween { tweens.Add(t); return t; }
        internal static void Remove(Tween t) => tweens.Remove(t);

        internal static void Tick(float deltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.owner != null) continue;
                if (t.TargetDead) { t.Kill(); continue; }
                t.elapsed += deltaTime;
                if (t.loops < 0 && t.duration > 0f) t.elapsed %= 2.0 * t.duration;
                float total = t.Duration(true);
                if (t.loops > 0 && t.elapsed >= total - 1e-5)
                {
                    t.Goto(total);
                    t.active = false;
                    tweens.Remove(t);
                    t.onComplete?.Invoke();
                }
                else t.Goto((float)t.elapsed);
            }
        }
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal double elapsed; // double, with a 1e-5 s tolerance at the end, so n frames of dt end on time
        internal int loops = 1;
        internal LoopType loopType;
        internal bool relative, started, active = true;
        internal TweenCallback onComplete;
        internal Sequence owner;

        public float Duration(bool includeLoops = true) =>
            !includeLoops ? duration : loops < 0 ? float.PositiveInfinity : duration * loops;

        /// <summary>
        /// Unlike real Tween.Kill, there is no complete argument, so a killed tween never jumps to
        /// its end or fires OnComplete.
        /// </summary>
        public void Kill()
        {
            if (!active) return;
            active = false;
            DOTween.Remove(this);
            OnKill();
        }

        internal bool TargetDead => target is UnityEngine.Object o && !o;
        internal virtual void OnKill() { }
        internal abstract void Begin();
        internal abstract void Render(float local, bool backward);

        // Renders the tween at a position in [0, Duration(true)], loops included.
        internal void Goto(float pos)
        {
            if (!started) { started = true; Begin(); }
            int idx;
            float local;
            if (duration <= 0f) { idx = loops > 0 ? loops - 1 : 0; local = 0f; }
            else if (loops > 0 && pos >= duration * loops) { idx = loops - 1; local = duration; }
            else
            {
                idx = (int)MathF.Floor(Math.Max(pos, 0f) / duration);
                local = Math.Min(Math.Max(pos, 0f) - idx * duration, duration);
            }
            bool backward = loopType == LoopType.Yoyo && (idx & 1) == 1;
            if (duration <= 0f) Render(backward ? 0f : 1f, backward);
            else Render(backward ? duration - local : local, backward);
        }
    }

    public class Tweener : Tween
    {
        internal Tweener() { }
        internal override void Begin() { }
        internal override void Render(float local, bool backward) { }
    }

    // For duration 0 Render receives the fraction (0 or 1) directly.
    internal sealed class Tweener<T> : Tweener
    {
        readonly Func<T> get;
        readonly Func<T, bool, T> endOf;
        readonly Action<T, T, float> apply;
        T start, end;

        internal Tweener(object target, float duration, Func<T> get, Func<T, bool, T> endOf, Action<T, T, float> apply)
        {
            this.target = target; this.duration = duration; this.get = get; this.endOf = endOf; this.apply = apply;
        }

        internal override void Begin() { start = get(); end = endOf(start, relative); }
        internal override void Render(float local, bool backward) => apply(start, end, duration > 0f ? local / duration : local);
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween t)> items = new List<(float, Tween)>();
        float lastAt;

        internal Sequence() { }

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(lastAt, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || t.owner != null) return this;
            DOTween.Remove(t);
            t.owner = this;
            items.Add((atPosition, t));
            lastAt = atPosition;
            duration = Math.Max(duration, atPosition + t.Duration(true));
            return this;
        }

        internal override void OnKill() { foreach (var (_, t) in items) t.active = false; }
        internal override void Begin() { }

        internal override void Render(float p, bool backward)
        {
            // Children already started but not reached go back to their time 0, latest first.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var (at, t) = items[i];
                if (p < at && t.started && Alive(t)) t.Goto(0f);
            }
            foreach (var (at, t) in items)
                if (p >= at && Alive(t)) t.Goto(Math.Min(p - at, t.Duration(true)));
        }

        static bool Alive(Tween t)
        {
            if (t.active && t.TargetDead) t.active = false;
            return t.active;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Make<T>(object target, float d, Func<T> get, Func<T, bool, T> endOf, Action<T, T, float> apply) =>
            DOTween.Add(new Tweener<T>(target, d, get, endOf, apply));

        static float Lerp(float s, float e, float k) => s + (e - s) * k;

        public static Tweener DOMove(this Transform tr, Vector3 endValue, float duration) =>
            Make(tr, duration, () => tr.position, (s, rel) => rel ? s + endValue : endValue,
                (s, e, k) => tr.position = s + (e - s) * k);

        public static Tweener DOMoveX(this Transform tr, float endValue, float duration) =>
            Make(tr, duration, () => tr.position.x, (s, rel) => rel ? s + endValue : endValue,
                (s, e, k) => { var p = tr.position; p.x = Lerp(s, e, k); tr.position = p; });

        public static Tweener DOMoveY(this Transform tr, float endValue, float duration) =>
            Make(tr, duration, () => tr.position.y, (s, rel) => rel ? s + endValue : endValue,
                (s, e, k) => { var p = tr.position; p.y = Lerp(s, e, k); tr.position = p; });

        public static Tweener DORotate(this Transform tr, Vector3 endValue, float duration) =>
            Make(tr, duration, () => tr.rotation,
                (s, rel) => Quaternion.Euler(rel ? s.eulerAngles + endValue : endValue),
                (s, e, k) => tr.rotation = Quaternion.Slerp(s, e, k));

        public static Tweener DOScaleY(this Transform tr, float endValue, float duration) =>
            Make(tr, duration, () => tr.localScale.y, (s, rel) => rel ? s + endValue : endValue,
                (s, e, k) => { var v = tr.localScale; v.y = Lerp(s, e, k); tr.localScale = v; });

        public static Tweener DOFade(this SpriteRenderer sr, float endValue, float duration) =>
            Make(sr, duration, () => sr.color.a, (s, rel) => rel ? s + endValue : endValue,
                (s, e, k) => { var c = sr.color; c.a = Lerp(s, e, k); sr.color = c; });

        public static Tweener DOFade(this UnityEngine.UI.Text text, float endValue, float duration) =>
            Make(text, duration, () => text.color.a, (s, rel) => rel ? s + endValue : endValue,
                (s, e, k) => { var c = text.color; c.a = Lerp(s, e, k); text.color = c; });

        /// <summary>
        /// Real DOKill also takes an optional complete flag; here the component's tweens are only
        /// killed.
        /// </summary>
        public static int DOKill(this Component target) => DOTween.Kill(target);
    }
}
