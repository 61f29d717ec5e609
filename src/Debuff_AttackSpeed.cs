/*
 * Slows the affected actor's raw attack speed by a flat amount for a limited time, subtracting
 * power on add and returning it on removal. A new one replaces an active one by type.
 */
using UnityEngine;

public class Debuff_AttackSpeed : Debuff
{
	/// <summary>
	/// Flat attack speed points taken off with the percent flag false, unlike the armor debuff.
	/// </summary>
	public const float SPEED_AMOUNT= 25f;
	
	/// <summary>
	/// Default duration for the constructor that takes none.
	/// </summary>
	private const float MAX_DURATION = 10f;
	private const int	MAX_STACKS = 1;

	//	CONSTRUCTORS
	public Debuff_AttackSpeed(CombatActor affected, string particleReference, Transform particleParent)
	{
		_name = "Attack Speed";
		_debuffType = Debuff.DebuffType.ATTACK_SPEED;
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = MAX_DURATION;
		_duration = MAX_DURATION;
		
		_particleReference = particleReference;
		_particleParent = particleParent;
		
		_power = SPEED_AMOUNT;
	}
	
	public Debuff_AttackSpeed(CombatActor affected, float duration, string particleReference, Transform particleParent)
	{
		_name = "Attack Speed";
		_debuffType = Debuff.DebuffType.ATTACK_SPEED;
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = duration;
		_duration = duration;
		
		_particleReference = particleReference;
		_particleParent = particleParent;
		
		_power = SPEED_AMOUNT;
	}
	
	/// <summary>
	/// Only this constructor sets the amount; the others use SPEED_AMOUNT.
	/// </summary>
	public Debuff_AttackSpeed(CombatActor affected, float duration, float power
	                        , string particleReference, Transform particleParent)
	{
		_name = "Attack Speed";
		_debuffType = Debuff.DebuffType.ATTACK_SPEED;
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = duration;
		_duration = duration;
		
		_particleReference = particleReference;
		_particleParent = particleParent;
		
		_power = power;
	}

	public override void OnAdd ()
	{
		base.OnAdd();

		if (_affectedActor)
		{
			// Negative change: a power of 25 passes -25.
			_affectedActor.Stats.ModifyStat(LootManager.AffixType.Raw_Attack_Speed, -_power, false);
		}
	}
	
	public override void OnRemove ()
	{
		base.OnRemove();
		
		if (_affectedActor)
		{
			// Returns the same amount after the base removal, so the stat ends where it started if
			// power did not change.
			_affectedActor.Stats.ModifyStat(LootManager.AffixType.Raw_Attack_Speed, _power, false);
		}
	}
}
