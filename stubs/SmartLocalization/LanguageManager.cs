// Stand-in for Smart Localization's LanguageManager: the one language database of the game. The
// supported languages are listed in Resources/Languages/SupportedLanguages (code;English name;native
// name, one a line) and each language's texts are in Resources/Languages/Language_<code> (key=value,
// one a line), read through Resources.Load<TextAsset>. The first listed language is loaded at start.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SmartLocalization
{
	public class LanguageManager
	{
		public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

		private const string SupportedLanguagesPath = "Languages/SupportedLanguages";
		private const string LanguageFilePathPrefix = "Languages/Language_";

		private static LanguageManager instance;

		private List<SmartCultureInfo> supportedLanguages;
		private Dictionary<string, string> languageDatabase = new Dictionary<string, string>();
		private SmartCultureInfo currentlyLoadedCulture;

		public event ChangeLanguageEventHandler OnChangeLanguage;

		public static LanguageManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new LanguageManager();
				}
				return instance;
			}
		}

		public static bool HasInstance
		{
			get { return instance != null; }
		}

		public SmartCultureInfo CurrentlyLoadedCulture
		{
			get { return currentlyLoadedCulture; }
		}

		private LanguageManager()
		{
			supportedLanguages = ReadSupportedLanguages();
			if (supportedLanguages.Count > 0)
			{
				LoadLanguage(supportedLanguages[0]);
			}
		}

		/// <summary>
		/// The text of key in the loaded language, or null when the language has no such key.
		/// </summary>
		public string GetTextValue(string key)
		{
			string value;
			if (key != null && languageDatabase.TryGetValue(key, out value))
			{
				return value;
			}
			return null;
		}

		public void ChangeLanguage(SmartCultureInfo cultureInfo)
		{
			ChangeLanguage(cultureInfo.languageCode);
		}

		/// <summary>
		/// Loads the language of that code and tells every OnChangeLanguage listener; an unsupported
		/// code is logged and changes nothing.
		/// </summary>
		public void ChangeLanguage(string languageCode)
		{
			SmartCultureInfo cultureInfo = FindSupportedLanguage(languageCode);
			if (cultureInfo == null)
			{
				Debug.LogError("LanguageManager: the language " + languageCode + " is not supported");
				return;
			}

			LoadLanguage(cultureInfo);

			if (OnChangeLanguage != null)
			{
				OnChangeLanguage(this);
			}
		}

		public List<SmartCultureInfo> GetSupportedLanguages()
		{
			return new List<SmartCultureInfo>(supportedLanguages);
		}

		public bool IsLanguageSupported(string languageCode)
		{
			return FindSupportedLanguage(languageCode) != null;
		}

		public bool IsLanguageSupported(SmartCultureInfo cultureInfo)
		{
			return cultureInfo != null && IsLanguageSupported(cultureInfo.languageCode);
		}

		/// <summary>
		/// The supported language that matches the device's language, or null when none does.
		/// </summary>
		public SmartCultureInfo GetDeviceCultureIfSupported()
		{
			CultureInfo deviceCulture = CultureInfo.CurrentUICulture;
			SmartCultureInfo cultureInfo = FindSupportedLanguage(deviceCulture.Name);
			if (cultureInfo == null)
			{
				cultureInfo = FindSupportedLanguage(deviceCulture.TwoLetterISOLanguageName);
			}
			return cultureInfo;
		}

		private SmartCultureInfo FindSupportedLanguage(string languageCode)
		{
			if (string.IsNullOrEmpty(languageCode))
			{
				return null;
			}

			foreach (SmartCultureInfo cultureInfo in supportedLanguages)
			{
				if (string.Equals(cultureInfo.languageCode, languageCode, System.StringComparison.OrdinalIgnoreCase))
				{
					return cultureInfo;
				}
			}
			return null;
		}

		private void LoadLanguage(SmartCultureInfo cultureInfo)
		{
			languageDatabase = new Dictionary<string, string>();
			foreach (string line in ReadLines(LanguageFilePathPrefix + cultureInfo.languageCode))
			{
				int separator = line.IndexOf('=');
				if (separator <= 0)
				{
					continue;
				}
				languageDatabase[line.Substring(0, separator).Trim()] = line.Substring(separator + 1);
			}
			currentlyLoadedCulture = cultureInfo;
		}

		private static List<SmartCultureInfo> ReadSupportedLanguages()
		{
			List<SmartCultureInfo> languages = new List<SmartCultureInfo>();
			foreach (string line in ReadLines(SupportedLanguagesPath))
			{
				string[] parts = line.Split(';');
				if (parts.Length < 3)
				{
					continue;
				}
				languages.Add(new SmartCultureInfo(parts[0].Trim(), parts[1].Trim(), parts[2].Trim()));
			}
			return languages;
		}

		/// <summary>
		/// The lines of a text resource, without blank lines and # comments.
		/// </summary>
		private static List<string> ReadLines(string resourcePath)
		{
			List<string> lines = new List<string>();
			TextAsset textAsset = Resources.Load<TextAsset>(resourcePath);
			if (textAsset == null)
			{
				Debug.LogError("LanguageManager: no language resource at " + resourcePath);
				return lines;
			}

			foreach (string rawLine in textAsset.text.Split('\n'))
			{
				string line = rawLine.TrimEnd('\r');
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
				{
					continue;
				}
				lines.Add(line);
			}
			return lines;
		}
	}
}
