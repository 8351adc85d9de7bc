// Stands in for the Flurry analytics SDK: records what it is given, nothing else.
using System.Collections.Generic;

public static class FlurryAgent
{
	public static void LogEvent(string eventName)
	{
		PluginLog.Add("FlurryAgent.LogEvent", eventName);
	}

	public static void LogEventWithParameters(string eventName, Dictionary<string, string> parameters)
	{
		PluginLog.Add("FlurryAgent.LogEventWithParameters", eventName, parameters);
	}
}
