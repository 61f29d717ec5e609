/*
 * Performs a ground slam that shakes the camera and plays an earthquake particle and sound. It
 * hits the target once if the target stands in front of the owner and within range of the weapon's
 * impact point. Movement is frozen from OnActivate until OnDeactivate. The hit deals damage and
 * applies a forward knockback whose distance shrinks with range.
 */
using UnityEngine;

public class EnemyAbility_Brontosaurus_WeaponSlam : EnemyAbility_Active
{
	/// <summary>
	/// Measured from the weapon-back impact point, not from the owner's centre.
	/// </summary>
	private const float HIT_RANGE = 15f;

	public EnemyAbility_Brontosaurus_WeaponSlam(Enemy owner) : base()
	{
		this._owner = owner;
		this._abilityStat = AbilStat.STRENGTH;
		this._damageType = DmgType.MAGICAL;
		this._name = "Earthquake";
		this._description = "Basic melee strike.";
		this._triggerDelay = 0.5f;
		this._cooldown = 5.0f;
		this._wpnDmgMod = 2f;
		this._animationName = "Earthquake";
		this._atkSpdCoeff = 1f;
	    this._triggerParticleReference = "Particles/JungleBoss_Earthquake";
		this._impactParticleReference = null;
	}

    public override void OnActivate()
    {
        base.OnActivate();

        _cooldown = 5.0f / AbilitySpeed;

        _owner.FreezeMovement(true);

        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);

	    _currentTriggerDelay = _triggerDelay;
		_isFinished = false;
	}
	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;
	    _owner.FreezeMovement(false);
	}

    public override void ActiveTick(float deltaTime)
	{
		if (_isFinished) { return; }

		if (_currentTriggerDelay <= 0)
        {
            if (!_triggered)
            {
                _triggered = true;
                CameraManager.GetInstance().ShakeCamera(4, 0.25f, 0.1f);

                // The impact point uses the weapon's horizontal position but the owner's height,
                // so the particle and the range test sit at ground level under the weapon.
                Vector3 triggerPos = new Vector3(((MeleeEnemy_Jungle_Boss)_owner).weaponBack.position.x, _owner.transform.position.y, ((MeleeEnemy_Jungle_Boss)_owner).weaponBack.position.z);
                Quaternion rot = Quaternion.LookRotation(_owner.transform.forward);
                ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, triggerPos, rot);

                AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jungle/Alpha/jungle_alpha_sfx_groundSmash_01"));
                if (_owner.GetTarget())
                {
                    // The direction is normalized, so the dot product is the cosine of the angle
                    // off forward. A value above 0.4 means the target is within roughly 66 degrees
                    // of the owner's facing.
                    float dot = Vector3.Dot(_owner.transform.forward, Vector3.Normalize(_owner.GetTarget().transform.position - _owner.transform.position));
                    float distance = Vector3.Distance(_owner.GetTarget().transform.position, triggerPos);

                    if (dot > 0.4f && distance <= HIT_RANGE)
                    {
                        // Knockback is 18 minus the distance, with a floor of 4: at 6 units it is
                        // 12, and at 15 units it is max(3, 4) = 4.
                        OnEnemyHit(_owner.GetTarget(), Mathf.Max(18 - distance, 4));
                    }
                }
                
            }
            else
            {
                if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName)) { _isFinished = true; }
			}
		}
		else
		{
			_currentTriggerDelay -= deltaTime;
		}
	}

    protected void OnEnemyHit(CombatActor actor, float knockbackDist)
    {
		if (actor != null)
		{
			bool isCrit;
			int dmg = CalculateDamage(out isCrit);

			if (actor.WillTakeDamage(_owner, dmg, true, true))
			{
				actor.TakeDamage(_owner, dmg, _damageType, isCrit);
				_owner.OnTargetHit();
			}

            // This call sits outside the damage check, so the knockback applies even when
            // WillTakeDamage refuses the hit.
            actor.Knockback(_owner.transform.forward, knockbackDist, 1f / 5f, null, true);
        }
    }
}
