/*
 * Switches a menu button between two HoverLabel components so that exactly one of them, enabled or
 * disabled, is active at a time.
 */
using UnityEngine;

public class DryMenuButton : MonoBehaviour {

    [SerializeField]
    private HoverLabel enabledLabel;
    [SerializeField]
    private HoverLabel disabledLabel;

    public HoverLabel EnabledLabel { get { return enabledLabel; } }

    public HoverLabel DisabledLabel { get { return disabledLabel; } }

    public void SetEnabled(bool enabled) {
        if (enabled) {
            EnabledLabel.enabled = true;
            DisabledLabel.enabled = false;
        }
        else {
            EnabledLabel.enabled = false;
            DisabledLabel.enabled = true;
        }
    }
}
