using System;

/// <summary>
/// One attack in a player's battle log: who attacked whom, what was taken and how the ranks moved.
/// The attacker and the defender each keep their own copy (ShallowCopy).
/// </summary>
[Serializable]
public class BattleLogEntry
{
	public int replayId;
	public DateTime attackTime;
	public bool wasWarBattle;
	public bool wasAttackerWarMaster;
	public bool hasBeenRevenged;

	public long attackerId;
	public string attackerName;
	public int attackerXpLevel;
	public long attackerAllianceId;
	public string attackerAllianceName;
	public short attackerAllianceBanner;
	public short attackerAllianceFrame;
	public int attackerRankAfterAttack;

	public long defenderId;
	public string defenderName;
	public int defenderXpLevel;
	public long defenderAllianceId;
	public string defenderAllianceName;
	public short defenderAllianceBanner;
	public short defenderAllianceFrame;
	public int defenderRankAfterAttack;

	public int coinsStolen;
	public int suppliesStolen;
	public byte victoryPercentage;
	public short rankDelta;
	public int attackBoostPercentage;

	public UnitBase.UnitType[] usedUnits;
	public byte[] usedUnitsAmounts;
	public BattleCardBase.CardType[] usedCards;

	// The defender's reaction to the attack, set from the battle screen.
	public int ExpressionID;

	public bool isCheckedInMessageLog;
	public bool isCheckedInBattleLog;

	public BattleLogEntry ShallowCopy()
	{
		return (BattleLogEntry)MemberwiseClone();
	}
}
