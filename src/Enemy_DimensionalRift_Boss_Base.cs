/*
 * Shared setup for the melee and ranged shade bosses. Initialize runs the Enemy setup first and
 * then replaces its timing, turn speed, movement and animation values. It fills health from _stats
 * and spawns a staff particle whose handle the subclasses' DeadBeginState destroys.
 * InitializeAnimations puts every strike, spell and teleport clip on layer 3.
 */
using UnityEngine;

public class Enemy_DimensionalRift_Boss_Base : Enemy
{
    public Transform staffTip;

    protected GameObject _staffParticle;

    public override void Initialize()
    {
        base.Initialize();

        // These are assigned after base.Initialize, so they replace whatever Enemy set. The
        // current interval starts at the full 0.5 seconds.
        _checkStateInterval = 0.5f;
        _currentCheckStateInterval = _checkStateInterval;

        _rotateSpeed = 5.0f;
        _currentHealth = _stats.MaxHealth;

        _defaultMovementSpeed = 10.0f;
        _navAgent.speed = MaxMovementSpeed;

        _defaultRunAnimSpeed = 1.0f;
        ANIM_MOVEMENT = "Movement";
        AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;

        // The particle is parented to staffTip so it follows the staff. Its handle is kept in
        // _staffParticle so the death state can destroy it.
        _staffParticle = ParticleManager.GetInstance().SpawnParticle(
            (GameObject)ResourceManager.GetResource("Particles/FinalBoss_Staff_Small"),
            staffTip.position,
            Quaternion.identity,
            staffTip
        );

        _hitReactionSounds = new string[] {
            "Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_hitReaction_01",
            "Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_hitReaction_02",
            "Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_hitReaction_03",
        };
    }

    protected override void InitializeAnimations()
    {
        base.InitializeAnimations();

        // The death clip plays at normal speed here. The melee variant raises this to 2.0 in its
        // own override.
        AnimationComponent[ANIM_DEATH_01].speed = 1.0f;

        // while this is playing, no other animation plays!
        AnimationComponent["StaffStrike"].layer = 3;
        AnimationComponent["Teleport"].layer = 3;
        AnimationComponent["DarkOrb"].layer = 3;
        AnimationComponent["DarkBlast"].layer = 3;
        AnimationComponent["DarkBeam"].layer = 3;
        AnimationComponent["DarkShield_Cast"].layer = 3;
        AnimationComponent["DarkShield_Idle"].layer = 3;
    }
}
