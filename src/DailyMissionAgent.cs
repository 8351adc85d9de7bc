using System;

/// <summary>
/// Moves the daily mission tasks on (GVar.dailyMissionAgent). Work done while the player's own
/// base is shown counts for the player; with attackTab (the attacked base is shown, its own
/// training or development finishing) it counts for the defender, GVar.enemyUser.
/// </summary>
public class DailyMissionAgent
{
	public static readonly int tasksPerDay = 3;

	private readonly Random random = new Random();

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
			if (task.missionType == type && !task.IsTaskCompleted())
			{
				task.counter = Math.Max(task.counter - amount, 0);
			}
		}
	}

	/// <summary>
	/// Gives the user a new set of tasks, each of a different kind, with a blueprint for finishing
	/// all of them, and starts them (the server sends its own set to a player on the net).
	/// </summary>
	public void CreateNewDailyMissions(User user, DateTime actionTime)
	{
		user.currentDailyMissionTasks.Clear();
		Array types = Enum.GetValues(typeof(DailyMissionType));
		while (user.currentDailyMissionTasks.Count < tasksPerDay)
		{
			DailyMissionType type = (DailyMissionType)types.GetValue(random.Next(types.Length));
			if (user.currentDailyMissionTasks.Exists(t => t.missionType == type))
			{
				continue;
			}
			int amount = type == DailyMissionType.GainBullets ? 6 : type == DailyMissionType.BuildBattleCards ? 2 : 3;
			user.currentDailyMissionTasks.Add(new DailyMissionTask(type, amount));
		}
		user.allDailyMissionsCompletedBlueprintReward = (BlueprintType)random.Next(Enum.GetValues(typeof(BlueprintType)).Length);
		user.SetNewDailyMissionsStarted(actionTime);
	}
}
