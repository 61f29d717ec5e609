/*
 * A ranged attack that waits a trigger delay scaled by AbilitySpeed, then launches one projectile
 * at the target's chest. It finishes once the attack animation is no longer playing. Damage is
 * applied later, in the OnProjectileHit callback handed to ProjectileManager, when the projectile
 * reports a hit object. That hit can arrive after the ability has finished.
 */
using UnityEngine;

/// <summary>
/// Handles fireball ranged attack for enemies.
/// </summary>
public class EnemyAbility_Desert_Pack_Fireball : EnemyAbility_Active
{
    #region Public Methods
    public EnemyAbility_Desert_Pack_Fireball(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.DEXTERITY;
        _damageType = DmgType.MAGICAL;
        _name = "Fireball";
        _description = "Basic ranged attack.";
        _triggerDelay = 0.8f;
        _cooldown = 0.5f;
        _wpnDmgMod = 1.5f;
        _animationName = "Attack";
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = "Particles/DesertPack_Fireball";
        _impactParticleReference = "Particles/Explosion";
    }
    public override void Equip()
    {
        base.Equip();
    }
    public override void OnActivate()
    {
        base.OnActivate();

        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        // The cooldown is rewritten on each activation. For example, at AbilitySpeed 2 it becomes
        // 0.25 s, so the 0.5 set in the constructor only holds until the first activation.
        _cooldown = (0.5f / AbilitySpeed);
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        // The trigger delay is scaled the same way. For example, at speed 2 it becomes 0.4 s.
        _currentTriggerDelay = _triggerDelay / AbilitySpeed;

        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Desert/desert_pack_sfx_fireball_01"));
        _isFinished = false;
    }
    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _triggered = false;
    }

    public override void ActiveTick(float deltaTime)
    {
        // This method has no finished check, so after finishing it keeps re-checking the animation
        // on later ticks.
        if (_currentTriggerDelay <= 0f)
        {
            if (!_triggered)
            {
                _triggered = true;
                // The projectile starts one unit in front of the character centre and flies toward
                // the target's chest at speed 24; it is skipped if no target exists at this point.
                if (_owner.GetTarget() != null)
                    ProjectileManager.LaunchProjectile(_triggerParticleReference, _owner.characterCenter.position + _owner.transform.forward * 1f, Quaternion.LookRotation(Vector3.Normalize(_owner.GetTarget().chest.position - _owner.head.position)),
                        Vector3.Normalize(_owner.GetTarget().chest.position - _owner.characterCenter.position), 24f, OnProjectileHit, false, Constants.ENEMY_ATTACK_LAYER);
            }
            // queue animation done
            else if (!_owner.AnimationComponent.IsPlaying(_animationName))
            {
                // The ability also waits for the animation here when no target existed at launch.
                _isFinished = true;
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    protected void OnProjectileHit(GameObject obj)
    {
        // The projectile reports the object it hit. Only objects carrying a CombatActor take
        // damage.
        CombatActor actor = obj.GetComponent<CombatActor>();

        if (actor != null)
        {
            bool isCriticalHit = false;
            // Damage is rolled when the projectile hits, not when it is launched.
            int dmg = CalculateDamage(out isCriticalHit);

            if (actor.WillTakeDamage(_owner, dmg, true))
            {
                actor.TakeDamage(_owner, dmg, _damageType, isCriticalHit);
                
                // The impact effect spawns at the victim's chest only when damage was accepted.
                ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity);
                _owner.OnTargetHit();
            }
        }
    }
    #endregion
}
