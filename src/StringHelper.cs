using System;
using System.Text;

/// <summary>
/// Inline markers that stand for the resource icons in labels, number formatting with a space
/// between thousands, and the tip colouring.
/// </summary>
public static class StringHelper
{
	public const string coinsTag = "[coins]";
	public const string coinsTagGrey = "[coins-grey]";
	public const string steelTag = "[steel]";
	public const string allianceTag = "[alliance]";
	public const string allianceTagGrey = "[alliance-grey]";
	public const string medalsTag = "[medals]";
	public const string medalsTagGrey = "[medals-grey]";
	public const string rmb_yuanTag = "[yuan]";

	/// <summary>The icon marker of a resource type (coins for types without an icon).</summary>
	public static string GetResourceTagFromType(GameResource.ResourceType type)
	{
		switch (type)
		{
		case GameResource.ResourceType.Supplies:
			return steelTag;
		case GameResource.ResourceType.AllianceMoney:
			return allianceTag;
		case GameResource.ResourceType.Medals:
			return medalsTag;
		default:
			return coinsTag;
		}
	}

	/// <summary>The amount with a space between each group of three digits: 1234567 gives "1 234 567".</summary>
	public static string GetSpaceToResourceAmount(int amount)
	{
		return GetSpaceToResourceAmount(amount.ToString());
	}

	/// <summary>The digits of the text grouped by three with spaces, from the right; a leading sign stays.</summary>
	public static string GetSpaceToResourceAmount(string amount)
	{
		if (string.IsNullOrEmpty(amount))
		{
			return amount;
		}
		int start = amount[0] == '-' || amount[0] == '+' ? 1 : 0;
		StringBuilder result = new StringBuilder(amount.Substring(0, start));
		int digits = amount.Length - start;
		for (int i = 0; i < digits; i++)
		{
			if (i > 0 && (digits - i) % 3 == 0)
			{
				result.Append(' ');
			}
			result.Append(amount[start + i]);
		}
		return result.ToString();
	}

	/// <summary>
	/// Colours a tutorial text or loading tip: the text starts in the basic colour, "[" switches to
	/// the highlight colour and "]" back to the basic one, e.g. "Build a [Gold Mine]!".
	/// </summary>
	public static string TutorialAndLoadingTipColorReplace(string text, string basicColor, string highlightColor)
	{
		StringBuilder result = new StringBuilder(basicColor);
		foreach (char c in text)
		{
			if (c == '[')
			{
				result.Append(highlightColor);
			}
			else if (c == ']')
			{
				result.Append(basicColor);
			}
			else
			{
				result.Append(c);
			}
		}
		return result.ToString();
	}
}
