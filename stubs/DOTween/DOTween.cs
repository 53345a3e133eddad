// Stands in for DOTween (DG.Tweening): tweens, sequences, eases, loops and the shortcut extensions src calls, advanced by Engine.Step.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public class WaitForCompletion : UnityEngine.CustomYieldInstruction
    {
        readonly Tween t;
        internal WaitForCompletion(Tween t) { this.t = t; }
        public override bool keepWaiting => t.Root.active && !t.isComplete;
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// Only ten eases are defined here, each with the number it has in DOTween. DOTween's other
    /// eases (InOutSine, InQuad, and the Expo, Circ, Elastic and Flash families, among others) are
    /// missing, so code that names them won't build against this stub.
    /// </summary>
    public enum Ease
    {
        Linear = 1, InSine = 2, OutSine = 3, OutQuad = 6, OutCubic = 9, OutQuart = 12,
        InBack = 26, OutBack = 27, InOutBack = 28, OutBounce = 30
    }

    static class Eases
    {
        // Each family after Linear comes as In, Out, InOut; Out and InOut are built from In.
        public static float Eval(Ease e, float t)
        {
            if (e <= Ease.Linear) return t;
            int fam = ((int)e - 2) / 3, kind = ((int)e - 2) % 3;
            float s = e == Ease.InOutBack ? 1.70158f * 1.525f : 1.70158f;
            if (kind == 0) return In(fam, t, s);
            if (kind == 1) return 1 - In(fam, 1 - t, s);
            return t < 0.5f ? In(fam, 2 * t, s) / 2 : 1 - In(fam, 2 - 2 * t, s) / 2;
        }
        static float In(int fam, float t, float s)
        {
            switch (fam)
            {
                case 0: return 1 - MathF.Cos(t * MathF.PI / 2);
                case 1: case 2: case 3: case 4: return MathF.Pow(t, fam + 1);
                case 5: return t <= 0 ? 0 : MathF.Pow(2, 10 * (t - 1));
                case 6: return 1 - MathF.Sqrt(MathF.Max(0, 1 - t * t));
                case 7: if (t <= 0 || t >= 1) return t; return -MathF.Pow(2, 10 * (t - 1)) * MathF.Sin((t - 1 - 0.075f) * (2 * MathF.PI) / 0.3f);
                case 8: return t * t * ((s + 1) * t - s);
                default: return 1 - OutBounce(1 - t);
            }
        }
        static float OutBounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }
    }

    public abstract class Tween
    {
        public object target;
        internal float duration, delay, delayLeft, total, pos, pendingTo = -1;
        internal int loops = 1, loop;
        internal LoopType loopType;
        internal Ease ease;
        internal bool active = true, playing = true, started, isComplete, autoKill = true, fresh, updating, completing;
        internal Sequence parent;
        internal TweenCallback onComplete;

        internal Tween(Ease defaultEase) { ease = defaultEase; DOTween.tweens.Add(this); }

        internal float Full => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal Tween Root => parent == null ? this : parent.Root;
        float Map(float p) => loopType == LoopType.Yoyo && (loop & 1) == 1 ? duration - p : p;
        void Render(float a, float b) { Apply(Map(a), Map(b)); fresh = false; }
        internal abstract void Apply(float from, float to);
        internal virtual void OnStartup() { }

        internal void Startup() { started = true; fresh = true; OnStartup(); }

        internal void Advance(float dt)
        {
            if (delayLeft > 0) { delayLeft -= dt; if (delayLeft > 0) return; dt = -delayLeft; delayLeft = 0; }
            GotoTotal(total + dt);
        }

        // Moves to time t counted from the start (delay excluded), through every loop boundary on the way.
        internal void GotoTotal(float t)
        {
            if (updating) { pendingTo = t; return; }
            updating = true;
            try
            {
                if (!started) Startup();
                float full = Full;
                t = Math.Clamp(t, 0, full);
                bool done = loops >= 0 && t >= full;
                if (duration <= 0) { Render(pos, 0); loop = 0; pos = total = 0; done = true; }
                else
                {
                    int nl = (int)(t / duration); float np = t - nl * duration;
                    if (loops > 0 && nl >= loops) { nl = loops - 1; np = duration; }
                    if (nl > loop)
                    {
                        Render(pos, duration);
                        for (loop++; ; loop++)
                        {
                            if (loopType != LoopType.Yoyo) Apply(duration, 0);
                            fresh = true;
                            if (loop == nl) break;
                            Render(0, duration);
                        }
                        Render(0, np);
                    }
                    else if (nl < loop) { float from = Map(pos); loop = nl; Apply(from, Map(np)); }
                    else Render(pos, np);
                    pos = np; total = t;
                }
                if (done) { if (!isComplete) { isComplete = true; DOTween.Fire(onComplete); } }
                else isComplete = false;
            }
            finally { updating = false; }
            if (pendingTo >= 0) { float p = pendingTo; pendingTo = -1; completing = true; GotoTotal(p); completing = false; }
            if (parent == null && isComplete && autoKill) Die();
        }

        internal void Rewind()
        {
            if (started) { Apply(Map(pos), 0); fresh = true; }
            total = pos = 0; loop = 0; isComplete = false;
        }

        internal virtual void Die()
        {
            if (!active) return;
            active = false;
            DOTween.tweens.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> setter;
        internal Tweener(object target, float duration) : base(DOTween.defaultEaseType) { this.target = target; this.duration = duration; }
        internal override void OnStartup() { startup(); }
        internal override void Apply(float from, float to)
        {
            if (DOTween.Dead(target)) return;
            setter(Eases.Eval(ease, duration > 0 ? to / duration : 1));
        }
    }

    public sealed class Sequence : Tween
    {
        class Item { public float at; public Tween t; public TweenCallback cb; }
        List<Item> items = new List<Item>();
        float lastInsert;
        internal Sequence() : base(Ease.Linear) { }

        internal Sequence Add(float at, Tween t, TweenCallback cb)
        {
            if (t != null)
            {
                if (t.parent != null || !t.active) return this;
                at += t.delay; t.delay = t.delayLeft = 0;
                if (t.loops < 0) t.loops = 1;
                t.parent = this; t.autoKill = false;
                DOTween.tweens.Remove(t);
                duration = Math.Max(duration, at + t.Full);
            }
            items.Add(new Item { at = at, t = t, cb = cb });
            lastInsert = at;
            return this;
        }

        public Sequence Append(Tween t) => Add(duration, t, null);
        public Sequence Join(Tween t) => Add(lastInsert, t, null);
        public Sequence Insert(float atPosition, Tween t) => Add(atPosition, t, null);
        public Sequence AppendCallback(TweenCallback callback) => Add(duration, null, callback);
        public Sequence AppendInterval(float interval) { lastInsert = duration; duration += interval; return this; }

        internal override void OnStartup() { items = items.OrderBy(i => i.at).ToList(); }

        float E(float p) => duration > 0 ? Eases.Eval(ease, p / duration) * duration : p;

        internal override void Apply(float from, float to)
        {
            bool fwd = to >= from, first = fresh;
            from = E(from); to = E(to);
            var root = Root;
            for (int k = 0; k < items.Count; k++)
            {
                if (!root.active && !root.completing) return;
                var it = items[fwd ? k : items.Count - 1 - k];
                if (it.t == null)
                {
                    if (fwd && (first ? it.at >= from : it.at > from) && it.at <= to) DOTween.Fire(it.cb);
                    continue;
                }
                float end = it.at + it.t.Full;
                if (fwd ? it.at > to || end < from : it.at > from || end < to || !it.t.started) continue;
                it.t.GotoTotal(Math.Clamp(to - it.at, 0, it.t.Full));
            }
        }

        internal override void Die()
        {
            if (!active) return;
            base.Die();
            foreach (var it in items) if (it.t != null) it.t.Die();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        internal static Ease defaultEaseType = Ease.OutQuad;

        public static Sequence Sequence() => new Sequence();

        // Kills the running tweens whose target is the given object; returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            var hit = tweens.Where(t => t.parent == null && t.active && ReferenceEquals(t.target, targetOrId)).ToList();
            foreach (var t in hit) t.Kill(complete);
            return hit.Count;
        }

        internal static void StandInUpdate(float dt) // stand-in: Engine.Step calls it with the unscaled frame time
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                if (Dead(t.target)) { t.Die(); continue; }
                if (t.playing && !t.isComplete) t.Advance(dt * Time.timeScale);
            }
        }

        internal static void StandInReset() // stand-in: Engine.Reset calls it; drops every tween without callbacks
        {
            foreach (var t in tweens.ToArray()) { t.active = false; }
            tweens.Clear();
        }

        internal static bool Dead(object o) => o is UnityEngine.Object u && u == null;

        internal static void Fire(TweenCallback cb)
        {
            if (cb != null) Engine.Guard(() => cb()); // an error in a callback is caught and logged, as DOTween's safe mode does
        }

        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            var t = new Tweener(target, duration);
            T start = default;
            t.startup = () => start = get();
            t.setter = f => set(lerp(start, end, f));
            return t;
        }
    }

    /// <summary>
    /// Only these six settings exist in this stub. DOTween's other settings and callbacks, such as
    /// SetId, SetUpdate, OnStart, OnUpdate and OnKill, are absent.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        static T S<T>(T t, Action<Tween> a) where T : Tween { if (t != null && t.active) a(t); return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => S(t, x => x.ease = ease);
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween =>
            S(t, x => { if (x.parent == null) { x.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops; x.loopType = loopType; } });
        public static T SetDelay<T>(this T t, float delay) where T : Tween => S(t, x => { if (x.parent == null && !x.started) x.delay = x.delayLeft = delay; });
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween => S(t, x => x.autoKill = autoKillOnCompletion);
        public static T SetTarget<T>(this T t, object target) where T : Tween => S(t, x => x.target = target);
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween => S(t, x => x.onComplete = action);
    }

    // Control methods are extensions, as in DOTween, so calling them on a null tween does nothing.
    public static class TweenExtensions
    {
        static bool Ok(Tween t) => t != null && t.active && t.parent == null;
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!Ok(t)) return;
            if (complete) t.Complete();
            t.Die();
        }
        public static void Complete(this Tween t)
        {
            if (!Ok(t) || t.loops < 0) return;
            t.delayLeft = 0;
            t.GotoTotal(t.Full);
        }
        public static T Pause<T>(this T t) where T : Tween { if (Ok(t)) t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { if (Ok(t)) t.playing = true; return t; }
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (!Ok(t)) return;
            t.Rewind();
            t.delayLeft = includeDelay ? t.delay : 0;
            t.playing = true;
        }
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new WaitForCompletion(t);
    }

    public static class ShortcutExtensions
    {
        static Func<float, float, float, float> F = (a, b, f) => a + (b - a) * f;
        static float R(float v, bool snap) => snap ? MathF.Round(v) : v;
        static Vector3 R(Vector3 v, bool snap) => snap ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;

        static Tweener V3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snapping = false) =>
            DOTween.Make(target, get, v => set(R(v, snapping)), end, duration, Vector3.LerpUnclamped);
        static Tweener Fl(object target, Func<float> get, Action<float> set, float end, float duration, bool snapping = false) =>
            DOTween.Make(target, get, v => set(R(v, snapping)), end, duration, F);

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => V3(t, () => t.position, v => t.position = v, endValue, duration, snapping);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => V3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, snapping);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            Fl(t, () => t.localPosition.x, v => { var p = t.localPosition; p.x = v; t.localPosition = p; }, endValue, duration, snapping);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            Fl(t, () => t.localPosition.y, v => { var p = t.localPosition; p.y = v; t.localPosition = p; }, endValue, duration, snapping);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => V3(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        // Euler tween taking the shortest way on each axis, as DOTween's default RotateMode.Fast.
        static Tweener Euler(Transform t, Func<Quaternion> get, Action<Quaternion> set, Vector3 end, float duration)
        {
            var tw = new Tweener(t, duration);
            tw.startup = () =>
            {
                var s = get().eulerAngles;
                var e = new Vector3(s.x + Short(end.x - s.x), s.y + Short(end.y - s.y), s.z + Short(end.z - s.z));
                tw.setter = f => set(Quaternion.Euler(Vector3.LerpUnclamped(s, e, f)));
            };
            return tw;
        }
        static float Short(float d) { d %= 360; return d > 180 ? d - 360 : d < -180 ? d + 360 : d; }
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) => Euler(t, () => t.rotation, q => t.rotation = q, endValue, duration);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) => Euler(t, () => t.localRotation, q => t.localRotation = q, endValue, duration);
        public static Tweener DORotateQuaternion(this Transform t, Quaternion endValue, float duration) =>
            DOTween.Make(t, () => t.rotation, q => t.rotation = q, endValue, duration, Quaternion.SlerpUnclamped);

        // Moves to endValue while hopping numJumps times jumpPower high (a parabola per hop), as one sequence targeting the transform.
        public static Sequence DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int n = Math.Max(1, numJumps);
            var s = DOTween.Sequence().SetTarget(t);
            var tw = new Tweener(t, duration) { ease = Ease.Linear };
            Vector3 start = default;
            tw.startup = () => start = t.localPosition;
            tw.setter = f =>
            {
                float p = f * n - MathF.Floor(f * n);
                if (f >= 1) p = 0;
                t.localPosition = R(start + (endValue - start) * f + new Vector3(0, jumpPower * 4 * p * (1 - p), 0), snapping);
            };
            return s.Append(tw);
        }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
            DOTween.Make(t, () => t.anchoredPosition, v => t.anchoredPosition = (Vector2)R(v, snapping), endValue, duration, Vector2.LerpUnclamped);
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            Fl(t, () => t.anchoredPosition.x, v => { var p = t.anchoredPosition; p.x = v; t.anchoredPosition = p; }, endValue, duration, snapping);
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            Fl(t, () => t.anchoredPosition.y, v => { var p = t.anchoredPosition; p.y = v; t.anchoredPosition = p; }, endValue, duration, snapping);

        public static Tweener DOFade(this SpriteRenderer t, float endValue, float duration) =>
            Fl(t, () => t.color.a, v => { var c = t.color; c.a = v; t.color = c; }, endValue, duration);
        public static Tweener DOFade(this Graphic t, float endValue, float duration) =>
            Fl(t, () => t.color.a, v => { var c = t.color; c.a = v; t.color = c; }, endValue, duration);
        public static Tweener DOFillAmount(this Image t, float endValue, float duration) =>
            Fl(t, () => t.fillAmount, v => t.fillAmount = Math.Clamp(v, 0, 1), endValue, duration);
        public static Tweener DOHorizontalNormalizedPos(this ScrollRect t, float endValue, float duration, bool snapping = false) =>
            Fl(t, () => t.horizontalNormalizedPosition, v => t.horizontalNormalizedPosition = v, endValue, duration, snapping);
        public static Tweener DOVerticalNormalizedPos(this ScrollRect t, float endValue, float duration, bool snapping = false) =>
            Fl(t, () => t.verticalNormalizedPosition, v => t.verticalNormalizedPosition = v, endValue, duration, snapping);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
