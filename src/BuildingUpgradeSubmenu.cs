/*
 * Keeps the building last clicked on the map and shows its next level, price, HQ requirement and
 * free engineer count. The Upgrade button is disabled at the level cap or while the building is
 * being built or upgraded. A click repeats those checks, then tests the HQ level, then the free
 * engineers, then the price. Without a free engineer, the medals popup is set to finish the
 * cheapest running work and then start this upgrade. Without enough resources, the popup takes the
 * upgrade alone; otherwise the upgrade starts, a timer goes onto the building and the screen
 * closes.
 */
using UnityEngine;

/// <summary>
/// Upgrading the selected building: its next level, the price, the HQ level the next level
/// needs and the free engineers. The upgrade goes through BuildingBase.Upgrade; what the player
/// lacks (resources, a free engineer) is offered for medals in the popup.
/// </summary>
public class BuildingUpgradeSubmenu : ScreenSubMenu
{
	private BuildingBase building;

	public override void Init()
	{
		base.Init();
		Wire("Button - Close", "BuildingUpgradeCloseButtonClicked");
		Wire("Button - Upgrade", "BuildingUpgradeButtonClicked");
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Button - Upgrade/Label", TextManager.GetText("CONTEXT_UPGRADE"));
	}

	protected override void PopulateSubMenu()
	{
		building = ControllerHelper.touchClicker.GetLastClickedBuilding();
		RefreshWhileShown();
	}

	private bool IsMaxLevel()
	{
		return building.level >= GVar.Instance.GetBuildingMaxLevel(building.buildingType);
	}

	private byte HqRequirement()
	{
		// The requirement is for level + 1, the level being bought; a level 4 building shows level
		// 5's minimum HQ level.
		return GVar.Instance.GetBuildingUpgradeMinimumHqLevel(building.buildingType, building.level + 1);
	}

	protected override void RefreshWhileShown()
	{
		if (building == null)
		{
			return;
		}
		Base.Core.Base playerBase = GVar.Instance.playerBase;
		SetText("Label - Title", LocalizationHelper.GetLocalizedBuildingType(building.buildingType).ToUpper());
		bool max = IsMaxLevel();
		SetText("Label - Level", TextManager.GetText("LEVEL") + " " + building.level + (max ? string.Empty : " > " + (building.level + 1)));
		SetText("Label - Price", max ? TextManager.GetText("MAX_LEVEL_REACHED") : PriceText(building.GetUpgradeCost()));
		string hqColor = playerBase.IsBuildingUpgradePrerequisiteMet(HqRequirement()) ? string.Empty : ColorHelper.ColorToNguiHex(ColorHelper.negativeRed);
		SetText("Label - Requirement", max ? string.Empty : hqColor + TextManager.GetText("REQUIRES_HQ_LEVEL") + " " + HqRequirement());
		SetText("Label - Engineers", TextManager.GetText("FREE_ENGINEERS_COLON") + " " + playerBase.GetFreeEngineers());
		Find("Button - Upgrade").GetComponent<UIButton>().isEnabled = !max && !building.IsUpgradeUnderWork() && !building.IsBuildingUnderWork();
	}

	public void BuildingUpgradeButtonClicked()
	{
		// The same conditions that disable the button are checked again, so a click that still
		// arrives does nothing.
		if (!IsGoodClick() || building == null || IsMaxLevel() || building.IsUpgradeUnderWork() || building.IsBuildingUnderWork())
		{
			return;
		}
		Base.Core.Base playerBase = GVar.Instance.playerBase;
		if (!playerBase.IsBuildingUpgradePrerequisiteMet(HqRequirement()))
		{
			parentScript.ShowRedNotificationText(TextManager.GetText("HQ_REQUIREMENT_NOT_MET"), typeof(BuildingUpgradeSubmenu).Name);
			return;
		}
		GameResource cost = building.GetUpgradeCost();
		// Computed before the engineer check because the no-engineer popup also uses the missing
		// amount.
		GameResource missing = GVar.Instance.user.HowMuchMoreIsNeededFor(cost);
		if (playerBase.GetFreeEngineers() < 1)
		{
			// Every engineer is busy: the popup offers finishing the cheapest work with medals,
			// then starts this upgrade (buying what is missing, if anything).
			BuildingBase busy = playerBase.GetCheapestToFinishBuildingUnderConstruction();
			if (busy == null)
			{
				parentScript.ShowRedNotificationText(LocalizationHelper.GetActionResultText(ActionResult.NotEnoughEngineers), typeof(BuildingUpgradeSubmenu).Name);
				return;
			}
			// The medal price depends on whether the busy building is being built or upgraded.
			int medals = busy.IsBuildingUnderWork() ? busy.GetFinishBuildingNowMedalsNeed() : busy.GetUpgradeNowMedalsNeed();
			parentScript.ShowFinishWithMedalsPopup(true);
			parentScript.finishWithMedalsPopup.SetNewTopicText(TextManager.GetText("NO_FREE_ENGINEERS"));
			parentScript.finishWithMedalsPopup.SetNewBodyText(string.Format(TextManager.GetText("NO_FREE_ENGINEERS_DESCRIPTION"), LocalizationHelper.GetLocalizedBuildingType(busy.buildingType)));
			parentScript.finishWithMedalsPopup.SetNewButtonText(StringHelper.GetSpaceToResourceAmount(medals) + StringHelper.medalsTag);
			parentScript.finishWithMedalsPopup.SetCompletePreviousAction(busy);
			// The missing amount is kept at zero or above and paired with the cost's resource
			// type.
			parentScript.finishWithMedalsPopup.SetUpgradeAction(building, new GameResource(System.Math.Max(0, missing.amount), cost.type), true);
			return;
		}
		if (!GVar.Instance.user.CanAfford(cost))
		{
			parentScript.finishWithMedalsPopup.SetUpgradeAction(building, OfferMissingResources(cost));
			return;
		}
		building.Upgrade();
		// The build sound plays only when a sound manager exists.
		if (ControllerHelper.soundManager != null)
		{
			ControllerHelper.soundManager.PlaySFX(building.buildingType, SoundManager.SoundType.BuildBuilding);
		}
		// The running upgrade gets a timer over the building's GUI target, found by its id.
		parentScript.SetupTimerToBuilding(ControllerHelper.touchClicker.GetBuildingGuiTargetWithId(building.id), building, TimerHandler.TimerMode.Upgrade);
		CloseScreen(true);
	}

	public void BuildingUpgradeCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			CloseScreen(true);
		}
	}
}
