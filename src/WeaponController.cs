/*
 * Reports each CombatActor that enters or stays in this trigger to the target, as OnMainHandHit or
 * OnOffHandHit by isOffHandWeapon. It reports each actor at most once between Activate and
 * Deactivate.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponController : MonoBehaviour {

	public GameObject target;
	
	public bool isOffHandWeapon = false;
	
	/// <summary>
	/// Hits count only while this is true, that is, between Activate and Deactivate.
	/// </summary>
	private bool _active = false;
	
	private List<CombatActor> _actorsHit;
	
	
	public void Activate() {
		this._active = true;
		
		if(_actorsHit == null) {
			_actorsHit = new List<CombatActor>();
		}
	}
	
	/// <summary>
	/// Call Activate first, because the hit list is only created there.
	/// </summary>
	public void Deactivate() {
		this._active = false;
		
		_actorsHit.Clear();
	}
	
	void OnTriggerEnter(Collider other) {
		if(_active && target) {
			
			if(other.GetComponent<CombatActor>() != null)
				HandleActor(other.GetComponent<CombatActor>());
		}
	}
	
	void OnTriggerStay(Collider other) {
		if(_active && target) {
			
			if(other.GetComponent<CombatActor>() != null)
				HandleActor(other.GetComponent<CombatActor>());
		}
		
	}
	
	private void HandleActor(CombatActor actor) {
		// The list, cleared on Deactivate, keeps OnTriggerStay from reporting the same actor on
		// every physics step.
		if(!_actorsHit.Contains(actor)) {
			
			if(!isOffHandWeapon)
				target.SendMessage("OnMainHandHit",actor,SendMessageOptions.DontRequireReceiver);
			else
				target.SendMessage("OnOffHandHit",actor,SendMessageOptions.DontRequireReceiver);
				
			_actorsHit.Add(actor);
		}
	}
	
}
