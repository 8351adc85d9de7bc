/// <summary>
/// The names under which the game keeps its settings in PlayerPrefs.
/// </summary>
public static class PlayerPrefsKeys
{
	public const string userId = "userId";
	public const string additionalId = "additionalId";
	public const string userName = "userName";
	public const string googlePlayLogin = "googlePlayLogin";
	public const string musicVolume = "musicVolume";
	public const string sfxVolume = "sfxVolume";
	public const string language = "language";
	public const string FreeBattleCount = "FreeBattleCount";
	public const string LastLoginDate = "LastLoginDate";
	public const string LoginCount = "LoginCount";
	public const string ShowNoActionTip = "ShowNoActionTip";
}
