/*
 * Represents an amount of one resource type. It can be shown with a tag string chosen per type,
 * scaled by a factor or added to another amount.
 */
using System;

public class GameResource
{
	public GameResource()
	{
	}

	public GameResource(int newAmount, GameResource.ResourceType newType)
	{
		this.amount = newAmount;
		this.type = newType;
	}

	public string GetTypeNguiIcon()
	{
		// Coins, None, Video and any other type fall back to the coins tag.
		string result = StringHelper.coinsTag;
		if (this.type == GameResource.ResourceType.Supplies)
		{
			result = StringHelper.steelTag;
		}
		else if (this.type == GameResource.ResourceType.AllianceMoney)
		{
			result = StringHelper.allianceTag;
		}
		else if (this.type == GameResource.ResourceType.Medals)
		{
			result = StringHelper.medalsTag;
		}
		return result;
	}

	public static GameResource None()
	{
		return new GameResource(0, GameResource.ResourceType.None);
	}

	public override string ToString()
	{
		string str = StringHelper.coinsTag;
		if (this.type == GameResource.ResourceType.Supplies)
		{
			str = StringHelper.steelTag;
		}
		else if (this.type == GameResource.ResourceType.AllianceMoney)
		{
			str = StringHelper.allianceTag;
		}
		else if (this.type == GameResource.ResourceType.Medals)
		{
			str = StringHelper.medalsTag;
		}
		// The amount is written before the type tag.
		return this.amount.ToString() + str;
	}

	public static GameResource operator *(GameResource gr1, float multiplier)
	{
		// Scaled amounts round up, so 10 scaled by 1.25 gives 13 rather than 12.5.
		return new GameResource((int)Math.Ceiling((double)((float)gr1.amount * multiplier)), gr1.type);
	}

	public static GameResource operator +(GameResource gr1, GameResource gr2)
	{
		// Amounts are added as they are, and the result takes the second operand's type.
		return new GameResource(gr1.amount + gr2.amount, gr2.type);
	}

	public int amount;

	public GameResource.ResourceType type;

	public enum ResourceType
	{
		None,
		Coins,
		Supplies,
		Medals,
		AllianceMoney,
		Video
	}
}
