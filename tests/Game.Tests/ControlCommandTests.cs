/*
 * StartedCommandTest opens the game in its constructor. Because xUnit creates a new test class
 * instance for each test, every test starts from a fresh game scene. ControlCommandTests runs
 * commands that rewrite the active chart's handlers, its background's inspectable areas, the
 * inventory, item reactions and the city's locations. Each test builds one command, runs its block
 * through Run and checks that the block ended at once. It then checks which values changed and
 * which were left alone.
 */
using System;
using System.Collections.Generic;
using Fungus;
using UnityEngine;
using Xunit;

/// <summary>
/// The game scene started; blocks made on its chart and run, and the assets their commands name.
/// </summary>
public abstract class StartedCommandTest : CommandTest
{
    protected StartedCommandTest()
    {
        StartGame();
    }

    protected Block NewBlock(string name = "Test")
    {
        return GameScene.Block(Chart, name);
    }

    /// <summary>
    /// Runs the block on the chart; the result tells whether the last block run has ended.
    /// </summary>
    protected Func<bool> Run(Block block)
    {
        // The block starts now, while the returned function reads Done only when it is called.
        Execute(block);
        return () => Done;
    }

    protected static T Asset<T>(string name) where T : ScriptableObject, new()
    {
        // Only the name is set; the asset carries no other data.
        return new T { name = name };
    }
}

public class ControlCommandTests : StartedCommandTest
{
    [Fact]
    public void HandlersOptionsSwapsTheActiveChartsHandlersAndKeepsTheUnset()
    {
        var menu = Chart.gameObject.AddComponent<MenuHandler>();
        var inventory = Chart.gameObject.AddComponent<InventoryHandler>();
        Host.Set(inventory, "handlerName", "Fork Inventory");
        CityMapHandler map = Chart.CityMapHandler;
        Block block = NewBlock();
        // The city map handler is left unset in the command and keeps its value. The save records
        // the inventory handler by its handlerName.
        Command<HandlersOptions>(block, ("menuHandler", menu), ("inventoryHandler", inventory));

        Assert.True(Run(block)());
        Assert.Same(menu, Chart.MenuHandler);
        Assert.Same(inventory, Chart.InventoryHandler);
        Assert.Same(map, Chart.CityMapHandler);
        var saved = new DryChartData();
        saved.Save(Chart);
        Assert.Equal("Fork Inventory", saved.inventoryHandler);
    }

    [Fact]
    public void InterestAreasControlChangesOnlyFlaggedValuesOfTheBackgroundsAreas()
    {
        Background background = Chart.Background;
        var area = background.gameObject.AddComponent<InspectableArea>();
        var stranger = Chart.gameObject.AddComponent<InspectableArea>();
        background.InspectableAreas.Add(area);
        Block target = NewBlock("Area");
        var place = (RectTransform)new GameObject("Spot").transform;
        Block block = NewBlock();
        // Only flagged values change. The area's active stays true because changeActive is off,
        // while its block, investigated and position change. The stranger is not in the
        // background's list, so its entry has no effect even with changeActive set.
        Command<InterestAreasControl>(block, ("background", background), ("areaEntries", new List<InterestAreasControl.InspectableAreaEntry>
        {
            new InterestAreasControl.InspectableAreaEntry { area = area, changeBlock = true, block = target, active = false,
                changeInvestigated = true, investigated = true, changePosition = true, position = place },
            new InterestAreasControl.InspectableAreaEntry { area = stranger, changeActive = true, active = false },
        }));

        Assert.True(Run(block)());
        Assert.Same(target, area.Block);
        Assert.True(area.Active);
        Assert.True(area.Investigated);
        Assert.Same(place, area.Position);
        Assert.True(stranger.Active);
    }

    [Fact]
    public void InventoryControlClearsAddsWithoutDuplicatesThenRemoves()
    {
        Item key = Asset<Item>("Key"), knife = Asset<Item>("Knife"), old = Asset<Item>("Old");
        Document letter = Asset<Document>("Letter");
        Biography bio = Asset<Biography>("Bio");
        Inventory.Instance.Items.Add(old);
        Inventory.Instance.Documents.Add(letter);
        Block block = NewBlock();
        // Old is cleared, and adding key twice plus knife gives one of each. Knife is then
        // removed, leaving only key. The letter that was already held ends up listed once.
        Command<InventoryControl>(block, ("removeAllItems", true), ("itemsToAdd", new List<Item> { key, key, knife }),
            ("itemsToRemove", new List<Item> { knife }), ("documentsToAdd", new List<Document> { letter }),
            ("biographiesToAdd", new List<Biography> { bio }), ("changeBeAGoodCitizenAvailability", true), ("beAGoodCitizenAvailability", true));

        Assert.True(Run(block)());
        Assert.Equal(new[] { key }, Inventory.Instance.Items);
        Assert.Equal(new[] { letter }, Inventory.Instance.Documents);
        Assert.Equal(new[] { bio }, Inventory.Instance.Biographies);
        Assert.True(Inventory.Instance.BeAGoodCitizenAvailable);
    }

    [Fact]
    public void ItemReactionsControlSetsTheDefaultAndTheListedItemsBlocks()
    {
        Item key = Asset<Item>("Key"), stranger = Asset<Item>("Stranger");
        var reaction = new ItemReactions.ItemReaction();
        Host.Set(reaction, "item", key);
        ItemReactions reactions = Chart.ItemReactions;
        reactions.Reactions.Add(reaction);
        Block onKey = NewBlock("On Key"), fallback = NewBlock("Fallback");
        Block block = NewBlock();
        // The stranger has no existing reaction, so its entry adds nothing and it falls back to
        // the default. The key's reaction is repointed, and the list still holds one reaction.
        Command<ItemReactionsControl>(block, ("itemReactions", reactions), ("changeDefaultReaction", true), ("defaultReaction", fallback),
            ("reactions", new List<ItemReactionsControl.ItemReactionEntry>
            {
                new ItemReactionsControl.ItemReactionEntry { item = stranger, block = onKey },
                new ItemReactionsControl.ItemReactionEntry { item = key, block = onKey },
            }));

        Assert.True(Run(block)());
        Assert.Same(onKey, reactions.GetFor(key, true));
        Assert.Same(fallback, reactions.GetFor(stranger, true));
        Assert.Single(reactions.Reactions);
    }

    [Fact]
    public void LocationsControlDisablesAllThenOpensTheListedOnes()
    {
        Locations.LocationInfo square = Locations.Instance.LocationsList[0];
        Location port = GameScene.Place("Port", "Port"), stranger = GameScene.Place("Far", "Far");
        var portInfo = new Locations.LocationInfo { location = port };
        Locations.Instance.LocationsList.Add(portInfo);
        Block block = NewBlock();
        // disableAll makes Square unvisitable and clears its chart. Port, already in the list, is
        // opened with this chart, while Far is not in the list and is not added.
        Command<LocationsControl>(block, ("disableAll", true), ("locations", new List<LocationsControl.LocationEntry>
        {
            new LocationsControl.LocationEntry { location = port, destinationChart = Chart, visitable = true },
            new LocationsControl.LocationEntry { location = stranger, destinationChart = Chart, visitable = true },
        }));

        Assert.True(Run(block)());
        Assert.False(square.visitable);
        Assert.Null(square.destinationChart);
        Assert.True(portInfo.visitable);
        Assert.Same(Chart, portInfo.destinationChart);
        Assert.Null(Locations.Instance.GetFor(stranger));
    }
}
