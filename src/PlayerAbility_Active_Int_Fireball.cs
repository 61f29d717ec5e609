/*
 * Casts a ranged primary attack that launches one homing projectile after an animation delay
 * scaled by AbilitySpeed. ActiveTick counts the delay down, picks the enemy in best line of sight
 * as the target, and passes OnTriggerCollision to the projectile. When the projectile collides,
 * that callback routes the hit either to damage or to smashing a breakable. The cast ends when the
 * clip nears completion, stops playing, or a non-primary ability is queued.
 */
using UnityEngine;

public class PlayerAbility_Active_Int_Fireball : PlayerAbility_Active_Primary{
	#region Constants

	#endregion
	#region Variables
	private float lastActivateTime;
	#endregion
	
	#region Properties
	public override string Description{
		get{
			return Localization.instance.Get("fireball_desc");
		}
	}
	
	public override string ModifiedByAmount{
		get{
			return "(+"+_owner.Stats.Intelligence.ToString("N0")+"%)";
		}
	}
	
	public override string Header1_Title{
		get{
			return Localization.instance.Get("abilityWeaponDmg")+" "+(_wpnDmgMod*100.0f).ToString("N0")+"%";
		}
	}
	
	public override string Header4_Title{
		get{
			return Localization.instance.Get("abilityRange")+" "+Localization.instance.Get("abilRange_long");
		}
	}
	#endregion
	
	#region Functions
	public PlayerAbility_Active_Int_Fireball(PlayerActor owner){
		_abilityStat = AbilStat.INTELLIGENCE;
		_damageType = DmgType.MAGICAL;
		
		_unlocked = true;
		
		_owner = owner;
		
		_name = Localization.instance.Get("fireball_name");
		_key = "Fireball";
		_iconName = "pylon_GUI_icon_Fireball_circle";
		
		_animationName = "DW_Cast";
		
		// Base cast delay, which OnActivate divides by AbilitySpeed; for example, 0.5 / 1.25 gives
		// 0.4 s before launch.
		_triggerDelay = 0.5f;
		
		_cooldown = 0f;
		
		_wpnDmgMod = 0.6f;
		
		_energyCost = 0;
		
		_mvmtSpdMod = 0.0f;
		_atkSpdCoeff = 1.5f;
		
		_triggerParticleReference = "Particles/Jane_Fireball";
		_impactParticleReference = "Particles/Explosion";
	}
	
	public override void OnActivate(){
		base.OnActivate();
		
		//Draw weapon if needed
		_owner.DrawWeapons();
		
		//Animation
		if(_owner.PlayerStats.IsDualWielding){
			_animationName = "DW_Cast";
		}
		else if(_owner.PlayerStats.IsUsingSwordAndShield){
			_animationName = "1H_Cast";
		}
		else if(_owner.PlayerStats.IsUsingTwoHander){
			_animationName = "2H_Cast";
		}
		
		//Play animation
		_owner.AnimationComponent [_animationName].speed = AbilitySpeed;
		// Recasting while the clip is still playing rewinds it instead of cross-fading, so
		// back-to-back casts restart the animation.
		if(_owner.AnimationComponent.IsPlaying(_animationName))
		{
			_owner.AnimationComponent[_animationName].time = 0.0f;
		}
		else
		{
			_owner.AnimationComponent.CrossFade(_animationName, 0.2f, PlayMode.StopAll);
		}
		
		//SFX
		AudioManager.GetInstance ().PlaySound (_owner.transform, (AudioClip)ResourceManager.GetResource ("Sounds/Jane/Int Abilities/Jane_Ability_sfx_fireball_01"), 1f, 1f, 0.0f);
		
		//Set delays
		_currentTriggerDelay = _triggerDelay / AbilitySpeed;
		
		//Reset values
		_isFinished = false;
	}
	
	public override void OnDeactivate(){
		base.OnDeactivate();
		
		//Reset values
		_triggered = false;
	}
	
	public override void ActiveTick(float deltaTime){
		//If our trigger delay has elapsed
		if(_currentTriggerDelay <= 0.0f)
		{
			//If we haven't triggered
			if(!_triggered)
			{
				//Trigger
				_triggered = true;
				
				CombatActor actor = ActorManager.GetInstance().GetEnemyBestLineOfSight(_owner.transform.position, _owner.transform.forward);
				// If no enemy is found, the target is null and the launch still happens, starting
				// 2 units ahead of the chest along the owner's facing.
				Transform target = (actor != null) ? actor.chest : null;
				//Launch and forget about it,
				//Launch new fireball
				ProjectileManager.LaunchHomingProjectile(target, 1.0f, _owner.chest.position+(_owner.transform.forward*2.0f), Quaternion.LookRotation(_owner.transform.forward), _triggerParticleReference, _owner.transform.forward, 24.0f, OnTriggerCollision, false, Constants.PLAYER_ATTACK_LAYER);
			}
			//Else, we already struck!. Are we finished or queued to a different ability
			else
			{
				// The cast ends at 90% of the clip. The clip is rewound and stopped, so the next
				// cast begins from its start.
				if((_owner.AbilityIsQueued() && !(_owner.GetQueuedAbility() is PlayerAbility_Active_Primary)) || _owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName))
				{
					//Ends
					_owner.AnimationComponent[_animationName].time = 0.0f;
					_owner.AnimationComponent.Stop(_animationName);
					_isFinished = true;
				}
			}
		}
		else
		{
			//Update timer
			_currentTriggerDelay -= deltaTime;
		}
	}
	
	/// <summary>
	/// Objects with a CombatActor take damage. Anything else is treated as a breakable and passed
	/// to SmashBreakable.
	/// </summary>
	protected void OnTriggerCollision(GameObject obj){
		if(obj.GetComponent<CombatActor>()){
			OnEnemyHit(obj.GetComponent<CombatActor>());
		}else{
			OnBreakableObjectHit(obj.GetComponent<BreakableObject>());
		}
	}
	
	protected void OnEnemyHit(CombatActor actor){
		//Calculate Damage
		bool critStrike = false;
		// Damage is rolled when the projectile collides, not when it is launched.
		int dmgValue = CalculateDamage(out critStrike);
		
		//Deal damage
		if(actor.WillTakeDamage(_owner, dmgValue, true)){
			_owner.OnDamageInflicted(actor, this, ref dmgValue, critStrike);
			
			//Particle Effect
			ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, null, true);
		}
	}
	
	protected void OnBreakableObjectHit(BreakableObject obj){
		_owner.SmashBreakable(obj);
	}
	#endregion
}
