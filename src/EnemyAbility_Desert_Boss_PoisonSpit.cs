/*
 * Drives a desert boss's poison spit. After a short wind-up, ActiveTick picks a landing point
 * ahead of a moving target and throws one arcing projectile there. OnSpitLand always spawns an
 * impact effect. It poisons the target only if the target is within 2 units of the landing point
 * at that moment. The ability finishes when the spit animation stops, or at once if there is no
 * target when it fires.
 */
using UnityEngine;
public class EnemyAbility_Desert_Boss_PoisonSpit : EnemyAbility_Active
{
    // -------------------- METHODS --------------------
    // ---------- CREATION METHODS ----------
	public EnemyAbility_Desert_Boss_PoisonSpit(Enemy owner)
    {
        // ------- STATS ------
        _abilityStat = AbilStat.DEXTERITY;
		_damageType = DmgType.PHYSICAL;
        _owner = owner;
		_name = "Spit Attack";
		_animationName = "Poison";
		// A fixed 17/60 ≈ 0.28 s wind-up that is not scaled by attack speed.
		_triggerDelay = 17f/60f;
		_cooldown = 0f;

        _wpnDmgMod = 1.7f;
        _atkSpdCoeff = 1f;

        // ------ VISUALS & AUDIO -----
        _triggerParticleReference = "Particles/DesertBoss_PoisonSpit";
		_impactParticleReference = "Particles/Global_PoisonExplosion";
    }


	// ---------- CONTROL METHODS ----------
	public override void OnActivate()
	{
		_isFinished = false;
        // The countdown starts with the cross-fade, so the spit fires 0.28 s into the animation.
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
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
				if (_owner.GetTarget() == null)
				{
					_isFinished = true;
					return;
				}
				Vector3 spitPos;
				// A target that cannot move gets no lead and is aimed at directly.
				if (_owner.GetTarget().Stats.MovementSpeed > 0.0f)
				{
					// The target's current speed is measured against its top speed: playerRunSpeed
					// times MovementSpeed/100, so MovementSpeed 50 halves that range.
					float speedFuzz = AI.FuzzyLogic.IsItMax(_owner.GetTarget().Speed, 0, Constants.playerRunSpeed * (_owner.GetTarget().Stats.MovementSpeed / 100f));
					// Leads the target by 0 to 4 units along its facing.
					spitPos = _owner.GetTarget().transform.position + (_owner.GetTarget().transform.forward * AI.FuzzyLogic.Defuzzify(speedFuzz, 0, 4));
				}
				else
				{
					spitPos = _owner.GetTarget().transform.position;
				}
				Spit(spitPos);
                _triggered = true;
            }
            else // this is every update after we've triggered the attack
            {
                // have we finished the animation?
                if (!_owner.AnimationComponent.IsPlaying(_animationName))
                {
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

    private void Spit(Vector3 pos)
    {
		Vector3 posFlat = _owner.head.position;
		posFlat.y = pos.y;
		
        // Arc peak from horizontal distance: IsItMax over 2 to 20, mapped by Defuzzify between
        // head height and head height + 7.
        float heightOffset = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(Vector3.Distance(posFlat, pos), 2, 20, false), _owner.head.position.y, _owner.head.position.y + 7);
        // Unlike the glob, the speed argument here is a fixed 25 whatever the distance.
        ProjectileManager.LaunchTargetProjectile_Arcing(this._triggerParticleReference, _owner.head.position, Quaternion.identity, pos, 25f, heightOffset, null, OnSpitLand);

        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_poisonDagger") as AudioClip);
    }

	protected void OnSpitLand(Vector3 worldPos)
    {
		// The impact effect plays wherever the spit lands, hit or miss.
		ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, worldPos, Quaternion.identity, true);

		if(_owner.GetTarget() == null)
			return;
		// Compares with the target's position on landing, so dodging the led spot avoids the
		// poison.
		if (Vector3.Distance(worldPos, _owner.GetTarget().transform.position) <= 2)
		{
			// Poison gets 10.05 and 2 + Dexterity/100; Dexterity 40 gives 2.4.
			StatusEffectManager.GetInstance().AddDebuff(_owner, _owner.GetTarget(), Debuff.DebuffType.POISON, 10.05f, 2f + _owner.Stats.Dexterity/100f);

            _owner.OnTargetHit();
        }
    }

    protected void OnDotTick(CombatActor actor)
    {
		bool wasCritical = false;
        int dmgAmount = CalculateDamage(out wasCritical);

        if (actor.WillTakeDamage(_owner, dmgAmount, true, true))
        {
            // These ticks use full weapon damage, can crit, and are typed MAGICAL rather than the
            // ability's physical type.
            actor.TakeDamage(_owner, dmgAmount, DmgType.MAGICAL, wasCritical);
			ParticleManager.GetInstance().SpawnParticle("Particles/PoisonDmgEffect", actor.chest.position, Quaternion.identity, true, actor.chest);
			_owner.OnTargetHit();
        }
    }
}
