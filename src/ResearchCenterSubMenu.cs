/*
 * Runs the research center screen: one row for each blueprint boost, built from the hidden
 * "Boosts/Boost" template, plus a summary of the player's blueprints and a convert-to-gold button
 * for each colour from Green to Blue. RefreshWhileShown redraws everything from GVar's user and
 * blueprintBonusProperties. Init wires the buttons to the click handlers by method name. Each
 * handler works out a row or colour from the clicked button, checks that the action is allowed,
 * changes the user and then calls RefreshWhileShown, so the screen always shows the new state.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The research center's screen: the blueprint boosts, each activated for blueprints for some
/// hours and upgraded with resources up to the level the research center allows, the player's
/// blueprints, and turning coloured blueprints into gold ones.
/// </summary>
public class ResearchCenterSubMenu : ScreenSubMenu
{
	/// <summary>
	/// The row index doubles as the boost index: row i always shows boosts[i], so the click
	/// handlers turn IndexOf(caller) back into a type through this array.
	/// </summary>
	private static readonly BlueprintBonusType[] boosts = (BlueprintBonusType[])System.Enum.GetValues(typeof(BlueprintBonusType));

	private readonly List<GameObject> boostRows = new List<GameObject>();

	public override void Init()
	{
		base.Init();
		Wire("Button - Close", "ResearchCenterCloseButtonClicked");
		Wire("Boosts/Boost/Button - Activate", "ResearchCenterActivateButtonClicked");
		Wire("Boosts/Boost/Button - Upgrade", "ResearchCenterUpgradeButtonClicked");
		for (int i = (int)BlueprintType.Green; i <= (int)BlueprintType.Blue; i++)
		{
			Wire("Button - Convert " + i, "ResearchCenterConvertButtonClicked");
		}
		// The template only supplies the look of the rows; RefreshWhileShown fills one row for
		// each boost through Row and hides any rows left over with HideRowsFrom.
		Find("Boosts/Boost").gameObject.SetActive(false);
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		for (int i = (int)BlueprintType.Green; i <= (int)BlueprintType.Blue; i++)
		{
			// The localized text gets the number of blueprints a conversion takes as {0} and the
			// colour's name as {1}.
			SetText("Button - Convert " + i + "/Label", string.Format(TextManager.GetText("CONVERT_TO_GOLD"), GVar.Instance.blueprintsNeededForConvertingToGold, TextManager.GetText("BLUEPRINT_" + (BlueprintType)i)));
		}
	}

	protected override void PopulateSubMenu()
	{
		ResearchCenter rc = GVar.Instance.playerBase.GetResearchCenter();
		if (rc != null)
		{
			SetText("Label - Title", LocalizationHelper.GetLocalizedBuildingType(rc.buildingType).ToUpper() + " " + TextManager.GetText("LEVEL") + " " + rc.level);
		}
		RefreshWhileShown();
	}

	private static int ResearchCenterLevel()
	{
		ResearchCenter rc = GVar.Instance.playerBase.GetResearchCenter();
		// Without a research center the level counts as 0, so any upgrade that needs a built
		// research center is refused with the requirement notice.
		return rc == null ? 0 : rc.level;
	}

	protected override void RefreshWhileShown()
	{
		User user = GVar.Instance.user;
		string blueprints = string.Empty;
		foreach (BlueprintType bt in System.Enum.GetValues(typeof(BlueprintType)))
		{
			// Each entry ends with two spaces, and the Trim below removes the pair left after the
			// last one.
			blueprints += TextManager.GetText("BLUEPRINT_" + bt) + ": " + user.GetAmountOfBlueprints(bt) + "  ";
		}
		SetText("Label - Blueprints", blueprints.Trim());
		for (int i = 0; i < boosts.Length; i++)
		{
			BlueprintBonusType type = boosts[i];
			BlueprintProperties props = GVar.Instance.blueprintBonusProperties[type];
			Transform row = Row("Boosts/Boost", boostRows, i);
			BlueprintBoost boost = user.GetBlueprintBoostData(type);
			byte level = boost.currentLevel;
			bool max = level >= props.GetMaxLevel();
			bool active = user.IsBlueprintBoostActive(type, GVar.Instance.timestamp);
			// An unaffordable price is prefixed with the NGUI colour code for red; an affordable
			// one gets no prefix and keeps the label's colour.
			string priceColor = user.CanAffordBlueprint(props.GetCostType(), props.GetPrice()) ? string.Empty : ColorHelper.ColorToNguiHex(ColorHelper.negativeRed);
			SetText(row, "Label - Name", TextManager.GetText("BLUEPRINT_BOOST_" + type));
			SetText(row, "Label - Level", TextManager.GetText("LEVEL") + " " + level + "/" + props.GetMaxLevel());
			int bonus = props.GetIncreaseValue(level);
			// DoubleBattleRank and BlueprintFind show a multiplier, AttackTimeIncrease shows its
			// value as seconds turned into a duration, and the rest show a percentage, so a bonus
			// of 25 reads "+25%".
			SetText(row, "Label - Bonus", type == BlueprintBonusType.DoubleBattleRank || type == BlueprintBonusType.BlueprintFind ? "x" + bonus : type == BlueprintBonusType.AttackTimeIncrease ? "+" + TimerHandler.GetStringFromSecondsInt(bonus, 2) : "+" + bonus + "%");
			SetText(row, "Label - Price", priceColor + props.GetPrice() + " " + TextManager.GetText("BLUEPRINT_" + props.GetCostType()));
			// An active boost shows the time it has left; an inactive one shows its full run, so a
			// 2-hour boost shows 7200 seconds formatted as a duration.
			SetText(row, "Label - State", active ? TimerHandler.GetStringFromTimeSpan(user.GetBlueprintBoostEndTime(type) - GVar.Instance.timestamp, 2) : TimerHandler.GetStringFromSecondsInt(props.GetDurationInHours() * 3600, 1));
			row.Find("Button - Activate").GetComponent<UIButton>().isEnabled = !active;
			row.Find("Button - Upgrade").GetComponent<UIButton>().isEnabled = !max;
			// Below the maximum, the label shows the price of the next level, level + 1.
			SetText(row, "Button - Upgrade/Label", max ? TextManager.GetText("MAX_LEVEL_REACHED") : PriceText(props.GetUpgradeCost((byte)(level + 1))));
		}
		HideRowsFrom(boostRows, boosts.Length);
	}

	public void ResearchCenterActivateButtonClicked(GameObject caller)
	{
		int index = IndexOf(caller);
		if (!IsGoodClick() || index < 0 || index >= boosts.Length)
		{
			return;
		}
		BlueprintBonusType type = boosts[index];
		BlueprintProperties props = GVar.Instance.blueprintBonusProperties[type];
		if (!GVar.Instance.user.CanAffordBlueprint(props.GetCostType(), props.GetPrice()))
		{
			parentScript.ShowRedNotificationText(TextManager.GetText("NOT_ENOUGH_BLUEPRINTS"), typeof(ResearchCenterSubMenu).Name);
			return;
		}
		// Activation can still fail after the price check passes, and that failure gets its own
		// notice.
		if (!GVar.Instance.user.ActivateBlueprintBoost(type, GVar.Instance.timestamp))
		{
			parentScript.ShowRedNotificationText(TextManager.GetText("BOOST_NOT_AVAILABLE"), typeof(ResearchCenterSubMenu).Name);
			return;
		}
		RefreshWhileShown();
	}

	public void ResearchCenterUpgradeButtonClicked(GameObject caller)
	{
		int index = IndexOf(caller);
		if (!IsGoodClick() || index < 0 || index >= boosts.Length)
		{
			return;
		}
		BlueprintBonusType type = boosts[index];
		BlueprintProperties props = GVar.Instance.blueprintBonusProperties[type];
		byte next = (byte)(GVar.Instance.user.GetBlueprintBoostData(type).currentLevel + 1);
		if (next > props.GetMaxLevel())
		{
			return;
		}
		// The research center's level gates each upgrade step: a requirement of 3 against a
		// level-2 center refuses the upgrade and names level 3.
		if (props.GetResearchCenterLevelRequirement(next) > ResearchCenterLevel())
		{
			parentScript.ShowRedNotificationText(string.Format(TextManager.GetText("RESEARCH_CENTER_REQUIREMENT"), props.GetResearchCenterLevelRequirement(next)), typeof(ResearchCenterSubMenu).Name);
			return;
		}
		GameResource cost = props.GetUpgradeCost(next);
		if (!GVar.Instance.user.CanAfford(cost))
		{
			// When resources are short, the popup gets what is missing and an action that does the
			// upgrade and redraws the screen, so nothing changes unless that action runs.
			parentScript.finishWithMedalsPopup.SetUpgradeBlueprintAction(OfferMissingResources(cost), delegate
			{
				GVar.Instance.user.UpgradeBlueprintBoost(type);
				RefreshWhileShown();
			});
			return;
		}
		GVar.Instance.user.UpgradeBlueprintBoost(type);
		RefreshWhileShown();
	}

	public void ResearchCenterConvertButtonClicked(GameObject caller)
	{
		int index = IndexOf(caller);
		// The convert buttons are numbered by BlueprintType value, so the index is the colour
		// itself and anything outside Green to Blue is ignored.
		if (!IsGoodClick() || index < (int)BlueprintType.Green || index > (int)BlueprintType.Blue)
		{
			return;
		}
		BlueprintType type = (BlueprintType)index;
		if (GVar.Instance.user.GetAmountOfBlueprints(type) < GVar.Instance.blueprintsNeededForConvertingToGold)
		{
			parentScript.ShowRedNotificationText(TextManager.GetText("NOT_ENOUGH_BLUEPRINTS"), typeof(ResearchCenterSubMenu).Name);
			return;
		}
		GVar.Instance.user.ConvertBlueprintsToGold(type);
		RefreshWhileShown();
	}

	public void ResearchCenterCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			CloseScreen(true);
		}
	}
}
