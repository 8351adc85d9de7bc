using System;
using UnityEngine;

/// <summary>
/// The month card ran out: the VIP construction yard it brought leaves the base once it has no
/// work left, unless the card is bought again.
/// </summary>
public class VipTimeoutSubMenu : ScreenSubMenu
{
	public override void Init()
	{
		base.Init();
		Wire("Button - OK", "VipTimeoutOkButtonClicked");
		Wire("Button - Renew", "VipTimeoutRenewButtonClicked");
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Label - Title", TextManager.GetText("VIP_TITLE").ToUpper());
		SetText("Label - Description", TextManager.GetText("VIP_TIMEOUT_DESCRIPTION"));
		SetText("Button - OK/Label", TextManager.GetText("BUTTON_OK"));
		SetText("Button - Renew/Label", string.Format(TextManager.GetText("VIP_BTN_BUY"), IAPAgent.GetFormattedPrice(PaySDK.GetVipID())));
	}

	public void VipTimeoutOkButtonClicked()
	{
		if (!IsGoodClick())
		{
			return;
		}
		RemoveIdleVipYards();
		CloseScreen(false);
	}

	public void VipTimeoutRenewButtonClicked()
	{
		if (IsGoodClick())
		{
			parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.MothCardSell);
		}
	}

	/// <summary>
	/// A VIP yard still at work stays until its work is done; the screen comes again then.
	/// </summary>
	private static void RemoveIdleVipYards()
	{
		Base.Core.Base playerBase = GVar.Instance.playerBase;
		foreach (BuildingBase building in playerBase.GetBuildingsArray())
		{
			ConstructionYard yard = building as ConstructionYard;
			if (building.buildingType != BuildingType.ConstructionYard_VIP || yard == null || yard.GetIdOfWorkingBuilding() != 0 || yard.GetIdOfWorkingDestroyable() != 0)
			{
				continue;
			}
			playerBase.RemoveBuilding(building.id);
			GVar.Instance.playerMap.GetCurrentMap().RemoveBuilding(building.id);
			if (ControllerHelper.buildingController != null)
			{
				ControllerHelper.buildingController.RemoveBuildingObject(building.id);
			}
			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("RemoveVipYard", building.id);
			}
		}
	}
}
