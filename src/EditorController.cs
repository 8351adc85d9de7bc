using UnityEngine;

/// <summary>
/// The map editor (tag "MapEditor"): while it is open the buildings' hint bubbles are hidden so the
/// layout can be rearranged by moving buildings with the touch clicker.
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
	}

	public void CloseEditor()
	{
		if (ControllerHelper.touchClicker != null)
		{
			ControllerHelper.touchClicker.ResetBuildingPositionIfBuildingIsSelected();
		}
		SetBubblesHidden(false);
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
