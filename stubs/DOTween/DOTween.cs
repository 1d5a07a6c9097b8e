// Stand-in for the DOTween tween library (DG.Tweening): tweens, sequences, eases, loops, paths and the
// shortcut extensions on Transform and UI Image that the game's scripts call. Tweens autoplay when
// created, are advanced each frame by a hidden "[DOTween]" driver object (scaled or unscaled time), are
// killed when complete, and are killed silently when their target has been destroyed (DOTween's safe mode).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG
{
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// DOTween itself has many more eases, such as the elastic and bounce families; this stub has
    /// only these four.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, InOutSine }
    public enum LoopType { Restart, Yoyo, Incremental }
    /// <summary>
    /// DOTween also has FastBeyond360 and the axis-add modes; here only Fast exists and DORotate
    /// ignores the mode argument.
    /// </summary>
    public enum RotateMode { Fast }
    /// <summary>
    /// DOTween also has Linear and CubicBezier paths; here only CatmullRom exists and DOPath
    /// ignores pathType.
    /// </summary>
    public enum PathType { CatmullRom }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, unscaled, playing = true, killed, nested, started;
        internal float pos = -1f;
        internal TweenCallback onUpdate, onComplete;

        internal Tween() { DOTweenComponent.Add(this); }

        internal float FullDuration
        {
            get { return duration <= 0f ? 0f : loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1); }
        }

        internal virtual void Startup() { }

        // frac: 0..1 position inside the current loop (yoyo already applied); before: rewound before its start.
        internal abstract bool Render(float frac, int loop, bool before);

        // Moves the tween to a position on its full timeline (all loops); false when it must be killed.
        internal bool Goto(float p)
        {
            if (!started) { started = true; Startup(); }
            float full = FullDuration;
            if (p > full) p = full;
            int loop = 0;
            float frac = p >= 0f ? 1f : 0f;
            if (duration > 0f)
            {
                float q = Math.Max(p, 0f);
                loop = (int)(q / duration);
                float local = q - loop * duration;
                if (loops >= 0 && loop >= Math.Max(loops, 1)) { loop = Math.Max(loops, 1) - 1; local = duration; }
                frac = local / duration;
            }
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) frac = 1f - frac;
            bool wasEnd = pos >= full;
            pos = p;
            if (!Render(frac, loop, p < 0f)) return false;
            Call(onUpdate);
            if (p >= full && !wasEnd) Call(onComplete);
            return true;
        }

        internal void Advance(float dt)
        {
            if (!Goto(Math.Max(pos, 0f) + dt) || pos >= FullDuration) Kill();
        }

        internal virtual void Kill() { killed = true; playing = false; }

        static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e.Message); }
        }

        internal static float Evaluate(Ease e, float x)
        {
            switch (e)
            {
                case Ease.InQuad: return x * x;
                case Ease.OutQuad: return x * (2f - x);
                case Ease.InOutSine: return 0.5f * (1f - (float)Math.Cos(Math.PI * x));
                default: return x;
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Tweener, Action<float>> _setup;
        Action<float> _apply;

        // setup runs when the tween first plays: it reads the start value and gives the setter for a progress
        // (0 = start, 1 = end, n + x on the n-th incremental loop).
        internal Tweener(object target, float duration, Func<Tweener, Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            _setup = setup;
        }

        internal override void Startup() { _apply = _setup(this); }

        internal override bool Render(float frac, int loop, bool before)
        {
            UnityEngine.Object o = target as UnityEngine.Object;
            if (!ReferenceEquals(o, null) && o == null) return false;
            float u = Evaluate(ease, frac) + (loopType == LoopType.Incremental ? loop : 0);
            try { _apply(u); }
            catch (Exception) { return false; }
            return true;
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> _items = new List<KeyValuePair<float, Tween>>();
        float _lastInsert, _prevTime = -1f;
        int _prevLoop;

        internal Sequence() { ease = Ease.Linear; }

        internal float LastInsert { get { return _lastInsert; } }

        internal Sequence Insert(float at, Tween t)
        {
            if (t == null || t.nested || t.killed || started) return this;
            t.nested = true;
            if (t.loops < 0) t.loops = 1;
            _items.Add(new KeyValuePair<float, Tween>(at, t));
            _lastInsert = at;
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }

        internal Sequence Interval(float interval)
        {
            _lastInsert = duration;
            duration += interval;
            return this;
        }

        internal override bool Render(float frac, int loop, bool before)
        {
            float to = before ? -1f : Evaluate(ease, frac) * duration;
            if (!before && loop != _prevLoop)
            {
                // finish the previous loop, then rewind for Restart/Incremental (a Yoyo turns at the edge)
                bool yoyo = loopType == LoopType.Yoyo;
                float edge = yoyo && (_prevLoop & 1) == 1 ? 0f : duration;
                if (!Run(_prevTime, edge)) return false;
                _prevTime = edge;
                if (!yoyo) { if (!Run(edge, -1f)) return false; _prevTime = -1f; }
            }
            _prevLoop = before ? 0 : loop;
            bool ok = Run(_prevTime, to);
            _prevTime = to;
            return ok;
        }

        // Moves every nested tween whose own position changes between the two sequence times, in time order
        // going forward and in reverse going back (so rewound tweens restore their start values).
        bool Run(float from, float to)
        {
            if (from == to) return true;
            bool forward = to > from;
            int n = _items.Count;
            for (int k = 0; k < n; k++)
            {
                KeyValuePair<float, Tween> item = _items[forward ? k : n - 1 - k];
                Tween t = item.Value;
                float a = Key(from - item.Key, t), b = Key(to - item.Key, t);
                if (a == b || (b < 0f && !t.started)) continue;
                if (!t.Goto(b)) return false;
            }
            return true;
        }

        static float Key(float x, Tween t) { return x < 0f ? -1f : Math.Min(x, t.FullDuration); }

        internal override void Kill()
        {
            base.Kill();
            foreach (KeyValuePair<float, Tween> item in _items) item.Value.Kill();
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return ShortcutExtensions.Float(null, duration, () => getter(), v => setter(v), endValue);
        }
    }

    // The hidden driver object: advances every playing top-level tween once per frame.
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent _instance;
        static readonly List<Tween> _tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (_instance == null)
            {
                _tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                _instance = go.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            _tweens.Add(t);
        }

        void Update()
        {
            float dt = Time.deltaTime, udt = Time.unscaledDeltaTime;
            foreach (Tween t in _tweens.ToArray())
                if (!t.killed && !t.nested && t.playing) t.Advance(t.unscaled ? udt : dt);
            _tweens.RemoveAll(t => t.killed || t.nested);
        }

        void OnDestroy()
        {
            if (ReferenceEquals(_instance, this)) { _tweens.Clear(); _instance = null; }
        }

        internal static int Kill(object target)
        {
            int n = 0;
            foreach (Tween t in _tweens)
                if (!t.killed && !t.nested && ReferenceEquals(t.target, target)) { t.Kill(); n++; }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t.nested) return t;
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { return s.Insert(s.duration, t); }
        public static Sequence Join(this Sequence s, Tween t) { return s.Insert(s.LastInsert, t); }
        public static Sequence AppendInterval(this Sequence s, float interval) { return s.Interval(interval); }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (!t.killed) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
        public static bool IsPlaying(this Tween t) { return !t.killed && t.playing; }
        public static void Kill(this Tween t) { if (t != null) t.Kill(); }
    }

    public static class ShortcutExtensions
    {
        internal static Tweener Float(object target, float duration, Func<float> get, Action<float> set, float end)
        {
            return new Tweener(target, duration, tw =>
            {
                float a = get(), b = tw.relative ? a + end : end;
                return u => set(a + (b - a) * u);
            });
        }

        internal static Tweener Vector(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            return new Tweener(target, duration, tw =>
            {
                Vector3 a = get(), b = tw.relative ? a + end : end;
                return u => set(a + (b - a) * u);
            });
        }

        static Tweener Rotate(Transform t, Vector3 end, float duration, bool local)
        {
            return new Tweener(t, duration, tw =>
            {
                Vector3 a = local ? t.localEulerAngles : t.eulerAngles;
                Vector3 c = tw.relative ? end : new Vector3(Shortest(end.x - a.x), Shortest(end.y - a.y), Shortest(end.z - a.z));
                return u =>
                {
                    if (local) t.localEulerAngles = a + c * u;
                    else t.eulerAngles = a + c * u;
                };
            });
        }

        static float Shortest(float d)
        {
            d %= 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, duration, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, duration, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, false);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, true);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Vector(target, duration, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue));
        }

        // Moves along the path from the current position through every point, at constant speed over the
        // path's length (CatmullRom: a smooth curve through the points).
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType)
        {
            return new Tweener(target, duration, tw =>
            {
                List<Vector3> w = new List<Vector3> { target.position };
                w.AddRange(path);
                Func<float, Vector3> at = PathCurve(w);
                return u => target.position = at(u);
            });
        }

        static Func<float, Vector3> PathCurve(List<Vector3> w)
        {
            int segs = w.Count - 1, res = 10, n = segs * res;
            Func<float, Vector3> point = g =>
            {
                int i = Math.Min((int)g, segs - 1);
                float s = g - i;
                Vector3 p0 = w[Math.Max(i - 1, 0)], p1 = w[i], p2 = w[i + 1], p3 = w[Math.Min(i + 2, segs)];
                return (p1 * 2f + (p2 - p0) * s + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (s * s)
                    + (p1 * 3f - p0 - p2 * 3f + p3) * (s * s * s)) * 0.5f;
            };
            float[] len = new float[n + 1];
            for (int k = 1; k <= n; k++)
                len[k] = len[k - 1] + (point((float)k / res) - point((float)(k - 1) / res)).magnitude;
            return u =>
            {
                if (segs < 1) return w[0];
                float d = Mathf.Clamp01(u) * len[n];
                int k = 1;
                while (k < n && len[k] < d) k++;
                float f = len[k] > len[k - 1] ? (d - len[k - 1]) / (len[k] - len[k - 1]) : 1f;
                return point((k - 1 + f) / res);
            };
        }

        /// <summary>
        /// DOTween's DOKill also takes an optional complete flag that first jumps tweens to their
        /// end; this stub only kills.
        /// </summary>
        public static int DOKill(this Component target) { return DOTweenComponent.Kill(target); }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return new Tweener(target, duration, tw =>
            {
                Color a = target.color, b = endValue;
                return u => target.color = new Color(a.r + (b.r - a.r) * u, a.g + (b.g - a.g) * u,
                    a.b + (b.b - a.b) * u, a.a + (b.a - a.a) * u);
            });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, duration, () => target.color.a, x =>
            {
                Color c = target.color;
                c.a = x;
                target.color = c;
            }, endValue);
        }
    }
}
