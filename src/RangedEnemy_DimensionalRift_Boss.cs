/*
 * Ranged shade boss with long engagement ranges and three abilities: dark orb, dark beam and
 * teleport. It chooses among them by cooldown alone. When the target comes closer than the
 * preferred range, CheckForStateChange may switch to the "reposition" state, with a chance derived
 * from the distance. Its death handling matches the melee variant: it clears the target, notifies
 * the player, spawns smoke, unequips abilities, strips physics and pathing, and sets a sink point.
 */
using UnityEngine;

public class RangedEnemy_DimensionalRift_Boss : Enemy_DimensionalRift_Boss_Base
{
    public override void Initialize()
    {
        base.Initialize();

        _minRange = 0.0f;
        // The range window is 0 to 15 with a preferred 12. _desiredRange is also the threshold
        // CheckForStateChange uses for repositioning.
        _maxRange = 15.0f;
        _desiredRange = 12.0f;

        _name = "Ranged Shade";
        gameObject.name = _name;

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
        // Nothing overrides the death clip speed, so this variant keeps the base's 1.0.
        base.InitializeAnimations();
    }

    protected override void InitializeAbilities()
    {
        // Index order matters: 0 is the orb, 1 the beam and 2 the teleport, matching the weights
        // set in ChooseNextAbility.
        _equippedActives = new EnemyAbility_Active[] {
            new EnemyAbility_DimensionalRift_Boss_DarkOrb(this),
            new EnemyAbility_DimensionalRift_Boss_DarkBeam(this),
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

        // Unlike the melee variant, no weight depends on distance. With all three ready the
        // weights are {1, 1, 0.2}. With only the beam on cooldown they are {1, 0, 0.2}.
        float[] weights = new float[3];

        if (_equippedActives[0].IsOffCooldown == true)
        {
            weights[0] = 1.0f;
        }

        if (_equippedActives[1].IsOffCooldown == true)
        {
            weights[1] = 1.0f;
        }

        if (_equippedActives[2].IsOffCooldown == true)
        {
            weights[2] = 0.2f;
        }

        // A negative index from ChooseState is treated as no ability chosen, so the method returns
        // null.
        int index = AI.FuzzyLogic.ChooseState(weights.Length, weights, false);
        if (index > -1)
        {
            return _equippedActives[index];
        }

        return null;
    }

    protected override bool CheckForStateChange()
    {
        // Without a target there is no distance to test, so there is no state change.
        if (_target == null)
        {
            return false;
        }

        // The roll happens only inside 12 units. The distance is measured against the span 0 to
        // _desiredRange, and Defuzzify turns it into a chance bounded by 0 and 0.5.
        // SoldaTia.RollForSuccess then decides.
        if (DistanceToTarget < _desiredRange)
        {
            float successChance = AI.FuzzyLogic.Defuzzify(
                                      AI.FuzzyLogic.IsItMin(DistanceToTarget, 0.0f, _desiredRange, true),
                                      0.0f,
                                      0.5f
                                  );
            
            if (SoldaTia.RollForSuccess(successChance))
            {
                GoToState("reposition");
                // Returning true reports that GoToState has already switched the state.
                return true;
            }
        }

        return false;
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

        if (_staffParticle)
        {
            // The staff particle is parented to staffTip and was spawned in the base Initialize,
            // so it is removed here explicitly.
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

        if (rigidbody)
        {
            // Removing the rigidbody and collider and disabling the nav agent leaves the body with
            // no physics or pathing after death.
            Destroy(rigidbody);
        }

        if (collider)
        {
            Destroy(collider);
        }

        _navAgent.enabled = false;

        _currentDeathTime = Constants.ENEMY_DEATH_TIME;
        // _deathSinkLocation sits 5 units straight below the death position. _currentDeathTime
        // restarts at Constants.ENEMY_DEATH_TIME.
        _deathSinkLocation = transform.position;
        _deathSinkLocation.y -= 5.0f;
        SetInvisible();
    }
}
