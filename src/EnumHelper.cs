public static class EnumHelper
{
	/// <summary>
	/// The "not enough" result for a resource the player is short of.
	/// </summary>
	public static ActionResult GetActionResultFromResourceType(GameResource.ResourceType type)
	{
		switch (type)
		{
		case GameResource.ResourceType.Coins:
			return ActionResult.NotEnoughCoins;
		case GameResource.ResourceType.Supplies:
			return ActionResult.NotEnoughSupplies;
		case GameResource.ResourceType.Medals:
			return ActionResult.NotEnoughMedals;
		case GameResource.ResourceType.AllianceMoney:
			return ActionResult.NotEnoughAllianceMoney;
		default:
			return ActionResult.Ok;
		}
	}
}
