/*
 * Init points the template rows' buttons here and hides the templates. PopulateSubMenu then fills
 * one cloned row per entry of cards and caches its widgets, and RefreshWhileShown, which the base
 * class also runs each second, updates prices, times, locks and the slot list. The click handlers
 * find their row from the number that ends the clone's name. When the player can't afford to
 * develop or upgrade a card, the medals popup gets the shortfall and an action, which later calls
 * back into DoDevelopmentButtonAction or UpdateLevelsInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The technology center's screen: battle cards to develop into the card slots (one queue),
/// card upgrades up to the levels the HQ allows, removing a card and finishing the queue with
/// medals.
/// </summary>
public class TechCenterSubMenu : ScreenSubMenu
{
	/// <summary>
	/// The widgets of one card's row, handed to the medals popup so that a card upgrade bought
	/// there refreshes the same row.
	/// </summary>
	public class CardSlotContents
	{
		public Transform row;

		public UILabel levelLabel;

		public UILabel upgradePriceLabel;

		public UIButton upgradeButton;
	}

	/// <summary>
	/// The order fixes the row index: row i shows cards[i], and clicks map back through it, so
	/// reordering moves every row's card.
	/// </summary>
	private static readonly BattleCardBase.CardType[] cards =
	{
		BattleCardBase.CardType.ArtilleryStrike, BattleCardBase.CardType.Assault, BattleCardBase.CardType.Medic, BattleCardBase.CardType.Speed,
		BattleCardBase.CardType.EMP, BattleCardBase.CardType.Armour, BattleCardBase.CardType.Nuke
	};

	private BuildingBase techCenter;

	private readonly List<GameObject> cardRows = new List<GameObject>();

	private readonly List<GameObject> slotRows = new List<GameObject>();

	/// <summary>
	/// Kept parallel to cardRows: entry i is made once, on the first PopulateSubMenu, and reused
	/// after that.
	/// </summary>
	private readonly List<CardSlotContents> contents = new List<CardSlotContents>();

	public override void Init()
	{
		base.Init();
		// The templates are wired before any row is cloned, so every clone carries the same
		// handler; the handlers tell rows apart by IndexOf.
		Wire("Button - Close", "TechCenterCloseButtonClicked");
		Wire("Button - FinishNow", "TechCenterFinishNowButtonClicked");
		Wire("Cards/Card/Button - Develop", "TechCenterDevelopButtonClicked");
		Wire("Cards/Card/Button - Upgrade", "TechCenterUpgradeButtonClicked");
		Wire("Slots/Slot/Button - Remove", "TechCenterRemoveCardButtonClicked");
		Find("Cards/Card").gameObject.SetActive(false);
		Find("Slots/Slot").gameObject.SetActive(false);
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Button - FinishNow/Label - Title", TextManager.GetText("FINISH_NOW"));
	}

	protected override void PopulateSubMenu()
	{
		techCenter = GVar.Instance.playerBase.GetTechnologyCenter();
		// Without a tech center the rows stay as they were, and RefreshWhileShown does nothing
		// because it checks the same field.
		if (techCenter == null)
		{
			return;
		}
		SetText("Label - Title", LocalizationHelper.GetLocalizedBuildingType(techCenter.buildingType).ToUpper() + " " + TextManager.GetText("LEVEL") + " " + techCenter.level);
		// This is done before RefreshWhileShown reads the slots below.
		GVar.Instance.playerBase.AddEmptyBattleCardSlotsIfNeeded();
		for (int i = 0; i < cards.Length; i++)
		{
			Transform row = Row("Cards/Card", cardRows, i);
			// contents grows only here, in step with cardRows, so contents[i] belongs to
			// cardRows[i].
			if (contents.Count <= i)
			{
				contents.Add(new CardSlotContents { row = row, levelLabel = row.Find("Label - Level").GetComponent<UILabel>(), upgradePriceLabel = row.Find("Button - Upgrade/Label").GetComponent<UILabel>(), upgradeButton = row.Find("Button - Upgrade").GetComponent<UIButton>() });
			}
			BattleCardBase.CardType ct = cards[i];
			row.Find("Icon").GetComponent<UISprite>().spriteName = SpriteNameHelper.GetBigIconNameWithBattleCardType(ct);
			SetText(row, "Label - Name", LocalizationHelper.GetLocalizedCardString(ct));
			UpdateLevelsInfo(contents[i], GVar.Instance.playerBase.GetBattleCardLevel(ct), LevelsAvailable(ct), ct);
		}
		RefreshWhileShown();
	}

	protected override void RefreshWhileShown()
	{
		if (techCenter == null)
		{
			return;
		}
		// Also bounded by cardRows, so no row is read that Row has not made yet.
		for (int i = 0; i < cards.Length && i < cardRows.Count; i++)
		{
			Transform row = cardRows[i].transform;
			BattleCardBase.CardType ct = cards[i];
			// A card is locked while the tech center's level is below its unlock level; a locked
			// row shows the requirement and its Develop button is off.
			bool locked = techCenter.level < GVar.Instance.GetBattleCardUnlockLevel(ct);
			SetText(row, "Label - Price", PriceText(GVar.Instance.GetBattleCardDevelopCost(ct)));
			SetText(row, "Label - Time", TimerHandler.GetStringFromSecondsInt(GVar.Instance.GetBattleCardDevelopTimeInSeconds(ct), 2));
			SetText(row, "Label - Locked", locked ? string.Format(TextManager.GetText("DEVELOP_REQUIREMENT"), GVar.Instance.GetBattleCardUnlockLevel(ct)) : string.Empty);
			row.Find("Button - Develop").GetComponent<UIButton>().isEnabled = !locked;
		}
		SetupCardSlots();
	}

	private static int LevelsAvailable(BattleCardBase.CardType ct)
	{
		return GVar.Instance.GetBattleCardUpgradeLevelsAvailable(ct, GVar.Instance.playerBase.GetHQ().level);
	}

	/// <summary>
	/// A card's level and the price of its next upgrade; the upgrade is off at the level the HQ
	/// allows.
	/// </summary>
	public void UpdateLevelsInfo(CardSlotContents cardContents, int cardLevel, int levelsAvailable, BattleCardBase.CardType cardType)
	{
		changeLabTranfromText(cardContents.levelLabel, TextManager.GetText("LEVEL") + " " + cardLevel + "/" + levelsAvailable);
		// With level 2 of 3 the label shows the price of level 3; with level 3 of 3 it shows the
		// max-level text and the button is disabled.
		bool canUpgrade = cardLevel < levelsAvailable;
		changeLabTranfromText(cardContents.upgradePriceLabel, canUpgrade ? PriceText(GVar.Instance.GetBattleCardUpgradeCost(cardType, (byte)(cardLevel + 1))) : TextManager.GetText("MAX_LEVEL_REACHED"));
		cardContents.upgradeButton.isEnabled = canUpgrade;
	}

	/// <summary>
	/// Every card slot: the card, and whether it is ready, developing (time left) or queued.
	/// </summary>
	private void SetupCardSlots()
	{
		Base.Core.Base playerBase = GVar.Instance.playerBase;
		int count = playerBase.GetMaxBattleCardSlots();
		// Slots count from 1 and rows from 0, hence slot - 1 here and IndexOf + 1 in the remove
		// handler.
		for (int slot = 1; slot <= count; slot++)
		{
			Transform row = Row("Slots/Slot", slotRows, slot - 1);
			BattleCardBase.CardType ct = playerBase.GetBattleCardTypeInSlot(slot);
			bool empty = ct == BattleCardBase.CardType.NONE;
			row.Find("Icon").GetComponent<UISprite>().spriteName = empty ? string.Empty : SpriteNameHelper.GetSmallIconNameWithBattleCardType(ct);
			string state = TextManager.GetText("EMPTY_SLOT");
			// A filled slot reads READY when it is completed, else the time left if it is the
			// current development, else QUEUED; an empty slot keeps EMPTY_SLOT and hides its
			// Remove button.
			if (!empty && playerBase.IsBattleCardOfSlotCompleted(slot))
			{
				state = TextManager.GetText("READY");
			}
			else if (!empty && playerBase.IsThisSlotCurrentDevelopmentItem(slot))
			{
				// Time left is the slot's completion time minus GVar's timestamp: a card due 90
				// seconds after the timestamp shows a 90-second span.
				state = TimerHandler.GetStringFromTimeSpan(playerBase.GetDevelopmentCompletedTimeOfSlot(slot) - GVar.Instance.timestamp, 2);
			}
			else if (!empty)
			{
				state = TextManager.GetText("QUEUED");
			}
			SetText(row, "Label - State", state);
			row.Find("Button - Remove").gameObject.SetActive(!empty);
		}
		// Rows beyond the current slot count, left over from an earlier, larger count, are hidden
		// rather than destroyed.
		HideRowsFrom(slotRows, count);
		bool developing = playerBase.IsThereAnyBattleCardBaseUnderDevelopment();
		Find("Button - FinishNow").gameObject.SetActive(developing);
		if (developing)
		{
			SetText("Button - FinishNow/Label", playerBase.GetFinishDevelopmentsMedalsNeed() + StringHelper.medalsTag);
		}
	}

	private bool IsCardInSlots(BattleCardBase.CardType ct)
	{
		foreach (Base.CardSlot cardSlot in GVar.Instance.playerBase.cardSlots)
		{
			if (cardSlot.cardType == ct)
			{
				return true;
			}
		}
		return false;
	}

	public void TechCenterDevelopButtonClicked(GameObject caller)
	{
		int index = IndexOf(caller);
		// The index comes from the row's name, so a name with no number gives -1 and the click is
		// ignored.
		if (!IsGoodClick() || techCenter == null || index < 0 || index >= cards.Length)
		{
			return;
		}
		BattleCardBase.CardType ct = cards[index];
		// The first failing check wins: the unlock level, then a free slot (FindFirstEmptyCardSlot
		// gives 0 when there is none), then only one copy of each card across the slots.
		string refusal = null;
		if (techCenter.level < GVar.Instance.GetBattleCardUnlockLevel(ct))
		{
			refusal = string.Format(TextManager.GetText("DEVELOP_REQUIREMENT"), GVar.Instance.GetBattleCardUnlockLevel(ct));
		}
		else if (GVar.Instance.playerBase.FindFirstEmptyCardSlot() == 0)
		{
			refusal = LocalizationHelper.GetActionResultText(ActionResult.NoSpaceInCardSlots);
		}
		else if (IsCardInSlots(ct))
		{
			refusal = TextManager.GetText("ONLY_ONE_CARD_ALLOWED");
		}
		if (refusal != null)
		{
			parentScript.ShowRedNotificationText(refusal, typeof(TechCenterSubMenu).Name);
			return;
		}
		GameResource cost = GVar.Instance.GetBattleCardDevelopCost(ct);
		if (!GVar.Instance.user.CanAfford(cost))
		{
			// The popup gets the card and the shortfall that OfferMissingResources computed and
			// showed.
			parentScript.finishWithMedalsPopup.SetBuildCardAction(ct, OfferMissingResources(cost));
			return;
		}
		DoDevelopmentButtonAction(ct);
	}

	/// <summary>
	/// Pays and queues the card in the first empty card slot, and schedules the end of its
	/// development. The medals popup calls it after buying what was missing.
	/// </summary>
	public void DoDevelopmentButtonAction(BattleCardBase.CardType cardType)
	{
		Base.Core.Base playerBase = GVar.Instance.playerBase;
		int slot = playerBase.FindFirstEmptyCardSlot();
		GameResource cost = GVar.Instance.GetBattleCardDevelopCost(cardType);
		// Checked again because the popup can call this later, when the slot or the resources may
		// have changed; if any check fails, nothing is paid.
		if (techCenter == null || slot == 0 || !GVar.Instance.user.CanAfford(cost))
		{
			return;
		}
		GVar.Instance.user.UseResource(cost);
		Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_GetBattleCard, cardType + "|" + cost.type + "|" + cost.amount);
		// A new GameResource with the same amount and type is stored with the slot, not the cost
		// object itself.
		playerBase.SetDevelopmentOfCardSlot(slot, cardType, GVar.Instance.GetBattleCardDevelopTimeInSeconds(cardType), new GameResource(cost.amount, cost.type));
		// The slot's completion time is read after SetDevelopmentOfCardSlot has set it, so the
		// event falls at this card's end.
		playerBase.gameEventSystem.AddEvent(new GameEvent(GameEventType.Development, playerBase.GetDevelopmentCompletedTimeOfSlot(slot), techCenter.id));
		// When loadFromNet is off, no command is sent.
		if (GVar.Instance.loadFromNet)
		{
			NetClient.SendCommand("DevelopBattleCard", (int)cardType);
		}
		RefreshWhileShown();
	}

	public void TechCenterUpgradeButtonClicked(GameObject caller)
	{
		int index = IndexOf(caller);
		if (!IsGoodClick() || index < 0 || index >= cards.Length || index >= contents.Count)
		{
			return;
		}
		BattleCardBase.CardType ct = cards[index];
		int level = GVar.Instance.playerBase.GetBattleCardLevel(ct);
		int available = LevelsAvailable(ct);
		// At or above the level the HQ allows, the upgrade is refused with the HQ requirement
		// text.
		if (level >= available)
		{
			parentScript.ShowRedNotificationText(TextManager.GetText("HQ_REQUIREMENT_NOT_MET"), typeof(TechCenterSubMenu).Name);
			return;
		}
		GameResource cost = GVar.Instance.GetBattleCardUpgradeCost(ct, (byte)(level + 1));
		if (!GVar.Instance.user.CanAfford(cost))
		{
			// This row's widgets and the current level go to the popup, so the purchase can
			// refresh the same row.
			parentScript.finishWithMedalsPopup.SetUpgradeCardAction(ct, OfferMissingResources(cost), contents[index], level);
			return;
		}
		// The row shows level + 1 only when UpgradeBattleCard returns Ok; any other result leaves
		// it unchanged.
		if (GVar.Instance.playerBase.UpgradeBattleCard(ct) == ActionResult.Ok)
		{
			UpdateLevelsInfo(contents[index], level + 1, available, ct);
		}
	}

	public void TechCenterRemoveCardButtonClicked(GameObject caller)
	{
		// Row "Slot 0" removes slot 1, and a name with no number gives 0, which is ignored.
		int slot = IndexOf(caller) + 1;
		if (IsGoodClick() && slot > 0 && GVar.Instance.playerBase.GetBattleCardTypeInSlot(slot) != BattleCardBase.CardType.NONE)
		{
			// This is only a warning; nothing leaves the slot until RemoveCardFromSlot runs.
			parentScript.finishWithMedalsPopup.SetRemoveCardWarning(slot);
		}
	}

	/// <summary>
	/// The popup's OK on removing a card: the card leaves its slot with a refund.
	/// </summary>
	public void RemoveCardFromSlot(int slot)
	{
		GVar.Instance.playerBase.CancelDevelopmentOfCardSlot(slot);
		if (techCenter != null)
		{
			SetupCardSlots();
		}
	}

	public void TechCenterFinishNowButtonClicked()
	{
		// OfferMedalsIfShort returns true when the medals don't cover the price and has already
		// pointed the popup to the shop; nothing is finished then.
		if (!IsGoodClick() || OfferMedalsIfShort(GVar.Instance.playerBase.GetFinishDevelopmentsMedalsNeed()))
		{
			return;
		}
		GVar.Instance.playerBase.FinishDevelopments();
		SetupCardSlots();
	}

	public void TechCenterCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			CloseScreen(true);
		}
	}
}
