/*
 * Saves one item reaction as its owner's name and its item's name. When a block is assigned, it
 * also saves that block's name and its flowchart's name. Load gets the reaction for the item from
 * the active owner, then reattaches the block.
 */
using System;
using Fungus;
using UnityEngine;

/// <summary>
/// Serializable version of an ItemReactions.ItemReaction, for quick saving
/// </summary>
[Serializable]
public class ItemReactionData : ISaveable<ItemReactionsData.ItemReactionsOption>
{
    public string itemReactionsName;
    public string itemName;
    public string flowchartName;
    public string blockName;

    public ItemReactionData() { }

    public void Save(ItemReactionsData.ItemReactionsOption data)
    {
        itemReactionsName = data.itemReactions;
        itemName = data.reaction.Item.name;
        // With no block, blockName is null and flowchartName is not set, which Load's
        // null-or-empty check treats as nothing to restore.
        blockName = data.reaction.Block != null ?
            data.reaction.Block.BlockName : null;

        if (data.reaction.Block != null)
        {
            flowchartName = data.reaction.Block.GetFlowchart().name;
        }
    }

    public void Load()
    {
        var itemReactions = DryData.GetObject<ItemReactions>
        (
            itemReactionsName, ItemReactions.ActiveItemReactions
        );

        var item = DryData.GetObject
        (
            itemName, Resources.LoadAll<Item>(string.Empty)
        );

        var itemReaction = itemReactions.GetReactionFor(item, false);

        if (flowchartName != null && !flowchartName.Equals(string.Empty))
        {
            // The flowchart is looked up in Flowchart.CachedFlowcharts, and the block among that
            // flowchart's own Block components, matched by BlockName.
            var flowchart = DryData.GetObject<Flowchart>
            (
                flowchartName, Flowchart.CachedFlowcharts
            );

            var block = DryData.GetObject
            (
                blockName, flowchart.GetComponents<Block>(),
                x => x.BlockName
            );

            itemReaction.Block = block;
        }
    }
}
