/// <summary>
/// The hints the game shows once each after the tutorial; the value is sent to the server ("InGameTipShowed").
/// </summary>
public enum AdditionalInGameTip
{
	SelectionRing,
	NotInAlliance,
	UpgradeTroops,
	AttackEnemy,
	DevelopCards,
	RearmMines,
	AttackPlayer,
	WarAttack,
	NotInAllianceWar
}
