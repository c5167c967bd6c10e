/*
 * Drives the hub menu through its buttons and checks which window ends up taking input. Shown
 * reads a window's CanvasGroup interactable flag, and Enabled reads a menu button's enabled label.
 * Each test starts from InventoryTests.ShownMenu, then clicks and advances Host time.
 */
using Fungus;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// A window counts as shown only while its CanvasGroup takes input, so a window that is faded
    /// in but not interactable reads as hidden.
    /// </summary>
    static bool Shown(Component window)
    {
        return window.GetComponent<CanvasGroup>().interactable;
    }

    static bool Enabled(string button)
    {
        return Build.Button(button).GetComponent<DryMenuButton>().EnabledLabel.enabled;
    }

    [Fact]
    public void TheButtonsOpenTheirWindowsAndAWindowThatCannotOpenStaysShut()
    {
        DryMenu menu = InventoryTests.ShownMenu();
        Assert.True(Enabled("inventoryButton") && Enabled("logButton"));
        Assert.False(Enabled("searchButton") || Enabled("mapButton"));
        Assert.Null(Build.Button("beAGoodCitizienButton"));

        // Search is disabled, so clicking it must leave the menu shown rather than hiding it for a
        // window.
        Click("searchButton");
        Host.Run(1f);
        Assert.True(Shown(menu));

        Click("inventoryButton");
        Host.Run(1.5f);
        Assert.False(Shown(menu));
        // Both the inventory's group and its Position object are checked, because the exit below
        // deactivates Position.
        Assert.True(Shown(menu.InventoryMenu) && menu.InventoryMenu.Position.gameObject.activeSelf);

        Click("Inventory Exit");
        Host.Run(1.5f);
        Assert.True(Shown(menu));
        Assert.False(menu.InventoryMenu.Position.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheHandlersBlockRunsFirstAndItsFlagSaysWhetherTheWindowOpens(bool open)
    {
        DryMenu menu = InventoryTests.ShownMenu();
        MenuHandler handler = DryState.ActiveChart.MenuHandler;
        // The handler's inventoryBlock is replaced by a block carrying a Mark, so its run count
        // shows when the click reaches it.
        Host.Set(handler, "inventoryBlock", InventoryTests.Marked("Before Inventory", out Mark mark));
        Host.Set(handler, "openInventory", open);

        Click("inventoryButton");
        Host.Run(0.2f);
        // After 0.2 seconds the block has not run yet; it has run once after the further 1.5
        // seconds.
        Assert.Equal(0, mark.Runs);
        Host.Run(1.5f);

        Assert.Equal(1, mark.Runs);
        Assert.False(Shown(menu));
        // The menu hides in both cases, and only the openInventory flag decides whether the
        // inventory window then shows.
        Assert.Equal(open, Shown(menu.InventoryMenu));
    }

    [Fact]
    public void TheMinigameButtonAppearsOnceAvailableAndEachShowingRunsTheShownBlock()
    {
        InventoryTests.ShownMenu();
        DryChart chart = DryState.ActiveChart;
        Host.Set(chart.MenuHandler, "menuShownBlock", InventoryTests.Marked("Menu Shown", out Mark mark));
        Block unlock = GameScene.Block(chart, "Unlock");
        InventoryControl control = GameScene.Add<InventoryControl>(unlock);
        // The Unlock block turns on the good-citizen option and then shows the menu options, so
        // one run should add the button and run menuShownBlock once.
        Host.Set(control, "changeBeAGoodCitizenAvailability", true);
        Host.Set(control, "beAGoodCitizenAvailability", true);
        GameScene.Add<MenuOptions>(unlock);

        chart.ExecuteBlock(unlock);
        Host.Run(1.5f);

        Assert.NotNull(Build.Button("beAGoodCitizienButton"));
        Assert.Equal(1, mark.Runs);
    }
}
