/*
 * Shows a modal yes/no prompt over a UI container and hands back the chosen callback. Awake builds
 * two reusable DOTween sequences once: one fades and slides the text and both buttons in from a
 * horizontal offset, and the other plays the reverse. ExecuteActivation runs as a coroutine. It
 * plays the show sequence, then polls until OnYesButton or OnNoButton records a choice. The chosen
 * callback runs after the hide sequence when the matching close flag is set; otherwise it runs
 * with the prompt still visible but non-interactive.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class DryPrompt : MonoBehaviour
{
    [SerializeField] CanvasGroup container;

    [SerializeField] RectTransform activationText, yesButton, noButton;
    [SerializeField] Text promptText;

    Action selectedAction, yesAction, noAction;

    static DryPrompt instance;

    public static DryPrompt Instance
    {
        get { return instance; }
    }

    Sequence showActivation, hideActivation;

    [SerializeField] float tweenDuration = 0.6f;
    [SerializeField] float offset = 200.0f;

    void Awake()
    {
        // Only the first DryPrompt to wake becomes the shared instance; later ones are not
        // reachable through Instance.
        if (instance == null)
        {
            instance = this;
        }

        // Starts hidden and unclickable. The show sequence turns on raycast blocking at its start
        // and interaction only after every element has arrived.
        container.alpha = 0.0f;
        container.blocksRaycasts = false;
        container.interactable = false;

        // Both sequences are kept alive (no auto-kill) so that each prompt can Restart them
        // instead of rebuilding them, and paused so that neither plays when the prompt wakes.
        showActivation = DOTween.Sequence();
        showActivation.SetAutoKill(false);
        showActivation.Pause();

        CanvasGroup promptCanvasGroup = activationText.GetComponent<CanvasGroup>();
        CanvasGroup yesButtonCanvasGroup = yesButton.GetComponent<CanvasGroup>();
        CanvasGroup noButtonCanvasGroup = noButton.GetComponent<CanvasGroup>();

        promptCanvasGroup.alpha = 0.0f;
        yesButtonCanvasGroup.alpha = 0.0f;
        noButtonCanvasGroup.alpha = 0.0f;

        showActivation.AppendCallback(() => { container.blocksRaycasts = true; });
        showActivation.Append(promptCanvasGroup.DOFade(0.0f, 0.0f));
        showActivation.Append(yesButtonCanvasGroup.DOFade(0.0f, 0.0f));
        showActivation.Append(noButtonCanvasGroup.DOFade(0.0f, 0.0f));

        // Positions are read here once, so the slide always returns to the layout captured at
        // Awake. The zero-length steps snap each element to transparent and offset to the right,
        // so Restart begins from the hidden pose.
        showActivation.Append(activationText.DOLocalMoveX(activationText.localPosition.x + offset, 0.0f));
        showActivation.Append(yesButton.DOLocalMoveX(yesButton.localPosition.x + offset, 0.0f));
        showActivation.Append(noButton.DOLocalMoveX(noButton.localPosition.x + offset, 0.0f));

        showActivation.Insert(0.0f, container.DOFade(1.0f, tweenDuration));

        // Staggered entry: text starts at 0.1 s, Yes at 0.3 s and No at 0.5 s, each lasting
        // tweenDuration. With the default 0.6 s the sequence ends at 1.1 s.
        float time = 0.1f;
        showActivation.Insert(time, promptCanvasGroup.DOFade(1.0f, tweenDuration));
        showActivation.Insert(time, activationText.DOLocalMoveX(activationText.localPosition.x, tweenDuration));
        time += 0.2f;
        showActivation.Insert(time, yesButtonCanvasGroup.DOFade(1.0f, tweenDuration));
        showActivation.Insert(time, yesButton.DOLocalMoveX(yesButton.localPosition.x, tweenDuration));
        time += 0.2f;
        showActivation.Insert(time, noButtonCanvasGroup.DOFade(1.0f, tweenDuration));
        showActivation.Insert(time, noButton.DOLocalMoveX(noButton.localPosition.x, tweenDuration));

        showActivation.AppendCallback(() => { container.interactable = true; });

        hideActivation = DOTween.Sequence();
        hideActivation.SetAutoKill(false);
        hideActivation.Pause();

        hideActivation.AppendCallback(() => { container.interactable = false; });

        // Hide runs in reverse order: No first, Yes at +0.2 s, text at +0.4 s, then the container
        // fade at +0.6 s.
        time = 0.0001f;
        hideActivation.Insert(time, noButtonCanvasGroup.DOFade(0.0f, tweenDuration));
        hideActivation.Insert(time, noButton.DOLocalMoveX(noButton.localPosition.x + offset, tweenDuration));
        time += 0.2f;
        hideActivation.Insert(time, yesButtonCanvasGroup.DOFade(0.0f, tweenDuration));
        hideActivation.Insert(time, yesButton.DOLocalMoveX(yesButton.localPosition.x + offset, tweenDuration));
        time += 0.2f;
        hideActivation.Insert(time, promptCanvasGroup.DOFade(0.0f, tweenDuration));
        hideActivation.Insert(time, activationText.DOLocalMoveX(activationText.localPosition.x + offset, tweenDuration));
        time += 0.2f;
        hideActivation.Insert(time, container.DOFade(0.0f, tweenDuration));

        hideActivation.AppendCallback(() => { container.blocksRaycasts = false; });
    }
    
    public IEnumerator ExecuteActivation(string prompt, Action leftAction, Action rightAction = null, bool leftThenClose = true, bool rightThenClose = true, Action onComplete = null)
    {
        // A missing right action becomes a no-op, so the final Invoke has a delegate when No is
        // chosen.
        rightAction = rightAction ?? (() => { });
        // Clearing the choice makes the wait loop below block until a button is pressed for this
        // prompt.
        selectedAction = null;
        yesAction = leftAction;
        noAction = rightAction;

        promptText.text = prompt;

        showActivation.Restart();

        yield return showActivation.WaitForCompletion();

        while (selectedAction == null)
        {
            yield return null;
        }

        // Turns clicks off at once, so a second press cannot replace the choice during the hide or
        // the callback.
        container.interactable = false;

        // Compares against the delegates passed in to pick the close flag. For example, choosing
        // No with rightThenClose false runs rightAction while the prompt stays on screen.
        if ((selectedAction == leftAction && leftThenClose) ||
            (selectedAction == rightAction && rightThenClose))
        {
            hideActivation.Restart();

            yield return hideActivation.WaitForCompletion();
        }

        selectedAction.Invoke();

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// The button handlers only record the choice; ExecuteActivation acts on it on its next polled
    /// frame.
    /// </summary>
    public void OnYesButton()
    {
        selectedAction = yesAction;
    }

    public void OnNoButton()
    {
        selectedAction = noAction;
    }
}
