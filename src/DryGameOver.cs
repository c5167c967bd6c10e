/*
 * Runs a game-over screen as a coroutine. It fades the window in, swaps to this screen's music and
 * optionally runs a Fungus block. It then slides in the choice buttons and waits until
 * SelectContinueOption records a decision. Afterwards it reverses the presentation, unlocks the
 * game-over achievement and starts the Fungus block that matches the decision. Awake builds the
 * button show and hide sequences once, and GameOver restarts them on every call, so Awake must run
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Fungus;

public class DryGameOver : DryWindow
{
    [SerializeField] private List<RectTransform> choiceButtons;
    [SerializeField] private AudioClip music;

    /// <summary>
    /// Set by the first instance to run Awake; later instances never replace it.
    /// </summary>
    private static DryGameOver instance;
    public static DryGameOver Instance
    {
        get
        {
            return instance;
        }
    }

    private enum Continue {None, Yes, No};
    private Continue decision;
    private Sequence showButtons;
    private Sequence hideButtons;

    public override void Awake()
    {
        if (instance == null)
            instance = this;

        base.Awake();
        // Starts invisible so the fade-in in GameOver begins from zero.
        GetComponent<CanvasGroup>().alpha = 0f;

        // initially hide buttons
        foreach (RectTransform rt in choiceButtons)
        {
            rt.GetComponent<CanvasGroup>().alpha = 0f;
            rt.GetComponent<CanvasGroup>().interactable = false;
        }

        showButtons = DOTween.Sequence();
        // Kept alive after finishing so Restart can replay the same sequence on every game over.
        showButtons.SetAutoKill(false);
        float buttonDelay = 0.0001f;
        foreach (RectTransform rt in choiceButtons)
        {
            CanvasGroup _cg = rt.GetComponent<CanvasGroup>();
            // These zero-duration tweens at time 0 snap each button left by offset and make it
            // transparent, so each restart begins from the hidden pose; the target X is captured
            // here in Awake.
            showButtons.Insert(0f, rt.DOLocalMoveX(rt.localPosition.x - offset, 0f));
            showButtons.Insert(0f, _cg.DOFade(0f, 0f));
            showButtons.Insert(buttonDelay,
                rt.DOLocalMoveX(rt.localPosition.x, tweenDuration));
            showButtons.Insert(buttonDelay, _cg.DOFade(1f, tweenDuration));
            // Staggers the buttons: the first starts at 0.0001 s, the second at 0.0401 s and the
            // third at 0.0801 s.
            buttonDelay += 0.04f;
        }

        // Have to use AppendCallback here since Joining a callback seems to be
        // possibly playing the Callback multiple times...
        foreach (RectTransform rt in choiceButtons)
            showButtons.AppendCallback(() =>
            {
                // Appended after every inserted tween, so buttons become clickable only once all
                // slide-ins have finished.
                rt.GetComponent<CanvasGroup>().interactable = true;
            });

        hideButtons = DOTween.Sequence();
        hideButtons.SetAutoKill(false);

        foreach (RectTransform rt in choiceButtons)
            hideButtons.AppendCallback(() =>
            {
                // Appended while the sequence is still empty, so these callbacks sit at time 0 and
                // disable clicks before the buttons start moving.
                rt.GetComponent<CanvasGroup>().interactable = false;
            });

        buttonDelay = 0.0001f;
        foreach (RectTransform rt in choiceButtons)
        {
            CanvasGroup _cg = rt.GetComponent<CanvasGroup>();
            hideButtons.Insert(buttonDelay,
                rt.DOLocalMoveX(-offset, tweenDuration).SetRelative(true));
            hideButtons.Insert(buttonDelay, _cg.DOFade(0f, tweenDuration));
            buttonDelay += 0.04f;
        }
    }

    public IEnumerator GameOver(Block preContinue, Block doContinue,
            Block notContinue, Action onComplete = null)
    {
        gameObject.SetActive(true);
        yield return DOTween.Sequence()
            .Insert(0f, GetComponent<CanvasGroup>().DOFade(1f, tweenDuration))
            .Play().WaitForCompletion();

        DryAudio.Instance.SetVolume(0f, 0.5f);

        // Matches the 0.5 s passed to SetVolume before the music is stopped.
        yield return new WaitForSeconds(0.5f);
        DryAudio.Instance.Stop();
        DryAudio.Instance.PlayMusic(this.music, 0, 1, true);

        if (preContinue != null)
            yield return preContinue.Execute();

        yield return StartCoroutine(base.Show());

        // Cleared before showing the buttons so a decision from an earlier game over cannot skip
        // the wait.
        decision = Continue.None;

        showButtons.Restart();
        yield return showButtons.WaitForCompletion();

        // Polls once per frame until SelectContinueOption sets a decision.
        while (decision == Continue.None)
            yield return null;

        hideButtons.Restart();
        yield return hideButtons.WaitForCompletion();

        yield return StartCoroutine(base.Hide());

        DryAudio.Instance.SetVolume(0f, 0.5f);

        yield return new WaitForSeconds(0.5f);
        DryAudio.Instance.Stop();

        yield return DOTween.Sequence()
            .Insert(0f, GetComponent<CanvasGroup>().DOFade(0f, tweenDuration))
            .Play().WaitForCompletion();

        DryStatic.Instance.Achievements.
            UnlockAchievement(DryAchievements.Achievement.GameOver);

        // The wait loop guarantees the decision here is Yes or No.
        switch (decision)
        {
            case Continue.Yes:
                if (doContinue != null)
                    doContinue.StartExecution();
                break;
            case Continue.No:
                if (notContinue != null)
                    notContinue.StartExecution();
                break;
        }

        // Called right after the chosen block is started, without waiting for that block to
        // finish.
        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Sets the decision that GameOver's wait loop polls; a value set while no wait is active is
    /// cleared at the next call.
    /// </summary>
    public void SelectContinueOption(bool yes)
    {
        if (yes)
            decision = Continue.Yes;
        else
            decision = Continue.No;
    }
}
