// Stand-in for DOTween's entry points and extension methods (DOTween.Sequence/To, TweenExtensions for
// playing and waiting, TweenSettingsExtensions for building): thin calls into the engine in Tween.cs.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(null, () => getter(), x => setter(x), endValue, duration, Lerp.Float, (a, b) => a + b);
        }
    }

    public static class TweenExtensions
    {
        // Resumes when the tween completes or is killed (at once if it already has).
        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            int completions = t.completions;
            bool already = t.completed || !t.active;
            return new WaitCondition(() => already || !t.active || t.completions > completions);
        }

        public static YieldInstruction WaitForKill(this Tween t)
        {
            return new WaitCondition(() => !t.active);
        }

        // includeDelay and changeDelayTo have no effect: the project sets no delays.
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            t.Restart();
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t.Play(null);
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t.active) t.playing = false;
            return t;
        }

        // Like DOTween, a null tween is ignored.
        public static void PlayForward(this Tween t)
        {
            if (t != null) t.Play(true);
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t != null) t.Play(false);
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            // A null tween throws here, and a tween inside a sequence is killed without being
            // completed; DOTween instead logs a warning and returns for a null or nested tween.
            if (!t.active) return;
            if (complete && t.parent == null)
            {
                double end = t.loops < 0 ? (t.LoopAt(t.elapsed) + 1) * t.duration : t.FullDuration;
                t.fullPosition = (float)end;
                if (t.active && t.loops >= 0) t.Complete();
            }
            t.Kill();
        }

        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            return (float)(includeLoops ? t.elapsed : t.PositionInLoop);
        }

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            return (float)(includeLoops ? t.FullDuration : t.duration);
        }

        public static bool IsActive(this Tween t)
        {
            // A null tween throws here, whereas DOTween's IsActive returns false for null.
            return t.active;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.duration, t, null);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Add(atPosition, t, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(s.duration, null, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s.Add(atPosition, null, callback);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.Extend(interval);
            return s;
        }

        public static T SetAutoKill<T>(this T t) where T : Tween
        {
            t.autoKill = true;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return t.SetLoops(loops, LoopType.Restart);
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t.parent != null) return t; // a nested tween is locked
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.relative = true;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            t.relative = isRelative;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }
    }
}
