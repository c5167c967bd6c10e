/*
 * Holds the chosen language and maps it to a short id ("it" or "en"). Each time the language is
 * set, the new id is pushed to every Fungus.Localization in the scene and the choice is stored in
 * PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;

public class DryLocalization : MonoBehaviour
{
	public enum Language
	{
		Italian = 0,
		English = 1,
	}

	[SerializeField] Language language;
	[SerializeField] bool loadSavedLanguage = true;

	Dictionary<Language, string> ids = new Dictionary<Language, string> 
	{
		{Language.Italian, "it"},
		{Language.English, "en"},
	};

	public Language ActiveLanguage 
	{
		get { return language; } 
		set { language = value; 
			foreach (Fungus.Localization fungus in FindObjectsOfType<Fungus.Localization>()) fungus.SetActiveLanguage(GetIdForActiveLanguage());
			// The enum's int is stored, so Italian is saved as 0 and English as 1.
			PlayerPrefs.SetInt("language", (int)language); }
	}

	void Awake()
	{
		// With this off, the inspector value is kept and Awake neither applies nor saves it.
		if (loadSavedLanguage)
		{
			if (PlayerPrefs.HasKey("language"))
			{
				ActiveLanguage = (Language)PlayerPrefs.GetInt("language");
			}
			else
			{
				// With no saved key, English is applied, which also writes it to PlayerPrefs.
				ActiveLanguage = Language.English;
			}
		}
	}

	public string GetIdForActiveLanguage()
	{
		return ids[ActiveLanguage];
	}

	public string GetIdFor(Language language)
	{
		return ids[language];
	}
}
