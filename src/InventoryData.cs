/*
 * Stores the inventory's items, documents and biographies as arrays of asset names. Load rebuilds
 * each of the Inventory singleton's three lists from assets found through Resources, keeping the
 * saved order.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable version of an Inventory, for quick saving
/// </summary>
[Serializable]
public class InventoryData : ISaveable<Inventory>
{
    public string[] items;
    public string[] documents;
    public string[] biographies;

    public InventoryData() { }

    public void Save(Inventory data)
    {
        // Each array has the list's length and order, so a list holding the same asset twice is
        // saved as two equal names.
        items = new string[data.Items.Count];

        for (int i = 0; i < items.Length; i++)
        {
            items[i] = data.Items[i].name;
        }

        documents = new string[data.Documents.Count];

        for (int i = 0; i < documents.Length; i++)
        {
            documents[i] = data.Documents[i].name;
        }

        biographies = new string[data.Biographies.Count];

        for (int i = 0; i < biographies.Length; i++)
        {
            biographies[i] = data.Biographies[i].name;
        }
    }

    public void Load()
    {
        // LoadAll with an empty path loads every asset of that type under any Resources folder;
        // saved names are then looked up among these.
        var itemResources = Resources.LoadAll<Item>(string.Empty);
        var documentResources = Resources.LoadAll<Document>(string.Empty);
        var biographyResources = Resources.LoadAll<Biography>(string.Empty);

        // Each list is cleared before refilling, so loading replaces its contents instead of
        // adding to them.
        Inventory.Instance.Items.Clear();

        foreach (var item in items)
        {
            Inventory.Instance.Items.Add(DryData.GetObject(item, itemResources));
        }

        Inventory.Instance.Documents.Clear();

        foreach (var document in documents)
        {
            Inventory.Instance.Documents.Add(DryData.GetObject(document, documentResources));
        }

        Inventory.Instance.Biographies.Clear();

        foreach (var biography in biographies)
        {
            Inventory.Instance.Biographies.Add(DryData.GetObject(biography, biographyResources));
        }
    }
}
