using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts in the current language. Each language has a file Resources/Texts/&lt;language&gt;.txt
/// of KEY=value lines ('#' starts a comment line; "\n" in a value is a line break). A key that the
/// language's file lacks falls back to English; a key no file has shows as the key itself. The chosen
/// language is kept in PlayerPrefs.
/// </summary>
public static class TextManager
{
	private const LocalizationLanguages defaultLanguage = LocalizationLanguages.English;

	private static bool isLoaded;
	private static LocalizationLanguages language = defaultLanguage;
	private static Dictionary<string, string> texts = new Dictionary<string, string>();
	private static Dictionary<string, string> defaultTexts = new Dictionary<string, string>();

	public static LocalizationLanguages currentLanguage
	{
		get
		{
			LoadIfNeeded();
			return language;
		}
	}

	public static string GetText(string key)
	{
		LoadIfNeeded();
		string text;
		if (texts.TryGetValue(key, out text) || defaultTexts.TryGetValue(key, out text))
		{
			return text;
		}
		Debug.LogWarning("TextManager: no text for key " + key);
		return key;
	}

	/// <summary>Whether the current language (or English) has a text for the key.</summary>
	public static bool HasText(string key)
	{
		LoadIfNeeded();
		return texts.ContainsKey(key) || defaultTexts.ContainsKey(key);
	}

	/// <summary>Switches to the language, loads its texts and keeps the choice for the next start.</summary>
	public static void LoadLanguage(LocalizationLanguages newLanguage)
	{
		Use(newLanguage);
		PlayerPrefs.SetString(PlayerPrefsKeys.language, newLanguage.ToString());
		PlayerPrefs.Save();
	}

	/// <summary>Whether the current language needs the Asian font.</summary>
	public static bool IsAsianLanguage()
	{
		switch (currentLanguage)
		{
		case LocalizationLanguages.Japanese:
		case LocalizationLanguages.Korean:
		case LocalizationLanguages.ChineseSimplified:
		case LocalizationLanguages.ChineseTraditional:
			return true;
		default:
			return false;
		}
	}

	/// <summary>The language's name in that language, as its button shows it.</summary>
	public static string GetLanguageName(LocalizationLanguages ll)
	{
		switch (ll)
		{
		case LocalizationLanguages.German:
			return "Deutsch";
		case LocalizationLanguages.French:
			return "Français";
		case LocalizationLanguages.Spanish:
			return "Español";
		case LocalizationLanguages.Italian:
			return "Italiano";
		case LocalizationLanguages.Portuguese:
			return "Português";
		case LocalizationLanguages.Russian:
			return "Русский";
		case LocalizationLanguages.Japanese:
			return "日本語";
		case LocalizationLanguages.Korean:
			return "한국어";
		case LocalizationLanguages.ChineseSimplified:
			return "简体中文";
		case LocalizationLanguages.ChineseTraditional:
			return "繁體中文";
		case LocalizationLanguages.Gibberish:
			return "Gibberish";
		default:
			return "English";
		}
	}

	/// <summary>Parses KEY=value lines; later lines win.</summary>
	public static Dictionary<string, string> ParseTexts(string fileText)
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		foreach (string rawLine in fileText.Split('\n'))
		{
			string line = rawLine.TrimEnd('\r');
			int separator = line.IndexOf('=');
			if (line.StartsWith("#") || separator <= 0)
			{
				continue;
			}
			result[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Replace("\\n", "\n");
		}
		return result;
	}

	private static void LoadIfNeeded()
	{
		if (isLoaded)
		{
			return;
		}
		LocalizationLanguages saved;
		if (!Enum.TryParse(PlayerPrefs.GetString(PlayerPrefsKeys.language, defaultLanguage.ToString()), out saved) || !Enum.IsDefined(typeof(LocalizationLanguages), saved))
		{
			saved = defaultLanguage;
		}
		Use(saved);
	}

	private static void Use(LocalizationLanguages ll)
	{
		defaultTexts = ReadTexts(defaultLanguage);
		texts = ll == defaultLanguage ? defaultTexts : ReadTexts(ll);
		language = ll;
		isLoaded = true;
	}

	private static Dictionary<string, string> ReadTexts(LocalizationLanguages ll)
	{
		TextAsset asset = Resources.Load("Texts/" + ll.ToString()) as TextAsset;
		if (asset == null)
		{
			return new Dictionary<string, string>();
		}
		return ParseTexts(asset.text);
	}
}
