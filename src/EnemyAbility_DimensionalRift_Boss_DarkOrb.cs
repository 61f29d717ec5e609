/*
 * Fires one projectile from the boss's main hand at the target's chest after a trigger delay. It
 * finishes when the cast animation stops. Animation speed and cooldown scale with AbilitySpeed,
 * and while the boss moves fast the clip gets a chest mixing transform, so that branch of the
 * skeleton plays the cast and the rest stays free. SetGrowthLevel swaps in larger projectiles and
 * higher damage.
 */
using UnityEngine;

public class EnemyAbility_DimensionalRift_Boss_DarkOrb : EnemyAbility_Active
{
    /// <summary>
    /// Tracks whether the chest mixing transform is on the clip, so it is added or removed only
    /// when the speed band changes.
    /// </summary>
    private bool _addedMixingTransform;

    public EnemyAbility_DimensionalRift_Boss_DarkOrb(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.INTELLIGENCE;
        _damageType = DmgType.MAGICAL;
        _name = "Dark Orb";
        _description = "Basic ranged attack.";
        _triggerDelay = 0.333333f;
        _cooldown = 0.5f;
        _wpnDmgMod = 0.8f;
        _animationName = "DarkOrb";
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = "Particles/FinalBoss_DarkOrb_Small";
        _impactParticleReference = "Particles/FinalBoss_HitEffect";
    }

    public override void OnActivate()
    {
        base.OnActivate();

        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        // The cooldown is rewritten on every cast. At AbilitySpeed 2 it is 0.25 s.
        _cooldown = 0.5f / AbilitySpeed;

        // Above a nav-agent speed of 5 the chest mixing transform is added. At 5 or below it is
        // removed.
        if (_owner.NavAgentSpeed > 5)
        {
            if (!_addedMixingTransform)
            {
                _owner.AnimationComponent[_animationName].AddMixingTransform(_owner.chest);
                _addedMixingTransform = true;
            }
        }
        else
        {
            if (_addedMixingTransform)
            {
                _owner.AnimationComponent[_animationName].RemoveMixingTransform(_owner.chest);
                _addedMixingTransform = false;
            }
        }


        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        // This delay is divided by the stats' AttackSpeed, not AbilitySpeed. At 1.5 the 0.333 s
        // delay becomes about 0.22 s.
        _currentTriggerDelay = _triggerDelay / _owner.Stats.AttackSpeed;
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_orbCast"), 1f, 1f, 0);
        _isFinished = false;
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _triggered = false;
    }


    public override void ActiveTick(float deltaTime)
    {
        if (_currentTriggerDelay <= 0)
        {
            if (!_triggered)
            {
                _triggered = true;

                // Without a target nothing is launched. _triggered is still set, so the ability
                // finishes when the animation ends.
                if (_owner.GetTarget() != null)
                    ProjectileManager.LaunchProjectile(_triggerParticleReference, _owner.mainHand.position, 
                        Quaternion.LookRotation(Vector3.Normalize(_owner.GetTarget().chest.position - _owner.mainHand.position)), 
                        Vector3.Normalize(_owner.GetTarget().chest.position - _owner.mainHand.position), 24f, 
                        OnProjectileHit, false, Constants.ENEMY_ATTACK_LAYER, false, Constants.MAX_PROJECTILE_DISTANCE);
            }
            else //After the animation has ended
            {

                // Finishing waits for the clip to stop completely.
                if (!_owner.AnimationComponent.IsPlaying(_animationName))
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
    /// Called by the projectile with the object it hit. On accepted damage it notifies the owner,
    /// then spawns the impact effect and plays the impact sound.
    /// </summary>
    protected void OnProjectileHit(GameObject obj)
    {

        CombatActor actor = obj.GetComponent<CombatActor>();

        if (actor != null)
        {
            bool didCrit = false;
            int damage = CalculateDamage(out didCrit);

            if (actor.WillTakeDamage(_owner, damage))
            {
                actor.TakeDamage(_owner, damage, _damageType, didCrit);
                _owner.OnTargetHit();
                ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, actor.chest, true);

                AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_orbImpact"), 1f, 1f, 0);
            }
        }
    }


    /// <summary>
    /// Changes the projectile prefab as well as damage. Level 1 selects the medium orb with
    /// modifier 1.0, and any other level selects the large orb with modifier 1.2.
    /// </summary>
    public void SetGrowthLevel(int level)
    {
        if (level == 1)
        {
            _triggerParticleReference = "Particles/FinalBoss_DarkOrb_Medium";
            _wpnDmgMod = 1f;
        }
        else
        {
            _triggerParticleReference = "Particles/FinalBoss_DarkOrb_Large";
            _wpnDmgMod = 1.2f;
        }
    }
}
