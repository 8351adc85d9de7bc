using System;
using MyProtoBuffer;

/// <summary>
/// One entry of the chat screen's lists: who wrote it (player and alliance), the message and when it came.
/// </summary>
public class ChatMessageContents
{
	public long playerId;
	public long allianceId;
	public ChatMessage message;
	public DateTime timeStamp;
	public bool donateButtonDisabled;

	public ChatMessageContents(long playerId, long allianceId, ChatMessage message, DateTime timeStamp)
	{
		this.playerId = playerId;
		this.allianceId = allianceId;
		this.message = message;
		this.timeStamp = timeStamp;
	}
}
