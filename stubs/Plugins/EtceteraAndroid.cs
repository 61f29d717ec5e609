// Stand-in for the Android notifications plugin (EtceteraAndroid) that NotificationManager uses.
// There is no device to show them: scheduling hands back a new id and shows nothing, so cancelling
// has nothing to take away.
public static class EtceteraAndroid
{
	private static int _lastId;

	/// <summary>
	/// Schedules a notification secondsFromNow seconds ahead and returns its id.
	/// </summary>
	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData)
	{
		return ++_lastId;
	}

	public static void cancelNotification(int notificationId)
	{
	}
}
