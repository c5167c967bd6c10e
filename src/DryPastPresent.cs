using UnityEngine;

/// <summary>
/// The two timelines of the story, each played by its own chart. Switching the timeline changes to
/// its chart, which starts at its checkpoint.
/// </summary>
public class DryPastPresent : MonoBehaviour
{
    public enum Timeline
    {
        Past,
        Present
    }

    private static DryPastPresent instance;

    [SerializeField]
    private DryChart pastChart;
    [SerializeField]
    private DryChart presentChart;
    /// <summary>
    /// The timeline being played when the scene starts.
    /// </summary>
    [SerializeField]
    private Timeline currentTimeline;

    public static DryPastPresent Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Setting a chart only stores it; the timeline switches to it on the next change.
    /// </summary>
    public DryChart PastChart
    {
        get { return pastChart; }
        set { pastChart = value; }
    }

    public DryChart PresentChart
    {
        get { return presentChart; }
        set { presentChart = value; }
    }

    /// <summary>
    /// Setting it, even to the same timeline, changes to that timeline's chart.
    /// </summary>
    public Timeline CurrentTimeline
    {
        get { return currentTimeline; }
        set
        {
            currentTimeline = value;
            DryChart chart = value == Timeline.Past ? pastChart : presentChart;
            StartCoroutine(DryState.ChangeChart(chart));
        }
    }

    void Awake()
    {
        // Only the first instance becomes the shared one.
        if (instance == null)
        {
            instance = this;
        }
    }

    public void ToggleTimeline()
    {
        CurrentTimeline = currentTimeline == Timeline.Past ? Timeline.Present : Timeline.Past;
    }
}
