using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

// The wire protocol between NetClient and the server: one Packet per message, each written with a
// Fixed32 length prefix. A request carries a seq number > 0 and its reply the same seq; a push
// (chat from another player) has seq 0.
namespace MyProtoBuffer
{
	public enum PacketType
	{
		None,
		/// <summary>Channel sign-in (login scene). loginName: the channel's account key, empty when none. Reply: ids of that account (0 when none), serverTime.</summary>
		SignIn,
		/// <summary>Game sign-in. userId/additionalId, loginName (optional account name), newUser, resume (after a reconnect). Reply: ids, serverTime, recent global chat.</summary>
		Login,
		/// <summary>The player's own data. Reply: info, user, playerBase (empty for a new account), serverTime.</summary>
		PlayerData,
		/// <summary>An enemy to attack or visit: userId (0 any, except allianceId's members; one of the other side in a war of allianceId). Reply: info, user, playerBase (empty: none found), serverTime.</summary>
		EnemyData,
		/// <summary>The player's info, user and base for the server to keep. Reply: serverTime.</summary>
		SaveState,
		/// <summary>Numbered commands. Reply (Ack): orderNumber, the last command taken.</summary>
		Commands,
		Ack,
		/// <summary>A global chat line (chat). The server pushes it to every signed-in game.</summary>
		Chat,
		/// <summary>An alliance chat line (chat, for chat.allianceId). No reply.</summary>
		AllianceChat,
		/// <summary>Alliance allianceId's lines newer than serverTime. Reply: allianceChat.</summary>
		AllianceChatRequest,
		/// <summary>War orderNumber's info. Reply: warInfo.</summary>
		WarInfo,
		/// <summary>A unit donation. Reply: donation, ok. The receiver gets it pushed (at its next sign-in when away).</summary>
		DonateTroops,
		/// <summary>A store purchase to validate. Reply: purchase, ok.</summary>
		Purchase,
		/// <summary>After an attack: the defender (userId) with its user and base as the battle left them. No reply.</summary>
		BattleEnd,
		/// <summary>Found an alliance: text (name), banner, frame. Reply: AllianceChanged.</summary>
		CreateAlliance,
		/// <summary>A post on the player's alliance board: text. Reply: AllianceBoard.</summary>
		BoardMessage,
		/// <summary>Alliances whose name holds text. Reply: AllianceSearch (allianceList).</summary>
		AllianceSearch,
		/// <summary>Alliance allianceId's data. Reply: allianceData.</summary>
		AllianceData,
		/// <summary>Answers to the commands GetJoinableAlliances (allianceList), GetAllianceUsers (allianceUsers),
		/// GetAllianceBoard (board), GetPlayersTopList / GetAlliancesTopList (topList, ok: players; orderNumber: the
		/// player's position).</summary>
		AllianceList,
		AllianceUsers,
		AllianceBoard,
		TopList,
		/// <summary>The player's alliance as the server keeps it (info); pushed when it changed.</summary>
		AllianceChanged,
		/// <summary>The latest announcement (announcements), pushed while the player has not sent AnnouncementSeen for it.</summary>
		Announcement,
		/// <summary>A war of the player's alliance started (warInfo) or ended (warInfo, the final scores); pushed once each.</summary>
		WarStarted,
		WarEnded
	}

	[ProtoContract]
	public class Packet
	{
		[ProtoMember(1)]
		public PacketType type;
		[ProtoMember(2)]
		public int seq;
		/// <summary>A request the server could not serve.</summary>
		[ProtoMember(3)]
		public string error;
		[ProtoMember(4)]
		public long userId;
		[ProtoMember(5)]
		public long additionalId;
		[ProtoMember(6)]
		public string loginName;
		[ProtoMember(7)]
		public bool newUser;
		[ProtoMember(8)]
		public bool resume;
		/// <summary>UTC ticks.</summary>
		[ProtoMember(9)]
		public long serverTime;
		[ProtoMember(10)]
		public UserInfo info;
		/// <summary>A User, serialized by the game (opaque to the server).</summary>
		[ProtoMember(11)]
		public byte[] user;
		/// <summary>A Base, serialized by the game (opaque to the server).</summary>
		[ProtoMember(12)]
		public byte[] playerBase;
		[ProtoMember(13)]
		public List<GameCommand> commands = new List<GameCommand>();
		[ProtoMember(14)]
		public int orderNumber;
		[ProtoMember(15)]
		public ChatMessage chat;
		[ProtoMember(16)]
		public List<ChatMessage> chatHistory = new List<ChatMessage>();
		[ProtoMember(17)]
		public List<AllianceChatMessageItem> allianceChat = new List<AllianceChatMessageItem>();
		[ProtoMember(18)]
		public long allianceId;
		[ProtoMember(19)]
		public GetWarInfo warInfo;
		[ProtoMember(20)]
		public DonateTroopsAction donation;
		[ProtoMember(21)]
		public InAppPurchaseAndroid purchase;
		[ProtoMember(22)]
		public bool ok;
		[ProtoMember(23)]
		public string text;
		[ProtoMember(24)]
		public short banner;
		[ProtoMember(25)]
		public short frame;
		[ProtoMember(26)]
		public AllianceListMessage allianceList;
		[ProtoMember(27)]
		public AllianceUsersUpdate7 allianceUsers;
		[ProtoMember(28)]
		public List<AllianceBoardMessageItem> board = new List<AllianceBoardMessageItem>();
		[ProtoMember(29)]
		public GetAllianceData allianceData;
		[ProtoMember(30)]
		public List<TopListItem> topList = new List<TopListItem>();
		[ProtoMember(31)]
		public AnnouncementsMessage announcements;

		public void WriteTo(Stream stream)
		{
			Serializer.SerializeWithLengthPrefix(stream, this, PrefixStyle.Fixed32);
		}

		/// <summary>
		/// Reads one packet; null at the end of the stream.
		/// </summary>
		public static Packet ReadFrom(Stream stream)
		{
			return Serializer.DeserializeWithLengthPrefix<Packet>(stream, PrefixStyle.Fixed32);
		}
	}

	/// <summary>
	/// One queued game command: its order number, name and data ("a,b,c").
	/// </summary>
	[ProtoContract]
	public class GameCommand
	{
		[ProtoMember(1)]
		public int orderNumber;
		[ProtoMember(2)]
		public string name;
		[ProtoMember(3)]
		public string data;
	}
}
