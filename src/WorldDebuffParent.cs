/*
 * Counts player entries and adds the player to the AoE named uniqueID only on the first entry;
 * OnExit does nothing.
 */
using UnityEngine;

public class WorldDebuffParent : MonoBehaviour {
	public string uniqueID;
	public BaseAbility.DmgType damageType;
	public float damage;
	public bool damageIsPercent;
	public float damageInterval;
	
	private int _numEntered = 0;
	
	void Start () {
	}
	
	public void OnEnter(PlayerActor actor) {
		if(actor != null) {
			_numEntered++;
			if(_numEntered == 1)
				AoEManager.GetInstance().AddVictimToAoE(uniqueID, actor, true);
		}
	}

	public void OnExit(PlayerActor actor) {
	}
}
