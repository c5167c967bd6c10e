using System.Collections.Generic;
using UnityEngine;
using Fungus;

/// <summary>
/// Sets the glitched portraits, glitch length and restore flag that the next Dry Say on the glitch
/// dialog uses, and goes on.
/// </summary>
[AddComponentMenu("")]
[CommandInfo("Narrative",
             "Glitch Dialog Options",
             "Sets how the glitch dialog glitches its speaker.")]
public class GlitchDialogOptions : Command
{
    [SerializeField] private DryGlitchDialog dialog;
    [SerializeField] private List<string> glitchedAnimations = new List<string>();
    // Negative: the glitch sound's length.
    [SerializeField] private float glitchLength = -1f;
    [SerializeField] private bool restorePortrait = true;

    public override void OnEnter()
    {
        // With no names the dialog keeps no glitched portraits, its own default.
        dialog.SetGlitchedPortraits(glitchedAnimations.Count > 0 ? glitchedAnimations : null);
        dialog.SetGlitchLength(glitchLength);
        dialog.SetRestorePortrait(restorePortrait);
        Continue();
    }
}
