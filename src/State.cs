using System;
using System.Collections.Generic;

/// <summary>
/// State is stored in a state machine. It has an update method that is called when it is the current 
/// state. 
/// </summary>

public class State
{
	// Delegate function signature for State constructor, EnterState, ExitState
	public delegate void DelegateStateChange(string prevOrNextStateName);
	/// <summary>
	/// Receives the elapsed time the owner passes to StateMachine.Tick.
	/// </summary>
	public delegate void DelegateTick(float deltaTime);

	// List of states that this state can transition to.
	protected List<Transition> _transitions;
	/// <summary>
	/// Is called and does its corresponding delegate whenever this state is initially started.
	/// </summary>
	/// <param name="prevStateName">Name of state that was previously the current state.</param>
	public DelegateStateChange 	BeginState;

	/// <summary>
	/// Is called and executes the corresponding delegate whenever this state is ended, either if 
	/// this state is switched to a new state, the exit state, or the state machine is deleted.
	/// </summary>
	/// <param name="nextStateName">Name of the state that will be the new current state.</param>
	public DelegateStateChange 	EndState;
	/// <summary>
	/// Every frame, this state will call this func delegate if it is the current state.
	/// </summary>
	public DelegateTick 		Tick;

	/// <summary>
	/// The name of this state.
	/// </summary>
	public string name;

	#region Constructors
	/// <summary>
	/// Creates a basic state with the specified name.
	/// </summary>
	/// <param name="stateName">State name.</param>
	public State (string stateName)
	{
		// Names are lowercased so that name lookups in StateMachine ignore case.
		name = stateName.ToLower();
		// The default tick does nothing, which lets StateMachine.Tick call Tick without a null
		// check.
		Tick = BaseTick;
		_transitions = new List<Transition>();
	}

	/// <summary>
	/// Creates a state with the specified name, begin state callback func, end state callback func, and tick func.
	/// Note: The callback funcs do not have take any parameters, but the callback func can be pointed to the 
	/// state machine so that it can take in the name of the previous state that it came from, or the state
	/// that it will transition to.
	/// 
	/// This class uses an AI called Fuzzy Logic to determine the result of its transitions and could transition to appropriate states.
	/// 
	/// </summary>
	/// 
	/// In the state machine, every state has a list of transitions. Each transition has an array of behaviors and a state to transition to if the behavior is high enough.
	/// In the state machine, the floats between [-1..1] for the desires and satisfactions. -1 
	/// is the lowest and 1 is the highest. Anything within that range is valid. A negative 
	/// desire or satisfaction can actually be seen as an originally positive value, but it is 
	/// an inverted value of that original positive value. This inverted value is often times
	/// found in NOTs in the fuzzy logic evaluations. For instance, if a unit has conditions:
	/// 
	/// Rock Desirability 
	/// Hunger Satisfaction 
	/// Turret Approachability
	/// Puzzle Contentness,
	/// 
	/// all either have a range [0..1] or [-1..1], where [0..1] actually determines an inverted
	/// value to a more straight forward number  ([0..1] from 1 - [-1..1]), 
	/// 
	/// and the state switch must decide given those 4 conditions what to do, then the state must
	/// evaluate the fuzzy logic behaviors that it has by assigning all of its state behaviors evaluation (see fuzzy logic evaluation)
	/// in relation to the conditions.
	/// Then the state checks which states it can transition to that exist in the behaviors.
	/// There might be a state where a unit can 
	/// only perform the throw action when the Rock Desirability is 0.75 and the Hunger satisfaction is -0.5 and 
	/// the Turret Approachability is 0. If these conditions are met, then the state switch will 
	/// switch to that state.
	/// 
	/// Fuzzy Logic Evaluations assign [-1..1] conditions to [0..1] range and evaluates all the
	/// conditions through ANDs and ORs and NOTs of each other in relation to other conditions.
	/// It is like a truth table, but with more decisive decision making power. Since we have
	/// fuzzy decimals rather than booleans [0.0, 1.0] rather than just 0 and 1, there is more
	/// power in the decision making process and more conditions than just high and low
	/// choices. One action is a percentage chance to another and then they can be used to 
	/// evaluate a fuzzy range ([0..1]) into a decisive and appropriate state that fits within
	/// the range of the conditions.

	public State (string stateName, DelegateStateChange beginStateFunc, DelegateStateChange endStateFunc, DelegateTick tickFunc)
	{
		// Lowercased to match the case-folded lookups in StateMachine.
		name = stateName.ToLower();
		BeginState = beginStateFunc;
		EndState = endStateFunc;
		// A null tick is replaced by BaseTick so Tick is never null from construction; BeginState
		// and EndState may stay null.
		if (tickFunc != null)
			Tick = tickFunc;
		else
			Tick = BaseTick;

		_transitions = new List<Transition>();
	}

	#endregion

	/// <summary>
	/// Pushs in another transition for this state to transition to.
	/// </summary>
	/// <param name="trans">Trans.</param>
	public void PushTransition (Transition trans)
	{
		_transitions.Add (trans);
	}

	/// <summary>
	/// Pushs in an array of transitions to add to the list of transitions that this state has.
	/// </summary>
	/// <param name="newTransitions">New transitions.</param>
	public void PushTransition (Transition[] newTransitions)
	{
		// Transitions keep the order given; ChooseState returns an index into this list.
		for (int i = 0; i < newTransitions.Length; i++)
		{
			_transitions.Add (newTransitions[i]);
		}
	}

	/// <summary>
	/// Returns how many transitions this state has.
	/// </summary>
	/// <returns>The number transitions.</returns>
	public int GetNumTransitions ()
	{
		return _transitions.Count;
	}

	/// <summary>
	/// Returns a transition at a certain index.
	/// </summary>
	/// <returns>The transition by index.</returns>
	/// <param name="index">Index.</param>
	public Transition GetTransitionByIndex (int index)
	{
		// Throws when the index is out of range.
		return _transitions [index];
	}

	/// <summary>
	/// Returns a transition that transitions to a state with a certain name.
	/// </summary>
	/// <returns>The transition by state name.</returns>
	/// <param name="transitionToName">Transition to name.</param>
	public Transition GetTransitionByStateName (string transitionToName)
	{
		if (_transitions == null || _transitions.Count < 1)
			return null;
		
		for (int i = 0; i < _transitions.Count; i++)
		{
			// Compares by exact string. The argument is not lowercased here, unlike in
			// StateMachine, so mixed-case names never match.
			if (_transitions[i].GetTransitionState().name == transitionToName)
				return _transitions[i];
		}

		return null;
	}

	/// <summary>
	/// Base call for the State class. Does nothing. Is called every frame that this state is the current state of the state machine.
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	public void BaseTick (float deltaTime)
	{

	}
}
