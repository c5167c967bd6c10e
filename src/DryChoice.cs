/*
 * Presents choices as buttons, waits for a click, plays an exit animation and reports the pick to
 * the assigned ChoiceHandler. Execute sets the order: CreateAnimations builds labels and the show
 * sequence, Show plays it, a per-frame loop waits for ChoiceSelected to set selected, then Hide
 * plays the sequence built at click time and destroys the labels. A static list tracks every
 * enabled menu, while Instance keeps the first one awakened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
[ExecuteInEditMode]
public class DryChoice : MonoBehaviour, IChoiceHandler
{
    [SerializeField]
    private ChoiceHandler handler;

    public ChoiceHandler Handler { get { return handler; } set { handler = value; } }

    [SerializeField]
    private GameObject choiceLabelPrefab;

    [SerializeField]
    protected List<RectTransform> toAnimate;

    private Choice selected;
    protected CanvasGroup canvasGroup;
    protected Sequence show;
    protected Sequence hide;

    public float Offset { get { return offset; } set { offset = value; } }

    [SerializeField]
    private float offset = 200f;

    public float TweenDuration { get { return tweenDuration; } set { tweenDuration = value; } }

    [SerializeField]
    private float tweenDuration = 0.5f;

    #region Singleton

    /// <summary>
    /// Keeps track of all of the currently enabled DryChoice menus
    /// </summary>
    private static List<DryChoice> activeDryChoiceMenus = new List<DryChoice>();

    private static DryChoice instance;
    public static DryChoice Instance
    {
        get
        {
            return instance;
        }
    }

    public static List<DryChoice> ActiveDryChoiceMenus { get { return activeDryChoiceMenus; } }

    protected virtual void OnEnable()
    {
        // The Contains check keeps a menu from being listed twice if it is enabled again.
        if (!activeDryChoiceMenus.Contains(this))
        {
            activeDryChoiceMenus.Add(this);
        }
    }

    protected virtual void OnDisable()
    
    {
        activeDryChoiceMenus.Remove(this);
    }

    public virtual void Awake()
    {
        if (Instance == null)
        {
            instance = this;
        }

        // The menu starts invisible and unclickable; only the show sequence turns raycasts and
        // interactivity back on.
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0.0f;
    }

    #endregion

    /// <summary>
    /// Each label is placed by index around the container's centre. For example, with 3 choices,
    /// label height 60, scale 1 and spacing 40, the step is 100, so the labels sit at y = -150, -50
    /// and 50.
    /// </summary>
    protected void CreateAnimations(List<Choice> choices)
    {
        float delay = 0.5f;
        show = DOTween.Sequence().SetAutoKill(true);

        var animationIndex = 0;
        foreach (var choice in choices)
        {
            GameObject labelObject = Instantiate(choiceLabelPrefab, transform, false);
            RectTransform rect = labelObject.GetComponent<RectTransform>();
            labelObject.GetComponentInChildren<Text>().text = choice.ChoiceName;

            // Hook up button.
            Button button = labelObject.GetComponent<Button>();
            float spacing = 40;
            labelObject.transform.localPosition = new Vector3(0, -choices.Count / 2.0f * (rect.rect.height * rect.localScale.y + spacing) + animationIndex * (rect.rect.height * rect.localScale.y + spacing));

            // The delegate captures this label's rect and choice, so the click tells
            // ChoiceSelected which label to keep.
            button.onClick.AddListener(delegate { ChoiceSelected(rect, choice); });
            toAnimate.Add(rect);
            ++animationIndex;
        }

        // As the first step, this runs at time 0, so clicks are caught while the menu fades in.
        // Interactable waits for the final callback, so buttons cannot fire mid-animation.
        show.AppendCallback(() => canvasGroup.blocksRaycasts = true);

        foreach (var rect in toAnimate)
        {
            var rectCanvasGroup = rect.GetComponent<CanvasGroup>();
            // Zero-length tweens at time 0 snap each label left by offset and make it transparent.
            // From 0.5 s each slides back and fades in over 1 s, every label starting 0.05 s after
            // the one before.
            show.Insert(0.0f, rect.DOLocalMoveX(rect.localPosition.x - this.offset, 0.0f));
            show.Insert(0.0f, rectCanvasGroup.DOFade(0.0f, 0.0f));
            show.Insert(delay, rect.DOLocalMoveX(rect.localPosition.x, 1.0f));
            show.Insert(delay, rectCanvasGroup.DOFade(1.0f, 1.0f));
            delay += 0.05f;
        }

        show.Insert(0.0f, canvasGroup.DOFade(1.0f, tweenDuration));

        show.AppendCallback(() => canvasGroup.interactable = true);
    }

    /// <summary>
    /// Builds the exit sequence and sets selected, which ends the wait loop in Execute;
    /// interactable is dropped at once so a second click cannot replace the pick.
    /// </summary>
    private void ChoiceSelected(RectTransform rect, Choice choice)
    {
        hide = DOTween.Sequence().SetEase(Ease.InQuad).SetAutoKill(true);
        canvasGroup.interactable = false;
        selected = choice;

        foreach (var other in toAnimate)
        {
            if (other != rect)
            {
                var otherCanvasGroup = other.GetComponent<CanvasGroup>();
                hide.Insert(0.0f, other.DOLocalMoveX(other.localPosition.x - this.offset, 0.4f));
                hide.Insert(0.0f, otherCanvasGroup.DOFade(0.0f, 0.4f));
            }
        }

        var myCanvasGroup = rect.GetComponent<CanvasGroup>();
        // The kept label moves to the centre in 0.4 s and pauses 0.5 s. It then doubles in size
        // over 1.5 s, fading over the last 1.2 s of that, for about 2.4 s in all.
        hide.Insert(0.0f, DOTween.Sequence().Append(rect.DOLocalMove(new Vector3(0, 0), 0.4f)).AppendInterval(0.5f).Append(DOTween.Sequence().Append(rect.DOScale(2.0f, 1.5f).SetEase(Ease.InCubic)).Insert(0.3f, myCanvasGroup.DOFade(0.0f, 1.2f))));

        // Appended, so the whole menu fades only after the longest inserted tween has finished.
        hide.Append(canvasGroup.DOFade(0.0f, tweenDuration));
        hide.AppendCallback(() => canvasGroup.blocksRaycasts = false);
    }

    public virtual IEnumerator Execute(List<Choice> choices, Action onComplete = null)
    {
        CreateAnimations(choices);
        selected = null;
        yield return StartCoroutine(Show());
        // Polls once per frame until a label click sets selected.
        while (selected == null)
        {
            yield return null;
        }
        yield return StartCoroutine(Hide());
        // The handler hears of the pick only after Hide has finished and the labels are destroyed.
        OnChoiceSelected(selected);

        if (onComplete != null)
        {
            onComplete();
        }
    }

    public virtual IEnumerator Show(Action onComplete = null)
    {
        show.Restart(true);
        yield return show.WaitForCompletion();
        if (onComplete != null)
        {
            onComplete();
        }
    }

    public virtual IEnumerator Hide(Action onComplete = null)
    {
        // Expects hide to have been built by ChoiceSelected; Execute ensures this by waiting for a
        // selection first.
        hide.Restart(true);
        yield return hide.WaitForCompletion();
        foreach (var rect in toAnimate)
        {
            Destroy(rect.gameObject);
        }
        toAnimate.Clear();

        if (onComplete != null)
        {
            onComplete();
        }
    }

    #region IChoiceHandler implementation
    
    public void OnChoiceSelected(Choice choice)
    {
        handler.OnChoiceSelected(this, choice);
    }
    #endregion
}
