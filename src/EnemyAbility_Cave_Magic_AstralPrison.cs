/*
 * Casts a prison sphere at the target's position. After a speed-adjusted delay it spawns an
 * AbilityTrigger sphere with an attached particle, registers it with the AoE manager, and finishes
 * at once while the sphere lives on. The sphere reports objects to OnEnemyHit. The first actor
 * found more than 5 units from the center is slowed and has its attack speed reduced, and the
 * sphere is then destroyed.
 */
using UnityEngine;

public class EnemyAbility_Cave_Magic_AstralPrison : EnemyAbility_Active
{
    private const float HIT_RADIUS = 10f;

    /// <summary>
    /// Shared by every instance, so each cast gets a distinct AoE id such as caveMagic_Prison_0,
    /// then caveMagic_Prison_1.
    /// </summary>
    private static uint _instanceNum;

    private string _aoeId;
    /// <summary>
    /// The live prison sphere. It is replaced on each cast and set to null when a hit destroys it,
    /// after which OnEnemyHit ignores callbacks.
    /// </summary>
    private GameObject _sphereCollider;

    #region Constructors

    public EnemyAbility_Cave_Magic_AstralPrison(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.INTELLIGENCE;
        _damageType = DmgType.MAGICAL;
        _name = "Astral Prison";
        _description = "Basic ranged attack.";
        _triggerDelay = 0.3333333f;
        _cooldown = 7f;
        _wpnDmgMod = 1.1f;
        _animationName = "Cast";
        _atkSpdCoeff = 1f;
        _triggerParticleReference = "Particles/caveMagic_astralPrison";
        _impactParticleReference = null;
    }

    #endregion Constructors

    #region Overrides

    /// <summary>
    /// The wait before the cast shrinks with ability speed: with AbilitySpeed 1.5, the 0.333 s
    /// delay becomes about 0.22 s.
    /// </summary>
    public override void OnActivate()
    {
        base.OnActivate();

        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);

        // Make sure the time we are resetting this too accounts for speed changes
        _currentTriggerDelay = _triggerDelay / AbilitySpeed;

        _isFinished = false;
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _triggered = false;
    }

    public override void ActiveTick(float deltaTime)
    {
        // There is no _isFinished check here. After the cast, _triggered stays true, so later
        // ticks do nothing until OnDeactivate clears it.
        if(_currentTriggerDelay <= 0f)
        {
            if (_triggered == false)
            {
                _triggered = true;

                AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/jungle_magic_sfx_shot_01"));

                // Spawn collider
                _sphereCollider = (GameObject)GameObject.Instantiate(_sphereTrigger, _owner.GetTarget().transform.position, Quaternion.identity);
                // Same radius for both scale arguments, lasting 2 seconds on the enemy attack layer.
                _sphereCollider.GetComponent<AbilityTrigger>().Activate(null, null, OnEnemyHit, new Vector3(HIT_RADIUS, HIT_RADIUS, HIT_RADIUS), new Vector3(HIT_RADIUS, HIT_RADIUS, HIT_RADIUS), 2f, Constants.ENEMY_ATTACK_LAYER);

                // Spawn the triggerParticle radius beneath the enemy
                GameObject tEffect = ParticleManager.GetInstance().SpawnParticle(_triggerParticleResource, _owner.GetTarget().transform.position,
                    Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f), null);
                // Parenting the particle to the sphere means it is destroyed together with the
                // sphere in OnEnemyHit.
                tEffect.transform.parent = _sphereCollider.transform;

                // Add the trigger to monitor
                _aoeId = "caveMagic_Prison_" + _instanceNum;
                // Incremented after use so the next cast gets a new id; as a uint, it wraps to 0
                // after its maximum.
                ++_instanceNum;
                AoEManager.GetInstance().AddColliderToAoE(_aoeId, _sphereCollider);

                // The ability ends as soon as the prison is placed, while the sphere keeps running
                // with the 2 s lifetime passed to Activate.
                _isFinished = true;
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    // AoE manager will return the enemy game objects, get their CombatActors
    protected void OnEnemyHit(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        CombatActor enemy = obj.GetComponent<CombatActor>();
        if (enemy != null)
        {
            // Make sure the enemy is outside of the anchor
            if (_sphereCollider != null && Vector3.Distance(enemy.transform.position, _sphereCollider.transform.position) > 5f)
            {
                // Only actors more than 5 units from the sphere's center are affected; an actor
                // standing at the center is left alone.
                StatusEffectManager.GetInstance().AddDebuff(enemy, Debuff.DebuffType.SLOW);
                StatusEffectManager.GetInstance().AddDebuff(enemy, Debuff.DebuffType.ATTACK_SPEED);
                _owner.OnTargetHit();
                // Destroying the sphere and clearing the field limit the prison to one hit,
                // because later callbacks fail the null check.
                GameObject.Destroy(_sphereCollider);
                _sphereCollider = null;
            }
        }
    }

    #endregion Overrides
}
