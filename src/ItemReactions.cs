using System;
using System.Collections.Generic;
using Fungus;
using UnityEngine;

/// <summary>
/// A chart's answers to the items the player shows: a block for each item, and a default block for
/// the items without one. The list of items is fixed at edit time; only the blocks change in play.
/// Runs in edit mode so it registers in the active list while editing as well.
/// </summary>
[ExecuteInEditMode]
public class ItemReactions : MonoBehaviour
{
    /// <summary>
    /// The block run when an item is shown. A class, so callers can change the block of an entry.
    /// </summary>
    [Serializable]
    public class ItemReaction
    {
        [SerializeField]
        private Item item;

        [SerializeField]
        private Block block;

        public Item Item
        {
            get { return item; }
        }

        public Block Block
        {
            get { return block; }
            set { block = value; }
        }
    }

    private static List<ItemReactions> activeItemReactions = new List<ItemReactions>();

    [SerializeField]
    private List<ItemReaction> reactions = new List<ItemReaction>();

    [SerializeField]
    private ItemReaction defaultReaction = new ItemReaction();

    /// <summary>
    /// Saves find item reactions here by name, so names must be unique.
    /// </summary>
    public static List<ItemReactions> ActiveItemReactions
    {
        get { return activeItemReactions; }
    }

    public List<ItemReaction> Reactions
    {
        get { return reactions; }
    }

    public ItemReaction DefaultReaction
    {
        get { return defaultReaction; }
    }

    /// <summary>
    /// The reaction for the item; if it has none, the default reaction when useDefault is set, else
    /// null.
    /// </summary>
    public ItemReaction GetReactionFor(Item item, bool useDefault)
    {
        foreach (ItemReaction reaction in reactions)
        {
            if (reaction.Item == item)
            {
                return reaction;
            }
        }

        return useDefault ? defaultReaction : null;
    }

    /// <summary>
    /// The block to run for the item (see GetReactionFor).
    /// </summary>
    public Block GetFor(Item item, bool useDefault)
    {
        ItemReaction reaction = GetReactionFor(item, useDefault);
        return reaction != null ? reaction.Block : null;
    }

    void OnEnable()
    {
        if (!activeItemReactions.Contains(this))
        {
            activeItemReactions.Add(this);
        }
    }

    void OnDisable()
    {
        activeItemReactions.Remove(this);
    }
}
