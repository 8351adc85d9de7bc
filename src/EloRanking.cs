using System;

/// <summary>
/// Battle rank changes by the Elo rule: the attacker scores the share of the base destroyed (0..1)
/// against the share expected from the two ranks.
/// </summary>
public static class EloRanking
{
	private const float kFactor = 32f;

	public static int GetAttackerRankChange(int attackerRank, int defenderRank, float destroyedPercentage)
	{
		float score = Math.Min(Math.Max(destroyedPercentage, 0f), 1f);
		float expected = 1f / (1f + (float)Math.Pow(10.0, (defenderRank - attackerRank) / 400.0));
		return (int)Math.Round(kFactor * (score - expected));
	}

	public static int GetAttackerRankAfterMaxWin(int attackerRank, int defenderRank)
	{
		return Math.Max(attackerRank + GetAttackerRankChange(attackerRank, defenderRank, 1f), 0);
	}

	public static int GetAttackerRankAfterMaxLose(int attackerRank, int defenderRank)
	{
		return Math.Max(attackerRank + GetAttackerRankChange(attackerRank, defenderRank, 0f), 0);
	}
}
