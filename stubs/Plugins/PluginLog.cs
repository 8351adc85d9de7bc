// Record shared by the SDK stand-ins: each call an analytics, ads, age-gate, offers or pay SDK gets, one entry a call,
// also written to the game's log (standard error), one line each.
using System.Collections;
using System.Collections.Generic;

public static class PluginLog
{
	public static readonly List<string> entries = new List<string>();

	internal static void Add(string call, params object[] args)
	{
		List<string> parts = new List<string> { call };
		foreach (object arg in args)
		{
			if (arg is IDictionary dict)
			{
				List<string> pairs = new List<string>();
				foreach (DictionaryEntry entry in dict)
					pairs.Add(entry.Key + "=" + entry.Value);
				parts.Add("{" + string.Join(",", pairs) + "}");
			}
			else
				parts.Add("" + arg);
		}
		string line = string.Join(" ", parts);
		lock (entries)
			entries.Add(line);
		UnityEngine.Debug.Log(line.Replace('\n', ' '));
	}
}
