/*
 * Plays the cave boss's basic club slam in two timed stages and hits the player within a radius
 * around the point where the club lands. After the first trigger delay, the animation speeds up
 * and a second, shorter delay runs. When that ends, a shockwave particle and sound spawn at the
 * club's ground position, damage applies if the player is close enough, and the animation returns
 * to normal speed. The ability finishes once the animation is nearly over.
 */
using UnityEngine;

public class EnemyAbility_Cave_Boss_MeleeSwing : EnemyAbility_Active
{
    private const float HIT_RADIUS = 5f;

    /// <summary>
    /// Marks that the first delay has elapsed and the second delay is running. It is cleared in
    /// OnDeactivate, so each use repeats both stages.
    /// </summary>
    private bool _spedUpAnim;

    #region Constructors

    public EnemyAbility_Cave_Boss_MeleeSwing(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;
        _name = "Attack";
        _description = "Basic melee strike.";
        _triggerDelay = 0.2666666f;
        _cooldown = 0.3f;
        _wpnDmgMod = 1f;
        _animationName = "Attack";
        _atkSpdCoeff = 1f;
        _triggerParticleReference = null;
        _impactParticleReference = "Particles/Jane_Obliterate";
    }

    #endregion Constructors

    #region Overrides

    public override void OnActivate()
    {
        base.OnActivate();
        _owner.AnimationComponent[_animationName].speed = 1f;
        // Restarts an animation that is already playing from time 0 instead of crossfading into
        // it.
        if (_owner.AnimationComponent.IsPlaying(_animationName) == true)
        {
            _owner.AnimationComponent[_animationName].time = 0f;
        }
        else
        {
            _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        }

        _currentTriggerDelay = _triggerDelay;

        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Boss/cave_boss_sfx_clubSwing"));

        _isFinished = false;
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _triggered = false;
        _spedUpAnim = false;
    }

    public override void ActiveTick(float deltaTime)
    {
        if(_isFinished == true)
        {
            return;
        }

        if(_currentTriggerDelay <= 0f)
        {
            // First expiry of the delay: speeds the animation up to 1.5 and arms a 0.135 s wait,
            // so the impact comes about 0.267 + 0.135 ≈ 0.40 s after activation.
            if(_spedUpAnim == false)
            {
                _owner.AnimationComponent[_animationName].speed = 1.5f;
                _currentTriggerDelay = 0.135f;
                _spedUpAnim = true;
            }
            else if (_triggered == false)
            {
                // Spawn the particle
                Vector3 pos = ((MeleeEnemy_Cave_Boss)_owner).clubTransform.position;
                // Flattens the club position to the boss's ground height, so the particle and the
                // distance check both use a point on the floor.
                pos.y = _owner.transform.position.y;
                SpawnParticle(pos);

                PlayerActor player = _owner.GetTarget();
                if (player == null)
                {
                    // Without a player, the ability ends right after the particle and skips the
                    // damage check.
                    _isFinished = true;
                    return;
                }

                float distToTarget = Vector3.Distance(pos, player.transform.position);
                // Distance is measured from the impact point, not from the boss, so a player 4
                // units from the club takes damage even when standing behind the boss.
                if (distToTarget <= HIT_RADIUS)
                {
                    // Don't need to check if center of platform is in front of platform.  Since this is a close distance attack,
                    // I think its cool if they get hit from behind.  Change later, if players hate it
                    OnEnemyHit(player);
                }
                // Restores normal speed for the rest of the animation after the impact.
                _owner.AnimationComponent[_animationName].speed = 1f;
                _triggered = true;
            }
            else if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || _owner.AnimationComponent.IsPlaying(_animationName) == false)
            {
                _isFinished = true;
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
            if (actor.WillTakeDamage(_owner, dmg))
            {
                actor.TakeDamage(_owner, dmg, _damageType, isCrit);
                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
                _owner.OnTargetHit();
                int selectScream = NGUITools.RandomRange(1, 2);
                AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + selectScream), 1f, Random.Range(0.85f, 1.15f));
            }
        }
    }

    #endregion Overrides

    #region Private Functions

    private void SpawnParticle(Vector3 pos)
    {
        GameObject obliterateParticle = ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, pos, Quaternion.identity, true);
        // Only the first child Scaler named shockwave changes, and its endScale of 10 is twice
        // HIT_RADIUS. If no such child exists, the particle keeps its own scale.
        Scaler[] shockwaves = obliterateParticle.GetComponentsInChildren<Scaler>();
        if (shockwaves != null && shockwaves.Length > 0)
        {
            for (int i = 0; i < shockwaves.Length; ++i)
            {
                if (shockwaves[i].gameObject.name == "shockwave")
                {
                    // A bit hacky, but get the scale to match the ability radius
                    shockwaves[i].endScale = new Vector3(10f, 10f, 10f);
                    break;
                }
            }
        }
        // The impact sound plays at the ground point rather than on an actor's transform.
        AudioManager.GetInstance().PlaySound(pos, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Str Abilities/Jane_Ability_sfx_obliterate_impact_01"), 1f, 1f);
    }

    #endregion Private Functions
}
