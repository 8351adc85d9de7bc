using System;
using UnityEngine;

/// <summary>
/// The map editor (tag "MapEditor"): while it is open the buildings' hint bubbles are hidden so the
/// layout can be rearranged by moving buildings with the touch clicker, and its list shows the
/// terrains ("Terrains/Terrain N", N the terrain's number), which counts them as viewed. Choosing
/// one unlocks it for medals when it is locked and changes the base to it.
/// </summary>
public class EditorController : MonoBehaviour
{
	public void OpenEditor()
	{
		SetBubblesHidden(true);
		if (ControllerHelper.touchClicker != null)
		{
			ControllerHelper.touchClicker.UnSelect();
		}
		ShowTerrains();
	}

	public void CloseEditor()
	{
		if (ControllerHelper.touchClicker != null)
		{
			ControllerHelper.touchClicker.ResetBuildingPositionIfBuildingIsSelected();
		}
		SetBubblesHidden(false);
		transform.Find("Terrains").gameObject.SetActive(false);
	}

	/// <summary>
	/// Every terrain (in release less those it hides) with its medal price while locked.
	/// </summary>
	private void ShowTerrains()
	{
		User user = GVar.Instance.user;
		transform.Find("Terrains").gameObject.SetActive(true);
		foreach (TerrainType terrain in Enum.GetValues(typeof(TerrainType)))
		{
			Transform item = transform.Find("Terrains/Terrain " + (int)terrain);
			bool shown = !BuildHelper.isReleaseMode || Array.IndexOf(BuildHelper.doNotShowTheseTerrainWithRelease, terrain) < 0;
			item.gameObject.SetActive(shown);
			if (shown)
			{
				user.viewedTerrains.Add(terrain);
				item.GetComponent<UIButtonMessage>().target = gameObject;
				item.GetComponent<UIButtonMessage>().functionName = "TerrainClicked";
				item.Find("Label - Name").GetComponent<UILabel>().text = terrain.ToString();
				item.Find("Label - Price").GetComponent<UILabel>().text = user.unlockedTerrains.Contains(terrain) ? string.Empty : GVar.Instance.terrainPricesInMedals[terrain] + StringHelper.medalsTag;
			}
		}
		ControllerHelper.inGameGUIController.SetEditorBadgeNumber(user.CountEditorBadgeNumber());
	}

	public void TerrainClicked(GameObject caller)
	{
		TerrainType terrain = (TerrainType)int.Parse(caller.name.Substring(caller.name.LastIndexOf(' ') + 1));
		if (!GVar.Instance.user.unlockedTerrains.Contains(terrain) && GVar.Instance.playerBase.UnlockTerrain(terrain) == ActionResult.NotEnoughMedals)
		{
			ControllerHelper.inGameGUIController.finishWithMedalsPopup.SetGoToShopAction(GVar.Instance.terrainPricesInMedals[terrain] - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
			return;
		}
		GVar.Instance.playerBase.ChangeTerrain(terrain, true);
		ShowTerrains();
	}

	private static void SetBubblesHidden(bool hidden)
	{
		foreach (BuildingBubbleHandler bubble in FindObjectsOfType<BuildingBubbleHandler>())
		{
			if (hidden)
			{
				bubble.HideForMapEditor();
			}
			else
			{
				bubble.ShowForMapEditor();
			}
		}
	}
}
