/*
 * Switches either the active Fungus chart or the Unity scene. Each action is started as a
 * coroutine, and the command continues straight away without waiting for it. A scene change can
 * first fade the music out over fadeOutDuration seconds. It then loads the scene given by the
 * integer scene field through DryLoading's normal or alternative loader.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using Fungus;

[AddComponentMenu("")]
[CommandInfo("Generic", 
             "State Options", 
             "Controls the game state.")]
public class StateOptions : Command
{
    public enum Type
    {
        ChangeChart,
        ChangeScene,
    }

    [SerializeField] private Type type;
    [SerializeField] private DryChart chart;
    [SerializeField] private int scene;
    [SerializeField] private bool alternative;
    [SerializeField] private bool musicFadeOut;
    [SerializeField] private float fadeOutDuration = 2.0f;

    public override void OnEnter()
    {
        switch (type)
        {
            case Type.ChangeChart:
                // Continue follows immediately, so the rest of this block runs while the chart
                // change is still in progress.
                StartCoroutine(DryState.ChangeChart(chart));
                Continue();
                break;

            case Type.ChangeScene:
                StartCoroutine(LoadSceneCoroutine());
                Continue();
                break;
        }
    }

    protected IEnumerator LoadSceneCoroutine()
    {
        if (musicFadeOut)
        {
            // The fade is started on DryLoading.Instance, so it runs on that object rather than on
            // this command.
            yield return DryLoading.Instance.StartCoroutine(MusicFadeOut());
        }

        if (alternative)
        {
            DryLoading.Instance.LoadSceneAlternative(scene);
        }
        else
        {
            DryLoading.Instance.LoadScene(scene);
        }
    }

    protected IEnumerator MusicFadeOut(System.Action onComplete = null)
    {
        // Waits for the volume tween returned by SetVolume to complete, then stops playback. With
        // fadeOutDuration 2, the volume ramps to 0 over two seconds before Stop is called.
        yield return DryAudio.Instance.SetVolume(0.0f, fadeOutDuration).WaitForCompletion();

        DryAudio.Instance.Stop();

        if (onComplete != null)
        {
            onComplete();
        }
    }

    public override string GetSummary()
    {
        string description = string.Empty;

        switch (type)
        {
            case Type.ChangeChart:

                description = "Change chart to ";

                if (chart == null)
                {
                    description += "none";
                }
                else
                {
                    description += chart.name;
                }

                break;

            case Type.ChangeScene:

                // For example, scene 3 with alternative set gives "Change scene to 3 alternative".
                description = "Change scene to " + scene + (alternative ? " alternative" : string.Empty);
                break;
        }

        return description;
    }

    public override Color GetButtonColor()
    {
        return new Color32(255, 190, 100, 255);
    }
}
