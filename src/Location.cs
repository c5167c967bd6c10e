using UnityEngine;
using System;
using Fungus;

/// <summary>
/// A place of the city the player can travel to on the city map.
/// </summary>
[Serializable, CreateAssetMenu(fileName = "New Location")]
public class Location : ScriptableObject, ILocalizable
{
    /// <summary>
    /// The name shown to the player.
    /// </summary>
    [SerializeField]
    private string locationName;

    /// <summary>
    /// Gets the name of the location.
    /// </summary>
    /// <value>The name of the location.</value>
    public string LocationName
    {
        get { return locationName; }
    }

    /// <summary>
    /// Gets the description.
    /// </summary>
    /// <returns>The description.</returns>
    public string GetDescription()
    {
        return string.Empty;
    }

    /// <summary>
    /// Gets standard formatted text of the location: its name.
    /// </summary>
    /// <returns>The standard text.</returns>
    public string GetStandardText()
    {
        return locationName;
    }

    /// <summary>
    /// Sets standard formatted text of the location.
    /// </summary>
    /// <param name="standardText">Standard text.</param>
    public void SetStandardText(string standardText)
    {
        locationName = standardText;
    }

    /// <summary>
    /// Gets the string identifier.
    /// </summary>
    /// <returns>The string identifier.</returns>
    public string GetStringId()
    {
        // Keyed by the asset name, which saves also use to find the location.
        return "LOCATION." + this.name;
    }
}
