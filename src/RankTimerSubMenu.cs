/*
 * Shows the player's battle rank, top-list position and time to the next alliance war, with close
 * and top-list buttons. Init wires the buttons. PopulateSubMenu sets the rank, asks the server for
 * the top list when loading from the net, then fills the rest through RefreshWhileShown. That
 * method leaves the position blank until ServerGUIBridge.myPosition is above zero.
 */
using System;
using UnityEngine;

/// <summary>
/// The player's battle rank: the rank, the place in the top list and the time to the next
/// alliance war.
/// </summary>
public class RankTimerSubMenu : ScreenSubMenu
{
	public override void Init()
	{
		base.Init();
		Wire("Button - Close", "RankTimerCloseButtonClicked");
		Wire("Button - TopList", "RankTimerTopListButtonClicked");
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Label - Title", TextManager.GetText("BATTLE_RANK").ToUpper());
		SetText("Button - TopList/Label", TextManager.GetText("TOP_LIST"));
	}

	protected override void PopulateSubMenu()
	{
		SetText("Label - Rank", TextManager.GetText("SCORE_COLON") + " " + GVar.Instance.user.battleRank);
		if (GVar.Instance.loadFromNet)
		{
			NetClient.SendCommand("GetPlayersTopList", 0);
		}
		RefreshWhileShown();
	}

	protected override void RefreshWhileShown()
	{
		SetText("Label - Position", ServerGUIBridge.myPosition > 0 ? TextManager.GetText("POSITION_COLON") + " " + ServerGUIBridge.myPosition : string.Empty);
		User user = GVar.Instance.user;
		string war = TextManager.GetText("NO_SCHEDULED_WARS");
		// A running war takes precedence over the next one. For example, with timestamp 1000, a
		// current war ending at 900 and the next starting at 1500, the label counts down the 500
		// left to the next war.
		if (user.currentWarEndTime > GVar.Instance.timestamp)
		{
			war = TextManager.GetText("WAR_ENDS_IN_COLON") + TimerHandler.GetStringFromTimeSpan(user.currentWarEndTime - GVar.Instance.timestamp, 2);
		}
		else if (user.nextWarStartTime > GVar.Instance.timestamp)
		{
			war = TextManager.GetText("NEXT_WAR_STARTS_IN") + TimerHandler.GetStringFromTimeSpan(user.nextWarStartTime - GVar.Instance.timestamp, 2);
		}
		SetText("Label - Timer", war);
	}

	public void RankTimerTopListButtonClicked()
	{
		if (IsGoodClick())
		{
			parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.TopList);
		}
	}

	public void RankTimerCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			CloseScreen(false);
		}
	}
}
