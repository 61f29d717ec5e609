/*
 * Drives a swarm enemy's lobbed glob. After a short wind-up, ActiveTick throws one arcing
 * projectile at the target's position. When it lands, OnBallBreak poisons the player if the impact
 * is within _hitRange. The ability finishes once the attack animation is nearly over or has
 * stopped.
 */
using UnityEngine;
public class EnemyAbility_Cave_Swarm_Glob : EnemyAbility_Active
{
    // -------------------- DEFINITIONS --------------------

    // ---------- PRIVATE ----------
	private float _hitRange;

    // -------------------- METHODS --------------------
    // ---------- CREATION METHODS ----------
	public EnemyAbility_Cave_Swarm_Glob(Enemy owner)
    {
        // ------- STATS ------
        _abilityStat = AbilStat.DEXTERITY;
		_damageType = DmgType.PHYSICAL;
        _owner = owner;
		_name = "Glob Attack";
		_animationName = "Attack";
		// A fixed 17/60 ≈ 0.28 s wind-up; unlike other abilities, it is not scaled by attack
		// speed.
		_triggerDelay = 17f/60f;
        _cooldown = 0f;
        _wpnDmgMod = 1f;

        _atkSpdCoeff = 1f;

        // ------ VISUALS & AUDIO -----
        _triggerParticleReference = "Particles/CaveSwarm_Blob";
		_impactParticleReference = null;

		// Behavior Stuff 
		_hitRange = 3f;
	}
	public override void Equip()
	{
		base.Equip();
	}


    // ---------- CONTROL METHODS ----------
    public override void OnActivate()
    {
        _isFinished = false;
		// Restarting the clip at time 0 when it is already playing lets repeated globs replay the
		// attack without a blend-in.
		if(_owner.AnimationComponent.IsPlaying(_animationName))
			_owner.AnimationComponent[_animationName].time = 0;
		else
        	_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME, PlayMode.StopAll);
        // The countdown is reset on every activation, so each use waits the full wind-up.
        _currentTriggerDelay = _triggerDelay;
    }

	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;
	}

    // ---------- TICK METHODS ----------
    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished)
            return;
        if (_currentTriggerDelay <= 0)
        {
            if (!_triggered) // this is the first update after we hit the trigger delay
            {
                var target = _owner.GetTarget();
                if (target != null)
                    ThrowVial(target.transform.position);
                _triggered = true;
            }
            else // this is every update after we've triggered the attack
            {
                // have we finished the animation?
                if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName))
                {
					// Ends at 90% of normalized time or once the clip stops, so the swarm can act
					// again before the animation fully finishes.
					_isFinished = true;
					return;
                }
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    private void ThrowVial(Vector3 pos)
    {
		// posFlat moves the head to the target's height, so the distances below are horizontal
		// only.
		Vector3 posFlat = _owner.head.position;
		posFlat.y = pos.y;
        // Horizontal distance goes through IsItMax over 2 to 20, and Defuzzify maps the result
        // between head height and head height + 7 to give the arc's peak.
        float heightOffset = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(Vector3.Distance(posFlat, pos), 2, 20, false), _owner.head.position.y, _owner.head.position.y + 7);
        // The same distance measure, mapped between 12 and 30, is passed as the projectile's speed
        // argument.
        ProjectileManager.LaunchTargetProjectile_Arcing(this._triggerParticleReference, _owner.head.position, Quaternion.identity, pos, AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(Vector3.Distance(posFlat, pos), 2, 20, false), 12, 30), heightOffset, null, OnBallBreak);
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Cave/Swarm/cave_swarm_sfx_fireball") as AudioClip, 1, Random.Range(0.85f, 1.15f));
    }

	protected void OnBallBreak(Vector3 worldPos)
	{
		// Checks distance to the player, not to the owner's current target, against _hitRange of 3
		// units.
		if(Vector3.Distance(worldPos, ActorManager.Player.transform.position) <= _hitRange)
		{
			// Poison gets 10.05 and 2 + Dexterity/100; Dexterity 30 gives 2.3.
			StatusEffectManager.GetInstance().AddDebuff(_owner, ActorManager.Player, Debuff.DebuffType.POISON, 10.05f, 2f + _owner.Stats.Dexterity/100f);
		}
	}

    public void OnDotHit(CombatActor actor)
    {
        if (actor != null)
        {
            // Damage over time never crits.
            int dmgAmount = CalculateDamage_NoCrit();

            if (actor.WillTakeDamage(_owner, dmgAmount, true, true))
            {
                actor.TakeDamage(_owner, dmgAmount, _damageType, false);
                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
            }
        }
    }
}
