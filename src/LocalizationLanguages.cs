/// <summary>
/// The game's languages. The value is the number in a language button's name ("Flag n"), and the
/// name is that of the language's texts file (Resources/Texts/&lt;name&gt;.txt) and, for the Asian
/// languages, of the font prefab (Resources/Prefabs/AsianFontCollection/&lt;name&gt;). Gibberish is the
/// testers' language, listed only when SettingsSubMenu shows it.
/// </summary>
public enum LocalizationLanguages
{
	English = 0,
	German = 1,
	French = 2,
	Spanish = 3,
	Italian = 4,
	Portuguese = 5,
	Russian = 6,
	Japanese = 7,
	Korean = 8,
	ChineseSimplified = 9,
	ChineseTraditional = 10,
	Gibberish = 11
}
