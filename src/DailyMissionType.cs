/// <summary>
/// What a daily mission task asks for. The names are spelled as the callers write them.
/// </summary>
public enum DailyMissionType
{
	TrainRifleMen,
	TrainGrenadiers,
	TrainAssaultaTroopers,
	TrainMissileTroopers,
	TrainParatroopers,
	TrainCars,
	TrainsTanks,
	TrainBigBoys,
	TrainMissileTanks,
	TrainHelicopters,
	TrainDrones,
	TrainGunships,
	TrainHoverTanks,
	BuildBattleCards,
	GainBullets
}
