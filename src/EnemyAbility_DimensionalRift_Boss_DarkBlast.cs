/*
 * Performs a boss area blast. After a trigger delay scaled by ability speed, it shakes the camera
 * and spawns a sphere trigger parented to the boss that reports touched objects to OnEnemyHit,
 * plus a particle and a sound. The ability finishes once the animation is 90% done or no longer
 * playing.
 */
using UnityEngine;

public class EnemyAbility_DimensionalRift_Boss_DarkBlast : EnemyAbility_Active
{

    public EnemyAbility_DimensionalRift_Boss_DarkBlast(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.INTELLIGENCE;
        _damageType = DmgType.MAGICAL;
        _name = "Dark Blast";
        _description = "Basic melee strike.";
        _triggerDelay = 0.8f;
        _cooldown = 3.0f;
        _wpnDmgMod = 1.0f;
        _animationName = "DarkBlast";
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = "Particles/FinalBoss_DarkBlast";
        _impactParticleReference = "Particles/FinalBoss_HitEffect";
    }  

	public override void Equip()
	{
		base.Equip();
		// Sets the animation speed at equip time as well, so the clip already plays at the scaled
		// rate before the first activation.
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
	}

    public override void OnActivate()
    {
        base.OnActivate();

        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        // If the clip is already playing it is rewound to the start instead of crossfaded, so
        // back-to-back casts restart the clip.
        if (_owner.AnimationComponent.IsPlaying(_animationName))
        {
            _owner.AnimationComponent[_animationName].time = 0;
        }
        else
        {
            _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME, PlayMode.StopSameLayer);
        }

        // The delay shrinks as the speed rises. At AbilitySpeed 2 the base 0.8 s becomes 0.4 s.
        _currentTriggerDelay = _triggerDelay / AbilitySpeed;
        _isFinished = false;
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _triggered = false;
    }

    public override void ActiveTick(float deltaTime)
    {
		// Stops a finished ability from re-running the end check or spawning again.
		if (_isFinished)
		{
			return;
		}
		
        if (_currentTriggerDelay <= 0)
        {
            if (!_triggered)
            {
                _triggered = true;

                CameraManager.GetInstance().ShakeCamera(4, 0.25f, 0.1f);
                
                GameObject obj = (GameObject)GameObject.Instantiate(_sphereTrigger, _owner.transform.position, Quaternion.identity);
                obj.transform.parent = _owner.transform;
                // The trigger gets two size vectors, a time of 0.2 s divided by AbilitySpeed, and
                // the enemy attack layer. OnEnemyHit is its hit callback.
                obj.GetComponent<AbilityTrigger>().Activate(OnEnemyHit, null, null, new Vector3(1, 1, 1), new Vector3(20, 20, 20), 0.2f / AbilitySpeed, 
                    Constants.ENEMY_ATTACK_LAYER);
                
                ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.transform.position, Quaternion.identity, true, null, true);

                AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_aoeExplosion"), 1f, 1f, 0);
            }
            else //After the animation has ended
            {
                // Finishing at 90% of normalized time hands control back slightly before the clip
                // ends. Finishing when the clip is not playing covers clips that were interrupted.
                if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName))
                {
                    _isFinished = true;
                }
            }

        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }

    }

    /// <summary>
    /// Receives a GameObject from the trigger and damages it only if it has a CombatActor
    /// component. The impact effect is parented to that actor's chest.
    /// </summary>
    protected void OnEnemyHit(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        CombatActor actor = obj.GetComponent<CombatActor>();

        if (actor != null)
        {
            bool didCrit = false;
            int damage = CalculateDamage(out didCrit);

            if (actor.WillTakeDamage(_owner, damage))
            {
                actor.TakeDamage(_owner, damage, _damageType, didCrit);

                ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, actor.chest, true);
                _owner.OnTargetHit();
            }
        }
    }

    /// <summary>
    /// Level 1 gives a modifier of 1.2. Any other level gives 1.5, compared with 1.0 from the
    /// constructor.
    /// </summary>
    public void SetGrowthLevel(int level)
    {
        if (level == 1)
        {
            _wpnDmgMod = 1.2f;
        }
        else
        {
            _wpnDmgMod = 1.5f;
        }
    }
}
