using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using Fungus;

/// <summary>
/// The game's say dialog, the base of the special dialogs: it types a line through its writer,
/// waits for the player when asked, adds the line to the log, dims the characters who are not
/// speaking and fades itself in and out.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class DryDialog : SayDialog
{
    /// <summary>
    /// Seconds of the fade in when a line is said on a hidden dialog.
    /// </summary>
    [SerializeField]
    protected float fadeDuration = 0.25f;

    /// <summary>
    /// The character saying the lines, already on the stage; null for none.
    /// </summary>
    protected new AnimatedCharacter speakingCharacter;

    private CanvasGroup canvasGroup;

    /// <summary>
    /// Set by whoever makes the dialog speak, before DoSay; the log names the line after it.
    /// </summary>
    public AnimatedCharacter SpeakingCharacter
    {
        get { return speakingCharacter; }
        set { speakingCharacter = value; }
    }

    private CanvasGroup CanvasGroup
    {
        get
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
            return canvasGroup;
        }
    }

    /// <summary>
    /// Says one line (Fungus text tags allowed), shown on the dialog, then logs it and calls
    /// onComplete once the line is written and any awaited input has come.
    /// instantComplete is handed to Write; the writer types at its own speed.
    /// </summary>
    public virtual IEnumerator DoSay(string text, bool clearPrevious, bool waitForInput, bool instantComplete, string stringID, Action onComplete)
    {
        // As Fungus's say dialog does, with the stage's dim option on the speaker is lit and the
        // other characters on the stage are dimmed.
        if (speakingCharacter != null && DryState.Stage.DimPortraits)
        {
            AnimatedPortraitController controller = DryState.Stage.GetComponentInChildren<AnimatedPortraitController>();
            foreach (AnimatedCharacter character in DryState.Stage.AnimatedCharactersOnStage)
            {
                controller.SetDimmed(character, character != speakingCharacter);
            }
        }

        if (CanvasGroup.alpha < 1f)
        {
            StartCoroutine(ShowDialog(fadeDuration));
        }

        yield return StartCoroutine(Write(text, clearPrevious, waitForInput, true, instantComplete, stringID, null));

        // The log needs its window and lists spoken lines: an entry finds its speaker again by name.
        if (DryLog.Instance != null && speakingCharacter != null)
        {
            LogEntry entry = DryLog.CreateEntry();
            entry.CharacterName = speakingCharacter.name;
            entry.StringID = stringID;
            entry.Generate();
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Writes text through the writer and ends when it is written and, with waitForInput, when the
    /// player has clicked or writer.OnNextLineEvent() was called. Nothing is logged.
    /// </summary>
    public IEnumerator Write(string text, bool clearPrevious, bool waitForInput, bool stopAudio, bool instantComplete, string stringID, Action onComplete)
    {
        yield return writer.Write(text, clearPrevious, waitForInput, stopAudio, null, null);

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Fades the dialog in and lets it take input.
    /// </summary>
    public IEnumerator ShowDialog(float duration)
    {
        CanvasGroup.interactable = true;
        CanvasGroup.blocksRaycasts = true;
        yield return CanvasGroup.DOFade(1f, duration).Play().WaitForCompletion();
    }

    /// <summary>
    /// Stops taking input, fades the dialog out, then calls onComplete.
    /// </summary>
    public IEnumerator HideDialog(float duration, Action onComplete)
    {
        CanvasGroup.interactable = false;
        CanvasGroup.blocksRaycasts = false;
        yield return CanvasGroup.DOFade(0f, duration).Play().WaitForCompletion();

        if (onComplete != null)
        {
            onComplete();
        }
    }
}
