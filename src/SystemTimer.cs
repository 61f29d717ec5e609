using System;
using UnityEngine;

/// <summary>
/// Counts against DateTime.Now, so time passes while the game is paused, at any time scale, and
/// outside the game.
/// </summary>
public class SystemTimer : Timer{
	
	private TimeSpan _current;
	private TimeSpan _duration;
	private DateTime _finishTime;
	private float _currentUpdateTime;
	
	public SystemTimer(int days, int hours, int minutes, int seconds, TimerProcessingDelegate timerProcessing, TimerFinishedDelegate timerFinished){
		_duration = new TimeSpan(days, hours, minutes, seconds);
		_finishTime = DateTime.Now.Add(_duration);
		TimerProcessing = timerProcessing;
		TimerFinished = timerFinished;
		Active = true;
		Finished = false;
		// Starting at 1 makes the first Tick report progress at once rather than a second later.
		_currentUpdateTime = 1f;
	}
	
	public SystemTimer(int days, int hours, int minutes, int seconds, int initialHours, int initialMinutes, int initialSeconds, TimerProcessingDelegate timerProcessing, TimerFinishedDelegate timerFinished){
		// The reported total comes from the initial values, not the finish time. Finish in 30
		// minutes with initialHours 1 reports 1800 of 3600 seconds.
		_duration = new TimeSpan(initialHours, initialMinutes, initialSeconds);
		_finishTime = DateTime.Now.Add(new TimeSpan(days, hours, minutes, seconds));
		TimerProcessing = timerProcessing;
		TimerFinished = timerFinished;
		Active = true;
		Finished = false;
		_currentUpdateTime = 1f;
	}
	
	public void ResetTimer(int days, int hours, int minutes, int seconds, TimerProcessingDelegate timerProcessing, TimerFinishedDelegate timerFinished){
		_duration = new TimeSpan(days, hours, minutes, seconds);
		_finishTime = DateTime.Now.Add(_duration);
		TimerProcessing = timerProcessing;
		TimerFinished = timerFinished;
		Active = true;
		Finished = false;
		_currentUpdateTime = 1f;
		// AddTimer skips duplicates, so resetting a timer that is still listed is harmless.
		TimerManager.AddTimer(this);
	}
	
	/// <summary>
	/// You can call this to let the timer calculate things like finish times, and call finished events
	/// </summary>
	/// <param name='deltaTime'>
	/// Not used in this function
	/// </param>
	public override void Tick(float deltaTime){
		if(Active == true){
			_current = GetTimeLeft();
			if(_current.TotalSeconds > 0){
				// Throttled by scaled frame time, so progress reports roughly once per scaled
				// second and stop at time scale 0 while the clock runs on.
				_currentUpdateTime += Time.deltaTime;
				if(_currentUpdateTime >= 1){
					if(TimerProcessing != null){
						TimerProcessing(_current.TotalSeconds, _duration.TotalSeconds);
					}
					_currentUpdateTime = 0f;
				}
			}
			else{
				Active = false;
				Finished = true;
				// Removed before TimerFinished runs, so the callback can call ResetTimer and be
				// listed again.
				TimerManager.RemoveTimer(this);
				if(TimerFinished != null){
					TimerFinished();
				}
			}
		}
	}
	
	/// <summary>
	/// Cancels this timer
	/// </summary>
	/// <param name="finishOnCancel">
	/// Finishes the timer before it cancels out
	/// </param>
	public void CancelTimer(bool finishOnCancel){
		// The callback runs before the state is cleared, so it still sees Active as true.
		if(finishOnCancel && TimerFinished!=null){
			TimerFinished();
		}
		Active = false;
		Finished = true;
		TimerFinished = null;
		TimerProcessing = null;
		TimerManager.RemoveTimer(this);
	}
	
	/// <summary>
	/// Gets the time left
	/// </summary>
	/// <returns>
	/// A TimeSpan object, containing the time until this timer finishes, in hours, minutes and seconds
	/// </returns>
	public TimeSpan GetTimeLeft(){
		DateTime tmp = _finishTime;
		// Rebuilding from its parts drops ticks below one millisecond.
		tmp = new DateTime(tmp.Year, tmp.Month, tmp.Day, tmp.Hour, tmp.Minute, tmp.Second, tmp.Millisecond);
		return tmp.Subtract(DateTime.Now);
	}
}
