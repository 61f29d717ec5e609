/*
 * Melee shade boss with short engagement ranges and three abilities: staff swing, dark blast and
 * teleport. Each decision weights them by distance to the target and by cooldown.
 * ChooseNextAbility reads the abilities by their fixed position in _equippedActives. On death it
 * clears its target, notifies the player, spawns smoke and unequips its abilities. It also strips
 * physics and pathing and sets a sink point below itself.
 */
using UnityEngine;

public class MeleeEnemy_DimensionalRift_Boss : Enemy_DimensionalRift_Boss_Base
{
    public override void Initialize()
    {
        base.Initialize();

        // The range window is 0 to 6 units with a preferred distance of 4, far shorter than the
        // ranged variant's 15 and 12.
        _minRange = 0.0f;
        _maxRange = 6.0f;
        _desiredRange = 4.0f;

        _name = "Melee Shade";
        gameObject.name = _name;

        // The smoke effect is parented to characterCenter, so it stays on the body as it moves.
        ParticleManager.GetInstance().SpawnParticle(
            "Particles/FinalBoss_SmokeEffect",
            characterCenter.position,
            Quaternion.identity,
            true,
            characterCenter,
            true
        );
    }

    public override void Tick(float deltaTime)
    {
        base.Tick(deltaTime);
    }

    protected override void InitializeAnimations()
    {
        base.InitializeAnimations();
        
        // This runs after base.InitializeAnimations, so it overrides the base's 1.0. The death
        // clip plays twice as fast for this variant. The layer assignments below repeat the base's
        // values.
        AnimationComponent[ANIM_DEATH_01].speed = 2.0f;

        AnimationComponent["StaffStrike"].layer = 3;
        AnimationComponent["Teleport"].layer = 3;
        AnimationComponent["DarkOrb"].layer = 3;
        AnimationComponent["DarkBlast"].layer = 3;
        AnimationComponent["DarkBeam"].layer = 3;
        AnimationComponent["DarkShield_Cast"].layer = 3;
        AnimationComponent["DarkShield_Idle"].layer = 3;
    }

    protected override void InitializeAbilities()
    {
        // Order matters: ChooseNextAbility treats index 0 as the swing, 1 as the blast and 2 as
        // the teleport. Reordering this array changes which condition gates which ability.
        _equippedActives = new EnemyAbility_Active[] {
            new EnemyAbility_DimensionalRift_Boss_StaffSwing(this),
            new EnemyAbility_DimensionalRift_Boss_DarkBlast(this),
            new EnemyAbility_DimensionalRift_Boss_Teleport(this),
        };

        for (int i = 0; i < _equippedActives.Length; i++)
        {
            _equippedActives[i].Equip();
        }
    }

    protected override EnemyAbility_Active ChooseNextAbility()
    {
        if (_equippedActives == null || !TargetIsInRange())
        {
            return null;
        }

        // Each weight stays 0 unless its condition holds. The swing depends only on distance, not
        // cooldown. Example: at distance 4 with blast and teleport ready, the weights are {1, 1,
        // 0.2}. At distance 8 they are {0, 1, 0.2}, and beyond 10 only the teleport can score.
        float[] weights = new float[3];

        if (DistanceToTarget <= 5.0f)
        {
            weights[0] = 1.0f;
        }

        if (_equippedActives[1].IsOffCooldown == true
        && DistanceToTarget <= 10.0f)
        {
            weights[1] = 1.0f;
        }

        if (_equippedActives[2].IsOffCooldown == true)
        {
            weights[2] = 0.2f;
        }

        int index = AI.FuzzyLogic.ChooseState(weights.Length, weights, false);
        // A negative index from ChooseState is treated as no ability chosen, so the method returns
        // null.
        if (index > -1)
        {
            return _equippedActives[index];
        }

        return null;
    }

    public override void DeadBeginState(string prevStateName)
    {
        _isDead = true;

        _target = null;

        ActorManager.Player.OnEnemyKilled(this);

        ParticleManager.GetInstance().SpawnParticle(
            "Particles/FinalBoss_SmokeEffect",
            characterCenter.position,
            Quaternion.identity,
            true,
            characterCenter,
            true
        );

        StatusEffectManager.GetInstance().RemoveAffectedActor(this);

        // The staff particle is parented to staffTip and was spawned in the base Initialize, so it
        // is destroyed here explicitly.
        if (_staffParticle)
        {
            Destroy(_staffParticle);
        }

        if (_equippedActives != null)
        {
            for (int i = 0; i < _equippedActives.Length; i++)
            {
                if (_equippedActives[i] != null)
                {
                    _equippedActives[i].Unequip();
                }
            }
        }

        // Removing the rigidbody and collider and disabling the nav agent leaves the body with no
        // physics or pathing after death.
        if (rigidbody)
        {
            Destroy(rigidbody);
        }

        if (collider)
        {
            Destroy(collider);
        }

        _navAgent.enabled = false;

        _currentDeathTime = Constants.ENEMY_DEATH_TIME;
        // _deathSinkLocation sits 5 units straight below the death position. For example, a death
        // at y 2 gives y -3.
        _deathSinkLocation = transform.position;
        _deathSinkLocation.y -= 5.0f;
        SetInvisible();
    }
}
