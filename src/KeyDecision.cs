/*
 * Presents a timed choice panel. Execute spawns one button label per choice and plays a staggered
 * slide-in of those labels and of the inspector-assigned toAnimate elements, then waits until a
 * button click sets chosen. While it waits, the labels drift on endless idle tweens, and the
 * heartBeat sequence pulses the camera's orthographic size with a sound. Hide ramps the idle
 * tweens down, plays the sequence that ChoiceSelected built, destroys the labels and returns the
 * chosen Fungus block through the callback. CreateAnimations must run before Show, and
 * ChoiceSelected before Hide, because each builds the sequence that the later coroutine restarts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The panel's CanvasGroup controls visibility, clicks and raycasts for all children, and Start
/// also expects a Canvas on the same object.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class KeyDecision : MonoBehaviour
{
    [SerializeField] private AudioClip heartBeatSound;
    /// <summary>
    /// Как далеко будут убегать кнопки.
    /// </summary>
    [SerializeField] private float offset = 200;
    public float Offset { get { return offset; } set { offset = value; } }
    /// <summary>
    /// Префаб кнопки.
    /// </summary>
    [SerializeField] private GameObject choiceLabelPrefab;
    /// <summary>
    /// Длительность растворения/появления окрашенной белым области.
    /// </summary>
    [SerializeField] private float tweenDuration = 0.5f;
    public float TweenDuration { get { return tweenDuration; } set { tweenDuration = value; } }

    /// <summary>
    /// Built once in Start with auto-kill off, so the end of the show sequence can Restart it for
    /// each decision.
    /// </summary>
    private Sequence heartBeat;
    private List<Sequence> labelAnimations;

    /// <summary>
    /// Inspector entries come first. CreateAnimations appends each new label, and Hide removes
    /// exactly those trailing labels.
    /// </summary>
    [SerializeField] protected List<RectTransform> toAnimate;

    #region Singleton
    private static KeyDecision instance;
    public static KeyDecision Instance { get { return instance; } }
    #endregion

    // Блок, выбранный игроком.
    private Fungus.Block selected;
    // Set once the player picks a choice, whether or not the choice has a block.
    private bool chosen;

    protected CanvasGroup canvasGroup;

    protected Sequence show;
    protected Sequence hide;

    public virtual void Awake()
    {
        // The first instance wins; later ones keep running but are not reachable through Instance.
        if (Instance == null)
            instance = this;

        canvasGroup = GetComponent<CanvasGroup>();
        // The panel starts hidden and inert, so nothing is clickable until show enables raycasts
        // and, at its end, interaction.
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0;

        labelAnimations = new List<Sequence>();
    }

    private void Start()
    {
        Camera camera = DryCamera.Instance.GetComponent<Camera>();
        GetComponent<Canvas>().worldCamera = camera;
 
        // One cycle plays the sound, waits 0.1 s, zooms in by 30 units and back over 0.4 s (two
        // yoyo loops of 0.2 s), runs a check and rests 0.42 s. That is about 0.92 s, repeated
        // forever.
        heartBeat = DOTween.Sequence();
        heartBeat.SetAutoKill(false);
        heartBeat.AppendCallback(() => DryAudio.Instance.PlaySound(heartBeatSound, 1));
        heartBeat.AppendInterval(0.1f);
        heartBeat.Append(
            camera.DOOrthoSize(camera.orthographicSize - 30, 0.2f)
            .SetLoops(2, LoopType.Yoyo));
        heartBeat.AppendCallback(() =>
        {
            // This is checked only after the zoom has returned, so a choice stops the pulse with
            // the camera back at its original size.
            if (chosen)
                heartBeat.Pause();
        });
        heartBeat.AppendInterval(0.42f);
        heartBeat.SetLoops(-1);
    }

    protected void CreateAnimations(List<KeyChoice.ChoiceBlock> choices)
    {
        // The list is cleared here and not in Hide, so Hide can still use its count to find the
        // labels to destroy.
        labelAnimations.Clear();

        show = DOTween.Sequence();
        show.SetAutoKill(true);
        int i = 0;
        foreach (var cb in choices)
        {
            GameObject choiceObj = Instantiate(choiceLabelPrefab, transform, false);
            RectTransform rect = choiceObj.GetComponent<RectTransform>();

            Text text = choiceObj.GetComponent<Text>();
            text.text = cb.decision.DecisionName;

            Button button = choiceObj.GetComponent<Button>();

            float spacing = 48;
            // Labels are stacked around the centre. With 3 choices, a label 40 high at scale 1 and
            // spacing 48, y starts at -1.5 * 88 = -132, then -44 and 44. The step between labels
            // uses a fixed 40, not the measured height.
            choiceObj.transform.localPosition = new Vector3(0, -choices.Count / 2f * (rect.rect.height * rect.localScale.x + spacing) + i * (40 + spacing));

            // rect and cb are fresh on each iteration, so each button reports its own choice.
            button.onClick.AddListener(() => ChoiceSelected(rect, cb));

            // The duration d is random per label so the idle drifts fall out of step. The X track
            // runs 4d + 4d and the Y track runs 2d + 2d twice, so both last 8d (4 to 6.4 s) before
            // the sequence repeats.
            float tweenerDuration = Random.Range(0.5f, 0.8f);
            Sequence anim = DOTween.Sequence();
            // Targets are absolute values taken from the position just set, so the label sways ±10
            // around its slot.
            anim.Insert(0,
                DOTween.Sequence().Append(rect.DOLocalMoveX(rect.localPosition.x - 10,
                tweenerDuration * 2).SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo)).
                Append(rect.DOLocalMoveX(rect.localPosition.x + 10,
                tweenerDuration * 2).SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo))
                );
            anim.Insert(0,
                DOTween.Sequence().Append(rect.DOLocalMoveY(rect.localPosition.y - 10,
                tweenerDuration).SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo)).
                Append(rect.DOLocalMoveY(rect.localPosition.y + 10,
                tweenerDuration).SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo))
                .SetLoops(2));
            anim.SetLoops(-1);
            labelAnimations.Add(anim);

            toAnimate.Add(rect);
            i++;
        }

        // This is appended while show is still empty, so raycasts turn on at time 0, before the
        // slide-in.
        show.AppendCallback(() => canvasGroup.blocksRaycasts = true);

        float delay = 0.5f;

        foreach (RectTransform item in toAnimate)
        {
            CanvasGroup itemCanvasGroup = item.GetComponent<CanvasGroup>();

            // Zero-length tweens at time 0 snap each element offset units left and make it
            // invisible. The tweens at delay then return it to the x read here.
            show.Insert(0, item.DOLocalMoveX(item.localPosition.x - offset, 0f));
            show.Insert(0, itemCanvasGroup.DOFade(0, 0));

            show.Insert(delay, item.DOLocalMoveX(item.localPosition.x, 1f));
            show.Insert(delay, itemCanvasGroup.DOFade(1f, 1f));

            // Starts are staggered by 0.05 s: four elements begin at 0.5, 0.55, 0.6 and 0.65 s,
            // and each finishes 1 s later.
            delay += 0.05f;
        }

        show.Insert(0, canvasGroup.DOFade(1f, tweenDuration));
        // Runs after the last slide-in. The idle tweens restart frozen at timeScale 0 so Show can
        // ease them in.
        show.AppendCallback(() =>
        {
            canvasGroup.interactable = true;
            foreach (var a in labelAnimations)
            {
                a.timeScale = 0;
                a.Restart();
            }
            heartBeat.Restart();
        });
    }

    /// <summary>
    /// Called from a button click; setting chosen ends the wait loop in Execute.
    /// </summary>
    private void ChoiceSelected(RectTransform rect, KeyChoice.ChoiceBlock block)
    {
        hide = DOTween.Sequence().SetEase(Ease.InQuad);
        hide.SetAutoKill(true);

        // Interaction is disabled first so a second click cannot run this method again while hide
        // plays.
        canvasGroup.interactable = false;
        block.decision.Made = true;
        selected = block.block;
        chosen = true;

        // Every element except the chosen one slides offset units left and fades out over 0.4 s.
        foreach (var item in toAnimate)
        {
            if (item != rect)
            {
                CanvasGroup itemCanvasGroup = item.GetComponent<CanvasGroup>();
                hide.Insert(0, item.DOLocalMoveX(item.localPosition.x - offset, 0.4f));
                hide.Insert(0, itemCanvasGroup.DOFade(0, 0.4f));
            }
        }

        CanvasGroup choiceCanvasGroup = rect.GetComponent<CanvasGroup>();
        // The chosen label takes 0.4 s to reach the centre, pauses 0.5 s, then grows to double
        // size over 1.5 s with a fade starting 0.3 s in, so both end at 2.4 s.
        hide.Insert(0,
            DOTween.Sequence().Append(rect.DOLocalMove(new Vector3(0, 0), 0.4f)).
            AppendInterval(0.5f).
                Append(DOTween.Sequence().
                    Append(
                        rect.DOScale(2f, 1.5f)
                        .SetEase(Ease.InCubic)
                    )
                    .Insert(0.3f, choiceCanvasGroup.DOFade(0, 1.2f))
                    )
                );

        // Appended, so the whole panel fades only after the 2.4 s label exit.
        hide.Append(canvasGroup.DOFade(0, tweenDuration));
        hide.AppendCallback(() => canvasGroup.blocksRaycasts = false);
    }

    public virtual IEnumerator Execute(List<KeyChoice.ChoiceBlock> choices, System.Action<Fungus.Block> onComplete = null)
    {
        // selected and chosen are reset after the labels are built and before Show, so a choice
        // from an earlier run cannot skip the wait.
        CreateAnimations(choices);

        selected = null;
        chosen = false;

        yield return StartCoroutine(Show());
        while (!chosen)
        {
            yield return null;
        }

        yield return StartCoroutine(Hide(onComplete));
    }

    /// <summary>
    /// Появление панели с выбором.
    /// </summary>
    public virtual IEnumerator Show(System.Action onComplete = null)
    {
        // One-second pause before the panel starts to appear.
        yield return new WaitForSeconds(1);
        show.Restart();
        yield return show.WaitForCompletion();
        // Reads labelAnimations[0], so choices must hold at least one entry. At 3 per second, the
        // idle tweens reach full speed in about 0.33 s.
        while (labelAnimations[0].timeScale < 1)
        {
            foreach (Sequence a in labelAnimations)
            {
                a.timeScale = Mathf.Min(1, a.timeScale + Time.deltaTime * 3);
            }
            yield return null;
        }
        // Отобразились.
        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Исчезновение панели с выбором.
    /// </summary>
    public virtual IEnumerator Hide(System.Action<Fungus.Block> onComplete = null)
    {
        // Mirrors Show: the idle tweens slow to zero over about 0.33 s before they are killed, so
        // the drift eases out instead of stopping at full speed.
        while (labelAnimations[0].timeScale > 0)
        {
            foreach (Sequence a in labelAnimations)
            {
                a.timeScale = Mathf.Max(0, a.timeScale - Time.deltaTime * 3);
            }
            yield return null;
        }

        foreach (Sequence a in labelAnimations)
        {
            a.Kill();
        }

        // hide was built by ChoiceSelected, so that method must have run before this point.
        hide.Restart();
        yield return hide.WaitForCompletion();

        // Уничтожить все кнопки: the labels, the last entries of toAnimate. The inspector's
        // entries stay, moved back to where the next show slides them to.
        int first = toAnimate.Count - labelAnimations.Count;
        foreach (var item in toAnimate.GetRange(first, labelAnimations.Count))
        {
            Destroy(item.gameObject);
        }
        toAnimate.RemoveRange(first, labelAnimations.Count);
        foreach (var item in toAnimate)
        {
            item.localPosition += new Vector3(offset, 0);
        }

        // Исчезнули.
        if (onComplete != null)
            onComplete(selected);
    }
}
