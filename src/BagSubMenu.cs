/*
 * Shows the player's bag as a paged grid of item slots, with a detail panel for the selected slot
 * and a quantity dialog for using items. resetItemGroup splits each stored bag entry into stacks
 * of at most ItemGroupMax in ItemGroupList. resetPageItems maps the current page's slice of that
 * list onto the fixed ItemList slots through setItemInfo, then setItemSelect and setSelectItemInfo
 * fill the detail panel. The selection is kept as a slot index within the page, so its list
 * position is always recomputed as curSelectIndex + (curPage - 1) * PageItemCount. Using an item
 * consumes one directly for units and cards, or opens the slider dialog, and UseItem then rebuilds
 * the whole view from user data.
 */
using µLib;
using System;
using System.Collections;
using UnityEngine;

public class BagSubMenu : SubMenuBase
{
	public UILabel curItemName;

	/// <summary>
	/// Holds the numeric part of the selected item's value or duration; curItemTime1 holds the unit
	/// abbreviation shown beside it.
	/// </summary>
	public UILabel curItemTime0;

	public UILabel curItemTime1;

	public UILabel curItemAmount;

	public UILabel curItemDes;

	public UISprite curItemIcon;

	public UISprite curIconDouble;

	public UIButton btnUseItem;

	public GameObject btnPrePage;

	public GameObject btnNextpage;

	public UILabel PageText;

	/// <summary>
	/// Fixed slot objects for one page. Their count sets PageItemCount, and each name must carry
	/// its slot index after an underscore for onItemClick.
	/// </summary>
	public GameObject[] ItemList;

	/// <summary>
	/// Set from ItemList.Length in Init and zero before that; every page and list-position
	/// calculation multiplies or divides by it.
	/// </summary>
	private int PageItemCount;

	/// <summary>
	/// 1-based page number, kept within 1..MaxPage by resetPageItems.
	/// </summary>
	private int curPage = 1;

	private int MaxPage = 5;

	/// <summary>
	/// Slot index on the current page, not a position in ItemGroupList; -1 means nothing is
	/// selected.
	/// </summary>
	private int curSelectIndex = -1;

	/// <summary>
	/// Largest amount one displayed stack may hold; larger bag amounts are split into several
	/// stacks.
	/// </summary>
	private readonly int ItemGroupMax = 999;

	/// <summary>
	/// One BagItem per displayed stack. It is an untyped ArrayList, so every read casts to BagItem.
	/// </summary>
	public ArrayList ItemGroupList = new ArrayList();

	public GameObject dlg_useItem;

	public GameObject warningObj;

	public UILabel WarningText;

	public UILabel UseItemText;

	public UILabel ItemNumText;

	public UIButton Item_plus;

	public UIButton Item_reduce;

	public UISlider slider;

	/// <summary>
	/// Amount in the selected stack; it is the top of the slider's range, so slider value 1 means
	/// the whole stack.
	/// </summary>
	private int SelectItemAmountMax;

	/// <summary>
	/// Upper limit on ItemToUse, derived in initDlg from how much of the resource can still be
	/// collected.
	/// </summary>
	private int ItemCanUseMax;

	/// <summary>
	/// Count the dialog will consume; UpdateSliderText keeps it at least 1 and at most
	/// ItemCanUseMax.
	/// </summary>
	private int ItemToUse;

	/// <summary>
	/// Captured by initDlg so UpdateSliderText can read the item's type and Param while the dialog
	/// stays open.
	/// </summary>
	private BagManager.BagItemInfo selectItemInfo;

	/// <summary>
	/// Dragging changes slider.value without calling back here, so the slider is polled each frame
	/// while the dialog is open. The count is recomputed only when the truncated value changes:
	/// with a stack of 10 and slider 0.55 the count is 5.
	/// </summary>
	public void Update()
	{
		if (dlg_useItem.active)
		{
			int sliderAmount = (int)(SelectItemAmountMax * slider.value);
			if (sliderAmount != ItemToUse)
			{
				UpdateSliderText();
			}
		}
	}

	/// <summary>
	/// PageItemCount must be set before resetItemGroup and resetPageItems, because both the page
	/// count and the slot mapping use it; the panel is hidden once it is filled.
	/// </summary>
	public override void Init()
	{
		base.Init();
		targetParent.transform.Find("TabText").GetComponent<UILabel>().text = TextManager.GetText("HUD_BAG");
		btnPrePage.transform.Find("Text").GetComponent<UILabel>().text = TextManager.GetText("BTN_PREPAGE");
		btnNextpage.transform.Find("Text").GetComponent<UILabel>().text = TextManager.GetText("BTN_NEXTPAGE");
		PageItemCount = ItemList.Length;
		resetItemGroup();
		resetPageItems();
		targetParent.SetActive(value: false);
	}

	private void BagCloseButtonClicked()
	{
		parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Basic);
	}

	/// <summary>
	/// curSelectIndex is cleared before rebuilding so that setItemSelect(0) sees a change and
	/// selects and shows the new page's first slot.
	/// </summary>
	private void BagPrepageClicked()
	{
		if (curPage >= 2)
		{
			curSelectIndex = -1;
			curPage--;
			resetPageItems();
		}
	}

	/// <summary>
	/// Same reset as the previous-page handler; without it, a selection already at slot 0 would
	/// leave the detail panel showing the old page's item.
	/// </summary>
	private void BagNextpageClicked()
	{
		if (curPage < MaxPage)
		{
			curSelectIndex = -1;
			curPage++;
			resetPageItems();
		}
	}

	/// <summary>
	/// Unit and card items are consumed one at a time after a slot check. Every other main type
	/// opens the quantity dialog. The list position uses the same page offset as elsewhere: page 2
	/// with 12 slots and slot 3 gives 15.
	/// </summary>
	private void BagUseItemClicked()
	{
		int index = curSelectIndex + (curPage - 1) * PageItemCount;
		BagManager.BagItemInfo itemInfoByType = BagManager.GetItemInfoByType(((BagItem)ItemGroupList[index]).type);
		if (itemInfoByType.MainType == BagManager.ItemMainType.Unit)
		{
			// A unit item needs at least one free unit slot; otherwise a notification is shown and
			// nothing is consumed.
			if (GVar.Instance.playerBase.GetAmountOfEmptySlots() == 0)
			{
				parentScript.ShowRedNotificationText(LocalizationHelper.GetActionResultText(ActionResult.NoSpaceInUnitSlots), typeof(TrainSubMenu).Name);
				return;
			}
			ItemToUse = 1;
			UseItem();
		}
		else if (itemInfoByType.MainType == BagManager.ItemMainType.Card)
		{
			BattleCardBase.CardType cardType = (BattleCardBase.CardType)itemInfoByType.SubType;
			if (GVar.Instance.playerBase.GetAmountOfEmptyBattleCardSlots() == 0)
			{
				parentScript.ShowRedNotificationText(LocalizationHelper.GetActionResultText(ActionResult.NoSpaceInCardSlots), typeof(TechCenterSubMenu).Name);
				return;
			}
			// Rejects a card whose type already occupies one of the player's card slots, even when
			// free slots remain.
			for (int i = 0; i < GVar.Instance.playerBase.cardSlots.Count; i++)
			{
				if (GVar.Instance.playerBase.cardSlots[i].cardType == cardType)
				{
					parentScript.ShowRedNotificationText(TextManager.GetText("ONLY_ONE_CARD_ALLOWED"), typeof(TechCenterSubMenu).Name);
					return;
				}
			}
			ItemToUse = 1;
			UseItem();
		}
		else
		{
			// initDlg must run before the dialog is shown so the slider range and limits belong to
			// the current stack.
			initDlg();
			dlg_useItem.SetActive(value: true);
		}
	}

	private void onItemClick(GameObject caller)
	{
		// Reads the slot index from the clicked object's name, so a slot named "Item_4" selects
		// index 4.
		int index = int.Parse(caller.name.Split('_')[1]);
		setItemSelect(index);
	}

	/// <summary>
	/// A negative or out-of-range index clears the panel and the highlight and stores the index.
	/// Otherwise, choosing the slot that is already selected does nothing. A slot past the end of
	/// the list blanks the panel but keeps the previous index and highlight.
	/// </summary>
	private void setItemSelect(int index)
	{
		if (index < 0 || index > PageItemCount)
		{
			setSelectItemInfo(BagManager.BagItemType.None, 0);
			if (curSelectIndex != -1)
			{
				ItemList[curSelectIndex].transform.Find("select").gameObject.SetActive(value: false);
			}
			curSelectIndex = index;
		}
		if (curSelectIndex != index)
		{
			// Converts the page slot to a list position so the stack's own type and amount are
			// shown.
			int listIndex = index + (curPage - 1) * PageItemCount;
			if (listIndex < ItemGroupList.Count)
			{
				setSelectItemInfo(((BagItem)ItemGroupList[listIndex]).type, ((BagItem)ItemGroupList[listIndex]).amount);
				if (curSelectIndex != -1)
				{
					ItemList[curSelectIndex].transform.Find("select").gameObject.SetActive(value: false);
				}
				curSelectIndex = index;
				ItemList[curSelectIndex].transform.Find("select").gameObject.SetActive(value: true);
			}
			else
			{
				setSelectItemInfo(BagManager.BagItemType.None, 0);
			}
		}
	}

	/// <summary>
	/// Rebuilds the visible slots for curPage and updates the page buttons. curPage is clamped to
	/// MaxPage here, so shrinking the list moves back to the last page that still exists.
	/// </summary>
	private void resetPageItems(bool resetSelect = true)
	{
		// Number of stacks, not of item types; one type can fill several entries.
		int count = ItemGroupList.Count;
		if (count == 0)
		{
			MaxPage = 1;
		}
		else
		{
			// Rounds up: 25 stacks at 12 per page gives 3 pages, and 24 gives exactly 2.
			MaxPage = ((count % PageItemCount != 0) ? (count / PageItemCount + 1) : (count / PageItemCount));
		}
		if (curPage > MaxPage)
		{
			curPage = MaxPage;
		}
		int firstIndex = (curPage - 1) * PageItemCount;
		// Stacks that fall on this page. With 25 stacks and 12 slots, page 1 gets 12 and page 3
		// (first index 24) gets 1.
		int filledSlots = ((count >= firstIndex) ? ((count <= curPage * PageItemCount) ? (count - firstIndex) : PageItemCount) : 0);
		for (int i = 0; i < filledSlots; i++)
		{
			setItemInfo(ItemList[i].transform, ((BagItem)ItemGroupList[firstIndex + i]).type, ((BagItem)ItemGroupList[firstIndex + i]).amount);
		}
		// Remaining slots are blanked so items from a previous page or an earlier list do not
		// linger.
		for (int j = filledSlots; j < PageItemCount; j++)
		{
			setItemInfo(ItemList[j].transform, BagManager.BagItemType.None, 0);
		}
		// With a single page both arrows are hidden; otherwise each arrow is shown only when there
		// is a page in its direction.
		if (MaxPage == 1)
		{
			btnPrePage.SetActive(value: false);
			btnNextpage.SetActive(value: false);
		}
		else if (curPage == 1)
		{
			btnPrePage.SetActive(value: false);
			btnNextpage.SetActive(value: true);
		}
		else if (curPage == MaxPage)
		{
			btnPrePage.SetActive(value: true);
			btnNextpage.SetActive(value: false);
		}
		else
		{
			btnPrePage.SetActive(value: true);
			btnNextpage.SetActive(value: true);
		}
		PageText.text = string.Empty + curPage + " / " + MaxPage;
		// By default the first slot is selected, or the selection is cleared when the page is
		// empty.
		if (resetSelect)
		{
			if (filledSlots == 0)
			{
				setItemSelect(-1);
			}
			else
			{
				setItemSelect(0);
			}
		}
	}

	/// <summary>
	/// Fills one slot transform by its child names (Icon, bg, timenum, timeText, amount, bot,
	/// Icon-double, select). Atlas, scale and position are reset first because slots are reused
	/// across item types. A None type hides everything and disables the click message, so empty
	/// slots cannot be selected.
	/// </summary>
	public static void setItemInfo(Transform Item, BagManager.BagItemType type, int amount)
	{
		if (Item == null)
		{
			return;
		}
		Item.Find("Icon").GetComponent<UISprite>().atlas = ControllerHelper.atlasHandler.Atlas_Banners;
		Item.Find("Icon").transform.localScale = Vector3.one;
		Item.Find("Icon").transform.localPosition = UnityEngine.Vector3.zero;
		if (type == BagManager.BagItemType.None)
		{
			Item.Find("bg").GetComponent<UISprite>().spriteName = "BagItem_bg_black";
			Item.Find("Icon").gameObject.SetActive(value: false);
			Item.Find("timenum").gameObject.SetActive(value: false);
			Item.Find("timeText").gameObject.SetActive(value: false);
			Item.Find("amount").gameObject.SetActive(value: false);
			Item.Find("bot").gameObject.SetActive(value: false);
			Item.Find("Icon-double").gameObject.SetActive(value: false);
			Item.Find("select").gameObject.SetActive(value: false);
			if (Item.GetComponent<UIButtonMessage>() != null)
			{
				Item.GetComponent<UIButtonMessage>().enabled = false;
			}
			return;
		}
		BagManager.BagItemInfo itemInfoByType = BagManager.GetItemInfoByType(type);
		Item.Find("Icon").gameObject.SetActive(value: true);
		Item.Find("timenum").gameObject.SetActive(value: true);
		Item.Find("timeText").gameObject.SetActive(value: true);
		Item.Find("amount").gameObject.SetActive(value: true);
		Item.Find("bot").gameObject.SetActive(value: true);
		Item.Find("Icon-double").gameObject.SetActive(value: false);
		Item.Find("select").gameObject.SetActive(value: false);
		// Background sprite comes from GetBgIconName, so its colour depends only on the exact item
		// type.
		Item.Find("bg").GetComponent<UISprite>().spriteName = GetBgIconName(type);
		if (Item.GetComponent<UIButtonMessage>() != null)
		{
			Item.GetComponent<UIButtonMessage>().enabled = true;
		}
		// Resource slots show their Param in short form. 20000 becomes "2w", 5000 becomes "5k",
		// 10000 becomes "10k" because the test is strictly greater, and 1000 stays "1000". Integer
		// division drops the rest, so 15000 shows "1w".
		if (itemInfoByType.MainType == BagManager.ItemMainType.Resource)
		{
			GameResource.ResourceType subType = (GameResource.ResourceType)itemInfoByType.SubType;
			Item.Find("timeText").gameObject.SetActive(value: false);
			if (subType == GameResource.ResourceType.Coins)
			{
				Item.Find("Icon").GetComponent<UISprite>().spriteName = "HD_hud_coins_icon";
				Item.Find("Icon").GetComponent<UISprite>().SetDimensions(60, 62);
			}
			else if (subType == GameResource.ResourceType.Supplies)
			{
				Item.Find("Icon").GetComponent<UISprite>().spriteName = "HD_hud2_steel_icon";
				Item.Find("Icon").GetComponent<UISprite>().SetDimensions(60, 62);
			}
			if (itemInfoByType.Param > 10000)
			{
				Item.Find("timenum").GetComponent<UILabel>().text = string.Empty + itemInfoByType.Param / 10000 + "w";
			}
			else if (itemInfoByType.Param > 1000)
			{
				Item.Find("timenum").GetComponent<UILabel>().text = string.Empty + itemInfoByType.Param / 1000 + "k";
			}
			else
			{
				Item.Find("timenum").GetComponent<UILabel>().text = string.Empty + itemInfoByType.Param;
			}
		}
		// Speed-up slots show only the largest non-zero time unit: 1 day 6 hours shows 1 with the
		// day abbreviation, and 90 minutes shows 1 with the hour abbreviation.
		if (itemInfoByType.MainType == BagManager.ItemMainType.SpeedUp)
		{
			GVar.SpeedUp subType2 = (GVar.SpeedUp)itemInfoByType.SubType;
			if (subType2 == GVar.SpeedUp.BuildSpeed)
			{
				Item.Find("Icon").GetComponent<UISprite>().spriteName = "HD_battletime_icon_medium";
				Item.Find("Icon").GetComponent<UISprite>().SetDimensions(50, 61);
			}
			else if (subType2 == GVar.SpeedUp.GoldSpeed)
			{
				Item.Find("Icon-double").gameObject.SetActive(value: true);
				Item.Find("Icon").GetComponent<UISprite>().spriteName = "BagItem_oilwell";
				Item.Find("Icon").GetComponent<UISprite>().SetDimensions(90, 74);
			}
			else if (subType2 == GVar.SpeedUp.SteelSpeed)
			{
				Item.Find("Icon-double").gameObject.SetActive(value: true);
				Item.Find("Icon").GetComponent<UISprite>().spriteName = "BagItem_steelfactory";
				Item.Find("Icon").GetComponent<UISprite>().SetDimensions(90, 74);
			}
			int timeAmount = 0;
			if (itemInfoByType.time.Days > 0)
			{
				timeAmount = itemInfoByType.time.Days;
				Item.Find("timeText").GetComponent<UILabel>().text = TextManager.GetText("DAY_ABBREVIATION");
				Item.Find("timeText").localPosition = new Vector3(-25f, 35f, 0f);
			}
			else if (itemInfoByType.time.Hours > 0)
			{
				timeAmount = itemInfoByType.time.Hours;
				Item.Find("timeText").GetComponent<UILabel>().text = TextManager.GetText("HOUR_ABBREVIATION");
			}
			else if (itemInfoByType.time.Minutes > 0)
			{
				timeAmount = itemInfoByType.time.Minutes;
				Item.Find("timeText").GetComponent<UILabel>().text = TextManager.GetText("MINUTE_ABBREVIATION");
			}
			Item.Find("timenum").GetComponent<UILabel>().text = string.Empty + timeAmount;
			// Two-digit numbers are wider, so the unit label moves right (x -10 instead of -25) to
			// clear them.
			if (timeAmount > 9)
			{
				Item.Find("timeText").localPosition = new Vector3(-10f, 35f, 0f);
			}
			else
			{
				Item.Find("timeText").localPosition = new UnityEngine.Vector3(-25f, 35f, 0f);
			}
		}
		else if (itemInfoByType.MainType == BagManager.ItemMainType.Unit)
		{
			Item.Find("Icon").GetComponent<UISprite>().atlas = ControllerHelper.atlasHandler.Atlas_Unit;
			UnitBase.UnitType subType3 = (UnitBase.UnitType)itemInfoByType.SubType;
			if (subType3 == UnitBase.UnitType.MissileTank)
			{
				Item.Find("Icon").GetComponent<UISprite>().spriteName = SpriteNameHelper.GetBigIconNameWithUnitType(subType3);
				Item.Find("Icon").GetComponent<UISprite>().SetDimensions(562, 558);
				Item.Find("Icon").transform.localScale = new Vector3(0.18f, 0.18f, 1f);
				Item.Find("Icon").transform.localPosition = new Vector3(10f, -5f, 0f);
				Item.Find("timenum").gameObject.SetActive(value: false);
				Item.Find("timeText").gameObject.SetActive(value: false);
			}
			else if (subType3 == UnitBase.UnitType.Jetpack)
			{
				Item.Find("Icon").GetComponent<UISprite>().spriteName = SpriteNameHelper.GetBigIconNameWithUnitType(subType3);
				Item.Find("Icon").GetComponent<UISprite>().SetDimensions(630, 558);
				Item.Find("Icon").transform.localScale = new Vector3(0.18f, 0.18f, 1f);
				Item.Find("Icon").transform.localPosition = new Vector3(10f, -5f, 0f);
				Item.Find("timenum").gameObject.SetActive(value: false);
				Item.Find("timeText").gameObject.SetActive(value: false);
			}
			else if (subType3 == UnitBase.UnitType.ArmouredFightingVehicle)
			{
				Item.Find("Icon").GetComponent<UISprite>().spriteName = SpriteNameHelper.GetBigIconNameWithUnitType(subType3);
				Item.Find("Icon").GetComponent<UISprite>().SetDimensions(630, 558);
				Item.Find("Icon").transform.localScale = new Vector3(0.18f, 0.18f, 1f);
				Item.Find("Icon").transform.localPosition = new Vector3(10f, -5f, 0f);
				Item.Find("timenum").gameObject.SetActive(value: false);
				Item.Find("timeText").gameObject.SetActive(value: false);
			}
			else if (subType3 == UnitBase.UnitType.AttackHelicopter)
			{
				Item.Find("Icon").GetComponent<UISprite>().spriteName = SpriteNameHelper.GetBigIconNameWithUnitType(subType3);
				Item.Find("Icon").GetComponent<UISprite>().SetDimensions(630, 558);
				Item.Find("Icon").transform.localScale = new Vector3(0.18f, 0.18f, 1f);
				Item.Find("Icon").transform.localPosition = new Vector3(10f, -5f, 0f);
				Item.Find("timenum").gameObject.SetActive(value: false);
				Item.Find("timeText").gameObject.SetActive(value: false);
			}
			else if (subType3 == UnitBase.UnitType.BombRobot)
			{
				Item.Find("Icon").GetComponent<UISprite>().spriteName = SpriteNameHelper.GetBigIconNameWithUnitType(subType3);
				Item.Find("Icon").GetComponent<UISprite>().SetDimensions(630, 558);
				Item.Find("Icon").transform.localScale = new Vector3(0.18f, 0.18f, 1f);
				Item.Find("Icon").transform.localPosition = new Vector3(10f, -5f, 0f);
				Item.Find("timenum").gameObject.SetActive(value: false);
				Item.Find("timeText").gameObject.SetActive(value: false);
			}
		}
		else if (itemInfoByType.MainType == BagManager.ItemMainType.Card)
		{
			Item.Find("Icon").GetComponent<UISprite>().atlas = ControllerHelper.atlasHandler.Atlas_Card;
			BattleCardBase.CardType subType4 = (BattleCardBase.CardType)itemInfoByType.SubType;
			if (subType4 == BattleCardBase.CardType.FirstStrike)
			{
				Item.Find("Icon").GetComponent<UISprite>().spriteName = SpriteNameHelper.GetBigIconNameWithBattleCardType(subType4);
				Item.Find("Icon").GetComponent<UISprite>().SetDimensions(630, 558);
				Item.Find("Icon").transform.localScale = new Vector3(0.127f, 0.127f, 1f);
				Item.Find("Icon").transform.localPosition = new Vector3(1f, 5f, 0f);
				Item.Find("timenum").gameObject.SetActive(value: false);
				Item.Find("timeText").gameObject.SetActive(value: false);
			}
		}
		// Shows the stack's amount, which is capped at ItemGroupMax by resetItemGroup.
		Item.Find("amount").GetComponent<UILabel>().text = "x" + amount;
	}

	/// <summary>
	/// Mirrors setItemInfo for the larger detail panel, with its own sizes and offsets. The use
	/// button starts hidden and is turned on for resources, the listed unit types and the
	/// FirstStrike card, never for speed-ups. None shows the empty-bag icon and its description.
	/// </summary>
	private void setSelectItemInfo(BagManager.BagItemType type, int amount)
	{
		curItemIcon.atlas = ControllerHelper.atlasHandler.Atlas_Banners;
		curItemIcon.transform.localScale = Vector3.one;
		curItemIcon.transform.localPosition = UnityEngine.Vector3.zero;
		if (type == BagManager.BagItemType.None)
		{
			curItemName.gameObject.SetActive(value: false);
			curItemTime0.gameObject.SetActive(value: false);
			curItemTime1.gameObject.SetActive(value: false);
			curItemAmount.gameObject.SetActive(value: false);
			curIconDouble.gameObject.SetActive(value: false);
			btnUseItem.gameObject.SetActive(value: false);
			curItemIcon.spriteName = "Icon_bag";
			curItemIcon.SetDimensions(148, 200);
			curItemDes.text = TextManager.GetText("BAGITEM_DES_NONE");
			return;
		}
		BagManager.BagItemInfo itemInfoByType = BagManager.GetItemInfoByType(type);
		curItemName.gameObject.SetActive(value: true);
		curItemTime0.gameObject.SetActive(value: true);
		curItemTime1.gameObject.SetActive(value: true);
		curItemAmount.gameObject.SetActive(value: true);
		curIconDouble.gameObject.SetActive(value: false);
		btnUseItem.gameObject.SetActive(value: false);
		curItemName.text = GetItemName(itemInfoByType);
		curItemDes.text = GetItemDes(itemInfoByType);
		// amount is that of the selected stack, not the player's total of this type.
		curItemAmount.text = TextManager.GetText("BAGITEM_HAVE") + amount;
		if (itemInfoByType.MainType == BagManager.ItemMainType.Resource)
		{
			GameResource.ResourceType subType = (GameResource.ResourceType)itemInfoByType.SubType;
			curItemTime1.gameObject.SetActive(value: false);
			btnUseItem.gameObject.SetActive(value: true);
			if (subType == GameResource.ResourceType.Coins)
			{
				curItemIcon.spriteName = "HD_shop_image_gold01";
				curItemIcon.SetDimensions(240, 220);
			}
			else if (subType == GameResource.ResourceType.Supplies)
			{
				curItemIcon.spriteName = "HD_shop_image_steel01";
				curItemIcon.SetDimensions(280, 160);
			}
			// Same short form as the slot label: 5000 becomes "5k".
			if (itemInfoByType.Param > 10000)
			{
				curItemTime0.text = string.Empty + itemInfoByType.Param / 10000 + "w";
			}
			else if (itemInfoByType.Param > 1000)
			{
				curItemTime0.text = string.Empty + itemInfoByType.Param / 1000 + "k";
			}
			else
			{
				curItemTime0.text = string.Empty + itemInfoByType.Param;
			}
		}
		else if (itemInfoByType.MainType == BagManager.ItemMainType.SpeedUp)
		{
			GVar.SpeedUp subType2 = (GVar.SpeedUp)itemInfoByType.SubType;
			if (subType2 == GVar.SpeedUp.BuildSpeed)
			{
				curItemIcon.spriteName = "BagItem_Clock";
				curItemIcon.SetDimensions(126, 146);
			}
			else if (subType2 == GVar.SpeedUp.GoldSpeed)
			{
				curIconDouble.gameObject.SetActive(value: true);
				curItemIcon.spriteName = "BagItem_oilwell";
				curItemIcon.SetDimensions(190, 147);
			}
			else if (subType2 == GVar.SpeedUp.SteelSpeed)
			{
				curIconDouble.gameObject.SetActive(value: true);
				curItemIcon.spriteName = "BagItem_steelfactory";
				curItemIcon.SetDimensions(175, 147);
			}
			int timeAmount = 0;
			if (itemInfoByType.time.Days > 0)
			{
				timeAmount = itemInfoByType.time.Days;
				curItemTime1.text = TextManager.GetText("DAY_ABBREVIATION");
			}
			else if (itemInfoByType.time.Hours > 0)
			{
				timeAmount = itemInfoByType.time.Hours;
				curItemTime1.text = TextManager.GetText("HOUR_ABBREVIATION");
			}
			else if (itemInfoByType.time.Minutes > 0)
			{
				timeAmount = itemInfoByType.time.Minutes;
				curItemTime1.text = TextManager.GetText("MINUTE_ABBREVIATION");
			}
			curItemTime0.text = string.Empty + timeAmount;
			// Two-digit durations shift the unit label right (x -45 instead of -60).
			if (timeAmount > 9)
			{
				curItemTime1.transform.localPosition = new Vector3(-45f, 125f, 0f);
			}
			else
			{
				curItemTime1.transform.localPosition = new UnityEngine.Vector3(-60f, 125f, 0f);
			}
		}
		else if (itemInfoByType.MainType == BagManager.ItemMainType.Unit)
		{
			curItemIcon.atlas = ControllerHelper.atlasHandler.Atlas_Unit;
			UnitBase.UnitType subType3 = (UnitBase.UnitType)itemInfoByType.SubType;
			if (subType3 == UnitBase.UnitType.MissileTank)
			{
				curItemIcon.spriteName = SpriteNameHelper.GetBigIconNameWithUnitType(subType3);
				curItemIcon.SetDimensions(562, 558);
				curItemIcon.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
				curItemIcon.transform.localPosition = new Vector3(10f, -5f, 0f);
				curItemTime0.gameObject.SetActive(value: false);
				curItemTime1.gameObject.SetActive(value: false);
				btnUseItem.gameObject.SetActive(value: true);
			}
			else if (subType3 == UnitBase.UnitType.Jetpack)
			{
				curItemIcon.spriteName = SpriteNameHelper.GetBigIconNameWithUnitType(subType3);
				curItemIcon.SetDimensions(630, 558);
				curItemIcon.transform.localScale = new Vector3(0.59f, 0.59f, 1f);
				curItemIcon.transform.localPosition = new Vector3(10f, -5f, 0f);
				curItemTime0.gameObject.SetActive(value: false);
				curItemTime1.gameObject.SetActive(value: false);
				btnUseItem.gameObject.SetActive(value: true);
			}
			else if (subType3 == UnitBase.UnitType.ArmouredFightingVehicle)
			{
				curItemIcon.spriteName = SpriteNameHelper.GetBigIconNameWithUnitType(subType3);
				curItemIcon.SetDimensions(630, 558);
				curItemIcon.transform.localScale = new Vector3(0.61f, 0.61f, 1f);
				curItemIcon.transform.localPosition = new Vector3(-1f, 30f, 0f);
				curItemTime0.gameObject.SetActive(value: false);
				curItemTime1.gameObject.SetActive(value: false);
				btnUseItem.gameObject.SetActive(value: true);
			}
			else if (subType3 == UnitBase.UnitType.AttackHelicopter)
			{
				curItemIcon.spriteName = SpriteNameHelper.GetBigIconNameWithUnitType(subType3);
				curItemIcon.SetDimensions(630, 558);
				curItemIcon.transform.localScale = new Vector3(0.58f, 0.58f, 1f);
				curItemIcon.transform.localPosition = new Vector3(27f, 15f, 0f);
				curItemTime0.gameObject.SetActive(value: false);
				curItemTime1.gameObject.SetActive(value: false);
				btnUseItem.gameObject.SetActive(value: true);
			}
			else if (subType3 == UnitBase.UnitType.BombRobot)
			{
				curItemIcon.spriteName = SpriteNameHelper.GetBigIconNameWithUnitType(subType3);
				curItemIcon.SetDimensions(630, 558);
				curItemIcon.transform.localScale = new Vector3(0.64f, 0.64f, 1f);
				curItemIcon.transform.localPosition = new Vector3(38f, 23f, 0f);
				curItemTime0.gameObject.SetActive(value: false);
				curItemTime1.gameObject.SetActive(value: false);
				btnUseItem.gameObject.SetActive(value: true);
			}
		}
		else if (itemInfoByType.MainType == BagManager.ItemMainType.Card)
		{
			curItemIcon.atlas = ControllerHelper.atlasHandler.Atlas_Card;
			BattleCardBase.CardType subType4 = (BattleCardBase.CardType)itemInfoByType.SubType;
			if (subType4 == BattleCardBase.CardType.FirstStrike)
			{
				curItemIcon.spriteName = SpriteNameHelper.GetBigIconNameWithBattleCardType(subType4);
				curItemIcon.SetDimensions(352, 376);
				curItemIcon.transform.localScale = new Vector3(0.67f, 0.67f, 1f);
				curItemIcon.transform.localPosition = new Vector3(3f, 42f, 0f);
				curItemTime0.gameObject.SetActive(value: false);
				curItemTime1.gameObject.SetActive(value: false);
				btnUseItem.gameObject.SetActive(value: true);
			}
		}
	}

	/// <summary>
	/// Rebuilds the stack list from the user's bag, skipping None entries. An amount of 2100
	/// becomes stacks of 999, 999 and 102. Exactly 999 stays one stack, because the loop only
	/// splits while the amount is greater.
	/// </summary>
	public void resetItemGroup()
	{
		ItemGroupList.Clear();
		int count = GVar.Instance.user.BagItem.Count;
		for (int i = 0; i < count; i++)
		{
			BagItem bagItem = GVar.Instance.user.BagItem[i];
			if (bagItem.type != BagManager.BagItemType.None)
			{
				int amountLeft = bagItem.amount;
				while (amountLeft > ItemGroupMax)
				{
					ItemGroupList.Add(new BagItem(bagItem.type, ItemGroupMax));
					amountLeft -= ItemGroupMax;
				}
				ItemGroupList.Add(new BagItem(bagItem.type, amountLeft));
			}
		}
	}

	/// <summary>
	/// Fills a localized name template with the resource amount or the duration from GetTimeString.
	/// Units and cards use their localized names. Any other combination returns an empty string.
	/// </summary>
	public static string GetItemName(BagManager.BagItemInfo iteminfo)
	{
		if (iteminfo.MainType == BagManager.ItemMainType.Resource)
		{
			if (iteminfo.SubType == 1)
			{
				return string.Format(TextManager.GetText("BAGITEM_NAME_Coin"), iteminfo.Param);
			}
			if (iteminfo.SubType == 2)
			{
				return string.Format(TextManager.GetText("BAGITEM_NAME_Supplies"), iteminfo.Param);
			}
		}
		else if (iteminfo.MainType == BagManager.ItemMainType.SpeedUp)
		{
			GVar.SpeedUp subType = (GVar.SpeedUp)iteminfo.SubType;
			if (subType == GVar.SpeedUp.BuildSpeed)
			{
				return string.Format(TextManager.GetText("BAGITEM_NAME_BuildSpeed"), GetTimeString(iteminfo.time));
			}
			if (subType == GVar.SpeedUp.GoldSpeed)
			{
				return string.Format(TextManager.GetText("BAGITEM_NAME_GoldSpeed"), GetTimeString(iteminfo.time));
			}
			if (subType == GVar.SpeedUp.SteelSpeed)
			{
				return string.Format(TextManager.GetText("BAGITEM_NAME_SteelSpeed"), GetTimeString(iteminfo.time));
			}
		}
		else if (iteminfo.MainType == BagManager.ItemMainType.Unit)
		{
			UnitBase.UnitType subType2 = (UnitBase.UnitType)iteminfo.SubType;
			return LocalizationHelper.GetLocalizedUnitType(subType2);
		}
		if (iteminfo.MainType == BagManager.ItemMainType.Card)
		{
			BattleCardBase.CardType cardType = (BattleCardBase.CardType)iteminfo.SubType;
			return LocalizationHelper.GetLocalizedCardString(cardType);
		}
		return string.Empty;
	}

	/// <summary>
	/// Same selection as GetItemName, but with description templates; units and cards are inserted
	/// into their own templates.
	/// </summary>
	public string GetItemDes(BagManager.BagItemInfo iteminfo)
	{
		if (iteminfo.MainType == BagManager.ItemMainType.Resource)
		{
			if (iteminfo.SubType == 1)
			{
				return string.Format(TextManager.GetText("BAGITEM_DES_Coin"), iteminfo.Param);
			}
			if (iteminfo.SubType == 2)
			{
				return string.Format(TextManager.GetText("BAGITEM_DES_Supplies"), iteminfo.Param);
			}
		}
		else if (iteminfo.MainType == BagManager.ItemMainType.SpeedUp)
		{
			GVar.SpeedUp subType = (GVar.SpeedUp)iteminfo.SubType;
			if (subType == GVar.SpeedUp.BuildSpeed)
			{
				return string.Format(TextManager.GetText("BAGITEM_DES_BuildSpeed"), GetTimeString(iteminfo.time));
			}
			if (subType == GVar.SpeedUp.GoldSpeed)
			{
				return string.Format(TextManager.GetText("BAGITEM_DES_GoldSpeed"), GetTimeString(iteminfo.time));
			}
			if (subType == GVar.SpeedUp.SteelSpeed)
			{
				return string.Format(TextManager.GetText("BAGITEM_DES_SteelSpeed"), GetTimeString(iteminfo.time));
			}
		}
		else if (iteminfo.MainType == BagManager.ItemMainType.Unit)
		{
			UnitBase.UnitType unitType = (UnitBase.UnitType)iteminfo.SubType;
			return string.Format(TextManager.GetText("BAGITEM_DES_UNIT"), LocalizationHelper.GetLocalizedUnitType(unitType));
		}
		if (iteminfo.MainType == BagManager.ItemMainType.Card)
		{
			BattleCardBase.CardType cardType = (BattleCardBase.CardType)iteminfo.SubType;
			return string.Format(TextManager.GetText("BAGITEM_DES_UNIT_MYK"), LocalizationHelper.GetLocalizedCardString(cardType));
		}
		return string.Empty;
	}

	/// <summary>
	/// Keeps only the largest non-zero unit: 1 day 6 hours gives "1" plus the day abbreviation. A
	/// span under one minute gives an empty string.
	/// </summary>
	public static string GetTimeString(TimeSpan time)
	{
		if (time.Days > 0)
		{
			return string.Concat(time.Days, TextManager.GetText("DAY_ABBREVIATION"));
		}
		if (time.Hours > 0)
		{
			return string.Concat(time.Hours, TextManager.GetText("HOUR_ABBREVIATION"));
		}
		if (time.Minutes > 0)
		{
			return string.Concat(time.Minutes, TextManager.GetText("MINUTE_ABBREVIATION"));
		}
		return string.Empty;
	}

	/// <summary>
	/// Chooses one of four coloured background sprites by exact item type. Any type not listed,
	/// including None, falls back to black.
	/// </summary>
	public static string GetBgIconName(BagManager.BagItemType type)
	{
		switch (type)
		{
		case BagManager.BagItemType.BuildSpeed_5m:
		case BagManager.BagItemType.SupplieSpeed_1h_2:
		case BagManager.BagItemType.CoinsSpeed_1h_2:
		case BagManager.BagItemType.Res_Supplies_2k:
		case BagManager.BagItemType.Res_Supplies_5k:
		case BagManager.BagItemType.Res_Coins_2k:
		case BagManager.BagItemType.Res_Coins_5k:
		case BagManager.BagItemType.Unit_Rifleman:
			return "BagItem_bg_gray";
		case BagManager.BagItemType.BuildSpeed_30m:
		case BagManager.BagItemType.SupplieSpeed_2h_2:
		case BagManager.BagItemType.CoinsSpeed_2h_2:
		case BagManager.BagItemType.Res_Supplies_10k:
		case BagManager.BagItemType.Res_Supplies_20k:
		case BagManager.BagItemType.Res_Supplies_50k:
		case BagManager.BagItemType.Res_Coins_10k:
		case BagManager.BagItemType.Res_Coins_20k:
		case BagManager.BagItemType.Res_Coins_50k:
		case BagManager.BagItemType.Unit_Grenadier:
		case BagManager.BagItemType.Unit_LightArmouredCar:
			return "BagItem_bg_green";
		case BagManager.BagItemType.BuildSpeed_1h:
		case BagManager.BagItemType.SupplieSpeed_6h_2:
		case BagManager.BagItemType.CoinsSpeed_6h_2:
		case BagManager.BagItemType.Res_Supplies_100k:
		case BagManager.BagItemType.Res_Supplies_150k:
		case BagManager.BagItemType.Res_Supplies_200k:
		case BagManager.BagItemType.Res_Coins_100k:
		case BagManager.BagItemType.Res_Coins_150k:
		case BagManager.BagItemType.Res_Coins_200k:
		case BagManager.BagItemType.Unit_Paratrooper:
		case BagManager.BagItemType.Unit_ArmouredFightingVehicle:
		case BagManager.BagItemType.Unit_AttackHelicopter:
			return "BagItem_bg_blue";
		case BagManager.BagItemType.BuildSpeed_1d:
		case BagManager.BagItemType.SupplieSpeed_1d_2:
		case BagManager.BagItemType.CoinsSpeed_1d_2:
		case BagManager.BagItemType.Unit_MissileTank:
		case BagManager.BagItemType.Unit_MissileTrooper:
		case BagManager.BagItemType.Unit_BombRobot:
		case BagManager.BagItemType.Unit_Drone:
		case BagManager.BagItemType.Unit_Gunship:
		case BagManager.BagItemType.Unit_Jetpack:
		case BagManager.BagItemType.Unit_Hovercraft:
		case BagManager.BagItemType.Card_ArtilleryStrike:
			return "BagItem_bg_megenta";
		default:
			return "BagItem_bg_black";
		}
	}

	/// <summary>
	/// Rebuilds after the bag changes. resetPageItems moves the selection to slot 0, but leaves the
	/// panel untouched when slot 0 was already selected, so the panel is refreshed here to show the
	/// stack's new amount.
	/// </summary>
	public void UpdateItemInfo()
	{
		resetItemGroup();
		resetPageItems();
		if (curSelectIndex >= 0)
		{
			int index = curSelectIndex + (curPage - 1) * PageItemCount;
			if (index < ItemGroupList.Count)
			{
				setSelectItemInfo(((BagItem)ItemGroupList[index]).type, ((BagItem)ItemGroupList[index]).amount);
			}
			else
			{
				setSelectItemInfo(BagManager.BagItemType.None, 0);
			}
		}
	}

	/// <summary>
	/// Closes the quantity dialog if it is open; otherwise leaves the bag screen.
	/// </summary>
	public new void BackButton()
	{
		if (dlg_useItem.active)
		{
			CloseDlgUseItem();
		}
		else
		{
			BagCloseButtonClicked();
		}
	}

	/// <summary>
	/// For resources, ItemCanUseMax is the remaining capacity divided by the per-item Param,
	/// rounded up: 25000 of capacity and Param 10000 give 3. The warning text key is built from the
	/// resource enum name. The slider starts at the full stack and is then clamped.
	/// </summary>
	private void initDlg()
	{
		int index = curSelectIndex + (curPage - 1) * PageItemCount;
		SelectItemAmountMax = ((BagItem)ItemGroupList[index]).amount;
		selectItemInfo = BagManager.GetItemInfoByType(((BagItem)ItemGroupList[index]).type);
		if (selectItemInfo.MainType == BagManager.ItemMainType.Resource)
		{
			GameResource.ResourceType subType = (GameResource.ResourceType)selectItemInfo.SubType;
			ItemCanUseMax = (int)Math.Ceiling((double)GVar.Instance.user.HowMuchCanStillCollect(subType) / (double)selectItemInfo.Param);
			WarningText.text = TextManager.GetText("RESOVERFLOW_" + subType);
		}
		slider.value = 1f;
		UpdateSliderText();
	}

	/// <summary>
	/// Also called directly for units and cards with ItemToUse set to 1 and the dialog closed. It
	/// consumes from the selected stack's type and then rebuilds the whole view.
	/// </summary>
	public void UseItem()
	{
		int index = curSelectIndex + (curPage - 1) * PageItemCount;
		GVar.Instance.user.userBagItem(((BagItem)ItemGroupList[index]).type, ItemToUse, -1);
		CloseDlgUseItem();
		UpdateItemInfo();
	}

	/// <summary>
	/// Moves the slider one step up and lets UpdateSliderText truncate it back to a count: with a
	/// stack of 10 and a count of 4, the value 0.5 becomes 5.
	/// </summary>
	public void ItemPlus()
	{
		slider.value = (float)(ItemToUse + 1) / (float)SelectItemAmountMax;
		UpdateSliderText();
	}

	/// <summary>
	/// Moves the slider one step down in the same way; UpdateSliderText stops it at 1.
	/// </summary>
	public void ItemReduce()
	{
		slider.value = (float)(ItemToUse - 1) / (float)SelectItemAmountMax;
		UpdateSliderText();
	}

	public void CloseDlgUseItem()
	{
		dlg_useItem.SetActive(value: false);
	}

	/// <summary>
	/// Both buttons are re-enabled first and then disabled at their limits. The lower bound of 1 is
	/// applied first, then ItemCanUseMax, so the cap wins if both apply. The slider is written back
	/// so the thumb matches the clamped count. Example: stack 10, cap 3, slider 1 gives 10, clamped
	/// to 3, slider 0.3, warning shown.
	/// </summary>
	public void UpdateSliderText()
	{
		Item_reduce.isEnabled = true;
		Item_plus.isEnabled = true;
		ItemToUse = (int)(SelectItemAmountMax * slider.value);
		if (ItemToUse <= 1)
		{
			ItemToUse = 1;
			Item_reduce.isEnabled = false;
			slider.value = (float)ItemToUse / (float)SelectItemAmountMax;
		}
		if (ItemToUse >= ItemCanUseMax)
		{
			ItemToUse = ItemCanUseMax;
			Item_plus.isEnabled = false;
			slider.value = (float)ItemToUse / (float)SelectItemAmountMax;
			warningObj.SetActive(value: true);
		}
		else
		{
			warningObj.SetActive(value: false);
		}
		// Plus is also disabled once the whole stack is chosen, even when the cap is higher.
		if (ItemToUse == SelectItemAmountMax)
		{
			Item_plus.isEnabled = false;
		}
		if (selectItemInfo.MainType == BagManager.ItemMainType.Resource)
		{
			GameResource.ResourceType subType = (GameResource.ResourceType)selectItemInfo.SubType;
			// The gain shown is the count times the item's Param, in yellow through the
			// ColorHelper colour code.
			UseItemText.text = TextManager.GetText("RESCANGET_" + subType) + ColorHelper.ColorToNguiHex(ColorHelper.nameYellow) + ItemToUse * selectItemInfo.Param;
		}
		// Shows the chosen count against the stack size, for example "3 / 10".
		ItemNumText.text = string.Concat(ColorHelper.ColorToNguiHex(ColorHelper.nameYellow), ItemToUse, " / ", SelectItemAmountMax);
	}
}
