using UnityEngine;
using Fungus;
using System;

/// <summary>
/// The section handles the decisiones made by the player based on the instruction.
/// </summary>
[Serializable,CreateAssetMenu(fileName = "New Decision", menuName = "Dry Drowning/Decision")]
public class Decision : ScriptableObject, ILocalizable
{
    /// <summary>
    /// The name of the decision to make.
    /// </summary>
    [SerializeField]
    private string decisionName;


    /// <summary>
    /// Whether the player has made this decision.
    /// </summary>
    [SerializeField]
    private bool made;


    /// <summary>
    /// Gets or sets the name of the decision.
    /// </summary>
    /// <value>The name of the decision.</value>
    public string DecisionName
    {
        get { return decisionName; }
        set { decisionName = value; }
    }


    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Decision"/> is made.
    /// </summary>
    /// <value><c>true</c> if made; otherwise, <c>false</c>.</value>
    public bool Made
    {
        // Made is a serialized field of the asset. VariableBiography and VariableDocument read it
        // to choose their alternative text.
        get { return made; }
        set { made = value; }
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
        // The standard text is the name alone, with no separator, so a '/' in the name is kept as
        // it is.
        return this.DecisionName;
    }

    /// <summary>
    /// Gets the ID in the string.
    /// </summary>
    /// <returns>The string identifier.</returns>
    public string GetStringId()
    {
        // The key is built from the asset name, so renaming the asset changes the localization
        // key.
        return "KEY.DECISION." + this.name;
    }

    /// <summary>
    /// Sets the text in the standard format.
    /// </summary>
    /// <param name="standardText">Standard text.</param>
    public void SetStandardText(string standardText)
    {
        DecisionName = standardText;
    }
}
