// Stands in for the channel's sign-in and billing SDK: signs in a local player; every payment answers unpaid; the version
// check answers from the GAME_LATEST_VERSION setting.
using System;
using System.Collections.Generic;

public static class PaySDK
{
	public const int MSG_ID_GetChannelID = 1;
	public const int MSG_ID_CheckVersion = 2;
	public const int MSG_ID_GetPackageName = 3;
	public const int MSG_ID_GetVer = 4;
	public const int MSG_ID_GetAccessID = 5;
	public const int MSG_ID_GetAccessToken = 6;
	public const int MSG_ID_Exchange = 7;

	/// <summary>
	/// The redeem reply the stand-in gives, as User.pauchaseRedeem parses it: an unknown item, so a failed redeem.
	/// </summary>
	public const string RedeemFailed = "Fail|0";

	// The game's version, as the SDK gives it.
	public const string Version = "1.0";

	public const int SpeedItemCount = 3;
	public const int MedalItemCount = 6;

	// An account id the SDK hands over once (-1: none).
	public static long userID = -1;
	public static long addtionalID = -1;
	public static bool bLogout;
	public static bool canGotoLoading;
	// The SDK is ready from the start, so the login button shows.
	public static bool canUcLogin = true;
	public static string redoomText = string.Empty;
	public static bool Show_onStart_BattleFail;
	public static int nBattleFailCount;

	// The game's handlers of the SDK's answers: a payment's failure (message, store error code) or success (the
	// purchase's data as JSON with its productId and orderId, and the store's signature),
	// and a redeem code's reply.
	public static Action<string, int> onPayFail;
	public static Action<string, string> onPaySuccess;
	public static Action<string> onExchange;

	/// <summary>
	/// Test-only: while true, Pay answers paid. Set only by a test's own code, never from a setting, file or command.
	/// </summary>
	public static bool testPurchasesSucceed;

	private static readonly string[] speedItems = { "BuildSpeedUp", "SteelSpeedUp", "GoldSpeedUp" };
	private static readonly Dictionary<string, double> prices = new Dictionary<string, double>
	{
		{ "Medal1", 6 }, { "Medal2", 30 }, { "Medal3", 68 }, { "Medal4", 128 }, { "Medal5", 328 }, { "Medal6", 648 },
		{ "BuildSpeedUp", 12 }, { "GoldSpeedUp", 12 }, { "SteelSpeedUp", 12 },
		{ "vip", 25 }, { "vipMedal", 30 }, { "RookieGift", 6 }, { "ChariotGift", 30 }
	};

	public static string sendMsgToSvr(int msgId, string data)
	{
		PluginLog.Add("PaySDK.sendMsgToSvr", msgId, data);
		switch (msgId)
		{
		case MSG_ID_GetChannelID:
			return "1000";
		case MSG_ID_CheckVersion:
			// The channel's latest version (GAME_LATEST_VERSION, "forced" after it for a forced update): another than
			// this game's asks for an update, "1" forced, "2" optional; no setting, no update.
			string[] latest = (Environment.GetEnvironmentVariable("GAME_LATEST_VERSION") ?? string.Empty).Split(' ');
			return latest[0].Length == 0 || latest[0] == Version ? "0" : latest.Length > 1 && latest[1] == "forced" ? "1" : "2";
		case MSG_ID_GetPackageName:
			return "local.game";
		case MSG_ID_GetVer:
			return Version;
		case MSG_ID_GetAccessID:
			return "0";
		case MSG_ID_Exchange:
			// No redeem service: every code is answered as a failed redeem.
			if (onExchange != null)
				onExchange(RedeemFailed);
			return RedeemFailed;
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Signs in a local player: the game sees canGotoLoading on its next poll, as after the SDK's callback.
	/// </summary>
	public static void UCLogin()
	{
		PluginLog.Add("PaySDK.UCLogin");
		canGotoLoading = true;
	}

	// The player is signed in, so the game sends its plain third-party login.
	public static bool showLogin()
	{
		return true;
	}

	// The SDK has no exit dialog of its own.
	public static bool showExit()
	{
		return false;
	}

	public static string getUcLoginSid()
	{
		return string.Empty;
	}

	// No account is known to the SDK.
	public static string getUserIDFromAutoThink()
	{
		return string.Empty;
	}

	public static void onEvent(string mainId, string subId, string param1, string param2, string param3)
	{
		PluginLog.Add("PaySDK.onEvent", mainId, subId, param1, param2, param3);
	}

	public static void resetPayCount()
	{
		PluginLog.Add("PaySDK.resetPayCount");
	}

	public static void UcLevelUp(string userId, string name, int level, int serverId, string serverName, DateTime created, bool online)
	{
		PluginLog.Add("PaySDK.UcLevelUp", userId, name, level, serverId, serverName, created, online);
	}

	public static string GetVipID()
	{
		return "vip";
	}

	public static string GetVip2ID()
	{
		return "vipMedal";
	}

	public static string GetRookieID()
	{
		return "RookieGift";
	}

	public static string GetChariotID()
	{
		return "ChariotGift";
	}

	public static string getSpeedItemID(int index)
	{
		return speedItems[index];
	}

	public static double getSpeedItemPrice(int index)
	{
		return GetProductPrice(speedItems[index]);
	}

	public static double GetProductPrice(string productId)
	{
		double price;
		return prices.TryGetValue(productId, out price) ? price : 0;
	}

	/// <summary>
	/// Answers unpaid, as a store purchase the player cancels (error code 1), unless a test set testPurchasesSucceed.
	/// </summary>
	public static void Pay(string item)
	{
		PluginLog.Add("PaySDK.Pay", item);
		if (testPurchasesSucceed)
		{
			if (onPaySuccess != null)
				onPaySuccess("{\"productId\":\"" + item + "\",\"orderId\":\"local." + PluginLog.entries.Count + "\"}", string.Empty);
		}
		else if (onPayFail != null)
			onPayFail("Not paid: " + item, 1);
	}
}
