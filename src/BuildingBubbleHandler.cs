using Base;
using UnityEngine;
using System;

/// <summary>
/// Hint bubble over a building, shown only when no rule below hides it and the building is not the
/// selected one.
/// </summary>
public class BuildingBubbleHandler : MonoBehaviour
{
	private bool isInited = false;
	private BuildingBase buildingBase;
	private BuildingType buildingType = BuildingType.NONE;
	private int buildingId;
	private UILabel bubbleText;
	private bool isBubbleVisible = true;
	private Transform[] childs;
	
	private bool isMapEditorForceHideOn = false;
	
	public void Init(BuildingBase bb)
	{
		buildingType = bb.buildingType;
		buildingId = bb.id;
		buildingBase = bb;
		
		// All children are switched on here so the bubble starts visible, matching
		// isBubbleVisible.
		childs = new Transform[transform.childCount];
		for (int i = 0; i < transform.childCount; i++)
		{
			childs[i] = transform.GetChild(i);
			childs[i].gameObject.SetActive(true);
		}
		
		bubbleText = transform.Find("BuildingText").GetComponent<UILabel>();

		GUIHelper.ChangeToAsianFontIfNeeded(bubbleText, ControllerHelper.inGameGUIController.asianFontLoader.LoadCorrectAsianFont());

		//bubbleText uses most of the time this translation, overwrite when needed with different translation
		if (buildingBase.buildingType == BuildingType.Tesla)
		{
			if (((Tesla)buildingBase).loadedAmount == 0){
				bubbleText.text = LocalizationHelper.GetBuildingBubbleString(buildingType);
			}else{
				bubbleText.text = LocalizationHelper.GetBuildingBubbleStringAlmostEmpty();
			}
		}
		else
		{
			bubbleText.text = LocalizationHelper.GetBuildingBubbleString(buildingType);
		}

		#region handling alliance building bubble
		if (buildingType == BuildingType.AllianceBuilding)
		{
			//resize the bubble background for the longer text
			for (int i = 0; i < childs.Length; i++)
			{
				if (childs[i].name == "bubble")
				{
					// Widened by 40% for the longer alliance text, e.g. 100 becomes 140.
					childs[i].GetComponent<UISprite>().width = Mathf.RoundToInt(childs[i].GetComponent<UISprite>().width * 1.4f);
				}
			}
			if (TextManager.IsAsianLanguage())
			{
				bubbleText.spacingX = -5;
			}
		}
		#endregion
		
		isInited = true;
	}
	
	/// <summary>
	/// Each rule hides and returns, so the later rules and the selection toggle run only when every
	/// earlier check passes.
	/// </summary>
	void Update ()
	{
		if (!isInited)
		{
			return;
		}

		if (isMapEditorForceHideOn)
		{
			return;
		}
		
		//hide during move/place mode
		if ((ControllerHelper.touchClicker.GetCurrentSelectMode() == TouchClicker.SelectMode.BuildingMove && !ControllerHelper.touchClicker.IsSelectedBuildingInGreen())
		    || ControllerHelper.touchClicker.GetCurrentSelectMode()  == TouchClicker.SelectMode.BuildingPlace)
		{
			if (isBubbleVisible)
			{
				HideChildren();
			}
			
			return;
		}
		
		//hide during upgrade building etc
		if (buildingBase.IsBuildingUnderWork() || buildingBase.IsUpgradeUnderWork())
		{
			if (isBubbleVisible)
			{
				HideChildren();
			}
			
			return;
		}
		
		//hide during tutorial
		if (GVar.Instance.user.tutorial.tutorialStatus != TutorialStatus.Finished)
		{
			if (isBubbleVisible)
			{
				HideChildren();
			}
			
			return;
		}
		
		//hide during resurrection
		if (ControllerHelper.buildingController.IsBuildingResurrectionActive(buildingBase.id))
		{
			if (isBubbleVisible)
			{
				HideChildren();
			}
			
			return;
		}
		
		//hide when the building is supporting train and it is already training
		DateTime now = GVar.Instance.timestamp;
		if (buildingBase.DoesSupport(BuildingBase.BuildingActions.Train) && GVar.Instance.playerBase.FindHighestTrainingTimeOfBuilding(buildingBase.id, now) > now)
		{
			if (isBubbleVisible)
			{
				HideChildren();
			}
			
			return;
		}
		
		//hide when the building is supporting train and all 5 base card slots are used
		if (buildingBase.DoesSupport(BuildingBase.BuildingActions.Train) && GVar.Instance.playerBase.GetAmountOfEmptySlots() == 0)
		{
			if (isBubbleVisible)
			{
				HideChildren();
			}
			
			return;
		}
		
		//hide when the building is supporting develop and it is already developing
		if (buildingBase.DoesSupport(BuildingBase.BuildingActions.Develop) && GVar.Instance.playerBase.FindHighestDevelopmentTime(now) > now)
		{
			if (isBubbleVisible)
			{
				HideChildren();
			}
			
			return;
		}
		
		//hide when the building is supporting develop and all 3 battle card slots are used
		if (buildingBase.DoesSupport(BuildingBase.BuildingActions.Develop) && GVar.Instance.playerBase.GetAmountOfEmptyBattleCardSlots() == 0)
		{
			if (isBubbleVisible)
			{
				HideChildren();
			}
			
			return;
		}

		//hide when the player is member of an alliance
		if (buildingBase.buildingType == BuildingType.AllianceBuilding && GVar.Instance.user.allianceId != 0)
		{
			if (isBubbleVisible)
			{
				HideChildren();
			}
			
			return;
		}

		//hide when at least one of the possible free-card reserves shows the bubble
		if (buildingBase.buildingType == BuildingType.Reserve && !GVar.Instance.user.DoesOneTimeBubbleListContain(buildingId))
		{
			if (isBubbleVisible)
			{
				HideChildren();
			}
			
			return;
		}
		
		// A Tesla bubble shows only while the load fraction is under teslaShowAlmostEmptyBubble;
		// e.g. 3 of 10 is 0.3.
		if (buildingBase.buildingType == BuildingType.Tesla && ( (float)((Tesla)buildingBase).loadedAmount / (float)GVar.Instance.teslaLoadedAmountMax ) >= GVar.Instance.teslaShowAlmostEmptyBubble)
		{
			if (isBubbleVisible)
			{
				HideChildren();
			}
			
			return;
		}
		
		if (buildingBase.buildingType == BuildingType.ResearchCenter && (GVar.Instance.user.IsAnyBlueprintBoostActive() || !HaveEnoughResearchCenterMaterials()))
		
		{
			if (isBubbleVisible)
			{
				HideChildren();
			}
			
			return;
		}
		
		//Handle show-hide (use fading? for now force hide show when selected building was changed)
		if (ControllerHelper.inGameGUIController.GetCurrentlySelectedBuildingId() == buildingId && isBubbleVisible)
		{
			HideChildren();
		}
		
		if (ControllerHelper.inGameGUIController.GetCurrentlySelectedBuildingId() != buildingId && !isBubbleVisible)
		{
			ShowChildren();
		}
	}
	
	public void SetNewTarget(Vector3 targetPosition)
	{
		transform.position = targetPosition + new Vector3(0, 2.5f, 0);
	}
	
	private void HideChildren()
	{
		isBubbleVisible = false;
		for (int i = 0; i < childs.Length; i++)
		{
			childs[i].gameObject.SetActive(false);
		}
	}
	
	private void ShowChildren()
	{
		isBubbleVisible = true;
		for (int i = 0; i < childs.Length; i++)
		{
			childs[i].gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// The flag makes Update skip every rule, so the bubble stays hidden until ShowForMapEditor.
	/// </summary>
	public void HideForMapEditor()
	{
		HideChildren();
		isMapEditorForceHideOn = true;
	}
	
	/// <summary>
	/// Repeats the Update rules except the move and place checks; any change to one list must go
	/// into the other too.
	/// </summary>
	public void ShowForMapEditor()
	{
		isMapEditorForceHideOn = false;
		
		//hide during upgrade building etc
		if (buildingBase.IsBuildingUnderWork() || buildingBase.IsUpgradeUnderWork())
		{
			return;
		}
		
		//hide during tutorial
		if (GVar.Instance.user.tutorial.tutorialStatus != TutorialStatus.Finished)
		{
			return;
		}
		
		//hide during resurrection
		if (ControllerHelper.buildingController.IsBuildingResurrectionActive(buildingBase.id))
		{
			return;
		}
		
		//hide when the building is supporting train and it is already training
		DateTime now = GVar.Instance.timestamp;
		if (buildingBase.DoesSupport(BuildingBase.BuildingActions.Train) && GVar.Instance.playerBase.FindHighestTrainingTimeOfBuilding(buildingBase.id, now) > now)
		{
			return;
		}
		
		//hide when the building is supporting train and all 5 base card slots are used
		if (buildingBase.DoesSupport(BuildingBase.BuildingActions.Train) && GVar.Instance.playerBase.GetAmountOfEmptySlots() == 0)
		{
			return;
		}
		
		//hide when the building is supporting develop and it is already developing
		if (buildingBase.DoesSupport(BuildingBase.BuildingActions.Develop) && GVar.Instance.playerBase.FindHighestDevelopmentTime(now) > now)
		{
			return;
		}
		
		//hide when the building is supporting develop and all 3 battle card slots are used
		if (buildingBase.DoesSupport(BuildingBase.BuildingActions.Develop) && GVar.Instance.playerBase.GetAmountOfEmptyBattleCardSlots() == 0)
		{
			return;
		}

		//hide when the player is member of an alliance
		if (buildingBase.buildingType == BuildingType.AllianceBuilding && GVar.Instance.user.allianceId != 0)
		{
			return;
		}

		//hide when at least one of the possible free-card reserves shows the bubble
		if (buildingBase.buildingType == BuildingType.Reserve && !GVar.Instance.user.DoesOneTimeBubbleListContain(buildingId))
		{
			return;
		}
		
		if (buildingBase.buildingType == BuildingType.Tesla && ( (float)((Tesla)buildingBase).loadedAmount / (float)GVar.Instance.teslaLoadedAmountMax ) >= GVar.Instance.teslaShowAlmostEmptyBubble)
		{
			return;
		}
		
		if (buildingBase.buildingType == BuildingType.ResearchCenter && (GVar.Instance.user.IsAnyBlueprintBoostActive() || !HaveEnoughResearchCenterMaterials()))
		{
			return;
		}
		
		ShowChildren();
	}
	
	/// <summary>
	/// Gold needs 1, Green 5; Red or Blue at 5 count only above level 1.
	/// </summary>
	private bool HaveEnoughResearchCenterMaterials()
	{
		if (GVar.Instance.user.CanAffordBlueprint(BlueprintType.Gold,1))
			return true;
		
		if (GVar.Instance.user.CanAffordBlueprint(BlueprintType.Green,5) )
			return true;
		
		if (buildingBase.level > 1)
		{
			if (GVar.Instance.user.CanAffordBlueprint(BlueprintType.Red,5) || GVar.Instance.user.CanAffordBlueprint(BlueprintType.Blue,5))
				return true;
		}
		
		return false;
	}
}
