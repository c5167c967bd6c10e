/*
 * Drives a fade-and-slide overlay that first asks whether tutorials should be enabled and later
 * shows single tutorial messages. Awake builds four reusable DOTween sequences once, and the
 * coroutines ExecuteActivation and ExecuteTutorial replay them and wait for them to finish.
 * ExecuteActivation polls a state field that the yes and no button handlers set, and it stores the
 * answer in tutorialsActive. ExecuteTutorial waits for a submit press or a left click. The
 * ILocalizable members let the Fungus localization read and replace the activation prompt under a
 * fixed string id.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Fungus;

/// <summary>
/// Awake, OnEnable and OnDisable also run in edit mode, so the registry and the hidden starting
/// alphas apply outside play mode as well.
/// </summary>
[ExecuteInEditMode]
public class DryTutorials : MonoBehaviour, ILocalizable
{
    /// <summary>
    /// Wait holds while the prompt is shown, and Selected ends the polling loop in
    /// ExecuteActivation.
    /// </summary>
    public enum TutorialsActivationState { Wait, Selected }

    [Header("Settings")]
    [SerializeField]
    private float tweenDuration = 0.6f;
    [SerializeField]
    private float offset = 200f;

    [Space]
    [SerializeField]
    private bool tutorialsActive;

    [Header("Objects")]
    [SerializeField]
    private CanvasGroup container;
    [SerializeField]
    private RectTransform activationText;
    [SerializeField]
    private RectTransform tutorialText;
    [SerializeField]
    private RectTransform yesButton;
    [SerializeField]
    private RectTransform noButton;

    /// <summary>
    /// Holds every enabled instance, and the Contains check keeps a component from being added
    /// twice when it is re-enabled.
    /// </summary>
    private static List<DryTutorials> activeTutorialsMenus = new List<DryTutorials>();
    public bool TutorialsActive { get { return tutorialsActive; } set { tutorialsActive = value; } }
    /// <summary>
    /// Set by the first instance whose Awake runs, so later instances never replace it, and
    /// disabling it does not clear it.
    /// </summary>
    private static DryTutorials instance;
    public static DryTutorials Instance { get { return instance; } }
    public static List<DryTutorials> ActiveTutorialsMenus { get { return activeTutorialsMenus; } }

    private TutorialsActivationState state;
    private Sequence showActivation;
    private Sequence hideActivation;
    private Sequence showTutorial;
    private Sequence hideTutorial;

    protected virtual void OnEnable()
    {
        if (!activeTutorialsMenus.Contains(this))
            activeTutorialsMenus.Add(this);
    }

    protected virtual void OnDisable()
    {
        activeTutorialsMenus.Remove(this);
    }

    private void Awake()
    {
        if (instance == null)
            instance = this;

        // The overlay starts invisible and lets clicks pass through until a show sequence turns
        // raycast blocking on.
        container.alpha = 0f;
        container.blocksRaycasts = false;
        container.interactable = false;

        showActivation = DOTween.Sequence();
        // Without this the sequence would be destroyed when it completes, and the later Restart
        // calls would have nothing to replay.
        showActivation.SetAutoKill(false);

        var tutorialCG = tutorialText.GetComponent<CanvasGroup>();
        var activationCG = activationText.GetComponent<CanvasGroup>();
        var yesCG = yesButton.GetComponent<CanvasGroup>();
        var noCG = noButton.GetComponent<CanvasGroup>();

        tutorialCG.alpha = 0f;
        activationCG.alpha = 0f;
        yesCG.alpha = 0f;
        noCG.alpha = 0f;

        showActivation.AppendCallback(() => { container.blocksRaycasts = true; });
        // These zero-duration tweens snap each element to transparent and shift it right by offset
        // at the start of every replay, so it slides from x + offset back to the x it had in Awake
        // (for example from 200 to 0 when x is 0 and offset is 200).
        showActivation.Append(activationCG.DOFade(0f, 0f));
        showActivation.Append(yesCG.DOFade(0f, 0f));
        showActivation.Append(noCG.DOFade(0f, 0f));
        showActivation.Append(activationText.DOLocalMoveX(activationText.localPosition.x + offset, 0f));
        showActivation.Append(yesButton.DOLocalMoveX(yesButton.localPosition.x + offset, 0f));
        showActivation.Append(noButton.DOLocalMoveX(noButton.localPosition.x + offset, 0f));
        // Insert places tweens at absolute times, so the container fade runs alongside the
        // staggered entries at 0.1, 0.3 and 0.5 seconds, and with the default 0.6 second duration
        // the no button arrives at 1.1 seconds.
        showActivation.Insert(0f, container.DOFade(1f, tweenDuration));
        float time = 0.1f;
        showActivation.Insert(time, activationCG.DOFade(1f, tweenDuration));
        showActivation.Insert(time, activationText.DOLocalMoveX(activationText.localPosition.x, tweenDuration));
        time += 0.2f;
        showActivation.Insert(time, yesCG.DOFade(1f, tweenDuration));
        showActivation.Insert(time, yesButton.DOLocalMoveX(yesButton.localPosition.x, tweenDuration));
        time += 0.2f;
        showActivation.Insert(time, noCG.DOFade(1f, tweenDuration));
        showActivation.Insert(time, noButton.DOLocalMoveX(noButton.localPosition.x, tweenDuration));
        // Appended after the last tween, so the buttons only accept input once every element has
        // finished moving.
        showActivation.AppendCallback(() => { container.interactable = true; });

        hideActivation = DOTween.Sequence();
        hideActivation.SetAutoKill(false);

        hideActivation.AppendCallback(() => { container.interactable = false; });
        // Elements leave in reverse order (no, yes, then the prompt), 0.2 seconds apart, and the
        // container fades last, from 0.6001 seconds.
        time = 0.0001f;
        hideActivation.Insert(time, noCG.DOFade(0f, tweenDuration));
        hideActivation.Insert(time, noButton.DOLocalMoveX(noButton.localPosition.x + offset, tweenDuration));
        time += 0.2f;
        hideActivation.Insert(time, yesCG.DOFade(0f, tweenDuration));
        hideActivation.Insert(time, yesButton.DOLocalMoveX(yesButton.localPosition.x + offset, tweenDuration));
        time += 0.2f;
        hideActivation.Insert(time, activationCG.DOFade(0f, tweenDuration));
        hideActivation.Insert(time, activationText.DOLocalMoveX(activationText.localPosition.x + offset, tweenDuration));
        time += 0.2f;
        hideActivation.Insert(time, container.DOFade(0f, tweenDuration));
        hideActivation.AppendCallback(() => { container.blocksRaycasts = false; });

        showTutorial = DOTween.Sequence();
        showTutorial.SetAutoKill(false);

        showTutorial.AppendCallback(() => { container.blocksRaycasts = true; });
        showTutorial.Append(tutorialCG.DOFade(0f, 0f));
        showTutorial.Append(tutorialText.DOLocalMoveX(tutorialText.localPosition.x + offset, 0f));
        showTutorial.Insert (0f, container.DOFade (1f, tweenDuration));
        time = 0.1f;
        showTutorial.Insert(time, tutorialCG.DOFade(1f, tweenDuration));
        showTutorial.Insert(time, tutorialText.DOLocalMoveX(tutorialText.localPosition.x, tweenDuration));
        showTutorial.AppendCallback(() => { });

        hideTutorial = DOTween.Sequence();
        hideTutorial.SetAutoKill(false);

        hideTutorial.AppendCallback(() => { });
        time = 0f;
        hideTutorial.Insert(time, tutorialCG.DOFade(0f, tweenDuration));
        // The text leaves to the left while it enters from the right, and the next showTutorial
        // snaps it back to the x + offset position recorded in Awake.
        hideTutorial.Insert(time, tutorialText.DOLocalMoveX(tutorialText.localPosition.x - offset, tweenDuration));
        time += 0.2f;
        hideTutorial.Insert(time, container.DOFade(0f, tweenDuration));
        hideTutorial.AppendCallback(() => { container.blocksRaycasts = false; });
    }

    public IEnumerator ExecuteTutorial(string tutorial, Action onComplete = null)
    {
        // The text must be set before the show sequence starts, because the message fades in
        // straight away.
        tutorialText.GetComponent<Text>().text = tutorial;

        showTutorial.Restart();
        yield return showTutorial.WaitForCompletion();

        // Uses the submit button name configured on the current EventSystem's input module, so the
        // same input that submits UI elements also dismisses the message.
        var input = EventSystem.current.GetComponent<StandaloneInputModule>();

        // GetButtonDown and GetMouseButtonDown are true only on the frame of the press, so the
        // loop checks once per frame.
        while (!Input.GetButtonDown(input.submitButton) && !Input.GetMouseButtonDown(0))
            yield return null;

        hideTutorial.Restart();
        yield return hideTutorial.WaitForCompletion();

        if (onComplete != null)
            onComplete();
    }

    public IEnumerator ExecuteActivation(Action onComplete = null)
    {
        // The state is reset first so that an answer from an earlier prompt cannot end the wait at
        // once.
        state = TutorialsActivationState.Wait;

        showActivation.Restart();
        yield return showActivation.WaitForCompletion();

        // Loops until OnYesButton or OnNoButton sets Selected, and the buttons only become
        // interactable once showActivation has finished.
        while (state == TutorialsActivationState.Wait)
        {
            yield return null;
        }

        hideActivation.Restart();
        yield return hideActivation.WaitForCompletion();

        if (onComplete != null)
            onComplete();
    }
    public void OnYesButton()
    {
        state = TutorialsActivationState.Selected;
        tutorialsActive = true;
    }

    public void OnNoButton()
    {
        state = TutorialsActivationState.Selected;
        tutorialsActive = false;
    }

    /// <summary>
    /// Returns the activation prompt, not the tutorial message.
    /// </summary>
    public string GetStandardText()
    {
        return activationText.GetComponent<Text>().text;
    }

    public void SetStandardText(string standardText)
    {
        activationText.GetComponent<Text>().text = standardText;
    }

    public string GetDescription()
    {
        return string.Empty;
    }

    public string GetStringId()
    {
        return "TUTORIAL.ACTIVATION.PROMPT";
    }
}
