/*
 * Basic melee strike for a swarm enemy. OnActivate restarts or cross-fades the attack animation at
 * AbilitySpeed and arms a speed-scaled delay. When the delay runs out, ActiveTick makes exactly
 * one hit check. A target within 1 unit is always hit; a target within MaxRange is hit only if it
 * lies in front of the owner. The ability then finishes when the animation stops, or at once if
 * there is no target.
 */
using UnityEngine;

public class EnemyAbility_MosquitoSwarm_Sting : EnemyAbility_Active
{
	public EnemyAbility_MosquitoSwarm_Sting(Enemy owner)
	{
		this._owner = owner;
		this._abilityStat = AbilStat.STRENGTH;
		this._damageType = DmgType.PHYSICAL;
		this._name = "Sting";
		this._description = "Basic melee strike.";
		this._triggerDelay = 0.7f;
		// OnActivate does not rescale this cooldown, so it stays 0.
		this._cooldown = 0f;
		this._wpnDmgMod = 1.3f;
		this._animationName = "Attack";
		this._atkSpdCoeff = 1f;
		this._triggerParticleReference = null;
		this._impactParticleReference = "Particles/JungleSwarm_HitEffect";
	}

	public override void Equip()
	{
		base.Equip();
		// The clip speed is set at equip and again on every activation, so a later change to
		// AbilitySpeed reaches the clip.
		this._owner.AnimationComponent[this._animationName].speed = this.AbilitySpeed;
	}
	
	public override void OnActivate()
	{
		base.OnActivate();
		this._owner.AnimationComponent[this._animationName].speed = this.AbilitySpeed;
		// If the clip is already playing, rewinding it to time 0 restarts the strike from its
		// first frame.
		if(this._owner.AnimationComponent.IsPlaying(this._animationName))
			this._owner.AnimationComponent[this._animationName].time = 0f;
		else
			this._owner.AnimationComponent.CrossFade(this._animationName, 0.2f, PlayMode.StopAll);
		// Example: with AbilitySpeed 2, the hit check happens 0.7 / 2 = 0.35 seconds after
		// activation.
		this._currentTriggerDelay = this._triggerDelay / this.AbilitySpeed;
		this._isFinished = false;
	}
	
	public override void OnDeactivate()
	{
		base.OnDeactivate();
		this._triggered = false;
	}

	public override void ActiveTick(float deltaTime)
	{
		if (this._isFinished)
			return;
		
		if (_currentTriggerDelay <= 0f) {
			if (!this._triggered) {
				this._triggered = true;
				
				// If target is null, quit here
				if(this._owner.GetTarget() == null) {
					// Finishing here ends the ability without waiting for the animation to stop.
					this._isFinished = true;
					return;
				}
				
				// If target is within melee range, make strike
				float distance = this._owner.DistanceToTarget;
				
				if(distance <= 1f) {
					this.OnEnemyHit(this._owner.GetTarget());
				}
				// Otherwise, check if target is within max range, though - and in front
				else if(distance <= this._owner.MaxRange) {
					// A dot product of 0 or more means the target is at most 90 degrees off the
					// facing direction. A target directly behind gives a negative value and is
					// missed.
					float dot = Vector3.Dot(this._owner.transform.forward, this._owner.DirectionToTarget);
					
					if(dot >= 0f)
						this.OnEnemyHit(this._owner.GetTarget());
				}
			}
			else if(!this._owner.AnimationComponent.IsPlaying(this._animationName))
				this._isFinished = true;
		}
		else
			this._currentTriggerDelay -= deltaTime;
	}
	
	protected void OnEnemyHit(CombatActor actor)
	{
		if(actor != null) {
			
			bool isCrit = false;
			int damage = this.CalculateDamage(out isCrit);
			
			if(actor.WillTakeDamage(this._owner, damage)) {
				actor.TakeDamage(this._owner, damage, this._damageType, isCrit);
				this._owner.OnTargetHit();
				// The impact particle is parented to the victim's chest, so it follows the victim.
				ParticleManager.GetInstance().SpawnParticle(this._impactParticleReference, actor.chest.position, Quaternion.identity, true, actor.chest, true);
				int enemyHitSoundNum = NGUITools.RandomRange(1, 2);
				AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + enemyHitSoundNum), 1f, Random.Range(0.85f, 1.15f), 0f);
			}
		}
	}
}
