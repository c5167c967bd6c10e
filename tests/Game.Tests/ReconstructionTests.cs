/*
 * Plays the reconstruction puzzles and checks that each one lets its block go on. Caption advances
 * one second and reads the inspector writer's text. Pair clicks one subject and then its concepts.
 * The hex puzzles are solved through GoodCitizenTests.SolveHexes.
 */
using Fungus;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ReconstructionTests : PuzzleTest
{
    static string Caption()
    {
        // The writer fills in its text over time, so a second passes before the text is read.
        Host.Run(1f);
        return Screens.Get<Writer>(Find<DryInspect>(), "writer").GetComponent<Text>().text;
    }

    static void Pair(int subject, params int[] concepts)
    {
        Click("Subject " + subject);
        foreach (int concept in concepts) Click("Concept " + concept);
    }

    [Fact]
    public void PairingsDescribeThroughTheInspectorAndGoOnOnceTheThreePatternsMatch()
    {
        Mark after = Play<PairingsReconstructionPuzzle>();
        PairingsReconstruction pairings = Find<PairingsReconstruction>();
        WaitShown(pairings);
        Assert.Equal("Concept 1", Caption());
        Click("Subject 2");
        Assert.Equal("Subject 2", Caption());
        var trigger = Build.Button("Concept 3").GetComponent<EventTrigger>();
        // Firing a concept's first trigger, without a click, also describes it in the inspector.
        trigger.triggers[0].callback.Invoke(new PointerEventData(EventSystem.current));
        Assert.Equal("Concept 3", Caption());

        Pair(1, 1, 2, 3);
        Pair(2, 2, 4, 5);
        // With the three pairings entered as here the block still waits; only the extra Concept 4
        // click lets the puzzle finish.
        Pair(3, 1, 2, 3, 4, 5);
        Host.Run(5f);
        Assert.Equal(0, after.Runs);
        Click("Concept 4");
        RunUntil(() => Done);
        Assert.Equal(1, after.Runs);
        Assert.Equal(0f, pairings.GetComponent<CanvasGroup>().alpha);
        // Finishing fades out both the puzzle and the inspector.
        Assert.Equal(0f, Screens.Get<CanvasGroup>(Find<DryInspect>(), "canvasGroup").alpha);
    }

    [Fact]
    public void RebuildSignalPlaysItsOneLevelAndGoesOnWhenLit()
    {
        Play<RebuildSignalPuzzle>();
        RebuildSignal signal = Find<RebuildSignal>();
        WaitShown(signal);
        // RebuildSignalPuzzle shows level 4, and solving its hexes ends it with the cell container
        // emptied.
        Assert.Equal("Level 4", Screens.Get<Text>(signal, "levelText").text);
        GoodCitizenTests.SolveHexes(signal);
        RunUntil(() => Done);
        Assert.Equal(0, Screens.Get<RectTransform>(signal, "cellsContainer").childCount);
    }

    [Fact]
    public void AReconstructionAssetRunsItsPuzzleThenGoesOn()
    {
        var signal = new Reconstruction { name = "Signal" };
        Host.Set(signal, "level", 2);
        Play<Reconstruct>(("reconstruction", (object)signal));
        // The summary reads "Start Signal" for the asset named Signal; a Reconstruct with no asset
        // gives its own fallback text.
        Assert.Equal("Start Signal", Find<Reconstruct>().GetSummary());
        RebuildSignal puzzle = Find<RebuildSignal>();
        WaitShown(puzzle);
        // The level comes from the asset's level field, 2 here.
        Assert.Equal("Level 2", Screens.Get<Text>(puzzle, "levelText").text);
        GoodCitizenTests.SolveHexes(puzzle);
        RunUntil(() => Done);
        Assert.Equal("No reconstrucion selected", GameScene.Add<Reconstruct>(Marked("Empty")).GetSummary());
    }
}
