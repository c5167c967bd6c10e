/*
 * Pauses a Fungus block until the player presses the submit button of the current
 * StandaloneInputModule or clicks the left mouse button, checking once per frame.
 */
using Fungus;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

[CommandInfo("Flow",
             "Wait Input",
             "Waits for player input.")]
[AddComponentMenu("")]
public class WaitInput : Command
{
    public override void OnEnter()
    {
        StartCoroutine(Wait(() => { Continue(); }));
    }
    private IEnumerator Wait(Action onComplete = null)
    {
        // Requires the current EventSystem to have a StandaloneInputModule on the same GameObject.
        StandaloneInputModule input = EventSystem.current.GetComponent<StandaloneInputModule>();
        // Both checks are true only on the frame the press starts, so a button held down from
        // earlier does not count.
        while (!Input.GetButtonDown(input.submitButton) && !Input.GetMouseButtonDown(0))
        {
            yield return null;
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }
    public override string GetSummary()
    {
        return "Wait for player input";
    }
    public override Color GetButtonColor()
    {
        return new Color32(210, 210, 210, 255);
    }
}
