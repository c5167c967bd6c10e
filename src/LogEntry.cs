/*
 * Fills one dialogue log entry. Generate looks up the speaking character by CharacterName and
 * fetches the localized text for StringID. It then strips inline markup and writes the character's
 * name, name colour and cleaned text into the two Text fields. Both properties must be set before
 * Generate runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using Fungus;

public class LogEntry : MonoBehaviour
{

    [SerializeField] private Text header, contents;

    public string CharacterName { get; set; }

    /// <summary>
    /// All four evaluators return an empty string, so each matched tag is deleted and only the text
    /// between tags remains.
    /// </summary>
    private static System.Text.RegularExpressions.MatchEvaluator colorOpenEvaluator = delegate (Match m)
    {
        return string.Empty;
    },
    colorCloseEvaluator = delegate (Match m)
    {
        return string.Empty;
    }, ddOpenEvaluator = delegate (Match m)
    {
        return string.Empty;
    }, ddCloseEvaluator = delegate (Match m)
    {
        return string.Empty;
    };

    public void Generate()
    {
        AnimatedCharacter character = DryData.GetObject(CharacterName, AnimatedCharacter.ActiveAnimatedCharacters);
        string localized = Localization.GetLocalizedString(StringID);
        // The lazy match stops at the first closing brace, so "{color=red}Hi{/color}" becomes
        // "Hi".
        string pattern = "\\{color=(.*?)\\}";
        Regex openRegex = new Regex(pattern);
        pattern = "\\{/color\\}";
        Regex closeRegex = new Regex(pattern);
        localized = openRegex.Replace(localized, colorOpenEvaluator);
        localized = closeRegex.Replace(localized, colorCloseEvaluator);
        pattern = "\\{dd=(.*?)\\}";
        openRegex = new Regex(pattern);
        pattern = "\\{/dd\\}";
        closeRegex = new Regex(pattern);
        localized = openRegex.Replace(localized, ddOpenEvaluator);
        localized = closeRegex.Replace(localized, ddCloseEvaluator);

        header.color = character.NameColor;
        header.text = character.NameText;
        contents.text = localized;
    }

    public string StringID { get; set; }
}
