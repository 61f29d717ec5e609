using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ** How to create a State Machine object: **
/// 
/// *** When you want to create this state machine, create the states for this state machine first and fully finish a list that 
/// will be assigned to these states before starting the state machine constructions.
/// If you do that, push state states onto the state machine after the list is fully initialized
/// to avoid pointer errors in the transitions (which reference the actual state, rather than
/// the name) ***
/// 
/// Every state object needs a name, a tick callback delegate, and optionally a callback
/// begin state and end state. All these delegates and optional functions will be written into
/// the state constructors, whether this functionality is wanted or not. 
///
/// The tick delegate is called every frame while the unit is the current state of the state 
/// machine.
/// 
/// The begin state and end state callback delegate are called before the tick delegate the
/// first time the unit is starting the state. The begin state delegate will be called as soon
/// as the unit transitions into that state, and right before the next tick that the unit will
/// execute its tick. This delegate is optional, so these optional functions can be ignored or
/// even used simultaneously with tick callbacks. The begin state delegate is used for state
/// entry events instead of in the tick function that must check if it is the first time
/// executing the tick of that state before allowing itself to execute the tick portion of its
/// state. The begin state delegate will be called after the end state delegate of the previous
/// state.
/// 
/// The end state delegate is called right when this state is going to switch to a different
/// state, or switch to exit state, or when the state machine object is destroyed. 
/// 
/// These state objects are very basic, but they are useful and versatile, they can use the
/// name prefix for their hierarchy operations by hierarchy. Their begin states, end states, and
/// tick delegate all have a minimum amount of work and contain a base function so it is fast.
/// 
/// The state object contains a list of transitions, where each transition has a state that it
/// transitions to if the transition is the highest value. Each transition has a list of fuzzy
/// logic behaviors for the corresponding states in the state machine. For these to work, and
/// for the state machine to work, there has to be an array of conditions (which is within the
/// state machine), that has the conditions that are to be passed into the state machine. See
/// below:
/// 
/// 
/// *** This is how you create a state machine: *** 
/// 
/// 1. Create a State Machine reference, and then create a list of states (add the delegates to
/// the state declarations).
/// 
/// 1.5. Set up your transitions for the states that you created in step 1. This can be done
/// after you create the state machine, but since you must set up the states before creating
/// the state machine, you might as well finish the transitions before doing that. *** YOU
/// MUST push back the states back onto the state machine if you already put them into the
/// state machine and then continued on making the states and transitions!! ***
/// 
/// 2. Create a new Conditions object (a simple float array).
/// 
/// 3. Optionally, call SetAutoState() if you want the state machine to perform states
/// automatically when the state switching conditions are met. This means that you will call
/// the state switcher in the state machine. There are many game environments where you would
/// rather control when this state machine switches its states (for instance, allow an
/// animation to complete before switching the state, or allow this state machine to be a
/// finite state machine). In those cases, you do not call the state switcher, and you move on
/// to step 5.
/// 
/// 4. Every frame, update the conditions float array in the scope of the class that is updating, then
/// call the CheckForChangeState(conditions) passing in the conditions of the class.
/// 
/// 5. Do not call the State Machine TICK in your game every frame! Instead, you should call the state machine tick whenever your
/// classes update. For instance, do not call Tick every frame, instead call it in your own attack close to the tick.
/// 
/// 及(ᵔᵕᵔ)及
/// 
/// </summary>


public class StateMachine
{	
	#region Private Members

	// List of states.
	private List<State> _states;

	// The current state that this state machine is. Is null if this state machine 
	// is within the exit state.
	private State _currentState;

	// The auto state is the current state that this state machine will be switched to if 
	// the state machine is exited.
	private State _autoState;

	#endregion
	#region Accessors
	/// <summary>
	/// Gets the current state of this state machine.
	/// </summary>
	/// <value>The state of the current.</value>
	public State CurrentState
	{
		// Null until the first switch, and null again after switching to a null state.
		get { return _currentState; }
	}

	#endregion
	#region Public Member Functions
	

	/// <summary>
	/// Default Constructor.
	/// </summary>
	public StateMachine ()
	{
		_states = new List<State>();
	}

	/// <summary>
	/// Tick the specified deltaTime.
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	public void Tick (float deltaTime)
	{
		// Does nothing while no state is current.
		if (_currentState != null)
			_currentState.Tick (deltaTime); 
	}

	/// <summary>
	/// Checks for change state. Goes through the fuzzy logic evaluations and when it has the transition that
	/// has the corresponding highest chance of evaluation, it will pick that one (sometimes not actually picking
	/// the highest one but kind of). It will then perform a switch state to go to the chosen state if it
	/// differs from the current one.
	/// </summary>
	/// <param name="conditions">Conditions.</param>
	public void CheckForChangeState (float[] conditions)
	{
		// Needs a current state; it throws before any GoToState call. Conditions are passed
		// through to every transition.
		float[] evaluation = new float[ _currentState.GetNumTransitions() ];

		for (int i = 0; i < _currentState.GetNumTransitions (); i++)
		{
			Transition t = _currentState.GetTransitionByIndex (i);
			evaluation [i] = t.EvaluateBehaviors (conditions);
		}

		// The pick is random, weighted by each transition's evaluation, so the strongest
		// transition is only the most likely choice.
		int newStateIndex = AI.FuzzyLogic.ChooseState (evaluation.Length, evaluation);

		if (newStateIndex != -1)
		{
			State next = _currentState.GetTransitionByIndex (newStateIndex).GetTransitionState ();

			// A pick that lands on the current state does not re-run EndState or BeginState.
			if ( _currentState != next )
			{
				SwitchState (next);
			}
		}
	}

	/// <summary>
	/// Pushs the state to the state list. Note: You must do this FIRST to avoid transition pointer errors.
	/// </summary>
	/// <param name="newState">New state.</param>
	public void PushState (State newState)
	{
		// Duplicates and nulls are not rejected; name lookups return the first match.
		_states.Add (newState);
	}

	/// <summary>
	/// Pushs an array of states to add to the state list. Note: You must do this FIRST to avoid transition pointer errors.
	/// </summary>
	/// <param name="states">States.</param>
	public void PushState (State[] states)
	{
		if (states != null && states.Length > 0)
		{
			for (int i = 0; i < states.Length; i++)
			{
				PushState (states [i]); 
			}
		}
	}

	/// <summary>
	/// Sets the state where the state machine will switch to on exit.
	/// </summary>
	/// <param name="auto">Auto.</param>
	public void SetAutoState (State auto)
	{
		_autoState = auto;
	}

	/// <summary>
	/// This will ignore the transition process and immediately go to the auto state.
	/// </summary>
	public void GoToAutoState ()
	{
		// A null auto state puts the machine into the exit state with CurrentState null.
		SwitchState (_autoState); 
	}

	/// <summary>
	/// Same as GoToState(name), but with an index number version.
	/// </summary>
	/// <param name="index">Index.</param>
	public void GoToState (int index)
	{
		// Indices out of range and null entries are ignored silently.
		if (index >= _states.Count || index < 0)
			return;
		else if (_states [index] == null)
			return;

		SwitchState (_states [index]);
	}

	/// <summary>
	/// This will go to the specified state passed in by the name argument if it exists, or do nothing if not found.
	/// </summary>
	/// <param name="stateName">State name.</param>
	public void GoToState (string stateName)
	{
		// Lowercased to match the stored names. The same state is entered again if it is already
		// current, running EndState and BeginState.
		stateName = stateName.ToLower();
		for (int i = 0; i < _states.Count; i++)
		{
			if (_states [i].name == stateName)
			{
				SwitchState (_states [i]); 
				return;
			}
		}
	}

	#endregion
	#region Private Member Functions

	/// <summary>
	/// Will actually switch the state into the state, or switch to the exit state (null).
	/// </summary>
	/// <param name="next">Next.</param>
	private void SwitchState (State next)
	{
		// The order is the old state's EndState with the next name, then the swap, then the new
		// state's BeginState with the previous name. Either name may be null.
		string prevStateName = null; 
		if (_currentState != null)
		{
			prevStateName = _currentState.name;

			if (_currentState.EndState != null)
				_currentState.EndState (next != null ? next.name : null);
		}

		_currentState = next;

		if (_currentState != null && _currentState.BeginState != null)
			_currentState.BeginState (prevStateName);
	}

	/// <summary>
	/// Gets the state reference from a specificed index.
	/// </summary>
	/// <returns>The state.</returns>
	/// <param name="index">Index.</param>
	public State GetState (int index)
	{
		// Throws when the index is out of range.
		return _states [index];
	}

	/// <summary>
	/// Gets he state with a certain name.
	/// </summary>
	/// <returns>The state.</returns>
	/// <param name="stateName">State name.</param>
	public State GetState (string stateName)
	{
		// Case-insensitive because stored names are lowercased; returns null when no name matches.
		stateName = stateName.ToLower();
		for (int i = 0; i < _states.Count; i++)
		{
			if (_states [i].name == stateName)
				return _states [i]; 
		}

		return null;
	}

	#endregion
}
