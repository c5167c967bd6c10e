/*
 * Handles the log screen's exit. Enabled instances register in a shared static list, and exiting
 * hides the log while showing the default menu.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class LogHandler : Handler
{
    private static List<LogHandler> activeLogHandlers = new List<LogHandler>();

    #region Handler Properties

    public static List<LogHandler> ActiveLogHandlers
    {
        get
        {
            return activeLogHandlers;
        }
    }

    #endregion

    #region Mono

    protected override void OnEnable()
    {
        base.OnEnable();

        if (!activeLogHandlers.Contains(this))
            activeLogHandlers.Add(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        activeLogHandlers.Remove(this);
    }

    #endregion

    #region Methods

    public virtual void OnExitButton(DryLog obj)
    {
        // Both coroutines run on this handler and start together, so the hide and the menu show
        // overlap.
        StartCoroutine(obj.Hide());
        StartCoroutine(((DryMenu)DryProxy.Instance.DefaultFor<DryMenu>().entry).Show());
    }
    #endregion
}
