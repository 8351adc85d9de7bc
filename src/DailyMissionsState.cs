/// <summary>
/// Daily missions phase: running, ended but still claimable, then cooldown.
/// </summary>
public enum DailyMissionsState
{
	MissionsStarted,
	MissionsTimeEndedButClaimable,
	CooldownOn
}
