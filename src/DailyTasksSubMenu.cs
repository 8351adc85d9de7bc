/*
 * Each opening first brings the user's mission state up to the current timestamp and may start a
 * new set of missions. RefreshWhileShown then draws one reused row per task, or only the countdown
 * during the cooldown. The claim handlers change the user's tasks directly, tell the server when
 * playing on the net, and redraw afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The daily missions: the player's tasks with their progress, claiming each completed task, and
/// the blueprint reward once all are claimed; during the cooldown, the time to the next
/// missions.
/// </summary>
public class DailyTasksSubMenu : ScreenSubMenu
{
	/// <summary>
	/// Copies of the "Tasks/Task" template, reused across refreshes. The claim handler maps a
	/// tapped row back to its task by position, so row i must always show task i.
	/// </summary>
	private readonly List<GameObject> taskRows = new List<GameObject>();

	public override void Init()
	{
		base.Init();
		Wire("Button - Close", "DailyTasksCloseButtonClicked");
		Wire("Button - ClaimAll", "DailyTasksClaimAllButtonClicked");
		Wire("Tasks/Task/Button - Claim", "DailyTasksClaimButtonClicked");
		Wire("Button - Achievements", "DailyTasksAchievementsButtonClicked");
		// The template row stays hidden; only copies made through Row are shown.
		Find("Tasks/Task").gameObject.SetActive(false);
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Label - Title", TextManager.GetText("DAILY_MISSIONS"));
		SetText("Button - ClaimAll/Label", TextManager.GetText("BUTTON_CLAIM_REWARD"));
		SetText("Button - Achievements/Label", TextManager.GetText("ACHIEVEMENT_MISSIONS"));
	}

	protected override void PopulateSubMenu()
	{
		User user = GVar.Instance.user;
		// Both checks run before any state is read, because the cooldown test below depends on the
		// state they leave.
		user.CheckIfDailyMissionsTimeHasEndedAndSetNewMode(GVar.Instance.timestamp);
		user.CheckIfWeShouldEndClaimableState(GVar.Instance.timestamp);
		// After the cooldown come new missions: made here off the net, sent by the server on it.
		if (user.currentDailyMissionState == DailyMissionsState.CooldownOn && user.dailyMissionsCurrentStateEndTime < GVar.Instance.timestamp)
		{
			// Off the net, CreateNewDailyMissions fills new tasks and sets the start itself. On
			// the net the server's set is kept, and only a set with an unclaimed task is started
			// again.
			if (!GVar.Instance.loadFromNet)
			{
				GVar.Instance.dailyMissionAgent.CreateNewDailyMissions(user, GVar.Instance.timestamp);
			}
			else if (HasUnclaimedTask())
			{
				user.SetNewDailyMissionsStarted();
			}
		}
		RefreshWhileShown();
	}

	/// <summary>
	/// Returns true at the first task that is not claimed. An empty list gives false, which is why
	/// the claim-all test also needs shown &gt; 0.
	/// </summary>
	private static bool HasUnclaimedTask()
	{
		foreach (DailyMissionTask task in GVar.Instance.user.currentDailyMissionTasks)
		{
			if (!task.IsTaskClaimed())
			{
				return true;
			}
		}
		return false;
	}

	protected override void RefreshWhileShown()
	{
		User user = GVar.Instance.user;
		bool cooldown = user.currentDailyMissionState == DailyMissionsState.CooldownOn;
		string timeLeft = TimerHandler.GetStringFromTimeSpan(user.dailyMissionsCurrentStateEndTime - GVar.Instance.timestamp, 2);
		if (cooldown)
		{
			SetText("Label - Time", TextManager.GetText("NEXT_MISSIONS_IN") + " " + timeLeft);
		}
		else if (user.currentDailyMissionState == DailyMissionsState.MissionsStarted)
		{
			SetText("Label - Time", TextManager.GetText("MISSIONS_END_IN") + " " + timeLeft);
		}
		else
		{
			SetText("Label - Time", TextManager.GetText("MISSIONS_ENDED"));
		}
		// During the cooldown no rows are drawn, so HideRowsFrom(taskRows, 0) hides every row.
		int shown = cooldown ? 0 : user.currentDailyMissionTasks.Count;
		for (int i = 0; i < shown; i++)
		{
			DailyMissionTask task = user.currentDailyMissionTasks[i];
			Transform row = Row("Tasks/Task", taskRows, i);
			SetText(row, "Label - Name", TextManager.GetText("DAILY_MISSION_" + task.missionType));
			// Shows the part already done: a GainBullets task with target 6 and counter 4 reads
			// "2/6".
			SetText(row, "Label - Progress", (task.targetAmount - task.counter) + "/" + task.targetAmount);
			row.Find("Button - Claim").gameObject.SetActive(task.IsTaskCompleted() && !task.IsTaskClaimed());
			SetText(row, "Label - Claimed", task.IsTaskClaimed() ? TextManager.GetText("CLAIMED") : string.Empty);
		}
		HideRowsFrom(taskRows, shown);
		// Claim-all appears only outside the cooldown, when there are tasks and every one is
		// claimed. With 3 tasks and 2 claimed it stays hidden.
		Find("Button - ClaimAll").gameObject.SetActive(!cooldown && shown > 0 && !HasUnclaimedTask());
	}

	public void DailyTasksClaimButtonClicked(GameObject caller)
	{
		int index = IndexOf(caller);
		List<DailyMissionTask> tasks = GVar.Instance.user.currentDailyMissionTasks;
		// Rejects taps that land on a stale row, on an unfinished task or on a task already
		// claimed, so a second tap on the same row cannot claim it twice.
		if (!IsGoodClick() || index < 0 || index >= tasks.Count || !tasks[index].IsTaskCompleted() || tasks[index].IsTaskClaimed())
		{
			return;
		}
		tasks[index].isClaimed = true;
		Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_ClaimDailyMission, tasks[index].missionType.ToString());
		if (GVar.Instance.loadFromNet)
		{
			// The server is told the task's index, so the local list must keep the same order as
			// the server's.
			NetClient.SendCommand("ClaimDailyMissionTask", index);
		}
		RefreshWhileShown();
	}

	public void DailyTasksClaimAllButtonClicked()
	{
		if (!IsGoodClick())
		{
			return;
		}
		// Read before the claim call, so the message names the blueprint that was on offer when
		// the player tapped.
		BlueprintType reward = GVar.Instance.user.allDailyMissionsCompletedBlueprintReward;
		if (GVar.Instance.user.TryToClaimAllDailyMissionsReward(GVar.Instance.timestamp))
		{
			parentScript.ShowPositiveNotificationText(string.Format(TextManager.GetText("DAILY_MISSIONS_REWARD"), TextManager.GetText("BLUEPRINT_" + reward)), typeof(DailyTasksSubMenu).Name, ColorHelper.positivePopupText);
		}
		// Redraws even when the claim failed, so the buttons match the state the user is in now.
		RefreshWhileShown();
	}

	/// <summary>
	/// The achievements are the missions' other page.
	/// </summary>
	public void DailyTasksAchievementsButtonClicked()
	{
		if (IsGoodClick())
		{
			parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Achievements);
		}
	}

	public void DailyTasksCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			CloseScreen(false);
		}
	}
}
