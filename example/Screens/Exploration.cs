using Fungus;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Screens
{
    /// <summary>
    /// The investigation: its close button, and the hotspot prefab whose selection focuses the cursor.
    /// </summary>
    public static Investigation Investigation(Transform canvas)
    {
        GameObject prefab = Build.Prefab("Investigable Area");
        InvestigableArea area = prefab.AddComponent<InvestigableArea>();
        Host.Set(area, "canvasGroup", prefab.GetComponent<CanvasGroup>());
        Build.Fill(area);
        EventTrigger trigger = prefab.AddComponent<EventTrigger>();
        Trigger(trigger, EventTriggerType.Select, area.OnSelect);
        Trigger(trigger, EventTriggerType.Deselect, area.OnDeselect);

        Investigation investigation = Build.Child("Investigation", canvas).AddComponent<Investigation>();
        Host.Set(investigation, "areaPrefab", prefab);
        Build.Fill(investigation);
        Build.On(Get<RectTransform>(investigation, "closeButton"), investigation.OnExitButton).name = "Close Investigation";
        return investigation;
    }

    static void Trigger(EventTrigger trigger, EventTriggerType type, UnityAction<BaseEventData> call)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(call);
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// The dialog options: the close button, and the option prefab (a button with its text, halo
    /// and mandatory mark).
    /// </summary>
    public static DialogOptionsMenu DialogOptionsMenu(Transform canvas)
    {
        GameObject prefab = Build.Prefab("Option");
        OptionContainer option = prefab.AddComponent<OptionContainer>();
        GameObject button = Build.Child("Button", prefab.transform);
        Host.Set(option, "innerButton", button.transform);
        Host.Set(option, "actionButton", button.AddComponent<Button>());
        Host.Set(option, "buttonText", Build.Child("Text", button.transform).AddComponent<Text>());
        Build.Fill(option);
        // The mark shows only on mandatory options, which colour it.
        option.MandatoryMark.text = "!";
        option.MandatoryMark.color = Color.clear;

        DialogOptionsMenu menu = Build.Child("Dialog Options", canvas).AddComponent<DialogOptionsMenu>();
        Host.Set(menu, "optionPrefab", prefab);
        Build.Fill(menu);
        Build.On(Get<RectTransform>(menu, "closeButton"), menu.OnExitButton).name = "Close Dialog Options";
        return menu;
    }

    /// <summary>
    /// The city map: the marker prefab (rings, hover label, button), a bridge picture for the
    /// travel, and the back button.
    /// </summary>
    public static CityMap CityMap(Transform canvas)
    {
        GameObject prefab = Build.Prefab("Location Marker");
        prefab.AddComponent<Button>();
        prefab.AddComponent<HoverLabel>();
        LocationMarker marker = Build.Fill(prefab.AddComponent<LocationMarker>());
        // Only the current location shows this one (SetCurrent).
        Get<Image>(marker, "currentMarker").gameObject.SetActive(false);

        CityMap map = Build.Child("City Map", canvas).AddComponent<CityMap>();
        Host.Set(map, "locationPrefab", prefab);
        Host.Set(map, "bridgeImages", new[] { Build.BlankSprite("Bridge") });
        Build.Fill(map);
        Build.On(Get<RectTransform>(map, "window"), "Close City Map", map.OnExitButton);
        return map;
    }

    /// <summary>
    /// The caption panel that describes what the player looks at, its text inside the group it fades.
    /// </summary>
    public static DryInspect Inspect(Transform canvas)
    {
        DryInspect inspect = Build.Make<DryInspect>("Inspect", canvas);
        Text caption = Build.Child("Caption", Get<CanvasGroup>(inspect, "canvasGroup").transform).AddComponent<Text>();
        Host.Set(inspect, "writer", caption.gameObject.AddComponent<Writer>());
        return inspect;
    }
}
