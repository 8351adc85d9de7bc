using System;
using UnityEngine;

/// <summary>
/// Shown once for each new experience level and each new HQ level: the level reached, and for the
/// HQ what it opens (new buildings in the shop).
/// </summary>
public class LevelUpSubMenu : ScreenSubMenu
{
	private int level;
	private bool isHqLevel;

	public override void Init()
	{
		base.Init();
		Wire("Button - OK", "LevelUpOkButtonClicked");
	}

	/// <summary>
	/// What the next showing tells: the level reached, of the HQ or of experience.
	/// </summary>
	public void SetLevelUp(int newLevel, bool hqLevel)
	{
		level = newLevel;
		isHqLevel = hqLevel;
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Button - OK/Label", TextManager.GetText("BUTTON_OK"));
	}

	protected override void PopulateSubMenu()
	{
		SetText("Label - Title", TextManager.GetText(isHqLevel ? "HQ_LEVEL_UP" : "LEVEL_UP").ToUpper());
		SetText("Label - Level", TextManager.GetText("LEVEL") + " " + level);
		string description = string.Format(TextManager.GetText(isHqLevel ? "HQ_LEVEL_UP_DESCRIPTION" : "LEVEL_UP_DESCRIPTION"), level);
		int newBuildings = GVar.Instance.user.GetTotalNewBuildingsAvailable();
		if (isHqLevel && newBuildings > 0)
		{
			description += "\n" + string.Format(TextManager.GetText("NEW_BUILDINGS_AVAILABLE"), newBuildings);
		}
		SetText("Label - Description", description);
	}

	public void LevelUpOkButtonClicked()
	{
		if (IsGoodClick())
		{
			CloseScreen(false);
		}
	}
}
