using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the building, log, mission and alliance screens share: their widgets are found by path
/// under targetParent, their lists are rows cloned from a hidden template named in the path,
/// and their buttons send to this object as the panel's UIButtonMessages do. Handlers of the
/// screens are named after the screen, since a button message reaches every menu on the
/// controller's object.
/// </summary>
public class ScreenSubMenu : SubMenuBase
{
	protected float lastClickTime;

	private float nextRefreshTime;

	/// <summary>
	/// Once a second while the panel is shown (after Init), so timers and prices follow the game's
	/// state.
	/// </summary>
	private void Update()
	{
		if (parentScript != null && targetParent != null && targetParent.activeSelf && Time.time >= nextRefreshTime)
		{
			nextRefreshTime = Time.time + 1f;
			RefreshWhileShown();
		}
	}

	protected virtual void RefreshWhileShown()
	{
	}

	protected bool IsGoodClick()
	{
		return GUIHelper.IsGoodClickTimeFor(ref lastClickTime);
	}

	protected Transform Find(string path)
	{
		return targetParent.transform.Find(path);
	}

	protected UILabel SetText(string path, string text)
	{
		return SetText(targetParent.transform, path, text);
	}

	protected UILabel SetText(Transform parent, string path, string text)
	{
		UILabel label = parent.Find(path).GetComponent<UILabel>();
		changeLabTranfromText(label, text);
		return label;
	}

	/// <summary>
	/// Points the button at path to functionName on this object; clones of a template keep it.
	/// </summary>
	protected void Wire(string path, string functionName)
	{
		UIButtonMessage message = Find(path).GetComponent<UIButtonMessage>();
		message.target = gameObject;
		message.functionName = functionName;
	}

	/// <summary>
	/// Row index of the list whose template is at templatePath: a clone named "Name index" made
	/// on first use, shown. The template itself stays hidden.
	/// </summary>
	protected Transform Row(string templatePath, List<GameObject> rows, int index)
	{
		GameObject template = Find(templatePath).gameObject;
		template.SetActive(false);
		while (rows.Count <= index)
		{
			GameObject row = NGUITools.AddChild(template.transform.parent.gameObject, template);
			row.name = template.name + " " + rows.Count;
			row.transform.localPosition = template.transform.localPosition + new Vector3(0f, -110f * rows.Count, 0f);
			rows.Add(row);
		}
		rows[index].SetActive(true);
		return rows[index].transform;
	}

	protected static void HideRowsFrom(List<GameObject> rows, int count)
	{
		for (int i = count; i < rows.Count; i++)
		{
			rows[i].SetActive(false);
		}
	}

	/// <summary>
	/// The number that ends the name of caller or of its nearest parent that has one ("Unit 3"
	/// gives 3), or -1.
	/// </summary>
	protected static int IndexOf(GameObject caller)
	{
		for (Transform t = caller.transform; t != null; t = t.parent)
		{
			int index;
			int space = t.name.LastIndexOf(' ');
			if (space >= 0 && int.TryParse(t.name.Substring(space + 1), out index))
			{
				return index;
			}
		}
		return -1;
	}

	/// <summary>
	/// The amount with its resource icon, red when the player can't afford it.
	/// </summary>
	protected static string PriceText(GameResource price)
	{
		string color = GVar.Instance.user.CanAfford(price) ? string.Empty : ColorHelper.ColorToNguiHex(ColorHelper.negativeRed);
		return color + StringHelper.GetSpaceToResourceAmount(price.amount) + price.GetTypeNguiIcon();
	}

	/// <summary>
	/// The player lacks price: the popup offers the missing part for medals; the caller then sets
	/// the action that OK runs after the purchase.
	/// </summary>
	protected GameResource OfferMissingResources(GameResource price)
	{
		GameResource missing = GVar.Instance.user.HowMuchMoreIsNeededFor(price);
		parentScript.ShowFinishWithMedalsPopup(true);
		parentScript.finishWithMedalsPopup.SetNotEnoughResources(missing);
		return missing;
	}

	/// <summary>
	/// Medals the player lacks for a finish-now price: the popup sends him to buy them.
	/// </summary>
	protected bool OfferMedalsIfShort(int medalPrice)
	{
		int medals = GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals);
		if (medals >= medalPrice)
		{
			return false;
		}
		parentScript.finishWithMedalsPopup.SetGoToShopAction(medalPrice - medals);
		return true;
	}

	/// <summary>
	/// Back to the basic HUD; the building screens also bring back the building's context menu.
	/// </summary>
	protected void CloseScreen(bool backToBuilding)
	{
		parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Basic);
		if (backToBuilding)
		{
			parentScript.ShowContextMenu(true);
			parentScript.ShowBuildingText(true);
		}
	}
}
