/*
 * Builds the inventory window and its parts under the canvas. Each component is created, its
 * references are stored under field names with Host.Set, and it is then passed to Build.Fill.
 * Inventory adds the item slots, the item preview, the two category pages and their tabs, and
 * hands the same DryInventory to the item buttons, the biography use buttons and the categories.
 * Slot, Select and Wire run in that order for each slot: Slot adds the EventTrigger and buttons
 * panel, Select adds selection entries to that trigger, and Wire adds each button bound to its own
 * instance.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Screens
{
    /// <summary>
    /// The inventory window: its position (inactive until shown, shifted by the open tab) holding the
    /// animated panel with the item slots, the item preview, the category tabs with the documents
    /// and biographies pages, and the exit button.
    /// </summary>
    public static DryInventory Inventory(Transform canvas)
    {
        DryInventory inventory = Build.Child("Inventory", canvas).AddComponent<DryInventory>();
        GameObject position = Build.Child("Position", inventory.transform);
        Transform panel = Build.Child("Window", position.transform).transform;
        Host.Set(inventory, "position", position.transform);
        Host.Set(inventory, "window", panel);
        // Deactivating the position hides the window and everything later built under it, while
        // the DryInventory on the parent object stays active.
        position.SetActive(false);

        GameObject items = Build.Child("Items", panel);
        Host.Set(inventory, "itemsContainer", items);
        Host.Set(inventory, "notInteractableOnCategory", items.GetComponent<CanvasGroup>());
        // The bound is inclusive, so this gives eight slots, named Item 1 to Item 8.
        for (int i = 1; i <= 8; i++)
        {
            ItemButtons slot = Slot<ItemButtons>("Item " + i, items.transform);
            Select(slot, slot.OnSelect, slot.OnDeselect);
            // The cast in Get succeeds only because the buttons transform that Slot stored is a
            // RectTransform at runtime.
            Transform buttons = Get<RectTransform>(slot, "buttons");
            // The lambda receives the new button, so b => b.SelectItem binds that button's own
            // SelectItem. Both buttons get the inventory, and the slot under "item".
            Wire<ViewButton>("View Item", buttons, inventory, slot, "item", b => b.SelectItem);
            Wire<UseButton>("Use Item", buttons, inventory, slot, "item", b => b.SelectItem);
        }

        ItemPreviewSpawner preview = Build.Child("Item Preview", panel).AddComponent<ItemPreviewSpawner>();
        ItemViewer viewer = Build.Prefab("Item Viewer").AddComponent<ItemViewer>();
        Host.Set(viewer, "canvasGroup", viewer.GetComponent<CanvasGroup>());
        // The viewer is filled before it is stored, and the spawner keeps its GameObject rather
        // than the component.
        Host.Set(preview, "itemViewerPrefab", Build.Fill(viewer).gameObject);
        Host.Set(inventory, "itemPreview", Build.Fill(preview));

        // Both pages are built before the tabs so that each Tab can be given its page.
        Documents documents = Documents(panel);
        Biographies biographies = Biographies(panel, inventory);
        Host.Set(inventory, "documents", documents);
        Host.Set(inventory, "biographies", biographies);

        InventoryCategories categories = Build.Child("Categories", panel).AddComponent<InventoryCategories>();
        categories.gameObject.AddComponent<Canvas>();
        Host.Set(categories, "canvasGroup", categories.GetComponent<CanvasGroup>());
        Host.Set(categories, "inventory", inventory);
        Host.Set(categories, "categories", new[]
        {
            Tab(categories, "Documents Tab", DryInventory.Category.Documents, documents),
            Tab(categories, "Biographies Tab", DryInventory.Category.Biographies, biographies)
        });
        Host.Set(inventory, "categories", Build.Fill(categories));

        Build.On(panel, "Inventory Exit", inventory.OnExitButton);
        return Build.Fill(inventory);
    }

    /// <summary>
    /// The documents page, closed until its tab opens it: a button per document slot and the
    /// spawner of the document viewers.
    /// </summary>
    static Documents Documents(Transform parent)
    {
        // The page's contents go under the returned Window child, not directly under the Documents
        // object.
        Documents documents = Window<Documents>("Documents", parent, out Transform page);
        DocumentSpawner spawner = Build.Child("Document Spawner", page).AddComponent<DocumentSpawner>();
        Host.Set(spawner, "documentViewerPrefab", Build.Prefab<DocumentViewer>("Document Viewer").gameObject);
        Host.Set(spawner, "documentEmptyViewerPrefab", Build.Prefab<DocumentViewer>("Document Empty Viewer").gameObject);
        Host.Set(documents, "documentSpawner", spawner);

        GameObject container = Build.Child("Document Buttons", page);
        Host.Set(documents, "documentsContainer", container);
        // All eight document buttons share the one spawner, and each click runs that button's own
        // SelectDocument.
        for (int i = 1; i <= 8; i++)
        {
            DocumentButton button = Build.Make<DocumentButton>("Document " + i, container.transform);
            Host.Set(button, "spawner", spawner);
            Build.On(button, button.SelectDocument);
        }
        // Deactivated only after all its children are added; Fill then runs on the inactive page.
        documents.gameObject.SetActive(false);
        return Build.Fill(documents);
    }

    /// <summary>
    /// The biographies page, closed until its tab opens it: a thumbnail per slot, with its view and
    /// use buttons, and the spawner of the biography viewers.
    /// </summary>
    static Biographies Biographies(Transform parent, DryInventory inventory)
    {
        Biographies biographies = Window<Biographies>("Biographies", parent, out Transform page);
        BiographySpawner spawner = Build.Child("Biography Spawner", page).AddComponent<BiographySpawner>();
        Host.Set(spawner, "bioViewerPrefab", Build.Prefab<BiographyViewer>("Biography Viewer").gameObject);
        Host.Set(spawner, "bioEmptyViewerPrefab", Build.Prefab<BiographyViewer>("Biography Empty Viewer").gameObject);
        Host.Set(biographies, "biographySpawner", spawner);

        GameObject container = Build.Child("Thumbnails", page);
        Host.Set(biographies, "biographiesContainer", container);
        // Six thumbnail slots, named Biography 1 to Biography 6, each given the spawner directly,
        // unlike the item slots.
        for (int i = 1; i <= 6; i++)
        {
            TumbnailUseViewButton slot = Slot<TumbnailUseViewButton>("Biography " + i, container.transform);
            Host.Set(slot, "spawner", spawner);
            Select(slot, slot.OnSelect, slot.OnDeselect);
            Transform buttons = Get<RectTransform>(slot, "buttons");
            Wire<BiographyViewButton>("View Biography", buttons, biographies, slot, "bio", b => b.SelectBiography);
            // The view button stores the biographies page and the use button stores the inventory,
            // because Wire picks the field name from the button type.
            Wire<BiographyUseButton>("Use Biography", buttons, inventory, slot, "bio", b => b.SelectBiography);
        }
        biographies.gameObject.SetActive(false);
        return Build.Fill(biographies);
    }

    static CategoryButton Tab(InventoryCategories categories, string name, DryInventory.Category category, DryWindow page)
    {
        CategoryButton tab = Build.Make<CategoryButton>(name, categories.transform);
        Host.Set(tab, "category", category);
        Host.Set(tab, "categories", categories);
        Host.Set(tab, "window", page);
        // Every tab gets the same 300 shift for its window.
        Host.Set(tab, "windowXShift", 300f);
        Build.On(tab, tab.Toggle);
        return tab;
    }

    /// <summary>
    /// A DryWindow whose contents go on its animated window child (returned as window).
    /// </summary>
    static T Window<T>(string name, Transform parent, out Transform window) where T : DryWindow
    {
        T component = Build.Child(name, parent).AddComponent<T>();
        window = Build.Child("Window", component.transform).transform;
        Host.Set(component, "window", window);
        return component;
    }

    /// <summary>
    /// A selectable slot with its buttons panel (the panel's CanvasGroup fades it) and an EventTrigger.
    /// </summary>
    static T Slot<T>(string name, Transform parent) where T : Component
    {
        // The EventTrigger is added here with no entries; Select adds them afterwards.
        T slot = Build.Child(name, parent).AddComponent<T>();
        slot.gameObject.AddComponent<EventTrigger>();
        GameObject buttons = Build.Child("Buttons", slot.transform);
        Host.Set(slot, "buttons", buttons.transform);
        // Fill runs only after buttons and buttonsGroup are set, and the group is read from the
        // new Buttons child.
        Host.Set(slot, "buttonsGroup", buttons.GetComponent<CanvasGroup>());
        return Build.Fill(slot);
    }

    /// <summary>
    /// The slot's EventTrigger entries for selection, as the editor wires them.
    /// </summary>
    static void Select(Component slot, UnityAction<BaseEventData> onSelect, UnityAction<BaseEventData> onDeselect)
    {
        // GetComponent gives null when Slot did not add a trigger first, and the triggers access
        // below would then throw.
        EventTrigger trigger = slot.GetComponent<EventTrigger>();
        // The Select entry is added before the Deselect entry, each with a single listener.
        foreach (var (type, action) in new[] { (EventTriggerType.Select, onSelect), (EventTriggerType.Deselect, onDeselect) })
        {
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(action);
            trigger.triggers.Add(entry);
        }
    }

    /// <summary>
    /// A slot's button: its window, its slot under the field name, and its Button.
    /// </summary>
    static void Wire<T>(string name, Transform buttons, Component window, Component slot, string slotField,
        System.Func<T, UnityAction> onClick) where T : Component
    {
        T button = Build.Child(name, buttons).AddComponent<T>();
        // Only BiographyViewButton stores its window under biographies; any other button type
        // stores it under inventory, which is why the item and biography use buttons are passed
        // the DryInventory.
        Host.Set(button, button is BiographyViewButton ? "biographies" : "inventory", window);
        Host.Set(button, slotField, slot);
        // onClick is called with the new button, so the listener added by Build.On is that
        // instance's method, such as the SelectItem of this slot's View Item button.
        Build.On(button, onClick(button));
    }

    /// <summary>
    /// The popup that shows an object just obtained, with its Continue and View buttons.
    /// </summary>
    public static ObjectPreview Preview(Transform canvas)
    {
        // The popup child returned here holds the texts, the image and both buttons.
        ObjectPreview preview = Window<ObjectPreview>("Object Preview", canvas, out Transform popup);
        preview.gameObject.AddComponent<AudioSource>();
        // Each Text child is named after the field it fills.
        foreach (string text in new[] { "message", "objectName" })
            Host.Set(preview, text, Build.Child(text, popup).AddComponent<Text>());
        Host.Set(preview, "objectPreview", Build.Child("objectPreview", popup).AddComponent<Image>());
        // The CanvasGroup stored for each button is read from the object Build.On returns, and
        // both actions are bound to this preview.
        CanvasGroup proceed = Build.On(popup, "Preview Continue", preview.Continue).GetComponent<CanvasGroup>();
        CanvasGroup view = Build.On(popup, "Preview View", preview.View).GetComponent<CanvasGroup>();
        Host.Set(preview, "continueButton", proceed);
        Host.Set(preview, "viewButton", view);
        return Build.Fill(preview);
    }
}
