/*
 * Cuts incoming damage by a fraction while the buff is active, but only for a player or
 * player-enemy actor. OnAdd hooks OnDamageReceived into that actor's damage-received event, which
 * passes the damage by ref so the handler can shrink it before it lands, and OnRemove unhooks it.
 * Any other actor type has the buff marked finished at once. All three constructors set REFRESH
 * for duplicates; they differ only in whether duration and power come from the caller.
 */
using UnityEngine;

public class Buff_DamageShield : Buff
{
	/// <summary>
	/// A fraction of each hit removed, not percentage points: 0.30 takes 30% off.
	/// </summary>
	private const float DEFAULT_SHIELD_PERCENT = 0.30f;
	private const float DEFAULT_DURATION = 10f;

	//	CONSTRUCTORS
	public Buff_DamageShield(CombatActor affected, string particleReference)
	{
		_name = "Shield";
		_buffType = Buff.BuffType.SHIELD;
		_duplicateResponse = DuplicateEffectResponse.REFRESH;

		_affectedActor = affected;
		_affectedActorName = _affectedActor.name;

		_power = DEFAULT_SHIELD_PERCENT;
		_originalDuration = DEFAULT_DURATION;
		_duration = DEFAULT_DURATION;

		_particleReference = particleReference;
	}

	public Buff_DamageShield(CombatActor affected, float duration, string particleReference)
	{
		_name = "Shield";
		_buffType = Buff.BuffType.SHIELD;
		_duplicateResponse = DuplicateEffectResponse.REFRESH;

		_affectedActor = affected;
		_affectedActorName = _affectedActor.name;

		_power = DEFAULT_SHIELD_PERCENT;
		_originalDuration = duration;
		_duration = duration;

		_particleReference = particleReference;
	}

	public Buff_DamageShield(  CombatActor affected
							 , float duration
							 , float power
							 , string particleReference)
	{
		_name = "Shield";
		_buffType = Buff.BuffType.SHIELD;
		_duplicateResponse = DuplicateEffectResponse.REFRESH;

		_affectedActor = affected;
		_affectedActorName = _affectedActor.name;

		_power = power;
		_originalDuration = duration;
		_duration = duration;

		_particleReference = particleReference;
	}

	public override void OnAdd()
	{
		base.OnAdd();

		// Only these two actor types expose the event. The cast must match the type so that
		// OnRemove unsubscribes the same handler from the same event.
		if (_affectedActor is PlayerActor)
		{
			(_affectedActor as PlayerActor).onDamageReceivedEvent += OnDamageReceived;
		}
		else if (_affectedActor is PlayerEnemy)
		{
			(_affectedActor as PlayerEnemy).onDamageReceivedEvent += OnDamageReceived;
		}
		else
		{
			// Do not apply the buff now since the buff will be removed promptly, as the affected is not a player or player enemy
			_isFinished = true;
		}
	}

	public override void OnRemove()
	{
		base.OnRemove();

		if (_affectedActor is PlayerActor)
		{
			(_affectedActor as PlayerActor).onDamageReceivedEvent -= OnDamageReceived;
		}
		else if (_affectedActor is PlayerEnemy)
		{
			(_affectedActor as PlayerEnemy).onDamageReceivedEvent -= OnDamageReceived;
		}
	}

	//	HELPER METHODS
	public void OnDamageReceived(ref int dmg, bool wasCrit)
	{
		// Subtracts power times damage and rounds. A 47 hit with power 0.30 gives 47 - 14.1 =
		// 32.9, so 33 gets through; a power of 1 drops it to 0.
		dmg = Mathf.RoundToInt(dmg - dmg*_power);
	}
}
