using System;
using System.Collections.Generic;
using ProtoBuf;

// The game's server messages (protobuf-net contracts), shared by the game and the server stand-in.
// They depend on no game class: users and bases travel as opaque bytes (see Packet).
namespace MyProtoBuffer
{
	/// <summary>
	/// A player as the server knows them: name and battle rank as the player's own game last reported them, the
	/// alliance (status 1 leader, 3 member) as the server keeps it.
	/// </summary>
	[ProtoContract]
	public class UserInfo
	{
		[ProtoMember(1)]
		public long userId;
		[ProtoMember(2)]
		public string name;
		[ProtoMember(3)]
		public long allianceId;
		[ProtoMember(4)]
		public string allianceName;
		[ProtoMember(5)]
		public bool isWarMaster;
		[ProtoMember(6)]
		public int battleRank;
		[ProtoMember(7)]
		public byte allianceStatus;
		[ProtoMember(8)]
		public short allianceBanner;
		[ProtoMember(9)]
		public short allianceFrame;
		[ProtoMember(10)]
		public int allianceMemberCount;
	}

	/// <summary>
	/// An alliance war: per alliance (same index) its id, name, score, banner and frame; lastAttacks
	/// "allianceId,ticks"; playerScores "userId,hqLevel,lastAttackTicks,score,name"; endTime in UTC ticks.
	/// </summary>
	[ProtoContract]
	public class GetWarInfo
	{
		[ProtoMember(1)]
		public int warId;
		[ProtoMember(2)]
		public int league;
		[ProtoMember(3)]
		public long[] allianceIds = new long[0];
		[ProtoMember(4)]
		public string[] allianceNames = new string[0];
		[ProtoMember(5)]
		public int[] allianceScores = new int[0];
		[ProtoMember(6)]
		public short[] allianceFlagBanners = new short[0];
		[ProtoMember(7)]
		public short[] allianceFlagFrames = new short[0];
		[ProtoMember(8)]
		public string[] lastAttacks = new string[0];
		[ProtoMember(9)]
		public string[] playerScores = new string[0];
		[ProtoMember(10)]
		public long endTime;
	}

	[ProtoContract]
	public class WarBattleArray
	{
	}

	public enum WarAttackResult
	{
		Undefined,
		Won,
		Lost
	}

	/// <summary>
	/// Alliances, one per index.
	/// </summary>
	[ProtoContract]
	public class AllianceListMessage
	{
		[ProtoMember(1)]
		public long[] allianceIds = new long[0];
		[ProtoMember(2)]
		public string[] allianceNames = new string[0];
		[ProtoMember(3)]
		public int[] memberCounts = new int[0];
		[ProtoMember(4)]
		public short[] banners = new short[0];
		[ProtoMember(5)]
		public short[] frames = new short[0];
	}

	/// <summary>
	/// The members of the player's alliance, one per index (status 1 leader, 3 member).
	/// </summary>
	[ProtoContract]
	public class AllianceUsersUpdate7
	{
		[ProtoMember(1)]
		public long[] userIds = new long[0];
		[ProtoMember(2)]
		public string[] names = new string[0];
		[ProtoMember(3)]
		public int[] battleRanks = new int[0];
		[ProtoMember(4)]
		public int[] statuses = new int[0];
	}

	/// <summary>
	/// One alliance with its members' names and battle ranks.
	/// </summary>
	[ProtoContract]
	public class GetAllianceData
	{
		[ProtoMember(1)]
		public long allianceId;
		[ProtoMember(2)]
		public string allianceName;
		[ProtoMember(3)]
		public int memberCount;
		[ProtoMember(4)]
		public short banner;
		[ProtoMember(5)]
		public short frame;
		[ProtoMember(6)]
		public string[] memberNames = new string[0];
		[ProtoMember(7)]
		public int[] memberRanks = new int[0];
	}

	/// <summary>
	/// A post on the alliance board; timeStamp in ticks.
	/// </summary>
	[ProtoContract]
	public class AllianceBoardMessageItem
	{
		[ProtoMember(1)]
		public string senderName;
		[ProtoMember(2)]
		public string message;
		[ProtoMember(3)]
		public long timeStamp;
	}

	[ProtoContract]
	public class FriendsData
	{
	}

	/// <summary>
	/// A line of a top list: a player (score: battle rank) or an alliance (score: its members' ranks).
	/// </summary>
	[ProtoContract]
	public class TopListItem
	{
		[ProtoMember(1)]
		public long id;
		[ProtoMember(2)]
		public string name;
		[ProtoMember(3)]
		public int score;
		[ProtoMember(4)]
		public string allianceName;
	}

	/// <summary>
	/// A unit donation: the donor's unit slot (1-based) and unit type go to the receiver, with the slot's amount and
	/// the donor's levels of the unit.
	/// </summary>
	[ProtoContract]
	public class DonateTroopsAction
	{
		[ProtoMember(1)]
		public int slot;
		[ProtoMember(2)]
		public int unitType;
		[ProtoMember(3)]
		public long donorId;
		[ProtoMember(4)]
		public long receiverId;
		[ProtoMember(5)]
		public byte amount;
		[ProtoMember(6)]
		public byte damageLevel;
		[ProtoMember(7)]
		public byte healthLevel;
		[ProtoMember(8)]
		public byte sizeLevel;
	}

	[ProtoContract]
	public class GeneratedDestroyablesMessage
	{
	}

	/// <summary>
	/// News: topics, texts and bonus texts (index 0 the latest) and the medals given for the latest.
	/// </summary>
	[ProtoContract]
	public class AnnouncementsMessage
	{
		[ProtoMember(1)]
		public string[] mainTopics = new string[0];
		[ProtoMember(2)]
		public string[] mainContents = new string[0];
		[ProtoMember(3)]
		public string[] secondaryContents = new string[0];
		[ProtoMember(4)]
		public int giftMedalsForLatest;
	}

	/// <summary>
	/// A chat line. specialMessageType: 0 text, 1 unit request, 2 join request, 3 donation info (message holds the
	/// donor's name), 4 board post.
	/// </summary>
	[ProtoContract]
	public class ChatMessage
	{
		[ProtoMember(1)]
		public string name;
		[ProtoMember(2)]
		public long id;
		[ProtoMember(3)]
		public string status;
		[ProtoMember(4)]
		public long allianceId;
		[ProtoMember(5)]
		public string message;
		[ProtoMember(6)]
		public int specialMessageType;

		public ChatMessage()
		{
		}

		public ChatMessage(string name, long id, string status, long allianceId, string message)
		{
			this.name = name;
			this.id = id;
			this.status = status;
			this.allianceId = allianceId;
			this.message = message;
		}
	}

	/// <summary>
	/// A store purchase sent for validation: the item, the store's purchase data (JSON with "orderId") and signature.
	/// </summary>
	[ProtoContract]
	public class InAppPurchaseAndroid
	{
		[ProtoMember(1)]
		public string itemID;
		[ProtoMember(2)]
		public string purchaseData;
		[ProtoMember(3)]
		public string signature;
		[ProtoMember(4)]
		public bool isSpecialOfferPurchase;
	}

	[ProtoContract]
	public class AllianceChatMessageItem
	{
		[ProtoMember(1)]
		public ChatMessage message;
		[ProtoMember(2)]
		public DateTime timeStamp;
	}
}
