/*
 * Tracks which item combinations a scene expects the player to use and reacts to item selection.
 * Selecting an item marks every matching entry used and runs the active chart's reaction block for
 * that item. When that block finishes, the handler chooses between the complete block, the
 * not-complete block and reopening the default menu. Enabled instances register in a shared static
 * list, and the used flags are saved and loaded keyed by item names.
 */
using Fungus;
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ItemReactionsHandler : Handler, ISaveLoadable
{
    [System.Serializable]
    public class ItemUseInfo
    {
        public List<Item> items;
        public bool used;
    }

    /// <summary>
    /// Enabled instances, filled in OnEnable and emptied in OnDisable; the Contains check keeps
    /// repeated enables from adding duplicates.
    /// </summary>
    private static List<ItemReactionsHandler> activeItemReactionsHandlers = new List<ItemReactionsHandler>();
    [SerializeField] private List<ItemUseInfo> toUse;
    [SerializeField] private Block completeBlock;
    [SerializeField] private Block notCompleteBlock;
    [SerializeField] private bool autoOpenMenu = false;


    #region Properties

    public static List<ItemReactionsHandler> ActiveItemReactionsHandlers
    {
        get
        {
            return activeItemReactionsHandlers;
        }
    }

    #endregion

    #region Mono

    protected override void OnEnable()
    {
        base.OnEnable();

        if (!activeItemReactionsHandlers.Contains(this))
            activeItemReactionsHandlers.Add(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        activeItemReactionsHandlers.Remove(this);
    }

    #endregion

    #region Methods

    public virtual void OnItemSelected(Item item)
    {
        // Mark it if the item is used in any way
        foreach (ItemUseInfo info in toUse)
        {
            if (info.items.Contains(item))
            {
                info.used = true;
            }
        }

        Block block = DryState.ActiveChart.ItemReactions.GetFor(item, true);

        block.GetFlowchart().ExecuteBlock(block, 0, new Action(() =>
        {
            OnItemReactionFinished(item);
        }));
    }

    public virtual void OnItemReactionFinished(Item item)
    {
        // Check if there are combinations left to make
        bool allUsed = true;
        // An empty toUse list counts as all used.
        foreach (ItemUseInfo info in toUse)
        {
            if (!info.used)
            {
                allUsed = false;
                break;
            }
        }

        // If everything is used but no complete block is set, control falls through to the
        // autoOpenMenu branches.
        if (allUsed && completeBlock != null)
            completeBlock.GetFlowchart().ExecuteBlock(completeBlock);
        else if(autoOpenMenu) {
            if (notCompleteBlock != null)
                notCompleteBlock.GetFlowchart().ExecuteBlock(notCompleteBlock, 0, new Action(() => {
                    StartCoroutine(((DryMenu)DryProxy.Instance.DefaultFor<DryMenu>().entry).Show());
                }));
            else
                StartCoroutine(((DryMenu)DryProxy.Instance.DefaultFor<DryMenu>().entry).Show());
        }
        else
        {
            if (notCompleteBlock != null)
                notCompleteBlock.GetFlowchart().ExecuteBlock(notCompleteBlock);
        }
    }

    #endregion

    #region ISaveLoad Methods

    public string GetID()
    {
        return gameObject.name + ".ItemReactionsHandler." + HandlerName;
    }

    public void Load(DataBag data)
    {
        foreach (ItemUseInfo info in toUse)
        {
            string id = string.Empty;
            // The key joins item names, each followed by a semicolon, so Lamp and Map give
            // "Lamp;Map;" and the same items in another order form a different key.
            foreach (Item item in info.items)
                id += $"{item.name};";

            // Only the first matching key is read; an entry with no saved key keeps its current
            // used flag.
            int index = data.keys.FindIndex(s => s.Equals(id));
            if (index >= 0)
                info.used = Convert.ToBoolean(data.values[index]);

        }
    }

    public void Save(out DataBag data)
    {
        data = new DataBag();

        foreach (ItemUseInfo info in toUse)
        {
            string id = string.Empty;
            foreach (Item item in info.items)
                id += $"{item.name};";

            data.keys.Add(id);
            data.values.Add(info.used.ToString());
        }
    }

    #endregion

}
