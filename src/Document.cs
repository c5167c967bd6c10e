using UnityEngine;
using System;
using Fungus;

/// <summary>
/// Document data object represents items and evidences that the player aquires duriing the
/// game progress. This data object serves the formation of the dynamic collectable archives
/// created thorughout the game progress. Therefore the more the player explores the scene in
/// the story, The more document data becomes available to him.
/// 
/// Document data class has a virtual method to allow the variable to expand.
/// 
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "New Document", menuName = "Dry Drowning/Document")] 
public class Document : ScriptableObject, ILocalizable {
    
    /// <summary>
    /// The unique document name
    /// </summary>
    [SerializeField]
    protected string documentName;

    /// <summary>
    /// The report or contents of the document.
    /// </summary>
    [SerializeField, Multiline]
    protected string contents;


    /// <summary>
    /// Gets the name of the document.
    /// </summary>
    /// <returns>The document name.</returns>
    public string GetName()
    {
        return documentName;
    }

    /// <summary>
    /// Gets the contents of the document.
    /// </summary>
    /// <returns>The document contents.</returns>
    public virtual string getContents()
    {
        return contents;
    }

    /// <summary>
    /// Gets the string format of the standard with the document properties.
    /// </summary>
    /// <returns>The standard text.</returns>
    public virtual string GetStandardText()
    {
        // Two-field record, name then contents. A document named Letter with contents Hi exports
        // as "Letter/Hi".
        string text = string.Empty;

        text += documentName + "/";
        text += contents;      

        // Converts CRLF to LF and drops any other CR, so the exported text uses "\n" only.
        return text.Replace("\r\n", "\n").Replace("\r", string.Empty);
    }

    /// <summary>
    /// Sets the string format of the standard with the document properties.
    /// </summary>
    /// <param name="standardText">Standard text.</param>
    public virtual void SetStandardText(string standardText)
    {
        // The split stops at two parts, so a '/' in the contents, the last field, stays in it.
        string[] textContents = standardText.Split(new[] { '/' }, 2);
        // Fewer parts are ignored, and then nothing is changed.
        if (textContents.Length == 2)
        {
            documentName = textContents[0];
            contents = textContents[1];            
        }
    }

    /// <summary>
    /// Gets the text description.
    /// </summary>
    /// <returns>The description.</returns>
    public virtual string GetDescription()
    {
        return string.Empty;
    }

    /// <summary>
    /// Gets the string identifier.
    /// </summary>
    /// <returns>The string identifier.</returns>
    public virtual string GetStringId()
    {
        // The key is "DOCUMENT." plus the asset name, so it changes if the asset is renamed.
        // VariableDocument uses its own prefix.
        return "DOCUMENT." + this.name;
    }
}
