using UnityEngine;

public class EnemyAbility_Meleesaurus_Charge : EnemyAbility_Active
{
	private Vector3 _originalPos;
	private Vector3 _finalPos;
	private Vector3 _prevPos;
	private float _chargeDuration;
	private bool _hitTarget;
	
	public EnemyAbility_Meleesaurus_Charge(Enemy owner)
	{
		this._owner = owner;
		this._abilityStat = AbilStat.STRENGTH;
		this._damageType = DmgType.PHYSICAL;
		this._name = "Meleesaurus Charge";
		this._description = "Charges forward, dealing damage and stunning Jayne for a short duration.";
		this._triggerDelay = 0.33333334f;
		this._cooldown = 8f;
		this._wpnDmgMod = 1f;
		this._animationName = "Charge";
		this._atkSpdCoeff = 1f;
		this._triggerParticleReference = null;
		this._impactParticleReference = null;
	}
	
	public override void OnActivate()
	{
		base.OnActivate();
		
		// This replaces the constructor's cooldown with one scaled by speed: at AbilitySpeed 2 the
		// cooldown is 8 / 2 = 4 seconds.
		this._cooldown = 8f / this.AbilitySpeed;
		this._triggered = false;
		this._isFinished = false;
		this._hitTarget = false;
		this._owner.AnimationComponent.CrossFade(this._animationName, 0.2f, PlayMode.StopAll);
		this._currentTriggerDelay = this._triggerDelay;
	}
	
	public override void OnDeactivate()
	{
		base.OnDeactivate();
		this._owner.FreezeMovement(false);
		this._owner.FreezeRotation(false);
	}
	
	public override void ActiveTick(float deltaTime)
	{
		if(this._isFinished)
			return;
		
		// The wind-up is not divided by AbilitySpeed, so the charge always starts after about 0.33
		// seconds.
		if(this._currentTriggerDelay <= 0f) {
			if(!this._triggered) {
				this._triggered = true;
				this._owner.AnimationComponent.Stop(this._animationName);
				this._owner.FreezeMovement(true);
				this._owner.FreezeRotation(true);
				this._chargeDuration = 0f;
				this._originalPos = this._owner.transform.position;
				// The end point is fixed when the charge triggers, so if the target moves
				// afterwards the charge does not follow it.
				this._finalPos = this._originalPos + (this._owner.DirectionToTarget * 10f);
				this._prevPos = this._originalPos;
				
				AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Str Abilities/Jane_Ability_sfx_charge_01"), 2f, 1f, 0f);
			}
			else {
				Vector3 newPos = Vector3.zero;
				// This 0.15 matches the timeout check below, so the easing window and the charge's
				// length are the same.
				float ease = AI.FuzzyLogic.IsItMax(this._chargeDuration, 0f, 0.15f, true);
				
				newPos.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, this._originalPos.x, this._finalPos.x - this._originalPos.x, ease);
				newPos.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, this._originalPos.y, this._finalPos.y - this._originalPos.y, ease);
				newPos.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, this._originalPos.z, this._finalPos.z - this._originalPos.z, ease);
				
				// Only the change since the previous tick is passed, because the nav agent takes a
				// relative move, not an absolute position. The override moves the owner although the
				// charge froze its movement.
				this._owner.MoveNavAgent(newPos - this._prevPos, true);
				this._prevPos = newPos;
				this._chargeDuration += deltaTime;
				
				// The hit check runs before the timeout check, so a target reached on the last
				// tick is still stunned. OnEnemyHit only adds a stun and deals no damage itself.
				if(!this._hitTarget && this._owner.DistanceToTarget <= 4f) {
					this.OnEnemyHit(this._owner.GetTarget());
					this._hitTarget = true;
					this._isFinished = true;
				}
				else if(this._chargeDuration >= 0.15f)
					this._isFinished = true;
			}
		}
		else
			this._currentTriggerDelay -= deltaTime;
	}
	
	protected void OnEnemyHit(CombatActor actor)
	{
		// The stun is applied only if WillTakeDamage accepts the owner as the source.
		if(actor != null && actor.WillTakeDamage(this._owner)) {
			StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.STUN);
		}
	}
}
