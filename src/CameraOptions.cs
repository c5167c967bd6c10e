using UnityEngine;
using Fungus;

/// <summary>
/// Plays a timed camera effect, begins a continuous one, or stops the continuous ones.
/// </summary>
[AddComponentMenu("")]
[CommandInfo("Effects",
             "Camera Options",
             "Controls the camera effects.")]
public class CameraOptions : Command
{
    public enum Mode
    {
        Execute,
        Begin,
        Stop,
    }

    [SerializeField] private Mode mode;
    [SerializeField] private DryCamera.Type type;
    [SerializeField] private float duration = 1.0f;
    [SerializeField] private bool waitUntilFinished = true;

    public override void OnEnter()
    {
        // Waiting, the block resumes when the effect ends (or, for Stop, when the continuous
        // effects finish their cycle); otherwise it resumes at once.
        System.Action onComplete = null;
        if (waitUntilFinished)
        {
            onComplete = Continue;
        }

        switch (mode)
        {
            case Mode.Execute:
                StartCoroutine(DryCamera.Instance.Execute(type, duration, onComplete));
                break;

            case Mode.Begin:
                DryCamera.Instance.Begin(type);
                break;

            case Mode.Stop:
                StartCoroutine(DryCamera.Instance.Stop(onComplete));
                break;
        }

        // A continuous effect runs until a Stop, so nothing waits for it.
        if (!waitUntilFinished || mode == Mode.Begin)
        {
            Continue();
        }
    }
}
