/*
 * Stages a fullscreen choice shown on a BooleanSetter, shifted left for fullscreen and right for
 * windowed, and fires modeChanged on every switch. Start and Restore read the current
 * Screen.fullScreen, and the screen itself is not changed here.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(BooleanSetter))]
public class WindowModeSwitch : MonoBehaviour
{
    [SerializeField]
    private EventTrigger.TriggerEvent modeChanged;

    public bool Fullscreen { get; set; }

    private BooleanSetter setter;

    private void Awake()
    {
        setter = GetComponent<BooleanSetter>();
    }

    private void Start()
    {
        SwitchTo(Screen.fullScreen);
    }

    public void Restore()
    {
        Start();
    }

    public void SwitchTo(bool active)
    {
        Fullscreen = active;
        if (active)
        {
            setter.ShiftLeft();
        }
        else
        {
            setter.ShiftRight();
        }
        modeChanged.Invoke(null);
    }
}
