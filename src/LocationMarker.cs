/*
 * Animates a map location marker. Three rings bob up and down in a staggered ripple, and a pointer
 * icon fades in while sliding down on hover. Start builds the outer ring's looping sequence, whose
 * callbacks restart the two inner rings 0.3 s and 0.6 s into each loop. Hover is ignored while
 * SetCurrent(true) is showing currentMarker.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class LocationMarker : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image circle1, circle2, circle3, marker, currentMarker;

    #region Tweening

    /// <summary>
    /// While this is true, pointer enter and exit leave the fade sequence untouched.
    /// </summary>
    private bool current = false;
    public void SetCurrent(bool current)
    {
        this.current = current;
        currentMarker.gameObject.SetActive(current);
    }

    private Sequence fade, seq1, seq2, seq3;

    private void Start()
    {
        seq3 = DOTween.Sequence();
        seq3.SetAutoKill(true);
        // Each ring starts at the top of its range (10, 7, 3), matching its tween's return target,
        // so one cycle is 0.9 s down and 0.9 s up.
        circle3.rectTransform.localPosition = new Vector3(0, 10, 0);
        circle2.rectTransform.localPosition = new Vector3(0, 7, 0);
        circle1.rectTransform.localPosition = new Vector3(0, 3, 0);
        seq3.Insert(0,
            DOTween.Sequence().Append(circle3.rectTransform.DOLocalMoveY(-10, 0.9f)
            .SetEase(Ease.InOutQuad)).
            Append(circle3.rectTransform.DOLocalMoveY(10, 0.9f)
            .SetEase(Ease.InOutQuad))

            );
        // Offset 0.3 s behind the outer ring gives a ripple effect. Because seq3 loops, this
        // callback runs again on every loop, and the ring's previous sequence is killed first.
        seq3.InsertCallback(0.3f, () =>
        {
            if (seq2 != null)
                seq2.Kill();
            seq2 = DOTween.Sequence();
            seq2.SetAutoKill(true);
            seq2.Insert(0,
        DOTween.Sequence().Append(circle2.rectTransform.DOLocalMoveY(-7, 0.9f)
        .SetEase(Ease.InOutQuad)).
        Append(circle2.rectTransform.DOLocalMoveY(7, 0.9f)
        .SetEase(Ease.InOutQuad))

        );
            seq2.SetLoops(-1);
            seq2.Play();
        });
        seq3.InsertCallback(0.6f, () =>
        {
            if (seq1 != null)
                seq1.Kill();
            seq1 = DOTween.Sequence();
            seq1.SetAutoKill(true);
            seq1.Insert(0,
                        DOTween.Sequence().Append(circle1.rectTransform.DOLocalMoveY(-3, 0.9f)
                        .SetEase(Ease.InOutQuad)).
                        Append(circle1.rectTransform.DOLocalMoveY(3, 0.9f)
                        .SetEase(Ease.InOutQuad))

                    );
            seq1.SetLoops(-1);
            seq1.Play();
        });

        seq3.SetLoops(-1);
        seq3.Play();

        // The marker starts invisible and 12 units above its shown position; fade takes it to
        // alpha 1 and y 32 over 0.3 s.
        marker.color = new Color(marker.color.r, marker.color.g, marker.color.b, 0);
        marker.transform.localPosition = new Vector3(0, 44, 0);
        fade = DOTween.Sequence();
        // Kept alive so hover can replay it forward and backward any number of times.
        fade.SetAutoKill(false);
        fade.Insert(0, marker.DOFade(1f, 0.3f));
        fade.Insert(0, marker.transform.DOLocalMoveY(32f, 0.3f));
        // Played backward from its start, the marker stays hidden and the sequence is ready to be
        // flipped by the pointer handlers.
        fade.PlayBackwards();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!current)
            fade.PlayForward();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!current)
            fade.PlayBackwards();
    }
    #endregion
}
