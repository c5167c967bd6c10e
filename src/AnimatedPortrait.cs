using System;
using UnityEngine;
using Fungus;

/// <summary>
/// Holds the options of an animated (Spine) portrait command, the twin of Fungus's PortraitOptions.
/// </summary>
public class AnimatedPortrait
{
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
