/*
 * Base for NPCs without combat. It builds a state machine with Idle and Wander states, keeps the
 * actor's layer in step with the current quest objective, and moves the actor between wander
 * points with its nav agent. Initialize subscribes it to QuestManager's objective-begin event and
 * registers it with ActorManager; OnDestroy removes the event handler. Subclasses extend states
 * and animations through the virtual initializers and drive the machine through GoToState and
 * IsInState.
 */
using UnityEngine;
using System;

public class NonCombatActor : BaseActor {
	
	protected const float _wanderCheckInterval = 1f;
	
	public UnityEngine.Transform[] wanderLocations;
	public QuestManager.QuestObjective minimumQuestBeforeVisible;
	
	protected StateMachine _stateMachine;
	
	protected float _currentWanderCheckInterval;
	protected int _currentWanderIdx;
	
	protected bool _canWander = false;
	protected bool _isVisible = true;
	
	public override void Initialize() {
		
		base.Initialize ();
		
		InitializeStates();
		// Clearing the flag first makes SetVisible run its body, so the NPC layer is always
		// assigned at startup.
		_isVisible = false;
		SetVisible();
		// The story may not have reached this actor yet when the level loads.
		if ((int)QuestManager.currentQuestObjective < (int)this.minimumQuestBeforeVisible) {
			SetInvisible();
			DisableNavAgent();
		}
		
		// Wandering needs at least two points, because the current point is given no weight when
		// the next one is picked.
		if (wanderLocations != null && wanderLocations.Length > 1) {
			_canWander = true;
		}
		
		// This must come after InitializeStates, because GoToState ignores calls while the machine
		// is null.
		GoToState("Idle");
		
		QuestManager.onQuestBeginEvent += OnQuestBegin;
		ActorManager.GetInstance().AddActiveActor(this);
	}
	
	protected override void InitializeAnimations()
	{
		ANIM_MOVEMENT = "Walk";
		ANIM_IDLE = "Idle2";
	}
		
	protected virtual void InitializeStates() {
		
		_stateMachine = new StateMachine();
	
		State[] newStates = new State[]{
			new State("Idle", IdleBeginState, IdleEndState, IdleTick),
			new State("Wander", WanderBeginState, WanderEndState, WanderTick)
		};
		
		_stateMachine.PushState(newStates);
		
		_stateMachine.SetAutoState(newStates[0]);
	}
	
	protected void OnDestroy() {
		QuestManager.onQuestBeginEvent -= OnQuestBegin;
	}
	
	protected virtual void OnQuestBegin(QuestManager.QuestObjective objective) {
		if ((int)objective < (int)this.minimumQuestBeforeVisible) {
			SetInvisible();
			DisableNavAgent();
		}
		else {
			SetVisible();
			EnableNavAgent();
		}
	}
		
	public override void Tick (float deltaTime) {
		_stateMachine.Tick(deltaTime);
	}
	
	public override void SetVisible() {
		if (_isVisible == false) {
			_isVisible = true;
		
			SoldaTia.SetLayerRecursively(this.gameObject, Constants.NPC_LAYER);
			
			if (blobShadow) {
				blobShadow.layer = Constants.PARTICLE_LAYER;
			}
		}
	}
	
	public override void SetInvisible() {
		if (_isVisible == true) {
			_isVisible = false;
			
			SoldaTia.SetLayerRecursively(this.gameObject, Constants.CULLED_LAYER);
		}
	}
	
	public void GoToState(string stateName) {
		if (_stateMachine != null) {
			_stateMachine.GoToState(stateName);
		}
	}
	
	public bool IsInState(string stateName) {
		if (_stateMachine == null) {
			return false;
		}
		
		// Only the argument is lowercased, so a match requires the current state's name to be
		// lowercase already.
		stateName = stateName.ToLower();
		
		if (_stateMachine.CurrentState.name == stateName) {
			return true;
		}
		
		return false;
	}
	
	public void IdleBeginState(string prevStateName){
		AnimationComponent.CrossFade(ANIM_IDLE, 0.2f);
		_currentWanderCheckInterval = _wanderCheckInterval;
	}
	
	public void IdleTick(float deltaTime){
		
		if (!_isVisible) {
			return;
		}
		
		if (_canWander) {	
			
			// The countdown drops by deltaTime each tick. Once it is at or below zero, it resets
			// to 1 and SoldaTia.RollForSuccess(0.4f) decides whether to start wandering.
			if (_currentWanderCheckInterval <= 0) {
				_currentWanderCheckInterval = _wanderCheckInterval;
				if (SoldaTia.RollForSuccess(0.4f)) {
					GoToState("Wander");
					return;
				}
			}
			else {
				_currentWanderCheckInterval -= deltaTime;
			}
		}
	}
	public void IdleEndState(string nextStateName){}
	
	public void WanderBeginState(string prevStateName){
		
		AnimationComponent.CrossFade(ANIM_MOVEMENT, 0.2f);
		
		if (wanderLocations != null && wanderLocations.Length > 1) {
			// Example with three points and _currentWanderIdx 1: the weights are 1, 0, 1. The
			// index starts at 0, so the first wander gives point 0 no weight.
			float[] weights = new float[wanderLocations.Length];
			for (int i = 0; i < wanderLocations.Length; i++) {
				if (i == _currentWanderIdx) {
					continue;
				}
				weights[i] = 1;
			}		
			
			_currentWanderIdx = AI.FuzzyLogic.ChooseState(weights.Length, weights, true);
			_navAgent.SetDestination(wanderLocations[_currentWanderIdx].position);
			
		}
	}
	public void WanderTick(float deltaTime){
		if (Vector3.Distance(transform.position, _navAgent.destination) <= _navAgent.stoppingDistance) {
			GoToState("Idle");
		}
	}
	public void WanderEndState(string nextStateName){}
	
}
