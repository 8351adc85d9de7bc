// Stands in for the Nanigans ad-tracking SDK: records what it is given, nothing else.
public static class Nanigans
{
	public static void PostData(string type, string name, string extra)
	{
		PluginLog.Add("Nanigans.PostData", type, name, extra);
	}
}
