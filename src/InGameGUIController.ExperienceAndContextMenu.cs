/*
 * Drives the HUD's experience display and the top-left context menu. UpdateExperienceLevel writes
 * the level number and may spawn a level-up effect. UpdateExperience fills the XP bar and rebuilds
 * a flashing, highlighted copy of one of its sprites. ShowContextMenu and HideContextMenu slide or
 * snap the menu, sharing contextMenuVisible and didContextMenuHideBottomCornerButtons to skip
 * repeat work and to restore the bottom corner buttons. The reinforcement particle effect starts
 * either at once or, if ShowParticleEffectAfterContextMenuShow was called first, when the show
 * tween ends; after a 0.2 second delay it plays on the last clicked building.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Controller for In Game HUD
/// </summary>
public partial class InGameGUIController : MonoBehaviour {

	//--------------------------------------------
	// Experience level up
	//--------------------------------------------
	public void UpdateExperienceLevel( bool levelUp )
	{
		if( levelNumber!=null )	{
			// The level is recomputed from user.xp on every call, so this can be called repeatedly
			// without extra state.
			levelNumber.text = GVar.Instance.GetExperienceLevel( GVar.Instance.user.xp ).ToString();
			
			if(levelUp) {
				// The effect spawns at the label's world position, and levelUpParticleHolder is
				// overwritten on each level-up.
				levelUpParticleHolder = Instantiate(levelUpParticleEffect, levelNumber.transform.position, levelUpParticleEffect.transform.rotation) as GameObject;
				levelUpParticleHolder.SetActive( true );
				
				if(ControllerHelper.soundManager!=null) {
					ControllerHelper.soundManager.PlaySFX(SoundManager.SoundType.LevelUp, -1);
					}
				}
			}
		}
	
	//--------------------------------------------
	// Experience gained
	//--------------------------------------------
	public void UpdateExperience()
	{
		// Experience within the current level / experience span of the level = progress toward next level
		if( topLeftCorner!=null ) {
			// Progress is the XP inside the current level divided by that level's span. For
			// example, if the level starts at 100 and the next at 250, xp 160 gives
			// (160-100)/(250-100) = 0.4.
			float progress = (float)(GVar.Instance.user.xp - GVar.Instance.GetExperienceLevelAmount(GVar.Instance.GetExperienceLevel(GVar.Instance.user.xp))) / (float)(GVar.Instance.GetExperienceLevelAmount(GVar.Instance.GetExperienceLevel(GVar.Instance.user.xp)+1)-GVar.Instance.GetExperienceLevelAmount(GVar.Instance.GetExperienceLevel(GVar.Instance.user.xp)));
			GUIHelper.SetValueForThreePartBar( GetUISpritesOfThreePartBarOfXpBar(experienceSliderParent), progress );
			
			// The sprite at index 1 of the bar's parts is the one copied for the highlight.
			GameObject highlightTarget = GetUISpritesOfThreePartBarOfXpBar(experienceSliderParent)[1].gameObject;
			if( highlightTarget != null )	{
				// The previous highlight is destroyed first, so repeated XP updates leave only one
				// copy.
				if(highLightObject!=null)
					DestroyImmediate(highLightObject);
					
				// The clone becomes a sibling of the target and copies its scale and world
				// position, so it lies exactly over it.
				GameObject highLight = NGUITools.AddChild(highlightTarget.transform.parent.gameObject, highlightTarget);
				highLight.transform.localScale = highlightTarget.transform.localScale;
				highLight.transform.position = highlightTarget.transform.position;
				
				UISprite sprite = highLight.GetComponent<UISprite>();
				highLightObject = highLight;
				if( sprite!=null ) {
					// A TweenColor copied from the target is removed so it cannot override the
					// white color set below.
					DestroyImmediate(highLight.GetComponent<TweenColor>());
			
					sprite.atlas = ControllerHelper.atlasHandler.GetHiglightedAtlas(highLight.GetComponent<UISprite>().atlas);
					sprite.color = Color.white;
					// Raising the depth by one draws the copy above the original sprite.
					++sprite.depth;
					
					highLight.AddComponent<XPFlasher>();
					} else {
						Debug.Log("Button target doesn't have UISPrite, cannot flash!");
						// A copy without a UISprite cannot flash, so it is removed again.
						DestroyImmediate(highLight);
						}
					}
				}
			}

	//--------------------------------------------
	// Show the tutorial submenu
	//--------------------------------------------
	public void ShowTutorial(bool withAnimation)
	{
		tutorialSubMenu.ShowSubMenu( withAnimation );
		}
	
	//--------------------------------------------
	// Hide the tutorial submenu
	//--------------------------------------------
	public void HideTutorial(bool withAnimation)
	{
		tutorialSubMenu.HideSubMenu( withAnimation );
		}
	
	//--------------------------------------------
	// Show the particle effect once the context menu has been shown
	//--------------------------------------------
	public void ShowParticleEffectAfterContextMenuShow()
	{
		// This flag is read and cleared by the next animated ShowContextMenu.
		showParticleAfterContextMenuShow = true;
		}
	
	//--------------------------------------------
	// Update the items in the context menu and show the particle effect
	//--------------------------------------------
	public void ShowArmourUpgradeParticleEffectImmediately()
	{
		// The items are refreshed first. The effect itself only starts if the menu is already
		// visible.
		UpdateContextMenuItems();
		ShowReinforcementButtonParticleEffect();
		}
	
	//--------------------------------------------
	// Hide the list in the topleft corner that contains various buttons
	//--------------------------------------------
	public void HideContextMenu(bool withAnimation)
	{
		if( contextMenuVisible == false) {	// Menu not visible, so lets not re-hide it
			return;
			}
		
		contextMenuVisible = false;
		
		if( withAnimation==true ) {
			// Hiding takes one sixth of tweenDuration, the same as showing.
			TweenPosition.Begin(contextMenuParent, tweenDuration/6f, contextMenuHidePosition );
			}
		else
		{
			if( contextMenuParent!=null )
				contextMenuParent.transform.localPosition = contextMenuHidePosition;
			}
		
		// Bring back the bottom corner buttons
		if( didContextMenuHideBottomCornerButtons == true) {
			// The buttons are restored only when ShowContextMenu was the one that hid them.
			DoBottomCorners(true);
			
			didContextMenuHideBottomCornerButtons = false;
			}
		}
	
	//--------------------------------------------
	// Show the list in the topleft corner that contains various buttons
	//--------------------------------------------
	public void ShowContextMenu(bool withAnimation)
	{
		// The items are refreshed even when the menu is already visible, before the guard returns.
		UpdateContextMenuItems();
		
		if( contextMenuVisible == true) {	// Menu is visible, so lets not re-show it
			return;
			}
		
		if( withAnimation==true )
		{
			if( showParticleAfterContextMenuShow==true ) {
				TweenPosition tween = TweenPosition.Begin(contextMenuParent, tweenDuration/6f, contextMenuShowPosition );
				tween.eventReceiver = 	gameObject;
				// The tween calls this method by name on gameObject when it finishes, so renaming
				// the method silently breaks the callback.
				tween.callWhenFinished = "ShowReinforcementButtonParticleEffect";
				// Clearing the flag makes the delayed effect a one-shot for this show.
				showParticleAfterContextMenuShow = false;
				}
			else {
				TweenPosition.Begin(contextMenuParent, tweenDuration/6f, contextMenuShowPosition );
				}
			}
		else {
			contextMenuParent.transform.localPosition = contextMenuShowPosition;
			}
			
		// The menu counts as visible from the moment it starts sliding in.
		contextMenuVisible = true;
		
		// Hide the bottom corner buttons; this fixes some touch problems
		if( UpdateContextMenuItems() ) {
			// The bool returned by UpdateContextMenuItems decides whether the bottom corner
			// buttons are hidden.
			DoBottomCorners(false);
			
			didContextMenuHideBottomCornerButtons = true;
			}
		}
	
	//--------------------------------------------
	// Show particle effect if needed
	//--------------------------------------------
	private void ShowReinforcementButtonParticleEffect()
	{
		// If the menu was hidden before the tween callback fires, no effect is shown.
		if( contextMenuVisible == true)
			StartCoroutine(DoDelayedReinforcementButtonParticleEffect() );
		}
	
	private IEnumerator DoDelayedReinforcementButtonParticleEffect()
	{
		yield return new WaitForSeconds(0.2f);
		
		// Create and show the particle effect
		GameObject buildingUpgradedParticlePrefab = null;

		// The prefab is loaded from Resources by path on each run.
		buildingUpgradedParticlePrefab = Resources.Load(ParticleManager.buildingUpgradeArmor) as GameObject;

		BuildingBase building = ControllerHelper.touchClicker.GetLastClickedBuilding();
		if( buildingUpgradedParticlePrefab!=null && building!=null)
		{
			Transform buildingArea = ControllerHelper.buildingController.GetBuildingArea( building.id );
			
			if( buildingArea != null )
			{
				GameObject buildingUpgradeParticle = Instantiate(buildingUpgradedParticlePrefab, buildingArea.position, buildingUpgradedParticlePrefab.transform.rotation) as GameObject;
				if(buildingUpgradeParticle!=null) {
					// Each building size step of 2 adds 4 to both start sizes; for example, size 6
					// gives 11 and 16. Sizes not listed keep the prefab's sizes. Child 0 holds the
					// second particle system.
					switch(	GVar.Instance.GetBuildingSize( building.buildingType ) ) {
						case 4:
							buildingUpgradeParticle.GetComponent<ParticleSystem>().startSize = 7f;
							buildingUpgradeParticle.transform.GetChild(0).GetComponent<ParticleSystem>().startSize = 12f;
							break;
						case 6:
							buildingUpgradeParticle.GetComponent<ParticleSystem>().startSize = 11f;
							buildingUpgradeParticle.transform.GetChild(0).GetComponent<ParticleSystem>().startSize = 16f;
							break;
						case 8:
							buildingUpgradeParticle.GetComponent<ParticleSystem>().startSize = 15f;
							buildingUpgradeParticle.transform.GetChild(0).GetComponent<ParticleSystem>().startSize = 20f;
							break;
						case 10:
							buildingUpgradeParticle.GetComponent<ParticleSystem>().startSize = 19f;
							buildingUpgradeParticle.transform.GetChild(0).GetComponent<ParticleSystem>().startSize = 24f;
							break;
					}
					
					buildingUpgradeParticle.GetComponent<ParticleSystem>().Play();
					}
				}
				
			// The sound plays whenever the prefab and building exist, even if no building area was
			// found.
			if(ControllerHelper.soundManager!=null) {
				ControllerHelper.soundManager.PlaySFX(SoundManager.SoundType.ArmorUpgrade, -1);
				}
			}
		}
	
	//--------------------------------------------
	// Update the harvest button in the context menu
	//--------------------------------------------
	private void UpdateHarvestButtonInContextMenu()
	{
		// The method only acts while the menu is showing the building tracked as
		// harvestBuildingId.
		if (contextMenuVisible == true &&
			ControllerHelper.touchClicker.GetLastClickedBuilding() != null &&
			ControllerHelper.touchClicker.GetLastClickedBuilding().id == harvestBuildingId)
		{
			bool harvestBuildingOn = ControllerHelper.touchClicker.GetLastClickedBuilding().CanHarvest();
		
			//set the button state
			GUIHelper.UpdateBasicButtonState(contextButtons[harvestButtonIndex], 
				harvestBuildingOn);
				
			if(harvestBuildingOn==false)
			{
				// When harvesting is not possible, a recheck is scheduled one second later on the
				// game timestamp. This method never clears the flag.
				doesHarvestButtonNeedTimedUpdate = true;
				nextHarvestButtonUpdate = GVar.Instance.timestamp.AddSeconds(1d);
				}
			}
		}
}
