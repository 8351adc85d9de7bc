/*
 * Shows the time left on the one-time offer and sends the player to the shop's treasure. Every
 * refresh checks the offer again, and once it has ended the screen closes itself.
 */
using System;
using UnityEngine;

/// <summary>
/// The one-time special offer: double medals in the shop's treasure until the offer ends.
/// </summary>
public class DiscountSubmenu : ScreenSubMenu
{
	public override void Init()
	{
		base.Init();
		Wire("Button - Shop", "DiscountShopButtonClicked");
		Wire("Button - Close", "DiscountCloseButtonClicked");
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Label - Title", TextManager.GetText("SHOP_OFFER").ToUpper());
		SetText("Label - Offer", TextManager.GetText("SPECIAL_OFFER_DOUBLE_VALUE"));
		SetText("Button - Shop/Label", TextManager.GetText("BUTTON_GO"));
	}

	protected override void PopulateSubMenu()
	{
		RefreshWhileShown();
	}

	/// <summary>
	/// The time left; an offer that ended closes the screen.
	/// </summary>
	protected override void RefreshWhileShown()
	{
		User user = GVar.Instance.user;
		if (!user.IsOneTimeOfferOn(GVar.Instance.timestamp))
		{
			// Closes only while this screen is the current state, so an ended offer never closes
			// some other screen.
			if (parentScript.GetCurrentState() == InGameGUIController.InGameGUIState.DiscountInfo)
			{
				CloseScreen(false);
			}
			return;
		}
		SetText("Label - Ends", string.Format(TextManager.GetText("SPECIAL_OFFER_ENDS"), TimerHandler.GetStringFromTimeSpan(user.GetOneTimeOfferEndTime() - GVar.Instance.timestamp, 2)));
	}

	public void DiscountShopButtonClicked()
	{
		if (IsGoodClick())
		{
			parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Shop);
			// The shop is opened first and then switched to the treasure category.
			parentScript.shopSubMenu.SwapToCategory(ShopSubMenu.ShopCategories.Treasure);
		}
	}

	public void DiscountCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			CloseScreen(false);
		}
	}
}
