/*
 * Switches the game between past and present timelines through DryPastPresent.Instance. Toggle
 * simply flips the current timeline. Manual assigns chart to the past or present slot, can move
 * that chart's checkpoint to a block, and can make that timeline current. Both cases continue the
 * block immediately.
 */
using Fungus;
using UnityEngine;

[CommandInfo("Generic",
             "Timeline Contol",
             "Controls the game timeline.")]
[AddComponentMenu("")]
public class TimelineControl : Command
{
    public enum Type
    {
        Toggle,
        Manual
    }

    [SerializeField]
    private Type type = Type.Toggle;
    [SerializeField]
    private DryPastPresent.Timeline timeline = DryPastPresent.Timeline.Past;
    [SerializeField]
    [DropDown]
    private DryChart chart = default;
    [SerializeField]
    private Block block = default;
    [SerializeField]
    private bool toggleImmediately = true;

    public DryChart Chart { get { return chart; } set { chart = value; } }

    public override void OnEnter()
    {
        switch (type)
        {
            case Type.Toggle:
                DryPastPresent.Instance.ToggleTimeline();
                Continue();
                break;
            case Type.Manual:
                // Manual mode reads chart.name here and below, so chart must be assigned.
                Debug.Log("Trying to switch to " + chart.name + " at checkpoint " + (block != null ? block.BlockName : "none"));
                switch (timeline)
                {
                    case DryPastPresent.Timeline.Past:
                        DryPastPresent.Instance.PastChart = chart;
                        Debug.Log("Set Past Chart to " + chart.name);
                        break;
                    case DryPastPresent.Timeline.Present:
                        DryPastPresent.Instance.PresentChart = chart;
                        Debug.Log("Set Present Chart to " + chart.name);
                        break;
                }
                // Without a block, the chart keeps whatever checkpoint it already had.
                if (block != null)
                {
                    chart.Checkpoint = block;
                }
                // When false, the chart is only assigned, and the player stays on the current
                // timeline until something else switches it.
                if (toggleImmediately)
                {
                    DryPastPresent.Instance.CurrentTimeline = timeline;
                }
                Continue();
                break;
        }
    }
    public override string GetSummary()
    {
        string summary = string.Empty;
        // Only Toggle has summary text; Manual commands show an empty summary.
        switch (type)
        {
            case Type.Toggle:
                summary = "Toggle timeline";
                break;
        }
        return summary;
    }
    public override Color GetButtonColor()
    {
        return new Color32(255, 190, 100, 255);
    }
}
