using System;
using UnityEngine;

/// <summary>
/// The limited gift packs sold for real money: the rookie gift and the vehicle gift. A purchase
/// goes through the store; once it is granted the screen closes, so the popup about the gift
/// shows over the base.
/// </summary>
public class EventSubMenu : ScreenSubMenu
{
	/// <summary>
	/// Set from the store's timer thread, acted on in the next refresh.
	/// </summary>
	private volatile bool purchaseSucceeded;

	public override void Init()
	{
		base.Init();
		Wire("Button - Rookie", "EventRookieButtonClicked");
		Wire("Button - Chariot", "EventChariotButtonClicked");
		Wire("Button - Close", "EventCloseButtonClicked");
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Label - Title", TextManager.GetText("EVENT_TITLE").ToUpper());
		SetText("Label - Rookie", TextManager.GetText("ROOKIE_GIFT_DESCRIPTION"));
		SetText("Label - Chariot", TextManager.GetText("CHARIOT_GIFT_DESCRIPTION"));
	}

	protected override void PopulateSubMenu()
	{
		purchaseSucceeded = false;
		SetText("Button - Rookie/Label", string.Format(TextManager.GetText("VIP_BTN_BUY"), IAPAgent.GetFormattedPrice(PaySDK.GetRookieID())));
		SetText("Button - Chariot/Label", string.Format(TextManager.GetText("VIP_BTN_BUY"), IAPAgent.GetFormattedPrice(PaySDK.GetChariotID())));
	}

	/// <summary>
	/// Called by IAPAgent when a purchase was granted (not on the main thread).
	/// </summary>
	public void PurchaseSuccessCall()
	{
		purchaseSucceeded = true;
	}

	protected override void RefreshWhileShown()
	{
		if (purchaseSucceeded && parentScript.GetCurrentState() == InGameGUIController.InGameGUIState.EventMenu)
		{
			purchaseSucceeded = false;
			CloseScreen(false);
		}
	}

	public void EventRookieButtonClicked()
	{
		if (IsGoodClick() && IAPAgent.CanPurchasesBeDone() && !IAPAgent.IsPurchaseHappening())
		{
			IAPAgent.PurchaseRookie();
		}
	}

	public void EventChariotButtonClicked()
	{
		if (IsGoodClick() && IAPAgent.CanPurchasesBeDone() && !IAPAgent.IsPurchaseHappening())
		{
			IAPAgent.PurchaseChariot();
		}
	}

	public void EventCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			CloseScreen(false);
		}
	}
}
