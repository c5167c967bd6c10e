/*
 * Activates dialog options on story events, working on the DialogOptions component beside it: one
 * method activates the option whose block is named "La vittima", the other activates the option
 * for "L'ingaggio" once every active mandatory option is done.
 */
using UnityEngine;

public class JulieDialogOptions : MonoBehaviour
{
    public void OnTheCaseCompleted()
    {
        var dialogOptions = GetComponent<DialogOptions>();

        foreach(var option in dialogOptions.Options)
        {
            if(option.Block.BlockName.Equals("La vittima"))
                option.Active = true;
        }
    }
    public void OnDialogOptionCompleted()
    {
        var dialogOptions = GetComponent<DialogOptions>();
        bool allCompleted = true;

        foreach(var option in dialogOptions.Options)
        {
            // Inactive or optional options never hold back activation; the first unfinished
            // mandatory one stops the scan.
            if(option.Active && !option.Done && option.Mandatory)
            {
                allCompleted = false;
                break;
            }
        }

        if(allCompleted)
        {
            foreach(var option in dialogOptions.Options)
            {
                if(option.Block.BlockName.Equals("L'ingaggio"))
                    option.Active = true;
            }
        }
    }
}
