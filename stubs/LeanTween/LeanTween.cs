// Stand-in for LeanTween (the tween engine behind the animated portraits): value and move tweens with
// the usual ease names, stepped once a frame on the engine's Tick. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only these ease names exist here; LeanTween's bounce, elastic, spring, punch and shake eases are
/// absent.
/// </summary>
public enum LeanTweenType
{
    notUsed,
    linear,
    easeOutQuad,
    easeInQuad,
    easeInOutQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeInOutQuart,
    easeInQuart,
    easeOutQuart,
    easeInQuint,
    easeOutQuint,
    easeInOutQuint,
    easeInSine,
    easeOutSine,
    easeInOutSine,
    easeInExpo,
    easeOutExpo,
    easeInOutExpo,
    easeInCirc,
    easeOutCirc,
    easeInOutCirc,
    easeInBack,
    easeOutBack,
    easeInOutBack,
}

/// <summary>
/// Unlike LeanTween, whose LTDescr also offers setOnComplete, setDelay and setLoop* methods, the
/// only setters here are setEase and setOnUpdate.
/// </summary>
public class LTDescr
{
    // Old LeanTween API: the caller assigns the completion callback directly.
    public Action onComplete;

    internal GameObject target;
    internal float duration;
    internal float elapsed;
    internal bool started;
    internal bool finished;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action<float> onUpdate;
    internal Action begin;           // runs on the first step (move reads its start position here)
    internal Action<float> apply;    // writes the eased ratio (0..1, exactly 1 on the last step)

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        Engine.Tick += Update;
        Engine.Resetting += tweens.Clear;
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr tween = Add(gameObject, time);
        tween.apply = ratio =>
        {
            float v = ratio >= 1f ? to : from + (to - from) * ratio;
            tween.onUpdate?.Invoke(v);
        };
        return tween;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr tween = Add(gameObject, time);
        Vector3 from = Vector3.zero;
        tween.begin = () => from = gameObject.transform.position;
        tween.apply = ratio =>
        {
            gameObject.transform.position = ratio >= 1f ? to : from + (to - from) * ratio;
        };
        return tween;
    }

    static LTDescr Add(GameObject gameObject, float time)
    {
        var tween = new LTDescr { target = gameObject, duration = time };
        tweens.Add(tween);
        return tween;
    }

    static void Update()
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (tween.finished) continue;
            // A tween whose object is gone stops without a word, and without completing.
            if (tween.target == null)
            {
                Stop(tween);
                continue;
            }
            try
            {
                if (!tween.started)
                {
                    tween.started = true;
                    tween.begin?.Invoke();
                }
                tween.elapsed += Time.deltaTime;
                // A tiny duration (float.Epsilon) gives an infinite ratio: it ends on this step.
                float t = tween.duration <= 0f ? 1f : Mathf.Min(tween.elapsed / tween.duration, 1f);
                bool last = t >= 1f;
                tween.apply(last ? 1f : Ease(tween.ease, t));
                if (last)
                {
                    Stop(tween);
                    tween.onComplete?.Invoke();
                }
            }
            catch (Exception e)
            {
                Stop(tween);
                Debug.LogException(e);
            }
        }
    }

    static void Stop(LTDescr tween)
    {
        tween.finished = true;
        tweens.Remove(tween);
    }

    static float Ease(LeanTweenType type, float t)
    {
        const float back = 1.70158f;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeInCubic: return Power(t, 3);
            case LeanTweenType.easeOutCubic: return 1f - Power(1f - t, 3);
            case LeanTweenType.easeInOutCubic: return InOut(t, 3);
            case LeanTweenType.easeInQuart: return Power(t, 4);
            case LeanTweenType.easeOutQuart: return 1f - Power(1f - t, 4);
            case LeanTweenType.easeInOutQuart: return InOut(t, 4);
            case LeanTweenType.easeInQuint: return Power(t, 5);
            case LeanTweenType.easeOutQuint: return 1f - Power(1f - t, 5);
            case LeanTweenType.easeInOutQuint: return InOut(t, 5);
            case LeanTweenType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
            case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            case LeanTweenType.easeInOutSine: return (1f - (float)Math.Cos(t * Math.PI)) / 2f;
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case LeanTweenType.easeInOutExpo:
                if (t <= 0f || t >= 1f) return t;
                return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
            case LeanTweenType.easeInCirc: return 1f - (float)Math.Sqrt(1 - t * t);
            case LeanTweenType.easeOutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
            case LeanTweenType.easeInOutCirc:
                return t < 0.5f
                    ? (1f - (float)Math.Sqrt(1 - 4 * t * t)) / 2f
                    : ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1f) / 2f;
            case LeanTweenType.easeInBack: return t * t * ((back + 1f) * t - back);
            case LeanTweenType.easeOutBack:
                {
                    float u = t - 1f;
                    return 1f + u * u * ((back + 1f) * u + back);
                }
            case LeanTweenType.easeInOutBack:
                {
                    const float b = back * 1.525f;
                    if (t < 0.5f) return 2f * t * t * ((b + 1f) * 2f * t - b);
                    float u = 2f * t - 2f;
                    return (u * u * ((b + 1f) * u + b) + 2f) / 2f;
                }
            default: return t; // notUsed, linear
        }
    }

    static float Power(float t, int n)
    {
        return (float)Math.Pow(t, n);
    }

    // In for the first half, out for the second, joined at 0.5.
    static float InOut(float t, int n)
    {
        return t < 0.5f ? Power(2f * t, n) / 2f : 1f - Power(2f - 2f * t, n) / 2f;
    }
}
