using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Wraps an IEnumerator so it can be paused or killed, runs child routines after it ends, and
/// reports with a flag saying whether it was killed.
/// </summary>
public class ManagedCoroutine
{
	private bool _isRunning;
	public bool IsRunning{ get { return _isRunning; } }

	private bool _isPaused;
	public bool IsPaused{ get { return _isPaused; } }

	private IEnumerator _coroutine;

	/// <summary>
	/// When true, this coroutine was killed before termination.
	/// </summary>
	private bool _wasKilled;

	private List<ManagedCoroutine> _childRoutines;

	/// <summary>
	/// Event called when all children and the coroutine itself have completed
	/// </summary>
	public event Action<bool> onFinished;

	/// <summary>
	/// Event called when the coroutine is paused
	/// </summary>
	public event Action onPause;

	/// <summary>
	/// Event called when the coroutine is resumed
	/// </summary>
	public event Action onResume;

	/// <summary>
	/// Flag indicating if a coroutine can continue
	/// </summary>
	private bool moveNext = false;

	/// <summary>
	/// Convenience factory method that creates a new ManagedCoroutine instance with the passed in IEnumerator
	/// </summary>
	/// <param name="routine">The IEnumerator routine to use for the coroutine</param>
	public static ManagedCoroutine Create (IEnumerator routine)
	{
		return new ManagedCoroutine (routine);
	}

	/// <summary>
	/// Convenience factory method that creates a new ManagedCoroutine instance with the passed in IEnumerator and 
	/// a flag to setting the automatic start of the coroutine
	/// </summary>
	/// <param name="routine">The IEnumerator routine to use for the coroutine</param>
	/// <param name="startImmediately">Boolean flag to set the coroutine running when it is constructed</param>    
	public static ManagedCoroutine Create (IEnumerator routine, bool startImmediately)
	{
		return new ManagedCoroutine (routine, startImmediately);
	}

	/// <summary>
	/// Constructor that is given an IEnumerator routine.
	/// Sets to auto start the coroutine.
	/// </summary>
	/// <param name="routine">The IEnumerator routine to use for the coroutine</param>
	public ManagedCoroutine (IEnumerator routine) : this (routine, true)
	{
	}

	/// <summary>
	/// Constructor that is given an IEnumerator routine and a 
	/// flag to set auto starting the coroutine.
	/// </summary>
	/// <param name="routine">The IEnumerator routine to use for the coroutine</param>
	/// <param name="startImmediately">Boolean flag to set the coroutine running when it is constructed</param>
	public ManagedCoroutine (IEnumerator routine, bool startImmediately)
	{
		_coroutine = routine;

		if (startImmediately)
		{
			// Starts straight away; the routine's first step still waits one frame.
			Start ();
		}
	}

	/// <summary>
	/// Begin the coroutine execution
	/// </summary>
	public void Start ()
	{
		_isRunning = true;
		CoroutineManager.GetInstance ().StartCoroutine (RunRoutine ());
	}

	/// <summary>
	/// Convenience property to start the coroutine running as a 
	/// Unity coroutine
	/// </summary>
	public IEnumerator StartAsCoroutine()
	{
			// Meant to be yielded by a caller that must wait until this routine, its children
			// included, has finished.
			_isRunning = true;
		yield return CoroutineManager.GetInstance ().StartCoroutine (RunRoutine ());	
	}

	/// <summary>
	/// Pause the coroutine execution
	/// </summary>
	public void Pause ()
	{
		// Pausing takes effect at the next frame check; the step already running is not
		// interrupted.
		_isPaused = true;
		if (onPause != null)
		{
			onPause ();
		}
	}

	/// <summary>
	/// Resume the coroutine execution
	/// </summary>
	public void Resume ()
	{
		_isPaused = false;
		if (onResume != null)
		{
			onResume ();
		}
	}

	/// <summary>
	/// Stop the coroutine execution. 
	/// </summary>
	public void Kill ()
	{
		_wasKilled = true;
		_isRunning = false;
		_isPaused = false;
		// Clearing the enumerator makes any MoveNext that is still pending throw, and the catch in
		// RunRoutine then ends the loop.
		_coroutine = null;
	}

	/// <summary>
	/// Kills the coroutine execution after a delay specified in seconds
	/// </summary>
	/// <param name="delayInSeconds">Delay in seconds.</param>
	public void Kill (float delayInSeconds)
	{
		// For example 1.5 s gives 1500 ms; a period of -1 makes the timer fire only once.
		int delay_ms = (int)(delayInSeconds * 1000f);

		// create a timer with no interval that will only run once.
		System.Threading.Timer timer = new System.Threading.Timer (new TimerCallback (obj =>
		{
			// The callback runs on a thread-pool thread, not Unity's main thread. The lock does
			// not cover the reads in RunRoutine.
			lock (this)
			{
				Kill ();
			}
		}), null, delay_ms, -1);
	}

	/// <summary>
	/// Method to start the coroutine sequence. Provides execution control points of the coroutine
	/// e.g. pause and stop
	/// </summary>
	/// <returns>Execution result of the coroutine</returns>
	private IEnumerator RunRoutine ()
	{
		//used to allow enough time to add child coroutines if any
		yield return null; 

		// A frame is yielded first so that children added right after construction are present
		// when the routine ends.
		while (_isRunning)
		{
			if (_isPaused)
			{
				yield return null; //No work to do so wait for next frame
			}
			else
			{
				moveNext = false;
				try
				{
					// An exception, including one after Kill has cleared the enumerator, ends the
					// routine as killed.
					moveNext = _coroutine.MoveNext (); //Call the coroutine and see if we have reached the end
				}
				catch (Exception e) //The coroutine has ended and/or was killed
				{
					Kill ();
					break;
				}


				if (moveNext)
				{
					// Yields values are passed on to Unity, so WaitForSeconds and nested
					// coroutines still work.
					yield return _coroutine.Current; 

				}
				else
				{
					// No more work. Cleanup.
					if (_childRoutines != null)
					{
						// Children run only after the parent's own steps are done, and this step
						// waits until every child has finished.
						yield return CoroutineManager.GetInstance ().StartCoroutine (RunChildRoutines ());
					}
					_isRunning = false;
				} 
			}
		}

		if (onFinished != null)
		{
			// Raised once, after both the parent and its children have ended, or on a kill.
			onFinished (_wasKilled);
		}

	}

	/// <summary>
	/// Runs the child routines of this coroutine, in the order that they were added
	/// </summary>
	private IEnumerator RunChildRoutines ()
	{
		while (_childRoutines.Count > 0)
		{
			// Children are taken from the end of the list. Because AddChildRoutine inserts at the
			// front, they run in the order they were added.
			ManagedCoroutine routine = _childRoutines [_childRoutines.Count - 1];
			_childRoutines.RemoveAt (_childRoutines.Count - 1); 
			yield return CoroutineManager.GetInstance ().StartCoroutine (routine.StartAsCoroutine ());
		}
	}

	/// <summary>
	/// Convenience method that encapsulates the steps of adding the specified routine as a child
	/// of this coroutine and then starting it as a child. Order of execution starts at the end of
	/// the child coroutine list.
	/// </summary>
	/// <param name="routine">Routine.</param>
	public ManagedCoroutine CreateAndAddChildRoutine (IEnumerator routine)
	{
		// The child is not started here; it runs from the child list when the parent finishes.
		ManagedCoroutine child = new ManagedCoroutine (routine, false);
		AddChildRoutine (child);
		return child;
	}

	/// <summary>
	/// Sets the specified routine as a child of this coroutine.
	/// </summary>
	/// <param name="routine">Routine.</param>
	public void AddChildRoutine (ManagedCoroutine routine)
	{
		if (_childRoutines == null)
		{
			_childRoutines = new List<ManagedCoroutine> ();
		}

		// Inserted at the front so that removing from the end gives first-in, first-out order.
		_childRoutines.Insert( 0, routine );
	}

	/// <summary>
	/// Removes the specified routine from the list of children of this coroutine.
	/// </summary>
	/// <param name="routine">Routine.</param>
	public void RemoveChildRoutine (ManagedCoroutine routine)
	{
		if (_childRoutines != null && _childRoutines.Count > 0)
		{
			_childRoutines.Remove (routine);
		}
	}
}
