using System;

/// <summary>
/// A Research Center boost: its level, and the run started last (start, length, bonus).
/// </summary>
[Serializable]
public class BlueprintBoost
{
	public BlueprintBonusType bonusType;
	public BlueprintType costType;
	public DateTime startTime;
	public int lengthHours;
	public int bonusFactor;
	public byte currentLevel = 1;

	public BlueprintBoost()
	{
	}

	public BlueprintBoost(BlueprintBonusType bonusType, BlueprintType costType, DateTime startTime, int lengthHours, int bonusFactor)
	{
		this.bonusType = bonusType;
		this.costType = costType;
		this.startTime = startTime;
		this.lengthHours = lengthHours;
		this.bonusFactor = bonusFactor;
	}
}
