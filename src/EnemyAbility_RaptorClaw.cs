/*
 * Basic raptor melee strike, timed by a speed-scaled delay and checked once for range and facing
 * when the delay ends. When the owner's nav speed is above 5, the chest is added as a mixing
 * transform on the attack clip; at lower speeds it is removed again. The ability finishes at 90%
 * of the clip or when the clip stops. Enrage raises the attack-speed coefficient and the weapon
 * damage modifier to 1.5.
 */
using UnityEngine;

public class EnemyAbility_RaptorClaw : EnemyAbility_Active
{
	/// <summary>
	/// Records whether the chest mixing transform is currently on the clip, so it is added or
	/// removed only once per change of state.
	/// </summary>
	bool _addedMixingTransform;
	
	public EnemyAbility_RaptorClaw(Enemy owner)
	{
		this._owner = owner;
		this._abilityStat = AbilStat.STRENGTH;
		this._damageType = DmgType.PHYSICAL;
		this._name = "Raptor Claw";
		this._description = "Basic melee strike.";
		this._triggerDelay = 0.73333335f;
		this._cooldown = 0.3f;
		this._wpnDmgMod = 1.3f;
		this._animationName = "Attack";
		this._atkSpdCoeff = 1f;
		this._triggerParticleReference = null;
		this._impactParticleReference = null;
	}
	
	public override void OnActivate()
	{
		base.OnActivate();
		
		// Example: at AbilitySpeed 1.5 the cooldown is 0.3 / 1.5 = 0.2 seconds.
		this._cooldown = 0.3f / this.AbilitySpeed;
		// The chest mixing is re-evaluated at each activation, so a raptor that slows below 5 gets
		// the whole clip again on its next attack.
		if (this._owner.NavAgentSpeed > 5f) {
			if(!this._addedMixingTransform) {
				this._addedMixingTransform = true;
				this._owner.AnimationComponent[this._animationName].AddMixingTransform(this._owner.chest);
			}
		}
		else if(this._addedMixingTransform) {
			this._addedMixingTransform = false;
			this._owner.AnimationComponent[this._animationName].RemoveMixingTransform(this._owner.chest);
		}
		this._owner.AnimationComponent[this._animationName].speed = this.AbilitySpeed;
		if(this._owner.AnimationComponent.IsPlaying(this._animationName))
			this._owner.AnimationComponent[this._animationName].time = 0f;
		else
			this._owner.AnimationComponent.CrossFade(this._animationName, 0.2f, PlayMode.StopAll);
		// The release delay is divided by the same AbilitySpeed as the clip speed, so the hit
		// stays at the same point in the animation.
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
		if(this._isFinished)
			return;
		
		if(this._currentTriggerDelay <= 0f) {
			if(!this._triggered) {
				this._triggered = true;
				
				// If target is null, quit here
				if(this._owner.GetTarget() == null)
					return;
				
				// If target is within melee range, make strike
				float distance = this._owner.DistanceToTarget;
				
				if(distance <= 1f) {
					this.OnEnemyHit(this._owner.GetTarget());
				}
				// Otherwise, check if target is within max range, though - and in front
				else if(distance <= this._owner.MaxRange) {
					float dot = Vector3.Dot(this._owner.transform.forward, this._owner.DirectionToTarget);
					
					if(dot >= 0f)
						this.OnEnemyHit(this._owner.GetTarget());
				}
			}
			else if(this._owner.AnimationComponent[this._animationName].normalizedTime >= 0.9f || !this._owner.AnimationComponent.IsPlaying(this._animationName))
				this._isFinished = true;
		}
		else
			this._currentTriggerDelay -= deltaTime;
	}
	
	protected void OnEnemyHit(CombatActor actor)
	{
		if (actor != null) {
			bool isCrit = false;
			int damage = this.CalculateDamage(out isCrit);
			
			if (actor.WillTakeDamage(this._owner, damage)) {
				actor.TakeDamage(this._owner, damage, this._damageType, isCrit);
				this._owner.OnTargetHit();
				ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
				// A claw sound plays at the victim on top of the random bloody hit sound.
				AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jungle/Pack/jungle_pack_sfx_clawSound_01"), 1f, 1f, 0f);
				int enemyHitSoundNum = NGUITools.RandomRange(1, 2);
				AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + enemyHitSoundNum), 1f, Random.Range(0.85f, 1.15f), 0f);
			}
		}
	}
	
	/// <summary>
	/// These values stay set for the life of the ability; nothing in this class resets them.
	/// </summary>
	public void Enrage()
	{
		_atkSpdCoeff = 1.5f;
		_wpnDmgMod = 1.5f;
	}
}
