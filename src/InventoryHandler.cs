/*
 * Reacts to inventory buttons. Using an item hides the inventory, then hands the item to the
 * active chart's item reactions handler. When the chart has none, it runs the block that its
 * ItemReactions return for the item. The exit button ends an open session, such as one
 * ObjectPreview opens to show an obtained object, or else hides the inventory and shows the
 * default menu.
 */
using Fungus;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class InventoryHandler : Handler
{
    private static List<InventoryHandler> activeInventoryHandlers = new List<InventoryHandler>();

    #region Properties

    public static List<InventoryHandler> ActiveInventoryHandlers
    {
        get
        {
            return activeInventoryHandlers;
        }
    }

    #endregion
    
    protected override void OnEnable()
    {
        base.OnEnable();
        if (!activeInventoryHandlers.Contains(this))
        {
            activeInventoryHandlers.Add(this);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        activeInventoryHandlers.Remove(this);
    }

    #region Public Methods

    public virtual void OnItemUseButton(DryInventory obj, Item item)
    {
        StartCoroutine(obj.Hide(() =>
        {
            if (DryState.ActiveChart.ItemReactionsHandler != null)
            {
                DryState.ActiveChart.ItemReactionsHandler.OnItemSelected(item);
            }
            else
            {
                ItemReactions itemReactions = DryState.ActiveChart.ItemReactions;
                // Runs the block GetFor picks for this item on that block's own flowchart.
                Block block = itemReactions.GetFor(item, true);
                block.GetFlowchart().ExecuteBlock(block);
            }            
        }));
    }

    /// <summary>
    /// Biography and document use have empty bodies here; subclasses can override them.
    /// </summary>
    public virtual void OnBiographyUseButton(DryInventory obj, Biography biography)
    {

    }

    public virtual void OnDocumentUseButton(DryInventory obj, Document document)
    {

    }

    public virtual void OnExitButton(DryInventory obj)
    {
        // During a session the exit button only closes the session; the inventory stays and no
        // menu is shown.
        if(obj.InSession())
        {
            obj.CloseSession();
        }
        else
        {
            StartCoroutine(obj.Hide());
            StartCoroutine((DryProxy.Instance.DefaultFor<DryMenu>().entry as DryMenu).Show());
        }
    }

    #endregion
}
