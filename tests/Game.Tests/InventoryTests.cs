/*
 * Runs the game scene's inventory through its buttons. It covers items with their viewer, use
 * reactions and used groups, session commands that hold a block, and the documents and biographies
 * tabs, whose texts change with a decision. It also checks the slash-separated biography text and
 * a plain window's show and hide. Assets are built in code, with serialized fields written by
 * name, and marked blocks count the runs of the blocks the game should start. Most tests begin
 * with ShownMenu, which waits until the hub menu takes input.
 */
using System.Collections.Generic;
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class InventoryTests : GameTest
{
    /// <summary>
    /// An asset (item, document, biography, decision) with its serialized fields.
    /// </summary>
    internal static T Asset<T>(string name, params (string field, object value)[] fields) where T : ScriptableObject, new()
    {
        // The new() constraint allows new T; each pair then writes one serialized field by name.
        var asset = new T { name = name };
        foreach (var (field, value) in fields) Host.Set(asset, field, value);
        return asset;
    }

    internal static DryMenu ShownMenu()
    {
        Scenes.Start(Scenes.Game);
        DryMenu menu = Find<DryMenu>();
        RunUntil(() => menu.GetComponent<CanvasGroup>().interactable);
        return menu;
    }

    /// <summary>
    /// Selects a slot as the player's click does (its EventTrigger hears it, the last selection is left).
    /// </summary>
    static void Select(Component slot)
    {
        EventSystem.current.SetSelectedGameObject(slot.gameObject);
        Host.Run(0.5f);
    }

    static string Text(Component owner, string field)
    {
        return Screens.Get<Text>(owner, field).text;
    }

    static DryInventory Open()
    {
        Click("inventoryButton");
        // The inventory is searched only after 1.5 s of its opening.
        Host.Run(1.5f);
        return Find<DryInventory>();
    }

    /// <summary>
    /// A block of the active chart that marks its runs.
    /// </summary>
    internal static Block Marked(string name, out Mark mark)
    {
        Block block = GameScene.Block(DryState.ActiveChart, name);
        mark = GameScene.Add<Mark>(block);
        return block;
    }

    [Fact]
    public void UsingAnItemRunsItsReactionAndMarksItsGroupsTillTheCompleteBlock()
    {
        DryMenu menu = ShownMenu();
        DryChart chart = DryState.ActiveChart;
        // Map has no fields set, and no reaction is registered for it.
        Item key = Asset<Item>("Key", ("itemName", "Key"), ("description", "A rusty key")), map = Asset<Item>("Map");
        Inventory.Instance.Items.AddRange(new[] { key, map });
        var reaction = new ItemReactions.ItemReaction { Block = Marked("Key Reaction", out Mark reacted) };
        Host.Set(reaction, "item", key);
        chart.ItemReactions.Reactions.Add(reaction);
        ItemReactionsHandler handler = chart.ItemReactionsHandler;
        // Two groups to use: Key together with a Card that is never in the inventory, and Map
        // alone.
        Host.Set(handler, "toUse", new[]
        {
            new ItemReactionsHandler.ItemUseInfo { items = new List<Item> { key, Asset<Item>("Card") } },
            new ItemReactionsHandler.ItemUseInfo { items = new List<Item> { map } }
        });
        Host.Set(handler, "completeBlock", Marked("All Used", out Mark completed));
        Host.Set(handler, "notCompleteBlock", Marked("Not Yet", out Mark notYet));
        Host.Set(handler, "autoOpenMenu", true);

        DryInventory inventory = Open();
        ItemButtons[] slots = inventory.GetComponentsInChildren<ItemButtons>();
        // Slots follow the inventory's order; the third is empty.
        Assert.Equal(new[] { key, map, null }, slots.Take(3).Select(s => s.Item));
        Assert.Equal("No item selected", Text(Object.FindObjectsOfType<ItemViewer>().Single(), "itemName"));
        Select(slots[0]);
        Click("View Item");
        Host.Run(1f);
        ItemViewer viewer = Object.FindObjectsOfType<ItemViewer>().Single();
        // The viewer shows the item name upper-cased.
        Assert.Equal(("KEY", "A rusty key"), (Text(viewer, "itemName"), Text(viewer, "itemDescription")));
        Click("View Item");
        Host.Run(1f);
        // Viewing the same item again keeps the single viewer rather than adding another.
        Assert.Same(viewer, Object.FindObjectsOfType<ItemViewer>().Single());

        Click("Use Item");
        RunUntil(() => menu.GetComponent<CanvasGroup>().interactable);
        Assert.False(inventory.Position.gameObject.activeSelf);
        // Using the key runs its reaction and, with a group still open, the not-complete block;
        // the inventory closes and the menu takes input again.
        Assert.Equal((1, 1, 0), (reacted.Runs, notYet.Runs, completed.Runs));
        Open();
        Select(slots[1]);
        Click("Use Item");
        Host.Run(1.5f);

        // Using the map runs the complete block, so the key's group counts as used without the
        // Card.
        Assert.Equal((1, 1), (notYet.Runs, completed.Runs));
        handler.Save(out DataBag data);
        // Each group is saved under its item names, each followed by a semicolon, with True as its
        // used state.
        Assert.Equal(new[] { "Key;Card;", "Map;" }, data.keys);
        Assert.Equal(new[] { "True", "True" }, data.values);
    }

    [Fact]
    public void WithoutAHandlerTheChartsReactionAnswersAndASessionHoldsItsBlockUntilExit()
    {
        DryMenu menu = ShownMenu();
        DryChart chart = DryState.ActiveChart;
        // Without a handler, using an item still closes the inventory and hands input back to the
        // menu.
        chart.ItemReactionsHandler = null;
        Inventory.Instance.Items.Add(Asset<Item>("Key"));
        DryInventory inventory = Open();
        Select(inventory.GetComponentsInChildren<ItemButtons>()[0]);

        Click("Use Item");
        RunUntil(() => menu.GetComponent<CanvasGroup>().interactable);
        Assert.False(inventory.Position.gameObject.activeSelf);

        Block session = GameScene.Block(chart, "Session");
        // One command opens a session and the next waits on it, so the Mark after them shows when
        // the wait ends.
        Host.Set(GameScene.Add<InventoryOptions>(session), "type", InventoryOptions.Type.OpenSession);
        Host.Set(GameScene.Add<InventoryOptions>(session), "type", InventoryOptions.Type.WaitSession);
        Mark after = GameScene.Add<Mark>(session);
        chart.ExecuteBlock(session);
        Host.Run(2f);
        // After two seconds the wait still holds: the inventory is shown and the Mark has not run.
        Assert.True(inventory.InSession() && inventory.Position.gameObject.activeSelf);
        Assert.Equal(0, after.Runs);

        // Exiting the inventory ends the session, releases the wait and hides the panel.
        Click("Inventory Exit");
        Host.Run(1.5f);

        Assert.Equal(1, after.Runs);
        Assert.False(inventory.InSession() || inventory.Position.gameObject.activeSelf);
    }

    [Fact]
    public void TabsOpenTheDocumentsAndBiographiesPagesWhoseVariableTextsFollowTheirDecision()
    {
        ShownMenu();
        Decision read = Asset<Decision>("Read");
        // Both variable assets switch to their alternative text once the Read decision is made.
        Document letter = Asset<VariableDocument>("Letter", ("documentName", "Letter"), ("contents", "Dear John"),
            ("alternativeContents", "Dear Jane"), ("alternativeTrigger", read));
        Biography julie = Asset<VariableBiography>("Julie", ("characterName", "Julie"), ("quote", "Hi"), ("age", 30),
            ("profile", "Nurse"), ("alternativeProfile", "Spy"), ("alternativeTrigger", read));
        Inventory.Instance.Documents.AddRange(new[] { letter, Asset<Document>("Map", ("documentName", "Map")) });
        Inventory.Instance.Biographies.Add(julie);
        DryInventory inventory = Open();

        Click("Documents Tab");
        Host.Run(1.5f);
        // The Documents tab slides the panel to x = 300, compared to one decimal place, and blocks
        // the category group.
        Assert.Equal(300f, inventory.Position.localPosition.x, 1);
        Assert.False(inventory.NotInteractableOnCategory.interactable);
        DocumentButton[] buttons = inventory.Documents.GetComponentsInChildren<DocumentButton>();
        // Empty slots are labelled Empty.
        Assert.Equal(new[] { "Letter", "Map", "Empty" }, buttons.Take(3).Select(b => Text(b, "nameLabel")));
        Click("Document 1");
        Host.Run(1f);
        DocumentViewer viewer = inventory.Documents.DocumentSpawner.Current;
        Assert.Equal(("LETTER", "Dear John"), (viewer.Title, Text(viewer, "contents")));
        Click("Document 1");
        // Clicking the shown document again keeps the same viewer.
        Assert.Same(viewer, inventory.Documents.DocumentSpawner.Current);
        // Once the decision is made, showing another document and then returning rebuilds the
        // letter with its alternative text.
        read.Made = true;
        Click("Document 2");
        Click("Document 1");
        Host.Run(1f);
        Assert.Equal("Dear Jane", Text(inventory.Documents.DocumentSpawner.Current, "contents"));

        Click("Biographies Tab");
        Host.Run(1.5f);
        Assert.False(inventory.Documents.gameObject.activeSelf);
        Select(inventory.Biographies.GetComponentsInChildren<TumbnailUseViewButton>()[0]);
        Click("View Biography");
        Host.Run(1f);
        BiographyViewer bio = inventory.Biographies.BiographySpawner.Current;
        // The quote is wrapped in double quotes and the age shown as text. The profile is the
        // alternative one because the decision was already made.
        Assert.Equal(("Julie", "\"Hi\"", "30", "Spy"), (Text(bio, "characterName"), Text(bio, "quote"), Text(bio, "age"), Text(bio, "profile")));

        // Clicking the open tab again slides the panel back to 0, frees the category group and
        // hides the page.
        Click("Biographies Tab");
        Host.Run(2f);
        Assert.Equal(0f, inventory.Position.localPosition.x, 1);
        Assert.True(inventory.NotInteractableOnCategory.interactable);
        Assert.False(inventory.Biographies.gameObject.activeSelf);
    }

    [Fact]
    public void ABiographysTranslationKeepsASlashInItsLastField()
    {
        Biography anna = Asset<Biography>("Anna");
        // Fields are split on slashes: the second is the name and the fifth the profile.
        // Everything after the fifth slash stays together as the biography, slash included.
        anna.SetStandardText("ANNA/Anna/Ciao/1990/Infermiera/Nata a Torino/Milano");
        Assert.Equal(("Anna", "Infermiera", "Nata a Torino/Milano"), (anna.GetCharacterName(), anna.getProfile(), anna.getBiography()));
        // A text with only two fields leaves the earlier biography in place.
        anna.SetStandardText("ANNA/Anna");
        Assert.Equal("Nata a Torino/Milano", anna.getBiography());
    }

    [Fact]
    public void AWindowWithoutItsMainWindowShowsAndHides()
    {
        GameObject go = new GameObject("Plain Window");
        // The object is inactive when DryWindow is added, so the component's Awake waits until
        // toAnimate is set and the object is activated.
        go.SetActive(false);
        DryWindow window = go.AddComponent<DryWindow>();
        Host.Set(window, "toAnimate", new List<RectTransform> { (RectTransform)Build.Child("Entry", go.transform).transform });
        go.SetActive(true);
        int done = 0;
        window.StartCoroutine(window.Show(() => done++));
        Host.Run(1f);
        // Show calls its callback once and leaves the window interactable; Hide calls it again and
        // makes it not interactable.
        Assert.Equal((1, true), (done, go.GetComponent<CanvasGroup>().interactable));
        window.StartCoroutine(window.Hide(() => done++));
        Host.Run(1f);
        Assert.Equal((2, false), (done, go.GetComponent<CanvasGroup>().interactable));
    }
}
