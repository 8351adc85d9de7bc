// A stand-in for the game's server: a console program on loopback (port from GAME_SERVER_PORT, default 17420)
// that speaks NetClient's protocol (src/Net). It keeps, in memory, the accounts (by channel account or login
// name; new ids for new accounts), the users and bases the games send it (opaque bytes), the alliances the
// players found and join (members, board, chat), the global chat, and answers sign-in, the player's and an
// enemy's data, alliance and top lists, war info and chat from what the games sent. It keeps no canned content, validates no purchase (there is no store to ask), and logs every request
// and command it gets, one line each, on standard output. Its operator gives it, on standard input, one command a
// line: an announcement (announce MEDALS TOPIC|TEXT[|SECOND TEXT]) and a war between two alliances for a time
// (war ALLIANCE ALLIANCE MINUTES [LEAGUE]); the war's scores are those the games report from their war battles.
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
	public int announcementSeen;
	/// <summary>The last war news the player was told: twice the war's id, less one for its start.</summary>
	public int toldWar;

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

class War
{
	public int id;
	public int league;
	public Alliance[] sides;
	public DateTime end;
	public bool ended;
	public Timer timer;
	public readonly List<WarScore> scores = new List<WarScore>();
}

/// <summary>A player's war bullets for the alliance it attacked for.</summary>
class WarScore
{
	public Account account;
	public Alliance alliance;
	public int hqLevel;
	public long lastAttack;
	public int score;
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
	static readonly List<War> wars = new List<War>();
	static AnnouncementsMessage announcement;
	static int announcementId;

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
		Thread console = new Thread(ReadConsole);
		console.IsBackground = true;
		console.Start();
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

	/// <summary>
	/// The operator's commands, one a line: announce MEDALS TOPIC|TEXT[|SECOND TEXT], war ALLIANCE ALLIANCE MINUTES [LEAGUE].
	/// </summary>
	static void ReadConsole()
	{
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ');
			string[] texts = words.Length > 2 ? string.Join(" ", words.Skip(2)).Split('|') : new string[0];
			int medals, league = 0;
			long first, second;
			double minutes;
			lock (gate)
			{
				if (words[0] == "announce" && texts.Length >= 2 && int.TryParse(words[1], out medals))
				{
					announcement = new AnnouncementsMessage { mainTopics = new[] { texts[0] }, mainContents = new[] { texts[1] },
						secondaryContents = new[] { texts.Length > 2 ? texts[2] : string.Empty }, giftMedalsForLatest = medals };
					Log("announcement " + ++announcementId + ": " + texts[0] + " (" + medals + " medals), for each player's next start");
				}
				else if (words[0] == "war" && words.Length >= 4 && long.TryParse(words[1], out first) && long.TryParse(words[2], out second) &&
					double.TryParse(words[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out minutes) && minutes > 0 &&
					(words.Length == 4 || int.TryParse(words[4], out league)))
				{
					StartWar(alliances.Find(a => a.id == first), alliances.Find(a => a.id == second), minutes, league);
				}
				else if (line.Trim().Length > 0)
				{
					Log("unknown console command: " + line + " (announce MEDALS TOPIC|TEXT[|SECOND TEXT], war ALLIANCE ALLIANCE MINUTES [LEAGUE])");
				}
			}
		}
	}

	static void StartWar(Alliance first, Alliance second, double minutes, int league)
	{
		if (first == null || second == null || first == second || wars.Any(w => !w.ended && (w.sides.Contains(first) || w.sides.Contains(second))))
		{
			Log("war not started: " + (first == null || second == null || first == second ? "two alliances are needed" : "an alliance is at war already"));
			return;
		}
		War war = new War { id = wars.Count + 1, league = league, sides = new[] { first, second }, end = DateTime.UtcNow.AddMinutes(minutes) };
		wars.Add(war);
		war.timer = new Timer(_ => EndWar(war), null, TimeSpan.FromMinutes(minutes), Timeout.InfiniteTimeSpan);
		Log("war " + war.id + " (league " + league + ") started: alliance " + first.id + " (" + first.name + ") against alliance " + second.id + " (" + second.name + "), until " + war.end.ToLocalTime().ToString("HH:mm:ss"));
		TellWar(war);
	}

	static void EndWar(War war)
	{
		lock (gate)
		{
			war.ended = true;
			GetWarInfo info = Info(war);
			Log("war " + war.id + " ended: " + string.Join(", ", info.allianceNames.Select((name, i) => name + " " + info.allianceScores[i])));
			TellWar(war);
		}
	}

	/// <summary>
	/// The members of the war's alliances who play now hear of its start or end; the others at their next start.
	/// </summary>
	static void TellWar(War war)
	{
		foreach (Account member in war.sides.SelectMany(a => a.members))
		{
			TellNews(member, false);
		}
	}

	/// <summary>
	/// The war news of the player's alliance not told yet and, as a game scene starts, the latest announcement not seen.
	/// </summary>
	static void TellNews(Account account, bool start)
	{
		if (account.session == null)
		{
			return;
		}
		if (start && announcement != null && account.announcementSeen < announcementId)
		{
			Log("announcement " + announcementId + " to " + account.Label);
			Write(account.session, new Packet { type = PacketType.Announcement, announcements = announcement });
		}
		War war = wars.LastOrDefault(w => account.alliance != null && w.sides.Contains(account.alliance));
		if (war != null && account.toldWar < war.id * 2 - (war.ended ? 0 : 1))
		{
			account.toldWar = war.id * 2 - (war.ended ? 0 : 1);
			Log("war " + war.id + (war.ended ? " end" : " start") + " told to " + account.Label);
			Write(account.session, new Packet { type = war.ended ? PacketType.WarEnded : PacketType.WarStarted, warInfo = Info(war) });
		}
	}

	static GetWarInfo Info(War war)
	{
		return new GetWarInfo
		{
			warId = war.id,
			league = war.league,
			endTime = war.end.Ticks,
			allianceIds = war.sides.Select(a => a.id).ToArray(),
			allianceNames = war.sides.Select(a => a.name).ToArray(),
			allianceScores = war.sides.Select(a => war.scores.Where(p => p.alliance == a).Sum(p => p.score)).ToArray(),
			allianceFlagBanners = war.sides.Select(a => a.banner).ToArray(),
			allianceFlagFrames = war.sides.Select(a => a.frame).ToArray(),
			lastAttacks = war.scores.GroupBy(p => p.alliance).Select(g => g.Key.id + "," + g.Max(p => p.lastAttack)).ToArray(),
			playerScores = war.scores.Select(p => p.account.userId + "," + p.hqLevel + "," + p.lastAttack + "," + p.score + "," + p.account.name).ToArray()
		};
	}

	/// <summary>
	/// A war battle's bullets count for the attacker's alliance when it attacked the other side of its war before the end.
	/// </summary>
	static void ScoreWarBattle(Account account, string[] report)
	{
		long enemyAlliance;
		int bullets, hqLevel;
		War war = wars.Find(w => !w.ended && account.alliance != null && w.sides.Contains(account.alliance));
		if (war == null || report.Length < 4 || !long.TryParse(report[1], out enemyAlliance) || !int.TryParse(report[2], out bullets) ||
			!int.TryParse(report[3], out hqLevel) || enemyAlliance == account.alliance.id || !war.sides.Any(a => a.id == enemyAlliance) || bullets <= 0)
		{
			return;
		}
		WarScore score = war.scores.Find(p => p.account == account && p.alliance == account.alliance);
		if (score == null)
		{
			score = new WarScore { account = account, alliance = account.alliance };
			war.scores.Add(score);
		}
		score.hqLevel = hqLevel;
		score.lastAttack = DateTime.UtcNow.Ticks;
		score.score += bullets;
		Log("war " + war.id + ": " + bullets + " bullets for " + account.Label + " (" + score.score + " in all)");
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
			TellNews(account, true);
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
			War asked = wars.Find(w => w.id == packet.orderNumber);
			Log("war info " + packet.orderNumber + " for " + account.Label + (asked == null ? ": no war known" : string.Empty));
			Reply(session, packet, new Packet { warInfo = asked != null ? Info(asked) : new GetWarInfo { warId = packet.orderNumber } });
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
				data.memberNames = shown.members.Select(m => m.name ?? string.Empty).ToArray();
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
		case "AnnouncementSeen":
			account.announcementSeen = announcementId;
			break;
		case "BattleEnd":
			ScoreWarBattle(account, (command.data ?? string.Empty).Split(','));
			break;
		case "GetJoinableAlliances":
			Write(session, new Packet { type = PacketType.AllianceList, allianceList = ListOf(alliances) });
			break;
		case "GetAllianceUsers":
			AllianceUsersUpdate7 users = new AllianceUsersUpdate7();
			if (own != null)
			{
				users.userIds = own.members.Select(m => m.userId).ToArray();
				users.names = own.members.Select(m => m.name ?? string.Empty).ToArray();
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
	/// 4 kick (id: the member; leaders only). A player whose alliance changed hears of it, the leader of its new count.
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
					PushAlliance(account);
				}
				PushAlliance(player);
			}
			break;
		case 4:
			if (leader && player != null && player != account && player.alliance == own)
			{
				Leave(player);
				PushAlliance(player);
				PushAlliance(account);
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
		War war = wars.Find(w => !w.ended && w.sides.Any(a => a.id == packet.allianceId));
		List<Account> candidates = accounts.Where(a => a != session.account && a.playerBase != null && a.user != null && (war != null ?
			a.alliance != null && a.alliance.id != packet.allianceId && war.sides.Contains(a.alliance) :
			packet.allianceId == 0 || a.alliance == null || a.alliance.id != packet.allianceId)).OrderBy(a => a.userId).ToList();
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
