using System;

/// <summary>
/// Moves the daily mission tasks on (GVar.dailyMissionAgent). Work done while the player's own
/// base is shown counts for the player; with attackTab (the attacked base is shown, its own
/// training or development finishing) it counts for the defender, GVar.enemyUser.
/// </summary>
public class DailyMissionAgent
{
	public static readonly int tasksPerDay = 3;

	public void RemoveOneCounterFromTask(DailyMissionType type, bool attackTab)
	{
		RemoveCounter(attackTab ? GVar.Instance.enemyUser : GVar.Instance.user, type, 1);
	}

	public void RemoveXCounterFromTask(DailyMissionType type, int amount)
	{
		RemoveCounter(GVar.Instance.user, type, amount);
	}

	private static void RemoveCounter(User user, DailyMissionType type, int amount)
	{
		if (user == null || amount <= 0 || user.currentDailyMissionState != DailyMissionsState.MissionsStarted)
		{
			return;
		}
		for (int i = 0; i < user.currentDailyMissionTasks.Count; i++)
		{
			DailyMissionTask task = user.currentDailyMissionTasks[i];
			if (task.type == type && !task.IsTaskCompleted())
			{
				task.counter = Math.Max(task.counter - amount, 0);
			}
		}
	}

	/// <summary>
	/// Gives the player a new set of tasks, with the blueprint for finishing all of them, and starts them.
	/// </summary>
	public void CreateNewDailyMissions(User user, DateTime actionTime, Random random)
	{
		user.currentDailyMissionTasks.Clear();
		Array types = Enum.GetValues(typeof(DailyMissionType));
		while (user.currentDailyMissionTasks.Count < tasksPerDay)
		{
			DailyMissionType type = (DailyMissionType)types.GetValue(random.Next(types.Length));
			if (user.currentDailyMissionTasks.Exists(t => t.type == type))
			{
				continue;
			}
			int amount = type == DailyMissionType.GainBullets ? 6 : type == DailyMissionType.BuildBattleCards ? 2 : 3;
			BlueprintType reward = (BlueprintType)(1 + random.Next(3));
			user.currentDailyMissionTasks.Add(new DailyMissionTask(type, amount, reward, 1));
		}
		user.allDailyMissionsCompletedBlueprintReward = BlueprintType.Gold;
		user.SetNewDailyMissionsStarted(actionTime);
	}

	/// <summary>
	/// Gives the reward of a completed task once; false when it is not done or already claimed.
	/// </summary>
	public bool ClaimTask(User user, int index)
	{
		if (index < 0 || index >= user.currentDailyMissionTasks.Count)
		{
			return false;
		}
		DailyMissionTask task = user.currentDailyMissionTasks[index];
		if (!task.IsTaskCompleted() || task.isClaimed || user.currentDailyMissionState == DailyMissionsState.CooldownOn)
		{
			return false;
		}
		task.isClaimed = true;
		user.AddBlueprint(task.rewardType, task.rewardAmount, true);
		if (GVar.Instance.loadFromNet)
		{
			NetClient.SendCommand("ClaimDailyMissionTask", index);
		}
		return true;
	}
}
