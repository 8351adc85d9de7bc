/*
 * Fills the info panel of the building last clicked on the map. PopulateSubMenu writes the title,
 * description and stats, then calls RefreshWhileShown, which rewrites only the work label with the
 * build or upgrade time left. The building is kept in a field so that refreshes read the same one;
 * with no clicked building, both leave the labels untouched.
 */
using UnityEngine;

/// <summary>
/// Information on the selected building: name, level, description and the figures its kind has
/// (storage, shooting range, unit slots of the HQ), and the time left of its work.
/// </summary>
public class InfoBuildingSubMenu : ScreenSubMenu
{
	private BuildingBase building;

	public override void Init()
	{
		base.Init();
		Wire("Button - Close", "InfoBuildingCloseButtonClicked");
	}

	protected override void PopulateSubMenu()
	{
		building = ControllerHelper.touchClicker.GetLastClickedBuilding();
		if (building == null)
		{
			return;
		}
		SetText("Label - Title", LocalizationHelper.GetLocalizedBuildingType(building.buildingType).ToUpper() + " " + TextManager.GetText("LEVEL") + " " + building.level);
		SetText("Label - Description", LocalizationHelper.GetLocalizedBuildingDescription(building.buildingType));
		string stats = string.Empty;
		if (building.DoesSupport(BuildingBase.BuildingActions.Store))
		{
			stats += TextManager.GetText("CAPACITY_COLON") + " " + StringHelper.GetSpaceToResourceAmount(building.GetStoreAmount()) + "\n";
		}
		float range = GVar.Instance.GetBuildingShootingDistance(building.buildingType);
		if (range > 0f)
		{
			stats += TextManager.GetText("RANGE_COLON") + " " + range + "\n";
		}
		if (building.buildingType == Base.BuildingType.HQ)
		{
			stats += TextManager.GetText("UNIT_SLOTS_COLON") + " " + GVar.Instance.playerBase.GetMaxUnitSlots() + "\n";
		}
		// Each stat line ends in "\n", so trimming drops only the trailing break; an empty stats
		// string stays empty.
		SetText("Label - Stats", stats.TrimEnd('\n'));
		RefreshWhileShown();
	}

	protected override void RefreshWhileShown()
	{
		if (building == null)
		{
			return;
		}
		string work = string.Empty;
		// A build in progress wins over an upgrade; with neither, the label is set empty, clearing
		// any earlier time.
		if (building.IsBuildingUnderWork())
		{
			work = TextManager.GetText("BUILDING_COLON") + " " + TimerHandler.GetStringFromTimeSpan(building.GetBuildTimeRemaining(), 2);
		}
		else if (building.IsUpgradeUnderWork())
		{
			work = TextManager.GetText("UPGRADING_COLON") + " " + TimerHandler.GetStringFromTimeSpan(building.GetUpgradeTimeRemaining(), 2);
		}
		SetText("Label - Work", work);
	}

	public void InfoBuildingCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			CloseScreen(true);
		}
	}
}
