using UnityEngine;

/// <summary>
/// Counts down by the deltaTime passed to Tick, after an optional delay.
/// </summary>
public class Timer{
	
	public delegate void TimerFinishedDelegate();
	public delegate void TimerProcessingDelegate(double currentTime, double duration);
	
	public TimerProcessingDelegate TimerProcessing;
	public TimerFinishedDelegate TimerFinished;
	
	public bool Active;
	public bool Finished;
	
	private float _duration;
	private float _currentTime;
	private float _delay;
	
	//Class constructor
	public Timer(){
		// Inactive, so Tick does nothing until Active is set.
		Active = false;
		Finished = false;
		_duration = 0f;
		_currentTime = _duration;
		_delay = 0f;
		TimerFinished = null;
		TimerProcessing = null;
	}
	
	//Class construtor
	public Timer(float delay, float duration, TimerProcessingDelegate timerProcessing, TimerFinishedDelegate timerFinished){
		_delay = delay;
		_duration = duration;
		TimerProcessing = timerProcessing;
		TimerFinished = timerFinished;
		_currentTime = _duration;
		Active = true;
	}
	
	/// <summary>
	/// Resets the time on this timer
	/// </summary>
	public void Reset(){
		// Does not reactivate or re-add a timer that has already finished.
		_currentTime = _duration;
	}
	
	/// <summary>
	/// Immediately finishes this timer
	/// </summary>
	public void Kill(){
		if(TimerFinished!=null){
			TimerFinished();
		}
		Active = false;
		Finished = true;
		TimerManager.RemoveTimer(this);
	}
	
	/// <summary>
	/// This should only be called once per frame
	/// This is normally called through TimerManager.Tick();
	/// </summary>
	/// <param name='deltaTime'>
	/// Time since last frame
	/// </param>
	public virtual void Tick(float deltaTime){
		if(Active == true){
			// The frame that ends the delay does not count down, and delay overshoot is not
			// carried over.
			if(_delay > 0){
				_delay -= deltaTime;
			}
			else {
				_currentTime -= deltaTime;
				if (_currentTime > 0){
					if (TimerProcessing!=null){
						// Reports time remaining, not time elapsed.
						TimerProcessing(_currentTime, _duration);
					}
				}
				else{
					// A zero duration finishes on the first tick after the delay.
					Kill();
				}
			}
		}
	}
}
