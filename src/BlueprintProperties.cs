/// <summary>
/// The rules of one Research Center boost (GVar.blueprintBonusProperties): what a run costs in
/// blueprints, how long it lasts, and per boost level (1-based) its bonus, the Research Center level
/// it needs and the price of upgrading to it.
/// </summary>
public class BlueprintProperties
{
	private BlueprintType costType;
	private int price;
	private int durationInHours;
	private int[] increaseValues;
	private int[] researchCenterLevelRequirements;
	private GameResource[] upgradeCosts;

	public BlueprintProperties(BlueprintType costType, int price, int durationInHours, int[] increaseValues, int[] researchCenterLevelRequirements, GameResource[] upgradeCosts)
	{
		this.costType = costType;
		this.price = price;
		this.durationInHours = durationInHours;
		this.increaseValues = increaseValues;
		this.researchCenterLevelRequirements = researchCenterLevelRequirements;
		this.upgradeCosts = upgradeCosts;
	}

	public BlueprintType GetCostType()
	{
		return costType;
	}

	public int GetPrice()
	{
		return price;
	}

	public int GetDurationInHours()
	{
		return durationInHours;
	}

	public byte GetMaxLevel()
	{
		return (byte)increaseValues.Length;
	}

	public int GetIncreaseValue(byte level)
	{
		return increaseValues[ClampLevel(level) - 1];
	}

	public int GetResearchCenterLevelRequirement(byte level)
	{
		return researchCenterLevelRequirements[ClampLevel(level) - 1];
	}

	/// <summary>
	/// The price of upgrading the boost to level.
	/// </summary>
	public GameResource GetUpgradeCost(byte level)
	{
		return upgradeCosts[ClampLevel(level) - 1];
	}

	private int ClampLevel(byte level)
	{
		if (level < 1)
		{
			return 1;
		}
		if (level > increaseValues.Length)
		{
			return increaseValues.Length;
		}
		return level;
	}
}
