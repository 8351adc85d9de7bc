using System;

/// <summary>
/// The checks a global chat message must pass before it is sent: some text besides spaces, at most
/// maxMessageLength characters, no web address, and not the same as the message sent just before.
/// </summary>
public static class ChatStringCheck
{
	public const int maxMessageLength = 200;

	private static string lastAcceptedMessage = string.Empty;

	public static bool CheckMsg(string message)
	{
		if (message == null)
		{
			return false;
		}
		string text = message.Trim();
		if (text.Length == 0 || text.Length > maxMessageLength)
		{
			return false;
		}
		string lower = text.ToLowerInvariant();
		if (lower.Contains("http://") || lower.Contains("https://") || lower.Contains("www."))
		{
			return false;
		}
		if (string.Equals(lower, lastAcceptedMessage, StringComparison.Ordinal))
		{
			return false;
		}
		lastAcceptedMessage = lower;
		return true;
	}
}
