using System;

/// <summary>
/// Counts the player's achievements (GVar.achievementAgent). Each achievement has a counter and a
/// level in User.achievementCounter / achievementLevel at the index of its AchievementType (the
/// experience level at ScoreTypes.xp_level). The level is the tier being worked on: it rises past
/// each target the counter reaches, up to the number of targets + 1 when all are done. The
/// "Enemy" variants count for the defender's user (GVar.enemyUser) during an attack.
/// </summary>
public class AchievementAgent
{
	// Targets of the tiers of each achievement, by AchievementType.
	private static readonly int[][] targets =
	{
		new int[] { 50, 500, 5000 },	// Grunt: riflemen and grenadiers trained
		new int[] { 20, 200, 2000 },	// Patton: vehicles trained
		new int[] { 20, 200, 2000 },	// DeathFromAbove: aircraft trained
		new int[] { 10, 100, 1000 },	// EliteAction: elite units trained
		new int[] { 10, 100, 1000 },	// DrillSergeant
		new int[] { 10, 100, 1000 },	// DeckOfCards: battle cards developed
		new int[] { 10, 50, 200 },		// Landscaping: obstacles cleared
		new int[] { 10, 100, 500 },		// BlueprintHoarder: blueprints found
		new int[] { 500, 1500, 3000 },	// BattleRank: highest rank
		new int[] { 10, 60, 180 },		// MyCampaign: campaign bullets
		new int[] { 10, 100, 1000 },	// Strategist: attacks won
		new int[] { 5, 50, 500 },		// TourOfDuty: war attacks
		new int[] { 10, 100, 1000 },	// Veteran: attacks made
		new int[] { 10, 100, 1000 }		// Defender: defences won
	};

	private static readonly int[] xpLevelTargets = { 5, 10, 20 };

	// Medals for completing each tier.
	private static readonly int[] rewardMedals = { 10, 50, 200 };

	/// <summary>
	/// The counter the achievement's level needs; 0 past its last level.
	/// </summary>
	public int GetAchievementGoal(AchievementType type, byte level)
	{
		int[] tiers = targets[(int)type];
		if (level < 1 || level > tiers.Length)
		{
			return 0;
		}
		return tiers[level - 1];
	}

	/// <summary>
	/// The medals for completing the achievement's level (1-based).
	/// </summary>
	public int GetAchievementRewardMedals(AchievementType type, byte level)
	{
		if (level < 1)
		{
			return 0;
		}
		return rewardMedals[Math.Min((int)level, rewardMedals.Length) - 1];
	}

	public void AddOneToAchievement(AchievementType type)
	{
		AddXToAchievement(type, 1);
	}

	public void AddXToAchievement(AchievementType type, int amount)
	{
		Add(GVar.Instance.user, type, amount);
	}

	public void AddOneToAchievementEnemy(AchievementType type)
	{
		Add(GVar.Instance.enemyUser, type, 1);
	}

	public void AddOneToEnemyDefenceWins()
	{
		Add(GVar.Instance.enemyUser, AchievementType.Defender, 1);
	}

	public void SetXToAchievementIfHigherThanCurrent(AchievementType type, int value)
	{
		SetIfHigher(GVar.Instance.user, type, value);
	}

	public void SetXToAchievementIfHigherThanCurrentForEnemy(AchievementType type, int value)
	{
		SetIfHigher(GVar.Instance.enemyUser, type, value);
	}

	public void SetXpLevelAchievement(ref int counter, ref byte level, int xpLevel)
	{
		if (xpLevel > counter)
		{
			counter = xpLevel;
		}
		level = LevelFor(xpLevelTargets, counter, level);
	}

	private static void Add(User user, AchievementType type, int amount)
	{
		if (user == null)
		{
			return;
		}
		int index = (int)type;
		user.achievementCounter[index] += amount;
		user.achievementLevel[index] = LevelFor(targets[index], user.achievementCounter[index], user.achievementLevel[index]);
	}

	private static void SetIfHigher(User user, AchievementType type, int value)
	{
		if (user == null)
		{
			return;
		}
		int index = (int)type;
		if (value > user.achievementCounter[index])
		{
			user.achievementCounter[index] = value;
			user.achievementLevel[index] = LevelFor(targets[index], value, user.achievementLevel[index]);
		}
	}

	private static byte LevelFor(int[] tiers, int counter, byte level)
	{
		if (level < 1)
		{
			level = 1;
		}
		while (level <= tiers.Length && counter >= tiers[level - 1])
		{
			level++;
		}
		return level;
	}
}
