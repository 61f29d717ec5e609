/*
 * Performs the boss's melee staff swing. OnActivate restarts the strike animation, attaches a
 * trail effect to the staff tip if none exists, and puts the trail on the particle layer. After a
 * 0.5 s delay, one distance check against the target decides whether damage is dealt, and the
 * trail moves to the culled layer. The ability finishes near the end of the animation, and Unequip
 * destroys the trail.
 */
using UnityEngine;

public class EnemyAbility_DimensionalRift_Boss_StaffSwing : EnemyAbility_Active
{
    /// <summary>
    /// Compared with the distance between the boss's and the player's transform positions. At 4.8
    /// units the swing hits, and at 5.2 it misses.
    /// </summary>
    private const float HIT_RADIUS = 5f;
    private GameObject _trail;

    public EnemyAbility_DimensionalRift_Boss_StaffSwing(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.INTELLIGENCE;
        _damageType = DmgType.PHYSICAL;
        _name = "Attack";
        _description = "Basic melee strike.";
        _triggerDelay = 0.5f;
        _cooldown = 0f;
        _wpnDmgMod = 0.55f;
        _animationName = "StaffStrike";
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = "Particles/FinalBoss_StaffTrail";
        _impactParticleReference = null;
    }

	public override void Unequip()
	{
		if (_trail)
		{
			Object.Destroy(_trail);
			_trail = null;
		}
		base.Unequip();	
	}	

    public override void OnActivate()
    {
        base.OnActivate();

        // Rewinds the clip and resets its speed to 1, so each swing starts from the beginning at
        // normal speed.
        _owner.AnimationComponent[_animationName].time = 0;
        _owner.AnimationComponent[_animationName].speed = 1f;
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        _currentTriggerDelay = _triggerDelay;
        // The trail is spawned only once and then reused on every swing until Unequip destroys it.
        if (!_trail)
        {
            _trail = ParticleManager.GetInstance().SpawnParticle(_triggerParticleResource, ((Enemy_DimensionalRift_Boss_Base)_owner).staffTip.position, Quaternion.identity, ((Enemy_DimensionalRift_Boss_Base)_owner).staffTip);
        }

        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_staffSwing"), 1f, 1f, 0);

		SoldaTia.SetLayerRecursively(_trail.gameObject, Constants.PARTICLE_LAYER);
        _isFinished = false;
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _triggered = false;
    }


    public override void ActiveTick(float deltaTime)
    {
		if (_isFinished)
		{
			return;
		}


        if (_currentTriggerDelay <= 0)
        {
            if (!_triggered)
            {
                _triggered = true;

                PlayerActor player = _owner.GetTarget();

                // With no target the method returns after _triggered is already set. Later ticks
                // go straight to the finish check, and the trail stays on the particle layer.
                if (player == null)
                {
                    return;
                }

                float distance = Vector3.Distance(_owner.transform.position, player.transform.position);

                // Only one distance check is made per swing, at the moment the delay expires.
                if (distance <= HIT_RADIUS)
                {
                    OnEnemyHit(player);
                }

				SoldaTia.SetLayerRecursively(_trail.gameObject, Constants.CULLED_LAYER);
            }
            else //After the animation has ended
            {

                // Same finish rule as the other boss melee abilities: 90% of normalized time, or
                // the clip not playing.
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

    protected void OnEnemyHit(CombatActor actor)
    {
        if (actor != null)
        {
            bool didCrit = false;
            int damage = CalculateDamage(out didCrit);

            if (actor.WillTakeDamage(_owner, damage))
            {
                actor.TakeDamage(_owner, damage, _damageType, didCrit);

                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
                _owner.OnTargetHit();

                // The random variant number is appended to the hit-sound clip path. Pitch varies
                // between 0.85 and 1.15.
                int hitSound = NGUITools.RandomRange(1, 2);
                AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + hitSound),
                    1f, Random.Range(0.85f, 1.15f), 0);
            }
        }
    }

    /// <summary>
    /// Level 1 gives a modifier of 0.75. Any other level gives 0.95, compared with 0.55 from the
    /// constructor.
    /// </summary>
    public void SetGrowthLevel(int level)
    {
        if (level == 1)
        {
            _wpnDmgMod = 0.75f;
        }
        else
        {
            _wpnDmgMod = 0.95f;
        }
    }
}
