/*
 * Mirrors the stored autosave flag on a BooleanSetter. Start shows the saved value, and SwitchTo
 * writes the flag and then shifts the setter left for on or right for off.
 */
using UnityEngine;

[RequireComponent(typeof(BooleanSetter))]
public class AutoSaveSwitch : MonoBehaviour
{
    private BooleanSetter setter;

    private void Awake()
    {
        setter = GetComponent<BooleanSetter>();
    }

    private void Start()
    {
        SwitchTo(DryData.Instance.Autosave);
    }

    public void SwitchTo(bool active)
    {
        DryData.Instance.Autosave = active;
        if (active)
        {
            setter.ShiftLeft();
        }
        else
        {
            setter.ShiftRight();
        }
    }
}
