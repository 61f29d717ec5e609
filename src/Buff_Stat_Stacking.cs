/*
 * A stat buff whose effect is power times its stack count, up to a set maximum. AddToStack raises
 * the count. While the buff is active, it takes off the whole current change, bumps the count,
 * applies the new total and refreshes the duration. OnAdd and OnRemove replace the base versions
 * outright and handle the active flag, the particle and the actor notice themselves.
 */
using UnityEngine;

public class Buff_Stat_Stacking : Buff_Stat
{
	//	CONSTRUCTORS
	public Buff_Stat_Stacking(string name, CombatActor affected, float duration, LootManager.AffixType statToModify
	                  	 , float modifyAmount, int numStacks, bool isPercentage = false, string particleReference = null, Transform particleParent = null)
	{
		_buffType = Buff.BuffType.STAT_BONUS;
		_duplicateResponse = DuplicateEffectResponse.STACK;
		
		_name = name;
		_affectedActor = affected;
		_affectedActorName = _affectedActor.name;
		
		_duration = duration;
		_originalDuration = duration;
		
		_modifiedStat = statToModify;
		_power = modifyAmount;
		_isPercentage = isPercentage;
		
		_particleReference = particleReference;
		_particleParent = particleParent;
		
		// Upper bound checked by AddToStack.
		_maxStacks = numStacks;
	}
	
	public Buff_Stat_Stacking(string name, CombatActor affected, LootManager.AffixType statToModify
	           	 		  , float modifyAmount, int numStacks, bool isPercentage, string particleReference = null
	           	 		  , Transform particleParent = null)
	{
		_buffType = Buff.BuffType.STAT_BONUS;
		_duplicateResponse = DuplicateEffectResponse.STACK;
		
		_name = name;
		_affectedActor = affected;
		_affectedActorName = _affectedActor.name;
		
		_modifiedStat = statToModify;
		_power = modifyAmount;
		_isPercentage = isPercentage;
		
		_particleReference = particleReference;
		_particleParent = particleParent;
		
		_lastsUntilCancelled = true;
		_maxStacks = numStacks;
	}

	//	BUFF METHODS
	public override void AddToStack ()
	{
		// At the cap, a further stack is ignored and the duration is not refreshed either.
		if(_numStacks == _maxStacks)
		{
			return;
		}

		// Removing and then re-adding keeps the stat in step. With power 5 going from 2 to 3
		// stacks, -10 then +15 leaves a net +5.
		if (_isActive)
		{
			// Remove the stat changes
			OnRemove();
			
			_numStacks += 1;
			OnAdd ();
			
			// Refresh the duration
			Refresh();
		}
		else
		{
			// Increment the number of stacks by one
			_numStacks += 1;
		}
	}
	
	public override void OnAdd ()
	{
		_isActive = true;
		
		// Spawn particle effect
		SpawnParticle();
		
		if (_affectedActor)
		{
			// Applies the whole stack total in one change, so OnRemove must see the same count to
			// undo it.
			_affectedActor.Stats.ModifyStat(_modifiedStat, _power * _numStacks, _isPercentage);

			// Add the buff
			_affectedActor.OnBuffAdded(this);
		}
	}
	
	public override void OnRemove ()
	{
		_isActive = false;
		
		// Destroy particle effect
		DestroyParticle();
		
		if (_affectedActor)
		{
			_affectedActor.Stats.ModifyStat(_modifiedStat, -_power * _numStacks, _isPercentage);

			// Remove the buff
			_affectedActor.OnBuffRemoved(this);
		}
	}
}
