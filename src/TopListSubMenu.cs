/*
 * Shows a ranked list of players or alliances from ServerGUIBridge.topList. PopulateSubMenu
 * subscribes TopListReceived to both bridge updates and asks for the players list, and the tabs
 * ask for either list again. RequestList clears the stored list and redraws at once, so the rows
 * stay empty (or, off the net, show only the player) until the server's answer triggers
 * TopListReceived again. Closing unsubscribes before the screen closes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The top lists of players (by battle rank) and of alliances, as the server sends them into
/// ServerGUIBridge.topList; the player's own line is green and his position is shown below.
/// Off the net only the player himself is listed.
/// </summary>
public class TopListSubMenu : ScreenSubMenu
{
	private bool showPlayers = true;

	private readonly List<GameObject> rows = new List<GameObject>();

	public override void Init()
	{
		base.Init();
		Wire("Button - Close", "TopListCloseButtonClicked");
		Wire("Button - Tab1", "TopListPlayersTabClicked");
		Wire("Button - Tab2", "TopListAlliancesTabClicked");
		Find("Entries/Entry").gameObject.SetActive(false);
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Label - Title", TextManager.GetText("TOP_LIST"));
		SetText("Button - Tab1/TabText", TextManager.GetText("TAB_PLAYERS"));
		SetText("Button - Tab2/TabText", TextManager.GetText("TAB_ALLIANCES"));
	}

	protected override void PopulateSubMenu()
	{
		// Removing before adding keeps a reopened menu from having TopListReceived subscribed
		// twice.
		ServerGUIBridge.RemoveListenerFromPlayersTopListUpdated(TopListReceived);
		ServerGUIBridge.RemoveListenerFromAlliancesTopListUpdated(TopListReceived);
		ServerGUIBridge.AddListenerToPlayersTopListUpdated(TopListReceived);
		ServerGUIBridge.AddListenerToAlliancesTopListUpdated(TopListReceived);
		RequestList(true);
	}

	private void RequestList(bool players)
	{
		showPlayers = players;
		// Cleared first, so the immediate redraw below never shows the other tab's old list.
		ServerGUIBridge.topList = null;
		if (GVar.Instance.loadFromNet)
		{
			NetClient.SendCommand(players ? "GetPlayersTopList" : "GetAlliancesTopList", 0);
		}
		TopListReceived();
	}

	/// <summary>
	/// Called by the bridge when a list arrives; fills a row per entry.
	/// </summary>
	private void TopListReceived()
	{
		User user = GVar.Instance.user;
		TopListItem[] list = ServerGUIBridge.topList;
		if (list == null)
		{
			list = new TopListItem[0];
			// Off the net the alliance tab lists the player's alliance only when allianceId > 0;
			// on the net, no data yet means no rows.
			if (!GVar.Instance.loadFromNet && (showPlayers || user.allianceId > 0))
			{
				list = new[] { showPlayers ? new TopListItem { id = user.userID, name = user.name, score = user.battleRank, allianceName = user.allianceName } : new TopListItem { id = user.allianceId, name = user.allianceName, score = user.battleRank } };
			}
		}
		long ownId = showPlayers ? user.userID : user.allianceId;
		for (int i = 0; i < list.Length; i++)
		{
			Transform row = Row("Entries/Entry", rows, i);
			// The player's own entry is found by id (user id on the players tab, alliance id on
			// the other) and its name gets the green colour prefix.
			string color = list[i].id == ownId ? ColorHelper.ColorToNguiHex(ColorHelper.positiveGreen) : string.Empty;
			SetText(row, "Label - Position", (i + 1).ToString());
			SetText(row, "Label - Name", color + list[i].name);
			SetText(row, "Label - Alliance", showPlayers ? list[i].allianceName : string.Empty);
			SetText(row, "Label - Score", list[i].score.ToString());
		}
		// Rows left from a longer earlier list are hidden; e.g. 50 rows and then a 10-entry list
		// hides rows 11 to 50.
		HideRowsFrom(rows, list.Length);
		// The own position shows only on the players tab and only when the server gave one above
		// zero.
		SetText("Label - MyPosition", showPlayers && ServerGUIBridge.myPosition > 0 ? TextManager.GetText("YOUR_POSITION_COLON") + " " + ServerGUIBridge.myPosition : string.Empty);
	}

	public void TopListPlayersTabClicked()
	{
		if (IsGoodClick())
		{
			RequestList(true);
		}
	}

	public void TopListAlliancesTabClicked()
	{
		if (IsGoodClick())
		{
			RequestList(false);
		}
	}

	public void TopListCloseButtonClicked()
	{
		if (!IsGoodClick())
		{
			return;
		}
		ServerGUIBridge.RemoveListenerFromPlayersTopListUpdated(TopListReceived);
		ServerGUIBridge.RemoveListenerFromAlliancesTopListUpdated(TopListReceived);
		CloseScreen(false);
	}
}
