/*
 * Runs dialog options from a menu. Selecting one hides the menu, marks the option done and
 * executes its Fungus block from the first command, then checks whether the mandatory options are
 * done. When they are and a follow-up block is set, that block runs; otherwise the menu shows
 * again. Enabled instances register in a static list, as the base Handler does.
 */
using Fungus;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class DialogOptionsHandler : Handler
{
    private static List<DialogOptionsHandler> activeDialogOptionsHandlers = new List<DialogOptionsHandler>();

    [SerializeField] private Block block;
    /// <summary>
    /// When true, inactive mandatory options do not hold back completion.
    /// </summary>
    [SerializeField] private bool onlyActive = true;

    #region Properties

    public static List<DialogOptionsHandler> ActiveDialogOptionsHandlers
    {
        get
        {
            return activeDialogOptionsHandlers;
        }
    }

    public Block Block
    {
        get
        {
            return block;
        }
    }

    #endregion

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!activeDialogOptionsHandlers.Contains(this))
        {
            activeDialogOptionsHandlers.Add(this);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        activeDialogOptionsHandlers.Remove(this);
    }

    #region Public Methods

    /// <summary>
    /// Sets the block run once all counted mandatory options are done; with null the menu always
    /// reappears.
    /// </summary>
    public void Init(Block block)
    {
        this.block = block;
    }

    public virtual void OnDialogOptionSelected(DialogOptionsMenu obj, DialogOption option)
    {
        StartCoroutine(obj.Hide(() =>
        {
            // Marked before the block runs, so the completion check after it already counts this
            // option.
            option.Done = true;
            option.Block.GetFlowchart().ExecuteBlock(option.Block, 0, () =>
            {
                OnDialogOptionFinished(obj, option);
            });
        }));       
    }

    public virtual void OnDialogOptionFinished(DialogOptionsMenu obj, DialogOption option)
    {
        bool completed = true;
        // Reads every DialogOption component on the active chart's options object, not only those
        // on this menu.
        foreach(DialogOption d in DryState.ActiveChart.DialogOptions.GetComponents<DialogOption>())
        {
            if (d.Mandatory && !d.Done)
            {
                if (d.Active || !onlyActive)
                {
                    completed = false;
                    break;
                }
            }
        }
        if (completed && block != null)
        {
            block.GetFlowchart().ExecuteBlock(block, 0);
        }
        else
        {
            StartCoroutine(obj.Show());
        }
    }

    public virtual void OnExitButton(DialogOptionsMenu obj)
    {
        StartCoroutine(obj.Hide());
        StartCoroutine((DryProxy.Instance.DefaultFor<DryMenu>().entry as DryMenu).Show());
    }

    #endregion
}
