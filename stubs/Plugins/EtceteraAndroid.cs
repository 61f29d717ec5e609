// Stand-in for the Android notifications plugin (EtceteraAndroid) that NotificationManager uses.
// There is no device to show them: scheduled notifications are kept in memory under the id
// handed back, until cancelled.
using System.Collections.Generic;

public static class EtceteraAndroid
{
	private static int _lastId;
	private static readonly Dictionary<int, string> _scheduled = new Dictionary<int, string>();

	/// <summary>
	/// Schedules a notification secondsFromNow seconds ahead and returns its id.
	/// </summary>
	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData)
	{
		_lastId++;
		_scheduled[_lastId] = title;
		return _lastId;
	}

	public static void cancelNotification(int notificationId)
	{
		_scheduled.Remove(notificationId);
	}
}
