// Stands in for the TalkingData game analytics SDK: records what it is given, nothing else.
using System.Collections.Generic;

public static class TalkingDataGA
{
	public static void OnEvent(string eventId, Dictionary<string, object> parameters)
	{
		// Nothing leaves the process here; the real SDK sends events to its analytics service.
		PluginLog.Add("TalkingDataGA.OnEvent", eventId, parameters);
	}

	public static void OnEnd()
	{
		PluginLog.Add("TalkingDataGA.OnEnd");
	}
}

public class TDGAAccount
{
	public static TDGAAccount SetAccount(string accountId)
	{
		PluginLog.Add("TDGAAccount.SetAccount", accountId);
		return new TDGAAccount();
	}

	public void SetAccountName(string accountName)
	{
		PluginLog.Add("TDGAAccount.SetAccountName", accountName);
	}
}

public static class TDGAItem
{
	public static void OnPurchase(string item, int number, double price)
	{
		PluginLog.Add("TDGAItem.OnPurchase", item, number, price);
	}

	public static void OnUse(string item, int number)
	{
		PluginLog.Add("TDGAItem.OnUse", item, number);
	}
}

public static class TDGAMission
{
	public static void OnBegin(string missionId)
	{
		PluginLog.Add("TDGAMission.OnBegin", missionId);
	}

	public static void OnCompleted(string missionId)
	{
		PluginLog.Add("TDGAMission.OnCompleted", missionId);
	}

	public static void OnFailed(string missionId, string cause)
	{
		PluginLog.Add("TDGAMission.OnFailed", missionId, cause);
	}
}

public static class TDGAVirtualCurrency
{
	public static void OnReward(double amount, string reason)
	{
		PluginLog.Add("TDGAVirtualCurrency.OnReward", amount, reason);
	}

	public static void OnChargeSuccess(string orderId)
	{
		PluginLog.Add("TDGAVirtualCurrency.OnChargeSuccess", orderId);
	}
}
