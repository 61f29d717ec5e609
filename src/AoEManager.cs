/*
 * Runs timed area damage. Each area is keyed by a string id and holds a set of trigger objects, a
 * damage callback and a per-victim timer. New areas are queued in _aoesToAdd and become active at
 * the end of the next Tick. An area whose collider list is empty when Tick reaches it is dropped.
 * Removal is deferred through _idsToRemove because the dictionary cannot change while it is being
 * enumerated. Victims stay recorded after leaving a trigger, so their timers carry over when they
 * re-enter.
 */
using UnityEngine;
using System.Collections.Generic;

public class AoEManager : MonoBehaviour {
	
	private static AoEManager _instance;
	// State
	private bool _initialized;
	private Dictionary<string, AoEContainer> _activeAoEs;
	private List<AoEContainer> _aoesToAdd;
	private List<string> _idsToRemove;
	// End State
	
	public static AoEManager GetInstance() {
		if(!_instance) {
			_instance = (AoEManager)FindObjectOfType(typeof(AoEManager));
			if(!_instance) {
				_instance = new GameObject("AoEManager").AddComponent<AoEManager>();
			}
		}
		
		return _instance;
	}
	
	void OnApplicationQuit() {
		_instance = null;
	}
	
	/// <summary>
	/// The guard makes repeated calls a no-op. Tick and the Add methods need the collections this
	/// creates.
	/// </summary>
	public void Initialize() {
		if(!_initialized) {
			_activeAoEs = new Dictionary<string, AoEContainer>();
			_aoesToAdd = new List<AoEContainer>();
			_idsToRemove = new List<string>();
			
			_initialized = true;
		}
	}
	
	public void Tick(float deltaTime) {
		if(_activeAoEs.Count > 0) {
			foreach(KeyValuePair<string, AoEContainer> kvp in _activeAoEs) {
				// A collider pruned below in this same pass empties the list, so the area is
				// removed on the following Tick.
				if(kvp.Value.colliders.Count < 1) {
					_idsToRemove.Add(kvp.Key);
				}
				else {
					if(kvp.Value.victims.Count > 0) {
						for(int i = kvp.Value.victims.Count - 1; i > -1; i--) {
							if(kvp.Value.victims[i].victim == null) {
								kvp.Value.victims.RemoveAt(i);
							}
							else {
								// The timer runs while the victim is inside the trigger, or also
								// outside when the area allows that. Damage fires only inside.
								// Example: with an interval of 1.0 and deltaTime 0.4, the timer
								// goes 0.6, 0.2, -0.2; damage lands on the third tick and the
								// timer resets to 1.0.
								if(kvp.Value.victims[i].isInAoETrigger || kvp.Value.tickIntervalWhileOutOfAoE) {
									kvp.Value.victims[i].tickTime -= deltaTime;
								}
								
								if(kvp.Value.victims[i].tickTime <= 0 && kvp.Value.victims[i].isInAoETrigger) {
									kvp.Value.damageFunction(kvp.Value.victims[i].victim);
									kvp.Value.victims[i].tickTime = kvp.Value.tickInterval;
								}
							}
						}
					}
					
					// The i-- revisits the index after RemoveAt, so consecutive destroyed
					// colliders are all pruned.
					for(int i = 0; i < kvp.Value.colliders.Count; i++) {
						if(kvp.Value.colliders[i] == null) {
							kvp.Value.colliders.RemoveAt(i);
							i--;
						}
					}
				}
			}
			
			if(_idsToRemove.Count > 0) {
				for(int i = 0; i < _idsToRemove.Count; i++) {
					_activeAoEs.Remove(_idsToRemove[i]);
				}
				_idsToRemove.Clear();
			}
		}
		
		if(_aoesToAdd.Count > 0) {
			for(int i = 0; i < _aoesToAdd.Count; i++) {
				_activeAoEs.Add(_aoesToAdd[i].id, _aoesToAdd[i]);
			}
			_aoesToAdd.Clear();
		}
	}
	
	/// <summary>
	/// A duplicate id is ignored whether it is already active or still queued. Colliders and
	/// victims can be attached to a queued area before it activates.
	/// </summary>
	public void AddAoE(string id, DelegateBank.Void_CombatActor damageFunction, float tickInterval, bool tickIntervalWhileOutOfAoE) {
		if(!_activeAoEs.ContainsKey(id)) {
			if(_aoesToAdd.Count > 0) {
				for(int i = 0; i < _aoesToAdd.Count; i++) {
					if(_aoesToAdd[i].id == id) {
						return;
					}
				}
			}
			_aoesToAdd.Add(new AoEContainer(id, damageFunction, tickInterval, tickIntervalWhileOutOfAoE));
		}
	}
	
	public void AddColliderToAoE(string id, GameObject collider) {
		if(_activeAoEs.ContainsKey(id)) {
			_activeAoEs[id].colliders.Add(collider);
		}
		else if(_aoesToAdd.Count > 0) {
			for(int i = 0; i < _aoesToAdd.Count; i++) {
				if(_aoesToAdd[i].id == id) {
					_aoesToAdd[i].colliders.Add(collider);
				}
			}
		}
	}
	
	public void AddVictimToAoE(string id, CombatActor victim, bool skipEnterDamageIfNew) {
		if(victim != null) {
			if(_activeAoEs.ContainsKey(id)) {
				_activeAoEs[id].AddVictim(victim, skipEnterDamageIfNew);
			}
			else if(_aoesToAdd.Count > 0) {
				for(int i = 0; i < _aoesToAdd.Count; i++) {
					if(_aoesToAdd[i].id == id) {
						_aoesToAdd[i].AddVictim(victim, skipEnterDamageIfNew);
					}
				}
			}
		}
	}
	
	public void RemoveVictimFromAoE(string id, CombatActor victim) {
		if(victim != null) {
			if(_activeAoEs.ContainsKey(id)) {
				_activeAoEs[id].VictimExitedTrigger(victim);
			}
			else if(_aoesToAdd.Count > 0) {
				for(int i = 0; i < _aoesToAdd.Count; i++) {
					if(_aoesToAdd[i].id == id) {
						_aoesToAdd[i].VictimExitedTrigger(victim);
					}
				}
			}
		}
	}
	
	private class AoEVictimContainer {
		public CombatActor victim;
		public float tickTime;
		public bool isInAoETrigger;
	}
	
	private class AoEContainer {
		public string id;
		public List<AoEVictimContainer> victims;
		public List<GameObject> colliders;
		public DelegateBank.Void_CombatActor damageFunction;
		public float tickInterval;
		public bool tickIntervalWhileOutOfAoE;
		
		public AoEContainer(string id, DelegateBank.Void_CombatActor damageFunction, float tickInterval, bool tickIntervalWhileOutOfAoE){
			this.id = id;
			this.damageFunction = damageFunction;
			this.tickInterval = tickInterval;
			this.tickIntervalWhileOutOfAoE = tickIntervalWhileOutOfAoE;
			victims = new List<AoEVictimContainer>();
			colliders = new List<GameObject>();
		}
		
		/// <summary>
		/// A returning victim is only marked inside again. Its timer is kept and it takes no enter
		/// damage. A new victim starts with a full interval and takes immediate damage unless
		/// skipEnterDamageIfNew is set.
		/// </summary>
		public void AddVictim(CombatActor actor, bool skipEnterDamageIfNew) {
			bool alreadyVictim = false;
			for(int i = 0; i < victims.Count; i++) {
				if(victims[i].victim == actor) {
					victims[i].isInAoETrigger = true;
					alreadyVictim = true;
					break;
				}
			}
			
			if(!alreadyVictim) {
				AoEVictimContainer newVictim = new AoEVictimContainer();
				newVictim.victim = actor;
				newVictim.tickTime = tickInterval;
				newVictim.isInAoETrigger = true;
				victims.Add(newVictim);
				
				if(!skipEnterDamageIfNew) {
					damageFunction(actor);
				}
			}
		}
		
		/// <summary>
		/// The victim entry is kept so its timer persists. An actor that is not recorded is
		/// ignored.
		/// </summary>
		public void VictimExitedTrigger(CombatActor actor) {
			for(int i = 0; i < victims.Count; i++) {
				if(victims[i].victim == actor) {
					victims[i].isInAoETrigger = false;
					break;
				}
			}
		}
	}
}
