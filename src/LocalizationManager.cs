/*
 * Loads the strings for the device's language from a CSV text asset into a dictionary keyed by the
 * integer value of a LocalizationKey, and decides whether Text components should switch to a
 * fallback font. Awake picks the language, parses the CSV, notifies onLanguageChanged listeners,
 * then unloads the asset unless m_CanChangeLanguage is set, so later lookups only read the
 * dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class LocalizationManager : SingletonMB<LocalizationManager> {

	public event Action<string> onLanguageChanged;
	public TextAsset csv;
	
	public bool m_CanChangeLanguage = false;
	public string overrideLanguage = null;
	
	public Font fallbackFont;
	public bool shouldFallbackFont { get; private set; }
	public string[] completeFallbackLanguages;
	
	Dictionary<int, string> m_LocalizedStrings = new Dictionary<int, string>();

	void Awake () 
	{
		string language = GetDefaultLanguage();
		// Parsing has to run before the unload below, which releases csv whenever
		// m_CanChangeLanguage is false.
		ChangeLanguage(language);

		if (!m_CanChangeLanguage)
		{
			Resources.UnloadAsset(csv);
		}
		
		// The match is case-sensitive against the lowercased code from GetDefaultLanguage, so
		// entries must be lowercase codes such as "ja".
		foreach (string fallBackLang in completeFallbackLanguages)
		{
			if (fallBackLang.Equals(language))
			{
				shouldFallbackFont = true;
				break;
			}
		}
	}


	void ChangeLanguage(string language)
	{
		CsvParser.ParseLocalizationCSV(csv.text, language, ref m_LocalizedStrings, true, 300);
		
		if (onLanguageChanged != null)
		{
			onLanguageChanged(language);
		}
	}

	string GetDefaultLanguage()
	{	
		string language = "en";
		switch (Application.systemLanguage)
		{
			case SystemLanguage.French:
				language = "fr";
				break;
			case SystemLanguage.German:
				language = "de";
				break;
			case SystemLanguage.Italian:
				language = "it";
				break;
			case SystemLanguage.Portuguese:
				language = "pt";
				break;
			case SystemLanguage.Spanish:
				language = "es";
				break;
			case SystemLanguage.Japanese:
				language = "ja";
				break;
			case SystemLanguage.Korean:
				language = "kr";
				break;
			case SystemLanguage.Russian:
				language = "ru";
				break;
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
				language = "zh";
				break;
			case SystemLanguage.Turkish:
				language = "tr";
				break;
			default:
				language = "en";
				break;
		}
		
		return language.ToLower();
	}

	/// <summary>
	/// Returns null instead of throwing when the current language has no entry for this key.
	/// </summary>
	public string GetLocalizedString(LocalizationKey id)
	{
		int index = (int)id;
		if (m_LocalizedStrings.ContainsKey(index))
		{
			return m_LocalizedStrings[index];
		}
		
		return null;
	}

	/// <summary>
	/// Both overloads do nothing unless the language matched completeFallbackLanguages in Awake.
	/// </summary>
	public void UpdateTextFont(Text inText)
	{
		if (!shouldFallbackFont)
			return;
		
		inText.font = fallbackFont;
	}

	public void UpdateTextFont(params Text[] inTexts)
	{
		if (!shouldFallbackFont)
			return;

		foreach (Text text in inTexts)
			text.font = fallbackFont;
	}
}
