/*
 * Closes the diary viewer and shows the proxy's default menu. Enabled instances also register in a
 * static list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class DiaryHandler : Handler
{
    static List<DiaryHandler> activeDiaryHandlers = new List<DiaryHandler>();

    #region Properties

    public static List<DiaryHandler> ActiveDiaryHandlers
    {
        get
        {
            return activeDiaryHandlers;
        }
    }

    #endregion

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!activeDiaryHandlers.Contains(this))
        {
            activeDiaryHandlers.Add(this);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        activeDiaryHandlers.Remove(this);
    }

    #region Public Methods

    public virtual void OnExitButton(DiaryViewer obj)
    {
        // Hide and show start as separate coroutines and run in parallel; neither waits for the
        // other.
        StartCoroutine(obj.Hide());
        StartCoroutine((DryProxy.Instance.DefaultFor<DryMenu>().entry as DryMenu).Show());
    }

    #endregion
}
