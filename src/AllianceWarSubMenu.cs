/*
 * Shows the state of the alliance war and its ranking. Opening registers ShowScores for war info
 * and, on the net, requests the info for the user's allianceWarId. ShowScores rebuilds the ranking
 * and then calls RefreshWhileShown, which updates the timer text and buttons. A war counts as on
 * only while the user has a war id and its end time is still ahead; the ranking, the Attack button
 * and the ends-in timer all follow that.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The alliance war: when the current war ends or the next starts, the warring alliances by
/// score (ServerGUIBridge.warInfo, the player's own in green), the way to a war attack, and
/// claiming the rewards of the last war.
/// </summary>
public class AllianceWarSubMenu : ScreenSubMenu
{
	private readonly List<GameObject> rows = new List<GameObject>();

	public override void Init()
	{
		base.Init();
		Wire("Button - Close", "AllianceWarCloseButtonClicked");
		Wire("Button - Attack", "AllianceWarAttackButtonClicked");
		Wire("Button - Claim", "AllianceWarClaimButtonClicked");
		Find("Alliances/Alliance").gameObject.SetActive(false);
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Label - Title", TextManager.GetText("ALLIANCE_WAR"));
		SetText("Button - Attack/Label", TextManager.GetText("BUTTON_ATTACK"));
		SetText("Button - Claim/Label", TextManager.GetText("BUTTON_CLAIM_REWARD"));
	}

	protected override void PopulateSubMenu()
	{
		ServerGUIBridge.RemoveListenerFromGetWarInfoReceived(ShowScores);
		ServerGUIBridge.AddListenerToGetWarInfoReceived(ShowScores);
		if (GVar.Instance.loadFromNet && GVar.Instance.user.allianceWarId > 0)
		{
			NetClient.SendGetWarInfoCommand(GVar.Instance.user.allianceWarId);
		}
		ShowScores();
	}

	private static bool IsWarOn()
	{
		User user = GVar.Instance.user;
		// Both parts are needed: a war id whose end time has passed counts as no war.
		return user.allianceWarId > 0 && user.GetCurrentWarEndTime() > GVar.Instance.timestamp;
	}

	protected override void RefreshWhileShown()
	{
		User user = GVar.Instance.user;
		string status = TextManager.GetText("NO_SCHEDULED_WARS");
		if (IsWarOn())
		{
			// A running war's end takes precedence; the next start is shown only between wars.
			status = TextManager.GetText("WAR_ENDS_IN_COLON") + TimerHandler.GetStringFromTimeSpan(user.GetCurrentWarEndTime() - GVar.Instance.timestamp, 2);
		}
		else if (user.nextWarStartTime > GVar.Instance.timestamp)
		{
			status = TextManager.GetText("NEXT_WAR_STARTS_IN") + TimerHandler.GetStringFromTimeSpan(user.nextWarStartTime - GVar.Instance.timestamp, 2);
		}
		SetText("Label - Status", status);
		SetText("Label - League", TextManager.GetText("WAR_LEAGUE_COLON") + " " + user.currentWarLeague);
		Find("Button - Attack").gameObject.SetActive(IsWarOn());
		// Claim follows the user's waiting flag alone, so rewards stay claimable after the war has
		// ended.
		Find("Button - Claim").gameObject.SetActive(user.waitingForWarClaim);
	}

	/// <summary>
	/// The war's alliances, best score first.
	/// </summary>
	private void ShowScores()
	{
		GetWarInfo warInfo = ServerGUIBridge.warInfo;
		// With no info or no running war, the ranking is empty.
		GVar.WarAllianceWithScoreAndLastAttackTime[] scores = warInfo == null || !IsWarOn() ? null : GVar.Instance.GenerateWarAllianceWithScoreAndLastAttackTimeFromWarInfo(warInfo);
		int count = scores == null ? 0 : scores.Length;
		if (count > 0)
		{
			GVar.Instance.SortWarAllianceWithScoreAndLastAttackTime(ref scores);
		}
		for (int i = 0; i < count; i++)
		{
			// After sorting, each row looks up its alliance's position in warInfo.allianceIds to
			// read the name, because the sorted order differs from the order of the server's
			// arrays.
			int index = System.Array.IndexOf(warInfo.allianceIds, scores[i].id);
			Transform row = Row("Alliances/Alliance", rows, i);
			// The player's own alliance is shown in green and every other one in red.
			string color = ColorHelper.ColorToNguiHex(scores[i].id == GVar.Instance.user.allianceId ? ColorHelper.positiveGreen : ColorHelper.negativeRed);
			SetText(row, "Label - Position", (i + 1).ToString());
			SetText(row, "Label - Name", color + warInfo.allianceNames[index]);
			SetText(row, "Label - Score", scores[i].score.ToString());
			GUIHelper.SetBannerAndFrame(row.Find("Banner").GetComponent<UISprite>(), row.Find("Frame").GetComponent<UISprite>(), scores[i].banner, scores[i].frame);
		}
		HideRowsFrom(rows, count);
		RefreshWhileShown();
	}

	/// <summary>
	/// War attacks start from the find-match screen.
	/// </summary>
	public void AllianceWarAttackButtonClicked()
	{
		if (IsGoodClick() && IsWarOn())
		{
			// The listener is removed here because leaving through this button skips the close
			// button.
			ServerGUIBridge.RemoveListenerFromGetWarInfoReceived(ShowScores);
			parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.FindMatch);
		}
	}

	public void AllianceWarClaimButtonClicked()
	{
		if (IsGoodClick() && GVar.Instance.user.waitingForWarClaim)
		{
			// Rewards are applied locally first, and the server is told when on the net. The
			// redraw reads waitingForWarClaim again to decide whether Claim stays visible.
			GVar.Instance.user.ClaimWarRewards();
			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("ClaimWarRewards", 0);
			}
			RefreshWhileShown();
		}
	}

	public void AllianceWarCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			ServerGUIBridge.RemoveListenerFromGetWarInfoReceived(ShowScores);
			CloseScreen(true);
		}
	}
}
