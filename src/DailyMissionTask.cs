using System;

/// <summary>
/// One task of the daily missions: do something amount times. counter counts down the part still to do.
/// </summary>
[Serializable]
public class DailyMissionTask
{
	public DailyMissionType type;
	public int amount;
	public int counter;
	public BlueprintType rewardType;
	public int rewardAmount;
	public bool isClaimed;

	public DailyMissionTask()
	{
	}

	public DailyMissionTask(DailyMissionType type, int amount, BlueprintType rewardType, int rewardAmount)
	{
		this.type = type;
		this.amount = amount;
		this.counter = amount;
		this.rewardType = rewardType;
		this.rewardAmount = rewardAmount;
	}

	public bool IsTaskCompleted()
	{
		return counter <= 0;
	}

	public bool IsTaskClaimed()
	{
		return isClaimed;
	}
}
