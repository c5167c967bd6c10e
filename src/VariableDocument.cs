using UnityEngine;
using System;
using Fungus;


/// <summary>
/// The variable document class represents the variable version of the document object.
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "New Variable Document", menuName = "Dry Drowning/Variable Document")]
public class VariableDocument : Document
{
    /// <summary>
    /// The alternative content.
    /// </summary>
    [SerializeField,Multiline]
    private string alternativeContents;

    /// <summary>
    /// The decision trigger to enable the variable content.
    /// </summary>
    [SerializeField]
    private Decision alternativeTrigger;

    /// <summary>
    /// Gets the contents of this document.
    /// </summary>
    /// <returns>The contents.</returns>
    public override string getContents()
    {
        // alternativeTrigger must be assigned. Once its decision is made, the alternative contents
        // are shown instead of the base contents.
        if (alternativeTrigger.Made)
        {
            return alternativeContents;
        }
        else
        {
            return base.getContents();
        }
    }

    /// <summary>
    /// Gets the string in the specified format of the document data.
    /// </summary>
    /// <returns>The standard text.</returns>
    public override string GetStandardText()
    {
        // Three-field record: name, contents, then alternative contents. Both variants are
        // exported regardless of the decision, e.g. "Letter/Hi/Bye".
        string text = string.Empty;

        text += documentName + "/";
        text += contents + "/";
        text += alternativeContents;        

        return text.Replace("\r\n", "\n").Replace("\r", string.Empty);
    }

    /// <summary>
    /// Sets the standard text.
    /// </summary>
    /// <param name="standardText">Standard text.</param>
    public override void SetStandardText(string standardText)
    {
        string[] textContents = standardText.Split('/');
        // A two-part Document record, or any field containing '/', gives a count other than three
        // and is ignored.
        if (textContents.Length == 3)
        {
            documentName = textContents[0];
            contents = textContents[1];
            alternativeContents = textContents[2];            
        }
    }

    /// <summary>
    /// Gets the text description. It always return empty string.
    /// </summary>
    /// <returns>The description.</returns>
    public override string GetDescription()
    {
        return string.Empty;
    }

    /// <summary>
    /// Gets the string identifier.
    /// </summary>
    /// <returns>The string identifier.</returns>
    public override string GetStringId()
    {
        // Own prefix, distinct from the "DOCUMENT." keys of plain documents.
        return "DOCUMENT.VARIABLE." + this.name;
    }
}
