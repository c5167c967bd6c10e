/*
 * A puzzle command is run from the game chart and followed by a Mark, so tests can count whether
 * the command went on. The tests then drive the strongbox's buttons. Clear and exit blocks are
 * also marked, and their run counts show which path the puzzle took: the right code, a wrong code,
 * or the close button.
 */
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game scene, a puzzle's command run in a block that ends with a mark, and the puzzle's buttons.
/// </summary>
public abstract class PuzzleTest : CommandTest
{
    /// <summary>
    /// The game is started once for each test before any puzzle block is built.
    /// </summary>
    protected PuzzleTest()
    {
        StartGame();
    }

    /// <summary>
    /// Runs a block of the command with those fields; its mark runs once the command goes on.
    /// </summary>
    protected Mark Play<T>(params (string, object)[] fields) where T : Command
    {
        Block block = GameScene.Block(Chart, typeof(T).Name);
        Command<T>(block, fields);
        Mark after = GameScene.Add<Mark>(block);
        Execute(block);
        return after;
    }

    protected Block Marked(string name) => Marked(name, out Mark _);

    /// <summary>
    /// Reads the first command as a Mark, so it works only on blocks made by Marked.
    /// </summary>
    protected static int Runs(Block block) => ((Mark)block.CommandList[0]).Runs;

    protected static void Press(Component button) => button.GetComponent<Button>().onClick.Invoke();

    protected static void WaitShown(Component screen) => RunUntil(() => screen.GetComponent<CanvasGroup>().interactable);
}

public class StrongboxTests : PuzzleTest
{
    DryStrongbox box;
    Block clear, exit;
    Mark after;

    void Open(StrongboxPuzzle.Mode mode)
    {
        box = Find<DryStrongbox>();
        (clear, exit) = (Marked("Clear"), Marked("Exit"));
        after = Play<StrongboxPuzzle>(("mode", mode), ("correctSequence", "2580"), ("clearBlock", clear), ("exitBlock", exit));
        WaitShown(box);
    }

    void Type(string digits)
    {
        foreach (char digit in digits) Click("Strongbox " + digit);
    }

    /// <summary>
    /// Reads the private numberText label, which shows the digits typed so far.
    /// </summary>
    string Typed => Screens.Get<Text>(box, "numberText").text;

    [Fact]
    public void TheRightCodeRunsTheClearBlockThenTheCommandGoesOn()
    {
        Open(StrongboxPuzzle.Mode.Wait);
        Type("258");
        Assert.Equal("258", Typed);

        Type("0");
        RunUntil(() => Done);
        // The right code runs the clear block once, the exit block never, and the command
        // continues so its Mark runs; the box then fades to alpha 0.
        Assert.Equal((1, 0, 1), (Runs(clear), Runs(exit), after.Runs));
        Assert.Equal(0f, box.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void AFullWrongCodeIsClearedAndTheRightOneStillOpens()
    {
        Open(StrongboxPuzzle.Mode.Wait);
        Type("1234");
        // A full four-digit wrong code is cleared after a moment without running the clear block.
        RunUntil(() => Typed == "");
        Assert.Equal(0, Runs(clear));

        Type("2580");
        RunUntil(() => Done);
        Assert.Equal(1, Runs(clear));
    }

    [Fact]
    public void ExitRunsTheExitBlockAndStopModeEndsTheBlock()
    {
        Open(StrongboxPuzzle.Mode.Stop);
        Type("25");
        Press(Screens.Get<RectTransform>(box, "closeButton"));
        RunUntil(() => Done);
        // In Stop mode, closing the box runs only the exit block and ends the block, so the Mark
        // after the command never runs.
        Assert.Equal((0, 1, 0), (Runs(clear), Runs(exit), after.Runs));
    }
}
