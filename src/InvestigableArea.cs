/*
 * Hover highlight that fades in and pulses its hover image with a looping scale-and-rotate tween,
 * and reports its screen rectangle to the shared cursor when selected.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InvestigableArea : MonoBehaviour {
    [SerializeField]
    private Image hover;

    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private float fadeDuration = 0.2f;

    [SerializeField]
    private float animationDuration = 0.4f;

    private Sequence fade;
    private Sequence animate;
    private CanvasScaler scaler;

    private void Awake() {
        canvasGroup.alpha = 0;

        // A loop count of -1 makes the yoyo repeat without end, scaling to 0.8 and rotating to 45
        // degrees and back; it starts paused and fade's callbacks pause and resume it.
        animate = DOTween.Sequence();
        animate.Append(DOTween.Sequence().Insert(0, hover.transform.DOScale(0.8f, animationDuration)).Insert(0, hover.transform.DOLocalRotate(new Vector3(0, 0, 45), animationDuration)));
        animate.SetLoops(-1, LoopType.Yoyo);
        animate.Pause();

        fade = DOTween.Sequence();
        // Not auto-killed, so it can be replayed; the tiny interval places the two callbacks at
        // different times.
        fade.SetAutoKill(false);
        fade.AppendCallback(() => {
            animate.Pause();
            hover.enabled = false;
        });
        fade.AppendInterval(0.001f);

        fade.AppendCallback(() => {
            animate.Play();
            hover.enabled = true;
        });

        fade.Insert(0, canvasGroup.DOFade(1f, fadeDuration));
    }

    private void OnDestroy() {
        fade.Kill();
        animate.Kill();
    }

    public void SetScaler(CanvasScaler scaler) {
        this.scaler = scaler;
    }

    public void OnDeselect(BaseEventData eventData) {
        DryStatic.Instance.Cursor.Unfocus();
    }

    public void OnSelect(BaseEventData eventData) {
        var rect = GetComponent<RectTransform>();
        // The scale is the screen width over the scaler's reference width, for example 1920 / 1280
        // = 1.5, so a position of 600 becomes 400 while the size is passed unscaled; SetScaler
        // must run first.
        var scale = Screen.width / scaler.referenceResolution.x;

        DryStatic.Instance.Cursor.Focus(new Rect(rect.position.x / scale, rect.position.y / scale, rect.sizeDelta.x, rect.sizeDelta.y));
    }
}
