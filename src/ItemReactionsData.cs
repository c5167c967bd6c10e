/*
 * Saves an ItemReactions as its name, its default reaction's block and flowchart names, and one
 * ItemReactionData per reaction. Load finds the active ItemReactions by name and reattaches the
 * default block if one was saved. Each reaction record then restores itself. ItemReactionsOption
 * pairs each reaction with its owner's name so the record can find that owner during load.
 */
using System;
using Fungus;
using UnityEngine;

/// <summary>
/// Serializable version of an ItemReactions, for quick saving
/// </summary>
[Serializable]
public class ItemReactionsData : ISaveable<ItemReactions>
{
    [Serializable]
    public class ItemReactionsOption
    {
        public string itemReactions;
        public ItemReactions.ItemReaction reaction;

        public ItemReactionsOption
        (
            string itemReactions,
            ItemReactions.ItemReaction reaction
        )
        {
            this.itemReactions = itemReactions;
            this.reaction = reaction;
        }
    }

    public string name;
    public string defaultFlowchartName;
    public string defaultBlockName;
    public ItemReactionData[] itemReactions;

    public ItemReactionsData() { }

    public void Save(ItemReactions data)
    {
        name = data.name;

        // A null default block leaves defaultBlockName null and defaultFlowchartName unset. Load's
        // null-or-empty check then skips restoring the default.
        defaultBlockName = data.DefaultReaction.Block != null ?
            data.DefaultReaction.Block.BlockName : null;

        if (data.DefaultReaction.Block != null)
        {
            defaultFlowchartName = data.DefaultReaction.Block.GetFlowchart().name;
        }

        itemReactions = new ItemReactionData[data.Reactions.Count];

        // One record per entry of data.Reactions, in list order, each given the owner's name
        // through ItemReactionsOption.
        for (int i = 0; i < itemReactions.Length; i++)
        {
            itemReactions[i] = new ItemReactionData();
            itemReactions[i].Save
            (
                new ItemReactionsData.ItemReactionsOption
                (
                    data.name, data.Reactions[i]
                )
            );
        }
    }

    public void Load()
    {
        var itemReactions = DryData.GetObject<ItemReactions>
        (
            name, ItemReactions.ActiveItemReactions
        );

        // The default block is looked up only when a flowchart name was saved, first in the cached
        // flowcharts and then among that flowchart's Block components.
        if (defaultFlowchartName != null && !defaultFlowchartName.Equals(string.Empty))
        {
            var flowchart = DryData.GetObject<Flowchart>
            (
                defaultFlowchartName, Flowchart.CachedFlowcharts
            );

            var block = DryData.GetObject
            (
                defaultBlockName, flowchart.GetComponents<Block>(),
                x => x.BlockName
            );

            itemReactions.DefaultReaction.Block = block;
        }

        // this. refers to the saved records, not to the local itemReactions found above.
        foreach (var reaction in this.itemReactions)
        {
            reaction.Load();
        }
    }
}
