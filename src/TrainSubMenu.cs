/*
 * Shows the last-clicked building's unit rows, the player's slot rows and a finish-now button,
 * then handles clicks on them. PopulateSubMenu picks the building and its unit list, and
 * RefreshWhileShown redraws the same parts so that prices and timers stay current. A train click
 * checks the lock, then a free slot, then the price. It then either hands the squad to the medals
 * popup or calls DoTrainingButtonAction, which pays, fills the slot, schedules the completion
 * event and, when online, tells the server. The research panel works on upgradeUnit, which an
 * Upgrade click sets: a research click upgrades one level, redraws the panel and flashes a
 * particle on the new level mark.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The training screen of the selected Barracks, VehicleFactory, Hangar or EliteBarracks: the
/// units it trains, the player's unit slots (one queue per building), finish now with medals,
/// and the research of each unit's attack, health and squad size.
/// </summary>
public class TrainSubMenu : ScreenSubMenu
{
	/// <summary>
	/// Row i of Units shows units[i], so IndexOf of a clicked row gives the index into this array.
	/// A building type missing here gets no rows at all.
	/// </summary>
	private static readonly Dictionary<Base.BuildingType, UnitBase.UnitType[]> unitsOfBuilding = new Dictionary<Base.BuildingType, UnitBase.UnitType[]>
	{
		{ Base.BuildingType.Barracks, new[] { UnitBase.UnitType.Rifleman, UnitBase.UnitType.Grenadier, UnitBase.UnitType.MissileTrooper, UnitBase.UnitType.Paratrooper } },
		{ Base.BuildingType.VehicleFactory, new[] { UnitBase.UnitType.LightArmouredCar, UnitBase.UnitType.ArmouredFightingVehicle, UnitBase.UnitType.BombRobot, UnitBase.UnitType.MissileTank } },
		{ Base.BuildingType.Hangar, new[] { UnitBase.UnitType.AttackHelicopter, UnitBase.UnitType.Drone, UnitBase.UnitType.Gunship } },
		{ Base.BuildingType.EliteBarracks, new[] { UnitBase.UnitType.Jetpack, UnitBase.UnitType.Hovercraft } }
	};

	/// <summary>
	/// "Upgrade/Research N" stands for entry N.
	/// </summary>
	private static readonly ResearchType[] researchTypes = { ResearchType.Attack, ResearchType.Health, ResearchType.UnitSize };

	/// <summary>
	/// Damage and health levels stop at 11 (Base.UpgradeUnitDamage / UpgradeUnitHealth).
	/// </summary>
	private const byte maxDamageAndHealthLevel = 11;

	/// <summary>
	/// Null when no building was clicked. RefreshWhileShown and the finish-now code then do
	/// nothing, and the train and upgrade clicks are stopped by their index check, since units is
	/// then empty.
	/// </summary>
	private BuildingBase building;

	/// <summary>
	/// Starts empty, so the index checks reject any click that comes before PopulateSubMenu has
	/// filled it.
	/// </summary>
	private UnitBase.UnitType[] units = new UnitBase.UnitType[0];

	/// <summary>
	/// Stays NONE until an Upgrade button is clicked; a research click is refused while it is NONE.
	/// </summary>
	private UnitBase.UnitType upgradeUnit = UnitBase.UnitType.NONE;

	private readonly List<GameObject> unitRows = new List<GameObject>();

	private readonly List<GameObject> slotRows = new List<GameObject>();

	/// <summary>
	/// One list per entry of researchTypes, in the same order: list r holds the level marks of
	/// "Upgrade/Research r".
	/// </summary>
	private readonly List<GameObject>[] levelRows = { new List<GameObject>(), new List<GameObject>(), new List<GameObject>() };

	/// <summary>
	/// Each button is wired by method name, so renaming a handler breaks its button. The loop wires
	/// one research button per entry of researchTypes, so the panel needs children "Research 0" to
	/// "Research 2". The template rows are hidden so that only rows built from them show.
	/// </summary>
	public override void Init()
	{
		base.Init();
		Wire("Button - Close", "TrainCloseButtonClicked");
		Wire("Button - FinishNow", "TrainFinishNowButtonClicked");
		Wire("Units/Unit/Button - Train", "TrainUnitButtonClicked");
		Wire("Units/Unit/Button - Upgrade", "TrainUpgradeUnitButtonClicked");
		Wire("Slots/Slot/Button - Remove", "TrainRemoveSlotButtonClicked");
		Wire("Button - Request", "TrainRequestButtonClicked");
		Wire("Upgrade/Button - Back", "TrainUpgradeBackButtonClicked");
		for (int i = 0; i < researchTypes.Length; i++)
		{
			Wire("Upgrade/Research " + i + "/Button - Upgrade", "TrainResearchButtonClicked");
			Find("Upgrade/Research " + i + "/Levels/Level").gameObject.SetActive(false);
		}
		Find("Units/Unit").gameObject.SetActive(false);
		Find("Slots/Slot").gameObject.SetActive(false);
		Find("Upgrade/Particle").gameObject.SetActive(false);
		Find("Upgrade").gameObject.SetActive(false);
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Button - FinishNow/Label - Title", TextManager.GetText("FINISH_NOW"));
		SetText("Upgrade/Button - Back/Label", TextManager.GetText("BUTTON_BACK"));
	}

	protected override void PopulateSubMenu()
	{
		building = ControllerHelper.touchClicker.GetLastClickedBuilding();
		// When the building is not in the map, TryGetValue leaves units null, so the next line
		// puts back an empty array; the other methods read units.Length without a null check.
		if (building == null || !unitsOfBuilding.TryGetValue(building.buildingType, out units))
		{
			units = new UnitBase.UnitType[0];
			return;
		}
		SetText("Label - Title", LocalizationHelper.GetLocalizedBuildingType(building.buildingType).ToUpper() + " " + TextManager.GetText("LEVEL") + " " + building.level);
		Find("Upgrade").gameObject.SetActive(false);
		// Runs before SetupUnitSlots, which builds one row per slot that GetMaxUnitSlots reports.
		GVar.Instance.playerBase.AddEmptyUnitSlotsIfNeeded();
		UpdateUnitPrices();
		SetupUnitSlots();
		ShowFinishNowButtonIfNeeded();
	}

	protected override void RefreshWhileShown()
	{
		if (building == null)
		{
			return;
		}
		UpdateUnitPrices();
		SetupUnitSlots();
		ShowFinishNowButtonIfNeeded();
		// The research panel is redrawn only while it is open, because it reads upgradeUnit.
		if (Find("Upgrade").gameObject.activeSelf)
		{
			UpdateUpgradeMenuItem();
		}
	}

	private static byte SquadSize(UnitBase.UnitType ut)
	{
		// Squad size at the unit's current size-research level; a size research therefore raises
		// the amount trained, the price and the time.
		return GVar.Instance.GetUnitSizeAtLevel(ut, GVar.Instance.playerBase.GetUnitSizeLevelOfUnit(ut, 1));
	}

	/// <summary>
	/// What a squad of amount units costs: the unit price times the amount.
	/// </summary>
	private static GameResource TrainingCost(UnitBase.UnitType ut, byte amount)
	{
		// Example: a unit price of 50 and a squad of 4 costs 200, in the unit's own cost type.
		return new GameResource(GVar.Instance.GetUnitTrainingCost(ut).amount * amount, GVar.Instance.GetUnitTrainingCostType(ut));
	}

	private bool IsLocked(UnitBase.UnitType ut)
	{
		// Example: with an unlock level of 3, a level-2 building is locked and a level-3 building
		// is not. Needs building to be non-null.
		return building.level < GVar.Instance.GetUnitUnlockLevel(ut);
	}

	/// <summary>
	/// Fills a row per unit the building trains: squad size, price (red when unaffordable),
	/// training time, and the building level it needs while locked.
	/// </summary>
	public void UpdateUnitPrices()
	{
		for (int i = 0; i < units.Length; i++)
		{
			UnitBase.UnitType ut = units[i];
			Transform row = Row("Units/Unit", unitRows, i);
			byte amount = SquadSize(ut);
			row.Find("Icon").GetComponent<UISprite>().spriteName = SpriteNameHelper.GetBigIconNameWithUnitType(ut);
			SetText(row, "Label - Name", LocalizationHelper.GetLocalizedUnitType(ut));
			SetText(row, "Label - Amount", "x" + amount);
			SetText(row, "Label - Price", PriceText(TrainingCost(ut, amount)));
			// The time is per unit times the squad size, so 30 seconds per unit and 4 units show
			// 120 seconds.
			SetText(row, "Label - Time", TimerHandler.GetStringFromSecondsInt(GVar.Instance.GetUnitTrainingTimeInSeconds(ut) * amount, 2));
			bool locked = IsLocked(ut);
			SetText(row, "Label - Locked", locked ? string.Format(TextManager.GetText("TRAIN_REQUIREMENT"), GVar.Instance.GetUnitUnlockLevel(ut)) : string.Empty);
			// The disabled button is only a display; TrainUnitButtonClicked checks the lock again.
			row.Find("Button - Train").GetComponent<UIButton>().isEnabled = !locked;
		}
		HideRowsFrom(unitRows, units.Length);
	}

	/// <summary>
	/// Shows every unit slot: its units, and whether they are ready, training (time left) or
	/// waiting in their building's queue.
	/// </summary>
	public void SetupUnitSlots()
	{
		Base.Core.Base playerBase = GVar.Instance.playerBase;
		int count = playerBase.GetMaxUnitSlots();
		// Slots are numbered from 1 while rows are numbered from 0, hence slot - 1.
		for (int slot = 1; slot <= count; slot++)
		{
			Transform row = Row("Slots/Slot", slotRows, slot - 1);
			UnitBase.UnitType ut = playerBase.GetUnitTypeInSlot(slot);
			bool empty = ut == UnitBase.UnitType.NONE;
			row.Find("Icon").GetComponent<UISprite>().spriteName = empty ? string.Empty : SpriteNameHelper.GetSmallIconNameWithUnitType(ut);
			SetText(row, "Label - Amount", empty ? string.Empty : "x" + playerBase.UnitAmountInSlot(slot));
			string state = TextManager.GetText("EMPTY_SLOT");
			// Order matters: a completed slot reads READY even if it was the current item, the
			// current item shows its time left, and any other filled slot reads QUEUED.
			if (!empty && playerBase.GetIsTrainingCompletedOfSlot(slot))
			{
				state = TextManager.GetText("READY");
			}
			else if (!empty && playerBase.IsThisSlotCurrentTrainingItem(slot))
			{
				// Time left is the slot's completion time minus the game's timestamp, not the
				// device clock.
				state = TimerHandler.GetStringFromTimeSpan(playerBase.GetCompletionTimeOfSlot(slot) - GVar.Instance.timestamp, 2);
			}
			else if (!empty)
			{
				state = TextManager.GetText("QUEUED");
			}
			SetText(row, "Label - State", state);
			// Only filled slots can be removed.
			row.Find("Button - Remove").gameObject.SetActive(!empty);
		}
		HideRowsFrom(slotRows, count);
	}

	private int FinishNowMedals()
	{
		DateTime now = GVar.Instance.timestamp;
		// Medals for the time until the building's latest slot completes; if that is 30 minutes
		// away, 30 minutes are converted.
		return GVar.Instance.ConvertTimeToMedals(GVar.Instance.playerBase.FindHighestTrainingTimeOfBuilding(building.id, now) - now);
	}

	/// <summary>
	/// The finish-now button shows, with its medal price, while this building trains.
	/// </summary>
	public void ShowFinishNowButtonIfNeeded()
	{
		if (building == null)
		{
			return;
		}
		bool training = GVar.Instance.playerBase.IsThereAtLeastOneUnitSlotInTrainingInBuilding(building.id);
		Find("Button - FinishNow").gameObject.SetActive(training);
		if (training)
		{
			SetText("Button - FinishNow/Label", FinishNowMedals() + StringHelper.medalsTag);
		}
	}

	public void TrainUnitButtonClicked(GameObject caller)
	{
		if (!IsGoodClick())
		{
			return;
		}
		int index = IndexOf(caller);
		if (index < 0 || index >= units.Length)
		{
			return;
		}
		UnitBase.UnitType ut = units[index];
		if (IsLocked(ut))
		{
			parentScript.ShowRedNotificationText(string.Format(TextManager.GetText("TRAIN_REQUIREMENT"), GVar.Instance.GetUnitUnlockLevel(ut)), typeof(TrainSubMenu).Name);
			return;
		}
		// A result of 0 means no slot is free, since slots start at 1.
		if (GVar.Instance.playerBase.FindFirstEmptyUnitSlot() == 0)
		{
			parentScript.ShowRedNotificationText(LocalizationHelper.GetActionResultText(ActionResult.NoSpaceInUnitSlots), typeof(TrainSubMenu).Name);
			return;
		}
		byte amount = SquadSize(ut);
		GameResource cost = TrainingCost(ut, amount);
		if (!GVar.Instance.user.CanAfford(cost))
		{
			// The unit, amount and cost are stored in the medals popup, which can finish the
			// training once the missing resources are bought.
			OfferMissingResources(cost);
			parentScript.finishWithMedalsPopup.SetBuildTroopsAction(ut, amount, cost);
			return;
		}
		DoTrainingButtonAction(ut, amount);
	}

	/// <summary>
	/// Pays and queues a squad in the first empty slot of this building's queue, and schedules
	/// the end of its training. The medals popup calls it after buying what was missing.
	/// </summary>
	public void DoTrainingButtonAction(UnitBase.UnitType ut, byte amount)
	{
		Base.Core.Base playerBase = GVar.Instance.playerBase;
		// Everything is checked again here, because the popup may call this method after the
		// slots, the resources or the building have changed.
		int slot = playerBase.FindFirstEmptyUnitSlot();
		GameResource cost = TrainingCost(ut, amount);
		if (building == null || slot == 0 || !GVar.Instance.user.CanAfford(cost))
		{
			return;
		}
		// Payment comes before the slot is filled; the slot keeps cost.amount.
		GVar.Instance.user.UseResource(cost);
		Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_TrainingCost, ut + "|" + cost.type + "|" + cost.amount);
		int seconds = GVar.Instance.GetUnitTrainingTimeInSeconds(ut) * amount;
		// Reserves one unit id for each unit of the squad; the training time is the per-unit time
		// times the amount.
		playerBase.SetTrainingOfSlot(slot, new List<int>(playerBase.GetNextXUnitIdsAndIncreaseAfter(amount)), ut, building.id, seconds, cost.amount);
		// Must follow SetTrainingOfSlot, because the event's time is read from the slot just set.
		playerBase.gameEventSystem.AddEvent(new GameEvent(GameEventType.Training, playerBase.GetCompletionTimeOfSlot(slot), building.id));
		if (GVar.Instance.loadFromNet)
		{
			// The server hears of the training only in online play.
			NetClient.SendAddUnitCommand(ut, amount, slot, false);
		}
		UpdateUnitPrices();
		SetupUnitSlots();
		ShowFinishNowButtonIfNeeded();
	}

	public void TrainRemoveSlotButtonClicked(GameObject caller)
	{
		if (!IsGoodClick())
		{
			return;
		}
		// Row index plus 1 gives the slot number; a caller outside the rows gives 0, which is
		// rejected.
		int slot = IndexOf(caller) + 1;
		if (slot > 0 && GVar.Instance.playerBase.GetUnitTypeInSlot(slot) != UnitBase.UnitType.NONE)
		{
			// Removal happens only if the player confirms the warning in the popup.
			parentScript.finishWithMedalsPopup.SetRemoveUnitWarning(slot);
		}
	}

	public void TrainFinishNowButtonClicked()
	{
		// The order of the checks matters: building is tested before FinishNowMedals reads
		// building.id, and when OfferMedalsIfShort returns true nothing is finished.
		if (!IsGoodClick() || building == null || OfferMedalsIfShort(FinishNowMedals()))
		{
			return;
		}
		GVar.Instance.playerBase.FinishTrainingOfSlotsRelatedToBuilding(building.id);
		SetupUnitSlots();
		ShowFinishNowButtonIfNeeded();
	}

	/// <summary>
	/// Asks the alliance for units, unless a request stands or its donation waits in the request slot: the request
	/// stands as long as the alliance's chat offers it for donation.
	/// </summary>
	public void TrainRequestButtonClicked()
	{
		Base.Core.Base playerBase = GVar.Instance.playerBase;
		if (!IsGoodClick())
		{
			return;
		}
		// An allianceId of 0 or less means the player belongs to no alliance.
		if (GVar.Instance.user.allianceId <= 0)
		{
			parentScript.ShowRedNotificationText(TextManager.GetText("REQUEST_NO_ALLIANCE"), typeof(TrainSubMenu).Name);
			return;
		}
		// Refused without a message while the request slot holds something or an earlier request
		// has not yet run out.
		if (!playerBase.IsRequestSlotEmpty() || playerBase.GetRequestSlotRequestEndTime() > GVar.Instance.timestamp)
		{
			return;
		}
		// Example: requestUnitsVisibilityInChatInHours of 8 lets the request stand until 8 hours
		// after the game timestamp.
		playerBase.SetRequestSlotRequestEndTime(GVar.Instance.timestamp.AddHours(GVar.Instance.requestUnitsVisibilityInChatInHours));
		if (GVar.Instance.loadFromNet)
		{
			NetClient.SendRequestUnitsCommand(playerBase.GetRequestSlotRequestEndTime());
		}
	}

	public void TrainCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			CloseScreen(true);
		}
	}

	public void TrainUpgradeUnitButtonClicked(GameObject caller)
	{
		int index = IndexOf(caller);
		if (!IsGoodClick() || index < 0 || index >= units.Length)
		{
			return;
		}
		upgradeUnit = units[index];
		Find("Upgrade").gameObject.SetActive(true);
		UpdateUpgradeMenuItem();
	}

	public void TrainUpgradeBackButtonClicked()
	{
		if (IsGoodClick())
		{
			Find("Upgrade").gameObject.SetActive(false);
		}
	}

	private byte ResearchLevel(ResearchType rt)
	{
		// Anything other than Attack or Health falls through to squad-size research.
		if (rt == ResearchType.Attack)
		{
			return GVar.Instance.playerBase.GetDamageLevelOfUnit(upgradeUnit, 1);
		}
		if (rt == ResearchType.Health)
		{
			return GVar.Instance.playerBase.GetHealthLevelOfUnit(upgradeUnit, 1);
		}
		return GVar.Instance.playerBase.GetUnitSizeLevelOfUnit(upgradeUnit, 1);
	}

	private int ResearchMaxLevel(ResearchType rt)
	{
		// Attack and health share the fixed cap, while squad size has a cap for each unit.
		return rt == ResearchType.UnitSize ? GVar.Instance.GetUnitSizeMaxLevel(upgradeUnit) : maxDamageAndHealthLevel;
	}

	private GameResource ResearchCost(ResearchType rt, int level)
	{
		// Returns the cost of reaching level, so callers pass the current level + 1.
		if (rt == ResearchType.Attack)
		{
			return GVar.Instance.GetUnitDamageUpgradeCostAtLevel(upgradeUnit, level);
		}
		if (rt == ResearchType.Health)
		{
			return GVar.Instance.GetUnitHealthUpgradeCostAtLevel(upgradeUnit, level);
		}
		return GVar.Instance.GetUnitSizeUpgradeCostAtLevel(upgradeUnit, level);
	}

	/// <summary>
	/// The research view of the chosen unit: per research its level as marks "Level 1".."Level
	/// max" (reached ones lit) and the price of the next level.
	/// </summary>
	public void UpdateUpgradeMenuItem()
	{
		SetText("Upgrade/Label - Unit", LocalizationHelper.GetLocalizedUnitType(upgradeUnit));
		for (int r = 0; r < researchTypes.Length; r++)
		{
			string path = "Upgrade/Research " + r;
			int level = ResearchLevel(researchTypes[r]);
			int max = ResearchMaxLevel(researchTypes[r]);
			SetText(path + "/Label - Name", TextManager.GetText("RESEARCH_" + researchTypes[r].ToString().ToUpper()));
			SetText(path + "/Label - Level", TextManager.GetText("LEVEL") + " " + level + "/" + max);
			// Example: at level 3 of 11 the price of level 4 shows; at 11 of 11 the panel shows
			// the max-level text and disables the button.
			SetText(path + "/Label - Price", level < max ? PriceText(ResearchCost(researchTypes[r], level + 1)) : TextManager.GetText("MAX_LEVEL_REACHED"));
			Find(path + "/Button - Upgrade").GetComponent<UIButton>().isEnabled = level < max;
			// Marks 0 to max-1 are built and the first level of them are lit: level 3 of 11 lights
			// marks 0 to 2, and 3 to 10 stay off.
			for (int i = 0; i < max; i++)
			{
				Row(path + "/Levels/Level", levelRows[r], i).GetComponent<UISprite>().spriteName = i < level ? "HD_upgrade_level_on" : "HD_upgrade_level_off";
			}
			HideRowsFrom(levelRows[r], max);
		}
	}

	public void TrainResearchButtonClicked(GameObject caller)
	{
		// The index of the clicked "Research r" row is the index into researchTypes.
		int r = IndexOf(caller);
		if (!IsGoodClick() || r < 0 || r >= researchTypes.Length || upgradeUnit == UnitBase.UnitType.NONE)
		{
			return;
		}
		ResearchType rt = researchTypes[r];
		int level = ResearchLevel(rt);
		if (level >= ResearchMaxLevel(rt))
		{
			return;
		}
		GameResource cost = ResearchCost(rt, level + 1);
		if (!GVar.Instance.user.CanAfford(cost))
		{
			// Whatever OfferMissingResources returns goes to the popup along with the unit and
			// research type, so the popup can finish the upgrade.
			parentScript.finishWithMedalsPopup.SetUpgradeTroopsAction(upgradeUnit, OfferMissingResources(cost), rt);
			return;
		}
		if (rt == ResearchType.Attack)
		{
			GVar.Instance.playerBase.UpgradeUnitDamage(upgradeUnit);
		}
		else if (rt == ResearchType.Health)
		{
			GVar.Instance.playerBase.UpgradeUnitHealth(upgradeUnit);
		}
		else
		{
			GVar.Instance.playerBase.UpgradeUnitSize(upgradeUnit);
		}
		UpdateUpgradeMenuItem();
		// The particle goes to the mark of the level just reached. This comes after
		// UpdateUpgradeMenuItem, so that mark exists.
		ShowUpgradeParticle(GetFromListWhichHasNumberXInName_ByType(rt, level + 1).transform.position);
	}

	/// <summary>
	/// The level mark of research type whose name carries level x ("Level x").
	/// </summary>
	public GameObject GetFromListWhichHasNumberXInName_ByType(ResearchType type, int x)
	{
		// A type not found in researchTypes gives -1, which is raised to list 0.
		List<GameObject> marks = levelRows[Math.Max(0, Array.IndexOf(researchTypes, type))];
		if (marks.Count == 0)
		{
			return Find("Upgrade").gameObject;
		}
		// x is counted from 1; at level 3 + 1 = 4 this returns marks[3]. Values outside 1..Count
		// are clamped to the first or last mark, and an empty list gives the panel itself instead.
		return marks[Mathf.Clamp(x, 1, marks.Count) - 1];
	}

	public void ShowUpgradeParticle(Vector3 position)
	{
		GameObject particle = Find("Upgrade/Particle").gameObject;
		particle.transform.position = position;
		particle.SetActive(true);
		if (ControllerHelper.soundManager != null)
		{
			ControllerHelper.soundManager.PlaySFX(SoundManager.SoundType.ArmorUpgrade, -1);
		}
		// Invoke calls HideUpgradeParticle by name one second later, so renaming that method stops
		// the hide.
		Invoke("HideUpgradeParticle", 1f);
	}

	private void HideUpgradeParticle()
	{
		Find("Upgrade/Particle").gameObject.SetActive(false);
	}
}
