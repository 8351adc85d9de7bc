/*
 * Shows one alliance, chosen by SetAllianceIdToShow before the screen opens, and lets a player
 * with no alliance and no pending request ask to join it. Opening registers ShowAllianceData as a
 * listener, asks the server for the alliance when on the net, and draws at once from whatever is
 * cached. The listener redraws when the data arrives, and closing removes it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A look at one alliance (from the chat or the alliance list): name, flag, members with their
/// battle ranks, as the server sends them into ServerGUIBridge.allianceData; a player without
/// an alliance can ask to join it.
/// </summary>
public class AllianceInfoSubMenu : ScreenSubMenu
{
	/// <summary>
	/// Action code passed to NetClient.SendAllianceAction for a join request; AllianceSubMenu uses
	/// the same value.
	/// </summary>
	private const byte joinRequestAction = 1;

	private long allianceIdToShow;

	private readonly List<GameObject> memberRows = new List<GameObject>();

	public override void Init()
	{
		base.Init();
		Wire("Button - Close", "AllianceInfoCloseButtonClicked");
		Wire("Button - Join", "AllianceInfoJoinButtonClicked");
		Find("Members/Member").gameObject.SetActive(false);
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Button - Join/Label", TextManager.GetText("BUTTON_JOIN"));
	}

	public void SetAllianceIdToShow(long allianceId)
	{
		allianceIdToShow = allianceId;
	}

	protected override void PopulateSubMenu()
	{
		// Removing before adding keeps a single registration when the screen opens again.
		ServerGUIBridge.RemoveListenerFromPlayerAllianceDataReceived(ShowAllianceData);
		ServerGUIBridge.AddListenerToPlayerAllianceDataReceived(ShowAllianceData);
		if (GVar.Instance.loadFromNet)
		{
			NetClient.SendGetAllianceDataCommand(allianceIdToShow);
		}
		ShowAllianceData();
	}

	/// <summary>
	/// Shows the data the server sent for this alliance; the player's own alliance is shown from
	/// his own data until it arrives.
	/// </summary>
	private void ShowAllianceData()
	{
		User user = GVar.Instance.user;
		GetAllianceData data = ServerGUIBridge.allianceData;
		int count = 0;
		// The cached data may belong to another alliance, so it is used only when its id matches.
		if (data != null && data.allianceId == allianceIdToShow)
		{
			SetText("Label - Title", data.allianceName);
			SetText("Label - Members", TextManager.GetText("MEMBERS_COLON") + data.memberCount);
			GUIHelper.SetBannerAndFrame(Find("Banner").GetComponent<UISprite>(), Find("Frame").GetComponent<UISprite>(), data.banner, data.frame);
			// Names and ranks are read at the same index, so memberRanks must be at least as long
			// as memberNames.
			count = data.memberNames == null ? 0 : data.memberNames.Length;
			for (int i = 0; i < count; i++)
			{
				Transform row = Row("Members/Member", memberRows, i);
				SetText(row, "Label - Name", data.memberNames[i]);
				SetText(row, "Label - Rank", data.memberRanks[i].ToString());
			}
		}
		else if (allianceIdToShow > 0 && allianceIdToShow == user.allianceId)
		{
			SetText("Label - Title", user.allianceName);
			SetText("Label - Members", TextManager.GetText("MEMBERS_COLON") + user.allianceMemberCount);
			GUIHelper.SetBannerAndFrame(Find("Banner").GetComponent<UISprite>(), Find("Frame").GetComponent<UISprite>(), user.allianceBannerNumber, user.allianceFrameNumber);
		}
		else
		{
			SetText("Label - Title", string.Empty);
			SetText("Label - Members", string.Empty);
		}
		// Only the server data fills member rows. In the other two cases count stays 0 and every
		// row is hidden.
		HideRowsFrom(memberRows, count);
		// The button needs a real alliance id, a player outside any alliance, and no request
		// already waiting.
		Find("Button - Join").gameObject.SetActive(allianceIdToShow > 0 && user.allianceId <= 0 && !user.hasActiveAllianceJoinRequest);
	}

	public void AllianceInfoJoinButtonClicked()
	{
		User user = GVar.Instance.user;
		// The same conditions as the button's visibility, checked again at click time.
		if (!IsGoodClick() || user.allianceId > 0 || user.hasActiveAllianceJoinRequest || allianceIdToShow <= 0)
		{
			return;
		}
		if (GVar.Instance.loadFromNet)
		{
			NetClient.SendAllianceAction(allianceIdToShow, joinRequestAction, GVar.Instance.timestamp);
		}
		// The request is recorded locally even off the net. This hides the Join button on the
		// redraw below and marks the request as pending for the alliance screen.
		user.hasActiveAllianceJoinRequest = true;
		user.allianceJoinRequestAlliance = allianceIdToShow;
		user.allianceJoinRequestTime = GVar.Instance.timestamp;
		parentScript.ShowPositiveNotificationText(TextManager.GetText("JOIN_REQUEST_SENT"), typeof(AllianceInfoSubMenu).Name, ColorHelper.AlliancePopupText);
		ShowAllianceData();
	}

	public void AllianceInfoCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			ServerGUIBridge.RemoveListenerFromPlayerAllianceDataReceived(ShowAllianceData);
			CloseScreen(false);
		}
	}
}
