using System.Collections.Generic;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game scene with blocks built on its chart, and the puzzles' buttons pressed as the player would.
/// </summary>
public abstract class PuzzleTest : GameTest
{
    /// <summary>
    /// A command that notes its tag when its block reaches it.
    /// </summary>
    public class Mark : Command
    {
        public static readonly List<string> Seen = new List<string>();
        public string tag;

        public override void OnEnter()
        {
            Seen.Add(tag);
            Continue();
        }
    }

    protected readonly DryChart Chart;

    protected PuzzleTest()
    {
        Mark.Seen.Clear();
        Scenes.Start(Scenes.Game);
        Chart = DryState.ActiveChart;
    }

    /// <summary>
    /// A block of marks; Marked(tag) tells whether it has run.
    /// </summary>
    protected Block Marks(string name, params string[] tags)
    {
        Block block = GameScene.Block(Chart, name);
        foreach (string tag in tags) GameScene.Add<Mark>(block).tag = tag;
        return block;
    }

    protected static T Command<T>(Block block, params (string field, object value)[] fields) where T : Command
    {
        T command = GameScene.Add<T>(block);
        foreach (var (field, value) in fields) Host.Set(command, field, value);
        return command;
    }


    protected static bool Marked(string tag) => Mark.Seen.Contains(tag);

    protected static void Press(Component button) => button.GetComponent<Button>().onClick.Invoke();

    protected static void WaitShown(Component screen) => RunUntil(() => screen.GetComponent<CanvasGroup>().interactable);
}

public class StrongboxTests : PuzzleTest
{
    DryStrongbox box;
    Block play;

    void Open(StrongboxPuzzle.Mode mode)
    {
        box = Find<DryStrongbox>();
        play = GameScene.Block(Chart, "Safe");
        Command<StrongboxPuzzle>(play, ("mode", mode), ("correctSequence", "2580"),
            ("clearBlock", Marks("Clear", "clear")), ("exitBlock", Marks("Exit", "exit")));
        GameScene.Add<Mark>(play).tag = "after";
        Chart.ExecuteBlock(play);
        WaitShown(box);
    }

    void Type(string digits)
    {
        foreach (char digit in digits) Click("Strongbox " + digit);
    }

    [Fact]
    public void TheRightCodeRunsTheClearBlockThenTheCommandGoesOn()
    {
        Open(StrongboxPuzzle.Mode.Wait);
        Type("258");
        Assert.Equal("258", Screens.Get<Text>(box, "numberText").text);

        Type("0");
        RunUntil(() => Marked("after"));
        Assert.Equal(new[] { "clear", "after" }, Mark.Seen);
        Assert.Equal(0f, box.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void AFullWrongCodeIsClearedAndTheRightOneStillOpens()
    {
        Open(StrongboxPuzzle.Mode.Wait);
        Type("1234");
        RunUntil(() => Screens.Get<Text>(box, "numberText").text == "");
        Assert.Empty(Mark.Seen);

        Type("2580");
        RunUntil(() => Marked("after"));
        Assert.Equal(new[] { "clear", "after" }, Mark.Seen);
    }

    [Fact]
    public void ExitRunsTheExitBlockAndStopModeEndsTheBlock()
    {
        Open(StrongboxPuzzle.Mode.Stop);
        Type("25");
        Press(Screens.Get<RectTransform>(box, "closeButton"));
        RunUntil(() => Marked("exit") && !play.IsExecuting());
        Host.Run(1f);
        Assert.Equal(new[] { "exit" }, Mark.Seen);
    }
}
