using UnityEngine;
using Fungus;
using System;

/// <summary>
/// One answer the player can pick in a choice menu (DryChoice). Forks match the pick by reference.
/// </summary>
[Serializable, CreateAssetMenu(fileName = "New Choice")]
public class Choice : ScriptableObject, ILocalizable
{
    /// <summary>
    /// The text of the choice.
    /// </summary>
    [SerializeField]
    private string choiceName;

    /// <summary>
    /// Gets the text of the choice.
    /// </summary>
    /// <value>The name of the choice.</value>
    public string ChoiceName
    {
        get { return choiceName; }
    }

    /// <summary>
    /// Dummy method from the Ilocalize Interface.
    /// </summary>
    /// <returns>The description.</returns>
    public string GetDescription()
    {
        return string.Empty;
    }

    /// <summary>
    /// Gets the text in the standard format.
    /// </summary>
    /// <returns>The standard text.</returns>
    public string GetStandardText()
    {
        return choiceName;
    }

    /// <summary>
    /// Gets the ID in the string.
    /// </summary>
    /// <returns>The string identifier.</returns>
    public string GetStringId()
    {
        // Built from the asset name, so renaming the asset changes the localization key.
        return "KEY.CHOICE." + this.name;
    }

    /// <summary>
    /// Sets the text in the standard format.
    /// </summary>
    /// <param name="standardText">Standard text.</param>
    public void SetStandardText(string standardText)
    {
        choiceName = standardText;
    }
}
