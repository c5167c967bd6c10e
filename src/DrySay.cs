using UnityEngine;
using Fungus;

/// <summary>
/// The charts' say command (Fungus's Say is hidden from DryChart's editor): an animated character
/// already on the stage says a line on the active chart's dialog, which adds it to the log.
/// </summary>
[AddComponentMenu("")]
[CommandInfo("Narrative",
             "Dry Say",
             "Says a line on the chart's dialog.")]
public class DrySay : Command, ILocalizable
{
    [SerializeField] private AnimatedCharacter character;
    [SerializeField] [Multiline] private string storyText;
    [SerializeField] private bool waitForClick = true;

    public override void OnEnter()
    {
        DryDialog dialog = DryState.ActiveChart.DefaultDryDialog;
        dialog.SpeakingCharacter = character;
        StartCoroutine(dialog.DoSay(storyText, true, waitForClick, false, GetStringId(), Continue));
    }

    public string GetStandardText()
    {
        return storyText.Replace("\r\n", "\n").Replace("\r", string.Empty);
    }

    public void SetStandardText(string standardText)
    {
        storyText = standardText;
    }

    public string GetDescription()
    {
        return string.Empty;
    }

    /// <summary>
    /// The log keeps this id and shows the line again from the localization.
    /// </summary>
    public string GetStringId()
    {
        return "SAY." + GetFlowchartLocalizationId() + "." + ItemId;
    }
}
