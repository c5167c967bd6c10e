using System;
using System.Collections.Generic;
using Fungus;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// A game scene: the state with one chart whose checkpoint hands play to the player (Playground)
/// with the hub menu, the chart's stage, places, handlers and dialog, the scene's registries, and
/// every screen the scripts offer, each registered with the scene's proxy.
/// </summary>
public static class GameScene
{
    public static void Create()
    {
        Transform canvas = Scenes.Canvas("Game Canvas");
        DryProxy proxy = Build.Child("Proxy", null).AddComponent<DryProxy>();
        Host.Set(proxy, "scope", DryProxy.Scope.Global);

        Location square = Place("Square", "Square");
        DryChart chart = Chart("Chart", canvas, square);
        Block start = Block(chart, "Start");
        Add<Playground>(start);
        chart.Checkpoint = start;

        DryState state = Build.Child("State", null).AddComponent<DryState>();
        Host.Set(state, "charts", new[] { chart });
        Host.Set(state, "chapterName", "Chapter 1");

        Locations locations = state.gameObject.AddComponent<Locations>();
        locations.LocationsList.Add(new Locations.LocationInfo { location = square, destinationChart = chart, visitable = true, position = Build.Child("Square Marker", canvas).transform as RectTransform });
        state.gameObject.AddComponent<Decisions>();
        state.gameObject.AddComponent<Diary>();
        state.gameObject.AddComponent<DryMusic>();

        Screens.All(canvas, proxy);
    }

    /// <summary>
    /// A location asset, registered under Resources as the saves look it up.
    /// </summary>
    public static Location Place(string name, string shownName)
    {
        // An asset outlives scene loads: the scene built again finds the one registered before.
        if (Resources.Load("Locations/" + name) is Location known) return known;
        var location = new Location { name = name };
        Host.Set(location, "locationName", shownName);
        Host.RegisterResource("Locations/" + name, location);
        return location;
    }

    /// <summary>
    /// A chart with its stage (portrait canvas, positions, background layer, the animated portrait
    /// controller), its handlers, its background with its area flowchart, its item reactions (by
    /// default back to the menu) and dialog options, and a say dialog.
    /// </summary>
    public static DryChart Chart(string name, Transform canvas, Location location)
    {
        var go = new GameObject(name);
        DryChart chart = go.AddComponent<DryChart>();
        DryStage stage = go.GetComponent<DryStage>();

        GameObject portraits = Build.Child(name + " Portraits", canvas);
        Host.Set(stage, "portraitCanvas", portraits.AddComponent<Canvas>());
        var positions = new List<RectTransform>();
        foreach (string position in new[] { "Left", "Middle", "Right" })
        {
            var rect = (RectTransform)Build.Child(position, portraits.transform).transform;
            rect.anchoredPosition = new Vector2(400 * (positions.Count - 1), 0);
            positions.Add(rect);
        }
        Host.Set(stage, "positions", positions);
        Host.Set(stage, "defaultPosition", positions[1]);
        Host.Set(stage, "backgroundLayer", Build.Child(name + " Background Layer", canvas).transform);
        Build.Child("Portrait Controller", go.transform).AddComponent<AnimatedPortraitController>();

        GameObject handlers = Build.Child(name + " Handlers", go.transform);
        Host.Set(chart, "menuHandler", Handler<MenuHandler>(handlers, name));
        Host.Set(chart, "inventoryHandler", Handler<InventoryHandler>(handlers, name));
        Host.Set(chart, "investigationHandler", Handler<InvestigationHandler>(handlers, name));
        Host.Set(chart, "dialogOptionsHandler", Handler<DialogOptionsHandler>(handlers, name));
        Host.Set(chart, "cityMapHandler", Handler<CityMapHandler>(handlers, name));
        Host.Set(chart, "itemReactionsHandler", Handler<ItemReactionsHandler>(handlers, name));
        Host.Set(chart, "logHandler", Handler<LogHandler>(handlers, name));
        Host.Set(chart, "diaryHandler", Handler<DiaryHandler>(handlers, name));
        Host.Set(chart, "optionsHandler", Handler<OptionsMenuHandler>(handlers, name));

        chart.Location = location;
        Background background = Background(name + " Background", location.LocationName);
        chart.SetBackgroundReference(background);
        chart.ItemReactions = Build.Child(name + " Item Reactions", go.transform).AddComponent<ItemReactions>();
        chart.ItemReactions.DefaultReaction.Block = Block(chart, "No Reaction");
        Add<MenuOptions>(chart.ItemReactions.DefaultReaction.Block);
        chart.DialogOptions = Build.Child(name + " Dialog Options", go.transform).AddComponent<DialogOptions>();
        Host.Set(chart, "defaultDryDialog", Screens.Dialog(canvas, name + " Dialog"));
        return chart;
    }

    /// <summary>
    /// An animated character with its portrait prefab (a StageCharacter over a SkeletonAnimation),
    /// its art facing left.
    /// </summary>
    public static AnimatedCharacter Character(string name, string defaultAnimation)
    {
        GameObject prefab = Build.Prefab(name + " Portrait");
        prefab.AddComponent<StageCharacter>();
        prefab.AddComponent<SkeletonAnimation>();
        AnimatedCharacter character = Build.Child(name, null).AddComponent<AnimatedCharacter>();
        Host.Set(character, "nameText", name);
        Host.Set(character, "defaultAnimation", defaultAnimation);
        Host.Set(character, "portraitsFace", FacingDirection.Left);
        Host.Set(character, "characterPrefab", prefab);
        return character;
    }

    static T Handler<T>(GameObject handlers, string chart) where T : Handler
    {
        T handler = handlers.AddComponent<T>();
        Host.Set(handler, "handlerName", chart + " " + typeof(T).Name);
        return handler;
    }

    /// <summary>
    /// A background: its animated prefab, its thumbnail, and a flowchart for its areas' blocks.
    /// </summary>
    public static Background Background(string name, string locationName)
    {
        GameObject go = Build.Child(name, null);
        go.AddComponent<Flowchart>();
        Background background = go.AddComponent<Background>();
        Host.Set(background, "locationName", locationName);
        Host.Set(background, "version", "idle");
        Host.Set(background, "image", Build.BlankSprite(name));
        Host.Set(background, "backgroundPrefab", Build.Prefab<SkeletonAnimation>(name).gameObject);
        return background;
    }

    public static Block Block(Flowchart chart, string name)
    {
        Block block = chart.gameObject.AddComponent<Block>();
        block.BlockName = name;
        return block;
    }

    /// <summary>
    /// A command at the end of the block (commands live on the flowchart's object, as in Fungus).
    /// </summary>
    public static T Add<T>(Block block) where T : Command
    {
        T command = block.gameObject.AddComponent<T>();
        block.CommandList.Add(command);
        return command;
    }
}
