/*
 * Handles in-app purchases through static fields shared with the UI and network code. A Purchase*
 * method stores the product in ourPurchase and raises request flags. StartPurchaseFromShopSubMenu
 * then hands that product to PaySDK.Pay, and PurchaseAwaitingConfirmation forwards the purchase
 * data and signature to the game server. The server's verdict arrives in
 * OurServerValidationSuccess or OurServerValidationFailed, and success starts a 300 ms timer whose
 * handler credits the purchase. The shouldWe* flags raised here are never cleared in this class.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using Prime31;

public static class IAPAgent {
	private static string ourPurchase;
	private static string ourPurchaseID;
	private static Timer iapPauchaseTimer;
	private static Dictionary<string, int> hx;
	private static bool isInited = false;

	// this boolean variable indicates if any purchase is being done at the moment!
	// Do not start another purchase, if we are already starting one.
	public static bool isPurchaseHappening = false;
	public static bool shouldWeShowPurchaseSuccessDialog = false;
	public static bool shouldWeShowValidationServerUnavailable = false;
	public static bool shouldWeShowIapValidationFailed = false;
	public static bool shouldWeUpdateSpeedUp = false;
	public static bool shouldWeUpdateVip = false;
	public static bool isPurchaseSuc = false;
	private static Dictionary<string, string> purchasesInOurServerValidation = new Dictionary<string, string>();

	public static bool shouldWeStartPurchase = false;

	public static bool shouldWeStartConsume = false;
	/// <summary>
	/// Set only when the server rejects a purchase, not when the verification service is
	/// unreachable, so it records which product should be consumed.
	/// </summary>
	private static string skuForConsume = String.Empty;
	
	// this flag value is sent to the server together with the purchase
	public static bool isSpecialOfferPurchase = false;
	
	public static void InitIfNeeded()
	{
		if (!isInited) 
		{
			isInited = true;
		}
	}
	
	//============================ Confirmations=================================
	
	
	public static bool CanPurchasesBeDone()
	{
		if(!isInited)
		{
			Debug.Log("IAP/IAB AGENT not inited yet!");
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// The "F2" format gives two decimals, so a price of 5 becomes "5.00"; the decimal separator
	/// follows the current culture.
	/// </summary>
	public static string GetFormattedPrice(string productIdentifier)
	{
		return "" + PaySDK.GetProductPrice (productIdentifier).ToString ("F2");
	}
	//=============================== Ostot ================================
	
	public static void PuchaseMedals(int packageId)
	{
		// packageId is 1-based: package 1 buys iapProducts[0], so 0 is out of range.
		Purchase(GVar.Instance.iapProducts[packageId-1]);
	}
	
	public static void PuchaseSpeedUp(int index) 
	{
		string item;
		
		item = PaySDK.getSpeedItemID(index);
		
		Purchase(item);
	}
	
	public static void PurchaseVip() 
	{
		Purchase(PaySDK.GetVipID());
	}
	
	public static void PurchaseVip2() 
	{
		Purchase(PaySDK.GetVip2ID());
	}
	
	public static void PurchaseRookie() 
	{
		Purchase(PaySDK.GetRookieID());
	}
	
	public static void PurchaseChariot() 
	{
		Purchase(PaySDK.GetChariotID());
	}
	
	public static bool IsPurchaseHappening()
	{
		return isPurchaseHappening;
	}
	
	/// <summary>
	/// Records the product and raises flags; the payment itself starts in
	/// StartPurchaseFromShopSubMenu. isPurchaseSuc is reset so that a stale success cannot complete
	/// this purchase early, and the offer flag is cleared so that an earlier offer never carries
	/// over.
	/// </summary>
	private static void Purchase(string item)
	{
	    isPurchaseSuc = false;
		isPurchaseHappening = true;
		shouldWeStartPurchase = true;
		ourPurchase = item;
		NetClient.waitingForInAppPurchase = true;
		isSpecialOfferPurchase = false; 
		if(GVar.Instance.user.IsOneTimeOfferOn(GVar.Instance.timestamp))
		{
            Debug.Log("Trying special offer");
            isSpecialOfferPurchase = true;
		}
	}
	private static void OnTimedPauchaseEvent(System.Object source,ElapsedEventArgs e)
	{
		// The timer ticks every 300 ms but does nothing until isPurchaseSuc is set.
		// OurServerValidationSuccess sets the flag before it enables the timer, so the first tick
		// normally credits the purchase and then disables and closes the timer.
		if (isPurchaseSuc)
		{
			isPurchaseSuc = false;
			isPurchaseHappening = false;
			iapPauchaseTimer.Enabled = false;
			GVar.Instance.user.skipAfterBattleAds = 1;
			// ourPurchase and isSpecialOfferPurchase hold the values that
			// OurServerValidationSuccess took from the validated result, not the values from the
			// original request.
			GVar.Instance.AddMedalsToPlayer(ourPurchase, isSpecialOfferPurchase);
			ControllerHelper.inGameGUIController.EventMenu.PurchaseSuccessCall();
			ResetNetclientWaiting();
			iapPauchaseTimer.Close();
		}
	}
	
	public static void StartPurchaseAfterServerOk()
	{
		shouldWeStartPurchase = true;
	}

	public static void StartPurchaseFromShopSubMenu()
	{
        PaySDK.Pay(ourPurchase);
	}
	
	public static void DontStartPurchaseAfterServerFail()
	{
		isPurchaseHappening = false;
		shouldWeShowValidationServerUnavailable = true;
		Debug.Log("IAB verification server is down!");
		ResetNetclientWaiting();
	}
	
	//======================================== Event Handling ========================================
	
	public static void PurchaseAwaitingConfirmation(string purchaseData, string signature)
	{
		Dictionary<string, object> dict = purchaseData.dictionaryFromJson();
		
		// The Dictionary indexer throws KeyNotFoundException if the purchase JSON has no productId
		// entry.
		NetClient.SendGooglePlayIABPurchase(dict["productId"].ToString(), purchaseData, signature, isSpecialOfferPurchase);
	}
	
	public static void OurServerValidationSuccess(InAppPurchaseAndroid iap)
	{
		isPurchaseSuc = true;
		shouldWeStartConsume = true;
		Hashtable jsonHash = JsonParser.jsonDecode(iap.purchaseData) as Hashtable;
		// The orderId from the receipt is kept for the charge report in
		// DoAndroidReportsAfterPurchase.
		ourPurchaseID = (string)jsonHash["orderId"];
		ourPurchase = iap.itemID;
		isSpecialOfferPurchase = iap.isSpecialOfferPurchase; 
		Debug.Log("-----------1----------------->___" + ourPurchaseID);
		iapPauchaseTimer = new Timer(300);
		iapPauchaseTimer.Elapsed += new ElapsedEventHandler(OnTimedPauchaseEvent);
		iapPauchaseTimer.Enabled = true;
	}
	
	public static void OurServerValidationFailed(string skuIdentifier, bool didIAPserverFail)
	{
		// An unreachable verification service only shows a dialog, while a rejected purchase also
		// queues its SKU for consumption.
		if(didIAPserverFail)
		{
			Debug.Log("SERVER could not connect to Google Play IAB verification system!");
			shouldWeShowValidationServerUnavailable = true;
		}
		else
		{
			Debug.Log("Verification FAILED for " + skuIdentifier);
			skuForConsume = skuIdentifier;
			shouldWeStartConsume = true;
			shouldWeShowIapValidationFailed = true;	
		}
		isPurchaseHappening = false;
		ResetNetclientWaiting();
	}
	
	public static void StartConsume() 
	{
	}
	
	public static void PurchaseFail(string errorMessage, int errorCode)
	{
		// Error code 7 returns before any state is touched, so isPurchaseHappening stays true and
		// NetClient keeps waiting for the purchase.
		if(errorCode == 7) 
	    {
			return;
		}
		
		isPurchaseHappening = false;

		Debug.Log("Purchase failed because: " + errorMessage);
		ResetNetclientWaiting();
	}
	
	public static void ResetNetclientWaiting() 
	{
		// Called when a purchase attempt ends: after crediting, when the server is down, when
		// validation fails, and on a purchase error other than code 7.
		NetClient.lastSyncTime = DateTime.UtcNow;
		NetClient.waitingForInAppPurchase = false;
		ControllerHelper.resourceGUI.ResetPauseTime();
	}
	
	public static void DoAndroidReportsAfterPurchase() 
	{
		TDGAVirtualCurrency.OnChargeSuccess(ourPurchaseID);
		
		switch (ourPurchase)
		{
		case "Medal1":
		case "Medal2":
		case "Medal3":
		case "Medal4":
		case "Medal5":
			bool isSpecialOffer = isSpecialOfferPurchase;
			int specialOfferMultiplier = 1;
			// Medal amounts double only for a special offer the user has not already used. For
			// example, a bundle worth 100 medals gives multiplier 2 and a GameResource built with
			// 200.
			if(isSpecialOffer && !GVar.Instance.user.alreadyUsedSpecialOffer) 
			{
				specialOfferMultiplier = 2;
			}
			GameResource theGameResource = new GameResource(GVar.Instance.GetMedalsAmountWithIapBundleId(ourPurchase) * specialOfferMultiplier, GameResource.ResourceType.Medals);
			Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_Pay, "" + specialOfferMultiplier + "|" + GameResource.ResourceType.Medals.ToString() + "|" + theGameResource.amount);
			break;
		case "BuildSpeedUp":
			Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_Pay, "" + ourPurchase);
			break;
		case "GoldSpeedUp":
			Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_Pay, "" + ourPurchase);
			break;
		case "SteelSpeedUp":
			Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_Pay, "" + ourPurchase);
			break;
		case "vip":
			Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_Pay, "" + ourPurchase);
			break;
		case "vipMedal":
			Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_Pay, "" + ourPurchase);
			break;
		// Any other product ID sends no statistics event, so the charge report above is the only
		// report made.
		default:
			break;
		}
		
	}
}
