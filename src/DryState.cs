using System.Collections;
using System.Collections.Generic;
using Fungus;
using UnityEngine;

/// <summary>
/// The game state of a story scene: its charts and the one being played. There is one in every
/// story scene and none in the logo and menu scenes.
/// </summary>
public class DryState : MonoBehaviour
{
    private static DryState instance;
    private static DryChart activeChart;

    /// <summary>
    /// The charts of the scene; the first one is active when the scene starts.
    /// </summary>
    [SerializeField]
    private List<DryChart> charts = new List<DryChart>();

    /// <summary>
    /// The chapter's name, the first part of a save's title.
    /// </summary>
    [SerializeField]
    private string chapterName;

    /// <summary>
    /// Where the scene starts when it is loaded as the alternative (DryLoading.LoadSceneAlternative).
    /// </summary>
    [SerializeField]
    private Block alternativeBlock;
    [SerializeField]
    private DryChart alternativeChart;

    /// <summary>
    /// Seconds of the glitch when ChangeChart leaves a chart, and again when it enters the next.
    /// </summary>
    [SerializeField]
    private float glitchDuration = 0.5f;

    private Block startingBlock;
    private bool begun;

    public static DryState Instance
    {
        get { return instance; }
    }

    public static bool IsAvailable
    {
        get { return Instance != null; }
    }

    /// <summary>
    /// The chart being played. Setting it deactivates the old chart (its portraits are snapshot and
    /// its background object dropped) and activates the new one; null and the same chart are
    /// accepted (the same chart is deactivated and activated again, which rebuilds its background).
    /// </summary>
    public static DryChart ActiveChart
    {
        get
        {
            Begin();
            return activeChart;
        }
        set
        {
            Begin();

            DryChart old = activeChart;
            activeChart = value;

            if (old != null)
            {
                old.SetActive(false);
            }

            if (value != null)
            {
                value.SetActive(true);
            }
        }
    }

    public static DryStage Stage
    {
        get { return ActiveChart.Stage; }
    }

    /// <summary>
    /// A block to start from on the next StartChart instead of the chart's checkpoint; used once.
    /// </summary>
    public Block StartingBlock
    {
        get { return startingBlock; }
        set { startingBlock = value; }
    }

    public Block AlternativeBlock
    {
        get { return alternativeBlock; }
    }

    public DryChart AlternativeChart
    {
        get { return alternativeChart; }
    }

    public string ChapterName
    {
        get { return chapterName; }
    }

    /// <summary>
    /// The scene's DryState replaces the one of the scene before, whose charts are gone.
    /// </summary>
    void Awake()
    {
        instance = this;
        activeChart = null;
        begun = false;
    }

    void Start()
    {
        Begin();
    }

    /// <summary>
    /// Activates the first chart and deactivates the others, once. It runs in Start, or earlier at
    /// the first use of the state (another object's Start), when every chart has had its Awake.
    /// </summary>
    private static void Begin()
    {
        if (instance == null || instance.begun)
        {
            return;
        }

        instance.begun = true;

        for (int i = 1; i < instance.charts.Count; i++)
        {
            if (instance.charts[i] != null)
            {
                instance.charts[i].SetActive(false);
            }
        }

        if (instance.charts.Count > 0)
        {
            ActiveChart = instance.charts[0];
        }
    }

    /// <summary>
    /// Starts the active chart at its checkpoint, or at the StartingBlock if one was set.
    /// </summary>
    public static void StartChart()
    {
        DryChart chart = ActiveChart;

        if (instance.startingBlock != null)
        {
            chart.Checkpoint = instance.startingBlock;
            instance.startingBlock = null;
        }

        chart.StartChart();
    }

    /// <summary>
    /// Switches to another chart: the old chart glitches out, the new one is made active and started,
    /// then its glitch fades away. Charts without a glitch effect switch at once.
    /// </summary>
    public static IEnumerator ChangeChart(DryChart chart)
    {
        float duration = instance.glitchDuration;
        DryChart old = ActiveChart;
        GlitchRenderer glitchOut = old != null ? old.GlitchEffect : null;

        if (glitchOut != null)
        {
            yield return glitchOut.Activate(1f, 1f, 1f, duration);
        }

        ActiveChart = chart;

        if (chart != null)
        {
            StartChart();
        }

        if (glitchOut != null)
        {
            yield return glitchOut.Deactivate(0f);
        }

        GlitchRenderer glitchIn = chart != null ? chart.GlitchEffect : null;

        if (glitchIn != null)
        {
            yield return glitchIn.Activate(1f, 1f, 1f, 0f);
            yield return glitchIn.Deactivate(duration);
        }
    }
}
