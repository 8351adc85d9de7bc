// A stand-in for the game's server: a console program on loopback (port from GAME_SERVER_PORT, default 17420)
// that speaks NetClient's protocol (src/Net). It keeps, in memory, the accounts (by channel account or login
// name; new ids for new accounts), the users and bases the games send it (opaque bytes), the alliances the
// players found and join (members, board, chat), the global chat, and answers sign-in, the player's and an
// enemy's data, alliance and top lists, war info and chat from what the games sent. It keeps no canned content, validates no purchase (there is no store to ask), and logs every request
// and command it gets, one line each, on standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MyProtoBuffer;

class Account
{
	public long userId;
	public long additionalId;
	/// <summary>The channel's account key or "name:" and the login name; null for an account of ids only.</summary>
	public string key;
	public string name;
	public int battleRank;
	public Alliance alliance;
	public byte allianceStatus;
	public byte[] user;
	public byte[] playerBase;
	public int lastOrder;
	public Session session;
	/// <summary>Until when (UTC ticks) the player's request for units stands; 0 when none stands.</summary>
	public long unitsAskedUntil;
	/// <summary>A donation made while the player was away, handed over at its next sign-in.</summary>
	public DonateTroopsAction donation;

	public string Label
	{
		get { return "user " + userId + (!string.IsNullOrEmpty(name) ? " (" + name + ")" : string.Empty); }
	}
}

class Alliance
{
	public long id;
	public string name;
	public short banner;
	public short frame;
	public readonly List<Account> members = new List<Account>();
	/// <summary>Players waiting for an answer to their join request.</summary>
	public readonly List<long> requests = new List<long>();
	public readonly List<AllianceBoardMessageItem> board = new List<AllianceBoardMessageItem>();
	public readonly List<AllianceChatMessageItem> chat = new List<AllianceChatMessageItem>();

	public int Score
	{
		get { return members.Sum(m => m.battleRank); }
	}
}

class Session
{
	public NetworkStream stream;
	public Account account;
	public long lastEnemyId;
	public readonly object writeLock = new object();
}

static class GameServerMain
{
	const int defaultPort = 17420;
	const int chatHistoryLength = 20;
	const int boardLength = 20;
	const int topListLength = 50;
	const byte leaderStatus = 1;
	const byte memberStatus = 3;

	static readonly object gate = new object();
	static readonly List<Account> accounts = new List<Account>();
	static readonly List<Session> sessions = new List<Session>();
	static readonly List<ChatMessage> globalChat = new List<ChatMessage>();
	static readonly List<Alliance> alliances = new List<Alliance>();
	static long lastAllianceId;
	static readonly Random random = new Random();
	static long lastChatTicks;

	static int Main()
	{
		int port;
		if (!int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port))
		{
			port = defaultPort;
		}
		IPAddress address;
		if (!IPAddress.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? string.Empty, out address))
		{
			address = IPAddress.Loopback;
		}
		TcpListener listener = new TcpListener(address, port);
		listener.Start();
		Log("listening on " + address + ":" + port);
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			Thread thread = new Thread(() => Serve(client));
			thread.IsBackground = true;
			thread.Start();
		}
	}

	static void Log(string text)
	{
		Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + text);
	}

	static void Serve(TcpClient client)
	{
		Session session = new Session { stream = client.GetStream() };
		lock (gate)
		{
			sessions.Add(session);
		}
		try
		{
			Packet packet;
			while ((packet = Packet.ReadFrom(session.stream)) != null)
			{
				lock (gate)
				{
					Handle(session, packet);
				}
			}
		}
		catch (Exception e) when (e is IOException || e is ObjectDisposedException)
		{
		}
		finally
		{
			lock (gate)
			{
				sessions.Remove(session);
				if (session.account != null && session.account.session == session)
				{
					session.account.session = null;
					Log(session.account.Label + " left");
				}
			}
			client.Close();
		}
	}

	static void Write(Session session, Packet packet)
	{
		try
		{
			lock (session.writeLock)
			{
				packet.WriteTo(session.stream);
			}
		}
		catch (Exception e) when (e is IOException || e is ObjectDisposedException)
		{
		}
	}

	static void Reply(Session session, Packet request, Packet reply)
	{
		reply.seq = request.seq;
		if (reply.type == PacketType.None)
		{
			reply.type = request.type;
		}
		reply.serverTime = DateTime.UtcNow.Ticks;
		Write(session, reply);
	}

	static Account NewAccount(string key)
	{
		Account account = new Account { userId = accounts.Count == 0 ? 1 : accounts.Max(a => a.userId) + 1, key = key };
		account.additionalId = random.NextInt64(1, long.MaxValue);
		accounts.Add(account);
		Log("new account " + account.userId + (key != null ? " for " + key : string.Empty));
		return account;
	}

	static Account FindByKey(string key)
	{
		return accounts.Find(a => a.key == key) ?? NewAccount(key);
	}

	static void Handle(Session session, Packet packet)
	{
		Account account = session.account;
		if (packet.type == PacketType.SignIn)
		{
			Account channelAccount = string.IsNullOrEmpty(packet.loginName) ? null : FindByKey(packet.loginName);
			Log("sign-in " + (channelAccount != null ? "of " + packet.loginName + ": " + channelAccount.Label : "(no channel account)"));
			Reply(session, packet, new Packet { userId = channelAccount != null ? channelAccount.userId : 0,
				additionalId = channelAccount != null ? channelAccount.additionalId : 0 });
			return;
		}
		if (packet.type == PacketType.Login)
		{
			Login(session, packet);
			return;
		}
		if (account == null)
		{
			Log("request " + packet.type + " before sign-in: refused");
			Reply(session, packet, new Packet { error = "Not signed in." });
			return;
		}
		switch (packet.type)
		{
		case PacketType.PlayerData:
			Log("player data of " + account.Label + (account.playerBase == null ? ": none yet (new game)" : string.Empty));
			Reply(session, packet, new Packet { info = Info(account), user = account.user, playerBase = account.playerBase });
			if (account.donation != null)
			{
				Write(session, new Packet { type = PacketType.DonateTroops, donation = account.donation, ok = true });
				account.donation = null;
			}
			break;
		case PacketType.EnemyData:
			Account enemy = FindEnemy(session, packet);
			Log("enemy for " + account.Label + ": " + (enemy != null ? enemy.Label : "none found"));
			Reply(session, packet, enemy == null ? new Packet() : new Packet { info = Info(enemy), user = enemy.user, playerBase = enemy.playerBase });
			break;
		case PacketType.SaveState:
			if (packet.info != null)
			{
				account.name = packet.info.name;
				account.battleRank = packet.info.battleRank;
			}
			account.user = packet.user;
			account.playerBase = packet.playerBase;
			Log("state of " + account.Label + " kept (user " + Length(packet.user) + " bytes, base " + Length(packet.playerBase) + " bytes)");
			Reply(session, packet, new Packet());
			break;
		case PacketType.Commands:
			foreach (GameCommand command in packet.commands)
			{
				if (command.orderNumber <= account.lastOrder)
				{
					Log("command of " + account.Label + " #" + command.orderNumber + " " + command.name + " again: already taken");
					continue;
				}
				Log("command of " + account.Label + " #" + command.orderNumber + " " + command.name + " " + command.data);
				account.lastOrder = command.orderNumber;
				TakeCommand(session, account, command);
			}
			Reply(session, packet, new Packet { type = PacketType.Ack, orderNumber = account.lastOrder });
			break;
		case PacketType.Chat:
			ChatMessage chat = Stamp(account, packet.chat);
			globalChat.Add(chat);
			if (globalChat.Count > chatHistoryLength)
			{
				globalChat.RemoveAt(0);
			}
			Log("chat of " + account.Label + ": " + chat.message);
			foreach (Session other in sessions)
			{
				if (other.account != null)
				{
					Write(other, new Packet { type = PacketType.Chat, chat = chat });
				}
			}
			break;
		case PacketType.AllianceChat:
			Log("alliance chat of " + account.Label + (account.alliance != null ? " in alliance " + account.alliance.id : " (in no alliance)") + ": " + packet.chat.message);
			if (account.alliance != null)
			{
				AddAllianceChat(account.alliance, Stamp(account, packet.chat));
			}
			break;
		case PacketType.AllianceChatRequest:
			Alliance chatAlliance = alliances.Find(a => a.id == packet.allianceId);
			Packet linesReply = new Packet();
			if (chatAlliance != null)
			{
				linesReply.allianceChat = chatAlliance.chat.Where(l => l.timeStamp.Ticks > packet.serverTime).ToList();
			}
			Log("alliance chat request of " + account.Label + " for alliance " + packet.allianceId + ": " + linesReply.allianceChat.Count + " new");
			Reply(session, packet, linesReply);
			break;
		case PacketType.WarInfo:
			Log("war info " + packet.orderNumber + " for " + account.Label + ": no war known");
			Reply(session, packet, new Packet { warInfo = new GetWarInfo { warId = packet.orderNumber } });
			break;
		case PacketType.DonateTroops:
			DonateTroopsAction donation = packet.donation;
			Account receiver = accounts.Find(a => a.userId == donation.receiverId);
			bool ok = receiver != null && receiver.alliance != null && receiver.alliance == account.alliance && receiver.unitsAskedUntil > DateTime.UtcNow.Ticks;
			Log("donation of " + account.Label + " (slot " + donation.slot + ", unit " + donation.unitType + ") to user " + donation.receiverId + ": " + (ok ? "done" : "refused"));
			if (ok)
			{
				receiver.unitsAskedUntil = 0;
				AddAllianceChat(receiver.alliance, new ChatMessage(receiver.name, receiver.userId, string.Empty, receiver.alliance.id, account.name) { specialMessageType = 3 });
				if (receiver.session != null)
				{
					Write(receiver.session, new Packet { type = PacketType.DonateTroops, donation = donation, ok = true });
				}
				else
				{
					receiver.donation = donation;
				}
			}
			Reply(session, packet, new Packet { donation = donation, ok = ok });
			break;
		case PacketType.Purchase:
			Log("purchase of " + account.Label + " (" + packet.purchase.itemID + "): not validated, there is no store to check it with");
			Reply(session, packet, new Packet { purchase = packet.purchase, ok = false });
			break;
		case PacketType.BattleEnd:
			Account defender = accounts.Find(a => a.userId == packet.userId);
			bool kept = defender != null && defender.session == null;
			if (kept)
			{
				defender.user = packet.user;
				defender.playerBase = packet.playerBase;
			}
			Log("battle of " + account.Label + " against user " + packet.userId + " ended" + (kept ? ": defender's state kept" : ": defender is playing, its own game keeps its state"));
			break;
		case PacketType.CreateAlliance:
			if (account.alliance == null && !string.IsNullOrEmpty(packet.text))
			{
				Alliance founded = new Alliance { id = ++lastAllianceId, name = packet.text, banner = packet.banner, frame = packet.frame };
				alliances.Add(founded);
				Join(account, founded, leaderStatus);
				Log("alliance " + founded.id + " (" + founded.name + ") founded by " + account.Label);
			}
			else
			{
				Log("alliance of " + account.Label + " not founded: " + (account.alliance != null ? "already in one" : "no name"));
			}
			Reply(session, packet, new Packet { type = PacketType.AllianceChanged, info = Info(account) });
			break;
		case PacketType.BoardMessage:
			Alliance boardAlliance = account.alliance;
			Log("board post of " + account.Label + (boardAlliance != null ? " in alliance " + boardAlliance.id : " (in no alliance)") + ": " + packet.text);
			if (boardAlliance != null)
			{
				boardAlliance.board.Add(new AllianceBoardMessageItem { senderName = account.name, message = packet.text, timeStamp = DateTime.UtcNow.Ticks });
				if (boardAlliance.board.Count > boardLength)
				{
					boardAlliance.board.RemoveAt(0);
				}
				AddAllianceChat(boardAlliance, new ChatMessage(account.name, account.userId, string.Empty, boardAlliance.id, packet.text) { specialMessageType = 4 });
			}
			Reply(session, packet, new Packet { type = PacketType.AllianceBoard, board = boardAlliance != null ? boardAlliance.board.ToList() : new List<AllianceBoardMessageItem>() });
			break;
		case PacketType.AllianceSearch:
			List<Alliance> found = alliances.Where(a => a.name.IndexOf(packet.text ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
			Log("alliance search of " + account.Label + " for \"" + packet.text + "\": " + found.Count + " found");
			Reply(session, packet, new Packet { allianceList = ListOf(found) });
			break;
		case PacketType.AllianceData:
			Alliance shown = alliances.Find(a => a.id == packet.allianceId);
			Log("alliance data " + packet.allianceId + " for " + account.Label + (shown == null ? ": no such alliance" : string.Empty));
			GetAllianceData data = new GetAllianceData { allianceId = packet.allianceId };
			if (shown != null)
			{
				data.allianceName = shown.name;
				data.memberCount = shown.members.Count;
				data.banner = shown.banner;
				data.frame = shown.frame;
				data.memberNames = shown.members.Select(m => m.name).ToArray();
				data.memberRanks = shown.members.Select(m => m.battleRank).ToArray();
			}
			Reply(session, packet, new Packet { allianceData = data });
			break;
		default:
			Log("unknown request " + packet.type + " of " + account.Label);
			Reply(session, packet, new Packet { error = "Unknown request." });
			break;
		}
	}

	/// <summary>
	/// What a command asks of the server besides being logged: a name, the alliance and top lists, alliance actions.
	/// </summary>
	static void TakeCommand(Session session, Account account, GameCommand command)
	{
		Alliance own = account.alliance;
		switch (command.name)
		{
		case "EnterName":
			account.name = command.data;
			break;
		case "GetJoinableAlliances":
			Write(session, new Packet { type = PacketType.AllianceList, allianceList = ListOf(alliances) });
			break;
		case "GetAllianceUsers":
			AllianceUsersUpdate7 users = new AllianceUsersUpdate7();
			if (own != null)
			{
				users.userIds = own.members.Select(m => m.userId).ToArray();
				users.names = own.members.Select(m => m.name).ToArray();
				users.battleRanks = own.members.Select(m => m.battleRank).ToArray();
				users.statuses = own.members.Select(m => (int)m.allianceStatus).ToArray();
			}
			Write(session, new Packet { type = PacketType.AllianceUsers, allianceUsers = users });
			break;
		case "RequestUnits":
			long until;
			if (own != null && long.TryParse(command.data, out until))
			{
				account.unitsAskedUntil = until;
				AddAllianceChat(own, new ChatMessage(account.name, account.userId, string.Empty, own.id, string.Empty) { specialMessageType = 1 });
			}
			break;
		case "GetAllianceBoard":
			Write(session, new Packet { type = PacketType.AllianceBoard, board = own != null ? own.board.ToList() : new List<AllianceBoardMessageItem>() });
			break;
		case "GetPlayersTopList":
			List<Account> players = accounts.Where(a => a.user != null).OrderByDescending(a => a.battleRank).ThenBy(a => a.userId).ToList();
			Write(session, new Packet { type = PacketType.TopList, ok = true, orderNumber = players.IndexOf(account) + 1,
				topList = players.Take(topListLength).Select(a => new TopListItem { id = a.userId, name = a.name, score = a.battleRank, allianceName = a.alliance != null ? a.alliance.name : string.Empty }).ToList() });
			break;
		case "GetAlliancesTopList":
			Write(session, new Packet { type = PacketType.TopList,
				topList = alliances.OrderByDescending(a => a.Score).ThenBy(a => a.id).Take(topListLength).Select(a => new TopListItem { id = a.id, name = a.name, score = a.Score }).ToList() });
			break;
		case "AllianceAction":
			string[] parts = (command.data ?? string.Empty).Split(',');
			long id;
			int action;
			if (parts.Length >= 2 && long.TryParse(parts[0], out id) && int.TryParse(parts[1], out action))
			{
				AllianceAction(account, id, action);
			}
			break;
		}
	}

	/// <summary>
	/// 1 join request (id: the alliance), 2 leave, 3 accept and 5 reject a join request (id: the player; leaders only),
	/// 4 kick (id: the member; leaders only). A player whose alliance changed hears of it.
	/// </summary>
	static void AllianceAction(Account account, long id, int action)
	{
		Alliance own = account.alliance;
		Account player = accounts.Find(a => a.userId == id);
		bool leader = own != null && (account.allianceStatus == leaderStatus || account.allianceStatus == 2);
		switch (action)
		{
		case 1:
			Alliance target = alliances.Find(a => a.id == id);
			if (target != null && own == null && !target.requests.Contains(account.userId))
			{
				target.requests.Add(account.userId);
				AddAllianceChat(target, new ChatMessage(account.name, account.userId, string.Empty, target.id, string.Empty) { specialMessageType = 2 });
			}
			break;
		case 2:
			if (own != null)
			{
				Leave(account);
			}
			break;
		case 3:
		case 5:
			if (leader && player != null && own.requests.Remove(id))
			{
				if (action == 3 && player.alliance == null)
				{
					Join(player, own, memberStatus);
				}
				PushAlliance(player);
			}
			break;
		case 4:
			if (leader && player != null && player != account && player.alliance == own)
			{
				Leave(player);
				PushAlliance(player);
			}
			break;
		}
	}

	static void Join(Account account, Alliance alliance, byte status)
	{
		foreach (Alliance other in alliances)
		{
			other.requests.Remove(account.userId);
		}
		alliance.members.Add(account);
		account.alliance = alliance;
		account.allianceStatus = status;
	}

	/// <summary>
	/// The member goes; an alliance left empty ends, one left without a leader gets its oldest member as leader.
	/// </summary>
	static void Leave(Account account)
	{
		Alliance alliance = account.alliance;
		alliance.members.Remove(account);
		account.alliance = null;
		account.allianceStatus = 0;
		if (alliance.members.Count == 0)
		{
			alliances.Remove(alliance);
		}
		else if (!alliance.members.Any(m => m.allianceStatus == leaderStatus))
		{
			alliance.members[0].allianceStatus = leaderStatus;
			PushAlliance(alliance.members[0]);
		}
	}

	static void PushAlliance(Account account)
	{
		if (account.session != null)
		{
			Write(account.session, new Packet { type = PacketType.AllianceChanged, info = Info(account) });
		}
	}

	static void AddAllianceChat(Alliance alliance, ChatMessage line)
	{
		line.allianceId = alliance.id;
		lastChatTicks = Math.Max(lastChatTicks + 1, DateTime.UtcNow.Ticks);
		alliance.chat.Add(new AllianceChatMessageItem { message = line, timeStamp = new DateTime(lastChatTicks, DateTimeKind.Utc) });
	}

	static AllianceListMessage ListOf(List<Alliance> list)
	{
		return new AllianceListMessage
		{
			allianceIds = list.Select(a => a.id).ToArray(),
			allianceNames = list.Select(a => a.name).ToArray(),
			memberCounts = list.Select(a => a.members.Count).ToArray(),
			banners = list.Select(a => a.banner).ToArray(),
			frames = list.Select(a => a.frame).ToArray()
		};
	}

	static void Login(Session session, Packet packet)
	{
		Account account = null;
		if (!string.IsNullOrEmpty(packet.loginName))
		{
			account = FindByKey("name:" + packet.loginName);
		}
		else if (!packet.newUser)
		{
			account = accounts.Find(a => a.userId == packet.userId && a.additionalId == packet.additionalId);
		}
		if (account == null)
		{
			account = NewAccount(null);
		}
		if (account.session != null && account.session != session)
		{
			account.session.account = null;
		}
		session.account = account;
		account.session = session;
		if (!packet.resume)
		{
			account.lastOrder = 0;
		}
		Log("login of " + account.Label + (packet.resume ? " (reconnect)" : string.Empty));
		Reply(session, packet, new Packet { userId = account.userId, additionalId = account.additionalId,
			chatHistory = packet.resume ? new List<ChatMessage>() : new List<ChatMessage>(globalChat) });
	}

	static UserInfo Info(Account account)
	{
		UserInfo info = new UserInfo { userId = account.userId, name = account.name, battleRank = account.battleRank };
		if (account.alliance != null)
		{
			info.allianceId = account.alliance.id;
			info.allianceName = account.alliance.name;
			info.allianceStatus = account.allianceStatus;
			info.allianceBanner = account.alliance.banner;
			info.allianceFrame = account.alliance.frame;
			info.allianceMemberCount = account.alliance.members.Count;
		}
		return info;
	}

	/// <summary>
	/// A chat line carries its sender's account id and alliance, whatever the game wrote there.
	/// </summary>
	static ChatMessage Stamp(Account account, ChatMessage chat)
	{
		chat.id = account.userId;
		chat.allianceId = account.alliance != null ? account.alliance.id : 0;
		return chat;
	}

	static Account FindEnemy(Session session, Packet packet)
	{
		if (packet.userId > 0)
		{
			return accounts.Find(a => a.userId == packet.userId && a.playerBase != null && a.user != null);
		}
		List<Account> candidates = accounts.Where(a => a != session.account && a.playerBase != null && a.user != null &&
			(packet.allianceId == 0 || a.alliance == null || a.alliance.id != packet.allianceId)).OrderBy(a => a.userId).ToList();
		if (candidates.Count == 0)
		{
			return null;
		}
		Account next = candidates.Find(a => a.userId > session.lastEnemyId) ?? candidates[0];
		session.lastEnemyId = next.userId;
		return next;
	}

	static int Length(byte[] bytes)
	{
		return bytes == null ? 0 : bytes.Length;
	}
}
