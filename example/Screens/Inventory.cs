using UnityEngine;

public static partial class Screens
{
    /// <summary>
    /// The inventory window with its documents and biographies pages and the item preview.
    /// </summary>
    public static DryInventory Inventory(Transform canvas)
    {
        DryInventory inventory = Build.Make<DryInventory>("Inventory", canvas);
        Host.Set(inventory, "documents", Build.Make<Documents>("Documents", inventory.transform));
        Host.Set(inventory, "biographies", Build.Make<Biographies>("Biographies", inventory.transform));
        Host.Set(inventory, "itemPreview", Build.Make<ItemPreviewSpawner>("Item Preview", inventory.transform));
        InventoryCategories categories = Build.Make<InventoryCategories>("Categories", inventory.transform);
        Host.Set(categories, "inventory", inventory);
        Host.Set(inventory, "categories", categories);
        return inventory;
    }

    /// <summary>
    /// The popup that shows an object just obtained.
    /// </summary>
    public static ObjectPreview Preview(Transform canvas)
    {
        return Build.Make<ObjectPreview>("Object Preview", canvas);
    }
}
