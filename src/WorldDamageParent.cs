/*
 * Registers an AoE under uniqueID with DamageFunc and damageInterval, and adds this object's
 * collider to it. Child triggers report player entry and exit, and a counter adds the player once
 * and removes them when the last trigger is left.
 */
using UnityEngine;

public class WorldDamageParent : MonoBehaviour {
	public string uniqueID;
	public BaseAbility.DmgType damageType;
	public float damage;
	public bool damageIsPercent;
	public float damageInterval;

	private int _numEntered = 0;

	// Use this for initialization
	void Start () {
		//Create the AoE
		AoEManager.GetInstance().AddAoE(uniqueID, DamageFunc, damageInterval, false);
		AoEManager.GetInstance().AddColliderToAoE(uniqueID, this.gameObject);
	}

	public void OnEnter(PlayerActor actor) {
		if(actor != null) {
			_numEntered++;
			// Counting keeps overlapping child triggers from adding the player twice.
			if(_numEntered == 1)
				AoEManager.GetInstance().AddVictimToAoE(uniqueID, actor, true);
		}
	}

	public void OnExit(PlayerActor actor) {
		if(actor != null) {
			_numEntered--;
			
			if(_numEntered == 0)
				AoEManager.GetInstance().RemoveVictimFromAoE(uniqueID, actor);
		}
	}

	private void DamageFunc(CombatActor actor) {
		if(actor != null && actor is PlayerActor) {
			if(damageIsPercent) {
				// Five percent damage on 250 max health gives 12.5, which RoundToInt rounds to 12.
				actor.TakeDamage(null, Mathf.RoundToInt(damage / 100f * actor.Stats.MaxHealth),
									damageType, false, false, 0f);
			} else {
				actor.TakeDamage(null, Mathf.RoundToInt(damage), damageType, false, false, 0f);
			}
		}
	}
}
