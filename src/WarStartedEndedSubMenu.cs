/*
 * SetWarStarted has to come before the screen is shown: it chooses between start and end news and,
 * for an ended war, works out the player's reward. PopulateSubMenu then reads the matching
 * ServerGUIBridge war info and fills one row per alliance, ordered by final score when the war has
 * ended. It finishes with an info line holding the time left or the reward. OK closes the screen,
 * and the war button switches to the alliance war state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// News of the alliance war: the alliances that fight it when it starts, their final scores and
/// the player's share of the reward when it ends (claimed on the war screen).
/// </summary>
public class WarStartedEndedSubMenu : ScreenSubMenu
{
	/// <summary>
	/// Set by SetWarStarted; it chooses both the info source and the texts.
	/// </summary>
	private bool warStarted;
	private readonly List<GameObject> rows = new List<GameObject>();

	public override void Init()
	{
		base.Init();
		Wire("Button - OK", "WarStartedEndedOkButtonClicked");
		Wire("Button - War", "WarStartedEndedWarButtonClicked");
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Button - OK/Label", TextManager.GetText("BUTTON_OK"));
		SetText("Button - War/Label", TextManager.GetText("HEADER_WAR_ATTACK"));
	}

	/// <summary>
	/// Which news the next showing tells. An ended war's rewards are worked out here, once.
	/// </summary>
	public void SetWarStarted(bool started)
	{
		warStarted = started;
		User user = GVar.Instance.user;
		if (!started && ServerGUIBridge.warEndedInfo != null && !user.waitingForWarClaim)
		{
			user.CalculateMyWarRewards(ServerGUIBridge.warEndedInfo);
			// The flag is set only when medals or tokens are above zero. A zero reward leaves it
			// false, so a later call works the reward out again.
			user.waitingForWarClaim = user.lastWarMedals > 0 || user.lastWarAllianceTokens > 0;
		}
	}

	protected override void PopulateSubMenu()
	{
		GetWarInfo info = warStarted ? ServerGUIBridge.warStartedInfo : ServerGUIBridge.warEndedInfo;
		SetText("Label - Title", TextManager.GetText(warStarted ? "WAR_STARTED" : "WAR_ENDED").ToUpper());
		// Missing info gives zero rows, and every row is hidden.
		int count = info != null ? info.allianceNames.Length : 0;
		int[] order = new int[count];
		for (int i = 0; i < count; i++)
		{
			order[i] = i;
		}
		if (!warStarted)
		{
			// The final standings, best score first.
			Array.Sort(order, (a, b) => info.allianceScores[b].CompareTo(info.allianceScores[a]));
		}
		for (int i = 0; i < count; i++)
		{
			int index = order[i];
			Transform row = Row("Alliances/Alliance", rows, i);
			SetText(row, "Label - Name", info.allianceNames[index]);
			// No score shows at the start of a war, or when the scores array is shorter than the
			// names array.
			SetText(row, "Label - Score", warStarted || index >= info.allianceScores.Length ? string.Empty : info.allianceScores[index].ToString());
			// A flag is set only when both the banner and frame arrays reach this index; otherwise
			// the row keeps its previous flag.
			if (index < info.allianceFlagBanners.Length && index < info.allianceFlagFrames.Length)
			{
				GUIHelper.SetBannerAndFrame(row.Find("Banner").GetComponent<UISprite>(), row.Find("Frame").GetComponent<UISprite>(), info.allianceFlagBanners[index], info.allianceFlagFrames[index]);
			}
		}
		HideRowsFrom(rows, count);

		User user = GVar.Instance.user;
		if (warStarted)
		{
			SetText("Label - Info", TextManager.GetText("WAR_ENDS_IN_COLON") + TimerHandler.GetStringFromTimeSpan(user.currentWarEndTime - GVar.Instance.timestamp, 2));
		}
		else
		{
			SetText("Label - Info", TextManager.GetText("WAR_BONUS_COLON") + " " + StringHelper.GetSpaceToResourceAmount(user.lastWarMedals) + StringHelper.medalsTag + " " + StringHelper.GetSpaceToResourceAmount(user.lastWarAllianceTokens) + StringHelper.allianceTag);
		}
	}

	public void WarStartedEndedOkButtonClicked()
	{
		if (IsGoodClick())
		{
			CloseScreen(false);
		}
	}

	public void WarStartedEndedWarButtonClicked()
	{
		if (IsGoodClick())
		{
			parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.AllianceWar);
		}
	}
}
