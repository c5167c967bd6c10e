/*
 * Fills a file viewer's thumbnail and text fields from a biography and titles the window with the
 * character name.
 */
using UnityEngine;
using UnityEngine.UI;

public class BiographyViewer : FileViewer
{
    [SerializeField] private Sprite emptyTumbnail;
    [SerializeField] private Image tumbnail;
    [SerializeField] private Text ID;
    [SerializeField] private Text characterName;
    [SerializeField] private Text birthDate;
    [SerializeField] private Text age;
    [SerializeField] private Text quote;
    [SerializeField] private Text profile;
    [SerializeField] private Text bio;
    [SerializeField] [HideInInspector] private Biography biography;

    #region Properties
    public Biography Biography
    {
        get
        {
            return biography;
        }
        set
        {
            biography = value;
            // A null biography is stored, but the fields and title shown before stay unchanged.
            if (value != null)
            {
                Title = value.GetCharacterName();
                tumbnail.sprite = value.GetTumbnail();
                ID.text = value.getID();
                characterName.text = value.GetCharacterName();
                birthDate.text = value.getBirthDate();
                // Concatenating onto the empty string turns the age value into text for the label.
                age.text = string.Empty + value.getAge();
                // The quote is wrapped in double quotes, so Hi becomes "Hi".
                quote.text = '\"' + value.getQuote() + '\"';
                profile.text = value.getProfile();
                bio.text = value.getBiography();
            }
        }
    }
    #endregion

}
