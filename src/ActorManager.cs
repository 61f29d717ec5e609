/*
 * Keeps the player and a list of registered actors for the scene, and answers targeting queries
 * against that list. Callers reach the single instance through GetInstance, then call Initialize
 * before PostInitialize, and call Initialize before anything that touches the actor list. Tick
 * advances the player and then every registered actor. During that pass it prunes destroyed
 * entries and destroys actors flagged needFree. The query methods skip null, freed and dead
 * entries, then filter by distance and by the dot product between a facing direction and the
 * direction to each actor.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActorManager : MonoBehaviour {
	
	/// <summary>
	/// Set lazily by Player. playerExists reads it directly, so it reports false until something
	/// has accessed Player.
	/// </summary>
	private static PlayerActor _playerInstance;
	public static Constants.SpawnLocation SpawnPoint;
	private List<BaseActor> _activeActors;
	private int _totalEnemies;
	private static ActorManager _instance = null;
	
	public static bool playerExists {
		get {return _playerInstance != null;}
	}
	
	/// <summary>
	/// Looks for an existing PlayerActor in the scene first. If none is found, it instantiates the
	/// prefab loaded from Resources, so reading this property can spawn the player.
	/// </summary>
	public static PlayerActor Player {
		get {
			if(!_playerInstance) {
				_playerInstance = (PlayerActor)FindObjectOfType(typeof(PlayerActor));
				if(!_playerInstance) {
					_playerInstance = ((GameObject)Instantiate(Resources.Load("Characters/MainCharacter/MainChar"))).GetComponent<PlayerActor>();
				}
			}
			return _playerInstance;
		}
	}
	
	/// <summary>
	/// Returns the instance found in the scene, or creates a new GameObject carrying this component
	/// when the scene has none.
	/// </summary>
	public static ActorManager GetInstance() {
		if(!_instance) {
			_instance = (ActorManager)FindObjectOfType(typeof(ActorManager));
			if(!_instance) {
				_instance = new GameObject("ActorManager").AddComponent<ActorManager>();
			}
		}
		
		return _instance;
	}
	
	/// <summary>
	/// Clears the static references so a later lookup searches the scene again instead of holding
	/// objects from the ended session.
	/// </summary>
	void OnApplicationQuit() {
		_instance = null;
		_playerInstance = null;
	}
	
	/// <summary>
	/// Replaces the actor list, so any actors registered before this call are dropped. Non-combat
	/// actors are not added to the list; they are only initialized here.
	/// </summary>
	public void Initialize() {
		_totalEnemies = 0;
		_activeActors = new List<BaseActor>();
		
		Player.Initialize();
		
		NonCombatActor[] ncas = (NonCombatActor[])FindObjectsOfType(typeof(NonCombatActor));
		if(ncas != null && ncas.Length > 0) {
			for(int i = 0; i < ncas.Length; i++) {
				ncas[i].Initialize();
			}
		}
	}
	
	public void PostInitialize() {
		Player.PostInitialize();
		
		NonCombatActor[] ncas = (NonCombatActor[])FindObjectsOfType(typeof(NonCombatActor));
		if(ncas != null && ncas.Length > 0) {
			for(int i = 0; i < ncas.Length; i++) {
				ncas[i].PostInitialize();
			}
		}
	}
	
	/// <summary>
	/// Null and duplicate actors are ignored, so registering the same actor twice has no effect.
	/// </summary>
	public void AddActiveActor(BaseActor actor) {
		if(actor != null && !_activeActors.Contains(actor)) {
			_activeActors.Add(actor);
		}
	}
	
	public void RemoveActiveActor(BaseActor actor) {
		if(actor != null) {
			_activeActors.Remove(actor);
		}
	}
	
	public void Tick(float deltaTime) {
		Player.Tick(deltaTime);
		
		// The loop walks backwards so RemoveAt does not shift unvisited entries. The Unity == null
		// check also catches actors whose GameObject has already been destroyed.
		for(int i = _activeActors.Count - 1; i > -1; i--) {
			if(_activeActors[i] == null) {
				_activeActors.RemoveAt(i);
			}
			else if(_activeActors[i].needFree) {
				Destroy(_activeActors[i].gameObject);
				_activeActors.RemoveAt(i);
			}
			else {
				_activeActors[i].Tick(deltaTime);
			}
		}
	}
	
	public int GetActiveEnemyCount() {
		if(_activeActors.Count > 0) {
			int count = 0;
			for(int i = 0; i < _activeActors.Count; i++) {
				if(_activeActors[i] != null && _activeActors[i] is Enemy && !((Enemy)_activeActors[i]).IsDead()) {
					count++;
				}
			}
			return count;
		}
		return 0;
	}
	
	/// <summary>
	/// Returns null when the list is empty. When actors exist but none are live enemies, it returns
	/// an empty array instead.
	/// </summary>
	public Enemy[] GetActiveEnemies() {
		if(_activeActors != null && _activeActors.Count > 0) {
			List<Enemy> foundEnemies = new List<Enemy>();
			for(int i = 0; i < _activeActors.Count; i++) {
				if(_activeActors[i] != null && _activeActors[i] is Enemy && !((Enemy)_activeActors[i]).IsDead()) {
					foundEnemies.Add((Enemy)_activeActors[i]);
				}
			}
			return foundEnemies.ToArray();
		}
		return null;
	}
	
	public BaseActor GetActorByName(string name) {
		if(!string.IsNullOrEmpty(name) && _activeActors.Count > 0) {
			for(int i = 0; i < _activeActors.Count; i++) {
				if(_activeActors[i].gameObject.name == name) {
					return _activeActors[i];
				}
			}
		}
		return null;
	}
	
	public InteractableActor GetNearestInteractableActor(Vector3 pos) {
		InteractableActor foundActor = null;
		if(_activeActors.Count > 0) {
			// Starting the minimum at the interact range means only actors strictly closer than
			// that range can be returned; otherwise the result is null.
			float minDistance = Constants.INTERACT_RANGE;
			for(int i = 0; i < _activeActors.Count; i++) {
				if(_activeActors[i] is InteractableActor) {
					float distance = Vector3.Distance(pos, _activeActors[i].transform.position);
					if(distance < minDistance) {
						minDistance = distance;
						foundActor = (InteractableActor)_activeActors[i];
					}
				}
			}
		}
		return foundActor;
	}
	
	public void ShowAllActiveEnemies() {
		if(_activeActors.Count > 0) {
			for(int i = 0; i < _activeActors.Count; i++) {
				if(_activeActors[i] is Enemy) {
					_activeActors[i].SetVisible();
				}
			}
		}
	}
	
	public void HideAllActiveEnemies() {
		if(_activeActors.Count > 0) {
			for(int i = 0; i < _activeActors.Count; i++) {
				if(_activeActors[i] is Enemy) {
					_activeActors[i].SetInvisible();
				}
			}
		}
	}
	
	public void PutAllActiveEnemiesInState(string stateName) {
		if(!string.IsNullOrEmpty(stateName) && _activeActors.Count > 0) {
			for(int i = 0; i < _activeActors.Count; i++) {
				if(_activeActors[i] is Enemy) {
					Enemy e = (Enemy)_activeActors[i];
					if(!e.IsDead()) {
						e.GoToState(stateName);
					}
				}
			}
		}
	}
	
	public CombatActor GetEnemyBestLineOfSight(Vector3 pos, Vector3 direction, float minimumDotProduct = 0.5f) {
		return GetEnemyBestLineOfSight(pos, direction, minimumDotProduct, Constants.MAX_SIGHT_RANGE);
	}
	
	/// <summary>
	/// Scores each live, mortal combat actor within maxRange by the dot product of direction with
	/// the unit vector toward it. Example: the current best has a dot of 0.8 at 10 units. A
	/// candidate at 0.85 and 15 units is skipped, because it is within 0.1 of the best and farther
	/// away. A candidate at 0.75 and 5 units replaces the target because it is close in dot and
	/// nearer, but bestDot stays at 0.8.
	/// </summary>
	public CombatActor GetEnemyBestLineOfSight(Vector3 pos, Vector3 direction, float minimumDotProduct, float maxRange) {
		float bestDot = -5.0f;
		CombatActor bestCA = null;
		for(int i = 0; i < _activeActors.Count; i++) {
		  if(_activeActors[i] != null && !_activeActors[i].needFree && _activeActors[i] is CombatActor) {
				CombatActor ca = (CombatActor)_activeActors[i];
				if(ca.IsDead() || ca.IsImmortal) {
					continue;
				}
				
				float distanceBtw = Vector3.Distance(pos, ca.transform.position);
				if(distanceBtw > maxRange) {
					continue;
				}
				
				float dp = Vector3.Dot(direction, Vector3.Normalize(ca.transform.position - pos));
				if(dp >= minimumDotProduct) {
					if(bestCA == null) {
						bestCA = ca;
						bestDot = dp;
					}
					else {
						// This branch applies only when minimumDotProduct lets negative dots
						// through. Between two such targets the closer one wins, whatever their
						// dots.
						if(dp < 0 && bestDot < 0) {
							if(distanceBtw < Vector3.Distance(pos, bestCA.transform.position)) {
								bestCA = ca;
								bestDot = dp;
							}
						}
						else if(dp > bestDot) {
							// is the dot product in range
							// if it's in range, is the distance better in favor of the preferred?
							if(Mathf.Abs(dp - bestDot) <= 0.1f && distanceBtw > Vector3.Distance(pos, bestCA.transform.position)) {
								continue;
							}
							bestCA = ca;
							bestDot = dp;
						}
						else {
							// check if they're within 0.1 of each other
							if(Mathf.Abs(dp - bestDot) <= 0.1f) {
								// if so, check the distance
								if(distanceBtw < Vector3.Distance(pos, bestCA.transform.position)) {
									bestCA = ca;
								}
							}
						}
					}
				}
			}
		}
		return bestCA;
	}
	
	public CombatActor GetNearestEnemy(Vector3 pos) {
		return GetNearestEnemy(pos, Constants.MAX_SIGHT_RANGE);
	}

	public CombatActor GetNearestEnemy(Vector3 pos, float range) {
		return GetNearestEnemy(pos, range, null);
	}
	
	/// <summary>
	/// bestDist starts at range and the comparison uses &lt;=, so an actor exactly at the range
	/// limit qualifies. On equal distances, the actor later in the list wins.
	/// </summary>
	public CombatActor GetNearestEnemy(Vector3 pos, float range, CombatActor exclude) {
		float bestDist = range;
		CombatActor bestCA = null;
		for(int i = 0; i < _activeActors.Count; i++) {
			if(_activeActors[i] != null && !_activeActors[i].needFree && _activeActors[i] != exclude && _activeActors[i] is CombatActor) {
				CombatActor ca = (CombatActor)_activeActors[i];
				if(ca.IsDead() || ca.IsImmortal) {
					continue;
				}
				
				float dist = Vector3.Distance(pos, _activeActors[i].transform.position);
				if(dist <= bestDist) {
					bestDist = dist;
					bestCA = (CombatActor)_activeActors[i];
				}
			}
		}
		return bestCA;
	}
	
	public float GetNearestEnemyDistance(Vector3 pos) {
		// This large value is returned when no live combat actor is registered, so callers can
		// treat it as "none nearby".
		float dist = 1000000.0f;
		for(int i = 0; i < _activeActors.Count; i++) {
			if(_activeActors[i] != null && !_activeActors[i].needFree && _activeActors[i] is CombatActor) {
				if(((CombatActor)_activeActors[i]).IsDead()) {
					continue;
				}
				
				float tmpDist = Vector3.Distance(pos, _activeActors[i].transform.position);
				if(tmpDist < dist) {
					dist = tmpDist;
				}
			}
		}
		return dist;
	}
	
	/// <summary>
	/// Returns null rather than an empty array when nothing is in range or the list is empty.
	/// </summary>
	public CombatActor[] GetAllEnemiesInRange(Vector3 centerPos, float range) {
		if(_activeActors.Count < 1) {return null;}
		
		List<CombatActor> targets = new List<CombatActor>();
		
		for(int i = 0; i < _activeActors.Count; i++) {
			if(_activeActors[i] != null && !_activeActors[i].needFree && _activeActors[i] is CombatActor) {
				if(((CombatActor)_activeActors[i]).IsDead()) {
					continue;
				}
				
				if(Vector3.Distance(centerPos, _activeActors[i].transform.position) <= range) {
					targets.Add((CombatActor)_activeActors[i]);
				}
			}
		}
		
		if(targets.Count < 1) {
			return null;
		}
		return targets.ToArray();
	}
	
	public CombatActor[] GetEnemiesInFrontOfActor(Vector3 startPoint, Vector3 forward, float range, float minimumLineOfSight) {
		if(_activeActors.Count < 1) {return null;}
		
		List<CombatActor> targets = new List<CombatActor>();
		
		for(int i = 0; i < _activeActors.Count; i++) {
			if(_activeActors[i] != null && !_activeActors[i].needFree && _activeActors[i] is CombatActor) {
				if(((CombatActor)_activeActors[i]).IsDead()) {
					continue;
				}

				// Distance is measured to the nearest point on the actor's collider bounds, while
				// facing uses the actor's transform position.
				float distance = Vector3.Distance(startPoint, _activeActors[i].collider.ClosestPointOnBounds(startPoint));

				// Actors within 1 unit are always hit. Between 1 and range, an actor must be in
				// front (dot >= 0) and either within 2 units or at or above minimumLineOfSight.
				// Example: with a minimum of 0.7, an actor 1.5 units away at dot 0.1 is included,
				// but at 3 units it is excluded.
				if(distance <= 1.0f) {
					targets.Add((CombatActor)_activeActors[i]);
				}
				else if(distance <= range) {
					float lineOfSight = Vector3.Dot(forward, Vector3.Normalize(_activeActors[i].transform.position - startPoint));
					if(lineOfSight >= 0) {
						if(distance <= 2.0f || lineOfSight >= minimumLineOfSight) {
							targets.Add((CombatActor)_activeActors[i]);
						}
					}
				}
			}
		}
		
		if(targets.Count < 1) {
			return null;
		}
		return targets.ToArray();
	}
	
	public void AddToEnemyTotal(int numEnemiesToAdd) {
		_totalEnemies += numEnemiesToAdd;
	}
}
