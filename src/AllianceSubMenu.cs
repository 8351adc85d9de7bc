/*
 * Drives the alliance screen as two panels, switched by whether the user's allianceId is positive.
 * Opening registers listeners on ServerGUIBridge, requests either the alliance's members and board
 * or the joinable alliances when on the net, and draws at once from the cached lists. Each
 * listener redraws when new data arrives, and a change of the player's alliance runs the whole
 * opening again. Clicks update the user's alliance fields locally, send the matching command or
 * alliance action on the net, and redraw. showBoard picks members or board inside an alliance;
 * showSearchResults picks search results or joinable alliances outside one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The alliance screen. Without an alliance: the alliances open to join (or a search's
/// results), a join request, a look at an alliance, and founding one for coins. In an
/// alliance: its members (leaders may kick), its board (read and write), and leaving it.
/// The lists come from the server through ServerGUIBridge.
/// </summary>
public class AllianceSubMenu : ScreenSubMenu
{
	// NetClient.SendAllianceAction codes, beside 3 (accept) and 5 (reject) of the chat's join
	// requests.
	private const byte joinRequestAction = 1;

	/// <summary>
	/// Action code for leaving; DoLeaveAlliance sends it with the player's own user id.
	/// </summary>
	private const byte leaveAction = 2;

	/// <summary>
	/// Action code for kicking, sent with the kicked member's user id.
	/// </summary>
	private const byte kickAction = 4;

	/// <summary>
	/// Posting is refused once the cached board holds this many messages.
	/// </summary>
	private const int maxBoardMessages = 20;

	/// <summary>
	/// Banner and frame numbers a new alliance starts with. They are used both when sending to the
	/// server and when setting the alliance locally off the net.
	/// </summary>
	private const short newAllianceBanner = 1;

	private const short newAllianceFrame = 1;

	/// <summary>
	/// Inside an alliance: true shows the board, false shows the member list.
	/// </summary>
	private bool showBoard;

	/// <summary>
	/// Outside an alliance: true lists the last search's results instead of the joinable alliances.
	/// </summary>
	private bool showSearchResults;

	private readonly List<GameObject> allianceRows = new List<GameObject>();

	private readonly List<GameObject> memberRows = new List<GameObject>();

	private readonly List<GameObject> boardRows = new List<GameObject>();

	public override void Init()
	{
		base.Init();
		Wire("Button - Close", "AllianceCloseButtonClicked");
		Wire("NoAlliance/Alliances/Alliance/Button - Join", "AllianceJoinButtonClicked");
		Wire("NoAlliance/Alliances/Alliance/Button - Info", "AllianceViewButtonClicked");
		Wire("NoAlliance/Button - Search", "AllianceSearchButtonClicked");
		Wire("NoAlliance/Button - Create", "AllianceCreateButtonClicked");
		Wire("InAlliance/Button - Tab1", "AllianceMembersTabClicked");
		Wire("InAlliance/Button - Tab2", "AllianceBoardTabClicked");
		Wire("InAlliance/Button - Leave", "AllianceLeaveButtonClicked");
		Wire("InAlliance/Members/Member/Button - Kick", "AllianceKickButtonClicked");
		Wire("InAlliance/Board/Button - Post", "AllianceBoardPostButtonClicked");
		// The text fields the player types the new alliance's name, a search and a board message into.
		Find("NoAlliance/Input - Name").GetComponent<UIInput>();
		Find("NoAlliance/Input - Search").GetComponent<UIInput>();
		Find("InAlliance/Board/Input - Message").GetComponent<UIInput>();
		Find("NoAlliance/Alliances/Alliance").gameObject.SetActive(false);
		Find("InAlliance/Members/Member").gameObject.SetActive(false);
		Find("InAlliance/Board/Messages/Message").gameObject.SetActive(false);
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("NoAlliance/Button - Search/Label", TextManager.GetText("BUTTON_SEARCH"));
		SetText("NoAlliance/Button - Create/Label", TextManager.GetText("BUTTON_CREATE_ALLIANCE"));
		SetText("InAlliance/Button - Tab1/TabText", TextManager.GetText("TAB_MEMBERS"));
		SetText("InAlliance/Button - Tab2/TabText", TextManager.GetText("TAB_BOARD"));
		SetText("InAlliance/Button - Leave/Label", TextManager.GetText("LEAVE"));
		SetText("InAlliance/Board/Button - Post/Label", TextManager.GetText("BUTTON_WRITE_NEW"));
	}

	/// <summary>
	/// Opens on the first page (members, or the joinable alliances).
	/// </summary>
	public void OpenedFromHudButton()
	{
		showBoard = false;
		showSearchResults = false;
	}

	/// <summary>
	/// Leaves showSearchResults as it was; that flag only matters outside an alliance.
	/// </summary>
	public void OpenDirectlyToBoard()
	{
		showBoard = true;
	}

	private void SetListeners(bool add)
	{
		// Every listener is removed first, so calling with true twice still leaves one
		// registration each, and calling with false only removes.
		ServerGUIBridge.RemoveListenerFromJoinableAllianceListUpdated(ShowContents);
		ServerGUIBridge.RemoveListenerFromSearchAllianceListUpdated(ShowContents);
		ServerGUIBridge.RemoveListenerFromAlliancePlayersListUpdated(ShowContents);
		ServerGUIBridge.RemoveListenerFromPlayerAllianceChanged(PopulateSubMenu);
		ServerGUIBridge.RemoveListenerFromBoardMessagesReceived(ShowContents);
		if (add)
		{
			ServerGUIBridge.AddListenerToJoinableAllianceListUpdated(ShowContents);
			ServerGUIBridge.AddListenerToSearchAllianceListUpdated(ShowContents);
			ServerGUIBridge.AddListenerToAlliancePlayersListUpdated(ShowContents);
			// A change of alliance reruns PopulateSubMenu, which requests the lists that fit the
			// new state. The other events only redraw.
			ServerGUIBridge.AddListenerToPlayerAllianceChanged(PopulateSubMenu);
			ServerGUIBridge.AddListenerToBoardMessagesReceived(ShowContents);
		}
	}

	protected override void PopulateSubMenu()
	{
		SetListeners(true);
		// Off the net nothing is requested and the screen shows whatever is cached.
		if (GVar.Instance.loadFromNet)
		{
			if (GVar.Instance.user.allianceId > 0)
			{
				NetClient.SendCommand("GetAllianceUsers", 0);
				NetClient.SendCommand("GetAllianceBoard", 0);
			}
			else
			{
				NetClient.SendCommand("GetJoinableAlliances", 0);
			}
		}
		ShowContents();
	}

	private void ShowContents()
	{
		bool inAlliance = GVar.Instance.user.allianceId > 0;
		Find("NoAlliance").gameObject.SetActive(!inAlliance);
		Find("InAlliance").gameObject.SetActive(inAlliance);
		if (inAlliance)
		{
			ShowAlliance();
		}
		else
		{
			ShowJoinableAlliances();
		}
	}

	private AllianceListMessage ShownList()
	{
		// Both the drawn rows and AllianceIdOf read this, so a row index always refers to the list
		// on screen.
		return showSearchResults ? ServerGUIBridge.searchAllianceListMessage : ServerGUIBridge.allianceListMessage;
	}

	private static GameResource CreationPrice()
	{
		// Built anew from GVar.allianceCreationPrice on each call, so a changed price shows on the
		// next redraw.
		return new GameResource(GVar.Instance.allianceCreationPrice, GameResource.ResourceType.Coins);
	}

	private void ShowJoinableAlliances()
	{
		User user = GVar.Instance.user;
		SetText("Label - Title", TextManager.GetText("ALLIANCES"));
		// The flag is used up once: it is cleared, the pending request is dropped so Join buttons
		// show again, and a red note is shown.
		if (ServerGUIBridge.allianceJoinFailedBecauseAllianceInWar)
		{
			ServerGUIBridge.allianceJoinFailedBecauseAllianceInWar = false;
			user.hasActiveAllianceJoinRequest = false;
			parentScript.ShowRedNotificationText(TextManager.GetText("ALLIANCE_IN_WAR"), typeof(AllianceSubMenu).Name);
		}
		AllianceListMessage list = ShownList();
		// A missing list or id array draws no rows. Names, member counts, banners and frames are
		// read at the same index as the ids.
		int count = list == null || list.allianceIds == null ? 0 : list.allianceIds.Length;
		for (int i = 0; i < count; i++)
		{
			Transform row = Row("NoAlliance/Alliances/Alliance", allianceRows, i);
			SetText(row, "Label - Name", list.allianceNames[i]);
			SetText(row, "Label - Members", TextManager.GetText("MEMBERS_COLON") + list.memberCounts[i]);
			GUIHelper.SetBannerAndFrame(row.Find("Banner").GetComponent<UISprite>(), row.Find("Frame").GetComponent<UISprite>(), list.banners[i], list.frames[i]);
			// Join is hidden only on the alliance the pending request went to. Other rows keep the
			// button, and a click on them is refused in AllianceJoinButtonClicked.
			row.Find("Button - Join").gameObject.SetActive(!(user.hasActiveAllianceJoinRequest && user.allianceJoinRequestAlliance == list.allianceIds[i]));
		}
		HideRowsFrom(allianceRows, count);
		SetText("NoAlliance/Label - Price", PriceText(CreationPrice()));
		SetText("NoAlliance/Label - Request", user.hasActiveAllianceJoinRequest ? TextManager.GetText("JOIN_REQUEST_PENDING") : string.Empty);
	}

	private static bool IsLeader()
	{
		byte status = GVar.Instance.user.allianceStatus;
		// Founding off the net sets status 1; status 1 or 2 lets the player kick members.
		return status == 1 || status == 2;
	}

	private void ShowAlliance()
	{
		User user = GVar.Instance.user;
		SetText("Label - Title", user.allianceName);
		GUIHelper.SetBannerAndFrame(Find("InAlliance/Banner").GetComponent<UISprite>(), Find("InAlliance/Frame").GetComponent<UISprite>(), user.allianceBannerNumber, user.allianceFrameNumber);
		Find("InAlliance/Members").gameObject.SetActive(!showBoard);
		Find("InAlliance/Board").gameObject.SetActive(showBoard);
		AllianceUsersUpdate7 members = ServerGUIBridge.allianceUsers;
		int count = members == null || members.userIds == null ? 0 : members.userIds.Length;
		// Before the member list arrives, the label shows the user's cached member count instead
		// of 0.
		SetText("InAlliance/Label - Members", TextManager.GetText("MEMBERS_COLON") + (members == null ? user.allianceMemberCount : count));
		for (int i = 0; i < count; i++)
		{
			Transform row = Row("InAlliance/Members/Member", memberRows, i);
			SetText(row, "Label - Name", members.names[i]);
			SetText(row, "Label - Rank", members.battleRanks[i].ToString());
			SetText(row, "Label - Role", TextManager.GetText("ALLIANCE_ROLE_" + members.statuses[i]));
			// Leaders see Kick on every row except their own.
			row.Find("Button - Kick").gameObject.SetActive(IsLeader() && members.userIds[i] != user.userID);
		}
		HideRowsFrom(memberRows, count);
		// A missing board is treated as empty, which shows the no-messages text below.
		AllianceBoardMessageItem[] board = ServerGUIBridge.allianceBoardMessages ?? new AllianceBoardMessageItem[0];
		List<long> shownTicks = new List<long>();
		for (int i = 0; i < board.Length; i++)
		{
			// The board array is read from its end, so its last element becomes the top row.
			AllianceBoardMessageItem item = board[board.Length - 1 - i];
			Transform row = Row("InAlliance/Board/Messages/Message", boardRows, i);
			SetText(row, "Label - Name", item.senderName);
			SetText(row, "Label - Message", item.message);
			// timeStamp holds DateTime ticks; the age is the current timestamp minus that moment.
			SetText(row, "Label - Time", TimerHandler.GetStringFromTimeSpan(GVar.Instance.timestamp - new System.DateTime(item.timeStamp), 1) + TextManager.GetText("WHITESPACE_AGO"));
			shownTicks.Add(item.timeStamp);
		}
		HideRowsFrom(boardRows, board.Length);
		SetText("InAlliance/Board/Label - Empty", board.Length == 0 ? TextManager.GetText("BOARD_DEFAULT_NO_MESSAGES_TEXT") : string.Empty);
		if (showBoard)
		{
			// Messages on screen count as read; ticks of messages no longer on the board are dropped.
			user.RemoveOldBoardReadTimeStamps(shownTicks);
			foreach (long ticks in shownTicks)
			{
				// The Contains check keeps each tick only once in readBoardMessageTicks.
				if (!user.readBoardMessageTicks.Contains(ticks))
				{
					user.readBoardMessageTicks.Add(ticks);
				}
			}
		}
	}

	public void AllianceMembersTabClicked()
	{
		if (IsGoodClick())
		{
			showBoard = false;
			ShowContents();
		}
	}

	public void AllianceBoardTabClicked()
	{
		if (IsGoodClick())
		{
			showBoard = true;
			ShowContents();
		}
	}

	private long AllianceIdOf(GameObject caller)
	{
		int index = IndexOf(caller);
		AllianceListMessage list = ShownList();
		// 0 stands for no alliance; callers ignore ids of 0 or less.
		return list == null || list.allianceIds == null || index < 0 || index >= list.allianceIds.Length ? 0 : list.allianceIds[index];
	}

	public void AllianceJoinButtonClicked(GameObject caller)
	{
		long allianceId = AllianceIdOf(caller);
		User user = GVar.Instance.user;
		if (!IsGoodClick() || allianceId <= 0 || user.allianceId > 0)
		{
			return;
		}
		// Only one join request may wait at a time; a second click gets a red note and sends
		// nothing.
		if (user.hasActiveAllianceJoinRequest)
		{
			parentScript.ShowRedNotificationText(TextManager.GetText("JOIN_REQUEST_PENDING"), typeof(AllianceSubMenu).Name);
			return;
		}
		if (GVar.Instance.loadFromNet)
		{
			NetClient.SendAllianceAction(allianceId, joinRequestAction, GVar.Instance.timestamp);
		}
		// Recorded even off the net. ShowContents then hides this alliance's Join button and shows
		// the pending text.
		user.hasActiveAllianceJoinRequest = true;
		user.allianceJoinRequestAlliance = allianceId;
		user.allianceJoinRequestTime = GVar.Instance.timestamp;
		parentScript.ShowPositiveNotificationText(TextManager.GetText("JOIN_REQUEST_SENT"), typeof(AllianceSubMenu).Name, ColorHelper.AlliancePopupText);
		ShowContents();
	}

	public void AllianceViewButtonClicked(GameObject caller)
	{
		long allianceId = AllianceIdOf(caller);
		if (IsGoodClick() && allianceId > 0)
		{
			// The id is set before the state change so the info screen's PopulateSubMenu requests
			// and shows this alliance.
			parentScript.allianceInfoSubMenu.SetAllianceIdToShow(allianceId);
			parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.AllianceInfo);
		}
	}

	public void AllianceSearchButtonClicked()
	{
		if (!IsGoodClick())
		{
			return;
		}
		string text = Find("NoAlliance/Input - Search").GetComponent<UIInput>().value.Trim();
		// An empty or all-space search goes back to the joinable list.
		showSearchResults = text.Length > 0;
		if (showSearchResults && GVar.Instance.loadFromNet)
		{
			// Old results are cleared before the request. Until the answer arrives the list shows
			// no rows rather than an earlier search's results.
			ServerGUIBridge.searchAllianceListMessage = null;
			NetClient.SendSearchAllianceCommand(text);
		}
		ShowContents();
	}

	private string NewAllianceName()
	{
		return Find("NoAlliance/Input - Name").GetComponent<UIInput>().value.Trim();
	}

	public void AllianceCreateButtonClicked()
	{
		if (!IsGoodClick() || GVar.Instance.user.allianceId > 0)
		{
			return;
		}
		string name = NewAllianceName();
		// A name shorter than 3 characters after trimming, or one the profanity filter rejects,
		// gets the invalid-name popup.
		if (name.Length < 3 || !ProfanityFilter.IsStringValid(name))
		{
			parentScript.finishWithMedalsPopup.ShowNotValidName();
			return;
		}
		GameResource price = CreationPrice();
		if (!GVar.Instance.user.CanAfford(price))
		{
			// The popup gets the shortfall, both to show it and to set up a buy-medals action tied
			// to founding the alliance.
			GameResource missing = GVar.Instance.user.HowMuchMoreIsNeededFor(price);
			parentScript.finishWithMedalsPopup.SetNewBuyMedalsForCreatingAllianceAction(missing);
			parentScript.finishWithMedalsPopup.SetNotEnoughResources(missing);
			return;
		}
		DoCreateAlliance();
	}

	/// <summary>
	/// Pays for and founds the alliance named in the name field; the player becomes its leader.
	/// On the net the server answers with the new alliance; off it the alliance is the player's
	/// own.
	/// </summary>
	public void DoCreateAlliance()
	{
		User user = GVar.Instance.user;
		GameResource price = CreationPrice();
		string name = NewAllianceName();
		// Checked again here because the method is public; at this point the name only has to be
		// non-empty.
		if (user.allianceId > 0 || name.Length == 0 || !user.CanAfford(price))
		{
			return;
		}
		// The coins are spent before any command is sent, both on and off the net.
		user.UseResource(price);
		Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_CreateAlliance, name + "|" + price.type + "|" + price.amount);
		if (GVar.Instance.loadFromNet)
		{
			NetClient.SendCreateAllianceCommand(name, newAllianceBanner, newAllianceFrame);
		}
		else
		{
			// Off the net the alliance takes the player's id, raised to at least 1 so it counts as
			// an alliance. For example, userID 0 gives allianceId 1.
			user.allianceId = System.Math.Max(1L, user.userID);
			user.allianceName = name;
			// Status 1 makes the founder a leader for IsLeader.
			user.allianceStatus = 1;
			user.allianceMemberCount = 1;
			user.allianceBannerNumber = newAllianceBanner;
			user.allianceFrameNumber = newAllianceFrame;
		}
		ShowContents();
	}

	public void AllianceLeaveButtonClicked()
	{
		if (IsGoodClick() && GVar.Instance.user.allianceId > 0)
		{
			// This only opens the confirmation popup; nothing changes until DoLeaveAlliance runs.
			parentScript.ShowFinishWithMedalsPopup(true);
			parentScript.finishWithMedalsPopup.SetLeaveAlliance();
		}
	}

	/// <summary>
	/// The popup's OK on leaving: the player is out of his alliance.
	/// </summary>
	public void DoLeaveAlliance()
	{
		User user = GVar.Instance.user;
		if (GVar.Instance.loadFromNet)
		{
			NetClient.SendAllianceAction(user.userID, leaveAction, GVar.Instance.timestamp);
		}
		user.allianceId = 0;
		user.allianceName = string.Empty;
		user.allianceStatus = 0;
		user.allianceMemberCount = 0;
		// Dropping the cached member list and board keeps them from showing under a later
		// alliance.
		ServerGUIBridge.allianceUsers = null;
		ServerGUIBridge.allianceBoardMessages = null;
		// This fires the PlayerAllianceChanged listener. That reruns PopulateSubMenu, which, now
		// that the player is outside an alliance, requests the joinable alliances.
		ServerGUIBridge.CallPlayerAllianceChanged();
		ShowContents();
	}

	public void AllianceKickButtonClicked(GameObject caller)
	{
		int index = IndexOf(caller);
		AllianceUsersUpdate7 members = ServerGUIBridge.allianceUsers;
		if (!IsGoodClick() || !IsLeader() || members == null || index < 0 || index >= members.userIds.Length)
		{
			return;
		}
		// The id is taken now, so the popup's callback kicks this member even if the cached list
		// changes before OK.
		long memberId = members.userIds[index];
		parentScript.finishWithMedalsPopup.ShowKickAlliancePlayer(members.names[index], delegate
		{
			// Nothing changes locally here; off the net the confirmation sends nothing.
			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendAllianceAction(memberId, kickAction, GVar.Instance.timestamp);
			}
			return false;
		});
	}

	public void AllianceBoardPostButtonClicked()
	{
		if (!IsGoodClick())
		{
			return;
		}
		UIInput input = Find("InAlliance/Board/Input - Message").GetComponent<UIInput>();
		string text = input.value.Trim();
		if (text.Length == 0)
		{
			return;
		}
		// Checked against the cached board, which may still be null; a null board allows posting.
		if (ServerGUIBridge.allianceBoardMessages != null && ServerGUIBridge.allianceBoardMessages.Length >= maxBoardMessages)
		{
			parentScript.finishWithMedalsPopup.ShowMaxBoardMessagesComplain();
			return;
		}
		if (GVar.Instance.loadFromNet)
		{
			// The filtered text is sent. The field is cleared either way, and the message is not
			// added to the local board here.
			NetClient.SendAllianceBoardMessage(ProfanityFilter.FilterString(text));
		}
		input.value = string.Empty;
	}

	public void AllianceCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			// The listeners are removed first so server events no longer redraw this screen after
			// it closes.
			SetListeners(false);
			CloseScreen(false);
		}
	}
}
