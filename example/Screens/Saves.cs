using UnityEngine;
using UnityEngine.UI;

public static partial class Screens
{
    /// <summary>
    /// The options window's save slots: the slot and new-save button prefabs, and the save, load and
    /// delete buttons.
    /// </summary>
    public static void SaveSlots(OptionsMenu options)
    {
        SlotPrefab(Get<GameObject>(options, "savesGameButtonPrefab"));
        SlotPrefab(Get<GameObject>(options, "addSaveButtonPrefab"));

        Build.On(Get<CanvasGroup>(options, "saveButton"), options.OnSaveSelected);
        Build.On(Get<CanvasGroup>(options, "loadButton"), options.OnLoadSelected);

        CanvasGroup deleteGroup = Get<CanvasGroup>(options, "deleteButton");
        DeleteButton delete = deleteGroup.gameObject.AddComponent<DeleteButton>();
        Host.Set(delete, "deleteLabel", Label(deleteGroup.transform, "Delete Label", "OPTIONS.DELETE"));
        Host.Set(delete, "confirmLabel", Label(deleteGroup.transform, "Confirm Label", "OPTIONS.DELETE.CONFIRM"));
        Get<UnityEngine.EventSystems.EventTrigger.TriggerEvent>(delete, "onConfirmed").AddListener(_ => options.OnDeleteSelected());
        Build.On(deleteGroup, delete.OnSelected);
    }

    /// <summary>
    /// A slot button: the button on the prefab itself, its thumbnail, title and date as children.
    /// </summary>
    static void SlotPrefab(GameObject prefab)
    {
        SavedGameButton slot = prefab.AddComponent<SavedGameButton>();
        Host.Set(slot, "button", prefab.AddComponent<Button>());
        Build.Fill(slot);
    }
}
