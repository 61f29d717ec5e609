/*
 * A self-destruct ability. Activation freezes the enemy, plays a slowed animation, attaches a
 * channel effect to its head and plays the explosion sound. Once the 1.5 s trigger delay has run
 * out, a single tick spawns the explosion effect and damages the player if within 10 units. The
 * same tick then deals the owner its own maximum health as unmitigatable damage. OnDeactivate
 * unfreezes movement and rotation and clears the trigger flag.
 */
using UnityEngine;

/// <summary>
/// Handles self-destruct explosion ability for enemies.
/// </summary>
public class EnemyAbility_Desert_Pack_Explode : EnemyAbility_Active
{
    #region Public Methods
    public EnemyAbility_Desert_Pack_Explode(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.DEXTERITY;
        _damageType = DmgType.MAGICAL;
        _name = "Explode";
        _description = "Boom.";
        _triggerDelay = 1.5f;
        _cooldown = 0.5f;
        _wpnDmgMod = 6.0f;
        _animationName = "Stunned";
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = "Particles/DesertPack_ExplosionChannel";
        _impactParticleReference = "Particles/DesertPack_LargeExplosion";
 
    }
    public override void Equip()
    {
        base.Equip();

    }
    public override void OnActivate()
    {
        base.OnActivate();

        // A slow playback of 0.2 stretches the clip across the channel time.
        _owner.AnimationComponent[_animationName].speed = 0.2f;
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        // This delay is not scaled by AbilitySpeed, so the fuse always lasts 1.5 s.
        _currentTriggerDelay = _triggerDelay;
        _isFinished = false;

        _owner.FreezeMovement(true);
        _owner.FreezeRotation(true);

        // The channel effect is parented to the head so it follows the enemy while it channels.
        ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.head.position, Quaternion.LookRotation(_owner.head.forward), true, _owner.head);

        AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Desert/desert_pack_sfx_explode_01"));
    }
    public override void OnDeactivate()
    {
        base.OnDeactivate();

        _triggered = false;
        _owner.FreezeMovement(false);
        _owner.FreezeRotation(false);
    }
    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished)
            return;

        if (_currentTriggerDelay <= 0f)
        {
            if (!_triggered)
            {
                _triggered = true;

                ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, _owner.aboveHead.position, Quaternion.identity);
                // Only the player is checked, measured between the two transforms. Other actors
                // nearby are never damaged.
                if (Vector3.Distance(ActorManager.Player.transform.position, _owner.transform.position) <= 10f)
                    OnEnemyHit(ActorManager.Player);

                // The owner is both the source and the victim, and the amount equals MaxHealth.
                _owner.TakeDamage(_owner, _owner.Stats.MaxHealth, DmgType.UNMITIGATABLE);
                // The ability finishes on the same tick it explodes.
                _isFinished = true;
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    /// <summary>
    /// This version spawns no impact particle and plays no hit sound; it only applies the damage
    /// and notifies the owner.
    /// </summary>
    protected void OnEnemyHit(CombatActor actor)
    {
        if (actor != null)
        {
            bool isCriticalHit = false;
            int dmg = CalculateDamage(out isCriticalHit);

            if (actor.WillTakeDamage(_owner, dmg, true))
            {
                actor.TakeDamage(_owner, dmg, _damageType, isCriticalHit);

                _owner.OnTargetHit();
            }
        }
    }
    #endregion
}
