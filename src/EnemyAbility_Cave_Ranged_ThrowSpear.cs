/*
 * Drives a ranged enemy's spear throw through a wind-up, a single launch and a wait for the
 * animation to end. OnActivate starts the attack animation, sets the wind-up countdown and
 * schedules the throw sound for the same moment. ActiveTick counts that delay down and launches
 * one projectile at the target's chest on the first tick after it expires. Later ticks finish the
 * ability once the animation stops. The projectile calls OnProjectileCollide, which applies the
 * hit damage and a bleed debuff.
 */
using UnityEngine;
public class EnemyAbility_Cave_Ranged_ThrowSpear : EnemyAbility_Active
{
    // -------------------- DEFINITIONS --------------------
    // ---------- PRIVATE ----------
    private const float DOT_DMG_MOD = 0.75f; //<-- how much of the normal dmg the dot does

    // -------------------- METHODS --------------------
    // ---------- CREATION METHODS ----------
    public EnemyAbility_Cave_Ranged_ThrowSpear(Enemy owner)
    {
		//------- LOAD REFERNCES ---------
		_owner = owner;


        // ------- STATS ------
        _abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
        _name = "Throw Spear";
		_description = "Basic ranged attack.";
		// Base wind-up of 38/30 ≈ 1.27 s; OnActivate divides it by the owner's AttackSpeed before
		// using it.
		_triggerDelay = 38f / 30f;
        _wpnDmgMod = 1.5f;

        _animationName = "Attack";
        _atkSpdCoeff = 1f;

        _triggerParticleReference = "Particles/CaveRanged_Spear";
		_impactParticleReference = "Particles/Global_Ranged_SpearImpact";
    }

	// ---------- CONTROL METHODS ----------
	public override void OnActivate()
	{
		base.OnActivate();

		// The clip plays at AbilitySpeed, while the wind-up below is scaled by AttackSpeed
		// instead.
		_owner.AnimationComponent[this._animationName].speed = this.AbilitySpeed;
        _cooldown = 0.0f;
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        // Example: with AttackSpeed 2 the throw comes after about 1.27 / 2 ≈ 0.63 s.
        _currentTriggerDelay = _triggerDelay / _owner.Stats.AttackSpeed;
        // The throw sound is timed with the same delay so it plays at the moment of release, not
        // when the animation starts.
        ManagedCoroutine.Create(DelayedSFX(_currentTriggerDelay));
		_isFinished = false;

	}

    private System.Collections.IEnumerator DelayedSFX(float delay)
    {
        yield return new UnityEngine.WaitForSeconds(delay);
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Cave/Ranged/cave_ranged_sfx_spearThrow") as UnityEngine.AudioClip);
    }
	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;
	}
    // ---------- TICK METHODS ----------
    public override void ActiveTick(float deltaTime)
    {
        if (_currentTriggerDelay <= 0)
        {
            if (!_triggered) // this is the first update after we hit the trigger delay
            {
                _triggered = true;
                // With no target nothing is launched, but _triggered is still set, so the ability
                // still ends when the animation does.
                if (_owner.GetTarget() != null)
                    ProjectileManager.LaunchProjectile(this._triggerParticleReference, _owner.mainHand.position, Quaternion.LookRotation(Vector3.Normalize(_owner.GetTarget().chest.position - _owner.mainHand.position)), Vector3.Normalize(_owner.GetTarget().chest.position - _owner.mainHand.position), 24.0f, OnProjectileCollide, false, Constants.ENEMY_ATTACK_LAYER, false, Constants.MAX_PROJECTILE_DISTANCE);
            }
            else // this is every update after we've triggered the attack
            {
                // have we finished the animation?
                if (!_owner.AnimationComponent.IsPlaying(this._animationName))
                {
                    // _isFinished is only set here, after a throw and once the clip has stopped
                    // playing.
                    _isFinished = true;
                }
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    protected void OnProjectileCollide(GameObject obj)
    {
        // Objects without a CombatActor are ignored, so scenery hits do no damage.
        CombatActor actor = obj.GetComponent<CombatActor>();
        if (actor != null)
        {
            bool wasCritical = false;
            int dmgAmount = CalculateDamage(out wasCritical);

            if (actor.WillTakeDamage(_owner, dmgAmount, true, true))
            {
                actor.TakeDamage(_owner, dmgAmount, _damageType, wasCritical);
				// Bleed gets 10 and 2 + Strength/100 as its last two arguments; Strength 50 gives
				// 2.5.
				StatusEffectManager.GetInstance().AddDebuff(_owner, actor, Debuff.DebuffType.BLEED, 10, 2f + _owner.Stats.Strength / 100f);
				ParticleManager.GetInstance().SpawnParticle(this._impactParticleReference, actor.chest.position, Quaternion.identity, true, null, true);
                _owner.OnTargetHit();
            }
        }

    }

    protected void OnDotHit(CombatActor actor)
    {
        if (actor != null)
        {
            // Damage over time is 75% of a normal hit, through DOT_DMG_MOD, and never crits.
            int dmgAmount = CalculateDamage_NoCrit(DOT_DMG_MOD);

            if (actor.WillTakeDamage(_owner, dmgAmount, true, true))
            {
                actor.TakeDamage(_owner, dmgAmount, _damageType, false);
            }
        }
    }
}
