/*
 * Runs ObtainObject commands in a one-off block and checks the popup, the inventory and what
 * follows in the block. Obtain builds the block with the command and a trailing Mark, executes it
 * and waits 1.5 seconds. The Mark's run count shows whether the block has moved past the popup.
 * The tests then press the popup's buttons and check music ducking, the inventory opening on a
 * document, and a location becoming visitable.
 */
using Fungus;
using UnityEngine;
using Xunit;

public class ObtainTests : GameTest
{
    /// <summary>
    /// field names the serialized field that receives target, so one helper covers items, documents
    /// and locations; mode defaults to Obtain.
    /// </summary>
    static Mark Obtain(ObtainObject.Type type, string field, Object target, ObjectPreview.Mode mode = ObjectPreview.Mode.Obtain)
    {
        Block block = GameScene.Block(DryState.ActiveChart, "Obtain " + target.name);
        ObtainObject obtain = GameScene.Add<ObtainObject>(block);
        Host.Set(obtain, "type", type);
        Host.Set(obtain, "mode", mode);
        Host.Set(obtain, field, target);
        // The Mark sits after the command, so its Runs stays 0 while the command waits on the
        // popup and becomes 1 once the block goes on.
        Mark after = GameScene.Add<Mark>(block);
        block.GetFlowchart().ExecuteBlock(block);
        Host.Run(1.5f);
        return after;
    }

    static bool Shown(ObjectPreview preview)
    {
        return preview.GetComponent<CanvasGroup>().interactable;
    }

    [Fact]
    public void ANewItemIsAddedAndShownOverDuckedMusicUntilContinueAndAnOwnedOneShowsNothing()
    {
        InventoryTests.ShownMenu();
        var music = new AudioClip { name = "Theme" };
        DryAudio.Instance.PlayMusic(music, 0f, 0.8f, true);
        Item key = InventoryTests.Asset<Item>("Key", ("itemName", "Key"));
        ObjectPreview preview = Find<ObjectPreview>();

        Mark after = Obtain(ObtainObject.Type.Item, "item", key);

        Assert.Contains(key, Inventory.Instance.Items);
        Assert.True(Shown(preview));
        Assert.Equal(("You obtained:", "Key"), (preview.Message, preview.ObjectName));
        // Music playing at 0.8 is ducked to 0.08, one tenth of its volume, while the popup is
        // shown.
        Assert.Equal(0.08f, DryAudio.Instance.PlayingAudioList[0].Source.volume, 3);
        Assert.Equal(0, after.Runs);
        // Music started while the popup is shown keeps its own volume.
        DryAudio.Instance.PlayMusic(new AudioClip { name = "Rain" }, 0f, 0.3f, true);
        Click("Preview Continue");
        Host.Run(1.5f);
        Assert.Equal(1, after.Runs);
        Assert.False(Shown(preview));
        // After Continue the ducked track returns to 0.8, and the track started during the popup
        // stays at 0.3 instead of being raised.
        Assert.Equal(0.8f, DryAudio.Instance.PlayingAudioList[0].Source.volume, 3);
        Assert.Equal(0.3f, DryAudio.Instance.PlayingAudioList[1].Source.volume, 3);

        // Obtaining an item already owned skips the popup, so the trailing Mark has run by the
        // time Obtain returns and the list still holds one Key.
        Mark again = Obtain(ObtainObject.Type.Item, "item", key);

        Assert.Equal(1, again.Runs);
        Assert.Single(Inventory.Instance.Items);
    }

    [Fact]
    public void ViewOpensTheInventoryOnTheNewDocumentUntilExit()
    {
        InventoryTests.ShownMenu();
        Document letter = InventoryTests.Asset<Document>("Letter", ("documentName", "Letter"));
        Mark after = Obtain(ObtainObject.Type.Document, "document", letter);

        Click("Preview View");
        // View waits for the inventory to open on the Documents page, given three seconds here.
        Host.Run(3f);

        DryInventory inventory = Find<DryInventory>();
        Assert.True(inventory.InSession() && inventory.Documents.gameObject.activeSelf);
        // The spawner's current title is the document name in upper case, so "Letter" shows as
        // LETTER.
        Assert.Equal("LETTER", inventory.Documents.DocumentSpawner.Current.Title);
        // The block stays paused while the inventory is open and goes on only after Inventory
        // Exit.
        Assert.Equal(0, after.Runs);
        Click("Inventory Exit");
        Host.Run(2f);
        Assert.Equal(1, after.Runs);
        Assert.False(inventory.Position.gameObject.activeSelf);
    }

    [Fact]
    public void ALocationBecomesVisitableWithOnlyContinueOffered()
    {
        InventoryTests.ShownMenu();
        Location dock = GameScene.Place("Dock", "Dock");
        // The dock is added to the Locations list first; the assertion below reads its entry back
        // through GetFor.
        Locations.Instance.LocationsList.Add(new Locations.LocationInfo { location = dock });
        ObjectPreview preview = Find<ObjectPreview>();

        // Update mode shows the "Destination updated:" message and offers Continue without View.
        Obtain(ObtainObject.Type.Location, "location", dock, ObjectPreview.Mode.Update);

        Assert.True(Locations.Instance.GetFor(dock).visitable);
        Assert.Equal(("Destination updated:", "Dock"), (preview.Message, preview.ObjectName));
        Assert.NotNull(Build.Button("Preview Continue"));
        Assert.Null(Build.Button("Preview View"));
    }
}
