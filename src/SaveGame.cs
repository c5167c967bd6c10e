/*
 * Saves the game through DryData and continues the flowchart once the save coroutine calls back.
 * When onlyIfAutosave is set and autosave is disabled, it skips the save and continues
 * immediately.
 */
using UnityEngine;
using Fungus;

[AddComponentMenu("")]
[CommandInfo("State", 
             "Save Game", 
             "Saves the game to a file.")]
public class SaveGame : Command
{
    [SerializeField] private bool onlyIfAutosave;

    public SaveGame()
    {
    }

    public override void OnEnter()
    {
        // If onlyIfAutosave is false, the game is always saved. If it is true, the game is saved
        // only while DryData.Instance.Autosave is true.
        if (onlyIfAutosave)
        {
            if (DryData.Instance.Autosave)
            {
                StartCoroutine(DryData.Instance.Save(() => 
                { 
                    Continue(); 
                }));
            }
            else
            {
                Continue();
            }
        }
        else
        {
            StartCoroutine(DryData.Instance.Save(() => 
            { 
                Continue(); 
            }));
        }
    }

    public override string GetSummary()
    {
        string description = "Save the game";

        if (onlyIfAutosave)
        {
            description += " only if autosave is enabled";
        }

        return description;
    }

    public override Color GetButtonColor()
    {
        return new Color32(160, 225, 255, 255);
    }
}
