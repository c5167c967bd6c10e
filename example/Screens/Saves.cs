using UnityEngine;

public static partial class Screens
{
    /// <summary>
    /// The options window's save slots: the slot and new-save button prefabs, and the save, load and
    /// delete buttons.
    /// </summary>
    public static void SaveSlots(OptionsMenu options)
    {
    }
}
