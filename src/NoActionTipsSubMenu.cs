/*
 * Suggests the cheapest affordable new building or building upgrade when an engineer is free, and
 * handles the buttons of the tip panel. Setting setToShow makes Update call ShowNoActionTips once;
 * that call refreshes the pick through getTipsBuilding and fills the texts. With a pick, Update
 * opens the NoActionTips state and focuses the camera on an upgrade target; without one, it
 * restarts the parent's no-action timer. The three Tips_ fields are shared state that the button
 * handlers read to upgrade a building or to place a new one.
 */
using Base;
using UnityEngine;

#pragma warning disable 618

public class NoActionTipsSubMenu : SubMenuBase
{
    public UILabel TipText0;
    public UILabel TipText1;
    public UILabel BtnText;
    /// <summary>
    /// Update resets this to false before acting, so each set produces one attempt.
    /// </summary>
    public bool setToShow = false;

    /// <summary>
    /// The upgrade pick; when set it takes precedence over Tips_BuildingType in every branch that
    /// reads both.
    /// </summary>
    private BuildingBase Tips_Building = null;
    private BuildingType Tips_BuildingType = BuildingType.NONE;
    /// <summary>
    /// Cost of the current pick; an amount of 0 means nothing has been picked yet.
    /// </summary>
    private GameResource Tips_BuildingCost = GameResource.None();
    public override void Init()
    {
        base.Init();
        if (targetParent != null)
        {
            parentScript.startNoActionTimer();
        }
    }

    void Update()
    {

        if (setToShow)
        {
            setToShow = false;
          if (parentScript != null)
            {
                ShowNoActionTips();

                // With no pick (no free engineer or nothing affordable), control goes to the else
                // branch, which restarts the timer instead of opening the panel.
                if (Tips_Building != null || Tips_BuildingType != BuildingType.NONE)
                {
                    parentScript.HideBlackVeil(false);
                    parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.NoActionTips);

                    
					GameObject kkr_selectBuilding = GameObject.FindGameObjectWithTag("SelectedBuilding");

                    if (kkr_selectBuilding != null)
                    {
                        // Any running selection tween is stopped before the panel shows, even for
                        // a new-building tip.
                        kkr_selectBuilding.GetComponent<SelectedBuilding>().StopSelectedBuildingTween();
                    }

                    if (Tips_Building != null) {
                        
                        GameObject kkr_camera = GameObject.FindGameObjectWithTag("MainCamera");
                        if (kkr_camera != null) {
                            IsometricCameraJalvovik cameraCont = kkr_camera.transform.parent.GetComponent<IsometricCameraJalvovik>();
                          if (cameraCont != null) {
                              cameraCont.ForceCentralizeToBuilding(Tips_Building.id, 0, false);


                              Transform building_movingPlane = ControllerHelper.touchClicker.GetBuildingWithId(Tips_Building.id).transform.FindChild("MovingPlane");
                              if (kkr_selectBuilding != null && building_movingPlane != null)
                              {
                                  kkr_selectBuilding.GetComponent<SelectedBuilding>().StopSelectedBuildingTween();
                                  // The ring restarts around the suggested building's MovingPlane
                                  // child, sized by the shooting distance of that building type.
                                  kkr_selectBuilding.GetComponent<SelectedBuilding>().StartSelectedBuildingTween(GVar.Instance.GetBuildingShootingDistance(Tips_Building.buildingType), building_movingPlane);
                              }

                          }
                        }

                    }
                }
                else
                {
                    parentScript.startNoActionTimer();
                }
            }
        }
    }


    public void ShowNoActionTips()
    {
		// Without a target parent nothing is refreshed, and Update then reads the Tips_ fields
		// left over from the previous pick.
		if(targetParent != null) {
			targetParent.transform.Find("NoActionTips/Button - Claim").gameObject.SetActive(true);

			getTipsBuilding();
	        if (Tips_Building != null)
	        {
	            Color orign_color = (Color32)TipText0.color;
	            // The building name is wrapped in the golden hex color and followed by the label's
	            // own color as hex, so the rest of the text returns to that color.
	            TipText0.text = string.Format(TextManager.GetText("NOACTION_TIPS_TEXT0"), ColorHelper.ColorToNguiHex(ColorHelper.goldenIapColor) + LocalizationHelper.GetLocalizedBuildingType(Tips_Building.buildingType) + ColorHelper.ColorToNguiHex(orign_color));
				
	            TipText1.text = string.Format(TextManager.GetText("NOACTION_TIPS_TEXT1"),StringHelper.GetResourceTagFromType(Tips_BuildingCost.type) + ColorHelper.ColorToNguiHex(ColorHelper.goldenIapColor) + Tips_BuildingCost.amount, TextManager.GetText("BUTTON_GOTOUPGRADE_RIGHTNOW") + ColorHelper.ColorToNguiHex(orign_color));
	            BtnText.text = TextManager.GetText("BUTTON_GOTOUPGRADE_RIGHTNOW");
	        }
	        else if (Tips_BuildingType != BuildingType.NONE)
	        {
	            Color orign_color = (Color32)TipText0.color;
	            TipText0.text = string.Format(TextManager.GetText("NOACTION_TIPS_TEXT0"), ColorHelper.ColorToNguiHex(ColorHelper.goldenIapColor) + LocalizationHelper.GetLocalizedBuildingType(Tips_BuildingType) + ColorHelper.ColorToNguiHex(orign_color));
	            TipText1.text = string.Format(TextManager.GetText("NOACTION_TIPS_TEXT1"), StringHelper.GetResourceTagFromType(Tips_BuildingCost.type) + ColorHelper.ColorToNguiHex(ColorHelper.goldenIapColor) + Tips_BuildingCost.amount + ColorHelper.ColorToNguiHex(orign_color), TextManager.GetText("BUTTON_GOTOBUILD_RIGHTNOW"));
	            BtnText.text = TextManager.GetText("BUTTON_GOTOBUILD_RIGHTNOW");
	            // A new-building tip also clears that type's new count and refreshes the editor,
	            // new-buildings and shop badges.
	            GVar.Instance.user.RemoveNewBuildingAmount(Tips_BuildingType);
	            ControllerHelper.inGameGUIController.SetEditorBadgeNumber(GVar.Instance.user.CountEditorBadgeNumber());
	            ControllerHelper.inGameGUIController.SetNewBuildingsBadge(GVar.Instance.user.GetTotalNewBuildingsAvailable());
	            ControllerHelper.inGameGUIController.shopSubMenu.UpdateNewAmountBadges();
	        }
	        else
	        {
	            return;
	        }
		}
    }

    public void closeNoActionTips()
    {
        // The tween is stopped only for an upgrade tip, the only case in which Update starts one.
        if (Tips_Building != null)
        {
          GameObject kkr_selectBuilding = GameObject.FindGameObjectWithTag("SelectedBuilding");

            if (kkr_selectBuilding != null)
            {
                kkr_selectBuilding.GetComponent<SelectedBuilding>().StopSelectedBuildingTween();
            }
        }
        parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Basic);
        parentScript.startNoActionTimer();
    }

    public void NoMoreShowNoActionTips()
    {
        PlayerPrefs.SetInt(PlayerPrefsKeys.ShowNoActionTip, 1);
        closeNoActionTips();
    }

    public void BuildOnNoActionTips() {
        // The panel closes first, which puts the GUI in the Basic state and restarts the timer
        // before the upgrade or placement begins.
        closeNoActionTips();
        ControllerHelper.touchClicker.SetLastToNull();		
        parentScript.RestBuildingText();
		parentScript.PressCancelIfOkAndCancelIsOpen ();
        if (Tips_Building != null)
        {
            parentScript.UpgradeBuilding(Tips_Building);
        }
        else if (Tips_BuildingType != BuildingType.NONE)
        {
            parentScript.SetNewBuildingType(Tips_BuildingType);
            // A new building is placed through the touch clicker, using its prefab and the size
            // given by game data.
            GameObject prefab = ControllerHelper.resourceGUI.GetPrefabByType(Tips_BuildingType);
            int size = GVar.Instance.GetBuildingSize(Tips_BuildingType);
		
            ControllerHelper.touchClicker.SetupNewBuilding(prefab, size, Tips_BuildingType);
        }
        else
        {
            return;
        }
    }
    /// <summary>
    /// Resets the pick, then returns at once when no engineer is free. New building types from the
    /// army, resource and defence shop lists are checked first, then each upgrade in the current
    /// base. Both passes share Tips_BuildingCost, so an upgrade wins only when it is strictly
    /// cheaper than the best new building. For example, with a cheapest new building at 500 and an
    /// upgrade at 300, Tips_Building is set while Tips_BuildingType stays set but loses to the
    /// precedence rule.
    /// </summary>
    private void getTipsBuilding()
    {
        Tips_Building = null;
        Tips_BuildingType = BuildingType.NONE;
        Tips_BuildingCost = GameResource.None();

        if (GVar.Instance.GetCurrentBase().GetFreeEngineers() < 1)
        {
            return;
        }

        checkCheapestBuilding(parentScript.shopSubMenu.armyBuildings);
        checkCheapestBuilding(parentScript.shopSubMenu.resourceBuildings);
        checkCheapestBuilding(parentScript.shopSubMenu.defenceBuildings);

        int total = GVar.Instance.GetCurrentBase().baseBuildings.Count;

        for (int f = 0; f < total; f++)
        {
            BuildingBase buildingBase = GVar.Instance.GetCurrentBase().baseBuildings[f];
            GameResource cost = buildingBase.GetUpgradeCost();
            // An upgrade qualifies only when the building isn't being resurrected, built or
            // upgraded, the cost is affordable, the HQ level required for level + 1 is met, and
            // the building is below its max level.
            if (!ControllerHelper.buildingController.IsBuildingResurrectionActive(buildingBase.id) &&
                !buildingBase.IsBuildingUnderWork() && !buildingBase.IsUpgradeUnderWork() &&
                GVar.Instance.user.CanAfford(cost) &&
                GVar.Instance.GetCurrentBase().IsBuildingUpgradePrerequisiteMet(
                    GVar.Instance.GetBuildingUpgradeMinimumHqLevel(buildingBase.buildingType, (buildingBase.level + 1))) &&
                buildingBase.level < GVar.Instance.GetBuildingMaxLevel(buildingBase.buildingType))
            {
                // A zero-cost pick reads as unset, so any later qualifying candidate replaces it.
                if (cost.amount < Tips_BuildingCost.amount || Tips_BuildingCost.amount == 0)
                {
                    Tips_Building = buildingBase;
                    Tips_BuildingCost = buildingBase.GetUpgradeCost();
                }
            }
        }
    }

    /// <summary>
    /// Within one list, picks the cheapest type that can still be built: its built count is below
    /// the maximum for the HQ level (say 2 of 3 allowed) and it is affordable. The comparison is
    /// strict, so on a tie the earlier type stays.
    /// </summary>
    private void checkCheapestBuilding(BuildingType[] buildingList)
    {
        int total = buildingList.Length;

        for (int f = 0; f < total; f++)
        {

            int built = GVar.Instance.playerBase.CountBuildingsOfType(buildingList[f]);
            int max = GVar.Instance.GetBuildingMaxAmountInHqLevel(buildingList[f], GVar.Instance.playerBase.GetHQ().level);
            if (built < max)
            {
                GameResource cost = GVar.Instance.GetBuildingBuildCost(buildingList[f]);
                // Buildings that cost medals are never suggested, nor free ones (the VIP yard,
                // which the month card offers). Costs of different resource types are compared by
                // raw amount only.
                if (cost.type != GameResource.ResourceType.Medals && cost.amount > 0 && GVar.Instance.user.CanAfford(cost))
                {
                    if (cost.amount < Tips_BuildingCost.amount || Tips_BuildingCost.amount == 0)
                    {
                        Tips_BuildingCost = cost;
                        Tips_BuildingType = buildingList[f];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the VIP yard as a new-building pick with no cost, hides the claim button, clears its
    /// new count and badges, and opens the panel directly, without the camera focus that Update
    /// performs.
    /// </summary>
    public void showVipYard()
    {
        Tips_Building = null;
        Tips_BuildingType = BuildingType.ConstructionYard_VIP;
        Tips_BuildingCost = GameResource.None();
        Color orign_color = (Color32)TipText0.color;
        TipText0.text = string.Format(TextManager.GetText("NOACTION_TIPS_VIPYARD_TEXT0"), ColorHelper.ColorToNguiHex(ColorHelper.goldenIapColor) + LocalizationHelper.GetLocalizedBuildingType(Tips_BuildingType) + ColorHelper.ColorToNguiHex(orign_color));
        TipText1.text = string.Format(TextManager.GetText("NOACTION_TIPS_VIPYARD_TEXT1"), TextManager.GetText("BUTTON_GOTOBUILD_RIGHTNOW"));
        BtnText.text = TextManager.GetText("BUTTON_GOTOBUILD_RIGHTNOW");
		targetParent.transform.Find("NoActionTips/Button - Claim").gameObject.SetActive(false);
        GVar.Instance.user.RemoveNewBuildingAmount(Tips_BuildingType);
        ControllerHelper.inGameGUIController.SetEditorBadgeNumber(GVar.Instance.user.CountEditorBadgeNumber());
        ControllerHelper.inGameGUIController.SetNewBuildingsBadge(GVar.Instance.user.GetTotalNewBuildingsAvailable());
        ControllerHelper.inGameGUIController.shopSubMenu.UpdateNewAmountBadges();

         parentScript.HideBlackVeil(false);
         parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.NoActionTips);
		GameObject kkr_selectBuilding = GameObject.FindGameObjectWithTag("SelectedBuilding");

            if (kkr_selectBuilding != null)
            {
                kkr_selectBuilding.GetComponent<SelectedBuilding>().StopSelectedBuildingTween();
            }
    }

}
