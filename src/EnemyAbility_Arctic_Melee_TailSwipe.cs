/*
 * Performs a tail swipe that hits all around the owner. On activation it plays the clip and a
 * particle at the off hand; after the scaled trigger delay it briefly spawns a sphere trigger on
 * the owner. Every CombatActor the trigger reports takes a guaranteed critical hit, with blood
 * effects and a sound. The ability ends only when the animation has stopped.
 */
using UnityEngine;
using AI;

public class EnemyAbility_Arctic_Melee_TailSwipe : EnemyAbility_Active
{
    public EnemyAbility_Arctic_Melee_TailSwipe (Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;

        _name = "Tail Swipe";
        _triggerDelay = 0.1f / 0.3f;
        _cooldown = 3f;
        _wpnDmgMod = 1.45f;
        // Built from _wpnDmgMod, so 1.45 shows as "145%" and the text follows any change to the
        // modifier.
        _description = "Strikes at Jayne with its tail for " + (_wpnDmgMod * 100f).ToString("N0") + "% weapon damage.";
        _animationName = "TailSwipe";
        _atkSpdCoeff = 1f;

        _triggerParticleReference = "Particles/Arctic_Melee_TailSwipe";
        _impactParticleReference = null;
    }

    public override void    OnActivate ()
    {
        base.OnActivate();

        // The cooldown and trigger delay both scale with AbilitySpeed; for example, at 1.5 they
        // become 3 / 1.5 = 2 s and 0.333 / 1.5 ≈ 0.22 s.
        _cooldown = 3f / AbilitySpeed;

        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        _currentTriggerDelay = _triggerDelay / AbilitySpeed;

        // Spawned at activation, before the trigger delay runs out, and attached to the off hand.
        ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.offHand.position, Quaternion.identity, true, _owner.offHand, true);

        _isFinished = false;
    }

    public override void    OnDeactivate ()
    {
        base.OnDeactivate();
        _triggered = false;
    }

    public override void    ActiveTick   (float deltaTime)
    {
        if (_isFinished) { return; }

        if(_currentTriggerDelay <= 0f)
        {
            if(!_triggered)
            {
                _triggered = true;

                // Parented to the owner so it moves with it; the trigger stays for 0.2 /
                // AbilitySpeed seconds, e.g. 0.2 s at speed 1.
                GameObject visualTrigger = (GameObject)Object.Instantiate(_sphereTrigger, _owner.transform.position, Quaternion.identity);
                visualTrigger.transform.parent = _owner.transform;
                visualTrigger.GetComponent<AbilityTrigger>().Activate(
                    OnEnemyHit, null, null, new Vector3(12f, 12f, 12f),
                    new Vector3(12f, 12f, 12f),
                    .2f / AbilitySpeed,
                    Constants.ENEMY_ATTACK_LAYER
                );

                AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Melee/cave_melee_sfx_tailWhip"), 1f, 1f);
            }
            else
            {
                // Unlike the other abilities here, this waits for the clip to stop completely
                // rather than ending at 90%.
                if(!_owner.AnimationComponent.IsPlaying(_animationName))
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

    protected void OnEnemyHit (GameObject obj)
    {
        if(obj == null) { return; }
        CombatActor actor = obj.GetComponent<CombatActor>();
        if(actor != null)
        {
            // The damage is always computed as a crit, so TakeDamage below receives true for the
            // crit flag.
            int dmg = CalculateDamage_GuaranteedCrit(_wpnDmgMod);
            if(actor.WillTakeDamage(_owner, dmg, true, true))
            {
                actor.TakeDamage(_owner, dmg, _damageType, true);
                _owner.OnTargetHit();

                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);

                int bloodSound = NGUITools.RandomRange(1, 2);
                AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + bloodSound), 1f, Random.Range(0.85f, 1.15f), 0f);
            }
        }
    }
}
