using System;
using ProtoBuf;

namespace MyProtoBuffer
{
	[ProtoContract]
	public class UserInfo
	{
	}

	[ProtoContract]
	public class GetWarInfo
	{
	}

	[ProtoContract]
	public class WarBattleArray
	{
	}

	[ProtoContract]
	public class WarAttackResult
	{
	}

	[ProtoContract]
	public class AllianceListMessage
	{
	}

	[ProtoContract]
	public class AllianceUsersUpdate7
	{
	}

	[ProtoContract]
	public class GetAllianceData
	{
	}

	[ProtoContract]
	public class AllianceBoardMessageItem
	{
	}

	[ProtoContract]
	public class FriendsData
	{
	}

	[ProtoContract]
	public class TopListItem
	{
	}

	[ProtoContract]
	public class DonateTroopsAction
	{
	}

	[ProtoContract]
	public class GeneratedDestroyablesMessage
	{
	}

	[ProtoContract]
	public class AnnouncementsMessage
	{
	}

	[ProtoContract]
	public class ChatMessage
	{
	}

	[ProtoContract]
	public class InAppPurchaseAndroid
	{
	}

	[ProtoContract]
	public class AllianceChatMessageItem
	{
	}
}
