using System;
using System.Collections.Generic;

/// <summary>
/// The game's time formats: "1d 2h 3m" with the localized unit abbreviations (at most the given
/// number of the largest non-zero units), and "mm:ss" / "h:mm:ss" for running clocks.
/// </summary>
public static class TimerHandler
{
	/// <summary>What a building's timer counts down.</summary>
	public enum TimerMode
	{
		Build,
		Upgrade
	}

	public static string GetStringFromTimeSpan(TimeSpan timeSpan)
	{
		return GetStringFromTimeSpan(timeSpan, 2);
	}

	/// <summary>
	/// The time in units of days, hours, minutes and seconds, e.g. "1d 2h" for two parts; only the
	/// largest parts shown, from the first non-zero unit. Negative spans count as zero ("0s").
	/// </summary>
	public static string GetStringFromTimeSpan(TimeSpan timeSpan, int parts)
	{
		if (timeSpan < TimeSpan.Zero)
		{
			timeSpan = TimeSpan.Zero;
		}
		int[] values = { (int)timeSpan.TotalDays, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds };
		string[] units = { TextManager.GetText("DAY_ABBREVIATION"), TextManager.GetText("HOUR_ABBREVIATION"), TextManager.GetText("MINUTE_ABBREVIATION"), TextManager.GetText("SECOND_ABBREVIATION") };
		List<string> shown = new List<string>();
		for (int i = 0; i < values.Length && shown.Count < Math.Max(parts, 1); i++)
		{
			if (values[i] > 0 || shown.Count > 0)
			{
				shown.Add(values[i] + units[i]);
			}
		}
		// Trailing zero units say nothing ("1d 0h" is "1d").
		while (shown.Count > 1 && shown[shown.Count - 1].StartsWith("0"))
		{
			shown.RemoveAt(shown.Count - 1);
		}
		if (shown.Count == 0)
		{
			return "0" + units[3];
		}
		return string.Join(" ", shown);
	}

	public static string GetStringFromSecondsInt(int seconds, int parts)
	{
		return GetStringFromTimeSpan(TimeSpan.FromSeconds(seconds), parts);
	}

	/// <summary>"mm:ss", or "h:mm:ss" from one hour on; negative spans count as zero.</summary>
	public static string GetStringWithColonSeparationFromTimeSpan(TimeSpan timeSpan)
	{
		if (timeSpan < TimeSpan.Zero)
		{
			timeSpan = TimeSpan.Zero;
		}
		int hours = (int)timeSpan.TotalHours;
		if (hours > 0)
		{
			return hours + ":" + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
		}
		return timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
	}
}
