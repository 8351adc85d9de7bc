/*
 * Lists every AchievementType with its current level and its progress, and pays out medals for
 * completed levels one at a time. The counters and levels come from User's achievement arrays as
 * AchievementAgent updates them; this menu only reads them and advances achievementLevelClaimed. A
 * claim gives the medals locally, logs them to Statistics, sends the claim to the server when
 * playing on the net, and then redraws the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The achievements: each one's level and its progress towards the next (User's achievement
/// arrays, kept by AchievementAgent), and claiming the medals of each completed level.
/// </summary>
public class AchievementsSubMenu : ScreenSubMenu
{
	/// <summary>
	/// Every enum value in declaration order, so the rows follow AchievementType and a row's index
	/// maps back to its type.
	/// </summary>
	private static readonly AchievementType[] achievements = (AchievementType[])System.Enum.GetValues(typeof(AchievementType));

	private readonly List<GameObject> rows = new List<GameObject>();

	public override void Init()
	{
		base.Init();
		Wire("Button - Close", "AchievementsCloseButtonClicked");
		Wire("Achievements/Achievement/Button - Claim", "AchievementClaimButtonClicked");
		Wire("Button - DailyTasks", "AchievementsDailyTasksButtonClicked");
		Find("Achievements/Achievement").gameObject.SetActive(false);
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Label - Title", TextManager.GetText("ACHIEVEMENTS"));
		SetText("Button - DailyTasks/Label", TextManager.GetText("DAILY_MISSIONS"));
	}

	protected override void PopulateSubMenu()
	{
		RefreshWhileShown();
	}

	/// <summary>
	/// A level is completed when the achievement has gone past it; its medals wait until claimed.
	/// </summary>
	private static bool HasUnclaimedLevel(int i)
	{
		User user = GVar.Instance.user;
		// The level is the tier being worked on, so level - 1 tiers are completed. For example,
		// level 3 with 0 claimed leaves tiers 1 and 2 to claim, and the button offers tier 1's
		// medals first.
		return user.achievementLevelClaimed[i] < user.achievementLevel[i] - 1;
	}

	protected override void RefreshWhileShown()
	{
		User user = GVar.Instance.user;
		for (int n = 0; n < achievements.Length; n++)
		{
			int i = (int)achievements[n];
			Transform row = Row("Achievements/Achievement", rows, n);
			int goal = GVar.Instance.achievementAgent.GetAchievementGoal(achievements[n], user.achievementLevel[i]);
			SetText(row, "Label - Name", TextManager.GetText("ACHIEVEMENT_" + achievements[n]));
			SetText(row, "Label - Level", TextManager.GetText("LEVEL") + " " + user.achievementLevel[i]);
			// A goal of 0 means the level is past the last tier, so the max-level text replaces
			// the counter.
			SetText(row, "Label - Progress", goal > 0 ? user.achievementCounter[i] + "/" + goal : TextManager.GetText("MAX_LEVEL_REACHED"));
			bool claimable = HasUnclaimedLevel(i);
			row.Find("Button - Claim").gameObject.SetActive(claimable);
			if (claimable)
			{
				// The button shows the medals of the next unclaimed tier, claimed + 1, which is
				// what a click will pay.
				SetText(row, "Button - Claim/Label", GVar.Instance.achievementAgent.GetAchievementRewardMedals(achievements[n], (byte)(user.achievementLevelClaimed[i] + 1)) + StringHelper.medalsTag);
			}
		}
		HideRowsFrom(rows, achievements.Length);
	}

	public void AchievementClaimButtonClicked(GameObject caller)
	{
		int n = IndexOf(caller);
		// A click on a row with nothing left to claim, or from a button outside the list, does
		// nothing.
		if (!IsGoodClick() || n < 0 || n >= achievements.Length || !HasUnclaimedLevel((int)achievements[n]))
		{
			return;
		}
		User user = GVar.Instance.user;
		int i = (int)achievements[n];
		// The claimed count is raised before the medal lookup, so the lookup uses the tier just
		// claimed. Claiming at claimed 0 pays tier 1's 10 medals.
		user.achievementLevelClaimed[i]++;
		int medals = GVar.Instance.achievementAgent.GetAchievementRewardMedals(achievements[n], user.achievementLevelClaimed[i]);
		user.GiveResource(new GameResource(medals, GameResource.ResourceType.Medals));
		Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_ClaimAchievement, achievements[n] + "|" + GameResource.ResourceType.Medals + "|" + medals);
		if (GVar.Instance.loadFromNet)
		{
			NetClient.SendCommand("ClaimAchievement", i);
		}
		RefreshWhileShown();
	}

	/// <summary>
	/// The daily missions are the missions' other page.
	/// </summary>
	public void AchievementsDailyTasksButtonClicked()
	{
		if (IsGoodClick())
		{
			parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.DailyTasks);
		}
	}

	public void AchievementsCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			CloseScreen(false);
		}
	}
}
