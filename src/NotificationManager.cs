/*
 * Schedules Android local notifications through EtceteraAndroid, timed from the player's stamina
 * refill, and keeps the returned IDs so CancelNotifications can withdraw them.
 */
using UnityEngine;
using System.Collections.Generic;

public static class NotificationManager 
{
	/// <summary>
	/// Accumulates across ScheduleNotifications calls; only CancelNotifications empties it.
	/// </summary>
	public static List<int> NotificationIDs = new List<int>();
	
	/// <summary>
	/// Does nothing without a player. The stamina reminder is skipped when stamina is already full,
	/// but the 21.5 and 45.5 hour reminders are still scheduled, counted from now in that case.
	/// </summary>
	public static void ScheduleNotifications()
	{
		if(ActorManager.playerExists)
		{
			System.TimeSpan timeUntilStaminaFull = ActorManager.Player.GetTimeUntilStaminaFull();
			
			//Notify Max Stamina
			if(timeUntilStaminaFull != System.TimeSpan.Zero) 
				NotificationIDs.Add(EtceteraAndroid.scheduleNotification((long)timeUntilStaminaFull.TotalSeconds,"Jane's Stamina Full!","Continue the adventure!","Jane's stamina is full! Continue the adventure!",string.Empty));
		
			//Notify 21 1/2 hours after max stamina
			NotificationIDs.Add(EtceteraAndroid.scheduleNotification((long)(timeUntilStaminaFull+System.TimeSpan.FromHours(21.5)).TotalSeconds,"Battle the hordes, retrieve the runes!","Continue the adventure!","Continue the adventure!",string.Empty));

			//Notify 45 1/2 hours after max stamina
			NotificationIDs.Add(EtceteraAndroid.scheduleNotification((long)(timeUntilStaminaFull+System.TimeSpan.FromHours(45.5)).TotalSeconds,"Battle the hordes, retrieve the runes!","Continue the adventure!","Continue the adventure!",string.Empty));
		}
	}
	
	
	public static void CancelNotifications()
	{
		// Exceptions are swallowed; one thrown mid-loop leaves the list uncleared.
		try
		{
			if(NotificationIDs!=null && NotificationIDs.Count > 0)
			{
				foreach(int id in NotificationIDs)
				{
					EtceteraAndroid.cancelNotification(id);
				}
				
				NotificationIDs.Clear();
			}
		} catch {}
	}
}
