/*
 * The game's current language, over Smart Localization's LanguageManager. A language is set by
 * its key (a language code such as "en"), by its name, or from the save; the choice is saved, and
 * LanguageManager tells the localized texts to change. A key that LanguageManager does not support
 * falls back to English.
 */
using UnityEngine;
using SmartLocalization;

public class LocalizationManager
{
	#region Private variables

	private const string DEFAULT_LANGUAGE_KEY = "en";

	private string currentLanguageKey = DEFAULT_LANGUAGE_KEY;

	#endregion


	#region Public properties

	public string CurrentLanguageKey { get { return currentLanguageKey; } }

	#endregion


	#region Public methods

	public void SetCurrentLanguageFromSave()
	{
		SetCurrentLanguage(PlayerPrefs.GetString(SaveKeys.LANGUAGE, DEFAULT_LANGUAGE_KEY));
	}

	/// <summary>
	/// Takes a language's English name, its native name or its code, ignoring case.
	/// </summary>
	public void SetCurrentLanguageFromLanguageName(string _languageName)
	{
		foreach (SmartCultureInfo culture in LanguageManager.Instance.GetSupportedLanguages())
		{
			if (string.Equals(culture.englishName, _languageName, System.StringComparison.OrdinalIgnoreCase)
				|| string.Equals(culture.nativeName, _languageName, System.StringComparison.OrdinalIgnoreCase)
				|| string.Equals(culture.languageCode, _languageName, System.StringComparison.OrdinalIgnoreCase))
			{
				SetCurrentLanguage(culture.languageCode);
				return;
			}
		}

		Debug.LogError("No supported language is named " + _languageName);
	}

	public void SetCurrentLanguage(string _languageKey)
	{
		if (!IsLanguageSupported(_languageKey))
		{
			_languageKey = DEFAULT_LANGUAGE_KEY;
		}

		currentLanguageKey = _languageKey;
		LanguageManager.Instance.ChangeLanguage(currentLanguageKey);

		PlayerPrefs.SetString(SaveKeys.LANGUAGE, currentLanguageKey);
		PlayerPrefs.Save();
	}

	#endregion


	#region Private methods

	private bool IsLanguageSupported(string _languageKey)
	{
		foreach (SmartCultureInfo culture in LanguageManager.Instance.GetSupportedLanguages())
		{
			if (culture.languageCode == _languageKey)
			{
				return true;
			}
		}
		return false;
	}

	#endregion
}
