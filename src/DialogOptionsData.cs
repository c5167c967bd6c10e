/*
 * Saves a DialogOptions as its name plus one DialogOptionData per option, and on load asks each
 * record to restore itself. The nested DialogOptionsOption pairs an option with its owner's name,
 * because a single option record needs that name to find its owner again.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogOptionsData : ISaveable<DialogOptions>
{
    [Serializable]
    public class DialogOptionsOption
    {
        public string dialogOptions;
        public DialogOption option;

        public DialogOptionsOption
        (
            string dialogOptions,
            DialogOption option
        )
        {
            this.dialogOptions = dialogOptions;
            this.option = option;
        }
    }

    public string name;
    public DialogOptionData[] dialogOptions;

    public DialogOptionsData() { }

    public void Save(DialogOptions data)
    {
        name = data.name;

        // Index i mirrors data.Options[i]: three options give three records, in the same order.
        dialogOptions = new DialogOptionData[data.Options.Count];

        for (int i = 0; i < dialogOptions.Length; i++)
        {
            dialogOptions[i] = new DialogOptionData();
            dialogOptions[i].Save
            (
                new DialogOptionsData.DialogOptionsOption
                (
                    data.name, data.Options[i]
                )
            );
        }
    }

    public void Load()
    {
        // Each record finds its owner through its own dialogOptionsName, so the name field is not
        // read here.
        foreach (var dialogOption in dialogOptions)
        {
            dialogOption.Load();
        }
    }
}
