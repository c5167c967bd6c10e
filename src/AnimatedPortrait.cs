using System;
using UnityEngine;
using Fungus;

/// <summary>
/// Shows, moves, flips, replaces, moves to front or hides an animated (Spine) character on the
/// active chart's stage: the twin of Fungus's Portrait command, with options the twin of Fungus's
/// PortraitOptions.
/// </summary>
[AddComponentMenu("")]
[CommandInfo("Narrative",
             "Animated Portrait",
             "Controls an animated character on the stage.")]
public class AnimatedPortrait : Command
{
    [SerializeField] private AnimatedCharacter character;
    [SerializeField] private AnimatedCharacter replacedCharacter;
    [SerializeField] private DisplayType display;
    [SerializeField] private string animationName;
    [SerializeField] private RectTransform fromPosition;
    [SerializeField] private RectTransform toPosition;
    [SerializeField] private FacingDirection facing;
    [SerializeField] private bool useDefaultSettings = true;
    [SerializeField] private float fadeDuration = 0.5f;
    [SerializeField] private float moveDuration = 1f;
    [SerializeField] private Vector2 shiftOffset;
    [SerializeField] private bool move;
    [SerializeField] private bool shiftIntoPlace;
    [SerializeField] private PositionOffset offset;
    [SerializeField] private bool waitUntilFinished;

    public override void OnEnter()
    {
        // Fresh options each time, since the controller fills their empty fields in.
        AnimatedPortraitOptions options = new AnimatedPortraitOptions(useDefaultSettings)
        {
            character = character, replacedCharacter = replacedCharacter, display = display,
            animationName = animationName, fromPosition = fromPosition, toPosition = toPosition,
            facing = facing, fadeDuration = fadeDuration, moveDuration = moveDuration,
            shiftOffset = shiftOffset, move = move, shiftIntoPlace = shiftIntoPlace, offset = offset,
            waitUntilFinished = waitUntilFinished
        };
        DryState.Stage.RunAnimatedPortraitCommand(options, Continue);
    }

    /// <summary>
    /// What to do with an animated character on the stage. Empty fields are filled from the
    /// character's state and the stage by AnimatedPortraitController.CleanPortraitOptions.
    /// </summary>
    public class AnimatedPortraitOptions
    {
        public AnimatedCharacter character;
        public AnimatedCharacter replacedCharacter;
        public DisplayType display;
        public string animationName;
        public RectTransform fromPosition;
        public RectTransform toPosition;
        public FacingDirection facing;
        /// <summary>
        /// When set, the fade and move durations and the shift offset are taken from the stage.
        /// </summary>
        public bool useDefaultSettings;
        public float fadeDuration = 0.5f;
        public float moveDuration = 1f;
        public Vector2 shiftOffset;
        public bool move;
        public bool shiftIntoPlace;
        public PositionOffset offset;
        public bool waitUntilFinished;
        /// <summary>
        /// Called once by Complete; the controller adds the command's own callback here.
        /// </summary>
        public Action onComplete;

        public AnimatedPortraitOptions(bool useDefaultSettings)
        {
            // display, facing and offset start at None, as in Fungus.
            this.useDefaultSettings = useDefaultSettings;
        }

        public void Complete()
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
}
