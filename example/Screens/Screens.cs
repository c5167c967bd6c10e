using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screens of a game scene, each made with its class and the objects its fields ask for.
/// </summary>
public static partial class Screens
{
    /// <summary>
    /// Every screen of the game scene, the hub menu over them, and the proxy's entries for those the
    /// commands and handlers reach through DryProxy.
    /// </summary>
    public static void All(Transform canvas, DryProxy proxy)
    {
        OptionsMenu options = Options(canvas, true);
        DryInventory inventory = Inventory(canvas);
        Investigation investigation = Investigation(canvas);
        DialogOptionsMenu dialogOptions = DialogOptionsMenu(canvas);
        CityMap map = CityMap(canvas);
        DryLog log = Log(canvas);
        DiaryViewer diary = Diary(canvas);
        BeAGoodCitizen good = BeAGoodCitizen(canvas);
        DryMenu menu = Menu(canvas, inventory, good, investigation, dialogOptions, map, options, log, diary);
        Prompt(canvas);
        Register(proxy, menu, inventory, investigation, dialogOptions, Choice(canvas), Preview(canvas), Inspect(canvas),
                 Tutorials(canvas), Pairings(canvas), RebuildSignal(canvas), DecisionsPanel(canvas));
        Images(canvas);
        Text(canvas);
        Strongbox(canvas);
        HackGrid(canvas);
        KeyDecision(canvas);
        GameOver(canvas);
        Effects(canvas, proxy);
    }

    /// <summary>
    /// Adds an entry for each component to the proxy, under the component's type.
    /// </summary>
    public static void Register(DryProxy proxy, params Component[] components)
    {
        foreach (Component component in components)
        {
            var entry = proxy.gameObject.AddComponent<ProxyEntry>();
            entry.id = component.name;
            entry.type = component.GetType();
            entry.typeName = entry.type.FullName;
            entry.entry = component;
            if (!proxy.HasEntries(entry.type)) proxy.Entries.Add(new DryProxy.TypeEntries(entry.type));
            proxy.EntriesFor(entry.type).Add(entry);
        }
    }

    /// <summary>
    /// The hub menu: a button per window, each with the label for when it can open and when not.
    /// </summary>
    public static DryMenu Menu(Transform canvas, DryInventory inventory, BeAGoodCitizen good, Investigation investigation,
        DialogOptionsMenu dialogOptions, CityMap map, OptionsMenu options, DryLog log, DiaryViewer diary)
    {
        DryMenu menu = Build.Make<DryMenu>("Menu", canvas);
        Host.Set(menu, "inventory", inventory);
        Host.Set(menu, "beAGoodCitizen", good);
        Host.Set(menu, "investigation", investigation);
        Host.Set(menu, "dialogOptions", dialogOptions);
        Host.Set(menu, "cityMap", map);
        Host.Set(menu, "optionsMenu", options);
        Host.Set(menu, "logMenu", log);
        Host.Set(menu, "diaryMenu", diary);
        MenuButton(menu, "inventoryButton", "INVENTORY", menu.OnInventoryButton);
        MenuButton(menu, "searchButton", "SEARCH", menu.OnSearchButton);
        MenuButton(menu, "dialogButton", "DIALOGS", menu.OnDialogsButton);
        MenuButton(menu, "mapButton", "MAP", menu.OnMapButton);
        MenuButton(menu, "optionsButton", "OPTIONS", menu.OnOptionsButton);
        MenuButton(menu, "logButton", "LOG", menu.OnLogButton);
        MenuButton(menu, "diaryButton", "DIARY", menu.OnDiaryButton);
        MenuButton(menu, "beAGoodCitizienButton", "BEAGOODCITIZEN", menu.OnBeAGoodCitizenButton);
        return menu;
    }

    static void MenuButton(DryMenu menu, string field, string id, UnityEngine.Events.UnityAction onClick)
    {
        var rect = Get<RectTransform>(menu, field);
        Build.On(rect, onClick);
        DryMenuButton button = rect.gameObject.AddComponent<DryMenuButton>();
        Host.Set(button, "enabledLabel", Label(rect, "Enabled Label", "MENU." + id));
        Host.Set(button, "disabledLabel", Label(rect, "Disabled Label", "MENU." + id + ".DISABLED"));
    }

    /// <summary>
    /// A hover label; its label object comes from the shared HoverLabel prefab, as in the game.
    /// </summary>
    public static HoverLabel Label(Transform parent, string name, string id)
    {
        HoverLabel label = Build.Child(name, parent).AddComponent<HoverLabel>();
        Host.Set(label, "id", id);
        return label;
    }

    /// <summary>
    /// A serialized field's value, as the scene wiring reads it back.
    /// </summary>
    public static T Get<T>(object target, string field)
    {
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new System.MissingFieldException(target.GetType().Name, field);
    }
}
