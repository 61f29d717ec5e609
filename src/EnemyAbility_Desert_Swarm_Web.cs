/*
 * An arcing web throw that roots the player. After a fixed trigger delay, ThrowWeb launches an
 * arcing projectile at the target's position at that moment, with arc parameters derived from
 * horizontal distance. When the projectile breaks, OnBallBreak plays the impact sound and applies
 * a ROOT debuff to the player if the landing point is within _hitRange. The ability finishes once
 * the attack animation stops.
 */
using UnityEngine;

/// <summary>
/// Handles rooting web attack for enemies.
/// </summary>
public class EnemyAbility_Desert_Swarm_Web : EnemyAbility_Active
{
    #region Private Variables
    /// <summary>
    /// The radius around the landing point within which the player is rooted.
    /// </summary>
    private float _hitRange;
    #endregion
    #region Public Methods
    public EnemyAbility_Desert_Swarm_Web(Enemy owner)
    {
        _abilityStat = AbilStat.DEXTERITY;
        _damageType = DmgType.PHYSICAL;
        _owner = owner;
        _name = "Web Attack";
        _animationName = "Attack";
        _triggerDelay = 0.28333333333f;
        _cooldown = 5.0f;
        _wpnDmgMod = 1.0f;
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = "Particles/Web_ParticleProjectile";
        _impactParticleReference = "Particles/Web_Mesh";
        _hitRange = 3.0f;
    }

    public override void OnActivate()
    {
        _isFinished = false;
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        // This delay is not divided by AbilitySpeed.
        _currentTriggerDelay = _triggerDelay;
    }
    public override void OnDeactivate()
    {
        base.OnDeactivate();

        _triggered = false;
    }

    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished)
            return;

        // count down trigger 
        if (_currentTriggerDelay <= 0f)
        {
            if (!_triggered)
            {
                // The target's position is captured at trigger time, so a target that moves may be
                // out of range when the web lands.
                var target = _owner.GetTarget();
                if (target != null)
                    ThrowWeb(target.transform.position);
                // The flag is set even without a target, so later ticks only wait for the
                // animation to end.
                _triggered = true;
            }
            else if (!_owner.AnimationComponent.IsPlaying(_animationName))
            {
                _isFinished = true;
                return;
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    private void ThrowWeb(Vector3 pos)
    {
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Desert/desert_boss_sfx_webSpit"));

        Vector3 horizPos = _owner.head.position;
        // The head position is flattened to the target's height, so the distance below is
        // horizontal only.
        horizPos.y = pos.y;

        // The arc height ranges from head height to 7 units above it, chosen by a membership of
        // horizontal distance over 2 to 20.
        float targetHeight = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(Vector3.Distance(horizPos, pos), 2.0f, 20.0f, false), _owner.head.position.y, _owner.head.position.y + 7.0f);
        
        // The next argument is mapped from the same distance into the 12 to 30 range. The
        // projectile is aimed at the captured position.
        ProjectileManager.LaunchTargetProjectile_Arcing(_triggerParticleReference, _owner.head.position, Quaternion.identity, pos,
            AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(Vector3.Distance(horizPos, pos), 2.0f, 20.0f, false), 12.0f, 30.0f),
            targetHeight,null, OnBallBreak, false);
    }

    protected void OnBallBreak(Vector3 worldPos)
    {
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Desert/desert_boss_sfx_webImpact"));

        // Only the player is tested, whatever the owner targeted. The check is a straight 3D
        // distance from the landing point to the player's transform.
        if (Vector3.Distance(worldPos, ActorManager.Player.transform.position) <= _hitRange)
            StatusEffectManager.GetInstance().AddDebuff(ActorManager.Player, Debuff.DebuffType.ROOT, _impactParticleReference, null);
    }
    #endregion
}
