using UnityEngine;
using System;
using Fungus;

/// <summary>
/// The data section of the Biography typeneeded for the visual aid,presented to the player throughout the game.
/// Biography class has a virtual variable to allow derveit class to exapnd on the data field.
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "New Biography", menuName = "Dry Drowning/Biography")]
public class Biography : ScriptableObject, ILocalizable
{
    /// <summary>
    /// Character image tumbnail
    /// </summary>
    [SerializeField]
    protected Sprite tumbnail;


    /// <summary>
    /// The unique identifier attributed to the character portrayed in this biography
    /// </summary>
    [SerializeField]
    protected string ID;

    /// <summary>
    /// The official name of the character
    /// </summary>
    [SerializeField]
    protected string characterName;

    /// <summary>
    /// A characteristic quote from this character
    /// </summary>
    [SerializeField]
    protected string quote;
    
    /// <summary>
    /// The age of the character in this biography
    /// </summary>
    [SerializeField]
    protected int age;

    /// <summary>
    /// Birthday of the character in this biography
    /// </summary>
    [SerializeField]
    protected string birthDate;    

    /// <summary>
    /// The character's profile [Age, Position, Home Town, Religious Belief]
    /// </summary>
    [SerializeField, Multiline]
    protected string profile;

    /// <summary>
    /// A brief biography of the character
    /// </summary>
    [SerializeField, Multiline]
    protected string biography;

    /// <summary>
    /// Gets the image tumbnail of the character.
    /// </summary>
    /// <returns>The image tumbnail.</returns>
    public Sprite GetTumbnail() { return tumbnail; }



    /// <summary>
    /// Gets the ID of the character.
    /// </summary>
    /// <returns>The identifier.</returns>
    public string getID() { return ID; }

    /// <summary>
    /// Gets the full name of the character.
    /// </summary>
    /// <returns>The character full name.</returns>
    public string GetCharacterName() { return characterName; }

    /// <summary>
    /// Gets the quote of the character.
    /// </summary>
    /// <returns>The quote.</returns>
    public string getQuote() { return quote; }

    /// <summary>
    /// Gets the age from this character.
    /// </summary>
    /// <returns>The age of the character in this biogrpahy.</returns>
    public int getAge() { return age; }

    /// <summary>
    /// Gets the birthday of this character.
    /// </summary>
    /// <returns>The birthday of this character.</returns>
    public string getBirthDate() { return birthDate; }
    
    /// <summary>
    /// Gets the profile of this character.
    /// </summary>
    /// <returns>The profile.</returns>
    public virtual string getProfile() { return profile; }

    /// <summary>
    /// Gets the biography of this character.
    /// </summary>
    /// <returns>The biography.</returns>
    public virtual string getBiography() { return biography; }

    /// <summary>
    /// Gets the string in the standard format.
    /// </summary>
    /// <returns>The standard text.</returns>
    public virtual string GetStandardText() {
        // Builds the six-field localization record ID/name/quote/birthDate/profile/biography,
        // joined by '/'. Age and the thumbnail are not part of it.
        string text = string.Empty;

        // Field order here must match the indices read in SetStandardText.
        text += ID + "/";
        text += characterName + "/";
        text += quote + "/";
        text += birthDate + "/";
        text += profile + "/";
        text += biography;

        // Windows line endings become "\n" and any other "\r" is dropped, so "a\r\nb\rc" exports
        // as "a\nbc".
        return text.Replace("\r\n", "\n").Replace("\r", string.Empty);
    }

    /// <summary>
    /// Sets the string in the standard format.
    /// </summary>
    /// <param name="standardText">Standard text.</param>
    public virtual void SetStandardText(string standardText) {
        // The split stops at six parts, so a '/' in the biography, the last field, stays in it.
        string[] textContents = standardText.Split(new[] { '/' }, 6);
        // Fewer parts are ignored and every field keeps its previous value.
        if (textContents.Length == 6) {
            ID = textContents[0];
            characterName = textContents[1];
            quote = textContents[2];
            birthDate = textContents[3];
            profile = textContents[4];
            biography = textContents[5];
        }
    }

    /// <summary>
    /// Method is stated in Ilocalize. This method only return empty variable for this class.
    /// </summary>
    /// <returns>The description.</returns>
    public virtual string GetDescription() { return string.Empty; }

    /// <summary>
    /// Gets the string identifier id.
    /// </summary>
    /// <returns>The string identifier.</returns>
    public virtual string GetStringId() { return "BIOGRAPHY." + this.name; }
}
