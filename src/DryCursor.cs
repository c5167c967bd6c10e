/*
 * Replaces the system cursor with three ring images that spin at different speeds and cycle
 * through a colour list. A highlighter can grow around a focused rectangle. Start builds the
 * looping spin sequences and OnDestroy kills them. Focus and Unfocus each kill the previous focus
 * sequence before building a new 0.25 s one, so only one resize runs at a time.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DryCursor : MonoBehaviour
{
    [SerializeField]
    private Image large;

    [SerializeField]
    private Image medium;

    [SerializeField]
    private Image small;

    [SerializeField]
    private RectTransform highlighter;

    [SerializeField]
    private RectTransform corePointer;

    private Sequence rotateLarge;
    private Sequence rotateMedium;
    private Sequence rotateSmall;
    private Sequence focus;

    [SerializeField]
    private List<Color> colors;

    private void OnApplicationFocus(bool hasFocus)
    {
        // Hides the system cursor again whenever the application regains focus.
        if (hasFocus)
        {
            Cursor.visible = false;
        }
    }

    private void Start()
    {
        // Hide system cursor
        Cursor.visible = false;

        // Create tweens
        rotateLarge = DOTween.Sequence().SetAutoKill(false).SetLoops(-1);
        // Auto-kill is off and loops are infinite, so the large ring turns 360 degrees every 2.4
        // s; the medium ring turns the other way in 1.9 s, the small ring in 1.5 s.
        rotateLarge.Insert(0, DOTween.To(()=> large.rectTransform.rotation.eulerAngles.z, x=> large.rectTransform.rotation = Quaternion.Euler(0, 0, x), 360, 2.4f));
        PushColors(rotateLarge, large, 2.4f);

        rotateMedium = DOTween.Sequence().SetAutoKill(false).SetLoops(-1);
        rotateMedium.Insert(0, DOTween.To(()=> medium.rectTransform.rotation.eulerAngles.z, x=> medium.rectTransform.rotation = Quaternion.Euler(0, 0, x), -360, 1.9f));
        PushColors(rotateMedium, medium, 1.9f);

        rotateSmall = DOTween.Sequence().SetAutoKill(false).SetLoops(-1);
        rotateSmall.Insert(0, DOTween.To(()=> small.rectTransform.rotation.eulerAngles.z, x=> small.rectTransform.rotation = Quaternion.Euler(0, 0, x), 360, 1.5f));
        PushColors(rotateSmall, small, 1.5f);

        // Play tweens
        rotateLarge.Play();
        rotateMedium.Play();
        rotateSmall.Play();
    }

    private void OnDestroy()
    {
        rotateLarge.Kill();
        rotateMedium.Kill();
        rotateSmall.Kill();
    }

    public void SetPosition(Vector3 position)
    {
        corePointer.transform.position = position;
    }

    public void Focus(Rect rect)
    {
        // Set the highlighter parent to the cursor's transform
        highlighter.transform.SetParent(transform, true);

        if (focus != null)
        {
            focus.Kill();
        }

        focus = DOTween.Sequence().SetAutoKill(true);

        // Clamps the square highlight size to between 150 and 400; a 100 by 50 rect gives 150, a
        // 600 by 200 rect gives 400.
        float size = Mathf.Min(Mathf.Max(rect.width, rect.height, 150), 400);

        focus.Insert(0, highlighter.DOSizeDelta(new Vector2(size, size), 0.25f));
        focus.Insert(0, highlighter.DOLocalMove(new Vector3(rect.x, rect.y), 0.25f));

        focus.Play();
    }

    public void Unfocus()
    {
        // Set the highlighter parent back to the pointer object
        highlighter.transform.SetParent(corePointer.transform, true);
        if (focus != null)
        {
            focus.Kill();
        }

        focus = DOTween.Sequence().SetAutoKill(true);

        focus.Insert(0, highlighter.DOSizeDelta(new Vector2(80, 80), 0.25f));
        focus.Insert(0, highlighter.DOLocalMove(new Vector3(0, 0), 0.25f));

        focus.Play();
    }

    /// <summary>
    /// Splits the duration evenly across the colours and ends on the first one, so the cycle lines
    /// up with the spin loop. With 4 colours over 2.4 s, the tweens to colours 1, 2, 3 and back to
    /// 0 start at 0, 0.6, 1.2 and 1.8 s.
    /// </summary>
    private void PushColors(Sequence s, Image image, float duration)
    {
        image.color = colors[0];
        float time = 0.0f;
        float delay = duration / colors.Count;

        for (int i = 0; i < colors.Count; ++i)
        {
            if (i == 0)
            {
                continue;
            }
            s.Insert(time, image.DOColor(colors[i], delay));
            time += delay;
        }

        s.Insert(time, image.DOColor(colors[0], delay));
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
