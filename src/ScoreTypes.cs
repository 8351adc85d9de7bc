/// <summary>
/// Index of a score in User's 50-element achievement arrays (achievementCounter, achievementLevel...).
/// The achievements take the indexes of CS.AchievementType; the experience level has its own.
/// </summary>
public enum ScoreTypes
{
	xp_level = 20
}
