/*
 * Holds one option's label and button plus two events. OptionSetter fires onSettingCallback when
 * it starts moving to this option and onSetCallback once the move finishes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SettableOption : MonoBehaviour
{
    [SerializeField]
    private Text optionName;

    public Text OptionName { get { return optionName; } }

    [SerializeField]
    private Button button;

    public Button Button { get { return button; } }

    [SerializeField]
    public UnityEvent onSettingCallback;

    public UnityEvent OnSettingCallback { get { return onSettingCallback; } }

    [SerializeField]
    public UnityEvent onSetCallback;

    public UnityEvent OnSetCallback { get { return onSetCallback; } }
}
