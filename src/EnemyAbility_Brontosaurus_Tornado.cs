/*
 * Performs a rooted spin that knocks the target away and then sends three timed homing tornado
 * projectiles at it. OnActivate freezes movement and OnDeactivate releases it, so the two calls
 * must stay paired. ActiveTick runs in phases: it counts down the trigger delay, triggers once
 * with knockback and trail particles, launches projectiles on a repeating interval until the
 * maximum is reached, and then finishes near the end of the animation. Each projectile that hits
 * goes through OnProjectileHit for damage and a slow.
 */
using UnityEngine;

public class EnemyAbility_Brontosaurus_Tornado : EnemyAbility_Active
{
    /// <summary>
    /// The knockback distance is this radius minus the current distance, so nearer targets are
    /// pushed further: at 5 units the push is 15 - 5 = 10.
    /// </summary>
    private const float KNOCKBACK_RADIUS = 15f;

    private GameObject _trail1;
    private GameObject _trail2;

    private int _maxTornados;
    private int _tornadosSummoned;
    private float _tornadoSummonInterval;
    private float _currentTornadoSummonInterval;
	
	public EnemyAbility_Brontosaurus_Tornado(Enemy owner) : base()
	{
		this._owner = owner;
		this._abilityStat = AbilStat.STRENGTH;
		this._damageType = DmgType.MAGICAL;
		this._name = "Tornado";
		this._description = "Basic melee strike.";
		this._triggerDelay = 0.4f;
		this._cooldown = 8.0f;
		this._wpnDmgMod = 1f;
		this._animationName = "Tornado";
		this._atkSpdCoeff = 1f;
	    this._triggerParticleReference = "Particles/JungleBoss_WeaponTrail";
	    this._impactParticleReference = "Particles/JungleBoss_Tornado";

        _maxTornados = 3;
        // The launches are spread across about 2.06 seconds; 2.06 / 3 gives roughly 0.687 seconds
        // between tornadoes.
        _tornadoSummonInterval = 2.06f / _maxTornados;
	}

    public override void OnActivate()
    {
        base.OnActivate();

        _cooldown = 8.0f / AbilitySpeed;

        _owner.FreezeMovement(true);

        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);

	    _currentTriggerDelay = _triggerDelay;
        // Reset here so each activation summons its full set of three.
        _tornadosSummoned = 0;

		_isFinished = false;
	}
	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;
	    _owner.FreezeMovement(false);
	}

    public override void ActiveTick(float deltaTime)
	{
		if (_isFinished) { return; }

		if (_currentTriggerDelay <= 0)
        {
            if (!_triggered)
            {
                _triggered = true;

                // The knockback is skipped when there is no target. Outside 15 units the distance
                // argument is negative, e.g. 18 units away gives 15 - 18 = -3.
                if (_owner.GetTarget() != null)
                    _owner.GetTarget().Knockback(Vector3.Normalize(_owner.GetTarget().transform.position - _owner.transform.position), KNOCKBACK_RADIUS - _owner.DistanceToTarget, 1f / 5f, null, true, true);

                ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, ((MeleeEnemy_Jungle_Boss)_owner).tornadoBack.position, Quaternion.identity, true, ((MeleeEnemy_Jungle_Boss)_owner).tornadoBack);
                ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, ((MeleeEnemy_Jungle_Boss)_owner).tornadoFront.position, Quaternion.identity, true, ((MeleeEnemy_Jungle_Boss)_owner).tornadoFront);

                // The interval is armed at trigger time, so the first tornado waits a full
                // interval instead of launching on the trigger tick.
                _currentTornadoSummonInterval = _tornadoSummonInterval;
            }
            else
            {
                if (_tornadosSummoned < _maxTornados)
                {
                    if (_currentTornadoSummonInterval <= 0f)
                    {
                        // The tick that launches does not subtract deltaTime, so each actual gap
                        // is one interval plus about one tick. The projectile starts 1.5 units
                        // along the direction to the target.
                        ProjectileManager.LaunchHomingProjectile_Timed(_owner.GetTarget(), 0.7f, 5, _owner.transform.position + (_owner.DirectionToTarget * 1.5f)
                            , Quaternion.identity, _impactParticleReference, _owner.DirectionToTarget, 12f, OnProjectileHit, false);

                        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_windstorm_01"));

                        _tornadosSummoned++;
                        _currentTornadoSummonInterval = _tornadoSummonInterval;
                    }
                    else
                    {
                        _currentTornadoSummonInterval -= deltaTime;
                    }
                }
                else
                {
                    // This check is reached only after all tornadoes are out, so the ability keeps
                    // running even if the animation has already stopped.
                    if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName)) { _isFinished = true; }
                }
			}
		}
		else
		{
			_currentTriggerDelay -= deltaTime;
		}
	}

    protected void OnProjectileHit(GameObject obj)
    {
        CombatActor actor = obj.GetComponent<CombatActor>();
        if (actor != null)
        {
            bool isCrit;
            // Damage is rolled separately for each projectile hit, so each tornado gets its own
            // crit result.
            int dmg = CalculateDamage(out isCrit);

            if (actor.WillTakeDamage(_owner, dmg, true, true))
            {
                actor.TakeDamage(_owner, dmg, _damageType, isCrit);

                StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.SLOW);
                _owner.OnTargetHit();
            }
        }
    }
}
