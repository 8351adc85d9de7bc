using System;

/// <summary>
/// The texts of the game's things, built on TextManager keys: KIND_ plus the thing's enum name
/// (e.g. BUILDING_NAME_HQ, UNIT_NAME_Rifleman, TUTORIAL_GoldMine1), loading tips LOADING_TIP_1..n,
/// and the web pages of the current language.
/// </summary>
public static class LocalizationHelper
{
	private static readonly Random random = new Random();

	/// <summary>One of the loading tips LOADING_TIP_1, LOADING_TIP_2, ... picked at random.</summary>
	public static string GetRandomTip()
	{
		int count = 0;
		while (TextManager.HasText("LOADING_TIP_" + (count + 1)))
		{
			count++;
		}
		if (count == 0)
		{
			return string.Empty;
		}
		return TextManager.GetText("LOADING_TIP_" + random.Next(1, count + 1));
	}

	public static string GetTutorialStepText(TutorialStep step)
	{
		return TextManager.GetText("TUTORIAL_" + step.ToString());
	}

	public static string GetLocalizedInGameTip(AdditionalInGameTip tip)
	{
		return TextManager.GetText("INGAME_TIP_" + tip.ToString());
	}

	public static string GetActionResultText(ActionResult result)
	{
		return TextManager.GetText("ACTION_RESULT_" + result.ToString());
	}

	public static string GetLocalizedBuildingType(BuildingType buildingType)
	{
		return TextManager.GetText("BUILDING_NAME_" + buildingType.ToString());
	}

	/// <summary>The building's description; decorations without their own share one.</summary>
	public static string GetLocalizedBuildingDescription(BuildingType buildingType)
	{
		string key = "BUILDING_DESC_" + buildingType.ToString();
		if (!TextManager.HasText(key) && buildingType.ToString().StartsWith("Decoration"))
		{
			key = "BUILDING_DESC_DECORATION";
		}
		return TextManager.GetText(key);
	}

	/// <summary>What a building's speech bubble says (BUBBLE_DEFAULT for buildings without their own).</summary>
	public static string GetBuildingBubbleString(BuildingType buildingType)
	{
		string key = "BUBBLE_" + buildingType.ToString();
		return TextManager.GetText(TextManager.HasText(key) ? key : "BUBBLE_DEFAULT");
	}

	/// <summary>The bubble of a Tesla tower whose charge is running out.</summary>
	public static string GetBuildingBubbleStringAlmostEmpty()
	{
		return TextManager.GetText("BUBBLE_ALMOST_EMPTY");
	}

	public static string GetLocalizedUnitType(UnitBase.UnitType unitType)
	{
		return TextManager.GetText("UNIT_NAME_" + unitType.ToString());
	}

	public static string GetLocalizedCardString(BattleCardBase.CardType cardType)
	{
		return TextManager.GetText("CARD_NAME_" + cardType.ToString());
	}

	/// <summary>The campaign's name; campaigns are counted from 0 (CAMPAIGN_NAME_1 is the first).</summary>
	public static string GetCampaignName(int campaign)
	{
		return TextManager.GetText("CAMPAIGN_NAME_" + (campaign + 1));
	}

	public static string GetShortCampaignName(int campaign)
	{
		return TextManager.GetText("CAMPAIGN_SHORT_NAME_" + (campaign + 1));
	}

	public static string GetShopCategoryText(ShopSubMenu.ShopCategories category)
	{
		return TextManager.GetText("SHOP_CATEGORY_" + category.ToString());
	}

	public static string GetTreasureItemText(ShopSubMenu.TreasureItems item)
	{
		return TextManager.GetText("SHOP_TREASURE_" + item.ToString());
	}

	/// <summary>The shop's shield item, e.g. "2-Day Shield".</summary>
	public static string GetLocalizedBuyableShieldName(int itemNumber)
	{
		return string.Format(TextManager.GetText("SHOP_SHIELD_NAME"), GVar.Instance.GetBuyableShieldDuration(itemNumber));
	}

	/// <summary>The shop's speed-up item (0 build, 1 steel, 2 gold, as ShopSubMenu orders them).</summary>
	public static string GetLocaliszedBuyableSpeedName(int itemNumber)
	{
		return TextManager.GetText("SHOP_SPEED_NAME_" + itemNumber);
	}

	public static string GetLocaliszedBuyableSpeedDescription(int itemNumber)
	{
		return TextManager.GetText("SHOP_SPEED_DESC_" + itemNumber);
	}

	/// <summary>Shown after buying a resource; {0} is the amount.</summary>
	public static string GetResourceFilledMessage(GameResource.ResourceType type)
	{
		return TextManager.GetText("RESOURCE_FILLED_" + type.ToString());
	}

	public static string GetFillQuestionTopic(GameResource.ResourceType type)
	{
		return TextManager.GetText("FILL_QUESTION_TOPIC_" + type.ToString());
	}

	/// <summary>Asks to buy a resource; {0} is the medal price and {1} the amount.</summary>
	public static string GetFillQuestionBody(GameResource.ResourceType type)
	{
		return TextManager.GetText("FILL_QUESTION_BODY_" + type.ToString());
	}

	/// <summary>The code in the flag sprite's name ("HD_language_" + code).</summary>
	public static string GetFlagCode(LocalizationLanguages language)
	{
		switch (language)
		{
		case LocalizationLanguages.German:
			return "de";
		case LocalizationLanguages.French:
			return "fr";
		case LocalizationLanguages.Spanish:
			return "es";
		case LocalizationLanguages.Italian:
			return "it";
		case LocalizationLanguages.Portuguese:
			return "pt";
		case LocalizationLanguages.Russian:
			return "ru";
		case LocalizationLanguages.Japanese:
			return "jp";
		case LocalizationLanguages.Korean:
			return "kr";
		case LocalizationLanguages.ChineseSimplified:
			return "cn";
		case LocalizationLanguages.ChineseTraditional:
			return "tw";
		case LocalizationLanguages.Gibberish:
			return "xx";
		default:
			return "en";
		}
	}

	public static string GetPrivacyPolicyUrl()
	{
		return TextManager.GetText("URL_PRIVACY_POLICY");
	}

	public static string GetTosUrl()
	{
		return TextManager.GetText("URL_TERMS_OF_SERVICE");
	}

	public static string GetEulaUrl()
	{
		return TextManager.GetText("URL_EULA");
	}

	public static string GetTrustUrl()
	{
		return TextManager.GetText("URL_TRUST");
	}
}
