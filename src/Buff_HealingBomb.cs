/*
 * Stores up the damage its actor deals while the buff is active. When removed, it heals that actor
 * for a share of the total and spawns a particle. OnAdd subscribes a handler to the player's or
 * player enemy's damage-inflicted event and resets _power, which here holds the running damage
 * total rather than a strength. OnRemove turns the total into healing, then unsubscribes.
 */
using UnityEngine;

/// <summary>
/// Buff_HealingBomb heals based on the amount of 
/// damage caused prior to when this buff expires.
/// </summary>
public class Buff_HealingBomb : Buff
{
	/// <summary>
	/// Share of the stored damage that is returned as healing, e.g. 0.25.
	/// </summary>
	float	_triggerCoeff;
	
	public Buff_HealingBomb(string name, CombatActor affected, float duration, float triggerCoeff, string particleReference, Transform particleParent)
	{
		_buffType = Buff.BuffType.HEALING_BOMB;
		_duplicateResponse = DuplicateEffectResponse.REPLACE;
		
		_name = name;
		_affectedActor = affected;
		_affectedActorName = _affectedActor.name;
		_duration = duration;
		_originalDuration = duration;
		_triggerCoeff = triggerCoeff;
		
		_particleReference = particleReference;
		_particleParent = particleParent;
	}
	
	public override void OnAdd()
	{
		// Does its own bookkeeping in place of base.OnAdd: it marks the buff active and tells the
		// actor the buff was added.
		_isActive = true;
		
		if (_affectedActor != null)
		{
			// Add the buff
			_affectedActor.OnBuffAdded( this );
			
			// Subscribe to callbacks
			if (_affectedActor is PlayerActor)
			{
				(_affectedActor as PlayerActor).onDamageInflictedEvent += OnDamageInflicted_Player;
			}
			else if (_affectedActor is PlayerEnemy)
			{
				(_affectedActor as PlayerEnemy).onDamageInflictedEvent += OnDamageInflicted_PlayerEnemy;
			}
		}
		
		// Clears the total after subscribing, so each application starts from zero.
		_power = 0;
	}
	
	public void OnDamageInflicted_Player(CombatActor target, PlayerAbility_Active abilityUsed, ref int dmg, bool isCrit)
	{
		_power += dmg;
	}
	
	
	public void OnDamageInflicted_PlayerEnemy(CombatActor target, PlayerEnemyAbility_Active abilityUsed, ref int dmg, bool isCrit)
	{
		_power += dmg;
	}
	
	public override void OnRemove()
	{
		// With 240 damage stored and a coefficient of 0.25, this heals 60, with the actor as its
		// own source.
		_affectedActor.ReceiveHealing(_affectedActor, Mathf.RoundToInt(_power * _triggerCoeff));
		
		// The last argument tells the particle manager whether a parent transform was given.
		ParticleManager.GetInstance().SpawnParticle(_particleReference, _affectedActor.transform.position, Quaternion.identity, _particleParent != null);
		
		if (_affectedActor != null)
		{
			// Remove the buff
			_affectedActor.OnBuffRemoved( this );
			
			// Unsubscribe from callbacks
			if (_affectedActor is PlayerActor)
			{
				(_affectedActor as PlayerActor).onDamageInflictedEvent -= OnDamageInflicted_Player;
			}
			else if (_affectedActor is PlayerEnemy)
			{
				(_affectedActor as PlayerEnemy).onDamageInflictedEvent -= OnDamageInflicted_PlayerEnemy;
			}
		}
		
		_isActive = false;
	}
}
