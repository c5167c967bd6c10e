using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fungus;
using DG.Tweening;
using Spine.Unity;

/// <summary>
/// The stage of a DryChart, on the chart's GameObject: besides Fungus's portraits it keeps the
/// animated characters on stage, hands their commands on to the AnimatedPortraitController below
/// it, hides and re-shows them around investigations, and changes the chart's animated background.
/// Every method calls back, even when there is nothing to do.
/// </summary>
public class DryStage : Stage
{
    /// <summary>
    /// Where the chart puts its background object.
    /// </summary>
    [SerializeField]
    private RectTransform backgroundLayer;

    private List<AnimatedCharacter> animatedCharactersOnStage = new List<AnimatedCharacter>();
    /// <summary>
    /// The characters HideAll took off the stage, until ShowHiding brings them back.
    /// </summary>
    private List<AnimatedCharacter> hiding = new List<AnimatedCharacter>();
    private AnimatedPortraitController controller;

    public List<AnimatedCharacter> AnimatedCharactersOnStage
    {
        get { return animatedCharactersOnStage; }
    }

    public RectTransform BackgroundLayer
    {
        get { return backgroundLayer; }
    }

    private AnimatedPortraitController Controller
    {
        get
        {
            if (controller == null)
            {
                controller = GetComponentInChildren<AnimatedPortraitController>();
            }
            return controller;
        }
    }

    /// <summary>
    /// Runs an animated portrait command on the AnimatedPortraitController below the stage.
    /// </summary>
    public void RunAnimatedPortraitCommand(AnimatedPortrait.AnimatedPortraitOptions options, Action onComplete)
    {
        Controller.RunAnimatedPortraitCommand(options, onComplete);
    }

    /// <summary>
    /// Hides every shown character and remembers it for ShowHiding. Cumulative: a second call
    /// keeps the characters the first one hid. Calls back after the last fade, or at once.
    /// </summary>
    public void HideAll(Action onComplete)
    {
        // A copy, since hiding removes each character from the list.
        List<AnimatedCharacter> shown = new List<AnimatedCharacter>(animatedCharactersOnStage);
        Action done = Countdown(shown.Count, onComplete);

        foreach (AnimatedCharacter character in shown)
        {
            // The controller ignores characters that are not shown, without calling back.
            if (!character.State.onScreen || character.State.display == DisplayType.None)
            {
                done();
                continue;
            }

            if (!hiding.Contains(character))
            {
                hiding.Add(character);
            }

            AnimatedPortrait.AnimatedPortraitOptions options = new AnimatedPortrait.AnimatedPortraitOptions(true);
            options.character = character;
            options.display = DisplayType.Hide;
            options.waitUntilFinished = true;
            RunAnimatedPortraitCommand(options, done);
        }
    }

    /// <summary>
    /// Shows again the characters HideAll hid, each at the position, facing and animation its
    /// state kept, and forgets them. Calls back after the last fade, or at once when none are hidden.
    /// </summary>
    public void ShowHiding(Action onComplete)
    {
        List<AnimatedCharacter> hidden = new List<AnimatedCharacter>(hiding);
        hiding.Clear();
        Action done = Countdown(hidden.Count, onComplete);

        foreach (AnimatedCharacter character in hidden)
        {
            AnimatedPortrait.AnimatedPortraitOptions options = new AnimatedPortrait.AnimatedPortraitOptions(true);
            options.character = character;
            options.display = DisplayType.Show;
            options.animationName = character.State.animation;
            options.facing = character.State.facing;
            options.toPosition = character.State.position;
            options.waitUntilFinished = true;
            RunAnimatedPortraitCommand(options, done);
        }
    }

    /// <summary>
    /// Changes the chart's background (null for none) to the given version (null for the
    /// background's own), fading out and in over the duration. A change of version only replays the
    /// existing object. Calls back after the fade when waitUntilFinished, else at once.
    /// </summary>
    public void ChangeAnimatedBackground(StageOptions.BackgroundOptions options, Action onComplete)
    {
        if (options.background != null && options.version != null)
        {
            // The background keeps its version, which the setter plays and saves record.
            options.background.Version = options.version;
        }

        if (options.waitUntilFinished)
        {
            StartCoroutine(ChangeBackground(options.background, options.duration, onComplete));
        }
        else
        {
            StartCoroutine(ChangeBackground(options.background, options.duration, null));
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    private IEnumerator ChangeBackground(Background background, float duration, Action onComplete)
    {
        DryChart chart = GetComponent<DryChart>();
        SkeletonAnimation current = chart.BackgroundObject;
        string version = background != null ? background.Version : null;
        bool sameBackground = current != null && background == chart.Background;

        if (!sameBackground || current.AnimationName != version)
        {
            if (current != null)
            {
                yield return FadeSkeleton(current, 0f, duration / 2f);
            }

            if (sameBackground)
            {
                current.AnimationName = version;
            }
            else
            {
                chart.Background = background;
                current = chart.BackgroundObject;
            }

            if (current != null)
            {
                current.skeleton.A = 0f;
                yield return FadeSkeleton(current, 1f, duration / 2f);
            }
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    private static YieldInstruction FadeSkeleton(SkeletonAnimation skeleton, float alpha, float duration)
    {
        return DOTween.To(() => skeleton.skeleton.A, a => skeleton.skeleton.A = a, alpha, duration).Play().WaitForCompletion();
    }

    /// <summary>
    /// An action that calls onComplete on its count-th call. A count of 0 calls onComplete at once.
    /// </summary>
    private static Action Countdown(int count, Action onComplete)
    {
        int left = count;
        Action done = () =>
        {
            left--;
            if (left == 0 && onComplete != null)
            {
                onComplete();
            }
        };

        if (count == 0 && onComplete != null)
        {
            onComplete();
        }
        return done;
    }
}
