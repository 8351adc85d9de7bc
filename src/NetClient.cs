using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using MyProtoBuffer;

/// <summary>
/// The game's connection to its server: TCP to the host and port of the settings GAME_SERVER_HOST
/// (default 127.0.0.1) and GAME_SERVER_PORT (default 17420), one length-prefixed protobuf Packet a
/// message (src/Net/Packet.cs).
///
/// Sign-in: the login scene connects and sends the channel's sign-in; the reply sets bReciveUC (and
/// hands the ids of a channel account over through PaySDK.userID). In the game scene,
/// InGameGUIController.Start calls SendRequestUserInfo: NetClient connects, signs the game in with
/// GVar.Instance.userId/additionalId (a new account when useNewUserId or unknown ids; the ids then go
/// to GVar and saveUserId is set), loads the player's user and base once per start (a new account has
/// none, and ResourceGUI builds the game's starting base) and, in a battle (EnemyHq) or a visit
/// (visitPlayerId), the enemy's into GVar.enemyUser/enemyBase. It sets GVar.Instance.netLoaded within
/// that call; the ServerGUIBridge events follow on the next Update. Once the scene has started, the
/// player's user and base are sent to the server to keep every few seconds of game time when they
/// changed, and at Disconnect.
///
/// Commands are numbered, queued in the container lists, sent, kept in the backup lists until the
/// server acknowledges their number, and sent again after a reconnect.
/// A NetClientPoll object (created at Connect, kept across scenes) reads what the server sends
/// (chat of other players, acknowledgements, replies) every frame and reconnects a lost connection.
/// </summary>
public static class NetClient
{
	public const int defaultPort = 17420;
	private const int timeoutMilliseconds = 10000;
	private const float saveIntervalSeconds = 5f;
	private const float reconnectIntervalSeconds = 2f;

	public static int currentOrderNumber = 0;
	public static List<string> containerNames = new List<string>();
	public static ArrayList containerDatas = new ArrayList();
	public static List<int> containerOrderNumbers = new List<int>();
	public static List<string> backupContainerNames = new List<string>();
	public static ArrayList backupContainerDatas = new ArrayList();
	public static List<int> backupContainerOrderNumbers = new List<int>();

	public static List<ChatMessage> newChatMessages = new List<ChatMessage>();
	/// <summary>
	/// Alliance chat lines not yet taken by the chat screen (it sets the list to null when it took them).
	/// </summary>
	public static List<AllianceChatMessageItem> allianceChatMessagesList = new List<AllianceChatMessageItem>();
	public static int newAllianceChatMessagesAmount = 0;

	public static bool bReciveUC = false;
	public static bool saveUserId = false;
	public static bool useNewUserId = false;
	public static bool waitingForGameCenterAuthenticate = false;
	/// <summary>
	/// True while the store is open: no state is sent meanwhile.
	/// </summary>
	public static bool waitingForInAppPurchase = false;
	public static bool tryingToReconnect = false;
	/// <summary>
	/// The server's addresses, looked up once and used again to reconnect.
	/// </summary>
	public static IPAddress[] reconnectDns = null;
	public static bool outOfSyncMessageReceived = false;
	public static string outOfSyncMessageText = string.Empty;
	public static DateTime lastSyncTime = DateTime.UtcNow;
	public static bool cheatCheckHasFailed = false;
	/// <summary>
	/// The server's "id,value " steal ceilings of the enemy's storages; empty: the server sent none.
	/// </summary>
	public static string enemyBuildingResourcesServer = string.Empty;
	public static int donatedTroopValue = 0;
	/// <summary>
	/// The player whose base the next game scene shows as a visit (0: none); set before loading that scene.
	/// </summary>
	public static long visitPlayerId = 0;

	private static TcpClient client;
	private static NetworkStream stream;
	private static int lastSeq;
	private static bool loggedIn;
	private static bool sessionWanted;
	private static bool playerLoaded;
	private static bool sceneLoadPending;
	private static long enemyAccountId;
	private static DateTime lastAllianceChatTime = DateTime.MinValue;
	private static byte[] lastSavedUser;
	private static byte[] lastSavedBase;
	private static float nextSaveTime;
	private static float nextReconnectTime;
	private static NetClientPoll poll;
	private static readonly List<Action> pendingCalls = new List<Action>();

	public static string GetConnectiomUrl()
	{
		return GetHost() + ":" + GetPort();
	}

	private static string GetHost()
	{
		string host = Environment.GetEnvironmentVariable("GAME_SERVER_HOST");
		return string.IsNullOrEmpty(host) ? "127.0.0.1" : host;
	}

	private static int GetPort()
	{
		int port;
		return int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port) ? port : defaultPort;
	}

	/// <summary>
	/// Opens the connection (reconnect: with the addresses looked up before). False when the server can't be reached.
	/// </summary>
	public static bool Connect(bool reconnect)
	{
		Close();
		// The poll also retries a connection that fails now.
		if (poll == null)
		{
			GameObject pollObject = new GameObject("NetClient");
			UnityEngine.Object.DontDestroyOnLoad(pollObject);
			poll = pollObject.AddComponent<NetClientPoll>();
		}
		try
		{
			if (!reconnect || reconnectDns == null)
			{
				reconnectDns = Dns.GetHostAddresses(GetHost());
			}
			client = new TcpClient();
			client.NoDelay = true;
			client.Connect(reconnectDns, GetPort());
			stream = client.GetStream();
			stream.ReadTimeout = timeoutMilliseconds;
			stream.WriteTimeout = timeoutMilliseconds;
		}
		catch (Exception e)
		{
			Debug.LogWarning("NetClient: no connection to " + GetConnectiomUrl() + ": " + e.Message);
			Close();
			return false;
		}
		return true;
	}

	/// <summary>
	/// Sends what is left (commands, the player's state) and closes the connection.
	/// </summary>
	public static void Disconnect()
	{
		if (loggedIn)
		{
			FlushCommands();
			SaveState(true);
		}
		sessionWanted = false;
		Close();
	}

	/// <summary>
	/// Closes the connection and forgets the session: the next game scene signs in and loads the player again.
	/// </summary>
	public static void Reset()
	{
		Close();
		sessionWanted = false;
		playerLoaded = false;
		sceneLoadPending = false;
		nextReconnectTime = 0f;
		bReciveUC = false;
		saveUserId = false;
		useNewUserId = false;
		tryingToReconnect = false;
		enemyAccountId = 0;
		visitPlayerId = 0;
		enemyBuildingResourcesServer = string.Empty;
		newChatMessages = new List<ChatMessage>();
		newAllianceChatMessagesAmount = 0;
		lastAllianceChatTime = DateTime.MinValue;
		lastSavedUser = null;
		lastSavedBase = null;
		pendingCalls.Clear();
	}

	private static void Close()
	{
		loggedIn = false;
		if (client != null)
		{
			client.Close();
		}
		client = null;
		stream = null;
	}

	// ---- channel sign-in (login scene) ----

	public static void sendUcSidToServer(long userId, string sid, long additionalId)
	{
		SignIn(string.IsNullOrEmpty(sid) ? string.Empty : "uc:" + sid);
	}

	public static void sendDownjoySidToServer(long userId, long accessId, string token, long additionalId)
	{
		SignIn(accessId == 0 ? string.Empty : "downjoy:" + accessId);
	}

	public static void sendProtoThirdLogin(long userId, long additionalId, string thirdPartyId, string token, int platform)
	{
		SignIn(string.IsNullOrEmpty(thirdPartyId) ? string.Empty : "third" + platform + ":" + thirdPartyId);
	}

	private static void SignIn(string accountKey)
	{
		Packet reply = Call(new Packet { type = PacketType.SignIn, loginName = accountKey });
		if (reply == null || reply.error != null)
		{
			return;
		}
		SetServerTime(reply);
		if (reply.userId != 0)
		{
			// The channel's account: MainNew.DelayedStart takes the ids from the SDK's hand-over.
			PaySDK.userID = reply.userId;
			PaySDK.addtionalID = reply.additionalId;
		}
		bReciveUC = true;
	}

	// ---- game session ----

	/// <summary>
	/// Signs the game in (connecting first) unless it is. After a reconnect the unacknowledged commands are queued again.
	/// </summary>
	private static bool EnsureSession()
	{
		if (loggedIn)
		{
			return true;
		}
		if (stream == null && !Connect(tryingToReconnect))
		{
			return false;
		}
		GVar gVar = GVar.Instance;
		bool resume = sessionWanted;
		Packet reply = Call(new Packet { type = PacketType.Login, userId = gVar.userId, additionalId = gVar.additionalId,
			loginName = gVar.userToLoadFromServer, newUser = useNewUserId, resume = resume });
		if (reply == null)
		{
			return false;
		}
		if (reply.error != null)
		{
			SetOutOfSync(reply.error);
			return false;
		}
		loggedIn = true;
		sessionWanted = true;
		tryingToReconnect = false;
		useNewUserId = false;
		if (reply.userId != gVar.userId || reply.additionalId != gVar.additionalId)
		{
			gVar.userId = reply.userId;
			gVar.additionalId = reply.additionalId;
			saveUserId = true;
		}
		SetServerTime(reply);
		if (resume)
		{
			containerNames.InsertRange(0, backupContainerNames);
			containerDatas.InsertRange(0, backupContainerDatas);
			containerOrderNumbers.InsertRange(0, backupContainerOrderNumbers);
			backupContainerNames.Clear();
			backupContainerDatas.Clear();
			backupContainerOrderNumbers.Clear();
		}
		else
		{
			newChatMessages.AddRange(reply.chatHistory);
		}
		FlushCommands();
		return true;
	}

	/// <summary>
	/// Asks for the game scene's data: the player's user and base (once per start), the enemy's when going to a
	/// battle or a visit. ServerGUIBridge gets the player's info (playerAndAllianceInfoReceived) afterwards.
	/// </summary>
	public static void SendRequestUserInfo()
	{
		sceneLoadPending = true;
		LoadSceneData();
	}

	private static void LoadSceneData()
	{
		if (!EnsureSession())
		{
			return;
		}
		GVar gVar = GVar.Instance;
		Packet player = Call(new Packet { type = PacketType.PlayerData });
		if (player == null)
		{
			return;
		}
		if (!playerLoaded)
		{
			// A new account has no base on the server: ResourceGUI then builds the game's starting base, which is
			// sent to be kept once the scene has started.
			if (player.user != null && player.playerBase != null)
			{
				gVar.user = SaveSystem.FromBytes<User>(player.user);
				gVar.playerBase = SaveSystem.FromBytes<Base.Core.Base>(player.playerBase);
				lastSavedUser = player.user;
				lastSavedBase = player.playerBase;
			}
			playerLoaded = true;
		}
		if (gVar.user != null)
		{
			gVar.user.userID = gVar.userId;
		}
		ApplyAlliance(player.info, false);
		if (!LoadEnemyIfNeeded())
		{
			return;
		}
		SetServerTime(player);
		sceneLoadPending = false;
		gVar.netLoaded = true;
		ServerGUIBridge.playerAndAllianceInfo = player.info;
		pendingCalls.Add(ServerGUIBridge.CallPlayerAndAllianceInfoReceived);
		nextSaveTime = Time.time + saveIntervalSeconds;
	}

	/// <summary>
	/// Loads the enemy of a battle (EnemyHq, not a campaign: a revenge's attacker, in a war one of another alliance,
	/// else the next player in turn) or the player of a visit (visitPlayerId, used up here) into GVar.enemyUser and
	/// enemyBase. None found: both null (and revengeEnemyNotAvailable for a revenge). False when the server did not answer.
	/// </summary>
	private static bool LoadEnemyIfNeeded()
	{
		GVar gVar = GVar.Instance;
		bool battle = gVar.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq && !gVar.singlePlayerBattle;
		if (!battle && visitPlayerId <= 0)
		{
			return true;
		}
		Packet request = new Packet { type = PacketType.EnemyData };
		if (!battle)
		{
			request.userId = visitPlayerId;
		}
		else if (gVar.revengeBattle)
		{
			request.userId = gVar.revengeEnemyId;
		}
		else if (gVar.warBattle)
		{
			request.allianceId = gVar.user.allianceId;
		}
		Packet enemy = Call(request);
		if (enemy == null)
		{
			return false;
		}
		visitPlayerId = 0;
		enemyBuildingResourcesServer = string.Empty;
		if (enemy.user == null || enemy.playerBase == null)
		{
			enemyAccountId = 0;
			gVar.enemyUser = null;
			gVar.enemyBase = null;
			if (battle && gVar.revengeBattle)
			{
				gVar.revengeEnemyNotAvailable = true;
			}
			return true;
		}
		enemyAccountId = battle ? enemy.info.userId : 0;
		gVar.enemyUser = SaveSystem.FromBytes<User>(enemy.user);
		SetAlliance(gVar.enemyUser, enemy.info);
		gVar.enemyBase = SaveSystem.FromBytes<Base.Core.Base>(enemy.playerBase);
		gVar.initEnemyTime = new DateTime(enemy.serverTime, DateTimeKind.Utc);
		ServerGUIBridge.enemyOrVisitPlayerInfo = enemy.info;
		return true;
	}

	/// <summary>
	/// Sends the player's user and base to keep, when they changed since the last time (or always when forced).
	/// Only once the game scene has started, so that a new account's starting base is built first.
	/// </summary>
	private static void SaveState(bool force)
	{
		GVar gVar = GVar.Instance;
		if (!playerLoaded || waitingForInAppPurchase || gVar.user == null || gVar.playerBase == null ||
			ControllerHelper.resourceGUI == null || !ControllerHelper.resourceGUI.isDelayedStartRun())
		{
			return;
		}
		gVar.user.userID = gVar.userId;
		byte[] user = SaveSystem.ToBytes(gVar.user);
		byte[] playerBase = SaveSystem.ToBytes(gVar.playerBase);
		if (!force && SameBytes(user, lastSavedUser) && SameBytes(playerBase, lastSavedBase))
		{
			return;
		}
		if (!EnsureSession())
		{
			return;
		}
		Send(new Packet { type = PacketType.SaveState, info = GetUserInfo(gVar.user), user = user, playerBase = playerBase });
		lastSavedUser = user;
		lastSavedBase = playerBase;
		lastSyncTime = DateTime.UtcNow;
	}

	private static bool SameBytes(byte[] a, byte[] b)
	{
		return a != null && b != null && ((ReadOnlySpan<byte>)a).SequenceEqual(b);
	}

	private static UserInfo GetUserInfo(User user)
	{
		return new UserInfo { userId = GVar.Instance.userId, name = user.name, battleRank = user.battleRank };
	}

	/// <summary>
	/// A user's alliance as the server keeps it (the player's own, or an enemy's whose saved game may predate it).
	/// </summary>
	private static void SetAlliance(User user, UserInfo info)
	{
		user.allianceId = info.allianceId;
		user.allianceName = info.allianceName ?? string.Empty;
		user.allianceStatus = info.allianceStatus;
		user.allianceMemberCount = info.allianceMemberCount;
		user.allianceBannerNumber = info.allianceBanner;
		user.allianceFrameNumber = info.allianceFrame;
	}

	/// <summary>
	/// The player's alliance as the server keeps it. An answer to a join request (joined, rejected) or a kick ends
	/// the pending request; a request accepted gives the alliance join bonus.
	/// </summary>
	private static void ApplyAlliance(UserInfo info, bool answered)
	{
		User user = GVar.Instance.user;
		if (user == null || info == null)
		{
			return;
		}
		bool joined = user.hasActiveAllianceJoinRequest && info.allianceId > 0;
		SetAlliance(user, info);
		if (answered || info.allianceId > 0)
		{
			user.hasActiveAllianceJoinRequest = false;
		}
		if (joined)
		{
			user.ReceiveAllianceJoinBonus();
		}
	}

	/// <summary>
	/// The news of a war of the player's alliance: its start gives the player the war (id, league, end time), its end
	/// takes it away; the game scene shows the news (warStarted, warEnded).
	/// </summary>
	private static void ApplyWar(GetWarInfo info, bool started)
	{
		User user = GVar.Instance.user;
		if (user == null)
		{
			return;
		}
		user.allianceWarId = started ? info.warId : 0;
		if (started)
		{
			user.currentWarLeague = info.league;
			user.currentWarEndTime = new DateTime(info.endTime, DateTimeKind.Utc);
			ServerGUIBridge.warStartedInfo = info;
			pendingCalls.Add(ServerGUIBridge.CallWarStarted);
		}
		else
		{
			ServerGUIBridge.warEndedInfo = info;
			pendingCalls.Add(ServerGUIBridge.CallWarEnded);
		}
	}

	// ---- commands ----

	public static void SendCommand(string name, int value)
	{
		QueueCommand(name, value.ToString(CultureInfo.InvariantCulture));
	}

	public static void SendCommand(string name, DateTime time, int value)
	{
		QueueCommand(name, time.Ticks + "," + value);
	}

	private static void QueueCommand(string name, string data, bool now = true)
	{
		if (!GVar.Instance.loadFromNet)
		{
			return;
		}
		currentOrderNumber++;
		containerNames.Add(name);
		containerDatas.Add(data);
		containerOrderNumbers.Add(currentOrderNumber);
		if (now)
		{
			FlushCommands();
		}
	}

	/// <summary>
	/// Sends the queued commands; they wait in the backup lists for the server's acknowledgement.
	/// </summary>
	private static void FlushCommands()
	{
		if (!loggedIn || containerNames.Count == 0)
		{
			return;
		}
		Packet packet = new Packet { type = PacketType.Commands };
		for (int i = 0; i < containerNames.Count; i++)
		{
			packet.commands.Add(new GameCommand { orderNumber = containerOrderNumbers[i], name = containerNames[i], data = (string)containerDatas[i] });
		}
		backupContainerNames.AddRange(containerNames);
		backupContainerDatas.AddRange(containerDatas);
		backupContainerOrderNumbers.AddRange(containerOrderNumbers);
		containerNames.Clear();
		containerDatas.Clear();
		containerOrderNumbers.Clear();
		Send(packet);
	}

	private static void Acknowledge(int orderNumber)
	{
		for (int i = backupContainerOrderNumbers.Count - 1; i >= 0; i--)
		{
			if (backupContainerOrderNumbers[i] <= orderNumber)
			{
				backupContainerNames.RemoveAt(i);
				backupContainerDatas.RemoveAt(i);
				backupContainerOrderNumbers.RemoveAt(i);
			}
		}
	}

	public static void SendAddUnitCommand(UnitBase.UnitType unitType, int amount, int slot, bool instant)
	{
		QueueCommand("AddUnit", unitType + "," + amount + "," + slot + "," + instant);
	}

	public static void SendResearchUnitCommand(UnitBase.UnitType unitType, ResearchType researchType)
	{
		QueueCommand("ResearchUnit", unitType + "," + researchType);
	}

	public static void SendDestroyableCommand(int destroyableId, DestroyableBase.DestroyableAction action)
	{
		QueueCommand("Destroyable", destroyableId + "," + action);
	}

	public static void SendTerrainChangeCommand(TerrainType terrainType)
	{
		QueueCommand("TerrainChange", terrainType.ToString());
	}

	public static void SendFinishUnitTrainingCommand(int trainingBuildingId)
	{
		QueueCommand("FinishUnitTraining", trainingBuildingId.ToString());
	}

	public static void SendTeslaChargeLeftMessage(int buildingId, double loadedAmount)
	{
		QueueCommand("TeslaChargeLeft", buildingId + "," + loadedAmount.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Ends an attack on another player: the defender's user and base, as the battle left them, go to the server.
	/// A war battle's command adds the defender's alliance, the war bullets won and the player's HQ level; it goes with
	/// the next poll, after the war info request that follows it, whose standings the battle's end adds the bullets to.
	/// </summary>
	public static void SendBattleEndCommand()
	{
		GVar gVar = GVar.Instance;
		BattleController battle = gVar.battleController;
		string war = gVar.warBattle ? "," + battle.warAttackEnemyAllianceId + "," + battle.warBattleBullets + "," + gVar.playerBase.GetHQ().level : string.Empty;
		QueueCommand("BattleEnd", enemyAccountId + war, !gVar.warBattle);
		if (enemyAccountId > 0 && gVar.enemyUser != null && gVar.enemyBase != null && EnsureSession())
		{
			Send(new Packet { type = PacketType.BattleEnd, userId = enemyAccountId,
				user = SaveSystem.ToBytes(gVar.enemyUser), playerBase = SaveSystem.ToBytes(gVar.enemyBase) });
		}
		enemyAccountId = 0;
		SaveState(false);
	}

	public static void SendGetWarInfoCommand(int warId)
	{
		if (EnsureSession())
		{
			Send(new Packet { type = PacketType.WarInfo, orderNumber = warId });
		}
	}

	public static void SendEnterNameCommand(string name)
	{
		QueueCommand("EnterName", name);
	}

	/// <summary>
	/// Donates the units of the player's slot to a member's request, at the player's levels of the unit.
	/// </summary>
	public static void SendDonateTroopsCommand(byte slot, UnitBase.UnitType unitType, long donorId, long receiverId)
	{
		Base.Core.Base playerBase = GVar.Instance.playerBase;
		if (EnsureSession())
		{
			Send(new Packet { type = PacketType.DonateTroops,
				donation = new DonateTroopsAction { slot = slot, unitType = (int)unitType, donorId = donorId, receiverId = receiverId, amount = playerBase.UnitAmountInSlot(slot),
					damageLevel = playerBase.GetDamageLevelOfUnit(unitType, slot), healthLevel = playerBase.GetHealthLevelOfUnit(unitType, slot),
					sizeLevel = playerBase.GetUnitSizeLevelOfUnit(unitType, slot) } });
		}
	}

	/// <summary>
	/// Asks the player's alliance for units until endTime: the server puts the request in the alliance's chat.
	/// </summary>
	public static void SendRequestUnitsCommand(DateTime endTime)
	{
		QueueCommand("RequestUnits", endTime.Ticks.ToString());
	}

	/// <summary>
	/// An alliance action on id at a time: 1 join request (id: the alliance), 2 leave (id: the player), 3 accept and
	/// 5 reject a join request (id: the requesting player), 4 kick (id: the member).
	/// </summary>
	public static void SendAllianceAction(long id, byte action, DateTime time)
	{
		QueueCommand("AllianceAction", id + "," + action + "," + time.Ticks);
	}

	/// <summary>
	/// Founds an alliance led by the player; the server's answer sets the player's alliance (playerAllianceChanged).
	/// </summary>
	public static void SendCreateAllianceCommand(string name, short banner, short frame)
	{
		if (EnsureSession())
		{
			Send(new Packet { type = PacketType.CreateAlliance, text = name, banner = banner, frame = frame });
		}
	}

	public static void SendSearchAllianceCommand(string text)
	{
		if (EnsureSession())
		{
			Send(new Packet { type = PacketType.AllianceSearch, text = text });
		}
	}

	public static void SendGetAllianceDataCommand(long allianceId)
	{
		if (EnsureSession())
		{
			Send(new Packet { type = PacketType.AllianceData, allianceId = allianceId });
		}
	}

	public static void SendAllianceBoardMessage(string text)
	{
		if (EnsureSession())
		{
			Send(new Packet { type = PacketType.BoardMessage, text = text });
		}
	}

	public static void SendReportPlayer(long reporterId, string reporterName, long reportedId, string reportedName, string reportedMessage)
	{
		QueueCommand("ReportPlayer", reporterId + "," + reporterName + "," + reportedId + "," + reportedName + "," + reportedMessage);
	}

	/// <summary>
	/// Sends a store purchase for validation; the answer goes to IAPAgent.OurServerValidationSuccess or Failed
	/// (server unreachable: Failed with didIAPserverFail).
	/// </summary>
	public static void SendGooglePlayIABPurchase(string productId, string purchaseData, string signature, bool isSpecialOfferPurchase)
	{
		InAppPurchaseAndroid purchase = new InAppPurchaseAndroid { itemID = productId, purchaseData = purchaseData,
			signature = signature, isSpecialOfferPurchase = isSpecialOfferPurchase };
		if (!EnsureSession() || !Send(new Packet { type = PacketType.Purchase, purchase = purchase }))
		{
			IAPAgent.OurServerValidationFailed(productId, true);
		}
	}

	public static void sendAddBagItem(int type, int amount)
	{
		QueueCommand("AddBagItem", type + "," + amount);
	}

	public static void sendUseBagItem(int type, int amount, int buildingId)
	{
		QueueCommand("UseBagItem", type + "," + amount + "," + buildingId);
	}

	public static void commonGiveResource(int amount, GameResource.ResourceType type)
	{
		QueueCommand("GiveResource", amount + "," + type);
	}

	// ---- chat ----

	/// <summary>
	/// Sends a global chat line; it comes back, as to every signed-in game, into newChatMessages.
	/// </summary>
	public static void SendChatMessage(string text)
	{
		User user = GVar.Instance.user;
		if (EnsureSession())
		{
			Send(new Packet { type = PacketType.Chat, chat = new ChatMessage(user.name, GVar.Instance.userId, string.Empty, user.allianceId, text) });
		}
	}

	public static void SendAllianceChatMessage(string text)
	{
		User user = GVar.Instance.user;
		if (EnsureSession())
		{
			Send(new Packet { type = PacketType.AllianceChat, chat = new ChatMessage(user.name, GVar.Instance.userId, string.Empty, user.allianceId, text) });
		}
	}

	/// <summary>
	/// Asks for the alliance's chat lines newer than those received; they arrive into allianceChatMessagesList.
	/// </summary>
	public static void RequestAllianceChatMessages(long allianceId)
	{
		if (EnsureSession())
		{
			Send(new Packet { type = PacketType.AllianceChatRequest, allianceId = allianceId, serverTime = lastAllianceChatTime.Ticks });
		}
	}

	// ---- transport ----

	/// <summary>
	/// Sends a request and reads until its reply (handling whatever comes before). Null when the connection failed.
	/// </summary>
	private static Packet Call(Packet request)
	{
		if (!Send(request))
		{
			return null;
		}
		while (stream != null)
		{
			Packet packet = Read();
			if (packet == null)
			{
				return null;
			}
			Handle(packet);
			if (packet.seq == request.seq)
			{
				return packet;
			}
		}
		return null;
	}

	private static bool Send(Packet packet)
	{
		if (stream == null)
		{
			return false;
		}
		packet.seq = ++lastSeq;
		try
		{
			packet.WriteTo(stream);
			return true;
		}
		catch (Exception e)
		{
			ConnectionLost(e);
			return false;
		}
	}

	private static Packet Read()
	{
		try
		{
			Packet packet = Packet.ReadFrom(stream);
			if (packet == null)
			{
				ConnectionLost(null);
			}
			return packet;
		}
		catch (Exception e)
		{
			ConnectionLost(e);
			return null;
		}
	}

	private static void ConnectionLost(Exception e)
	{
		Debug.LogWarning("NetClient: connection lost" + (e != null ? ": " + e.Message : string.Empty));
		Close();
	}

	/// <summary>
	/// Takes in what the server sent. ServerGUIBridge events wait for the next poll.
	/// </summary>
	private static void Handle(Packet packet)
	{
		if (packet.error != null)
		{
			SetOutOfSync(packet.error);
			return;
		}
		switch (packet.type)
		{
		case PacketType.Ack:
			Acknowledge(packet.orderNumber);
			break;
		case PacketType.Chat:
			newChatMessages.Add(packet.chat);
			break;
		case PacketType.AllianceChatRequest:
			packet.allianceChat.RemoveAll(item => item.timeStamp <= lastAllianceChatTime);
			if (packet.allianceChat.Count > 0)
			{
				if (allianceChatMessagesList == null)
				{
					allianceChatMessagesList = new List<AllianceChatMessageItem>();
					newAllianceChatMessagesAmount = 0;
				}
				foreach (AllianceChatMessageItem item in packet.allianceChat)
				{
					allianceChatMessagesList.Add(item);
					if (item.timeStamp > lastAllianceChatTime)
					{
						lastAllianceChatTime = item.timeStamp;
					}
				}
				newAllianceChatMessagesAmount += packet.allianceChat.Count;
			}
			break;
		case PacketType.WarInfo:
			ServerGUIBridge.warInfo = packet.warInfo;
			pendingCalls.Add(ServerGUIBridge.CallWarInfoReceived);
			break;
		case PacketType.Announcement:
			ServerGUIBridge.announcementsMessage = packet.announcements;
			break;
		case PacketType.WarStarted:
		case PacketType.WarEnded:
			ApplyWar(packet.warInfo, packet.type == PacketType.WarStarted);
			break;
		case PacketType.DonateTroops:
			if (packet.donation.receiverId == GVar.Instance.userId)
			{
				ReceiveDonation(packet.donation);
				break;
			}
			ServerGUIBridge.troopDonationData = packet.donation;
			if (packet.ok)
			{
				ServerGUIBridge.donateUnitSlot = packet.donation.slot;
				ServerGUIBridge.donateSucceeded = true;
			}
			else
			{
				ServerGUIBridge.donationFailed = true;
			}
			break;
		case PacketType.Purchase:
			if (packet.ok)
			{
				IAPAgent.OurServerValidationSuccess(packet.purchase);
			}
			else
			{
				IAPAgent.OurServerValidationFailed(packet.purchase.itemID, false);
			}
			break;
		case PacketType.SaveState:
			SetServerTime(packet);
			break;
		case PacketType.AllianceChanged:
			ApplyAlliance(packet.info, true);
			pendingCalls.Add(ServerGUIBridge.CallPlayerAllianceChanged);
			break;
		case PacketType.AllianceList:
			ServerGUIBridge.allianceListMessage = packet.allianceList;
			pendingCalls.Add(ServerGUIBridge.CallJoinableAllianceListUpdated);
			break;
		case PacketType.AllianceSearch:
			ServerGUIBridge.searchAllianceListMessage = packet.allianceList;
			pendingCalls.Add(ServerGUIBridge.CallSearchAllianceListUpdated);
			break;
		case PacketType.AllianceUsers:
			ServerGUIBridge.allianceUsers = packet.allianceUsers;
			pendingCalls.Add(ServerGUIBridge.CallAllianceListPlayersUpdated);
			break;
		case PacketType.AllianceBoard:
			ServerGUIBridge.allianceBoardMessages = packet.board.ToArray();
			pendingCalls.Add(ServerGUIBridge.CallBoardMessagesReceived);
			break;
		case PacketType.AllianceData:
			ServerGUIBridge.allianceData = packet.allianceData;
			pendingCalls.Add(ServerGUIBridge.CallPlayerAllianceDataUpdated);
			break;
		case PacketType.TopList:
			ServerGUIBridge.topList = packet.topList.ToArray();
			if (packet.ok)
			{
				ServerGUIBridge.myPosition = packet.orderNumber;
				pendingCalls.Add(ServerGUIBridge.CallPlayersTopListUpdated);
			}
			else
			{
				pendingCalls.Add(ServerGUIBridge.CallAlliancesTopListUpdated);
			}
			break;
		}
	}

	/// <summary>
	/// A member's donation to the player's request fills the request slot; its units stand in the alliance building.
	/// </summary>
	private static void ReceiveDonation(DonateTroopsAction donation)
	{
		Base.Core.Base playerBase = GVar.Instance.playerBase;
		playerBase.SetUnitsToRequestSlot(new List<int>(playerBase.GetNextXUnitIdsAndIncreaseAfter(donation.amount)), (UnitBase.UnitType)donation.unitType,
			donation.damageLevel, donation.healthLevel, donation.sizeLevel);
		playerBase.requestUnitSlot.SetRequestState(Base.RequestUnitSlot.RequestState.RequestReceived);
		playerBase.AddDonatedTroopsToBase();
	}

	private static void SetServerTime(Packet packet)
	{
		if (packet.serverTime > 0)
		{
			GVar.Instance.SetTime(new DateTime(packet.serverTime, DateTimeKind.Utc));
		}
	}

	private static void SetOutOfSync(string text)
	{
		Debug.LogWarning("NetClient: server: " + text);
		outOfSyncMessageReceived = true;
		outOfSyncMessageText = text;
	}

	/// <summary>
	/// Once a frame (NetClientPoll): reconnects a lost session, reads what arrived, retries a scene load that
	/// failed, sends queued commands and, every few seconds, the player's state; then runs the ServerGUIBridge
	/// events of what arrived.
	/// </summary>
	public static void Poll()
	{
		if (sessionWanted && !loggedIn && Time.time >= nextReconnectTime)
		{
			nextReconnectTime = Time.time + reconnectIntervalSeconds;
			tryingToReconnect = true;
			EnsureSession();
		}
		// Readable: what the server sent, or its end of the connection (which Read reports as lost).
		while (stream != null && client.Client.Poll(0, SelectMode.SelectRead))
		{
			Packet packet = Read();
			if (packet != null)
			{
				Handle(packet);
			}
		}
		if (sceneLoadPending && Time.time >= nextReconnectTime)
		{
			nextReconnectTime = Time.time + reconnectIntervalSeconds;
			LoadSceneData();
		}
		FlushCommands();
		if (loggedIn && Time.time >= nextSaveTime)
		{
			nextSaveTime = Time.time + saveIntervalSeconds;
			SaveState(false);
		}
		if (pendingCalls.Count > 0)
		{
			Action[] calls = pendingCalls.ToArray();
			pendingCalls.Clear();
			foreach (Action call in calls)
			{
				call();
			}
		}
	}

	/// <summary>
	/// At the end of the run: the player's last state goes to the server.
	/// </summary>
	public static void Quit()
	{
		if (loggedIn)
		{
			FlushCommands();
			SaveState(false);
		}
	}
}

/// <summary>
/// NetClient's frame hook, kept across scenes.
/// </summary>
public class NetClientPoll : MonoBehaviour
{
	void Update()
	{
		NetClient.Poll();
	}

	void OnApplicationQuit()
	{
		NetClient.Quit();
	}
}
