// A stand-in for the game's server: a console program on loopback (port from GAME_SERVER_PORT, default 17420)
// that speaks NetClient's protocol (src/Net). It keeps, in memory, the accounts (by channel account or login
// name; new ids for new accounts), the users and bases the games send it (opaque bytes), the global and
// alliance chat, and answers sign-in, the player's and an enemy's data, war info and chat from what the games
// sent. It keeps no canned content, validates no purchase (there is no store to ask), and logs every request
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
	public UserInfo info;
	public byte[] user;
	public byte[] playerBase;
	public int lastOrder;
	public Session session;

	public string Label
	{
		get { return "user " + userId + (info != null && !string.IsNullOrEmpty(info.name) ? " (" + info.name + ")" : string.Empty); }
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

	static readonly object gate = new object();
	static readonly List<Account> accounts = new List<Account>();
	static readonly List<Session> sessions = new List<Session>();
	static readonly List<ChatMessage> globalChat = new List<ChatMessage>();
	static readonly Dictionary<long, List<AllianceChatMessageItem>> allianceChat = new Dictionary<long, List<AllianceChatMessageItem>>();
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
			Reply(session, packet, new Packet { info = GetInfo(account), user = account.user, playerBase = account.playerBase });
			break;
		case PacketType.EnemyData:
			Account enemy = FindEnemy(session, packet);
			Log("enemy for " + account.Label + ": " + (enemy != null ? enemy.Label : "none found"));
			Reply(session, packet, enemy == null ? new Packet() : new Packet { info = GetInfo(enemy), user = enemy.user, playerBase = enemy.playerBase });
			break;
		case PacketType.SaveState:
			account.info = packet.info ?? new UserInfo();
			account.info.userId = account.userId;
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
				if (command.name == "EnterName")
				{
					GetInfo(account).name = command.data;
				}
				account.lastOrder = command.orderNumber;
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
			ChatMessage allianceLine = Stamp(account, packet.chat);
			Log("alliance chat of " + account.Label + " in alliance " + allianceLine.allianceId + ": " + allianceLine.message);
			if (allianceLine.allianceId > 0)
			{
				if (!allianceChat.ContainsKey(allianceLine.allianceId))
				{
					allianceChat[allianceLine.allianceId] = new List<AllianceChatMessageItem>();
				}
				lastChatTicks = Math.Max(lastChatTicks + 1, DateTime.UtcNow.Ticks);
				allianceChat[allianceLine.allianceId].Add(new AllianceChatMessageItem { message = allianceLine, timeStamp = new DateTime(lastChatTicks, DateTimeKind.Utc) });
			}
			break;
		case PacketType.AllianceChatRequest:
			List<AllianceChatMessageItem> lines;
			Packet linesReply = new Packet();
			if (allianceChat.TryGetValue(packet.allianceId, out lines))
			{
				linesReply.allianceChat = lines.Where(l => l.timeStamp.Ticks > packet.serverTime).ToList();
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
			bool ok = receiver != null && GetInfo(receiver).allianceId != 0 && GetInfo(receiver).allianceId == GetInfo(account).allianceId;
			Log("donation of " + account.Label + " (slot " + donation.slot + ", unit " + donation.unitType + ") to user " + donation.receiverId + ": " + (ok ? "done" : "refused"));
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
		default:
			Log("unknown request " + packet.type + " of " + account.Label);
			Reply(session, packet, new Packet { error = "Unknown request." });
			break;
		}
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

	static UserInfo GetInfo(Account account)
	{
		if (account.info == null)
		{
			account.info = new UserInfo { userId = account.userId };
		}
		return account.info;
	}

	/// <summary>
	/// A chat line carries its sender's account id, whatever the game wrote there.
	/// </summary>
	static ChatMessage Stamp(Account account, ChatMessage chat)
	{
		chat.id = account.userId;
		return chat;
	}

	static Account FindEnemy(Session session, Packet packet)
	{
		if (packet.userId > 0)
		{
			return accounts.Find(a => a.userId == packet.userId && a.playerBase != null && a.user != null);
		}
		List<Account> candidates = accounts.Where(a => a != session.account && a.playerBase != null && a.user != null &&
			(packet.allianceId == 0 || GetInfo(a).allianceId != packet.allianceId)).OrderBy(a => a.userId).ToList();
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
