/// <summary>
/// The names of the atlas sprites the screens show for units, cards, blueprints, shop items,
/// buttons and alliance banners.
/// </summary>
public static class SpriteNameHelper
{
	public const string blueButtonSpriteName = "HD_button_blue";
	public const string redButtonSpriteName = "HD_button_red";

	public static string GetBigIconNameWithUnitType(UnitBase.UnitType unitType)
	{
		return "HD_unit_big_" + unitType.ToString();
	}

	public static string GetSmallIconNameWithUnitType(UnitBase.UnitType unitType)
	{
		return "HD_unit_small_" + unitType.ToString();
	}

	public static string GetBigIconNameWithBattleCardType(BattleCardBase.CardType cardType)
	{
		return "HD_card_big_" + cardType.ToString();
	}

	public static string GetSmallIconNameWithBattleCardType(BattleCardBase.CardType cardType)
	{
		return "HD_card_small_" + cardType.ToString();
	}

	public static string GetBlueprintIconNameWithBlueprintType(BlueprintType blueprintType)
	{
		return "HD_blueprint_" + blueprintType.ToString().ToLowerInvariant();
	}

	/// <summary>The shop category's picture; the shield category shows the large glowing shield.</summary>
	public static string GetShopCategorySpriteName(ShopSubMenu.ShopCategories category)
	{
		if (category == ShopSubMenu.ShopCategories.Shield)
		{
			return GetShieldShopSprite(0);
		}
		return "HD_shop_category_" + category.ToString().ToLowerInvariant();
	}

	/// <summary>The picture of a treasure item, e.g. BuyGold01 shows "HD_shop_image_gold01".</summary>
	public static string GetShopTreasureSprite(ShopSubMenu.TreasureItems item)
	{
		string name = item.ToString();
		string number = name.Substring(name.Length - 2);
		string kind = name.Substring(3, name.Length - 5);
		if (kind == "MedalsFromIAP")
		{
			kind = "Medals";
		}
		else if (kind == "AllianceMoney")
		{
			kind = "Alliance";
		}
		return "HD_shop_image_" + kind.ToLowerInvariant() + number;
	}

	/// <summary>The picture of the shop's shield item (0 is the shortest shield).</summary>
	public static string GetShieldShopSprite(int itemNumber)
	{
		return "HD_shop_shield" + itemNumber + "_image";
	}

	/// <summary>The picture of the shop's speed-up item (0 build, 1 gold, 2 steel).</summary>
	public static string GetSpeedShopSprite(int itemNumber)
	{
		return "HD_shop_speed" + itemNumber + "_image";
	}

	public static string GetAllianceBannerSpriteName(int bannerNumber)
	{
		return "HD_alliance_banner" + bannerNumber.ToString("00");
	}

	public static string GetAllianceFrameSpriteName(int frameNumber)
	{
		return "HD_alliance_frame" + frameNumber.ToString("00");
	}
}
