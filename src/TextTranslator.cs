/*
 * Replaces a UI Text's content with the localized string stored under Id, running Translate in
 * both Awake and Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Fungus;

public class TextTranslator : MonoBehaviour, ILocalizable
{
    [SerializeField] private string id;
    [SerializeField] private Text localizableText;

    #region Properties

    public string Id
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }

    #endregion

    #region Public Methods

    public string GetDescription()
    {
        return string.Empty;
    }

    public string GetStandardText()
    {
        return localizableText.text;
    }

    public string GetStringId()
    {
        return id;
    }

    public void SetStandardText(string standardText)
    {
        localizableText.text = standardText;
    }

    #endregion

    #region Private Methods

    public void Awake()
    {
        Translate();
    }

    public void Start()
    {
        Translate();
    }

    public void Translate()
    {
        string localized = Localization.GetLocalizedString(GetStringId());
        // A missing or empty translation keeps the text already in the label, such as the scene's
        // default wording.
        if (!string.IsNullOrEmpty(localized))
        {
            SetStandardText(localized);
        }
    }

    #endregion
}
