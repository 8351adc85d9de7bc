using System;

/// <summary>
/// One task of the daily missions: do something targetAmount times. counter counts down the part still to do.
/// </summary>
[Serializable]
public class DailyMissionTask
{
	public DailyMissionType missionType;
	public int targetAmount;
	public int counter;
	public bool isClaimed;

	public DailyMissionTask()
	{
	}

	public DailyMissionTask(DailyMissionType missionType, int targetAmount)
	{
		this.missionType = missionType;
		this.targetAmount = targetAmount;
		this.counter = targetAmount;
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
