/*
 * Runs the in-game shop panel. It has a category chooser grid and, for the chosen category, a
 * scroll list of cards cloned from a template item: buildings, speed-up and shield items, or
 * treasure offers paid with medals or real-money purchases. Start picks a tablet layout (two cards
 * per grid row, Top and Bot halves) or a phone layout (one card per entry), then finds the
 * templates. Init builds the category grid, which must exist before PopulateSubMenu edits the
 * treasure tile. SwapToCategory fills a list through FillOutCategoryMenu and ReturnToCategories
 * destroys it. Button handlers parse a number out of object names such as "Buy 12" to decide what
 * was pressed, and Update polls IAPAgent's static flags every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class ShopSubMenu : SubMenuBase
{
	public UILabel shopTopic;
	public GameObject tabletCategoriesScroll;
	/// <summary>
	/// Only one of tabletShopScroll and phoneShopScroll survives Start; the other is destroyed
	/// there, so code that runs later must go through ourShopScroll instead of these two fields.
	/// </summary>
	public GameObject tabletShopScroll;
	public GameObject phoneShopScroll;
	public UILabel coinLabelShop;
	public Transform coinSliderShopParent;
	public UILabel supplyLabelShop;
	public Transform supplySliderShopParent;
	public UILabel allianceMoneyLabelShop;
	public Transform allianceMoneySliderShopParent;
	public UILabel medalLabel;
	public UIButton backButton;
	public GameObject warRoomLeftBg;
	public GameObject warRoomRightBg;
	public UIDragScrollView scrollerTarget;
	public GameObject iapVeilParentPanel;

	/// <summary>
	/// HQ acts as the "nothing selected" value: SetupBuildingToMapAndShowOkCancelIfPossible returns
	/// at once while it is still HQ, so HQ itself can never be placed from this shop.
	/// </summary>
	private Base.BuildingType selectedShopBuildingType = Base.BuildingType.HQ;
	/// <summary>
	/// Building lists per category, in display order. Card names ("Shop 01", "Shop 02"…) follow
	/// this order, and the phone scroll helpers find cards by those names. RemoveBuildingsFromLists
	/// may shorten these arrays during Start, which shifts every later card's name.
	/// </summary>
	public Base.BuildingType[] armyBuildings = { Base.BuildingType.Barracks, Base.BuildingType.TechnologyCenter, Base.BuildingType.VehicleFactory, Base.BuildingType.Hangar, Base.BuildingType.EliteBarracks, Base.BuildingType.ResearchCenter };
	public Base.BuildingType[] resourceBuildings = { Base.BuildingType.OilWell, Base.BuildingType.SupplyFactory, Base.BuildingType.SupplyDepot, Base.BuildingType.Vault, Base.BuildingType.ConstructionYard, Base.BuildingType.ConstructionYard_VIP };
	public Base.BuildingType[] defenceBuildings = { Base.BuildingType.SniperTower, Base.BuildingType.Bunker, Base.BuildingType.ATGun, Base.BuildingType.Reserve, Base.BuildingType.APMine, Base.BuildingType.ATMine, Base.BuildingType.Mortar, Base.BuildingType.AABattery, Base.BuildingType.AAMine, Base.BuildingType.Turret, Base.BuildingType.EMPMine, Base.BuildingType.Tesla };
	private Base.BuildingType[] decorationBuildings = { Base.BuildingType.DecorationWindbag, Base.BuildingType.DecorationChickenFlag, Base.BuildingType.DecorationBasketball, Base.BuildingType.DecorationTorch, Base.BuildingType.DecorationFountain, Base.BuildingType.DecorationObelisk, Base.BuildingType.DecorationSoldierStatue };
	private GameObject ourCategoriesScroll;
	private GameObject ourShopScroll;
	private GameObject clonableCategoriesListItem;
	private GameObject clonableShopListItem;
	private bool isTablet = false;
	/// <summary>
	/// Debounce time passed by ref to GUIHelper.IsGoodClickTimeFor by most shop handlers, so those
	/// buttons share one last-click time and a quick tap on one can block a tap on another.
	/// </summary>
	private float shopSubMenuLastClickTime;

	/// <summary>
	/// True while the category chooser is on screen and false while a category's card list is
	/// shown. Update reads it to refresh prices only when cards exist, and CloseShopSubmenu reads
	/// it to tear the list down.
	/// </summary>
	private bool isCategoryVisible = false;
	/// <summary>
	/// Category of the list on screen. ShopSelectBuildingButtonClicked switches on it to interpret
	/// the number in a Buy button's name, and UpdateSpeedItems refreshes cards without a target
	/// only when it is Shield.
	/// </summary>
	private ShopCategories currentShopCategory;
	/// <summary>
	/// One entry per card in the current list, in the order the cards were added; treasure cards
	/// are not included. InfoButton and BackButton indices and the shield index offset by
	/// PaySDK.SpeedItemCount all index into this list, so the add order must match those names.
	/// </summary>
	private List<BuildingCardContents> buildingCardContents = new List<BuildingCardContents>();
	/// <summary>
	/// FIFO queues of card indices whose first half-flip tween has not yet finished.
	/// FlipAndShowBack and FlipAndShowFront take from the front, which matches cards correctly
	/// because every flip tween uses the same 0.1 s duration.
	/// </summary>
	private List<int> cardsFlippingToBack = new List<int>();
	private List<int> cardsFlippingToFront = new List<int>();
	/// <summary>
	/// Values start at 1 and are written into tile names as "Select N", which ShopCategoryClicked
	/// parses back, so renumbering changes which tile opens what. Enum.GetValues returns them in
	/// value order, and that order decides the tile layout.
	/// </summary>
	public enum ShopCategories { Treasure = 1, Army, Resources, Defence, Decorations, Shield}
	/// <summary>
	/// Holds both faces of one card so the info flip can swap them; buildingType is NONE for speed
	/// and shield cards.
	/// </summary>
	public class BuildingCardContents
	{
		public Base.BuildingType buildingType;
		public GameObject back;
		public GameObject front;
	}

	private List<CategoryContents> categoryContents = new List<CategoryContents>();
	/// <summary>
	/// Badge objects of one category tile, kept so UpdateNewAmountBadges can refresh counts without
	/// searching the hierarchy again.
	/// </summary>
	public class CategoryContents
	{
		public ShopCategories categoryType;
		public GameObject newAmountBadge;
		public GameObject newAmountLabel;
	}

	private List<TreasureItemData> treasureTransforms = new List<TreasureItemData>();
	/// <summary>
	/// Remembers a filled treasure card so UpdateResourceFillItems can reprice it later; isDisabled
	/// makes sure the grey-out is applied only once.
	/// </summary>
	private class TreasureItemData
	{
		public Transform treasureTransform;
		public TreasureItems tItem;
		public int itemNumber;
		public bool isDisabled;

		public TreasureItemData(Transform trans, TreasureItems treasureItem, int number)
		{
			this.treasureTransform = trans;
			this.tItem = treasureItem;
			this.itemNumber = number;
			this.isDisabled = false;
		}
	}
	/// <summary>
	/// Each name ends in a two-digit number with a leading zero, and the code splits ToString() at
	/// '0' to read it ("BuySteel03" gives "3", which parses to 3), so names must keep exactly that
	/// one '0'. The int value (BuyVIP01 = 1 through BuyAllianceMoney03 = 20) goes into the Buy
	/// button name; values above 2 are all the non-VIP items.
	/// </summary>
	public enum TreasureItems { BuyVIP01 = 1, BuyVIP02, BuyMedalsFromIAP01, BuyMedalsFromIAP02, BuyMedalsFromIAP03, BuyMedalsFromIAP04, BuyMedalsFromIAP05, BuyMedalsFromIAP06, BuyMedalsFromIAP07, BuyMedalsFromIAP08, BuyMedalsFromIAP09, BuySteel01, BuySteel02, BuySteel03, BuyGold01, BuyGold02, BuyGold03, BuyAllianceMoney01, BuyAllianceMoney02, BuyAllianceMoney03 };
	/// <summary>
	/// Set while IAPAgent reports a purchase in progress. This lets Update refresh prices once, on
	/// the first frame after the purchase ends.
	/// </summary>
	private bool iapShowStarted = false;
	private Transform iapShowrotateCircle;

	/// <summary>
	/// Pending resource purchase, stored when ShopSelectBuildingButtonClicked opens the
	/// confirmation popup and read by TreasureBuyAfterPopupOk when OK is pressed; null until the
	/// first such popup.
	/// </summary>
	private GameResource gameResourceToBuyAfterOk;
	/// <summary>
	/// Shield index, without the speed-item offset, that waits for ShieldBuyAfterPopupOk; it stays
	/// -1 until a shield confirmation has been shown.
	/// </summary>
	private int shieldToBuyAfterOk = -1;

	/// <summary>
	/// Vertical offsets of the category tile sprites on phones, looked up by
	/// GetCategoriesSpriteOffSet. Army has no entry here or in the tablet table, so passing it
	/// there would throw KeyNotFoundException.
	/// </summary>
	private readonly Dictionary<ShopCategories, float> phoneCategoriesOffsets = new Dictionary<ShopCategories, float>
	{
		{ShopCategories.Defence, -3.66f},
		{ShopCategories.Decorations, -9f},
		{ShopCategories.Resources, -14.8f},
		{ShopCategories.Shield, -14.6f},
		{ShopCategories.Treasure, -15.94f}
	};

	/// <summary>
	/// Tablet counterpart of phoneCategoriesOffsets, chosen when isTablet is true.
	/// </summary>
	private readonly Dictionary<ShopCategories, float> tableCategoriesOffsets = new Dictionary<ShopCategories, float>
	{
		{ShopCategories.Defence, -7.35f},
		{ShopCategories.Decorations, -20f},
		{ShopCategories.Resources, -29.67f},
		{ShopCategories.Shield, -35.32f},
		{ShopCategories.Treasure, -44.15f}
	};

	/// <summary>
	/// Multipliers for treasure icon width and height after the sprite is snapped. FillTreasureItem
	/// picks one by item kind (medal packs or others) and by whether the UI root has phone height,
	/// then rounds up with CeilToInt.
	/// </summary>
	private readonly float scaleFactorShopTreasureMedalsIpad = 0.8f;
	private readonly float scaleFactorShopTreasureOthersIpad = 0.9f;
	private readonly float scaleFactorShopTreasureMedalsIphone = 1.4f;
	private readonly float scaleFactorShopTreasureOthersIphone = 1.4f;
    /// <summary>
    /// Top or Bot half of the category tile that holds Treasure. FillOutShopCategoriesMenu sets it
    /// and ModifyTreasureCategory edits it, so it stays null until Init has run.
    /// </summary>
    private GameObject treasureCategoryGO;
	private GameObject removeAdsParent;

	private void Start()
	{
		// Any UI root that is not phone height uses the tablet layout, with two cards per grid
		// row.
		if (!AspectRatioHelper.IsUIRootIphoneHeight())
		{
			isTablet = true;
			Destroy(phoneShopScroll);
			ourCategoriesScroll = tabletCategoriesScroll;
			ourShopScroll = tabletShopScroll;
			scrollerTarget.scrollView = tabletShopScroll.GetComponent<UIScrollView>();

			//resize top clip to ensure proper scroll
			Vector4 tempClip = tabletShopScroll.GetComponent<UIPanel>().baseClipRegion;
			// The clip width (z of baseClipRegion) becomes the UI width in virtual pixels plus 10.
			// For example, manualHeight 768 and aspect 1.333 give about 1024 + 10 = 1034.
			tempClip.z = GameObject.FindGameObjectWithTag("SecondCamera").transform.parent.GetComponent<UIRoot>().manualHeight * AspectRatioHelper.GetAr() + 10;
			tabletShopScroll.GetComponent<UIPanel>().baseClipRegion = tempClip;
		}
		else
		{
			isTablet = false;
			Destroy(tabletShopScroll);
			// Both layouts use the tablet category scroll; only the card list differs between
			// phone and tablet.
			ourCategoriesScroll = tabletCategoriesScroll;
			ourShopScroll = phoneShopScroll;
			scrollerTarget.scrollView = phoneShopScroll.GetComponent<UIScrollView>();

			//resize top clip to ensure proper scroll
			if (Mathf.Approximately(1.5f, (float)Screen.width / (float)Screen.height))
			{
				Vector4 tempClip = phoneShopScroll.GetComponent<UIPanel>().baseClipRegion;
				tempClip.z /= 1.18f;
				phoneShopScroll.GetComponent<UIPanel>().baseClipRegion = tempClip;
			}
		}

		//scale warroom if needed(scales top and bottom dirt then)
		if (AspectRatioHelper.GetAr() > 1.65f)
		{
			// Rounds the scale up to two decimals. Aspect 1.78 gives 1.78 / 1.66 ≈ 1.0723, times
			// 100 is 107.23, ceil gives 108, so the scale is 1.08.
			float warRoomScale = Mathf.Ceil(AspectRatioHelper.GetAr() / 1.66f * 100) / 100;
			warRoomLeftBg.transform.localScale = new Vector3(warRoomScale, warRoomScale, 1);
			warRoomRightBg.transform.localScale = new Vector3(warRoomScale, warRoomScale, 1);
		}

		//move buttons
		Vector3 tempBtnPos = backButton.transform.localPosition;
		int manualHeight = GameObject.FindGameObjectWithTag("SecondCamera").transform.parent.GetComponent<UIRoot>().manualHeight;
		// Puts the back button at 87% of half the UI width, to the left of centre. For example,
		// manualHeight 640 and aspect 1.5 give -(640 × 1.5 / 2) × 0.87 = -417.6.
		tempBtnPos.x = -(manualHeight * AspectRatioHelper.GetAr() / 2) * 0.87f;
		backButton.transform.localPosition = tempBtnPos;

		tempBtnPos = targetParent.transform.Find("Button - X").localPosition;
		// The close button is placed the same way at 91% to the right; the same numbers give 480 ×
		// 0.91 = 436.8.
		tempBtnPos.x = manualHeight * AspectRatioHelper.GetAr() / 2 * 0.91f;
		targetParent.transform.Find("Button - X").localPosition = tempBtnPos;

		// The first grid child "Item 0" of each scroll is the template every row or card is cloned
		// from. It is kept inactive between fills, so it never shows as a card.
		clonableCategoriesListItem = ourCategoriesScroll.transform.Find("UIGrid/Item 0").gameObject;
		clonableShopListItem = ourShopScroll.transform.Find("UIGrid/Item 0").gameObject;
		removeAdsParent = targetParent.transform.Find("RemoveAdds").gameObject;
		// The lists are trimmed once, before any list is built, so every later fill and badge
		// count sees the shortened arrays.
		RemoveBuildingsFromLists();
	}

	void RemoveBuildingsFromLists()
	{
		// Trimming happens only in release mode and only when BuildHelper supplies a non-empty
		// list of types to hide.
		if(BuildHelper.isReleaseMode)
		{
			if(BuildHelper.hideTheseBuildings != null && BuildHelper.hideTheseBuildings.Length > 0)
			{
				RemoveIfContains(ref armyBuildings, BuildHelper.hideTheseBuildings);
				RemoveIfContains(ref resourceBuildings, BuildHelper.hideTheseBuildings);
				RemoveIfContains(ref defenceBuildings, BuildHelper.hideTheseBuildings);
				RemoveIfContains(ref decorationBuildings, BuildHelper.hideTheseBuildings);
			}
		}
	}

	/// <summary>
	/// Copies the array into a list and removes the first occurrence of each listed type; types
	/// that are not present are ignored. The caller's array is then replaced through ref, so the
	/// field itself shrinks.
	/// </summary>
	void RemoveIfContains(ref Base.BuildingType[] btArray, Base.BuildingType[] removeThese)
	{
		List<Base.BuildingType> tempList = new List<Base.BuildingType>(btArray);
		for (int i = 0; i < removeThese.Length; i++)
		{
			tempList.Remove(removeThese[i]);
		}

		btArray = tempList.ToArray();
	}

	/// <summary>
	/// Builds the category grid on every call and appends to categoryContents. The clone template
	/// set in Start must already exist, and the IAP veil starts hidden.
	/// </summary>
	public override void Init()
	{
		base.Init();

		UpdateNewAmountBadges();
		FillOutShopCategoriesMenu();
		iapVeilParentPanel.SetActive(false);
	}

	void Update()
	{
		//where we detect if we are in purchase progress
		if (IAPAgent.IsPurchaseHappening())
		{
			if (!iapShowStarted)
			{
				iapShowStarted = true;
			}
		}
		else //we are not doing any purchase
		{
			if (iapShowStarted)
			{
				// The refresh happens only while the shop state is active and a card list, not the
				// chooser, is showing.
				if (parentScript.GetCurrentState() == InGameGUIController.InGameGUIState.Shop && !isCategoryVisible)
				{
					UpdateResourceFillItems();
					UpdateResourceLabels();
				}
				iapShowStarted = false;
			}
		}

		//in case we should we show purchase success dialog...
		if (IAPAgent.shouldWeShowPurchaseSuccessDialog)
		{
			IAPAgent.shouldWeShowPurchaseSuccessDialog = false;
			ShowDoubleValueCornerIfNeeded();
			if (parentScript.GetCurrentState() == InGameGUIController.InGameGUIState.Shop && !isCategoryVisible)
			{
				UpdateResourceFillItems();
				UpdateResourceLabels();
			}
        }
		//in case we should we show purchase success dialog()and need update...
		if (IAPAgent.shouldWeUpdateSpeedUp)
		{
			IAPAgent.shouldWeUpdateSpeedUp = false;
			// Re-reads every speed card. UpdateSpeedItems returns at once unless the Shield list
			// is showing.
			for (int i = 0; i < PaySDK.SpeedItemCount; i++)
				UpdateSpeedItems(i);
        }

		if (IAPAgent.shouldWeShowValidationServerUnavailable)
		{
			// These two flags are only cleared here; no message is shown for them in this class.
			IAPAgent.shouldWeShowValidationServerUnavailable = false;
		}

		if (IAPAgent.shouldWeShowIapValidationFailed)
		{
			IAPAgent.shouldWeShowIapValidationFailed = false;
		}

		if (IAPAgent.shouldWeStartPurchase)
		{
			IAPAgent.shouldWeStartPurchase = false;
			// Purchase start runs from Update when IAPAgent raises this flag. For the consume
			// flag, the post-purchase reports run before StartConsume.
			IAPAgent.StartPurchaseFromShopSubMenu();
		}

		if (IAPAgent.shouldWeStartConsume)
		{
			IAPAgent.shouldWeStartConsume = false;
			IAPAgent.DoAndroidReportsAfterPurchase();
			IAPAgent.StartConsume();
		}
	}

	protected override void PopulateSubMenu()
	{
		// Puts the panel into chooser state. ModifyTreasureCategory needs treasureCategoryGO, so
		// Init must have run first.
		isCategoryVisible = true;
		UpdateResourceLabels();

        ModifyTreasureCategory();

		backButton.gameObject.SetActive(false);
		GUIHelper.ChangeToAsianFontIfNeeded(shopTopic, parentScript.asianFontLoader.LoadCorrectAsianFont());
		shopTopic.text = TextManager.GetText("SHOP_TOPIC");

		UILabel removeAdLabel = removeAdsParent.transform.Find("Label - RemoveAdds").GetComponent<UILabel>();
		GUIHelper.ChangeToAsianFontIfNeeded(removeAdLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
		removeAdLabel.text = TextManager.GetText("PURCHASE_ADS_TIP_ANDROID");

		ShowDoubleValueCornerIfNeeded();
	}

	/// <summary>
	/// Each bar gets the current amount divided by storage capacity as floats; for example, 300
	/// coins of 1200 gives 0.25. A capacity of 0 yields infinity or NaN, which is passed on
	/// unchanged.
	/// </summary>
	void UpdateResourceLabels()
	{
		coinLabelShop.text = StringHelper.GetSpaceToResourceAmount(GVar.Instance.user.coins);
		GUIHelper.SetValueForThreePartBar(GetUISpritesOfThreePartBar(coinSliderShopParent), ((float)GVar.Instance.user.coins / (float)GVar.Instance.playerBase.maxCoinsStorage));
		supplyLabelShop.text = StringHelper.GetSpaceToResourceAmount(GVar.Instance.user.supplies);
		GUIHelper.SetValueForThreePartBar(GetUISpritesOfThreePartBar(supplySliderShopParent), ((float)GVar.Instance.user.supplies / (float)GVar.Instance.playerBase.maxSupplyStorage));
		allianceMoneyLabelShop.text = StringHelper.GetSpaceToResourceAmount(GVar.Instance.user.allianceMoney);
		GUIHelper.SetValueForThreePartBar(GetUISpritesOfThreePartBar(allianceMoneySliderShopParent), ((float)GVar.Instance.user.allianceMoney / (float)GVar.Instance.playerBase.maxAllianceMoneyStorage));
		medalLabel.text = StringHelper.GetSpaceToResourceAmount(GVar.Instance.user.medals);
	}

	void FillOutShopCategoriesMenu()
	{
		int i = 0;
		GameObject newEntry = null;
		// Categories arrive in value order, two per row: Treasure/Army, then Resources/Defence,
		// then Decorations/Shield. A new row is cloned only on even i, and odd i fills the Bot
		// half of that same row.
		foreach (ShopCategories sc in Enum.GetValues(typeof(ShopCategories)))
		{
			string childName;
			if (i % 2 == 0)
			{
				newEntry = NGUITools.AddChild(clonableCategoriesListItem.transform.parent.gameObject, clonableCategoriesListItem);
				// Rows are named "Category 1" to "Category 3" from i / 2 + 1.
				newEntry.name = "Category " + (i / 2 + 1);
				childName = "Top";
			}
			else
			{
				childName = "Bot";
			}

			GUIHelper.ChangeToAsianFontIfNeeded(newEntry.transform.Find(childName + "/Name").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			newEntry.transform.Find(childName + "/Name").GetComponent<UILabel>().text = LocalizationHelper.GetShopCategoryText(sc);
			// The Select child is renamed "Select <enum value>", which ShopCategoryClicked splits
			// on the space to recover the category.
			newEntry.transform.Find(childName + "/Select").name = "Select " + (int)sc;
			UISprite itemSprite = newEntry.transform.Find(childName + "/Sprite").GetComponent<UISprite>();
			string shopSpriteName = SpriteNameHelper.GetShopCategorySpriteName(sc);
			GUIHelper.SetSpriteNameAndSnap(itemSprite, shopSpriteName);
			// This one sprite name gets a 1.2× larger sprite.
			if(shopSpriteName.Equals("HD_shop_shield0_image")) //we are using glowing big shop image
			{
				itemSprite.transform.localScale *= 1.2f;
			}

			CategoryContents cc = new CategoryContents();
			cc.categoryType = sc;

			cc.newAmountBadge = newEntry.transform.Find(childName + "/NewCategoryParent/Shop - New category").gameObject;
			cc.newAmountLabel = newEntry.transform.Find(childName + "/NewCategoryParent/Shop - New category/Label - amount").gameObject;
			categoryContents.Add(cc);
			Base.BuildingType[] buildingTypes = null;
			// Army keeps the template sprite position; every other category takes a y-offset from
			// the phone or tablet table.
			if (sc == ShopCategories.Army)
			{
				buildingTypes = armyBuildings;
			}
			else if (sc == ShopCategories.Decorations)
			{
				buildingTypes = decorationBuildings;
				newEntry.transform.Find(childName + "/Sprite").localPosition = GetCategoriesSpriteOffSet(sc, !isTablet);
			}
			else if (sc == ShopCategories.Defence)
			{
				buildingTypes = defenceBuildings;
				newEntry.transform.Find(childName + "/Sprite").localPosition = GetCategoriesSpriteOffSet(sc, !isTablet);
			}
			else if (sc == ShopCategories.Resources)
			{
				buildingTypes = resourceBuildings;
				newEntry.transform.Find(childName + "/Sprite").localPosition = GetCategoriesSpriteOffSet(sc, !isTablet);
			}
			else if (sc == ShopCategories.Shield)
			{
				newEntry.transform.Find(childName + "/Sprite").localPosition = GetCategoriesSpriteOffSet(sc, !isTablet);
			}
			else if (sc == ShopCategories.Treasure)
			{
				newEntry.transform.Find(childName + "/Sprite").localPosition = GetCategoriesSpriteOffSet(sc, !isTablet);
				// The tile half is kept so ModifyTreasureCategory can show or hide the offer
				// banner on it later.
				treasureCategoryGO = newEntry.transform.Find(childName).gameObject;
			}

			//update once to see if any of the building was sees new!!
			int newAmount = 0;
			// Shield and Treasure have no building list, so their count stays 0 and both badge
			// objects are hidden.
			if (buildingTypes != null)
			{
				newAmount = GVar.Instance.user.GetTotalNewBuildingsAvailable(buildingTypes);
			}
			if (newAmount > 0)
			{
				newEntry.transform.Find(childName + "/NewCategoryParent/Shop - New category/Label - amount").GetComponent<UILabel>().text = newAmount.ToString();
			}
			else
			{
				newEntry.transform.Find(childName + "/NewCategoryParent/Shop - New category/Label - amount").gameObject.SetActive(false);
				newEntry.transform.Find(childName + "/NewCategoryParent/Shop - New category").gameObject.SetActive(false);
			}

			i++;
		}
		// The template is hidden only after cloning, so the clones come out active. The grid then
		// lays out the new rows and the scroll view is reset to its start.
		clonableCategoriesListItem.SetActive(false);
		clonableCategoriesListItem.transform.parent.GetComponent<UIGrid>().Reposition();
		clonableCategoriesListItem.transform.parent.parent.GetComponent<UIScrollView>().ResetPosition();
	}

	void ModifyTreasureCategory()
	{
		// Shows the one-time offer banner on the Treasure tile while the offer is on. An existing
		// countdown component is given the new end time; otherwise one is added and initialised.
		if(GVar.Instance.user.IsOneTimeOfferOn(GVar.Instance.timestamp))
		{
			treasureCategoryGO.transform.Find("OfferParent").gameObject.SetActive(true);
			treasureCategoryGO.transform.Find("OfferParent/OfferText").GetComponent<UILabel>().text = TextManager.GetText("SHOP_OFFER").ToUpper();
			LabelTimeUpdater labelTimeUpdater = treasureCategoryGO.transform.Find("OfferParent/TimeLeft").GetComponent<LabelTimeUpdater>();
			if(labelTimeUpdater != null){
				labelTimeUpdater.SetNewEndTime(GVar.Instance.user.GetOneTimeOfferEndTime(), false);
			} else {
				labelTimeUpdater = treasureCategoryGO.transform.Find("OfferParent/TimeLeft").gameObject.AddComponent<LabelTimeUpdater>();
				labelTimeUpdater.Init(GVar.Instance.user.GetOneTimeOfferEndTime(), false);
			}
		}
		else
		{
			treasureCategoryGO.transform.Find("OfferParent").gameObject.SetActive(false);
		}
	}

	void AddBuildingShopItems(Base.BuildingType[] buildingArray)
	{
		// A fresh list replaces the previous cards, so InfoButton indices restart at 0 for this
		// category.
		buildingCardContents = new List<BuildingCardContents>();
		GameObject newEntry = null;
		//2 building per row instanceitems and fill them accordingly
		if (isTablet)
		{
			string childName;
			for (int i = 0; i < buildingArray.Length; ++i)
			{
				BuildingCardContents bCardContents = new BuildingCardContents();
				// Even i clones a new row and fills its Top half; odd i fills the Bot half of the
				// row cloned just before. Rows are named "Shop 01", "Shop 02"… from i / 2 + 1.
				if (i % 2 == 0)
				{
					newEntry = NGUITools.AddChild(clonableShopListItem.transform.parent.gameObject, clonableShopListItem);
					newEntry.name = "Shop " + (i / 2 + 1).ToString("D2");
					childName = "Top";
				}
				else
				{
					childName = "Bot";
				}
				// This must run before SetShopListItem, which renames the front's "Buy" child to
				// "Buy <type>"; after that rename, the Find("Buy") inside the hook would fail.
				SetTutorialHooksForBuildingBuy(buildingArray[i], newEntry.transform.Find(childName).gameObject);
				SetShopListItem(buildingArray[i], newEntry.transform.Find(childName).gameObject, i);
				//for tablets , removes the shieldCoolDown stuff!!
				newEntry.transform.Find(childName + "/front/ShieldCooldownLabel").gameObject.SetActive(false);
				newEntry.transform.Find(childName + "/front/ShieldCooldownValue").gameObject.SetActive(false);
				bCardContents.front = newEntry.transform.Find(childName).Find("front").gameObject;
				bCardContents.back = newEntry.transform.Find(childName).Find("back").gameObject;
				bCardContents.back.SetActive(false);
				bCardContents.buildingType = buildingArray[i];
				buildingCardContents.Add(bCardContents);
			}
			//if last item is on top we have to delete the one on the bottom
			if (buildingArray.Length % 2 == 1)
			{
				RemoveBotFromClonable(newEntry.transform.Find("Bot").gameObject);
			}
		}
		else
		{
			// Phone layout: one clone per building, named "Shop 01", "Shop 02"… from i + 1.
			for (int i = 0; i < buildingArray.Length; ++i)
			{
				BuildingCardContents bCardContents = new BuildingCardContents();
				newEntry = NGUITools.AddChild(clonableShopListItem.transform.parent.gameObject, clonableShopListItem);
				newEntry.name = "Shop " + (i + 1).ToString("D2");
				SetTutorialHooksForBuildingBuy(buildingArray[i], newEntry);
				SetShopListItem(buildingArray[i], newEntry, i);

				newEntry.transform.Find("front/ShieldCooldownLabel").gameObject.SetActive(false);
				newEntry.transform.Find("front/ShieldCooldownValue").gameObject.SetActive(false);
				bCardContents.front = newEntry.transform.Find("front").gameObject;
				bCardContents.back = newEntry.transform.Find("back").gameObject;
				bCardContents.back.SetActive(false);
				bCardContents.buildingType = buildingArray[i];
				buildingCardContents.Add(bCardContents);
			}
		}

		//one last update to check if we need to update "new badges", because we are working with
		//new components
		UpdateNewAmountBadges();
	}

	/// <summary>
	/// Refreshes the main HUD total, then each recorded category tile from the current building
	/// lists. Treasure and Shield have no list and are always hidden. Before Init, categoryContents
	/// is empty and only the HUD badge changes.
	/// </summary>
	public void UpdateNewAmountBadges()
	{
		//first update the bottom button badge
		ControllerHelper.inGameGUIController.SetNewBuildingsBadge(GVar.Instance.user.GetTotalNewBuildingsAvailable());

		for (int i = 0; i < categoryContents.Count; ++i)
		{
			Base.BuildingType[] buildingTypes = null;
			if (categoryContents[i].categoryType == ShopCategories.Army)
			{
				buildingTypes = armyBuildings;
			}
			else if (categoryContents[i].categoryType == ShopCategories.Decorations)
			{
				buildingTypes = decorationBuildings;
			}
			else if (categoryContents[i].categoryType == ShopCategories.Defence)
			{
				buildingTypes = defenceBuildings;
			}
			else if (categoryContents[i].categoryType == ShopCategories.Resources)
			{
				buildingTypes = resourceBuildings;
			}

			//update once to see if any of the building was sees new!!
			int newAmount = 0;
			if (buildingTypes != null)
			{
				newAmount = GVar.Instance.user.GetTotalNewBuildingsAvailable(buildingTypes);
			}
			if (newAmount > 0)
			{
				categoryContents[i].newAmountBadge.SetActive(true);
				categoryContents[i].newAmountLabel.SetActive(true);
				categoryContents[i].newAmountLabel.GetComponent<UILabel>().text = newAmount.ToString();
			}
			else
			{
				//normally set active is FALSE
				categoryContents[i].newAmountBadge.SetActive(false);
				categoryContents[i].newAmountLabel.SetActive(false);
			}
		}
	}

	void FillOutCategoryMenu(ShopCategories selection)
	{
		// Activates the template so clones start active; it is deactivated again after the switch.
		clonableShopListItem.SetActive(true);
		removeAdsParent.SetActive(false);
		GameObject newEntry = null;
		Transform targetTransform = null;
		switch (selection)
		{
		case ShopCategories.Army:
			AddBuildingShopItems(armyBuildings);
			break;
		case ShopCategories.Decorations:
			AddBuildingShopItems(decorationBuildings);
			break;
		case ShopCategories.Defence:
			AddBuildingShopItems(defenceBuildings);
			break;
		case ShopCategories.Resources:
			AddBuildingShopItems(resourceBuildings);
			break;
		case ShopCategories.Shield:
			newEntry = null;
			targetTransform = null;

			// Shield list: first PaySDK.SpeedItemCount speed cards, then one shield card per entry
			// of buyableShieldCooldowns. They are recorded in that order, so speed card i sits at
			// index i and shield j at SpeedItemCount + j.
			buildingCardContents = new List<BuildingCardContents>();
			if (isTablet)
			{
				int multiplyoffset = 0;
				int speedId;

				//first Speed up items
				for (speedId = 0; speedId < PaySDK.SpeedItemCount; speedId++)
				{

					// multiplyoffset counts cards across both loops, so the Top/Bot pairing
					// continues without a gap from the speed cards into the shield cards.
					if (multiplyoffset % 2 == 0)
					{
						newEntry = NGUITools.AddChild(clonableShopListItem.transform.parent.gameObject, clonableShopListItem);
						//as we could have odd amount of items and because of that we would not see bottom shop items, we will skip on of them instead...
						int index = speedId;
						newEntry.name = "Shop " + index.ToString("D2") + " " + (speedId + 1).ToString("D2");
						targetTransform = newEntry.transform.Find("Top");
					}
					else
					{
						targetTransform = newEntry.transform.Find("Bot");
					}

					FillSpeedItem(targetTransform.Find("front"), speedId);
					targetTransform.Find("back").gameObject.SetActive(false);
					targetTransform.Find("front").Find("NewItemParent/New amount/Label").gameObject.SetActive(false);
					targetTransform.Find("front").Find("NewItemParent/New amount").gameObject.SetActive(false);

					++multiplyoffset;
					BuildingCardContents bCardContents = new BuildingCardContents();
					bCardContents.front = targetTransform.Find("front").gameObject;
					bCardContents.back = targetTransform.Find("back").gameObject;
					bCardContents.back.SetActive(false);
					bCardContents.buildingType = Base.BuildingType.NONE;
					buildingCardContents.Add(bCardContents);
				}

				for (; speedId < GVar.Instance.user.buyableShieldCooldowns.Length + PaySDK.SpeedItemCount; speedId++)
				{
					// speedId keeps counting from the first loop; subtracting SpeedItemCount gives
					// the shield's own index into buyableShieldCooldowns.
					int index = speedId - PaySDK.SpeedItemCount;
					if (multiplyoffset % 2 == 0)
					{
						newEntry = NGUITools.AddChild(clonableShopListItem.transform.parent.gameObject, clonableShopListItem);
						//as we could have odd amount of items and because of that we would not see bottom shop items, we will skip on of them instead...
						newEntry.name = "Shop " + index.ToString("D2") + " " + (index + 1).ToString("D2");
						targetTransform = newEntry.transform.Find("Top");
					}
					else
					{
						targetTransform = newEntry.transform.Find("Bot");
					}

					FillShieldItem(targetTransform.Find("front"), index);
					targetTransform.Find("back").gameObject.SetActive(false);
					targetTransform.Find("front").Find("NewItemParent/New amount/Label").gameObject.SetActive(false);
					targetTransform.Find("front").Find("NewItemParent/New amount").gameObject.SetActive(false);

					++multiplyoffset;
					BuildingCardContents bCardContents = new BuildingCardContents();
					bCardContents.front = targetTransform.Find("front").gameObject;
					bCardContents.back = targetTransform.Find("back").gameObject;
					bCardContents.back.SetActive(false);
					bCardContents.buildingType = Base.BuildingType.NONE;
					buildingCardContents.Add(bCardContents);
				}
				// An odd total leaves the last row with only Top filled, so its Bot half is
				// removed.
				if (multiplyoffset % 2 == 1)
				{
					RemoveBotFromClonable(newEntry.transform.Find("Bot").gameObject);
				}
			}
			else
			{
				int index;
				int speedId;
				for (speedId = 0; speedId < PaySDK.SpeedItemCount; ++speedId)
				{
					index = speedId;
					newEntry = NGUITools.AddChild(clonableShopListItem.transform.parent.gameObject, clonableShopListItem);
					newEntry.name = "Shop " + index.ToString("D2");
					targetTransform = newEntry.transform;

					FillSpeedItem(targetTransform.Find("front"), speedId);
					targetTransform.Find("back").gameObject.SetActive(false);
					targetTransform.Find("front").Find("NewItemParent/New amount/Label").gameObject.SetActive(false);
					targetTransform.Find("front").Find("NewItemParent/New amount").gameObject.SetActive(false);

					BuildingCardContents bCardContents = new BuildingCardContents();
					bCardContents.front = targetTransform.Find("front").gameObject;
					bCardContents.back = targetTransform.Find("back").gameObject;
					bCardContents.back.SetActive(false);
					bCardContents.buildingType = Base.BuildingType.NONE;
					buildingCardContents.Add(bCardContents);
				}
				for (; speedId < GVar.Instance.user.buyableShieldCooldowns.Length + PaySDK.SpeedItemCount; ++speedId)
				{
					index = speedId - PaySDK.SpeedItemCount;
					newEntry = NGUITools.AddChild(clonableShopListItem.transform.parent.gameObject, clonableShopListItem);
					// Speed cards are named "Shop 00"… by speedId, and shield cards continue the
					// same numbering. So "Shop 04", which ScrollToShield targets, is the card
					// whose speedId is 4.
					newEntry.name = "Shop " + speedId.ToString("D2");
					targetTransform = newEntry.transform;

					FillShieldItem(targetTransform.Find("front"), index);
					targetTransform.Find("back").gameObject.SetActive(false);
					targetTransform.Find("front").Find("NewItemParent/New amount/Label").gameObject.SetActive(false);
					targetTransform.Find("front").Find("NewItemParent/New amount").gameObject.SetActive(false);

					BuildingCardContents bCardContents = new BuildingCardContents();
					bCardContents.front = targetTransform.Find("front").gameObject;
					bCardContents.back = targetTransform.Find("back").gameObject;
					bCardContents.back.SetActive(false);
					bCardContents.buildingType = Base.BuildingType.NONE;
					buildingCardContents.Add(bCardContents);
				}
			}
			break;
		case ShopCategories.Treasure:
			newEntry = null;
			targetTransform = null;
			// treasureTransforms is refilled by FillTreasureItem; treasure cards are not added to
			// buildingCardContents.
			treasureTransforms.Clear();
			int i2 = 0;

			foreach (TreasureItems ti in Enum.GetValues(typeof(TreasureItems)))
			{
				// Items rejected by ShouldWeShowThisTreasureItem get no card at all. On tablets i2
				// counts only the shown items, so the pairing skips those gaps.
				if (ShouldWeShowThisTreasureItem(ti))
				{
					// index is the enum value (BuySteel01 → 12). It ends up in the card's Buy
					// button name.
					int index = (int)ti;
					if (isTablet)
					{
						if (i2 % 2 == 0)
						{
							newEntry = NGUITools.AddChild(clonableShopListItem.transform.parent.gameObject, clonableShopListItem);
							newEntry.name = "Shop " + index.ToString("D2") + " " + (index + 1).ToString("D2");
							targetTransform = newEntry.transform.Find("Top");
						}
						else
						{
							targetTransform = newEntry.transform.Find("Bot");
						}
						i2++;
					}
					else
					{
						newEntry = NGUITools.AddChild(clonableShopListItem.transform.parent.gameObject, clonableShopListItem);
						newEntry.name = "Shop " + index.ToString("D2");
						targetTransform = newEntry.transform;
					}
					FillTreasureItem(targetTransform.Find("front"), ti, index);
					targetTransform.Find("back").gameObject.SetActive(false);
					targetTransform.Find("front/NewItemParent/New amount/Label").gameObject.SetActive(false);
					targetTransform.Find("front/NewItemParent/New amount").gameObject.SetActive(false);
					// index > 2 covers every item except BuyVIP01 and BuyVIP02, so only VIP cards
					// keep the ShieldCooldownLabel.
					if (index > 2)
					{
						targetTransform.Find("front/ShieldCooldownLabel").gameObject.SetActive(false);
					}
					targetTransform.Find("front/ShieldCooldownValue").gameObject.SetActive(false);
				}
			}
			// On phones i2 stays 0, so this runs only for tablets with an odd number of shown
			// items.
			if (i2 % 2 == 1)
			{
				RemoveBotFromClonable(newEntry.transform.Find("Bot").gameObject);
			}
			break;
		}
		clonableShopListItem.SetActive(false);
		clonableShopListItem.transform.parent.parent.GetComponent<UIScrollView>().firstPress = true;
		clonableShopListItem.transform.parent.GetComponent<UIGrid>().Reposition();
	}

	void ShowDoubleValueCornerIfNeeded()
	{
		// Shows or hides the discount corner according to the one-time offer. The ends-text format
		// receives an empty string for its {0}, and the countdown component is reused or added as
		// on the Treasure tile.
		if(GVar.Instance.user.IsOneTimeOfferOn(GVar.Instance.timestamp))
		{
			targetParent.transform.Find("DiscountCorner").gameObject.SetActive(true);
			GUIHelper.ChangeToAsianFontIfNeeded(targetParent.transform.Find("DiscountCorner/DoubleValueText").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			targetParent.transform.Find("DiscountCorner/DoubleValueText").GetComponent<UILabel>().text = TextManager.GetText("SPECIAL_OFFER_DOUBLE_VALUE").ToUpper();
			targetParent.transform.Find("DiscountCorner/OfferEndsText").GetComponent<UILabel>().text = string.Format(TextManager.GetText("SPECIAL_OFFER_ENDS"), string.Empty);

			LabelTimeUpdater labelTimeUpdater = targetParent.transform.Find("DiscountCorner/TimeLeft").GetComponent<LabelTimeUpdater>();
			if(labelTimeUpdater != null){
				labelTimeUpdater.SetNewEndTime(GVar.Instance.user.GetOneTimeOfferEndTime(), false);
			} else {
				labelTimeUpdater = targetParent.transform.Find("DiscountCorner/TimeLeft").gameObject.AddComponent<LabelTimeUpdater>();
				labelTimeUpdater.Init(GVar.Instance.user.GetOneTimeOfferEndTime(), false);
			}

			// The corner's anchor is switched on only after a delay, by WaitAndEnableAnchor.
			StartCoroutine(WaitAndEnableAnchor());
		}
		else
		{
			targetParent.transform.Find("DiscountCorner").gameObject.SetActive(false);
		}
	}

	IEnumerator WaitAndEnableAnchor()
	{
		// Waits half a second, then enables the corner's UIAnchor with runOnlyOnce set.
		yield return new WaitForSeconds(0.5f);
		targetParent.transform.Find("DiscountCorner").GetComponent<UIAnchor>().enabled = true;
		targetParent.transform.Find("DiscountCorner").GetComponent<UIAnchor>().runOnlyOnce = true;
	}

	void FillTreasureItem(Transform editTarget, TreasureItems tItem, int itemNumber)
	{
		// Recorded before filling, so UpdateResourceFillItems can reprice this card later.
		treasureTransforms.Add(new TreasureItemData(editTarget, tItem, itemNumber));

		// Reads the trailing unit number: "BuyMedalsFromIAP04".Split('0')[1] is "4", giving 4, and
		// "BuyGold03" gives 3.
		int xUnit = int.Parse(tItem.ToString().Split('0')[1]);

		//No infobutton for treasures
		editTarget.Find("InfoButton").gameObject.SetActive(false);

		if (tItem.ToString().StartsWith("BuyMedalsFromIAP"))
		{
			GUIHelper.ChangeToAsianFontIfNeeded(editTarget.Find("Name").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			// For medal items, itemNumber - 3 and xUnit - 1 point to the same iapProducts slot:
			// BuyMedalsFromIAP01 has value 3 and xUnit 1, and both give index 0.
			int medalAmount = GVar.Instance.GetMedalsAmountWithIapBundleId(GVar.Instance.iapProducts[itemNumber - 3]);
			editTarget.Find("Name").GetComponent<UILabel>().text = StringHelper.GetSpaceToResourceAmount(medalAmount) + TextManager.GetText("SHOP_ITEM_NAME_MEDALS");
			editTarget.Find("Name").GetComponent<UILabel>().color = ColorHelper.goldenIapColor;
			editTarget.Find("PriceReal").GetComponent<UILabel>().text = string.Empty;
			string formattedPrice = IAPAgent.GetFormattedPrice(GVar.Instance.iapProducts[xUnit - 1]);
			editTarget.Find("Price").GetComponent<UILabel>().text = formattedPrice + StringHelper.rmb_yuanTag;
			editTarget.Find("Price").GetComponent<UILabel>().color = ColorHelper.goldenIapColor;
			editTarget.Find("AmountMedals").GetComponent<UILabel>().text = string.Empty;
			editTarget.Find("Amount").GetComponent<UILabel>().text = string.Empty;
			if(GVar.Instance.user.IsOneTimeOfferOn(GVar.Instance.timestamp))
			{
				SetDiscountToTreasure(editTarget, medalAmount);
			}
		}
		else if (tItem.ToString().StartsWith("BuyVIP"))
		{
			GUIHelper.ChangeToAsianFontIfNeeded(editTarget.Find("Name").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			editTarget.Find("Name").GetComponent<UILabel>().text = string.Empty;

			editTarget.Find("PriceReal").GetComponent<UILabel>().text = string.Empty;

			string formattedPrice = string.Empty;
			// xUnit chooses which VIP product price to show. Any other value leaves only the
			// currency tag in the price.
			if(xUnit == 1){
				formattedPrice = IAPAgent.GetFormattedPrice(PaySDK.GetVipID());
			}
			else if(xUnit == 2){
				formattedPrice = IAPAgent.GetFormattedPrice(PaySDK.GetVip2ID());
			}
			Debug.Log("formattedPrice: "+formattedPrice);
			editTarget.Find("Price").GetComponent<UILabel>().text = formattedPrice + StringHelper.rmb_yuanTag;
			editTarget.Find("Price").GetComponent<UILabel>().color = ColorHelper.goldenIapColor;
			editTarget.Find("Sprite - Header").gameObject.SetActive(false);
			editTarget.Find("Amount").GetComponent<UILabel>().text = string.Empty;

			//Duration
			GUIHelper.ChangeToAsianFontIfNeeded(editTarget.Find("Duration").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			editTarget.Find("Duration").GetComponent<UILabel>().text = string.Format(TextManager.GetText("VIP_TIME"), GVar.Instance.user.MonthCardRewardTotalDay);
			editTarget.Find("Duration").transform.localPosition = new Vector3(-130, -125, 0.0f);
			editTarget.Find("Duration").GetComponent<UILabel>().fontSize = 24;
			editTarget.transform.Find("ShieldCooldownLabel").GetComponent<UILabel>().text = string.Empty;
            

			//VIPValue
			GameObject valueIcon = NGUITools.AddChild(editTarget.gameObject, editTarget.Find("IconPos").gameObject);
            UISprite SpriteIteItemIcon = valueIcon.AddComponent<UISprite>();
            SpriteIteItemIcon.atlas = ControllerHelper.atlasHandler.Atlas_Vip;
			SpriteIteItemIcon.depth = editTarget.Find("Sprite - Bling").GetComponent<UISprite>().depth + 2;
			GUIHelper.SetSpriteNameAndSnap(SpriteIteItemIcon, "HD_shop_icon_value");
			SpriteIteItemIcon.transform.localPosition = new Vector3(100, 158, 0.0f);
			SpriteIteItemIcon.transform.localScale = new Vector3(0.9f, 0.9f, 1);
			SpriteIteItemIcon.SetDimensions(90, 150);
			valueIcon.name = "valueIcon";
		}
		else
		{
			GUIHelper.ChangeToAsianFontIfNeeded(editTarget.Find("Name").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			editTarget.Find("Name").GetComponent<UILabel>().text = LocalizationHelper.GetTreasureItemText(tItem);
			if (tItem.ToString().StartsWith("BuyAllianceMoney"))
			{
				int fillAmount = 0;
				// Units 1 and 2 use GetFillAmount with 0 or 1; unit 3 uses GetFillFullAmount with
				// the current alliance money and its capacity.
				if (xUnit == 1 || xUnit == 2)
				{
					fillAmount = GVar.Instance.GetFillAmount(GVar.Instance.playerBase.maxAllianceMoneyStorage, (xUnit - 1));
				}
				else
				{
					fillAmount = GVar.Instance.GetFillFullAmount(GVar.Instance.user.allianceMoney, GVar.Instance.playerBase.maxAllianceMoneyStorage);
				}
				
				GameResource gameResource = new GameResource(Functions.CalculateAllianceMoneyToMedals(fillAmount), GameResource.ResourceType.Medals);

				string colorPriceText = string.Empty;
				// An unaffordable medal price is prefixed with the red NGUI colour code;
				// TurnShieldItemDisabled can strip that prefix later.
				if (!GVar.Instance.user.CanAfford(gameResource))
				{
					colorPriceText = ColorHelper.ColorToNguiHex(ColorHelper.negativeRed);
				}
				editTarget.Find("Price").GetComponent<UILabel>().text = colorPriceText + StringHelper.GetSpaceToResourceAmount(gameResource.amount) + gameResource.GetTypeNguiIcon();
			}
			else
			{
				int fillAmount = 0;
				if (tItem.ToString().StartsWith("BuySteel"))
				{
					if (xUnit == 1 || xUnit == 2)
					{
						fillAmount = GVar.Instance.GetFillAmount(GVar.Instance.playerBase.maxSupplyStorage, (xUnit - 1));
					}
					else
					{
						fillAmount = GVar.Instance.GetFillFullAmount(GVar.Instance.user.supplies, GVar.Instance.playerBase.maxSupplyStorage);
					}
				}
				else
				{
					if (xUnit == 1 || xUnit == 2)
					{
						fillAmount = GVar.Instance.GetFillAmount(GVar.Instance.playerBase.maxCoinsStorage, (xUnit - 1));
					}
					else
					{
						fillAmount = GVar.Instance.GetFillFullAmount(GVar.Instance.user.coins, GVar.Instance.playerBase.maxCoinsStorage);
					}
				}
				GameResource gameResource = new GameResource(Functions.CalculateResourcesToMedals(fillAmount), GameResource.ResourceType.Medals);
				
				string colorPriceText = string.Empty;
				if (!GVar.Instance.user.CanAfford(gameResource))
				{
					colorPriceText = ColorHelper.ColorToNguiHex(ColorHelper.negativeRed);
				}
				editTarget.Find("Price").GetComponent<UILabel>().text = colorPriceText + StringHelper.GetSpaceToResourceAmount(gameResource.amount) + gameResource.GetTypeNguiIcon();
			}
			editTarget.Find("Amount").GetComponent<UILabel>().text = string.Empty;
		}
		// The Buy button becomes "Buy <enum value>", which ShopSelectBuildingButtonClicked casts
		// back to TreasureItems.
		editTarget.Find("Buy").name = "Buy " + itemNumber;

		UISprite itemIcon = editTarget.Find("IconPos").gameObject.AddComponent<UISprite>();
		if (tItem == TreasureItems.BuyVIP01 || tItem == TreasureItems.BuyVIP02)
		{
			itemIcon.atlas = ControllerHelper.atlasHandler.Atlas_Vip;
			itemIcon.depth = editTarget.Find("Sprite - Bling").GetComponent<UISprite>().depth + 1;
			GUIHelper.SetSpriteNameAndSnap(itemIcon, SpriteNameHelper.GetShopTreasureSprite(tItem));
			itemIcon.transform.localPosition = new Vector3(1f, -1f, 0.0f);
			itemIcon.transform.localScale *= 1.52f;
		}
		else
		{
			itemIcon.atlas = ControllerHelper.atlasHandler.Atlas_Shop;
			itemIcon.depth = editTarget.Find("Sprite - Bling").GetComponent<UISprite>().depth + 1;
			GUIHelper.SetSpriteNameAndSnap(itemIcon, SpriteNameHelper.GetShopTreasureSprite(tItem));
			itemIcon.transform.localPosition = Vector3.zero;
			itemIcon.transform.localScale *= 1.25f;
		}

		// Icon size is scaled after snapping and rounded up. For example, a 100×100 medal icon
		// becomes 140×140 on a phone-height UI and 80×80 otherwise.
		if (tItem.ToString().StartsWith("BuyMedalsFromIAP"))
		{
			if (AspectRatioHelper.IsUIRootIphoneHeight())
			{
				itemIcon.width = Mathf.CeilToInt(itemIcon.width * scaleFactorShopTreasureMedalsIphone);
				itemIcon.height = Mathf.CeilToInt(itemIcon.height * scaleFactorShopTreasureMedalsIphone);
			}
			else {
				itemIcon.width = Mathf.CeilToInt(itemIcon.width * scaleFactorShopTreasureMedalsIpad);
				itemIcon.height = Mathf.CeilToInt(itemIcon.height * scaleFactorShopTreasureMedalsIpad);
			}
		}
		else
		{
			if (AspectRatioHelper.IsUIRootIphoneHeight())
			{
				itemIcon.width = Mathf.CeilToInt(itemIcon.width * scaleFactorShopTreasureOthersIphone);
				itemIcon.height = Mathf.CeilToInt(itemIcon.height * scaleFactorShopTreasureOthersIphone);
			}
			else
			{
				itemIcon.width = Mathf.CeilToInt(itemIcon.width * scaleFactorShopTreasureOthersIpad);
				itemIcon.height = Mathf.CeilToInt(itemIcon.height * scaleFactorShopTreasureOthersIpad);
			}
		}

		//Hide for time 0
		if ((int)tItem > 2)
		{
			editTarget.Find("Duration").GetComponent<UILabel>().text = string.Empty;
		}
		editTarget.Find("Sprite - Clock").gameObject.SetActive(false);
	}
	void SetDiscountToTreasure(Transform target, int medalsAmountNormal)
	{
		// Splits SHOP_OFFER_NOW at its {0} placeholder into the words before and after the number,
		// which go in separate labels around the doubled amount; for example, 500 medals shows
		// 1000. The text must contain {0}, otherwise reading element [1] throws.
		target.Find("DiscountParent").gameObject.SetActive(true);
		string nowTextLT = TextManager.GetText("SHOP_OFFER_NOW");
		string nowText = nowTextLT.Replace("{0}", "|").Split('|')[0];
		string medalsText = nowTextLT.Replace("{0}", "|").Split('|')[1];
		target.Find("DiscountParent/DiscountStar/NewAmount").GetComponent<UILabel>().text = (medalsAmountNormal * 2).ToString();
		GUIHelper.ChangeToAsianFontIfNeeded(target.Find("DiscountParent/DiscountStar/TextNow").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		target.Find("DiscountParent/DiscountStar/TextNow").GetComponent<UILabel>().text = nowText;
		GUIHelper.ChangeToAsianFontIfNeeded(target.Find("DiscountParent/DiscountStar/TextMedals").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		target.Find("DiscountParent/DiscountStar/TextMedals").GetComponent<UILabel>().text = medalsText;
	}

	void UpdateResourceFillItems()
	{
		// Only cards recorded by FillTreasureItem for the list on screen are repriced, and the
		// record is empty after ReturnToCategories. Prices use the same fill formulas as
		// FillTreasureItem.
		for(int i = 0; i < treasureTransforms.Count; i++)
		{
			string tiString = treasureTransforms[i].tItem.ToString();
			int xUnit = int.Parse(tiString.Split('0')[1]);

			//We remove the offerparent if it is there!
			if(tiString.StartsWith("BuyMedalsFromIAP"))
			{
				if (GVar.Instance.user.IsOneTimeOfferOn(GVar.Instance.timestamp))
				{
					SetDiscountToTreasure(treasureTransforms[i].treasureTransform, GVar.Instance.GetMedalsAmountWithIapBundleId(GVar.Instance.iapProducts[treasureTransforms[i].itemNumber - 3]));
				} else if(treasureTransforms[i].treasureTransform != null){
					treasureTransforms[i].treasureTransform.Find("DiscountParent").gameObject.SetActive(false);
				}
				continue;
			}

			//change values of fill menus
			if(tiString.StartsWith("BuyAllianceMoney"))
			{
				int fillAmount;
				if (xUnit == 1 || xUnit == 2)
				{
					fillAmount = GVar.Instance.GetFillAmount(GVar.Instance.playerBase.maxAllianceMoneyStorage, (xUnit - 1));
				}
				else
				{
					fillAmount = GVar.Instance.GetFillFullAmount(GVar.Instance.user.allianceMoney, GVar.Instance.playerBase.maxAllianceMoneyStorage);
				}
				
				GameResource gameResource = new GameResource(Functions.CalculateAllianceMoneyToMedals(fillAmount), GameResource.ResourceType.Medals);
				
				string colorPriceText = string.Empty;
				if (!GVar.Instance.user.CanAfford(gameResource))
				{
					colorPriceText = ColorHelper.ColorToNguiHex(ColorHelper.negativeRed);
				}
				treasureTransforms[i].treasureTransform.Find("Price").GetComponent<UILabel>().text = colorPriceText + StringHelper.GetSpaceToResourceAmount(gameResource.amount) + gameResource.GetTypeNguiIcon();
			}
			else if (treasureTransforms[i].tItem != TreasureItems.BuyVIP01 && treasureTransforms[i].tItem != TreasureItems.BuyVIP02)
			{
				int fillAmount;
				if (tiString.StartsWith("BuySteel"))
				{
					if (xUnit == 1 || xUnit == 2)
					{
						fillAmount = GVar.Instance.GetFillAmount(GVar.Instance.playerBase.maxSupplyStorage, (xUnit - 1));
					}
					else
					{
						fillAmount = GVar.Instance.GetFillFullAmount(GVar.Instance.user.supplies, GVar.Instance.playerBase.maxSupplyStorage);
					}
				}
				else if (xUnit == 1 || xUnit == 2)
				{
					fillAmount = GVar.Instance.GetFillAmount(GVar.Instance.playerBase.maxCoinsStorage, (xUnit - 1));
				}
				else
				{
					fillAmount = GVar.Instance.GetFillFullAmount(GVar.Instance.user.coins, GVar.Instance.playerBase.maxCoinsStorage);
				}
				GameResource gameResource = new GameResource(Functions.CalculateResourcesToMedals(fillAmount), GameResource.ResourceType.Medals);
				
				string colorPriceText = string.Empty;
				if (!GVar.Instance.user.CanAfford(gameResource))
				{
					colorPriceText = ColorHelper.ColorToNguiHex(ColorHelper.negativeRed);
				}
				treasureTransforms[i].treasureTransform.Find("Price").GetComponent<UILabel>().text = colorPriceText + StringHelper.GetSpaceToResourceAmount(gameResource.amount) + gameResource.GetTypeNguiIcon();
			}
			//Turn these to greyed if already bigger then the warehouses
			if (!ShouldWeShowThisTreasureItem(treasureTransforms[i].tItem) && !treasureTransforms[i].isDisabled)
			{
				TurnShieldItemDisabled(treasureTransforms[i].treasureTransform);
				treasureTransforms[i].isDisabled = true;
			}

		}
	}

	void FillShieldItem(Transform editTarget, int itemNumber)
	{
		//No infobutton for shields
		editTarget.Find("InfoButton").gameObject.SetActive(false);
		GUIHelper.ChangeToAsianFontIfNeeded(editTarget.Find("Name").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		editTarget.Find("Name").GetComponent<UILabel>().text = LocalizationHelper.GetLocalizedBuyableShieldName(itemNumber);
		editTarget.Find("Name").GetComponent<UILabel>().color = ColorHelper.goldenIapColor;
		// The price is in medals, so the affordability check and the red prefix work as for
		// treasure cards.
		GameResource gameResource = new GameResource(GVar.Instance.GetBuyableShieldPrice(itemNumber), GameResource.ResourceType.Medals);

		string colorPriceText = string.Empty;
		if (!GVar.Instance.user.CanAfford(gameResource))
		{
			colorPriceText = ColorHelper.ColorToNguiHex(ColorHelper.negativeRed);
		}
		editTarget.Find("Price").GetComponent<UILabel>().text = colorPriceText + StringHelper.GetSpaceToResourceAmount(gameResource.amount) + StringHelper.medalsTag;

		// Adds SpeedItemCount so shield ids come after speed ids in the shared Shield list; the
		// click handler subtracts it again.
		editTarget.Find("Buy").name = "Buy " + (itemNumber + PaySDK.SpeedItemCount);

		UISprite itemIcon = editTarget.Find("IconPos").gameObject.AddComponent<UISprite>();
		itemIcon.atlas = editTarget.Find("Sprite - Bling").GetComponent<UISprite>().atlas;
		itemIcon.depth = editTarget.Find("Sprite - Bling").GetComponent<UISprite>().depth + 1;
		GUIHelper.SetSpriteNameAndSnap(itemIcon, SpriteNameHelper.GetShieldShopSprite(itemNumber));

		//Hide for shield
		editTarget.Find("Amount").GetComponent<UILabel>().text = string.Empty;
		editTarget.Find("Duration").GetComponent<UILabel>().text = string.Empty;
		editTarget.Find("Sprite - Clock").gameObject.SetActive(false);
		// While the cooldown end lies in the future, the card is greyed and shows the time left.
		// Otherwise it shows the cooldown length in days.
		if (GVar.Instance.user.GetBuyableShieldCooldownEndTime(itemNumber) > GVar.Instance.timestamp)
		{
			TurnShieldItemDisabled(editTarget);
			GUIHelper.ChangeToAsianFontIfNeeded(editTarget.Find("ShieldCooldownLabel").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			editTarget.Find("ShieldCooldownLabel").GetComponent<UILabel>().text = TextManager.GetText("AVAILABLE_AFTER_COLON") + TimerHandler.GetStringFromTimeSpan(GVar.Instance.user.GetBuyableShieldCooldownEndTime(itemNumber) - GVar.Instance.timestamp, 2);
			GUIHelper.ChangeToAsianFontIfNeeded(editTarget.Find("ShieldCooldownValue").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			editTarget.Find("ShieldCooldownValue").GetComponent<UILabel>().text = string.Empty;
		}
		else
		{
			GUIHelper.ChangeToAsianFontIfNeeded(editTarget.Find("ShieldCooldownLabel").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			editTarget.Find("ShieldCooldownLabel").GetComponent<UILabel>().text = TextManager.GetText("COOLDOWN_COLON") + " " + ColorHelper.ColorToNguiHex(ColorHelper.cooldownOrange) + GVar.Instance.GetBuyableShieldCoolDown(itemNumber).ToString() + TextManager.GetText("DAY_ABBREVIATION");
			editTarget.Find("ShieldCooldownValue").GetComponent<UILabel>().text = string.Empty;
		}
	}

	void FillSpeedItem(Transform editTarget, int itemNumber)
	{
		//No infobutton for speed items
		editTarget.Find("InfoButton").gameObject.SetActive(false);
		GUIHelper.ChangeToAsianFontIfNeeded(editTarget.Find("Name").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		editTarget.Find("Name").GetComponent<UILabel>().text = LocalizationHelper.GetLocaliszedBuyableSpeedName(itemNumber);
		editTarget.Find("Name").GetComponent<UILabel>().color = ColorHelper.goldenIapColor;
		GUIHelper.ChangeToAsianFontIfNeeded(editTarget.Find("Amount").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		editTarget.Find("Amount").GetComponent<UILabel>().text = LocalizationHelper.GetLocaliszedBuyableSpeedDescription(itemNumber);
		// The speed-item price comes from PaySDK and is shown with the currency tag, not as
		// medals.
		editTarget.Find("Price").GetComponent<UILabel>().text = string.Empty + PaySDK.getSpeedItemPrice(itemNumber) + StringHelper.rmb_yuanTag;
		editTarget.Find("Price").GetComponent<UILabel>().color = ColorHelper.goldenIapColor;

		// The plain speed index becomes the button name. UpdateSpeedItems finds the button as "Buy
		// <index>", so this rename must come before the call at the end.
		editTarget.Find("Buy").name = "Buy " + (itemNumber);

		UISprite itemIcon = editTarget.Find("IconPos").gameObject.AddComponent<UISprite>();
		itemIcon.atlas = editTarget.Find("Sprite - Bling").GetComponent<UISprite>().atlas;
		itemIcon.depth = editTarget.Find("Sprite - Bling").GetComponent<UISprite>().depth + 1;
		GUIHelper.SetSpriteNameAndSnap(itemIcon, SpriteNameHelper.GetSpeedShopSprite(itemNumber));
		itemIcon.transform.localScale *= 1.2f;

		editTarget.Find("AmountMedals").GetComponent<UILabel>().text = string.Empty;

		editTarget.Find("Duration").GetComponent<UILabel>().text = string.Empty;
		editTarget.Find("Sprite - Clock").gameObject.SetActive(false);
		UpdateSpeedItems(itemNumber, editTarget);
	}

	void UpdateSpeedItems(int itemNumber, Transform editTarget = null)
	{
        // Without a target it works only while the Shield list is showing, and it takes the card
        // at the same index in buildingCardContents. That works because speed cards are added
        // first.
        if (editTarget == null)
        {
            if (currentShopCategory != ShopCategories.Shield)
                return;
            editTarget = buildingCardContents[itemNumber].front.transform;
        }

		float localOwnedRate = 0f;
		bool localIsSpeedUpMax = false;
		// Items 0, 1 and 2 map to build, steel and gold speed-up; any other number keeps rate 0
		// and counts as not maxed.
		if (itemNumber == 0)
		{
			localOwnedRate = GVar.Instance.user.BuildSpeedUp;
			if (GVar.Instance.isSpeedUpMax(GVar.SpeedUp.BuildSpeed))
				localIsSpeedUpMax = true;
		}
		else if (itemNumber == 1)
		{
			localOwnedRate = GVar.Instance.user.SteelSpeedUp;
			if (GVar.Instance.isSpeedUpMax(GVar.SpeedUp.SteelSpeed))
				localIsSpeedUpMax = true;
		}
		else if (itemNumber == 2)
		{
			localOwnedRate = GVar.Instance.user.GoldSpeedUp;
			if (GVar.Instance.isSpeedUpMax(GVar.SpeedUp.GoldSpeed))
				localIsSpeedUpMax = true;
		}


		//now the description update
		GUIHelper.ChangeToAsianFontIfNeeded(editTarget.Find("ShieldCooldownLabel").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		// The owned rate is shown as whole percent, and the cast truncates: 0.255 shows 25.
		editTarget.Find("ShieldCooldownLabel").GetComponent<UILabel>().text = string.Format(TextManager.GetText("SpeedUpText"), (int)(localOwnedRate * 100));
		editTarget.Find("ShieldCooldownValue").GetComponent<UILabel>().text = string.Empty;

		// At the maximum, the button and bling switch to their grey sprites, the particle effect
		// turns on and the header hides; otherwise all of these are restored.
		if (localIsSpeedUpMax == true) //then we have to update the panel with no price grey text "MAX" stuff
		{
			GUIHelper.ChangeToAsianFontIfNeeded(editTarget.Find("Price").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			editTarget.Find("Price").GetComponent<UILabel>().text = TextManager.GetText("SpeedUpMaxText");
			editTarget.Find("Buy " + itemNumber + "/Sprite - BG").GetComponent<UISprite>().spriteName = "HD_shop_small_BG_G";
			editTarget.Find("Buy " + itemNumber).GetComponent<UIButton>().normalSprite = "HD_shop_small_BG_G";
			editTarget.Find("Sprite - Bling").GetComponent<UISprite>().spriteName = "HD_shop_image_BG_bling_50percent_G";
			editTarget.Find("Buy " + itemNumber + "/Sprite - BG/Particle System").gameObject.SetActive(true);
			editTarget.Find("Sprite - Header").gameObject.SetActive(false);
		}
		else
		{
			editTarget.Find("Buy " + itemNumber + "/Sprite - BG").GetComponent<UISprite>().spriteName = "HD_shop_small_BG";
			editTarget.Find("Buy " + itemNumber).GetComponent<UIButton>().normalSprite = "HD_shop_small_BG";
			editTarget.Find("Sprite - Bling").GetComponent<UISprite>().spriteName = "HD_shop_image_BG_bling_50percent";
			editTarget.Find("Buy " + itemNumber + "/Sprite - BG/Particle System").gameObject.SetActive(false);
			editTarget.Find("Sprite - Header").gameObject.SetActive(true);
		}
	}
	void RemoveItemsFromShopScroll()
	{
		// Destroys every object under the shop scroll whose name contains "Shop", which covers all
		// cloned rows and cards. The inactive template is not returned by GetComponentsInChildren.
		// Destroy completes at the end of the frame.
		Transform[] childrenTransforms = ourShopScroll.GetComponentsInChildren<Transform>();
		for (int i = 0; i < childrenTransforms.Length; ++i)
		{
			if (childrenTransforms[i].name.Contains("Shop"))
			{
				Destroy(childrenTransforms[i].gameObject);
			}
		}
	}

	void RemoveBotFromClonable(GameObject objectToHandle)
	{
		NGUITools.Destroy(objectToHandle);
	}

	public void SwapToCategory(ShopCategories selection)
	{
		// Updates state before filling, then resets the scroll so the new list starts at the top.
		// It does not remove existing cards; ReturnToCategories does that.
		isCategoryVisible = false;
		currentShopCategory = selection;
		ourShopScroll.SetActive(true);
		ourCategoriesScroll.SetActive(false);
		backButton.gameObject.SetActive(true);
		FillOutCategoryMenu(selection);
		ourShopScroll.GetComponent<UIScrollView>().ResetPosition();

		GUIHelper.ChangeToAsianFontIfNeeded(shopTopic, parentScript.asianFontLoader.LoadCorrectAsianFont());
		shopTopic.text = LocalizationHelper.GetShopCategoryText(selection);
		parentScript.startNoActionTimer();
	}

	void ReturnToCategories()
	{
		// Tears down the current list and its treasure records, shows the chooser again and tells
		// the tutorial sub-menu about the change.
		RemoveItemsFromShopScroll();
		treasureTransforms.Clear();
		ourShopScroll.SetActive(false);
		ourCategoriesScroll.SetActive(true);
		isCategoryVisible = true;
		backButton.gameObject.SetActive(false);
		ControllerHelper.inGameGUIController.tutorialSubMenu.BackToCategories();

		GUIHelper.ChangeToAsianFontIfNeeded(shopTopic, parentScript.asianFontLoader.LoadCorrectAsianFont());
		shopTopic.text = TextManager.GetText("SHOP_TOPIC");
		removeAdsParent.SetActive(false);
	}

	private int GetShieldDuration(int number)
	{
		return 0;
	}

	public void HandleAndroidBackButton()
	{
		// The back button is visible only while a card list is showing, so the hardware back key
		// steps back to the chooser first and closes the shop from there.
		if (backButton.gameObject.activeSelf)
		{
			ShopBackButtonClicked();
		}
		else
		{
			ShopCloseButtonClicked();
		}
	}

	#region ButtonFunctions
	public void ShopButtonClicked()
	{
		// This debounce uses the parent's HUD click time, not the shop's own.
		if (!GUIHelper.IsGoodClickTimeFor(ref parentScript.mainHudLastClickTime)) { return; }

		if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
		{
			// During the tutorial, steps 44 to 65 block the shop entirely. Outside that range only
			// the listed steps may open it.
			if ((int)GVar.Instance.user.tutorial.currentStep > 43 && (int)GVar.Instance.user.tutorial.currentStep < 66)
			{
				return;
			}
			//We have to still allow the first 6 buildings as in the design, and the vault and steelyard
			else
			{
				TutorialStep ts = GVar.Instance.user.tutorial.currentStep;
				if(	ts != TutorialStep.GoldMine2 &&
					ts != TutorialStep.SteelMill2 &&
					ts != TutorialStep.MgTower1 &&
					ts != TutorialStep.Barracks2 &&
					ts != TutorialStep.Engineer2 &&
					ts != TutorialStep.Vault2 &&
					ts != TutorialStep.SteelYard1)
				{
					return;
				}
			}
		}

		// Before the state switch, any building being placed is reset and an open OK/Cancel prompt
		// is cancelled.
		if (ControllerHelper.touchClicker != null)
		{
			ControllerHelper.touchClicker.ResetBuildingPositionIfBuildingIsSelected();
		}

		parentScript.PressCancelIfOkAndCancelIsOpen();
		parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Shop);
		// The shop always opens at the category chooser.
		ReturnToCategories();
	}

	public void BuyEngineersButtonClicked()
	{
		// Shortcut that opens the Resources list and, on phones, scrolls to the card named "Shop
		// 05". It is blocked during the tutorial.
		if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
		{
			return;
		}

		if (!GUIHelper.IsGoodClickTimeFor(ref shopSubMenuLastClickTime)) { return; }

		if (ControllerHelper.touchClicker != null)
		{
			ControllerHelper.touchClicker.ResetBuildingPositionIfBuildingIsSelected();
		}

		parentScript.PressCancelIfOkAndCancelIsOpen();
		parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Shop);
		SwapToCategory(ShopCategories.Resources);

		if (!isTablet)
		{
			ScrollToEngineerBuilding();
		}
	}

	public void BuyShieldButtonClicked()
	{
		// Opens the Shield list and, on phones, scrolls to "Shop 04". It is blocked during the
		// tutorial.
		if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
		{
			return;
		}

		if (!GUIHelper.IsGoodClickTimeFor(ref shopSubMenuLastClickTime)) { return; }
		if (ControllerHelper.touchClicker != null)
		{
			ControllerHelper.touchClicker.ResetBuildingPositionIfBuildingIsSelected();
		}

		parentScript.PressCancelIfOkAndCancelIsOpen();
		parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Shop);
		SwapToCategory(ShopCategories.Shield);

		if (!isTablet)
		{
			ScrollToShield();
		}
	}

	public void BuyMedalsButtonClicked()
	{
		// Opens the Treasure list directly. It is blocked during the tutorial.
		if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
		{
			return;
		}

		if (!GUIHelper.IsGoodClickTimeFor(ref shopSubMenuLastClickTime)) { return; }

		if (ControllerHelper.touchClicker != null)
		{
			ControllerHelper.touchClicker.ResetBuildingPositionIfBuildingIsSelected();
		}

		parentScript.PressCancelIfOkAndCancelIsOpen();
		parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Shop);
		SwapToCategory(ShopCategories.Treasure);
	}

	public void ShopCloseButtonClicked()
	{
		if (!GUIHelper.IsGoodClickTimeFor(ref shopSubMenuLastClickTime)) { return; }
		// Closing is refused while the finish-with-medals popup is visible.
		if (parentScript != null && parentScript.IsFinishWithMedalsVisible())
		{
			Debug.Log("Finish popup visible, don't go back!!");
			return;
		}
		
		CloseShopSubmenu();
	}

	public void ShopBackButtonClicked()
	{
		if (!GUIHelper.IsGoodClickTimeFor(ref shopSubMenuLastClickTime)) { return; }

		if (parentScript != null && parentScript.IsFinishWithMedalsVisible())
		{
			Debug.Log("Finish popup visible, don't go back!!");
			return;
		}
		ReturnToCategories();
	}

	public void ShopSelectBuildingButtonClicked(GameObject caller)
	{
		if (!GUIHelper.IsGoodClickTimeFor(ref shopSubMenuLastClickTime)) { return; }

		if (caller.name.Contains("Buy"))
		{
			// Buy buttons are named "Buy <n>". In building lists n is a building type value, in
			// Treasure it is a TreasureItems value, and in Shield it is a speed index or
			// SpeedItemCount plus a shield index.
			string[] splitParams = caller.name.Split(' ');
			int xUnit = int.Parse(splitParams[1]);
			Base.BuildingType bt = (Base.BuildingType)xUnit;
			switch (currentShopCategory)
			{
			// Army, Defence and Decorations go straight to placement without tutorial gating.
			case ShopCategories.Army:
			case ShopCategories.Defence:
			case ShopCategories.Decorations:
				selectedShopBuildingType = bt;
				SetupBuildingToMapAndShowOkCancelIfPossible();
				break;
			case ShopCategories.Resources:
				// Tutorial gating by step number: below 9 only OilWell, 9–16 only SupplyFactory,
				// 17–30 only Bunker, 31–69 only ConstructionYard, 70–76 only Vault and 77–82 only
				// SupplyDepot. From step 83 on, any card passes.
				if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
				{
					if ((int)GVar.Instance.user.tutorial.currentStep < 9)
					{
						if (bt != Base.BuildingType.OilWell)
						{
							return;
						}
					}
					else if ((int)GVar.Instance.user.tutorial.currentStep < 17)
					{
						if (bt != Base.BuildingType.SupplyFactory)
						{
							return;
                        }
					}
                    else if((int)GVar.Instance.user.tutorial.currentStep <31){
                        if (bt != Base.BuildingType.Bunker){
                            return;
                        }
                    }
					else if ((int)GVar.Instance.user.tutorial.currentStep < 70)
					{
						if (bt != Base.BuildingType.ConstructionYard)
						{
							return;
						}
                    }
                    else if((int)GVar.Instance.user.tutorial.currentStep < 77 ){
                        if (bt != Base.BuildingType.Vault){
                            return;
                        }
                    }
                    else if ((int)GVar.Instance.user.tutorial.currentStep < 83){
                        if (bt != Base.BuildingType.SupplyDepot){
                            return;
                        }
                    }
				}

				//Checking of VIP Related Actions
				if(bt == Base.BuildingType.ConstructionYard_VIP && !GVar.Instance.user.avalableVip())
				{
					parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.MothCardSell);
					return;
				}

				selectedShopBuildingType = bt;
				SetupBuildingToMapAndShowOkCancelIfPossible();

				break;
			case ShopCategories.Treasure:
				TreasureItems ti = (TreasureItems)xUnit;
				// xUnit2 is the trailing unit number, so BuyGold02 gives 2.
				int xUnit2 = int.Parse(ti.ToString().Split('0')[1]);

				//Buy medals from iap
				if (ti.ToString().StartsWith("BuyMedals"))
				{
					if (IAPAgent.CanPurchasesBeDone())
					{
						IAPAgent.PuchaseMedals(xUnit2);
					}
				}
				else if (ti == TreasureItems.BuyVIP01)
				{
					if (IAPAgent.CanPurchasesBeDone())
					{
						IAPAgent.PurchaseVip();
					}
				}
				else if (ti == TreasureItems.BuyVIP02)
				{
					if (IAPAgent.CanPurchasesBeDone())
					{
						IAPAgent.PurchaseVip2();
					}
				}
				//Buy full warehouse for medals
				else
				{
					if (ti.ToString().StartsWith("BuySteel"))
					{
						int fillAmount;
						if (xUnit2 == 1 || xUnit2 == 2)
						{
							fillAmount = GVar.Instance.GetFillAmount(GVar.Instance.playerBase.maxSupplyStorage, (xUnit2 - 1));
						}
						else
						{
							fillAmount = GVar.Instance.GetFillFullAmount(GVar.Instance.user.supplies, GVar.Instance.playerBase.maxSupplyStorage);
						}
						//If they are bought, then they should be disabled and we cant buy them anymore
						if (xUnit2 == 1 && !ShouldWeShowThisTreasureItem(TreasureItems.BuySteel01))
						{
							parentScript.ShowRedNotificationText(TextManager.GetText("NOT_ENOUGH_SPACE_FOR_RESOURCES"), typeof(ShopSubMenu).ToString());
							return;
						}
						if (xUnit2 == 2 && !ShouldWeShowThisTreasureItem(TreasureItems.BuySteel02))
						{
							parentScript.ShowRedNotificationText(TextManager.GetText("NOT_ENOUGH_SPACE_FOR_RESOURCES"), typeof(ShopSubMenu).ToString());
							return;
						}
						if (!ShouldWeShowThisTreasureItem(TreasureItems.BuySteel03))
						{
							parentScript.ShowRedNotificationText(TextManager.GetText("NOT_ENOUGH_SPACE_FOR_RESOURCES"), typeof(ShopSubMenu).ToString());
							return;
						}

						// The pending resource is stored so TreasureBuyAfterPopupOk can finish the
						// purchase after the popup's OK.
						gameResourceToBuyAfterOk = new GameResource(fillAmount, GameResource.ResourceType.Supplies);

						//Say if the player can afford it
						bool CanAfford = GVar.Instance.user.CanBuyWithMedals(gameResourceToBuyAfterOk);
						//If he cannot afford it, lets automate the buy medals popup for him
						if (!CanAfford)
						{
							// When medals fall short, the popup gets the shortfall, needed minus
							// owned: 120 needed and 45 owned passes 75.
							parentScript.finishWithMedalsPopup.SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(gameResourceToBuyAfterOk) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
						}
						else
						{
							parentScript.finishWithMedalsPopup.ShowResourceBuyConfirmationPopup(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(gameResourceToBuyAfterOk), gameResourceToBuyAfterOk);
						}
						break;
					}
					else if (ti.ToString().StartsWith("BuyGold"))
					{
						int fillAmount;
						if (xUnit2 == 1 || xUnit2 == 2)
						{
							fillAmount = GVar.Instance.GetFillAmount(GVar.Instance.playerBase.maxCoinsStorage, (xUnit2 - 1));
						}
						else
						{
							fillAmount = GVar.Instance.GetFillFullAmount(GVar.Instance.user.coins, GVar.Instance.playerBase.maxCoinsStorage);
						}
						//If they are bought, then they should be disabled and we cant buy them anymore
						if (xUnit2 == 1 && !ShouldWeShowThisTreasureItem(TreasureItems.BuyGold01))
						{
							parentScript.ShowRedNotificationText(TextManager.GetText("NOT_ENOUGH_SPACE_FOR_RESOURCES"), typeof(ShopSubMenu).ToString());
							return;
						}
						if (xUnit2 == 2 && !ShouldWeShowThisTreasureItem(TreasureItems.BuyGold02))
						{
							parentScript.ShowRedNotificationText(TextManager.GetText("NOT_ENOUGH_SPACE_FOR_RESOURCES"), typeof(ShopSubMenu).ToString());
							return;
						}
						if (!ShouldWeShowThisTreasureItem(TreasureItems.BuyGold03))
						{
							parentScript.ShowRedNotificationText(TextManager.GetText("NOT_ENOUGH_SPACE_FOR_RESOURCES"), typeof(ShopSubMenu).ToString());
							return;
						}

						gameResourceToBuyAfterOk = new GameResource(fillAmount, GameResource.ResourceType.Coins);

						//Say if the player can afford it
						bool CanAfford = GVar.Instance.user.CanBuyWithMedals(gameResourceToBuyAfterOk);
						//If he cannot afford it, lets automate the buy medals popup for him
						if (!CanAfford)
						{
							parentScript.finishWithMedalsPopup.SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(gameResourceToBuyAfterOk) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
						}
						else
						{
							parentScript.finishWithMedalsPopup.ShowResourceBuyConfirmationPopup(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(gameResourceToBuyAfterOk), gameResourceToBuyAfterOk);
						}
						break;
					}
					else if (ti.ToString().StartsWith("BuyAllianceMoney"))
					{
						int fillAmount;

						if (xUnit2 == 1 || xUnit2 == 2)
						{
							fillAmount = GVar.Instance.GetFillAmount(GVar.Instance.playerBase.maxAllianceMoneyStorage, (xUnit2 - 1));
						}
						else
						{
							fillAmount = GVar.Instance.GetFillFullAmount(GVar.Instance.user.allianceMoney, GVar.Instance.playerBase.maxAllianceMoneyStorage);
						}
						//If they are bought, then they should be disabled and we cant buy them anymore
						if (xUnit2 == 1 && !ShouldWeShowThisTreasureItem(TreasureItems.BuyAllianceMoney01))
						{
							parentScript.ShowRedNotificationText(TextManager.GetText("NOT_ENOUGH_SPACE_FOR_RESOURCES"), typeof(ShopSubMenu).ToString());
							return;
						}
						if (xUnit2 == 2 && !ShouldWeShowThisTreasureItem(TreasureItems.BuyAllianceMoney02))
						{
							parentScript.ShowRedNotificationText(TextManager.GetText("NOT_ENOUGH_SPACE_FOR_RESOURCES"), typeof(ShopSubMenu).ToString());
							return;
						}
						if (!ShouldWeShowThisTreasureItem(TreasureItems.BuyAllianceMoney03))
						{
							parentScript.ShowRedNotificationText(TextManager.GetText("NOT_ENOUGH_SPACE_FOR_RESOURCES"), typeof(ShopSubMenu).ToString());
							return;
						}

						gameResourceToBuyAfterOk = new GameResource(fillAmount, GameResource.ResourceType.AllianceMoney);

						//Say if the player can afford it
						bool CanAfford = GVar.Instance.user.CanBuyWithMedals(gameResourceToBuyAfterOk);
						//If he cannot afford it, lets automate the buy medals popup for him
						if (!CanAfford)
						{
							parentScript.finishWithMedalsPopup.SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(gameResourceToBuyAfterOk) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
						}
						else
						{
							parentScript.finishWithMedalsPopup.ShowResourceBuyConfirmationPopup(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(gameResourceToBuyAfterOk), gameResourceToBuyAfterOk);
						}
						break;
					}
				}
				// The resource branches break out of the switch above, so this refresh runs only
				// after the medal and VIP purchase branches.
				UpdateResourceFillItems();
				UpdateResourceLabels();
				break;
			case ShopCategories.Shield:
				Debug.Log("Buy shield: " + xUnit);

				// Ids below SpeedItemCount are speed items bought through IAP; higher ids become
				// shield indices after the offset is subtracted. For example, with SpeedItemCount
				// 3, "Buy 4" is shield 1.
				if (xUnit < PaySDK.SpeedItemCount)
					BuySpeedItem(xUnit);
                else
                {
					xUnit -= PaySDK.SpeedItemCount;
					GameResource shieldPrice = new GameResource(GVar.Instance.GetBuyableShieldPrice(xUnit), GameResource.ResourceType.Medals);
					//Shield is still in cooldown so return
					if (GVar.Instance.user.buyableShieldCooldowns[xUnit] > GVar.Instance.timestamp)
					{
						return;
					}
					if (!GVar.Instance.user.CanAfford(shieldPrice))
					{
						parentScript.finishWithMedalsPopup.SetGoToShopAction(shieldPrice.amount - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
					}
					else
					{
						// The shield index is stored so ShieldBuyAfterPopupOk can complete this
						// purchase after OK.
						shieldToBuyAfterOk = xUnit;
						parentScript.finishWithMedalsPopup.ShowShieldConfirmationPopup(GVar.Instance.GetBuyableShieldDuration(xUnit), shieldPrice.amount);
					}
				}
				break;
			}
		}
	}

	public void TreasureBuyAfterPopupOk()
	{
		// Completes the purchase stored by ShopSelectBuildingButtonClicked.
		// gameResourceToBuyAfterOk starts null, so this must not run before such a popup has been
		// opened.
		GVar.Instance.user.BuyWithMedals(gameResourceToBuyAfterOk);
		parentScript.ShowPositiveNotificationText(string.Format(LocalizationHelper.GetResourceFilledMessage(gameResourceToBuyAfterOk.type), StringHelper.GetSpaceToResourceAmount(gameResourceToBuyAfterOk.amount)), typeof(ShopSubMenu).ToString(), ColorHelper.positivePopupText);
		UpdateResourceFillItems();
		UpdateResourceLabels();
	}

	public void ShieldBuyAfterPopupOk()
	{
		bool succesful = GVar.Instance.user.BuyShield(shieldToBuyAfterOk, GVar.Instance.timestamp);
		if (succesful)
		{
			// On success, the card's parent (the whole card, both faces) at SpeedItemCount +
			// shield index is greyed and its cooldown text rewritten. On failure nothing changes.
			TurnShieldItemDisabled(buildingCardContents[shieldToBuyAfterOk + PaySDK.SpeedItemCount].front.transform.parent);
			GUIHelper.ChangeToAsianFontIfNeeded(buildingCardContents[shieldToBuyAfterOk + PaySDK.SpeedItemCount].front.transform.Find("ShieldCooldownLabel").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			buildingCardContents[shieldToBuyAfterOk + PaySDK.SpeedItemCount].front.transform.Find("ShieldCooldownLabel").GetComponent<UILabel>().text = TextManager.GetText("AVAILABLE_AFTER_COLON") + TimerHandler.GetStringFromTimeSpan(GVar.Instance.user.GetBuyableShieldCooldownEndTime(shieldToBuyAfterOk) - GVar.Instance.timestamp, 2);
			GUIHelper.ChangeToAsianFontIfNeeded(buildingCardContents[shieldToBuyAfterOk + PaySDK.SpeedItemCount].front.transform.Find("ShieldCooldownValue").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			buildingCardContents[shieldToBuyAfterOk + PaySDK.SpeedItemCount].front.transform.Find("ShieldCooldownValue").GetComponent<UILabel>().text = string.Empty;
			UpdateResourceLabels();
			parentScript.ShowPositiveNotificationText(string.Format(TextManager.GetText("SHIELD_BUY_SUCCEEDED"), GVar.Instance.GetBuyableShieldDuration(shieldToBuyAfterOk)), typeof(ShopSubMenu).ToString(), ColorHelper.positivePopupText);
		}
	}

	public void ShopCategoryClicked(GameObject caller)
	{
		if (!GUIHelper.IsGoodClickTimeFor(ref shopSubMenuLastClickTime)) { return; }

		if (caller.name.Contains("Select"))
		{
			// Tile objects are named "Select <value>". During the tutorial, steps below 24 or from
			// 66 allow only Resources, 24–30 only Defence, 31–42 only Army, and 43–65 any
			// category.
			string[] splitParams = caller.name.Split(' ');
			int xUnit = int.Parse(splitParams[1]);
			ShopCategories shopCategory = (ShopCategories)xUnit;
			//ShopCategories: army, resources, defence, decorations,
			if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
			{
				if ((int)GVar.Instance.user.tutorial.currentStep < 24 || (int)GVar.Instance.user.tutorial.currentStep >= 66)
				{
					if (shopCategory != ShopCategories.Resources)
					{
						return;
					}
				}
				else if ((int)GVar.Instance.user.tutorial.currentStep < 31)
				{
					if (shopCategory != ShopCategories.Defence)
					{
						return;
					}
				}
				else if ((int)GVar.Instance.user.tutorial.currentStep < 43)
				{
					if (shopCategory != ShopCategories.Army)
					{
						return;
					}
				}
			}
			SwapToCategory(shopCategory);
	
			//we need to scroll to engineers for their tutorial wants
			if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
			{
				if (!isTablet)
				{
					if (GVar.Instance.user.tutorial.currentStep.ToString().StartsWith("Engineer"))
					{
						ScrollToEngineerBuilding();
					}
					else if (GVar.Instance.user.tutorial.currentStep.ToString().StartsWith("Vault"))
					{
						ScrollToVaultBuilding();
					}
					else if (GVar.Instance.user.tutorial.currentStep.ToString().StartsWith("SteelYard"))
					{
						ScrollToSteelYardBuilding();
					}
				}
			}
		}
	}



	public void SetupBuildingToMapAndShowOkCancelIfPossible()
	{
		// Checks run in order: nothing selected, HQ prerequisite, decoration XP level, then count
		// against the cap. The first that fails shows its message and stops placement.
		if (selectedShopBuildingType == Base.BuildingType.HQ)
		{
			return;
		}

		//NOT tutorial status OR prev building is at least level 1 -> in tutorial for the first 3 building this is dodged
		if (!GVar.Instance.playerBase.IsBuildingBuildPrerequisiteMet(GVar.Instance.GetBuildingBuildMinimumHqLevel(selectedShopBuildingType)))
		{
			parentScript.ShowRedNotificationText(TextManager.GetText("HQ_REQUIREMENT_NOT_MET"), typeof(ShopSubMenu).ToString());
			return;
		}

		//BUILDING IS DECORATION AND DOESNT HAVE ADEQUATE XP;
		if (GVar.Instance.GetDecorationXpUnlockLevel(selectedShopBuildingType) > GVar.Instance.user.level)
		{
			parentScript.ShowRedNotificationText(TextManager.GetText("XP_REQUIREMENT_NOT_MET"), typeof(ShopSubMenu).ToString());
			return;
		}
		//BUILDING IS NOT DECORATION AND DOESNT HAVE EMOUGH SPACE IN CURRENT HQ_LEVEL 
		int n = GVar.Instance.playerBase.CountBuildingsOfType(selectedShopBuildingType);
		int m = GVar.Instance.GetBuildingMaxAmountInHqLevel(selectedShopBuildingType, GVar.Instance.playerBase.GetHQ().level);
		bool stillIncreasing = GVar.Instance.DoesBuildingAmountStillIncreaseViaHqUpgrade(selectedShopBuildingType, GVar.Instance.playerBase.GetHQ().level);
		// n is the built count and m the cap at the current HQ level; with 2 built and a cap of 2
		// the build is refused. The message names the HQ requirement if a later HQ level raises
		// the cap, otherwise it says the maximum is reached.
		if (n >= m)
		{
			if (stillIncreasing)
			{
				parentScript.ShowRedNotificationText(TextManager.GetText("HQ_REQUIREMENT_NOT_MET"), typeof(ShopSubMenu).ToString());
			}
			else //still no room, but we did reach maximum HQ level
			{
				parentScript.ShowRedNotificationText(TextManager.GetText("ALREADY_BUILT_MAXIMUM_AMOUNT_OF") + LocalizationHelper.GetLocalizedBuildingType(selectedShopBuildingType) + "!", typeof(ShopSubMenu).ToString());
			}
			return;
		}

		GameObject newBuildingToMapGameObject = null;
		int size = 0;
		// The new building is handed to touchClicker for placement, and the shop closes so the map
		// is visible.
		parentScript.ForceDidShopHideContextMenu(false); //we don't want to bring up the contextMenu ATM
		parentScript.SetNewBuildingType(selectedShopBuildingType);
		newBuildingToMapGameObject = ControllerHelper.resourceGUI.GetPrefabByType(selectedShopBuildingType);
		size = GVar.Instance.GetBuildingSize(selectedShopBuildingType);

		ControllerHelper.touchClicker.SetupNewBuilding(newBuildingToMapGameObject, size, selectedShopBuildingType);

		CloseShopSubmenu();
	}

	private void TurnShopItemToDisabled(Transform shopItemToDisable, Base.BuildingType bt)
	{
		// Walks every descendant recursively. Sprites get grey atlases, textures get cached grey
		// materials and labels turn grey; Price drops a leading colour code and swaps coin and
		// alliance icon tags for grey ones.
		foreach (Transform child in shopItemToDisable)
		{
			if (child.GetComponent<UISprite>() != null)
			{
				child.GetComponent<UISprite>().atlas = ControllerHelper.atlasHandler.GetGreyScaledAtlasWithNormal(child.GetComponent<UISprite>().atlas);
			}
			else if (child.GetComponent<UITexture>() != null)
			{
				if (child.GetComponent<UITexture>().material != null)
				{
                    child.GetComponent<UITexture>().material = GetGreyScaleMaterialForAndroid(child.GetComponent<UITexture>().material);
				}
			}
			else if (child.GetComponent<UILabel>() != null)
			{
				child.GetComponent<UILabel>().color = ColorHelper.disabledGreyShop;
				if (child.name == "Price")
				{
					if (child.GetComponent<UILabel>().text.Contains("]"))
					{
						// Keeps the part after the first ']', so a text like "[code]250" becomes
						// "250".
						child.GetComponent<UILabel>().text = child.GetComponent<UILabel>().text.Split(']')[1];
					}
					child.GetComponent<UILabel>().text = child.GetComponent<UILabel>().text.Replace(StringHelper.coinsTag, StringHelper.coinsTagGrey);
					child.GetComponent<UILabel>().text = child.GetComponent<UILabel>().text.Replace(StringHelper.allianceTag, StringHelper.allianceTagGrey);
				}
				else if (child.name == "Name")
				{
					child.GetComponent<UILabel>().color = Color.grey;
				}
				else if (child.name == "Amount")
				{
					// Amount is replaced by the first unmet requirement that applies: the
					// decoration XP level, or else the next HQ level that raises the cap.
					if (GVar.Instance.GetDecorationXpUnlockLevel(bt) > GVar.Instance.user.level)
					{
						int requiredXp = GVar.Instance.GetDecorationXpUnlockLevel(bt);
						child.GetComponent<UILabel>().text = TextManager.GetText("XP_LEVEL") + requiredXp + TextManager.GetText("WHITESPACE_REQUIRED");
					}
					else if (GVar.Instance.DoesBuildingAmountStillIncreaseViaHqUpgrade(bt, GVar.Instance.playerBase.GetHQ().level))
					{
						int nextAmountIncreaseLevel = GVar.Instance.GetNextBuildingAmountIncreaseLevel(bt, GVar.Instance.playerBase.GetHQ().level);
						child.GetComponent<UILabel>().text = LocalizationHelper.GetLocalizedBuildingType(Base.BuildingType.HQ) + " " + TextManager.GetText("LEVEL_SMALL") + " " + nextAmountIncreaseLevel + TextManager.GetText("WHITESPACE_REQUIRED");
					}
				}
			}
			TurnShopItemToDisabled(child, bt);
		}
	}

	private void TurnShieldItemDisabled(Transform shopItemToDisable)
	{
		// The same recursive grey-out, used for shield, speed and treasure cards. Here every label
		// turns grey, loses a leading colour code and swaps medal icon tags for grey ones, and
		// textures switch directly to a greyscale shader.
		foreach (Transform child in shopItemToDisable)
		{
			if (child.GetComponent<UISprite>() != null)
			{
				child.GetComponent<UISprite>().atlas = ControllerHelper.atlasHandler.GetGreyScaledAtlasWithNormal(child.GetComponent<UISprite>().atlas);
			}
			else if (child.GetComponent<UITexture>() != null)
			{
				child.GetComponent<UITexture>().shader = Shader.Find("Unlit/Transparent Greyscale");
			}
			else if (child.GetComponent<UILabel>() != null)
			{
				child.GetComponent<UILabel>().color = Color.gray;
				if (child.GetComponent<UILabel>().text.Contains("]"))
				{
					child.GetComponent<UILabel>().text = child.GetComponent<UILabel>().text.Split(']')[1];
				}
				child.GetComponent<UILabel>().text = child.GetComponent<UILabel>().text.Replace(StringHelper.medalsTag, StringHelper.medalsTagGrey);
			}
			TurnShieldItemDisabled(child);
		}
	}

	private void CloseShopSubmenu()
	{
		// If a list is open, the shop returns to the chooser first, so the next visit starts at
		// the categories with no stale cards.
		if (!isCategoryVisible)
		{
			ReturnToCategories();
		}
		parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Basic);
    }

	private void SetShopListItem(Base.BuildingType bt, GameObject newItem, int index)
	{
		//update front name(building name)
		GUIHelper.ChangeToAsianFontIfNeeded(newItem.transform.Find("front").Find("Name").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		newItem.transform.Find("front").Find("Name").GetComponent<UILabel>().text = LocalizationHelper.GetLocalizedBuildingType(bt);
		//update back name and infotext (building name and description)
		GUIHelper.ChangeToAsianFontIfNeeded(newItem.transform.Find("back").Find("Name").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		newItem.transform.Find("back").Find("Name").GetComponent<UILabel>().text = LocalizationHelper.GetLocalizedBuildingType(bt);
		GUIHelper.ChangeToAsianFontIfNeeded(newItem.transform.Find("back").Find("InfoText").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		newItem.transform.Find("back").Find("InfoText").GetComponent<UILabel>().text = LocalizationHelper.GetLocalizedBuildingDescription(bt);

		// Showing a card uses up its "new" marker. The count is displayed this once, then cleared
		// locally and, when loading from the net, reported to the server with the type value.
		int newBuildingAmount = GVar.Instance.user.GetNewBuildingsAvailableOfType(bt);
		if (newBuildingAmount > 0)
		{
			newItem.transform.Find("front").Find("NewItemParent/New amount/Label").GetComponent<UILabel>().text = newBuildingAmount.ToString();
		}
		else
		{
			newItem.transform.Find("front").Find("NewItemParent/New amount/Label").gameObject.SetActive(false);
			newItem.transform.Find("front").Find("NewItemParent/New amount").gameObject.SetActive(false);
		}

		if (newBuildingAmount > 0)
		{
			GVar.Instance.user.RemoveNewBuildingAmount(bt);
			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("NewBuildingsOfTypeSeen", (int)bt);
			}
		}

		//Should handle ConstructionYard VIP price differently!
		if (bt == Base.BuildingType.ConstructionYard_VIP)
		{
			GUIHelper.ChangeToAsianFontIfNeeded(newItem.transform.Find("front").Find("Price").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			newItem.transform.Find("front").Find("Price").GetComponent<UILabel>().text = TextManager.GetText("VIP_YARD_PRICE");
			newItem.transform.Find("front").Find("Price").GetComponent<UILabel>().color = new Color32(255, 197, 0, 255);
		}
		else
		{
			//update price
			GameResource buildingCost = GVar.Instance.GetBuildingBuildCost(bt);

			//Check if he can afford it, if he cannot then we have to make it read error color
			string colorPriceText = string.Empty;
			if (!GVar.Instance.user.CanAfford(buildingCost))
			{
				colorPriceText = ColorHelper.ColorToNguiHex(ColorHelper.negativeRed);
			}

			newItem.transform.Find("front").Find("Price").GetComponent<UILabel>().text = colorPriceText + StringHelper.GetSpaceToResourceAmount(buildingCost.amount) + buildingCost.GetTypeNguiIcon();
		}

		// The Buy name carries the building type value; InfoButton and BackButton carry the card
		// index into buildingCardContents.
		newItem.transform.Find("front").Find("Buy").name = "Buy " + (int)bt;
		newItem.transform.Find("front").Find("InfoButton").name = "InfoButton " + index;
		newItem.transform.Find("back").Find("BackButton").name = "BackButton " + index;

		GUIHelper.ChangeToAsianFontIfNeeded(newItem.transform.Find("front").Find("Duration").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		// A build time of 0 seconds shows the INSTANT text instead of a duration.
		if (GVar.Instance.GetBuildingBuildTimeInSeconds(bt) > 0)
		{
			newItem.transform.Find("front").Find("Duration").GetComponent<UILabel>().text = TimerHandler.GetStringFromSecondsInt(GVar.Instance.GetBuildingBuildTimeInSeconds(bt), 1);
		}
		else
		{
			//instant canvetor, no red needed
			newItem.transform.Find("front").Find("Duration").GetComponent<UILabel>().text = TextManager.GetText("INSTANT");
		}

		int n = GVar.Instance.playerBase.CountBuildingsOfType(bt);
		int m = GVar.Instance.GetBuildingMaxAmountInHqLevel(bt, GVar.Instance.playerBase.GetHQ().level);

		newItem.transform.Find("front").Find("Amount").GetComponent<UILabel>().text = "(" + n + "/" + m + TextManager.GetText("WHITESPACE_BUILT_SMALL") + ")";

		// A card is disabled when the cap is reached or the decoration XP level is not met. The
		// preview model is then created greyed, and the whole card is greyed afterwards.
		bool turnDisabled = false;
		if (n >= m || GVar.Instance.GetDecorationXpUnlockLevel(bt) > GVar.Instance.user.level)
		{
			turnDisabled = true;
		}

		// The preview keeps its own prefab scale, multiplied by the global shop factor, and sits
		// at IconPos.
		GameObject currentDesign = Functions.InstantiateBuildingToUI(Vector3.zero, bt, 1, turnDisabled);
		if (currentDesign != null)
		{
			Vector3 baseScale = currentDesign.transform.localScale;
			currentDesign.transform.parent = newItem.transform.Find("front");
			currentDesign.transform.localPosition = newItem.transform.Find("front").Find("IconPos").localPosition;
			currentDesign.transform.localScale = baseScale;
			currentDesign.transform.localScale *= GVar.Instance.scaleFactorBuildingShopUISprite;

		}
		if (n >= m || GVar.Instance.GetDecorationXpUnlockLevel(bt) > GVar.Instance.user.level)
		{
			TurnShopItemToDisabled(newItem.transform, bt);
		}
	}

	private void SetTutorialHooksForBuildingBuy(Base.BuildingType bt, GameObject newItem)
	{
		// Hands the tutorial sub-menu the Buy buttons of specific building cards so it can point
		// at them. Each hook is overwritten by the latest card of that type.
		if (bt == Base.BuildingType.OilWell)
		{
			ControllerHelper.inGameGUIController.tutorialSubMenu.goldMineBuyButtonObject = newItem.transform.Find("front").Find("Buy").gameObject;
		}
		if (bt == Base.BuildingType.SupplyFactory)
		{
			ControllerHelper.inGameGUIController.tutorialSubMenu.steelMillBuyButtonObject = newItem.transform.Find("front").Find("Buy").gameObject;
		}
		if (bt == Base.BuildingType.SniperTower)
		{
			ControllerHelper.inGameGUIController.tutorialSubMenu.mgTowerBuyButton = newItem.transform.Find("front").Find("Buy").gameObject;
		}
		if (bt == Base.BuildingType.Barracks)
		{
			ControllerHelper.inGameGUIController.tutorialSubMenu.barracksBuyButtonObject = newItem.transform.Find("front").Find("Buy").gameObject;
		}
		if (bt == Base.BuildingType.ConstructionYard)
		{
			ControllerHelper.inGameGUIController.tutorialSubMenu.engineerBuyButtonObject = newItem.transform.Find("front").Find("Buy").gameObject;
		}
		if (bt == Base.BuildingType.Vault)
		{
			ControllerHelper.inGameGUIController.tutorialSubMenu.vaultBuyButtonObject = newItem.transform.Find("front").Find("Buy").gameObject;
		}
		if (bt == Base.BuildingType.SupplyDepot)
		{
			ControllerHelper.inGameGUIController.tutorialSubMenu.steelYardBuyButtonObject = newItem.transform.Find("front").Find("Buy").gameObject;
		}
	}

	/// <summary>
	/// The scroll helpers find cards by name. With untrimmed resourceBuildings on phones, "Shop
	/// 03", "Shop 04" and "Shop 05" are SupplyDepot, Vault and ConstructionYard.
	/// </summary>
	private void ScrollToVaultBuilding()
	{
		StartCoroutine(ScrollToItemAfterWait(ourShopScroll.transform.Find("UIGrid/Shop 04")));
	}

	private void ScrollToEngineerBuilding()
	{
		StartCoroutine(ScrollToItemAfterWait(ourShopScroll.transform.Find("UIGrid/Shop 05")));
	}

	private void ScrollToSteelYardBuilding()
	{
		StartCoroutine(ScrollToItemAfterWait(ourShopScroll.transform.Find("UIGrid/Shop 03")));
	}

	private void ScrollToShield()
	{
		StartCoroutine(ScrollToItemAfterWait(ourShopScroll.transform.Find("UIGrid/Shop 04")));
	}

	private IEnumerator ScrollToItemAfterWait(Transform scrollTarget)
	{
		// Waits one frame so the freshly added cards exist and the grid has laid them out. It then
		// centres on the target and switches centring off again when done.
		yield return null;
		UICenterOnChild uicenterOnChild = ourShopScroll.transform.Find("UIGrid").GetComponent<UICenterOnChild>();
		if (uicenterOnChild != null)
		{
			uicenterOnChild.enabled = true;
			uicenterOnChild.onFinished = DisableUIOnCenterWithPhone;
			uicenterOnChild.CenterOn(scrollTarget);
		}
	}

	private void DisableUIOnCenterWithPhone()
	{
		UICenterOnChild uicenterOnChild = ourShopScroll.transform.Find("UIGrid").GetComponent<UICenterOnChild>();
		if (uicenterOnChild != null)
		{

			uicenterOnChild.enabled = false;
		}
	}

	UISprite[] GetUISpritesOfThreePartBar(Transform barParent)
	{
		// Expects exactly three foreground children named "Foreground - 1" to "Foreground - 3", in
		// the order GUIHelper.SetValueForThreePartBar receives them.
		UISprite[] sprites = new UISprite[3];
		sprites[0] = barParent.Find("Foreground - 1").GetComponent<UISprite>();
		sprites[1] = barParent.Find("Foreground - 2").GetComponent<UISprite>();
		sprites[2] = barParent.Find("Foreground - 3").GetComponent<UISprite>();
		return sprites;
	}

	private bool ShouldWeShowThisTreasureItem(TreasureItems ti)
	{
		// IAP07 to IAP09 are never shown. Unit 01 needs room for a tenth of capacity, 02 for half,
		// and 03 any room at all: with capacity 1000 and 950 held, 01 (950 + 100 > 1000) and 02
		// are hidden and 03 is shown. Integer division rounds the margin down. VIP and other medal
		// items are always shown.
		bool show = true;
		if (ti == TreasureItems.BuyMedalsFromIAP07)
		{
			//This is here as it should not appear on the shop
			return false;

		} else if (ti == TreasureItems.BuyMedalsFromIAP08)
		{
			//This is here as it should not appear on the shop
			return false;
		} else if (ti == TreasureItems.BuyMedalsFromIAP09)
		{
			//This is here as it should not appear on the shop
			return false;
		}
		else if (ti == TreasureItems.BuySteel01)
		{
			int proximityToFullAmount = GVar.Instance.playerBase.maxSupplyStorage / 10;
			show = GVar.Instance.user.supplies + proximityToFullAmount <= GVar.Instance.playerBase.maxSupplyStorage;
		}
		else if (ti == TreasureItems.BuySteel02)
		{
			int proximityToFullAmount = GVar.Instance.playerBase.maxSupplyStorage / 2;
			show = GVar.Instance.user.supplies + proximityToFullAmount <= GVar.Instance.playerBase.maxSupplyStorage;
		}
		else if (ti == TreasureItems.BuySteel03)
		{
			show = GVar.Instance.user.supplies < GVar.Instance.playerBase.maxSupplyStorage;
		}
		else if (ti == TreasureItems.BuyGold01)
		{
			int proximityToFullAmount = GVar.Instance.playerBase.maxCoinsStorage / 10;
			show = GVar.Instance.user.coins + proximityToFullAmount <= GVar.Instance.playerBase.maxCoinsStorage;
		}
		else if (ti == TreasureItems.BuyGold02)
		{
			int proximityToFullAmount = GVar.Instance.playerBase.maxCoinsStorage / 2;
			show = GVar.Instance.user.coins + proximityToFullAmount <= GVar.Instance.playerBase.maxCoinsStorage;
		}
		else if (ti == TreasureItems.BuyGold03)
		{
			show = GVar.Instance.user.coins < GVar.Instance.playerBase.maxCoinsStorage;
		}
		else if (ti == TreasureItems.BuyAllianceMoney01)
		{
			int proximityToFullAmount = GVar.Instance.playerBase.maxAllianceMoneyStorage / 10;
			show = GVar.Instance.user.allianceMoney + proximityToFullAmount <= GVar.Instance.playerBase.maxAllianceMoneyStorage;
		}
		else if (ti == TreasureItems.BuyAllianceMoney02)
		{
			int proximityToFullAmount = GVar.Instance.playerBase.maxAllianceMoneyStorage / 2;
			show = GVar.Instance.user.allianceMoney + proximityToFullAmount <= GVar.Instance.playerBase.maxAllianceMoneyStorage;
		}
		else if (ti == TreasureItems.BuyAllianceMoney03)
		{
			show = GVar.Instance.user.allianceMoney < GVar.Instance.playerBase.maxAllianceMoneyStorage;
		}
		return show;
	}

	private void ShowFullscreenBlackVeil()
	{
		int manualHeight = GameObject.FindGameObjectWithTag("SecondCamera").transform.parent.GetComponent<UIRoot>().manualHeight;
		// Sizes the veil 2 units larger than the UI in both directions: height 640 at aspect 1.5
		// gives 962 × 642.
		int clipX = Mathf.CeilToInt(AspectRatioHelper.GetAr() * manualHeight);
		iapVeilParentPanel.SetActive(true);
		iapShowrotateCircle = iapVeilParentPanel.transform.Find("rotatingEdge");
		iapVeilParentPanel.transform.Find("Sprite veil").GetComponent<UISprite>().width = clipX + 2;
		iapVeilParentPanel.transform.Find("Sprite veil").GetComponent<UISprite>().height = manualHeight + 2;
	}

	private void HideFullscreenBlackVeil()
	{
		iapVeilParentPanel.SetActive(false);
	}
    #endregion

	private Vector3 GetCategoriesSpriteOffSet(ShopCategories chosenCategory, bool isPhone)
	{
		// Only the y component is set; the tile sprite's x and z become 0.
		float yOffset = 0.0f;
		if (isPhone)
		{
			yOffset = phoneCategoriesOffsets[chosenCategory];
		}
		else
		{
			yOffset = tableCategoriesOffsets[chosenCategory];
		}
		Vector3 returnVector = Vector3.zero;
		returnVector.y = yOffset;
		return returnVector;
	}

	public void BuildingInfoButtonClicked(GameObject caller)
	{
		if (caller.name.Contains("InfoButton"))
		{
			// Starts the first half of a card flip: the front turns to -90° in 0.1 s, then
			// FlipAndShowBack swaps the faces. Indices outside the current list are ignored, and
			// unlike the back button there is no click debounce.
			if (!caller.name.Contains("Clone"))
			{
				string[] splitParams = caller.name.Split(' ');
				int xUnit = int.Parse(splitParams[1]);
				if (xUnit < buildingCardContents.Count)
				{
					buildingCardContents[xUnit].front.transform.localEulerAngles = new Vector3(0, -0.1f, 0);
					TweenRotation tr = TweenRotation.Begin(buildingCardContents[xUnit].front, 0.1f, Quaternion.Euler(0, -90, 0));
					EventDelegate.Add(tr.onFinished, FlipAndShowBack);
					cardsFlippingToBack.Add(xUnit);
				}
			}
		}
	}

	public void FlipAndShowBack()
	{
		// Takes the oldest queued index, shows the back turned to 90° and tweens it to face
		// forward. The queue keeps several fast taps matched to their own cards.
		if (cardsFlippingToBack.Count < 1)
		{
			return;
		}
		int i = cardsFlippingToBack[0];

		buildingCardContents[i].front.SetActive(false);
		buildingCardContents[i].back.SetActive(true);
		buildingCardContents[i].back.transform.localEulerAngles = new Vector3(0, 90, 0);
		TweenRotation.Begin(buildingCardContents[i].back, 0.1f, Quaternion.Euler(0, 0, 0));
		cardsFlippingToBack.RemoveAt(0);
	}

	public void BuildingInfoBackButtonClicked(GameObject caller)
	{
		if (!GUIHelper.IsGoodClickTimeFor(ref shopSubMenuLastClickTime)) { return; }
		// Mirror of BuildingInfoButtonClicked for the back face: the back turns away, and
		// FlipAndShowFront restores the front.
		if (caller.name.Contains("BackButton"))
		{
			string[] splitParams = caller.name.Split(' ');
			int xUnit = int.Parse(splitParams[1]);
			if (xUnit < buildingCardContents.Count)
			{
				buildingCardContents[xUnit].back.transform.localEulerAngles = new Vector3(0, -0.1f, 0);
				TweenRotation tr = TweenRotation.Begin(buildingCardContents[xUnit].back, 0.1f, Quaternion.Euler(0, -90, 0));
				EventDelegate.Add(tr.onFinished, FlipAndShowFront);
				cardsFlippingToFront.Add(xUnit);

			}
		}
	}

	public void FlipAndShowFront()
	{
		// Takes the oldest index queued by the back button, shows the front turned to 90° and
		// tweens it to face forward.
		if (cardsFlippingToFront.Count < 1)
		{
			return;
		}
		int i = cardsFlippingToFront[0];

		buildingCardContents[i].front.SetActive(true);
		buildingCardContents[i].back.SetActive(false);
		buildingCardContents[i].front.transform.localEulerAngles = new Vector3(0, 90, 0);
		TweenRotation.Begin(buildingCardContents[i].front, 0.1f, Quaternion.Euler(0, 0, 0));
		cardsFlippingToFront.RemoveAt(0);
	}

	/// <summary>
	/// Greyscale copies of texture materials, one per main texture name, shared across cards and
	/// destroyed in OnDestroy.
	/// </summary>
	List<Material> tempShopMaterialsForAndroid;
    private Material GetGreyScaleMaterialForAndroid(Material currentMaterial)
    {
		if(tempShopMaterialsForAndroid == null){
			tempShopMaterialsForAndroid = new List<Material>();
			Material mat1 = CreateGreyScaleMaterial(currentMaterial);
			tempShopMaterialsForAndroid.Add(mat1);
			return mat1;
		} else {
			// A material is reused when its main texture name matches, so two different materials
			// on the same texture share one grey copy.
			Material existsing = tempShopMaterialsForAndroid.Find(element => element.mainTexture.name == currentMaterial.mainTexture.name);
			if(existsing == null){
				Material sillyMat = CreateGreyScaleMaterial(currentMaterial);
				tempShopMaterialsForAndroid.Add(sillyMat);
				existsing = sillyMat;
			}
			return existsing;
		}
    }

	private Material CreateGreyScaleMaterial(Material currentMaterial){
		// Copies the material and swaps in the greyscale shader looked up by name, leaving the
		// original untouched.
		Material newMat = new Material(currentMaterial);
		newMat.shader = Shader.Find("Unlit/Transparent Greyscale Android");
		return newMat;
	}

	void OnDestroy()
	{
		// The grey copies were created with new Material, so they are destroyed explicitly when
		// the menu goes away.
		if(tempShopMaterialsForAndroid != null){
			for(int i = 0; i< tempShopMaterialsForAndroid.Count; i++){
				Destroy(tempShopMaterialsForAndroid[i]);
			}
		}
	}
	#region IAP
	public void BuySpeedItem(int number)
	{
		// Speed items are paid for through IAPAgent, not with medals, so no confirmation popup is
		// shown here.
		IAPAgent.PuchaseSpeedUp(number);
	}
	#endregion
}
