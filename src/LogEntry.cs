using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using Fungus;

public class LogEntry : MonoBehaviour
{

    [SerializeField] private Text header, contents;

    public string CharacterName { get; set; }

    /// <summary>
    /// Every evaluator returns empty, so matched tags are removed and their text is kept. For
    /// example "{color=red}Hi{/color}" becomes "Hi".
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

    /// <summary>
    /// CharacterName and StringID must be set before calling this; the tag-stripped localized text
    /// is shown with the character's name and colour.
    /// </summary>
    public void Generate()
    {
        AnimatedCharacter c = DryData.GetObject(CharacterName, AnimatedCharacter.ActiveAnimatedCharacters);
        string localized = Localization.GetLocalizedString(StringID);
        // The lazy (.*?) stops at the first closing brace, so two tags on one line are removed
        // separately.
        string pattern2_1 = "\\{color=(.*?)\\}";
        Regex regex = new Regex(pattern2_1);
        pattern2_1 = "\\{/color\\}";
        Regex regex2 = new Regex(pattern2_1);
        localized = regex.Replace(localized, colorOpenEvaluator);
        localized = regex2.Replace(localized, colorCloseEvaluator);
        pattern2_1 = "\\{dd=(.*?)\\}";
        regex = new Regex(pattern2_1);
        pattern2_1 = "\\{/dd\\}";
        regex2 = new Regex(pattern2_1);
        localized = regex.Replace(localized, ddOpenEvaluator);
        localized = regex2.Replace(localized, ddCloseEvaluator);

        header.color = c.NameColor;
        header.text = c.NameText;
        contents.text = localized;
    }

    public string StringID { get; set; }
}
