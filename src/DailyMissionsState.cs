public enum DailyMissionsState
{
}
