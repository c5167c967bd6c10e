/*
 * CommandTest prepares the game scene for command tests. StartGame opens it, keeps its DryChart in
 * Chart and waits for the Start block to finish; tests then build blocks with Marked or Command
 * and run them with Execute. Execute clears Done and sets it from the block's end callback, so
 * Done always refers to the most recent block run. CommandTests checks the Playground, WaitInput,
 * Game Plus and Achievements commands and what the save data holds afterwards.
 */
using System.IO;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game scene as the player finds it, its chart, and blocks run on it as a flowchart would.
/// </summary>
public abstract class CommandTest : GameTest
{
    protected DryChart Chart;
    protected bool Done;

    protected void StartGame()
    {
        Scenes.Start(Scenes.Game);
        Chart = Find<DryChart>();
        RunUntil(() => !Chart.FindBlock("Start").IsExecuting());
    }

    /// <summary>
    /// The Mark added to the block counts its runs, so a test can tell whether and how often the
    /// block ran.
    /// </summary>
    protected Block Marked(string name, out Mark mark)
    {
        Block block = GameScene.Block(Chart, name);
        mark = GameScene.Add<Mark>(block);
        return block;
    }

    /// <summary>
    /// Fields are set by name through Host.Set, in the order given, after the command has been
    /// added.
    /// </summary>
    protected T Command<T>(Block block, params (string field, object value)[] fields) where T : Command
    {
        T command = GameScene.Add<T>(block);
        foreach (var (field, value) in fields) Host.Set(command, field, value);
        return command;
    }

    protected void Execute(Block block)
    {
        Done = false;
        Chart.ExecuteBlock(block, 0, () => Done = true);
    }

    /// <summary>
    /// A player's click: it reaches the button only while every group above it lets input through.
    /// </summary>
    protected static bool Tap(Button button)
    {
        for (Transform t = button.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            // A group anywhere up the parent chain that is not interactable or does not block
            // raycasts stops the click, as a hidden or fading panel would.
            if (group != null && (!group.interactable || !group.blocksRaycasts)) return false;
        }
        button.onClick.Invoke();
        return true;
    }

    protected static bool Shown(Component c)
    {
        // Only a fully faded-in group counts as shown; one still mid-fade does not.
        return c.GetComponent<CanvasGroup>().alpha > 0.99f;
    }
}

public class CommandTests : CommandTest
{
    [Fact]
    public void PlaygroundMakesItsBlockTheCheckpointAutosavesAndShowsTheMenu()
    {
        StartGame();
        Block start = Chart.FindBlock("Start");
        // After start-up the Start block is the checkpoint, travel is off, exactly one autosave
        // file exists in DataPath and the main menu takes input.
        Assert.Same(start, Chart.Checkpoint);
        Assert.False(Locations.Instance.CanTravel);
        Assert.Single(Directory.GetFiles(DataPath, "Autosave*.dd"));
        Assert.True(Find<DryMenu>().GetComponent<CanvasGroup>().interactable);

        // Not IShowable: the default for toOpen is shown instead. Autosave off: no save.
        DryData.Instance.Autosave = false;
        DryData.SaveState saved = DryData.Instance.CurrentSave;
        Block session = GameScene.Block(Chart, "Session");
        Command<Playground>(session, ("canTravel", true), ("toOpen", Playground.ToOpen.DialogOptions),
            ("showable", DryProxy.Instance.DefaultFor<DryTutorials>()));
        Execute(session);
        RunUntil(() => Done);
        Assert.Same(session, Chart.Checkpoint);
        Assert.True(Locations.Instance.CanTravel);
        Assert.Same(saved, DryData.Instance.CurrentSave);
        Assert.True(Find<DialogOptionsMenu>().GetComponent<CanvasGroup>().interactable);
    }

    [Fact]
    public void WaitInputContinuesOnSubmitOrAClick()
    {
        StartGame();
        Block block = GameScene.Block(Chart, "Wait");
        Command<WaitInput>(block);
        // There are two WaitInputs: Submit releases the first, so Done stays false even a second
        // later, and only the click releases the second.
        Command<WaitInput>(block);
        Execute(block);
        Host.Run(1f);
        Host.Press("Submit");
        Host.Frame();
        Host.Frame();
        Host.Run(1f);
        Assert.False(Done);
        Host.Press("Mouse0");
        Host.Frame();
        Host.Frame();
        Assert.True(Done);
    }

    [Fact]
    public void GamePlusGameOptionsSetsTheFlagTheSaveKeeps()
    {
        StartGame();
        Block block = GameScene.Block(Chart, "Plus");
        Command<GamePlusGameOptions>(block, ("gamePlus", true));
        Execute(block);
        Host.Frame();
        Assert.True(Done);
        Assert.True(DryData.Instance.GamePlusGame);
        // The flag is stored as the string "True" in the first value of the DRY.DATA bag.
        Assert.Equal("True", Bag("DRY.DATA").values[0]);
    }

    [Fact]
    public void AchievementsAreSentToBothPlatformsAndSavedOnce()
    {
        StartGame();
        Block block = GameScene.Block(Chart, "Ending");
        // The same achievement sent twice reaches each platform twice, and the purchase invitation
        // reaches each platform once. The saved bag's first value names the achievement.
        Command<AchievementsOptions>(block, ("achievement", DryAchievements.Achievement.EndingA));
        Command<AchievementsOptions>(block, ("achievement", DryAchievements.Achievement.EndingA));
        Command<AchievementsOptions>(block, ("type", AchievementsOptions.ActionType.InvitePurchase));
        Execute(block);
        Host.Frame();
        Assert.True(Done);
        var steam = Find<SteamManager>();
        var gog = Find<GalaxyManager>();
        Assert.Equal(new[] { "ACH_A_ENDING", "ACH_A_ENDING" }, steam.UnlockedAchievements);
        Assert.Equal(new[] { "ACH_A_ENDING", "ACH_A_ENDING" }, gog.UnlockedAchievements);
        Assert.Equal((1, 1), (steam.PurchaseInvitations, gog.PurchaseInvitations));
        DataBag bag = Bag("DRY.ACHIEVEMENTS");
        Assert.Equal("ACH_A_ENDING", bag.values[0]);

        // A loaded save sends its achievements again.
        DryStatic.Instance.Achievements.Load(bag);
        Assert.Equal(3, steam.UnlockedAchievements.Count);
        Assert.Equal("ACH_A_ENDING", Bag("DRY.ACHIEVEMENTS").values[0]);
    }

    static DataBag Bag(string id)
    {
        // IndexOf returns -1 for an unknown id, which makes the array index throw.
        DrySaveData save = DryData.Instance.SaveFromAppToData();
        return save.dataBags[System.Array.IndexOf(save.ids, id)];
    }
}
