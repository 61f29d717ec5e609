/*
 * Moves the boss to a random nearby point. OnActivate plays a teleport effect and sound, then
 * ActiveTick waits out a one-third-second delay. It builds a random offset from a (15, 0, 15)
 * vector around the target, or around the boss when there is no target, and moves the boss by it
 * in a single call. The ability finishes on that same tick.
 */
using UnityEngine;

public class EnemyAbility_DimensionalRift_Boss_Teleport : EnemyAbility_Active
{
    private const float TELEPORT_RANGE = 15;

    public EnemyAbility_DimensionalRift_Boss_Teleport(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.INTELLIGENCE;
        _damageType = DmgType.MAGICAL;
        _name = "Teleport";
        _description = "Basic melee strike.";
        _triggerDelay = 0.33333334f;
        _cooldown = 2f;
        _wpnDmgMod = 1f;
        _animationName = "Teleport";
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = "Particles/FinalBoss_Teleport_Small";
        _impactParticleReference = null;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        _triggered = false;
        _isFinished = false;
        _currentTriggerDelay = _triggerDelay;

        ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.characterCenter.position, Quaternion.identity, true, _owner.characterCenter, true);

        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_teleport"), 1f, 1f, 0);
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
    }

    public override void ActiveTick(float deltaTime)
    {
        // This is the only boss ability shown here whose ActiveTick calls the base implementation
        // first.
        base.ActiveTick(deltaTime);

        if (_currentTriggerDelay <= 0)
        {
            if (!_triggered)
            {
                Vector3 newPos;
                if (_owner.GetTarget())
                {
                    // The y component of the range vector is zero, so the random offset lies in
                    // the horizontal plane around the target.
                    newPos = _owner.GetTarget().transform.position + SoldaTia.RandomVector3(new Vector3(TELEPORT_RANGE, 0, TELEPORT_RANGE));
                }
                else
                {
                    newPos = _owner.transform.position + SoldaTia.RandomVector3(new Vector3(TELEPORT_RANGE, 0, TELEPORT_RANGE));
                }
                // MoveNavAgent receives the displacement from the boss's current position, not the
                // destination point itself.
                _owner.MoveNavAgent(newPos - _owner.transform.position, false);
                _triggered = true;
                // Moving and finishing happen on the same tick, so the ability never ticks again
                // after the move.
                _isFinished = true;
            }

        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }

    }

    /// <summary>
    /// Only the teleport effect is changed. Level 1 uses the medium effect and any other level the
    /// large one.
    /// </summary>
    public void SetGrowthLevel(int level)
    {
        if (level == 1)
        {
            _triggerParticleReference = "Particles/FinalBoss_Teleport_Medium";
        }
        else
        {
            _triggerParticleReference = "Particles/FinalBoss_Teleport_Large";
        }
    }
}
