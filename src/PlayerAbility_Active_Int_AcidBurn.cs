/*
 * Casts an instant area attack that damages every enemy and smashes every breakable within 10
 * units of the owner, and finishes within the same call. Energy cost, cooldown and damage modifier
 * come from per-level breakpoint tables read with CurrentLevel. The header properties show the
 * current and next-level values side by side and color the next value green when it improves.
 */
using UnityEngine;

public class PlayerAbility_Active_Int_AcidBurn : PlayerAbility_Active{
	#region Constants

	#endregion
	#region Variables

	#endregion

	#region Properties
	public override string Description{
		get{
			return Localization.instance.Get("acidBurn_desc");
		}
	}
	
	public override string ModifiedByAmount{
		get{
			return "(+"+_owner.Stats.Intelligence.ToString("N0")+"%)";
		}
	}
	
	public override string Header1_Title{
		get{
			return Localization.instance.Get("abilityWeaponDmg");
		}
	}
	
	public override string Header1_Current{
		get{
			// At level 2 the modifier 1.4 shows as "140%". A locked ability shows "---".
			return (_unlocked) ? (GetDamageAmount(CurrentLevel)*100.0f).ToString("N0")+"%" : "---";
		}
	}
	
	public override string Header1_Upgrade{
		get{
			if(!IsFullyUpgraded){
				// A higher damage value counts as an improvement and is wrapped in green color
				// markup. Header6 and Header7 instead treat a lower value as the improvement.
				if(GetDamageAmount(NextLevel) > GetDamageAmount(CurrentLevel)){
					return "[00FF00]"+(GetDamageAmount(NextLevel)*100.0f).ToString("N0")+"%[-]";
				}
				else{
					return (GetDamageAmount(NextLevel)*100.0f).ToString("N0")+"%";
				}
			}
			else{
				return "N/A";
			}
		}
	}
	
	public override string Header2_Title{
		get{
			return Localization.instance.Get("abilityRange");
		}
	}
	
	public override string Header2_Current{
		get{
			return (_unlocked) ? Localization.instance.Get("abilRange_short") : "---";
		}
	}
	
	public override string Header2_Upgrade{
		get{
			return (!IsFullyUpgraded) ? Localization.instance.Get("abilRange_short") : "N/A";
		}
	}
	
	public override string Header6_Current{
		get{
			return (_unlocked) ? GetEnergyCost(CurrentLevel).ToString() : "---";
		}
	}
	
	public override string Header6_Upgrade{
		get{
			if(!IsFullyUpgraded){
				if(GetEnergyCost(NextLevel) < GetEnergyCost(CurrentLevel)){
					return "[00FF00]"+GetEnergyCost(NextLevel).ToString()+"[-]";
				}
				else{
					return GetEnergyCost(NextLevel).ToString();
				}
			}
			else{
				return "N/A";
			}
		}
	}
	
	public override string Header7_Current{
		get{
			return (_unlocked) ? GetCooldown(CurrentLevel).ToString() : "---";
		}
	}
	
	public override string Header7_Upgrade{
		get{
			if(!IsFullyUpgraded){
				if(GetCooldown(NextLevel) < GetCooldown(CurrentLevel)){
					return "[00FF00]"+GetCooldown(NextLevel).ToString()+"[-]";
				}
				else{
					return GetCooldown(NextLevel).ToString();
				}
			}
			else{
				return "N/A";
			}
		}
	}
	#endregion
	
	#region Functions
	public PlayerAbility_Active_Int_AcidBurn(PlayerActor owner){
		_abilityStat = AbilStat.INTELLIGENCE;
		_damageType = DmgType.MAGICAL;
		
		_owner = owner;
		
		_minimumLevelRequired = 3;
		_name = Localization.instance.Get("acidBurn_name");
		_key = "Acid Burn";
		_iconName = "pylon_GUI_icon_AcidBurn";
		
		_triggerDelay = 0.2f;
		
		_mvmtSpdMod = 1.0f;
		_atkSpdCoeff = 1.0f;
		
		_triggerParticleReference = "Particles/Jane_AcidBurn";
		_impactParticleReference = "Particles/Jane_AcidBurn_OnHit";
	}
	
	//Overwritten utility functions
	private float GetDamageAmount(int breakpoint){
		// Breakpoints outside 0 to 5 fall through default to the level 0 value.
		switch(breakpoint){
			default:
			case 0:
				return 1.1f;
			case 1:
				return 1.25f;
			case 2:
				return 1.4f;
			case 3:
				return 1.55f;
			case 4:
				return 1.75f;
			case 5:
				return 2.0f;
		}
	}
	
	public int GetEnergyCost(int breakpoint){
		switch(breakpoint){
			default:
			case 0:
				return 50;
			case 1:
				return 45;
			case 2:
				return 40;
			case 3:
				return 35;
			case 4:
				return 30;
			case 5:
				return 25;
		}
	}
	
	private float GetCooldown(int breakpoint){
		switch(breakpoint){
			default:
			case 0:
				return 10.0f;
			case 1:
				return 9.0f;
			case 2:
				return 8.0f;
			case 3:
				return 6.0f;
			case 4:
				return 4.0f;
			case 5:
				return 2.0f;
		}
	}
	//~Overwritten

	public override void Equip(){
		base.Equip();
	}
	
	public override void Unequip(){
		base.Unequip();
	}
	
	public override void OnActivate(){
		// The cost is set from the current level before base.OnActivate runs, so it is already in
		// place for that call.
		_energyCost = GetEnergyCost(CurrentLevel);
		base.OnActivate();
		
		//Hit
		HitEnemies();
		// Hits land inside OnActivate itself, with no trigger delay counted down in ActiveTick,
		// and _isFinished is set immediately afterwards.
		HitObjects();
		
		//Trigger particle VFX
		ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.chest.position, Quaternion.identity, true, _owner.transform, true);
		
		//SFX
		AudioManager.GetInstance().PlaySound (_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_acidBurn_01"), 1f, 1f, 0.0f);
		
		//End ability
		_isFinished = true;
	}
	
	public override void ActiveTick(float deltaTime){
		base.ActiveTick(deltaTime);
	}
	
	public override void OnDeactivate(){
		// The cooldown is taken from the current level before base.OnDeactivate. _isFinished is
		// cleared afterwards so the next activation starts unfinished.
		_cooldown = GetCooldown(CurrentLevel);
		base.OnDeactivate();
		_isFinished = false;
	}
	
	private void HitEnemies(){
		// Selects every enemy within 10 units of the owner's position, whatever the owner's
		// facing.
		CombatActor[] enemies = ActorManager.GetInstance().GetAllEnemiesInRange(_owner.transform.position, 10f);
		if(enemies != null && enemies.Length > 0){
			for(int i=0; i<enemies.Length; i++){
				OnEnemyHit(enemies[i]);
			}
		}
	}
	
	private void OnEnemyHit(CombatActor actor){
		// Null or dead entries are skipped. Each remaining enemy gets its own damage roll, so
		// critical strikes are decided per target.
		if(actor != null && !actor.IsDead()){
			//Calculate damage
			bool critStrike = false;
			int dmgValue = CalculateDamage(GetDamageAmount(CurrentLevel), out critStrike);
			
			//Deal damage
			if(actor.WillTakeDamage(_owner, dmgValue, true)){
				_owner.OnDamageInflicted(actor, this, ref dmgValue, critStrike);
				
				//Impact particle VFX
				ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, actor.chest, true);
			}
		}
	}
	
	private void HitObjects(){
		_owner.SmashBreakables(ObjectManager.GetInstance().GetAllBreakablesInRange(_owner.transform.position, 10f));
	}
	#endregion
}
