// In the state machine, every state has a list of transitions. Each transition has an array of behaviors and a state to transition to if the behavior is high enough.

public class Transition
{
	// Each index in this array represents a behaviour. The value at an index 
	// determines if the corresponding behaviour is 'weak' or 'strong'.
	private float[] _behaviors;

	// State to transition to if this transition is used. 
	private State _transitionTo;

	// Resulting float after the fuzzy logic has its results.
	private float _behaviorResult;

	/// <summary>
	/// Creates a Transition with the state that it will transition to and an array of floats that determine 
	/// whether or not to use this state through fuzzy logic.
	/// </summary>
	/// <param name="transitionTo">Transition to.</param>
	/// <param name="behaviors">Behaviors.</param>
	public Transition (State transitionTo, float[] behaviors)
	{
		_transitionTo = transitionTo;
		// Stores the caller's array itself; MindWarp later changes its values in place, so sharing
		// one array between transitions ties them together.
		_behaviors = behaviors;
	}

	/// <summary>
	/// Returns the transition state.
	/// </summary>
	/// <returns>The transition state.</returns>
	public State GetTransitionState ()
	{
		return _transitionTo;
	}

	/// <summary>
	/// Evaluates the behaviors. Using fuzzy logic on the conditions and behaviors given, it will return the results after the behaviors are processed.
	/// </summary>
	/// <returns>The results</returns>
	/// <param name="conditions">Conditions.</param>
	public float EvaluateBehaviors (float[] conditions)
	{
		// The length of _behaviors must be 2 to the power of conditions.Length, or the result is
		// always 0.
		_behaviorResult = AI.FuzzyLogic.EvaluateBehaviorMatrix (conditions.Length, conditions, _behaviors.Length, _behaviors);
		// Cached so that WarpBehavior can measure its error against the last evaluation.
		return _behaviorResult;
	}

	/// <summary>
	/// Warps this behavior.
	/// </summary>
	/// <param name="conditions">Conditions.</param>
	/// <param name="desired">Desired.</param>
	public void WarpBehavior (float[] conditions, float desired)
	{
		// Uses the result of the most recent EvaluateBehaviors call; if it was never called, the
		// cached value is 0.
		float delta = desired - _behaviorResult;
		// The sign of the delta chooses whether the matching behaviors are pushed up or down.
		AI.FuzzyLogic.MindWarp (conditions.Length, conditions, _behaviors.Length, ref _behaviors, delta);
	}
}
