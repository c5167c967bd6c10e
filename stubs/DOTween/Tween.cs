// Stand-in for DOTween's core (DG.Tweening: Tween, Tweener, Sequence, the enums and delegates): a small
// tween engine driven by the engine's frames (Engine.Tick, simulated time). A tween's playhead is its
// full time (all loops); Render moves it from one time to another, applying the values and firing the
// sequence callbacks crossed on the way.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        public float timeScale = 1;

        internal double duration;          // one loop
        internal int loops = 1;            // -1: for ever
        internal LoopType loopType;
        internal Ease ease;
        internal bool autoKill = true;
        internal bool relative;
        internal Sequence parent;          // set once the tween is inside a sequence
        internal TweenCallback onComplete, onKill;

        // Playhead state (used on the root tween; nested tweens are placed by their sequence).
        internal bool active = true;
        internal bool playing;             // autoPlay off, as the game sets DOTween: a tween waits for Play, Restart or PlayForward
        internal bool backwards;
        internal bool completed;
        internal bool fresh = true;        // at 0 and not moved forward yet: callbacks at 0 are still due
        internal double elapsed;
        internal int completions;
        internal int version;              // bumped by controls that move the playhead or turn it round
        internal double stoppedAt;         // where the last interrupted Render stopped

        internal Tween()
        {
            TweenEngine.Add(this);
        }

        public float fullPosition
        {
            get { return (float)elapsed; }
            set
            {
                if (!active) return;
                double to = Math.Max(0, Math.Min(value, FullDuration));
                version++;
                Render(elapsed, to, to >= elapsed, fresh, false);
                if (!active) return;
                elapsed = to;
                fresh = to == 0;
                completed = false;
            }
        }

        internal double FullDuration { get { return loops < 0 ? double.PositiveInfinity : duration * loops; } }

        internal Tween Root { get { Tween t = this; while (t.parent != null) t = t.parent; return t; } }

        // The loop that a full time falls in; a time on a loop boundary counts as the end of the loop before.
        internal int LoopAt(double t)
        {
            if (t <= 0 || duration <= 0) return 0;
            int k = (int)Math.Ceiling(t / duration - 1e-9) - 1;
            return loops > 0 ? Math.Min(k, loops - 1) : k;
        }

        internal double PositionInLoop { get { return elapsed - LoopAt(elapsed) * duration; } }

        // Moves this tween from full time 'from' to 'to'. Returns false if a callback paused, killed or
        // moved the root tween; stoppedAt then says where (in this tween's full time).
        internal abstract bool Render(double from, double to, bool forward, bool fresh, bool fire);

        // Back to the start values (latest first), as before the first play.
        internal abstract void Rewind();

        internal void Update(float dt)
        {
            double full = FullDuration;
            double from = elapsed;
            double to = backwards ? Math.Max(0, from - dt) : Math.Min(full, from + dt);
            if (duration > 0)
            {
                // Frames of 1/60 s land on the round times a few ulps off; snap them.
                double n = Math.Round(to / duration);
                if (Math.Abs(to - n * duration) < 1e-5) to = backwards ? Math.Min(from, n * duration) : Math.Max(from, n * duration);
            }
            else if (loops < 0)
            {
                to = from; // an empty loop for ever: one pass a frame
                fresh = true;
            }
            int v = version;
            bool done = Render(from, to, !backwards, fresh, true);
            if (!active || version != v) return;
            elapsed = done ? to : stoppedAt;
            fresh = backwards && elapsed <= 0; // back at 0: the callbacks at 0 fire again going forward
            if (!done) return;
            if (!backwards && elapsed >= full) Complete();
            else if (backwards && elapsed <= 0) playing = false;
        }

        internal void Complete()
        {
            completed = true;
            playing = false;
            completions++;
            Call(onComplete);
            if (autoKill && active) Kill();
        }

        internal void Kill()
        {
            if (!active) return;
            active = false;
            playing = false;
            TweenEngine.Remove(this);
            Call(onKill);
        }

        internal void KillSilently()
        {
            active = false;
            playing = false;
            TweenEngine.Remove(this);
        }

        internal void Restart()
        {
            if (!active || parent != null) return;
            Rewind();
            elapsed = 0;
            fresh = true;
            completed = false;
            backwards = false;
            playing = true;
            version++;
        }

        internal void Play(bool? forward)
        {
            if (!active || parent != null) return;
            if (forward.HasValue && backwards == forward.Value)
            {
                backwards = !forward.Value;
                version++;
            }
            if (backwards) completed = false;
            else if (completed) return;
            playing = true;
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
            ease = Ease.OutQuad; // DOTween's default ease for tweeners
        }
    }

    // A tweener of one value: the start is read (getter) the first time the tween is rendered.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        readonly Func<T, T, T> settle; // adjusts the end once the start is known (rotations)
        readonly T given;
        readonly UnityEngine.Object target;
        T start, end;
        bool captured;

        internal ValueTweener(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> settle = null)
        {
            this.settle = settle;
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.lerp = lerp;
            this.add = add;
            given = endValue;
            this.duration = Math.Max(0, duration);
        }

        bool TargetGone { get { return !ReferenceEquals(target, null) && target == null; } }

        internal override bool Render(double from, double to, bool forward, bool fresh, bool fire)
        {
            if (TargetGone)
            {
                Root.KillSilently();
                stoppedAt = to;
                return false;
            }
            if (!captured)
            {
                start = getter();
                end = relative && add != null ? add(start, given) : given;
                if (settle != null) end = settle(start, end);
                captured = true;
            }
            double fraction;
            if (duration <= 0)
            {
                fraction = forward ? 1 : 0;
            }
            else
            {
                int k = LoopAt(to);
                fraction = Math.Max(0, Math.Min(1, (to - k * duration) / duration));
                if (loopType == LoopType.Yoyo && k % 2 == 1) fraction = 1 - fraction;
            }
            setter(lerp(start, end, Easing.Evaluate(ease, (float)fraction)));
            return true;
        }

        internal override void Rewind()
        {
            if (captured && !TargetGone) setter(start);
        }
    }

    public sealed class Sequence : Tween
    {
        // A nested tween or a callback, at its time in the sequence; kept in time order.
        sealed class Item
        {
            internal double at;
            internal Tween tween;
            internal TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();
        int dueFrom = -1; // after an interruption: items from here on at the playhead's time are still due
        double stopLocal; // and that time, exactly
        int loopNow;      // the loop being moved through, and whether it runs the timeline backwards
        bool flipNow;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void Add(double at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                if (!tween.active || tween.parent != null || tween == this) return;
                tween.parent = this;
                if (tween.loops < 0) tween.loops = 1; // nested tweens cannot loop for ever
                TweenEngine.Remove(tween);
            }
            var item = new Item { at = at, tween = tween, callback = callback };
            int i = items.Count;
            while (i > 0 && items[i - 1].at > at) i--;
            items.Insert(i, item);
            duration = Math.Max(duration, at + (tween != null ? tween.FullDuration : 0));
        }

        internal void Extend(double interval)
        {
            duration += interval;
        }

        internal override bool Render(double from, double to, bool forward, bool fresh, bool fire)
        {
            double d = duration;
            int k = LoopAt(from);
            double pos = Clean(from - k * d);
            bool f = fresh;
            while (true)
            {
                double target = Clean(forward ? Math.Min(to - k * d, d) : Math.Max(to - k * d, 0));
                if (!Move(k, pos, target, forward, f, fire)) return false;
                if (forward ? to <= (k + 1) * d + 1e-9 || (loops > 0 && k >= loops - 1) || d <= 0 : to >= k * d - 1e-9 || k == 0) return true;
                if (forward)
                {
                    k++;
                    pos = 0;
                    f = loopType == LoopType.Restart;
                    if (f) Rewind();
                }
                else
                {
                    k--;
                    pos = d;
                    f = false;
                    if (loopType == LoopType.Restart) Timeline(0, d, true, false, false);
                }
            }
        }

        // A position in a loop, with rounding noise at its ends removed.
        double Clean(double p)
        {
            if (Math.Abs(p - duration) < 1e-9) return duration;
            return Math.Abs(p) < 1e-9 ? 0 : p;
        }

        // One loop's part of a move: raw positions p0 -> p1 in loop k, turned into timeline times
        // (yoyo loops run the timeline backwards; the sequence's ease bends the time).
        bool Move(int k, double p0, double p1, bool forward, bool fresh, bool fire)
        {
            bool flip = loopType == LoopType.Yoyo && k % 2 == 1;
            loopNow = k;
            flipNow = flip;
            double a = Local(p0, flip), b = Local(p1, flip);
            if (Timeline(a, b, forward != flip, fresh, fire)) return true;
            stoppedAt = FullTime(stoppedAt);
            return false;
        }

        // The full time (loops included) of a timeline time in the loop being moved through.
        double FullTime(double local)
        {
            double raw = duration <= 0 ? 0 : Easing.Inverse(ease, local / duration) * duration;
            return loopNow * duration + (flipNow ? duration - raw : raw);
        }

        double Local(double p, bool flip)
        {
            if (duration <= 0) return 0;
            double t = flip ? duration - p : p;
            return ease == Ease.Linear ? t : Easing.Evaluate(ease, (float)(t / duration)) * duration;
        }

        // Moves the timeline from a to b. Forward, events in (a, b] happen in time order (and those
        // at a too when fresh); backwards, events in [b, a) happen in reverse order.
        bool Timeline(double a, double b, bool forward, bool fresh, bool fire)
        {
            Tween root = Root;
            int v = root.version;
            int due = dueFrom;
            dueFrom = -1;
            if (due >= 0 && Math.Abs(a - stopLocal) < 1e-6) a = stopLocal; // resume exactly where it stopped
            int n = items.Count;
            for (int j = 0; j < n; j++)
            {
                int i = forward ? j : n - 1 - j;
                Item item = items[i];
                bool atA = due >= 0 ? i >= due : fresh;
                if (item.callback != null)
                {
                    double t = item.at;
                    bool hit = forward ? (a < t && t <= b) || (atA && t == a) : b <= t && t < a;
                    if (!fire || !hit) continue;
                    if (parent == null) elapsed = FullTime(t); // what Elapsed() reads inside the callback
                    Call(item.callback);
                    if (!root.active || !root.playing || root.version != v)
                    {
                        if (forward) dueFrom = i + 1;
                        stoppedAt = stopLocal = t;
                        return false;
                    }
                    continue;
                }
                Tween tween = item.tween;
                double s = item.at, length = tween.FullDuration, e = s + length;
                bool ok;
                if (forward)
                {
                    if (s > b || e < a || (e == a && !(atA && s == a))) continue;
                    ok = tween.Render(Math.Max(a - s, 0), Math.Min(b - s, length), true, s > a || (s == a && atA), fire);
                }
                else
                {
                    if (s >= a || e < b) continue;
                    ok = tween.Render(Math.Min(a - s, length), Math.Max(b - s, 0), false, false, fire);
                }
                if (!ok)
                {
                    if (forward) dueFrom = i;
                    stoppedAt = stopLocal = s + tween.stoppedAt;
                    return false;
                }
            }
            return true;
        }

        internal override void Rewind()
        {
            dueFrom = -1;
            for (int i = items.Count - 1; i >= 0; i--)
                if (items[i].tween != null) items[i].tween.Rewind();
        }
    }

    internal static class Easing
    {
        internal static float Evaluate(Ease ease, float t)
        {
            const float HalfPi = (float)(Math.PI / 2);
            switch (ease)
            {
                case Ease.InSine: return 1 - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (-2 * t + 2) * (-2 * t + 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (-2 * t + 2) * (-2 * t + 2) * (-2 * t + 2) / 2;
                default: return t;
            }
        }

        // The time at which the eased value reaches y (the eases are monotonic): bisection.
        internal static double Inverse(Ease ease, double y)
        {
            if (ease == Ease.Linear) return y;
            double lo = 0, hi = 1;
            for (int i = 0; i < 40; i++)
            {
                double mid = (lo + hi) / 2;
                if (Evaluate(ease, (float)mid) < y) lo = mid;
                else hi = mid;
            }
            return hi;
        }
    }

    // The live root tweens; nested ones are driven by their sequence.
    internal static class TweenEngine
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenEngine()
        {
            Engine.Tick += Tick;
            Engine.Resetting += Reset;
        }

        internal static void Add(Tween t) { tweens.Add(t); }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        static void Tick()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.playing || t.parent != null) continue;
                try
                {
                    t.Update(Time.deltaTime * t.timeScale);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.KillSilently();
                }
            }
        }

        static void Reset()
        {
            foreach (Tween t in tweens.ToArray()) t.KillSilently();
            tweens.Clear();
        }
    }
}
