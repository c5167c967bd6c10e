using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Fungus;

/// <summary>
/// The selection index is taken as the enum's integer value, so the setter's option order must
/// match the order of DryLocalization.Language.
/// </summary>
[RequireComponent(typeof(OptionSetter))]
public class LanguageSetter : MonoBehaviour {
	
    [SerializeField]
    [DropDownBlock]
    private Block onLanguageSelected;

    private OptionSetter setter;

    /// <summary>
    /// lang is the committed language, and toSet is the pending choice that is waiting for
    /// CommitLanguage.
    /// </summary>
    private DryLocalization.Language lang;
    private DryLocalization.Language toSet;

    void Start()
    {
        setter = GetComponent<OptionSetter>();
        lang = DryStatic.Instance.Localization.ActiveLanguage;
        toSet = DryStatic.Instance.Localization.ActiveLanguage;

        setter.SetSelected((int)lang);
    }

    public void PushLanguage(DryLocalization.Language lang) {
        toSet = lang;

        // The Fungus block runs only when the choice differs from the committed language. Choosing
        // the current language again does nothing.
        if (toSet != this.lang) {
            onLanguageSelected.GetFlowchart().ExecuteBlock(onLanguageSelected);
        }
    }

    public void PushLanguage(LanguageContainer container) {
        toSet = container.Language;

        if (toSet != this.lang) {
            onLanguageSelected.GetFlowchart().ExecuteBlock(onLanguageSelected);
        }
    }

    /// <summary>
    /// Set "toSet" to the "active" language without executing the flowchart!
    /// Used for when the user clicked away in the diary reader with changes made to the selected language.
    /// </summary>
    public void ResetLanguage() {
        toSet = lang;
        setter.SetSelected((int)lang);
    }

    /// <summary>
    /// This is the only place the game's language actually changes; pushing a language only records
    /// the choice.
    /// </summary>
    public void CommitLanguage() {
        DryStatic.Instance.Localization.ActiveLanguage = toSet;
        lang = toSet;
    }
}
