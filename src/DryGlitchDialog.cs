/*
 * Extends the dialog's say so a glitch loop runs for as long as the base say does. Each cycle
 * waits 0.65 s, then plays a sound, shakes the camera, enables the camera's GlitchEffect and may
 * swap the speaker's animation to the next glitched one. After the glitch length it disables the
 * effect and can restore the old animation. The length and restore setters apply only to the next
 * DoSay, which resets them at the end, while the glitched animation list persists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Fungus;

public class DryGlitchDialog : DryDialog
{
    [SerializeField] protected AudioClip glitchSound;
    protected List<Sprite> glitchedPortraits = null;
    protected List<string> glitchedAnimations = null;
    protected int portraitIndex;

    /// <summary>
    /// A negative value means the glitch lasts as long as glitchSound.
    /// </summary>
    protected float glitchLength = -1f;
    protected bool restorePortrait = true;

    public List<string> GlitchedAnimations
    {
        get
        {
            return glitchedAnimations;
        }
    }

    public void SetGlitchedPortraits (string glitchedPortrait)
    {
        glitchedAnimations = new List<string> { glitchedPortrait };
    }

    public void SetGlitchedPortraits (List<string> glitchedPortraits)
    {
        // Stores the caller's list reference, not a copy.
        glitchedAnimations = glitchedPortraits;
    }

    public void SetGlitchLength (float glitchLength)
    {
        this.glitchLength = glitchLength;
    }

    public void SetRestorePortrait (bool restorePortrait)
    {
        this.restorePortrait = restorePortrait;
    }

    public override IEnumerator DoSay(string text, bool clearPrevious,
            bool waitForInput, bool instantComplete, string stringID, Action onComplete)
    {
        // Started before the glitch loop so both run side by side.
        Coroutine baseCoroutine = StartCoroutine(base.DoSay(
            text, clearPrevious, waitForInput, instantComplete, stringID, onComplete));

        Sequence s = DOTween.Sequence();
        s.SetAutoKill(true);
        // Captured before any swap so it can be restored.
        string oldAnimation = speakingCharacter.State.character.AnimationName;

        GlitchEffect effect = DryCamera.Instance.GetComponent<GlitchEffect>();

        portraitIndex = 0;
        s.AppendInterval(0.65f);
        s.AppendCallback(() =>
        {
            DryAudio.Instance.PlaySound(glitchSound, 1f);
            StartCoroutine(DryCamera.Instance.Execute(DryCamera.Type.Shake,
                (glitchLength >= 0f ? glitchLength : glitchSound.length)));

            // Glitch Effect
            effect.enabled = true;

            // Glitch Portrait
            if (glitchedAnimations != null)
            {
                speakingCharacter.State.character.AnimationName =
                    glitchedAnimations[portraitIndex];
                // Wraps around: with three animations the index runs 0, 1, 2, 0.
                portraitIndex = (portraitIndex + 1 < glitchedAnimations.Count) ?
                    portraitIndex + 1 : 0;
            }
        });
        // glitchLength is read here once, when the sequence is built.
        s.AppendInterval(glitchLength >= 0f ? glitchLength : glitchSound.length);
        s.AppendCallback(() =>
        {
            effect.enabled = false;
            if (restorePortrait)
                speakingCharacter.State.character.AnimationName = oldAnimation;
        });
        // Passing -1 repeats the 0.65 s wait, glitch and glitch interval until the sequence is
        // killed.
        s.SetLoops(-1, LoopType.Restart);
        s.Play();

        // Let main part of Say() execute to prevent player input, since we're
        // overriding it.
        yield return baseCoroutine;

        // Done
        s.Kill();
        // Restored again because Kill can land in the middle of a glitch while the glitched
        // animation is still showing.
        if (restorePortrait)
            speakingCharacter.State.character.AnimationName = oldAnimation;
        // Resets the per-say settings so the next say uses the defaults unless the setters are
        // called again.
        glitchLength = -1f;
        restorePortrait = true;
        effect.enabled = false;
    }
}
