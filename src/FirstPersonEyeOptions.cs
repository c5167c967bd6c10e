using UnityEngine;
using Fungus;

/// <summary>
/// Opens or closes the first-person eyelids, or shows or hides them over a duration, and goes on
/// when that is done.
/// </summary>
[AddComponentMenu("")]
[CommandInfo("Effects",
             "First Person Eye Options",
             "Controls the first-person eyelids.")]
public class FirstPersonEyeOptions : Command
{
    public enum Action
    {
        Open,
        Close,
        Show,
        Hide,
    }

    [SerializeField] private Action action;
    [SerializeField] private float duration = 1.0f;

    public override void OnEnter()
    {
        FirstPersonEye eye = FirstPersonEye.Instance;
        // The eyelids hide themselves when they wake, and run their coroutines only when active.
        eye.gameObject.SetActive(true);

        switch (action)
        {
            case Action.Open:
                eye.StartCoroutine(eye.Open(Continue));
                break;

            case Action.Close:
                eye.StartCoroutine(eye.Close(Continue));
                break;

            case Action.Show:
                eye.StartCoroutine(eye.Show(duration, Continue));
                break;

            case Action.Hide:
                eye.StartCoroutine(eye.Hide(duration, Continue));
                break;
        }
    }
}
