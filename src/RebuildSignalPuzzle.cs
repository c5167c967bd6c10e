/*
 * Starts the rebuild-signal minigame, taken from the inspector entry or the DryProxy default, and
 * continues the flowchart when the minigame calls back.
 */
using UnityEngine;
using Fungus;

[AddComponentMenu("")]
[CommandInfo("Flow",
             "Puzzle Rebuild Signal",
             "Rebuild signal puzzle minigame.")]
public class RebuildSignalPuzzle : Command
{
    [SerializeField] [EntryType(typeof(RebuildSignal))] private ProxyEntry puzzle;

    public RebuildSignalPuzzle()
    {
    }

    public override void OnEnter()
    {
        RebuildSignal puzzle = this.puzzle == null ? 
                               DryProxy.Instance.DefaultFor<RebuildSignal>().entry as RebuildSignal : 
                               this.puzzle.entry as RebuildSignal;

        // Continue is called only from the completion callback.
        StartCoroutine(puzzle.StartReconstruction(4, 7, null, () => { Continue(); }));
    }
}
