using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A reconstruction event, started by the Reconstruct command: one of the reconstruction puzzles
/// with fixed arguments. An asset cannot reference scene objects, so the puzzle (and the caption
/// panel for the pairings) is the default entry of DryProxy.Instance for its type.
/// </summary>
[CreateAssetMenu(fileName = "New Reconstruction")]
public class Reconstruction : ScriptableObject
{
    public enum Puzzle
    {
        RebuildSignal,
        PairingsReconstruction
    }

    [SerializeField]
    private Puzzle puzzle = Puzzle.RebuildSignal;

    /// <summary>
    /// Level and seed of a RebuildSignal run; the defaults are those RebuildSignalPuzzle passes.
    /// </summary>
    [SerializeField]
    private int level = 4;
    [SerializeField]
    private int seed = 7;

    /// <summary>
    /// Runs the puzzle and waits for it to finish. A puzzle that cannot be found is logged and
    /// skipped; onComplete is called at the end in both cases.
    /// </summary>
    public IEnumerator Execute(Action onComplete)
    {
        IEnumerator run = null;

        if (puzzle == Puzzle.RebuildSignal)
        {
            RebuildSignal rebuildSignal = DefaultEntry<RebuildSignal>();
            if (rebuildSignal != null)
            {
                run = rebuildSignal.StartReconstruction(level, seed, null, null);
            }
        }
        else
        {
            PairingsReconstruction pairings = DefaultEntry<PairingsReconstruction>();
            if (pairings != null)
            {
                // Without a DryInspect the puzzle writes the descriptions with its own Writers.
                run = pairings.StartReconstruction(null, null, null, DefaultEntry<DryInspect>(), null);
            }
        }

        if (run != null)
        {
            yield return run;
        }
        else
        {
            Debug.LogWarning(name + ": no " + puzzle + " found through DryProxy, skipped.");
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    private static T DefaultEntry<T>() where T : Component
    {
        ProxyEntry entry = DryProxy.Instance != null ? DryProxy.Instance.DefaultFor<T>() : null;
        return entry != null ? entry.entry as T : null;
    }
}
