/*
 * Lets Fungus localization read and replace a button label, using the label prefixed with GENERIC.
 * as its string id.
 */
using Fungus;
using UnityEngine;
using UnityEngine.UI;

public class TutorialChoiceButton : MonoBehaviour, ILocalizable
{
    [SerializeField]
    private Text text;

    public string GetDescription()
    {
        return string.Empty;
    }

    public string GetStandardText()
    {
        return text.text;
    }

    public string GetStringId()
    {
        return "GENERIC." + text.text;
    }

    public void SetStandardText(string standardText)
    {
        text.text = standardText;
    }
}
