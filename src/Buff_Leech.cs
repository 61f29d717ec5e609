/*
 * Builds a leech buff that replaces any other of its type, storing the leech percentage as its
 * power along with duration and particle settings. It adds no behaviour of its own to the base
 * buff.
 */
using UnityEngine;

public class Buff_Leech : Buff
{
	public Buff_Leech (string name, CombatActor affected, float duration, float leechPercent, string particleReference, Transform particleParent)
	{
		_buffType = Buff.BuffType.LEECH;
		_duplicateResponse = StatusEffect.DuplicateEffectResponse.REPLACE_BY_TYPE;
		
		_name = name;
		_affectedActor = affected;
		_affectedActorName = _affectedActor.name;
		
		_duration = duration;
		_originalDuration = duration;
		_power = leechPercent;
		
		_particleReference = particleReference;
		_particleParent = particleParent;
	}
}
