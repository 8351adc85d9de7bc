/// <summary>
/// The Research Center's blueprint boosts.
/// </summary>
public enum BlueprintBonusType
{
	DoubleBattleRank,
	AttackBoost,
	AttackTimeIncrease,
	BlueprintFind,
	LootBonus,
	GoldMineBoost,
	SteelMillBoost,
	DefenceBoost
}
