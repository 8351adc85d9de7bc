using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Masks rude words in chat messages and refuses player names that hold one. The word list is the
/// Profanity table (column "word"), read once through the game's CSV loader.
/// </summary>
public static class ProfanityFilter
{
	private static List<string> words;

	private static List<string> Words
	{
		get
		{
			if (words == null)
			{
				words = new List<string>();
				foreach (CSVArrayElement row in CSVReader.Load(CSVType.Profanity))
				{
					string word = row.GetWithId("word").Trim().ToLowerInvariant();
					if (word.Length > 0)
					{
						words.Add(word);
					}
				}
			}
			return words;
		}
	}

	/// <summary>The text with each listed word (whole word, any case) replaced by as many '*'.</summary>
	public static string FilterString(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		StringBuilder result = new StringBuilder(text);
		string lower = text.ToLowerInvariant();
		foreach (string word in Words)
		{
			int index = lower.IndexOf(word, StringComparison.Ordinal);
			while (index >= 0)
			{
				int end = index + word.Length;
				bool wholeWord = (index == 0 || !char.IsLetterOrDigit(lower[index - 1])) && (end == lower.Length || !char.IsLetterOrDigit(lower[end]));
				if (wholeWord)
				{
					for (int i = index; i < end; i++)
					{
						result[i] = '*';
					}
				}
				index = lower.IndexOf(word, index + 1, StringComparison.Ordinal);
			}
		}
		return result.ToString();
	}

	/// <summary>
	/// Whether a player name may be used: it holds no listed word (also inside other letters) and no
	/// '[' or ']', which the labels would read as colour codes.
	/// </summary>
	public static bool IsStringValid(string text)
	{
		if (text == null || text.IndexOf('[') >= 0 || text.IndexOf(']') >= 0)
		{
			return false;
		}
		string lower = text.ToLowerInvariant();
		foreach (string word in Words)
		{
			if (lower.Contains(word))
			{
				return false;
			}
		}
		return true;
	}
}
