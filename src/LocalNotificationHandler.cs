/// <summary>
/// Local (device) notifications. The main menu clears areWeReadyForLocalNotifications on each
/// start; scheduling waits until the game has set it again.
/// </summary>
public static class LocalNotificationHandler
{
	public static bool areWeReadyForLocalNotifications;
}
