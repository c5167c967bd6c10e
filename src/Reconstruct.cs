/*
 * Runs the selected Reconstruction asset's Execute coroutine and resumes the flowchart once it
 * calls back. The summary names the asset.
 */
using UnityEngine;
using Fungus;

[AddComponentMenu("")]
[CommandInfo("Events", 
             "Reconstruction", 
             "Start a reconstruction.")]
public class Reconstruct : Command
{
    [SerializeField] private Reconstruction reconstruction = null;

    public Reconstruct() 
    {
    }

    public override void OnEnter()
    {
        // reconstruction is used without a null check here, so it must be assigned. GetSummary
        // does check it.
        StartCoroutine(reconstruction.Execute(() =>
        {
            Continue();
        }));
    }

    public override string GetSummary()
    {
        string description = string.Empty;

        if (reconstruction != null)
        {
            description += "Start " + reconstruction.name;
        }
        else
        {
            description += "No reconstrucion selected";
        }

        return description;
    }

    public override Color GetButtonColor()
    {
        return new Color32(220, 150, 250, 255);
    }
}
