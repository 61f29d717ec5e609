/*
 * Performs the boss's warcry. Activation roots the boss, plays the clip and spawns effects at both
 * hands. Once the trigger delay expires, TriggerBuff runs a single time, healing the boss and
 * adding a damage buff. The ability ends when the clip nears its end or stops, and OnDeactivate
 * releases the movement and rotation lock.
 */
using UnityEngine;

public class EnemyAbility_Arctic_Boss_Warcry : EnemyAbility_Active
{
    public EnemyAbility_Arctic_Boss_Warcry(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;
        _name = "Axe Slash";
        _description = "Basic melee strike.";
        _triggerDelay = 0.25f;
        _cooldown = 6f;
        _wpnDmgMod = 0f;
        _animationName = "Warcry";
        _atkSpdCoeff = 1f;
        _triggerParticleReference = "Particles/Arctic_Boss_Warcry_Hands";
        _impactParticleReference = "Particles/Arctic_Boss_Warcry";
    }

    //====================================================================================================================//

    public override void OnActivate()
    {
        base.OnActivate();
        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        _currentTriggerDelay = _triggerDelay / AbilitySpeed;
        ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.mainHand.position, Quaternion.identity, true, _owner.mainHand);
        ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.offHand.position, Quaternion.identity, true, _owner.offHand);
		// This lock is released only in OnDeactivate.
		_owner.FreezeMovement(true);
		_owner.FreezeRotation(true);
        _isFinished = false;
    }

    //====================================================================================================================//

    public override void OnDeactivate()
    {
        base.OnDeactivate();

        _triggered = false;
		
		_owner.FreezeMovement(false);
		_owner.FreezeRotation(false);
    }

    //====================================================================================================================//

    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished == true)
            return;

        if (_currentTriggerDelay <= 0f)
        {
            if (_triggered == false)
            {
                // Guarded by _triggered so the heal and buff apply once per activation; _triggered
                // is cleared again in OnDeactivate.
                _triggered = true;
                TriggerBuff();
            }
            else
            {
                if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || _owner.AnimationComponent.IsPlaying(_animationName) == false)
                {
                    _isFinished=true;
                }
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    //====================================================================================================================//

	protected void TriggerBuff()
	{
		ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, _owner.transform.position, Quaternion.identity, true, _owner.transform);
		
		// The heal is a quarter of current, not maximum, health, so it shrinks as the boss is
		// hurt. For example, 1000 current gives 250, while 1 gives RoundToInt(0.25) = 0 and the
		// heal is skipped.
		int heal = Mathf.RoundToInt(_owner.GetCurrentHealth() * 0.25f);
		if(heal > 0f)
		{
			_owner.ReceiveHealing(_owner, heal);
		}
		
		// Adds a stat buff keyed "Warcry_Dmg" on the Damage affix, with the values 5 and 150
		// passed as given.
		StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("Warcry_Dmg", _owner, 5f, LootManager.AffixType.Damage, 150f));
	}
}
