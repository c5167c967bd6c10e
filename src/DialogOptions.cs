using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A chart's dialog topics: the DialogOption components on the same GameObject.
/// Runs in edit mode so it registers in the active list while editing as well.
/// </summary>
[ExecuteInEditMode]
public class DialogOptions : MonoBehaviour
{
    private static List<DialogOptions> activeDialogOptions = new List<DialogOptions>();

    private List<DialogOption> options;

    /// <summary>
    /// Saves find dialog options here by name, so names must be unique.
    /// </summary>
    public static List<DialogOptions> ActiveDialogOptions
    {
        get { return activeDialogOptions; }
    }

    /// <summary>
    /// Every DialogOption on this GameObject, disabled ones included, in component order. Read once,
    /// on first use.
    /// </summary>
    public List<DialogOption> Options
    {
        get
        {
            if (options == null)
            {
                options = new List<DialogOption>(GetComponents<DialogOption>());
            }
            return options;
        }
    }

    void OnEnable()
    {
        if (!activeDialogOptions.Contains(this))
        {
            activeDialogOptions.Add(this);
        }
    }

    void OnDisable()
    {
        activeDialogOptions.Remove(this);
    }
}
