/*
 * A count of blueprints of one BlueprintType; the empty constructor leaves amount at 0.
 */
using System;

[Serializable]
public class BlueprintItem
{
	public BlueprintType blueprintType;
	public int amount;

	public BlueprintItem()
	{
	}

	public BlueprintItem(BlueprintType blueprintType, int amount)
	{
		this.blueprintType = blueprintType;
		this.amount = amount;
	}
}
