using UnityEngine;
using System;
using Fungus;

/// <summary>
/// The variable biography class is a variation of the main biography class. The difference
/// is that the variable biography has an alernate profile and biography based on choices made
/// by the player in the story.
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "New Variable Biography", menuName = "Dry Drowning/Variable Biography")]
public class VariableBiography : Biography, ILocalizable
{
    /// <summary>
    /// The alteration of the profile.
    /// </summary>
    [SerializeField, Multiline]
    private string alternativeProfile;

    /// <summary>
    /// The alteration of the biography.
    /// </summary>
    [SerializeField, Multiline]
    private string alternativeBiography;

    /// <summary>
    /// The decision trigger to allow the variants of the profile and biography.
    /// </summary>
    [SerializeField]
    private Decision alternativeTrigger;

    /// <summary>
    /// Gets the profile.
    /// </summary>
    /// <returns>The profile.</returns>
    public override string getProfile()
    {
        // alternativeTrigger must be assigned, since both getters read it unconditionally. Once
        // its decision is made, the alternative replaces the base text.
        if (alternativeTrigger.Made)
        {
            return alternativeProfile;
        }
        else
        {
            return base.getProfile();
        }
    }

    /// <summary>
    /// Gets the biography.
    /// </summary>
    /// <returns>The biography.</returns>
    public override string getBiography()
    {
        // Same switch as getProfile and driven by the same decision, so profile and biography
        // always change together.
        if (alternativeTrigger.Made)
        {
            return alternativeBiography;
        }
        else
        {
            return base.getBiography();
        }
    }


    /// <summary>
    /// Gets the biography data in the specified format.
    /// </summary>
    /// <returns>The standard text.</returns>
    public override string GetStandardText()
    {
        // Extends the base record to eight fields, and the first six keep Biography's order. It
        // reads the fields directly, so both variants are exported whatever the decision state.
        string text = string.Empty;

        text += ID + "/";
        text += characterName + "/";
        text += quote + "/";
        text += birthDate + "/";
        text += profile + "/";
        text += biography + "/";
        text += alternativeProfile + "/";
        text += alternativeBiography;

        return text.Replace("\r\n", "\n").Replace("\r", string.Empty);
    }
    
    /// <summary>
    /// Sets the biography data in the specified format.
    /// </summary>
    /// <param name="standardText">Standard text.</param>
    public override void SetStandardText(string standardText)
    {
        string[] textContents = standardText.Split('/');
        // Only eight parts are accepted. A six-part record in the base format is ignored here, as
        // is any text whose fields contain '/'.
        if (textContents.Length == 8)
        {
            ID = textContents[0];
            characterName = textContents[1];
            quote = textContents[2];
            birthDate = textContents[3];
            profile = textContents[4];
            biography = textContents[5];
            alternativeProfile = textContents[6];
            alternativeBiography = textContents[7];

        }
    }


    /// <summary>
    /// Method in Ilocalize interface. It returns empty string in this class.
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
        // A separate prefix keeps these keys apart from the "BIOGRAPHY." keys of plain
        // biographies.
        return "BIOGRAPHY.VARIABLE." + this.name;
    }


}
