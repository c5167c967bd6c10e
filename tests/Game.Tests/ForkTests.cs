/*
 * Tests the Fork command's types and modes on a started game. Each Branch block moves the chart to
 * a location named after it, so Ran tells which branch ran last. RunFork puts the fork before an
 * InventoryControl step that turns a flag on, so After tells whether the block went past the fork.
 * The tests cover decision entries, item, game-plus and citizen conditions, the Wait, Continue and
 * Stop modes, picks from the inventory, biographies and interest areas, and a sequence whose place
 * is kept through a save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ForkTests : StartedCommandTest
{
    /// <summary>
    /// A block that moves the chart to a place of its name (Ran tells the last), then lasts the seconds.
    /// </summary>
    Block Branch(string name, float seconds = 0f)
    {
        Block block = NewBlock(name);
        Command<StageOptions>(block, ("type", StageOptions.Type.Location), ("location", GameScene.Place(name, name)));
        // The black-screen step keeps the branch running for the given seconds, which the mode
        // tests need.
        if (seconds > 0f) Command<ImageOptions>(block, ("type", ImageOptions.Type.BlackScreen), ("duration", seconds));
        return block;
    }

    string Ran { get { return Chart.Location.name; } }

    /// <summary>
    /// A block with the fork, then a command that marks After.
    /// </summary>
    Func<bool> RunFork(Fork.Type type, Fork.Mode mode, params (string, object)[] fields)
    {
        // The flag is cleared first, so After can only be true once the fork's own block reaches
        // its trailing command.
        Inventory.Instance.BeAGoodCitizenAvailable = false;
        Block block = NewBlock("Fork");
        Command<Fork>(block, new (string, object)[] { ("type", type), ("mode", mode) }.Concat(fields).ToArray());
        Command<InventoryControl>(block, ("changeBeAGoodCitizenAvailability", true), ("beAGoodCitizenAvailability", true));
        return Run(block);
    }

    static bool After { get { return Inventory.Instance.BeAGoodCitizenAvailable; } }

    [Fact]
    public void DecisionsRunTheFirstMatchingEntryThatHasABlock()
    {
        Decision made = Asset<Decision>("Made"), open = Asset<Decision>("Open");
        made.Made = true;
        Block a = Branch("A"), b = Branch("B");
        // Traced through: the first entry needs Open made and it is not; the second matches but
        // has no block and is passed over; the third matches and runs B; the fourth is never
        // reached.
        var entries = new List<Fork.DecisionBlock>
        {
            new Fork.DecisionBlock { decision = open, hasToBeMade = true, block = a },
            new Fork.DecisionBlock { decision = made, hasToBeMade = true },
            new Fork.DecisionBlock { decision = made, hasToBeMade = true, block = b },
            new Fork.DecisionBlock { decision = open, block = a },
        };

        Assert.True(RunFork(Fork.Type.Decisions, Fork.Mode.Continue, ("decisions", entries))());
        Assert.Equal("B", Ran);
        Assert.True(After);
    }

    [Fact]
    public void WaitHoldsTheBlockUntilTheChosenOneEndsContinueGoesOnStopEnds()
    {
        Block slow = Branch("Slow", 0.5f);
        // No items are listed, so the HasItems check passes and Slow runs. In Wait mode the
        // trailing step is held until Slow's 0.5 s end, so After is false at 0.25 s and true by
        // 0.6 s.
        Func<bool> ended = RunFork(Fork.Type.HasItems, Fork.Mode.Wait, ("exitBlock", slow));
        Host.Run(0.25f);
        Assert.Equal("Slow", Ran);
        Assert.False(After);
        Host.Run(0.35f);
        Assert.True(ended());
        Assert.True(After);

        // In Continue mode After is set while Slow still runs. The extra 0.6 s lets Slow finish
        // before the Stop case starts it again.
        Assert.True(RunFork(Fork.Type.HasItems, Fork.Mode.Continue, ("exitBlock", slow))());
        Assert.True(After);
        Host.Run(0.6f);

        // In Stop mode the fork's block ends at the fork, so the trailing step never sets After.
        Assert.True(RunFork(Fork.Type.HasItems, Fork.Mode.Stop, ("exitBlock", slow))());
        Assert.False(After);
    }

    [Fact]
    public void ConditionsRunTheExitBlockWhenTheyHoldElseTheDefault()
    {
        Item key = Asset<Item>("Key");
        Block yes = Branch("Yes"), no = Branch("No");
        DryData.Instance.NewGamePlus = true;
        DryData.Instance.GamePlusGame = false;
        DryData.Instance.BeAGoodCitizen = true;

        var picks = new List<string>();
        // The key is not held, NewGamePlus and BeAGoodCitizen are true and GamePlusGame is false.
        // The picks are therefore No, Yes, Yes, No.
        foreach (Fork.Type type in new[] { Fork.Type.HasItems, Fork.Type.NewGamePlus, Fork.Type.BeAGoodCitizen, Fork.Type.GamePlusGame })
        {
            Assert.True(RunFork(type, Fork.Mode.Continue, ("exitBlock", yes), ("defaultBlock", no), ("itemsToHave", new List<Item> { key }))());
            picks.Add(Ran);
        }
        Assert.Equal(new[] { "No", "Yes", "Yes", "No" }, picks);
        Inventory.Instance.Items.Add(key);
        RunFork(Fork.Type.HasItems, Fork.Mode.Continue, ("exitBlock", yes), ("defaultBlock", no), ("itemsToHave", new List<Item> { key }));
        Assert.Equal("Yes", Ran);
    }

    /// <summary>
    /// The player's pick of an inventory slot and a click on one of its buttons.
    /// </summary>
    static void Use(Component slot, string button)
    {
        // The slot is selected first, and half a second passes so its buttons are ready for the
        // click.
        EventSystem.current.SetSelectedGameObject(slot.gameObject);
        Host.Run(0.5f);
        Click(button);
    }

    [Fact]
    public void UseItemShowsTheInventoryAndRunsThePickedItemsBlockOrTheDefaultOrTheExit()
    {
        Item key = Asset<Item>("Key"), coin = Asset<Item>("Coin");
        Inventory.Instance.Items.AddRange(new[] { key, coin });
        DryInventory inventory = Find<DryInventory>();
        InventoryHandler handler = Chart.InventoryHandler;
        (string, object)[] fields = { ("itemReactions", new List<Fork.ItemBlock> { new Fork.ItemBlock { item = key, block = Branch("Door") } }),
            ("defaultBlock", Branch("Nothing")), ("exitBlock", Branch("Leave")) };
        var picks = new List<string>();
        // Three rounds. Slot 0 holds the key, which has a reaction and runs Door. Slot 1 holds the
        // coin, which has none and runs the default, Nothing. The third round closes the inventory
        // and runs the exit block, Leave.
        for (int slot = 0; slot < 3; slot++)
        {
            Func<bool> ended = RunFork(Fork.Type.UseItem, Fork.Mode.Wait, fields);
            Host.Run(1.5f);
            Assert.True(inventory.Position.gameObject.activeSelf);
            if (slot < 2) Use(inventory.GetComponentsInChildren<ItemButtons>()[slot], "Use Item");
            else Click("Inventory Exit");
            RunUntil(ended);
            picks.Add(Ran);
            // The chart's inventory handler is the same object after each round.
            Assert.Same(handler, Chart.InventoryHandler);
        }
        Assert.Equal(new[] { "Door", "Nothing", "Leave" }, picks);
        Assert.False(inventory.Position.gameObject.activeSelf);
    }

    [Fact]
    public void UseBiographyOpensTheBiographiesAndRunsThePickedOnesBlock()
    {
        Biography anna = Asset<Biography>("Anna");
        Inventory.Instance.Biographies.Add(anna);
        RunFork(Fork.Type.UseBiography, Fork.Mode.Continue, ("defaultBlock", Branch("Nothing")),
            ("biosReactions", new List<Fork.BiographyBlock> { new Fork.BiographyBlock { biography = anna, block = Branch("Anna") } }));
        Host.Run(2f);
        // Even in Continue mode the trailing step waits for a biography to be picked; it has not
        // run after two seconds.
        Assert.False(After);

        Use(Find<Biographies>().GetComponentsInChildren<TumbnailUseViewButton>()[0], "Use Biography");
        RunUntil(() => After);
        Assert.Equal("Anna", Ran);
    }

    [Fact]
    public void InterestAreasShowTheForksBackgroundAndRunThePickedAreasBlockBack()
    {
        Background square = Chart.Background, desk = GameScene.Background("Desk", "Desk");
        InspectableArea drawer = desk.gameObject.AddComponent<InspectableArea>();
        drawer.Position = (RectTransform)Build.Child("Drawer", desk.transform).transform;
        desk.InspectableAreas.Add(drawer);
        InvestigationHandler handler = Chart.InvestigationHandler;
        // Wait mode holds the block until the picked area's block has run.
        Func<bool> ended = RunFork(Fork.Type.InterestAreas, Fork.Mode.Wait, ("background", desk), ("defaultBlock", Branch("Nothing")),
            ("areasReactions", new List<Fork.InspectableAreaBlock> { new Fork.InspectableAreaBlock { area = drawer, block = Branch("Drawer") } }));
        Host.Run(2f);
        Assert.Same(desk, Chart.Background);

        EventTrigger hotspot = Screens.Get<RectTransform>(Find<Investigation>(), "areasContainer").GetComponentInChildren<EventTrigger>();
        // The hotspot's click entries are invoked directly, in the place of a pointer click on the
        // drawer.
        foreach (EventTrigger.Entry entry in hotspot.triggers)
            if (entry.eventID == EventTriggerType.PointerClick) entry.callback.Invoke(new BaseEventData(EventSystem.current));
        RunUntil(ended);
        Assert.Equal("Drawer", Ran);
        // Once the fork ends, the chart's background is the square again and its investigation
        // handler is unchanged.
        Assert.Same(square, Chart.Background);
        Assert.Same(handler, Chart.InvestigationHandler);
    }

    [Fact]
    public void SequenceRunsTheNextBlockEachTimeAndKeepsItsPlaceThroughASave()
    {
        // The scene builds three step blocks and a Sequence fork over them, so each run of the
        // fork advances one step.
        Host.RegisterScene(Scenes.Game, () =>
        {
            GameScene.Create();
            DryChart chart = Build.Find<DryChart>();
            var steps = new List<Block>();
            foreach (string name in new[] { "One", "Two", "Three" })
            {
                steps.Add(GameScene.Block(chart, name));
                Command<StageOptions>(steps[steps.Count - 1], ("type", StageOptions.Type.Location), ("location", GameScene.Place(name, name)));
            }
            Command<Fork>(GameScene.Block(chart, "Sequence"), ("type", Fork.Type.Sequence), ("blocksSequence", steps));
        });
        // Each call runs the sequence block on whichever chart is active and reports the location
        // it moved to.
        Func<string> next = () =>
        {
            Block sequence = DryState.ActiveChart.FindBlock("Sequence");
            sequence.GetFlowchart().ExecuteBlock(sequence);
            return DryState.ActiveChart.Location.name;
        };
        DryLoading.Instance.LoadScene(Scenes.Game);
        RunUntil(() => DryState.ActiveChart != null && DryState.ActiveChart.FindBlock("Sequence") != null);
        Host.Run(2f);
        Assert.Equal("One", next());
        Assert.Equal("Two", next());
        DrySaveData save = DryData.Instance.SaveFromAppToData();
        Assert.Equal("Three", next());
        // Once the steps are used up, the sequence keeps running the last one.
        Assert.Equal("Three", next());

        // The save was taken after two steps. Loading it puts the chart back at "Two", and the
        // next run gives "Three", so the sequence's place was restored.
        DryData.Instance.StartCoroutine(DryData.Instance.Load(save));
        RunUntil(() => DryState.ActiveChart != null && DryState.ActiveChart.Location.name == "Two");
        Host.Run(2f);
        Assert.Equal("Three", next());
    }
}
