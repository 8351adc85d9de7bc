/*
 * Holds data received from the server in public static fields and lets GUI code subscribe to
 * notifications about that data. Each notification is a static event with its own AddListenerTo
 * method, RemoveListenerFrom method and Call method. The Call methods route through
 * InvokeIfPossible, which skips an event that has no subscribers. Events pass no arguments, so a
 * listener reads the matching static field, and a caller must store the data before calling the
 * matching Call method. All state is static, so it is shared across scenes and stays until
 * overwritten.
 */
using System;

public static class ServerGUIBridge
{
	/// <summary>
	/// Each of these starts null, so readers must handle the case where no message has been stored
	/// yet.
	/// </summary>
	public static AllianceListMessage allianceListMessage = null;
	public static AllianceListMessage searchAllianceListMessage = null;
	public static AllianceUsersUpdate7 allianceUsers = null;
	public static UserInfo playerAndAllianceInfo = null;
	public static UserInfo enemyOrVisitPlayerInfo = null;
	
	public static WarBattleArray allianceWarBattleArray = null;
	public static GetWarInfo warInfo = null;
	public static GetWarInfo warStartedInfo = null;
	public static GetWarInfo warEndedInfo = null;
	
	public static FriendsData friendsData = null;
	
	public static GetAllianceData allianceData = null;
	
	// Player and Alliance top lists
	public static TopListItem[] topList = null;
	
	// Unit donation
	public static bool donateSucceeded = false;
	/// <summary>
	/// Holds -1 until a donation slot is stored.
	/// </summary>
	public static int donateUnitSlot = -1;
	
	// Unit donation failed
	public static bool donationFailed = false;
	
	public static DonateTroopsAction troopDonationData = null;
	
	public static GeneratedDestroyablesMessage newDestroyablesMessage = null;
	
	public static bool maintenanceTriggered = false;
	/// <summary>
	/// Holds DateTime.MinValue until a maintenance time is stored.
	/// </summary>
	public static DateTime maintenanceTime = DateTime.MinValue;

	public static AllianceBoardMessageItem[] allianceBoardMessages = null;
    public static string allianceBoardTopic;

    public static bool differentGameCenterGameFound = false;
    /// <summary>
    /// Both ids hold 0 until set.
    /// </summary>
    public static long differentGameCenterGameUserId = 0;
    public static long differentGameCenterGameAdditionalId = 0;

    public static bool showWarMasterPopup = false;
    public static bool showDiscountPopup = false;
        
    public static AnnouncementsMessage announcementsMessage = null;
    
    public static AnnouncementsMessage newsAnnouncements = null;

    public static bool allianceJoinFailedBecauseAllianceInWar = false;

    /// <summary>
    /// Holds -1 until a position is stored.
    /// </summary>
    public static int myPosition = -1;
    
    /// <summary>
    /// Each event is public, so code can also subscribe with += directly instead of through the
    /// methods below.
    /// </summary>
    public static event EventHandler joinableAllianceListUpdated;
    public static event EventHandler searchAllianceListUpdated;
    public static event EventHandler alliancePlayersListUpdated;
    public static event EventHandler playerAllianceChanged;
    public static event EventHandler playerAndAllianceInfoReceived;
    public static event EventHandler playerAllianceDataReceived;
    public static event EventHandler warStatusChangeReceived;
    public static event EventHandler warInfoUpdated;
    public static event EventHandler warStarted;
    public static event EventHandler warEnded;
    public static event EventHandler playersTopListUpdated;
    public static event EventHandler alliancesTopListUpdated;
    public static event EventHandler friendsListReceived;
	
	public static event EventHandler boardMessagesReceived;
	
	public static event EventHandler newsItemsReceived;
    public static event EventHandler playerRankReceived;
    public static event EventHandler dailyMissionsReceived;
	
	/// <summary>
	/// Adding the same listener twice makes it run twice per call. A static event keeps a reference
	/// to each listener, so a subscriber stays reachable and keeps being called until it is
	/// removed.
	/// </summary>
	public static void AddListenerToJoinableAllianceListUpdated(EventHandler listener)
	{
		joinableAllianceListUpdated+= listener;
	}
	
	public static void AddListenerToSearchAllianceListUpdated(EventHandler listener)
	{
		searchAllianceListUpdated+= listener;
	}
	
	public static void AddListenerToAlliancePlayersListUpdated(EventHandler listener)
	{
		alliancePlayersListUpdated+= listener;
	}
	
	public static void AddListenerToPlayerAllianceChanged(EventHandler listener)
	{
		playerAllianceChanged+= listener;
	}
	
	public static void AddListenerToPlayerAndAllianceInfoReceived(EventHandler listener)
	{
		playerAndAllianceInfoReceived+= listener;
	}
	
	public static void AddListenerToWarStatusChangeReceived(EventHandler listener) 
	{
		warStatusChangeReceived+= listener;
	}
	
	public static void AddListenerToPlayerAllianceDataReceived(EventHandler listener)
	{
		playerAllianceDataReceived+= listener;
	}
	
	/// <summary>
	/// Subscribes to warInfoUpdated, which CallWarInfoReceived fires.
	/// </summary>
	public static void AddListenerToGetWarInfoReceived(EventHandler listener)
	{
		warInfoUpdated+= listener;
	}
	
	public static void AddListenerToWarStarted(EventHandler listener)
	{
		warStarted+= listener;
	}
	
	public static void AddListenerToWarEnded(EventHandler listener)
	{
		warEnded+= listener;
	}
	
	public static void AddListenerToPlayersTopListUpdated(EventHandler listener)
	{
		playersTopListUpdated+= listener;
	}
	
	public static void AddListenerToAlliancesTopListUpdated(EventHandler listener)
	{
		alliancesTopListUpdated+= listener;
	}
        
    public static void AddListenerToFriendsListReceived(EventHandler listener)
    {
        friendsListReceived += listener;
    }
	
	public static void AddListenerToBoardMessagesReceived(EventHandler listener)
	{
		boardMessagesReceived+= listener;
	}
	
	public static void AddListenerToNewsItemsReceived(EventHandler listener)
	{
		newsItemsReceived+= listener;
	}

    /// <summary>
    /// Nothing is replayed, so a listener added after a Call misses that notification, though it
    /// can still read the stored field.
    /// </summary>
    public static void AddListenerToPlayerRankReceived(EventHandler listener) {
        playerRankReceived += listener;
    }

    public static void AddListenerToDailyMissionsReceived(EventHandler listener) {
        dailyMissionsReceived += listener;
    }
	
	
	/// <summary>
	/// Removes the last matching occurrence; removing a listener that is not subscribed leaves the
	/// event unchanged.
	/// </summary>
	public static void RemoveListenerFromJoinableAllianceListUpdated(EventHandler listener)
	{
		joinableAllianceListUpdated-= listener;
	}
	
	public static void RemoveListenerFromSearchAllianceListUpdated(EventHandler listener)
	{
		searchAllianceListUpdated-= listener;
	}
	
	public static void RemoveListenerFromAlliancePlayersListUpdated(EventHandler listener)
	{
		alliancePlayersListUpdated-= listener;
	}
	
	public static void RemoveListenerFromPlayerAllianceChanged(EventHandler listener)
	{
		playerAllianceChanged-= listener;
	}
	
	public static void RemoveListenerFromPlayerAndAllianceInfoReceived(EventHandler listener)
	{
		playerAndAllianceInfoReceived-= listener;
	}
	
	public static void RemoveListenerFromWarStatusChangeReceived(EventHandler listener) 
	{
		warStatusChangeReceived-=listener;
	}
	
	public static void RemoveListenerFromPlayerAllianceDataReceived(EventHandler listener)
	{
		playerAllianceDataReceived-= listener;
	}
	
	/// <summary>
	/// Pairs with AddListenerToGetWarInfoReceived on warInfoUpdated.
	/// </summary>
	public static void RemoveListenerFromGetWarInfoReceived(EventHandler listener)
	{
		warInfoUpdated -= listener;
	}
	
	public static void RemoveListenerFromWarStarted(EventHandler listener)
	{
		warStarted-= listener;
	}
	
	public static void RemoveListenerFromWarEnded(EventHandler listener)
	{
		warEnded-= listener;
	}
	
	public static void RemoveListenerFromPlayersTopListUpdated(EventHandler listener)
	{
		playersTopListUpdated-= listener;
	}
	
	public static void RemoveListenerFromAlliancesTopListUpdated(EventHandler listener)
	{
		alliancesTopListUpdated-= listener;
	}

    public static void RemoveListenerFromFriendsListReceived(EventHandler listener) {
        friendsListReceived -= listener;
    }
	
	public static void RemoveListenerFromBoardMessagesReceived(EventHandler listener)
	{
		boardMessagesReceived-= listener;
	}
	
	public static void RemoveListenerFromNewsItemsReceived(EventHandler listener)
	{
		newsItemsReceived-= listener;
	}

    public static void RemoveListenerFromPlayerRankReceived(EventHandler listener) {
        playerRankReceived -= listener;
    }

    public static void RemoveListenerFromDailyMissionsReceived( EventHandler listener ) {
        dailyMissionsReceived -= listener;
    }
	
	
	
	/// <summary>
	/// Runs every listener on the calling thread, in subscription order, before returning.
	/// </summary>
	public static void CallJoinableAllianceListUpdated()
	{
		InvokeIfPossible(joinableAllianceListUpdated);
	}
	
	public static void CallSearchAllianceListUpdated() {
	    InvokeIfPossible(searchAllianceListUpdated);
	}
	
	/// <summary>
	/// Fires alliancePlayersListUpdated, the event subscribed through
	/// AddListenerToAlliancePlayersListUpdated.
	/// </summary>
	public static void CallAllianceListPlayersUpdated()
	{
		InvokeIfPossible(alliancePlayersListUpdated);
	}
	
	public static void CallPlayerAllianceChanged()
	{
		InvokeIfPossible(playerAllianceChanged);
	}

	public static void CallPlayerAndAllianceInfoReceived()
	{
		InvokeIfPossible(playerAndAllianceInfoReceived);
	}
	
	public static void CallWarStatusChangeReceived() 
	{
		InvokeIfPossible(warStatusChangeReceived);
	}
	
	/// <summary>
	/// Fires playerAllianceDataReceived, subscribed through
	/// AddListenerToPlayerAllianceDataReceived.
	/// </summary>
	public static void CallPlayerAllianceDataUpdated()
	{
		InvokeIfPossible(playerAllianceDataReceived);
	}
	
	public static void CallWarInfoReceived()
	{
		InvokeIfPossible(warInfoUpdated);
	}
	
	public static void CallWarStarted()
	{
		InvokeIfPossible(warStarted);
	}
	
	public static void CallWarEnded()
	{
		InvokeIfPossible(warEnded);
	}
	
	public static void CallPlayersTopListUpdated()
	{
		InvokeIfPossible(playersTopListUpdated);
	}
	
	public static void CallAlliancesTopListUpdated()
	{
		InvokeIfPossible(alliancesTopListUpdated);
	}

    public static void CallFriendsListReceived() {
        InvokeIfPossible(friendsListReceived);
    }
	
	public static void CallBoardMessagesReceived() 
	{
		InvokeIfPossible(boardMessagesReceived);
	}
	
	public static void CallNewsItemsReceived()
	{
		InvokeIfPossible(newsItemsReceived);
	}

    public static void CallPlayerRankReceived() {
        InvokeIfPossible(playerRankReceived);
    }

    public static void CallDailyMissionsReceived() {
        InvokeIfPossible(dailyMissionsReceived);
    }

	
	/// <summary>
	/// The event value arrives as a parameter, so the null check and the call act on one snapshot
	/// of the invocation list. A listener added or removed during the call does not change this
	/// run.
	/// </summary>
	private static void InvokeIfPossible(EventHandler invoked)
	{
		// An event with no subscribers is null, and calling it would throw NullReferenceException.
		if (invoked != null) 
		{
			// If a listener throws, the exception reaches the caller of the Call method and later
			// listeners in the list do not run.
			invoked();
		}
	}
}
