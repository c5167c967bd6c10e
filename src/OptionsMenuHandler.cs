/*
 * Handles leaving the options menu. Enabled instances register in a shared static list, and the
 * Contains check stops duplicate entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class OptionsMenuHandler : Handler
{
    private static List<OptionsMenuHandler> activeOptionsHandlers = new List<OptionsMenuHandler>();

    public static List<OptionsMenuHandler> ActiveOptionsHandlers
    {
        get
        {
            return activeOptionsHandlers;
        }
    }

    #region Mono

    protected override void OnEnable()
    {
        base.OnEnable();

        if (!activeOptionsHandlers.Contains(this))
            activeOptionsHandlers.Add(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        activeOptionsHandlers.Remove(this);
    }

    #endregion

    #region Methods

    public virtual void OnExitButton(OptionsMenu obj)
    {
        // The coroutines are hosted on the options menu itself, and the hide and the default menu
        // show start together.
        obj.StartCoroutine(obj.Hide());
        obj.StartCoroutine(((DryMenu)DryProxy.Instance.DefaultFor<DryMenu>().entry).Show());
    }
    #endregion
}
