using UnityEngine;
using System;
using Fungus;

/// <summary>
/// The Item data class that posseses basic properties of an item in the dry drowning series.
/// </summary>
[Serializable, CreateAssetMenu(fileName = "New Item", menuName = "Dry Drowning/Item")]
public class Item : ScriptableObject, ILocalizable
{
    /// <summary>
    /// The standard name of the variable.
    /// </summary>
    [SerializeField]
    private string standardName;


    /// <summary>
    /// The actual item name.
    /// </summary>
    [SerializeField]
    private string itemName;


    /// <summary>
    /// The description of item
    /// </summary>
    [SerializeField,Multiline]
    private string description;


    /// <summary>
    /// The image of the item.
    /// </summary>
    [SerializeField]
    private Sprite image;
    

    /// <summary>
    /// Gets the image of the item.
    /// </summary>
    /// <returns>The image.</returns>
    public Sprite GetImage()
    {
        return image;
    }

    /// <summary>
    /// Gets the name of the item
    /// </summary>
    /// <returns>The name.</returns>
    public string GetName()
    {
        return itemName;
    }

    /// <summary>
    /// Gets the description of the item.
    /// </summary>
    /// <returns>The item description.</returns>
    public string GetItemDescription()
    {
        return description;
    }


    /// <summary>
    /// Gets standard formatted text of item.
    /// </summary>
    /// <returns>The standard text.</returns>
    public string GetStandardText()
    {
        // The record holds itemName and description only. standardName and the image are neither
        // exported nor imported.
        string text = string.Empty;

        // Order must match indices 0 and 1 in SetStandardText.
        text += itemName + "/";
        text += description;
        
        return text.Replace("\r\n", "\n").Replace("\r", string.Empty);
    }

    /// <summary>
    /// Sets standard formatted text of item.
    /// </summary>
    /// <param name="standardText">Standard text.</param>
    public void SetStandardText(string standardText)
    {
        string[] textContents = standardText.Split('/');
        // Any count other than two leaves both fields unchanged, so a '/' inside the name or
        // description blocks the import.
        if (textContents.Length == 2)
        {
            itemName = textContents[0];
            description = textContents[1];
        }
    }

    /// <summary>
    /// Gets the description.
    /// </summary>
    /// <returns>The description.</returns>
    public string GetDescription()
    {
        // The interface description is always empty here. The item's text comes from
        // GetItemDescription.
        return string.Empty;
    }

    /// <summary>
    /// Gets the string identifier.
    /// </summary>
    /// <returns>The string identifier.</returns>
    public string GetStringId()
    {
        // Keyed by the asset name, not by standardName.
        return "ITEM." + this.name;
    }
}
