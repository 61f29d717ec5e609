using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Initialize must run before any other member; the rest use timerList without a null check.
/// </summary>
public static class TimerManager{
	/// <summary>
	/// The list of the currently applies timers
	/// </summary>
	public static List<Timer> timerList;
	
	/// <summary>
	/// Whether or not this manager has been initialized or not
	/// </summary>
	private static bool _initialized;
	
	/// <summary>
	/// Call this to create the timer list, if it does not exist yet
	/// </summary>
	public static void Initialize(){
		if(!_initialized){
			if(timerList == null){
				timerList = new List<Timer>();
			}
			_initialized = true;
		}
	}
	
	/// <summary>
	/// Ticks the timers
	/// </summary>
	/// <param name='deltaTime'>
	/// The time between each frame
	/// </param>
	public static void Tick(float deltaTime){
		// Count is re-read each pass, so timers added by callbacks during this loop are ticked in
		// the same call.
		for(int i=0; i<timerList.Count; i++){
			// SystemTimer ignores this deltaTime and reads the clock instead.
			timerList[i].Tick(deltaTime);
		}
	}
	
	/// <summary>
	/// Removes a timer from the list of active timers
	/// </summary>
	/// <param name = "timerToRemove">
	/// The timer to remove
	/// </param>
	public static void RemoveTimer(Timer timerToRemove){
		// Removing a timer that is not listed does nothing.
		timerList.Remove(timerToRemove);
	}
	
	
	/// <summary>
	/// Adds a timer to the list of active timers
	/// </summary>
	/// <param name="timerToAdd">
	/// The timer to add
	/// </param>
	public static void AddTimer(Timer timerToAdd){
		// Keeps each timer listed at most once; the overloads below add new objects, so they skip
		// the check.
		if(!timerList.Contains(timerToAdd)){
			timerList.Add(timerToAdd);
		}
	}
	
	/// <summary>
	/// Adds a Timer to the list of active timers, and then returns it
	/// </summary>
	/// <returns>
	/// A Timer object with the custom properties
	/// </returns>
	public static Timer AddTimer(float delay, float duration, Timer.TimerProcessingDelegate timerProcessing, Timer.TimerFinishedDelegate timerFinished){
		Timer tempTimer = new Timer(delay, duration, timerProcessing, timerFinished);
		timerList.Add(tempTimer);
		return tempTimer;
	}
	
	/// <summary>
	/// Adds a SystemTimer to the list of active timers, and then returns it
	/// </summary>
	/// <returns>
	/// A SystemTimer object with the custom properties
	/// </returns>
	public static SystemTimer AddTimer(int days, int hours, int minutes, int seconds, Timer.TimerProcessingDelegate timerProcessing, Timer.TimerFinishedDelegate timerFinished){
		SystemTimer tempTimer = new SystemTimer(days, hours, minutes, seconds, timerProcessing, timerFinished);
		timerList.Add(tempTimer);
		return tempTimer;
	}
	/// <summary>
	/// The first four values set the finish time; the initial values only set the total passed to
	/// TimerProcessing.
	/// </summary>
	public static SystemTimer AddTimer(int days, int hours, int minutes, int seconds, int initialHours, int initialMinutes, int initialSeconds, Timer.TimerProcessingDelegate timerProcessing, Timer.TimerFinishedDelegate timerFinished){
		SystemTimer tempTimer = new SystemTimer(days, hours, minutes, seconds, initialHours, initialMinutes, initialSeconds, timerProcessing, timerFinished);
		timerList.Add(tempTimer);
		return tempTimer;
	}
}
