/*
 * Drives a melee strike ability for an enemy owner. Activation starts the animation and arms a
 * fixed trigger delay. Each ActiveTick counts that delay down, lands at most one hit, and then
 * waits for the animation to stop before marking the ability finished. OnDeactivate clears the
 * triggered flag so the next activation can hit again. A landed hit deals damage, stuns the target
 * and plays an impact particle and sound.
 */
using UnityEngine;

public class EnemyAbility_Brontosaurus_ShieldBash : EnemyAbility_Active
{
	public EnemyAbility_Brontosaurus_ShieldBash(Enemy owner) : base()
	{
		this._owner = owner;
		this._abilityStat = AbilStat.STRENGTH;
		this._damageType = DmgType.PHYSICAL;
		this._name = "Shield Bash";
		this._description = "Basic melee strike.";
		this._triggerDelay = 0.4f;
		this._cooldown = 6.0f;
		this._wpnDmgMod = 1.3f;
		this._animationName = "ShieldBash";
		this._atkSpdCoeff = 1f;
	    this._triggerParticleReference = null;
		this._impactParticleReference = "Particles/JungleBoss_ShieldBash";
	}

	public override void OnActivate()
    {
        base.OnActivate();

        // Only the cooldown scales with AbilitySpeed; for example, a speed of 1.5 gives 6 / 1.5 =
        // 4 seconds. The trigger delay and animation speed are left unscaled.
        _cooldown = 6.0f / AbilitySpeed;

        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);

	    _currentTriggerDelay = _triggerDelay;
		_isFinished = false;
	}
	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;
	}

    public override void ActiveTick(float deltaTime)
	{
		if (_isFinished) { return; }

		if (_currentTriggerDelay <= 0)
        {
            if (!_triggered)
            {
                // The flag is set before the target check, so a missing target forfeits this
                // activation's hit instead of retrying on later ticks.
                _triggered = true;

                if (_owner.GetTarget() == null) { return; } //Check to see that target still exists for sanity.

                float distanceToTarget = _owner.DistanceToTarget;

                // Within 2 units the hit lands regardless of facing. Between 2 and 10 units it
                // needs a non-negative dot product, which means the target is not behind the
                // owner's forward direction.
                if (distanceToTarget <= 2f)
                {
                    OnEnemyHit(_owner.GetTarget());
                }
                else if (distanceToTarget <= 10f)
                {
                    float dot = Vector3.Dot(_owner.transform.forward, _owner.DirectionToTarget);
                    if (dot >= 0)
                    {
                        OnEnemyHit(_owner.GetTarget());
                    }
                }
            }
            else
            {
                if (!_owner.AnimationComponent.IsPlaying(_animationName)) { _isFinished = true; }
			}
		}
		else
		{
			_currentTriggerDelay -= deltaTime;
		}
	}

    protected void OnEnemyHit(CombatActor actor)
    {
		if (actor != null)
		{
			bool isCrit;
			int dmg = CalculateDamage(out isCrit);

			// Damage is rolled first and passed to WillTakeDamage. The damage, stun, effects and
			// OnTargetHit follow only when it accepts.
			if (actor.WillTakeDamage(_owner, dmg, true, true))
			{
				actor.TakeDamage(_owner, dmg, _damageType, isCrit);

				StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.STUN);

				ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity);
				AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_shield_02"));

				_owner.OnTargetHit();
			}
        }
    }
}
