using UnityEngine;

/*
 * just used to contain the enum language
 */
public class LanguageContainer : MonoBehaviour {

    [SerializeField]
    private DryLocalization.Language language;

    /// <summary>
    /// Use this from UnityEvents, which can pass an object reference but not this enum.
    /// </summary>
    public DryLocalization.Language Language { get { return language; } }
}
