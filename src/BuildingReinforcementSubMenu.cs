/*
 * Keeps the building last clicked on the map, taken once in PopulateSubMenu, and redraws its
 * armour level, next price and HQ requirement from it in RefreshWhileShown. A click on Reinforce
 * checks the level cap first, then the HQ level the next armour level needs, then the price. The
 * building pays and rises a level only when all three checks pass. Afterwards the building's
 * ground plate is rebuilt for the new level and the panel is redrawn, staying open for further
 * levels.
 */
using UnityEngine;

/// <summary>
/// Reinforcing the selected building's armour one level at a time: the armour level, the price
/// of the next level and the HQ level it needs. BuildingBase.DoOneLevelArmourUpgrade pays and
/// raises it; what the player lacks is offered for medals in the popup.
/// </summary>
public class BuildingReinforcementSubMenu : ScreenSubMenu
{
	/// <summary>
	/// Null until PopulateSubMenu runs; every method that reads it returns early on null, and the
	/// helpers are only called after that check.
	/// </summary>
	private BuildingBase building;

	public override void Init()
	{
		base.Init();
		Wire("Button - Close", "ReinforcementCloseButtonClicked");
		Wire("Button - Reinforce", "ReinforcementButtonClicked");
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Button - Reinforce/Label", TextManager.GetText("CONTEXT_REINFORCE"));
	}

	protected override void PopulateSubMenu()
	{
		building = ControllerHelper.touchClicker.GetLastClickedBuilding();
		RefreshWhileShown();
	}

	private bool IsMaxLevel()
	{
		return building.armourLevel >= GVar.Instance.GetBuildingArmourMaxLevel(building.buildingType);
	}

	private byte HqRequirement()
	{
		// The requirement is for armourLevel + 1, the level being bought; at armour 2 this reads
		// armour level 3's minimum HQ level.
		return GVar.Instance.GetBuildingArmourUpgradeMinimumHqLevel(building.buildingType, building.armourLevel + 1);
	}

	protected override void RefreshWhileShown()
	{
		if (building == null)
		{
			return;
		}
		bool max = IsMaxLevel();
		SetText("Label - Title", LocalizationHelper.GetLocalizedBuildingType(building.buildingType).ToUpper());
		SetText("Label - Level", TextManager.GetText("ARMOUR_LEVEL_COLON") + " " + building.armourLevel + (max ? string.Empty : " > " + (building.armourLevel + 1)));
		SetText("Label - Price", max ? TextManager.GetText("MAX_LEVEL_REACHED") : PriceText(building.GetArmourUpgradeCost()));
		string hqColor = GVar.Instance.playerBase.IsBuildingArmourUpgradePrerequisiteMet(HqRequirement()) ? string.Empty : ColorHelper.ColorToNguiHex(ColorHelper.negativeRed);
		SetText("Label - Requirement", max ? string.Empty : hqColor + TextManager.GetText("REQUIRES_HQ_LEVEL") + " " + HqRequirement());
		Find("Button - Reinforce").GetComponent<UIButton>().isEnabled = !max;
	}

	public void ReinforcementButtonClicked()
	{
		if (!IsGoodClick() || building == null || IsMaxLevel())
		{
			return;
		}
		if (!GVar.Instance.playerBase.IsBuildingArmourUpgradePrerequisiteMet(HqRequirement()))
		{
			parentScript.ShowRedNotificationText(TextManager.GetText("HQ_REQUIREMENT_NOT_MET"), typeof(BuildingReinforcementSubMenu).Name);
			return;
		}
		GameResource cost = building.GetArmourUpgradeCost();
		if (!GVar.Instance.user.CanAfford(cost))
		{
			// Without enough resources the armour upgrade is handed to the medals popup instead of
			// being done here.
			parentScript.finishWithMedalsPopup.SetArmourLevelIncreaseAction(building, OfferMissingResources(cost));
			return;
		}
		building.DoOneLevelArmourUpgrade();
		parentScript.ShowArmourUpgradeParticleEffectImmediately();
		ControllerHelper.buildingController.SetBuildingGroundRelatedToArmorLevel(building.id);
		RefreshWhileShown();
	}

	public void ReinforcementCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			CloseScreen(true);
		}
	}
}
