/*
 * Starts the pairings-reconstruction minigame and resumes the flowchart when the minigame calls
 * back. The reconstruction and the description inspector each come from their inspector entry, or
 * from the DryProxy default when that entry is unset. The inspector is passed through to
 * StartReconstruction.
 */
using UnityEngine;
using Fungus;

[AddComponentMenu("")]
[CommandInfo("Flow",
             "Puzzle Pairings Reconstruction",
             "Pairings Reconstruction puzzle minigame.")]
public class PairingsReconstructionPuzzle : Command
{
    [SerializeField] [EntryType(typeof(PairingsReconstruction))] private ProxyEntry reconstruction;
    [SerializeField] [EntryType(typeof(DryInspect))] private ProxyEntry descriptionInspector;

    public PairingsReconstructionPuzzle()
    {
    }

    public override void OnEnter()
    {
        PairingsReconstruction reconstruction = this.reconstruction == null ? 
                                                DryProxy.Instance.DefaultFor<PairingsReconstruction>().entry as PairingsReconstruction : 
                                                this.reconstruction.entry as PairingsReconstruction;

        DryInspect descriptionInspector = this.descriptionInspector == null ? 
                                          DryProxy.Instance.DefaultFor<DryInspect>().entry as DryInspect : 
                                          this.descriptionInspector.entry as DryInspect;

        // The first three arguments are passed as null. The flowchart continues only from the
        // completion callback.
        StartCoroutine(reconstruction.StartReconstruction(null, null, null, descriptionInspector, () => { Continue(); }));
    }
}
