/*
 * Lowers the affected actor's armor by a percentage for a limited time. OnAdd applies the negated
 * power with the percent flag set, and OnRemove gives it back.
 */
using UnityEngine;

/// <summary>
/// Debuff_Armor represents an actor taking armor shred damage.
/// </summary>
public class Debuff_Armor : Debuff
{
	/// <summary>
	/// Armor cut as a percentage change: OnAdd passes -35 with the percent flag set.
	/// </summary>
	public const float ARMOR_AMOUNT= 35f;
	/// <summary>
	/// Default duration used when the caller gives none.
	/// </summary>
	private const float MAX_DURATION = 10f;
	
	//	CONSTRUCTORS
	public Debuff_Armor(CombatActor affected, string particleReference, Transform particleParent)
	{
		_name = "Rust";
		_debuffType = Debuff.DebuffType.ARMOR;
		// A new armor debuff replaces the current one by type.
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = MAX_DURATION;
		_duration = MAX_DURATION;
		
		_particleReference = particleReference;
		_particleParent = particleParent;
		
		_power = ARMOR_AMOUNT;
	}
	
	public Debuff_Armor(CombatActor affected, float duration, string particleReference, Transform particleParent)
	{
		_name = "Rust";
		_debuffType = Debuff.DebuffType.ARMOR;
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = duration;
		_duration = duration;
		
		_particleReference = particleReference;
		_particleParent = particleParent;
		
		_power = ARMOR_AMOUNT;
	}
	
	public Debuff_Armor(CombatActor affected, float duration, float power, string particleReference, Transform particleParent)
	{
		_name = "Rust";
		_debuffType = Debuff.DebuffType.ARMOR;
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

		// Skipped when there is no actor.
		if (_affectedActor)
		{
			_affectedActor.Stats.ModifyStat(LootManager.AffixType.Armor, -_power, true);
		}
	}
	
	public override void OnRemove ()
	{
		base.OnRemove();
		
		if (_affectedActor)
		{
			// Adds back the amount OnAdd took away, after the base removal has already told the
			// actor. Power must stay the same while the debuff is active.
			_affectedActor.Stats.ModifyStat(LootManager.AffixType.Armor, _power, true);
		}
	}
}
