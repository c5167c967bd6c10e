/*
 * Shows, hides, replaces, reorders and dims Spine-animated character portraits on a stage.
 * RunAnimatedPortraitCommand is the entry point: it drops requests that can do nothing, fills in
 * defaults through CleanPortraitOptions, which also creates the portrait object when a character
 * has none, and dispatches to Show, Hide or MoveToFront. Each of these places and tweens the
 * object with LeanTween and ends in FinishCommand, which completes the options at once or after
 * the longest fade or move. Per-character state lives on each character's State record and in the
 * stage's list of animated characters on stage, which Show and Hide keep in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fungus;
using Spine.Unity;
/// <summary>
/// The class for animated portrait controller
/// </summary>
public class AnimatedPortraitController : PortraitController
{
    /// <summary>
    /// The dry stage.
    /// </summary>
    protected DryStage dryStage;
    /// <summary>
    /// Cleared by DoMoveTween while a waited move tween runs, and set back when that tween
    /// completes.
    /// </summary>
    protected bool canContinue = true;


    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Found among the parents; Show and Hide add to and remove from its list of animated
        // characters on stage.
        this.dryStage = base.GetComponentInParent<DryStage>();
    }

    /// <summary>
    /// Finishes the command.
    /// </summary>
    /// <param name="options">Options.</param>
    protected virtual void FinishCommand(AnimatedPortrait.AnimatedPortraitOptions options)
    {
        // The wait covers the longer of both tweens when moving: fade 0.5 and move 1.2 waits 1.2,
        // while without a move it waits 0.5.
        float duration = options.fadeDuration;
        if (options.move)
        {
            duration = Mathf.Max(options.moveDuration, options.fadeDuration);
        }
        // Without waiting, completion fires now and the tweens keep running on their own.
        if (!options.waitUntilFinished)
        {
            options.Complete();
            return;
        }
        base.StartCoroutine(base.WaitUntilFinished(duration, delegate
        {
            options.Complete();
        }));
    }

    /// <summary>
    /// Moves to front.
    /// </summary>
    /// <param name="options">Options.</param>
    public virtual void MoveToFront(AnimatedPortrait.AnimatedPortraitOptions options)
    {
        // An index of childCount lies past the last sibling, so the portrait becomes the last
        // child and draws above its siblings.
        options.character.State.character.transform.SetSiblingIndex(options.character.State.character.transform.parent.childCount);
        options.character.State.display = DisplayType.MoveToFront;
        this.FinishCommand(options);
    }

    /// <summary>
    /// Runs the animated portrait command.
    /// </summary>
    /// <param name="options">Options.</param>
    /// <param name="onComplete">On complete.</param>
    public virtual void RunAnimatedPortraitCommand(AnimatedPortrait.AnimatedPortraitOptions options, Action onComplete)
    {

        // Reset so that a command which does not wait leaves no wait from an earlier one.
        waitTimer = 0f;
        // Requests that can change nothing still call onComplete so the caller is not left
        // waiting: no character, a replacement with nobody to replace, or hiding a character not
        // on screen.
        if (options.character == null)
        {
            onComplete();
            return;
        }
        if (options.display == DisplayType.Replace && options.replacedCharacter == null)
        {
            onComplete();
            return;
        }
        if (options.display == DisplayType.Hide && !options.character.State.onScreen)
        {
            onComplete();
            return;
        }

        // Must run before the dispatch, since the branches read the defaulted positions, facing
        // and the created portrait object.
        options = CleanPortraitOptions(options);

        if (onComplete != null)
        {
            // Appended so it runs alongside any handlers the options already carry.
            options.onComplete += onComplete;
        }

        switch(options.display)
        {
            case DisplayType.Show:
                {
                    Show(options);
                }
                break;


            case DisplayType.Hide:
                {
                    Hide(options);
                }
                break;

            // Show runs first, so with a shared prefab the incoming character already holds the
            // object before ReplaceHide hides the outgoing one. The outgoing character is passed
            // first, as the one to hide.
            case DisplayType.Replace:
                {
                    Show(options);
                    ReplaceHide(options.replacedCharacter, options.character, options.replacedCharacter.State.position.name);
                }
                break;

            case DisplayType.MoveToFront:
                {
                    MoveToFront(options);
                }
                break;

        }

    }

    /// <summary>
    /// Cleans the portrait options.
    /// </summary>
    /// <returns>The portrait options.</returns>
    /// <param name="options">Options.</param>
    protected virtual AnimatedPortrait.AnimatedPortraitOptions CleanPortraitOptions(AnimatedPortrait.AnimatedPortraitOptions options)
    {
         
        // Stage-wide fade, move and shift values replace whatever the options carried.
        if (options.useDefaultSettings)
        {
            options.fadeDuration = DryState.Stage.FadeDuration;
            options.moveDuration = DryState.Stage.MoveDuration;
            options.shiftOffset = DryState.Stage.ShiftOffset;
        }

        // The character's stored animation is filled before it serves as the default for the
        // requested one, so an empty request keeps the current animation.
        if (string.IsNullOrEmpty(options.character.State.animation))
        {
            options.character.State.animation = options.character.DefaultAnimation;
        }
        if (string.IsNullOrEmpty(options.animationName))
        {
            options.animationName = options.character.State.animation;
        }
        if (options.character.State.position == null)
        {
            options.character.State.position = DryState.Stage.DefaultPosition;
        }
        if (options.toPosition == null)
        {
            options.toPosition = options.character.State.position;
        }
        if(options.replacedCharacter != null && options.replacedCharacter.State.position == null)
        {
            options.replacedCharacter.State.position = DryState.Stage.DefaultPosition;
        }
        // A replacement always lands where the replaced character stood, overriding any requested
        // position.
        if(options.display ==  DisplayType.Replace )
        {
            options.toPosition = options.replacedCharacter.State.position;
        }
        if(options.fromPosition == null)
        {
            options.fromPosition = options.character.State.position;
        }
        // Without a move the start equals the target, so the later move tween ends where it
        // starts.
        if(!options.move)
        {
            options.fromPosition = options.toPosition;
        }
        // A hide always starts from where the character stands now, even when a start was given.
        if (options.display == DisplayType.Hide)
        {
            options.fromPosition = options.character.State.position;
        }
        if (options.character.State.facing == DirectionType.None)
        {
            options.character.State.facing = options.character.PortraitsFace;
        }
        if (options.facing == DirectionType.None)
        {
            options.facing = options.character.State.facing;
        }
        // Only a character with no portrait object gets one, so repeated cleaning of the same
        // options creates no duplicates.
        if (options.character.State.character == null)
        {
            this.CreatePortraitObject(options.character, options.replacedCharacter, options.display, options.fadeDuration);
        }
        return options;
    }
    
    /// <summary>
    /// Creates the portrait object.
    /// </summary>
    /// <param name="newCharacter">New character.</param>
    /// <param name="replacedCharacter">Replaced character.</param>
    /// <param name="display">Display.</param>
    /// <param name="fadeDuration">Fade duration.</param>
    protected virtual void CreatePortraitObject(AnimatedCharacter newCharacter, AnimatedCharacter replacedCharacter, DisplayType display, float fadeDuration)
    {
        // A new object is made unless this is a replacement whose outgoing character uses the same
        // prefab; in that case the existing object is reused.
        if (replacedCharacter == null || display != DisplayType.Replace || newCharacter.CharacterPrefab != replacedCharacter.CharacterPrefab)
        {
            // Parented to the stage's portrait canvas, keeping its world position.
            GameObject portraitObject = Instantiate(newCharacter.CharacterPrefab, this.stage.PortraitCanvas.transform, true);
            StageCharacter stageCharacter = portraitObject.GetComponent<StageCharacter>();
            SkeletonAnimation skeleton = stageCharacter.Skeleton; 
            skeleton.AnimationName = newCharacter.DefaultAnimation;
            // Starts fully transparent so the tween below fades it in.
            skeleton.skeleton.A = 0f;

            // A zero or negative duration becomes float.Epsilon, keeping the tween duration above
            // zero so it finishes almost at once.
            float time = (fadeDuration <= 0f) ? float.Epsilon : fadeDuration;
            LeanTween.value(skeleton.gameObject, 0f, 1f, time)
                .setEase(DryState.Stage.FadeEaseType)
                .setOnUpdate(delegate (float value) 
                {
                    skeleton.skeleton.A = value;
                });
            newCharacter.State.character = stageCharacter;
            return;
        }
        // Both characters now point to one object; Hide leaves that object in place for this case.
        newCharacter.State.character = replacedCharacter.State.character;
    }


    /// <summary>
    /// Show the specified options.
    /// </summary>
    /// <param name="options">Options.</param>
    public virtual void Show(AnimatedPortrait.AnimatedPortraitOptions options)
    {
        options = CleanPortraitOptions(options);
        if (options.shiftIntoPlace)
        {
            // A temporary copy of the target, offset below, gives the start point for sliding into
            // place.
            options.fromPosition = UnityEngine.Object.Instantiate<RectTransform>(options.toPosition);
            if (options.offset == PositionOffset.OffsetLeft)
            {
                // The offset signs are dropped, so left always subtracts: a target at (200, 0)
                // with shiftOffset (-50, 10) starts at (150, -10).
                options.fromPosition.anchoredPosition = new Vector2(options.fromPosition.anchoredPosition.x - Mathf.Abs(options.shiftOffset.x), options.fromPosition.anchoredPosition.y - Mathf.Abs(options.shiftOffset.y));
            }
            else if (options.offset == PositionOffset.OffsetRight)
            {
                options.fromPosition.anchoredPosition = new Vector2(options.fromPosition.anchoredPosition.x + Mathf.Abs(options.shiftOffset.x), options.fromPosition.anchoredPosition.y + Mathf.Abs(options.shiftOffset.y));
            }
            else
            {
                options.fromPosition.anchoredPosition = new Vector2(options.fromPosition.anchoredPosition.x, options.fromPosition.anchoredPosition.y);
            }
        }
        SetupPortrait(options);
        // The copy only places the portrait, so it goes once the portrait is set up.
        if (options.shiftIntoPlace)
        {
            UnityEngine.Object.Destroy(options.fromPosition.gameObject);
        }
        
        options.character.State.character.AnimationName = options.animationName; 
        DoMoveTween(options);
        this.FinishCommand(options);
        // Checked first so a character shown twice appears only once in the list.
        if (!this.dryStage.AnimatedCharactersOnStage.Contains(options.character))
        {
            this.dryStage.AnimatedCharactersOnStage.Add(options.character);
        }
        // State is written after the tweens start, so it records the destination rather than the
        // current place.
        options.character.State.onScreen = true;
        options.character.State.display = DisplayType.Show;
        options.character.State.animation = options.animationName; 
        options.character.State.facing = options.facing;
        options.character.State.position = options.toPosition;
        
    }

    /// <summary>
    /// Setups the portrait.
    /// </summary>
    /// <param name="options">Options.</param>
    protected virtual void SetupPortrait(AnimatedPortrait.AnimatedPortraitOptions options)
    {
        
        // The object is put at the start position; DoMoveTween then carries it to the target.
        SetRectTransform(options.character.State.character, options.fromPosition);

        if (options.character.State.facing != options.character.PortraitsFace )
        {
            options.character.State.character.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            options.character.State.character.transform.localScale = new Vector3(1, 1, 1);
        }

        // Flipping is done with an x scale of -1 when the facing differs from the prefab's own
        // facing; this check comes last, so options.facing decides the final scale.
        if (options.facing != options.character.PortraitsFace )
        {
            options.character.State.character.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            options.character.State.character.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Sets the rect transform.
    /// </summary>
    /// <param name="character">Character.</param>
    /// <param name="newRectTransform">New rect transform.</param>
    public static void SetRectTransform(StageCharacter character, RectTransform newRectTransform)
    {
        // World position and rotation are copied, but only the local scale, which SetupPortrait
        // then sets again.
        character.transform.eulerAngles = newRectTransform.eulerAngles;
        character.transform.position = newRectTransform.position;
        character.transform.rotation = newRectTransform.rotation;
        character.transform.localScale = newRectTransform.localScale;
    }

    /// <summary>
    /// Dos the move tween.
    /// </summary>
    /// <param name="options">Options.</param>
    protected virtual void DoMoveTween(AnimatedPortrait.AnimatedPortraitOptions options)
    {

        CleanPortraitOptions(options);
        // Same guard as the fade: a zero or negative move time becomes float.Epsilon.
        float time = (options.moveDuration <= 0f) ? float.Epsilon : options.moveDuration;
        // Only a waited move blocks; the tween runs either way and clears the block on completion.
        if (options.waitUntilFinished && options.move)
        {
            canContinue = false;
        }

        LeanTween.move(options.character.State.character.gameObject, options.toPosition.position, time)
        .setEase(DryState.Stage.FadeEaseType).onComplete = delegate
        {
            canContinue = true;
        };
        // Set only for waited commands, so the recorded wait matches the move time.
        if (options.waitUntilFinished)
        {
            waitTimer = time;
        }
    }

    public virtual void Hide(AnimatedPortrait.AnimatedPortraitOptions options)
    {
        CleanPortraitOptions(options);
        // A character whose display state is None is never set up, tweened or changed here.
        if (options.character.State.display != DisplayType.None)
        {
            // A replacement sharing the prefab keeps the object as the new character set it up.
            if (options.replacedCharacter == null || options.display != DisplayType.Replace || options.replacedCharacter.CharacterPrefab != options.character.CharacterPrefab)
            {
                SetupPortrait(options);
            }
            this.DoMoveTween(options);
            // Removed before the fade, so the stage list stops counting the character at once.
            this.dryStage.AnimatedCharactersOnStage.Remove(options.character);
            if (options.replacedCharacter == null || options.display != DisplayType.Replace || options.replacedCharacter.CharacterPrefab != options.character.CharacterPrefab)
            {
                // Alpha runs from 1 to 0, with the same zero-time guard as the fade in.
                float time = (options.fadeDuration <= 0f) ? float.Epsilon : options.fadeDuration;
                StageCharacter character = options.character.State.character;
                LeanTween.value(character.gameObject, 1f, 0f, time)
                    .setEase(DryState.Stage.FadeEaseType)
                    .setOnUpdate(delegate (float value)
                    {
                        character.Skeleton.skeleton.A = value;
                    });
                // Destruction waits for completion, so the object stays through the fade.
                options.onComplete += delegate
                {
                    UnityEngine.Object.Destroy(character.gameObject);
                };
            }
            // Cleared so the next Show creates a fresh object through CleanPortraitOptions.
            options.character.State.character = null;
            options.character.State.onScreen = false;
            options.character.State.animation = options.animationName;
            options.character.State.facing = options.facing;
            options.character.State.position = options.toPosition;
            options.character.State.display = DisplayType.Hide;
            this.FinishCommand(options);
        }
    }

    /// <summary>
    /// Hides character while naming newCharacter as its replacement, so Hide can tell whether both
    /// share a prefab.
    /// </summary>
    public virtual void ReplaceHide(AnimatedCharacter character, AnimatedCharacter newCharacter, string toPosition)
    {
        // The options always move, toward the stage position looked up by name.
        AnimatedPortrait.AnimatedPortraitOptions options = new AnimatedPortrait.AnimatedPortraitOptions(true);
        options.character = character;
        options.display = DisplayType.Replace;
        options.replacedCharacter = newCharacter;
        options.toPosition = DryState.Stage.GetPosition(toPosition);
        options.move = true;
        this.Hide(options);
    }

    public virtual void SetDimmed(AnimatedCharacter character, bool dimmedState)
    {
        // Repeating the current state does nothing, so no extra tween starts.
        if (character.State.dimmed == dimmedState)
        {
            return;
        }
        character.State.dimmed = dimmedState;
        // Dim tweens from its current value to 1 when dimming and to 0 when undimming.
        float to = (!dimmedState) ? 0f : 1f;
        float time = (DryState.Stage.FadeDuration <= 0f) ? float.Epsilon : DryState.Stage.FadeDuration;
        LeanTween.value(character.State.character.gameObject, character.State.character.Dim, to, time)
            .setEase(DryState.Stage.FadeEaseType).setOnUpdate(delegate (float value)
            {
                // Hide can clear the portrait object while this tween runs, so each update checks
                // it first.
                if (character.State.character != null)
                {
                    character.State.character.Dim = value;
                }
            });
    }

}
