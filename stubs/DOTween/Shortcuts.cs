// Stand-in for DOTween's shortcut extensions (ShortcutExtensions, DOTweenModuleUI, DOTweenModuleAudio):
// each makes a tweener of one property of a transform, camera, canvas group, graphic or audio source.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(Snap(x, snapping), p.y, p.z);
            }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, Snap(y, snapping), p.z);
            }, endValue, duration);
        }

        // LocalAxisAdd: the given angles are added to the rotation the tween starts from (360 is a
        // whole turn). Otherwise each angle turns the short way to the end value.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                Quaternion from = Quaternion.identity;
                return V3(target, () => { from = target.localRotation; return Vector3.zero; },
                    v => target.localRotation = from * Quaternion.Euler(v.x, v.y, v.z), endValue, duration);
            }
            // FastBeyond360 and WorldAxisAdd also take this short-way path in this stub, unlike
            // DOTween, where FastBeyond360 can turn past 360 degrees and WorldAxisAdd adds the
            // angles about world axes.
            return V3(target, () => target.localRotation.eulerAngles, v => target.localRotation = Quaternion.Euler(v.x, v.y, v.z),
                endValue, duration, (a, e) => new Vector3(a.x + Turn(e.x - a.x), a.y + Turn(e.y - a.y), a.z + Turn(e.z - a.z)));
        }

        // An angle difference brought into -180..180.
        static float Turn(float degrees)
        {
            float d = degrees % 360f;
            if (d > 180f) d -= 360f;
            else if (d < -180f) d += 360f;
            return d;
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return Float(target, () => target.orthographicSize, x => target.orthographicSize = x, endValue, duration);
        }

        internal static Tweener Float(UnityEngine.Object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(target, getter, setter, endValue, duration, Lerp.Float, (a, b) => a + b);
        }

        internal static Tweener V3(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration,
            Func<Vector3, Vector3, Vector3> settle = null)
        {
            return new ValueTweener<Vector3>(target, getter, setter, endValue, duration, Lerp.Vector3, (a, b) => a + b, settle);
        }

        static float Snap(float x, bool snapping) { return snapping ? (float)Math.Round(x) : x; }

        static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v; }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.alpha, x => target.alpha = x, endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.color.a, x =>
            {
                Color c = target.color;
                c.a = x;
                target.color = c;
            }, endValue, duration);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return GraphicColor(target, endValue, duration);
        }

        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            return GraphicColor(target, endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<Vector2>(target, () => target.sizeDelta, v => target.sizeDelta = snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v,
                endValue, duration, Lerp.Vector2, (a, b) => a + b);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.Float(target, () => target.anchoredPosition.x,
                x => target.anchoredPosition = new Vector2(snapping ? (float)Math.Round(x) : x, target.anchoredPosition.y), endValue, duration);
        }

        static Tweener GraphicColor(Graphic target, Color endValue, float duration)
        {
            return new ValueTweener<Color>(target, () => target.color, c => target.color = c, endValue, duration, Lerp.Color,
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));
        }
    }

    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.volume, x => target.volume = x, endValue, duration);
        }
    }

    // Unclamped linear blends (the eases stay within 0..1 anyway).
    internal static class Lerp
    {
        internal static float Float(float a, float b, float t) { return a + (b - a) * t; }

        internal static Vector2 Vector2(Vector2 a, Vector2 b, float t) { return new Vector2(Float(a.x, b.x, t), Float(a.y, b.y, t)); }

        internal static Vector3 Vector3(Vector3 a, Vector3 b, float t) { return new Vector3(Float(a.x, b.x, t), Float(a.y, b.y, t), Float(a.z, b.z, t)); }

        internal static Color Color(Color a, Color b, float t) { return new Color(Float(a.r, b.r, t), Float(a.g, b.g, t), Float(a.b, b.b, t), Float(a.a, b.a, t)); }
    }
}
