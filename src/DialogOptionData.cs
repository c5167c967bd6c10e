/*
 * Records one dialog option's Active, Mandatory and Done flags, along with its block name and the
 * name of the DialogOptions that owns it. Load uses the two names to reach the live option and
 * write the flags back. DialogOptionsData creates one record per option.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable version of a DialogOption, for quick saving
/// </summary>
[Serializable]
public class DialogOptionData : ISaveable<DialogOptionsData.DialogOptionsOption>
{
    public string dialogOptionsName;
    public string blockName;
    public bool active;
    public bool mandatory;
    public bool done;

    public DialogOptionData() { }

    public void Save(DialogOptionsData.DialogOptionsOption data)
    {
        dialogOptionsName = data.dialogOptions;
        blockName = data.option.Block.BlockName;
        active = data.option.Active;
        mandatory = data.option.Mandatory;
        done = data.option.Done;
    }

    public void Load()
    {
        // The owner is searched only among DialogOptions.ActiveDialogOptions, by the saved owner
        // name.
        var dialogOptions = DryData.GetObject<DialogOptions>
        (
            dialogOptionsName, DialogOptions.ActiveDialogOptions
        );

        // Options carry no name of their own, so the selector compares each option's block name
        // with blockName.
        var dialogOption = DryData.GetObject
        (
            blockName, dialogOptions.Options,
            x => x.Block.BlockName
        );

        dialogOption.Active = active;
        dialogOption.Mandatory = mandatory;
        dialogOption.Done = done;
    }
}
