using UnityEngine;

public static partial class Screens
{
    /// <summary>
    /// The options window: the save slots (with the save button when showSaveButton) and the
    /// settings.
    /// </summary>
    public static OptionsMenu Options(Transform canvas, bool showSaveButton)
    {
        OptionsMenu options = Build.Make<OptionsMenu>("Options", canvas);
        Host.Set(options, "showSaveButton", showSaveButton);
        Host.Set(options, "settings", Build.Make<SettingsMenu>("Settings", options.transform));
        SaveSlots(options);
        return options;
    }
}
