/*
 * An enemy-controlled dexterity ability that rolls its owner 7 units forward over 0.3 s and grants
 * dodge and sprint buffs sized by the level tables. OnActivate aborts when movement speed is near
 * zero. Otherwise it runs the base activation, makes the owner unhittable, adds the buffs, picks a
 * roll animation and records the start and end points. ActiveTick feeds per-tick displacement to
 * the nav agent, and OnDeactivate applies the level cooldown. _triggered records whether
 * activation got past the speed check, and OnDeactivate does its cleanup only when it did.
 */
using UnityEngine;

public class PlayerEnemyAbility_Active_Dex_Evasion : PlayerEnemyAbility_Active {

	#region Private Constants

	private const float DURATION = 5.0f;
	private const float _rollDistance = 7.0f;
	
	#endregion
	
	#region Private Fields
	
	private Vector3 _originalPos;
	private Vector3 _finalPos;
	/// <summary>
	/// The last interpolated position, so each tick passes only that tick's displacement to
	/// MoveNavAgent.
	/// </summary>
	private Vector3 _prevPos;
	/// <summary>
	/// Seconds elapsed in the roll; the roll ends at 0.3.
	/// </summary>
	private float _rollDuration;

	#endregion
	
	#region Constructors
	
	public PlayerEnemyAbility_Active_Dex_Evasion(PlayerEnemy owner) {
		_abilityStat = AbilStat.DEXTERITY;
		_damageType = DmgType.NONE;
		_owner = owner;
		_name = Localization.instance.Get("evasion_name");
		_key = "Evasion";
		_iconName = "pylon_GUI_icon_evasion";
		_triggerDelay = 0.0f;
		
		_wpnDmgMod = 0;
		_mvmtSpdMod = 1f;
		_atkSpdCoeff = 1;
		_triggerParticleReference = null;
		_impactParticleReference = null;
		// Each point of Dexterity adds 0.01 s to the buff duration, so Dexterity 150 gives 5 + 1.5
		// = 6.5 s.
		_statCoefficient = 0.01f;
	}
	
	#endregion
	
	#region Properties
	
	public override float MaxRange { get { return 20.0f; } }
	public override float DesiredRange { get { return MaxRange; } }
	public override float ShouldBeUsed { 
		get {
			// Returns 1 only when energy is within 5 of the level's cost, the cooldown is at most
			// 2 s and no sprint buff is active.
			if(_owner.GetCurrentEnergy() >= GetEnergyCost(CurrentLevel) -5 && _currentCooldown <= 2.0f) {
				if(!StatusEffectManager.GetInstance().ActorHasBuff(_owner, Buff.BuffType.SPRINT)) {
					return 1.0f;
				}

				return 0.0f;
			}
			return 0.0f;
		}
	}
	
	#endregion
	
	#region Getters
	
	public float GetMovementSpeed(int breakpoint) {
		switch(breakpoint) {
		case 0:
			return 25.0f;
		case 1:
			return 30.0f;
		case 2:
			return 35.0f;
		case 3:
			return 40.0f;
		case 4:
			return 45.0f;
		case 5:
			return 50.0f;
		default:
			return 25.0f;
		}
	}
	
	/// <summary>
	/// Passed as the amount of the DODGE buff in TriggerBuff.
	/// </summary>
	public float GetDodgeChance(int breakpoint) {
		switch(breakpoint) {
		case 0:
			return 25.0f;
		case 1:
			return 30.0f;
		case 2:
			return 35.0f;
		case 3:
			return 40.0f;
		case 4:
			return 45.0f;
		case 5:
			return 50.0f;
		default:
			return 25.0f;
		}
	}
	public int GetEnergyCost(int breakpoint) {
		switch(breakpoint) {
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
		default:
			return 50;
		}
	}
	
	public float GetCooldown(int breakpoint) {
		switch(breakpoint) {
		case 0:
			return 20.0f;
		case 1:
			return 19.0f;
		case 2:
			return 18.0f;
		case 3:
			return 17.0f;
		case 4:
			return 16.0f;
		case 5:
			return 15.0f;
		default:
			return 20.0f;
		}
	}
	
	#endregion
	
	#region Public Methods
	
	public override void Equip () {
		base.Equip ();
	}
	
	public override void OnActivate () {
		_triggered = false;
		
		// Aborts before any cost or buff. _triggered stays false, so OnDeactivate skips the
		// cooldown and restore steps.
		if(_owner.Stats.MovementSpeed < 0.001f) {
			_isFinished = true;
			return;
		}
		
		_energyCost = GetEnergyCost(CurrentLevel);

		base.OnActivate();

		_triggered = true;
		
		_owner.CannotBeHit = true;

		_owner.DisableEnergyRegen(true);
		
		
		TriggerBuff();
		
		if(_owner.PlayerEnemyStats.IsDualWielding) {
			_animationName = "DW_Roll";
		}
		else if(_owner.PlayerEnemyStats.IsUsingSwordAndShield) {
			_animationName = "1H_Roll";
		}
		else if(_owner.PlayerEnemyStats.IsUsingTwoHander) {
			_animationName = "2H_Roll";
		}

		_owner.AnimationComponent.CrossFade(_animationName, 0.2f);

		AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_evasion_01"), 1f, 1f, 0f);

		_rollDuration = 0;
		_originalPos = _owner.transform.position;
		// The end point is 7 units along the owner's facing when the roll starts.
		_finalPos = _originalPos + _owner.transform.forward * _rollDistance;
		_prevPos = _originalPos;

		_currentTriggerDelay = _triggerDelay;
		_triggered = true;
	}
	
	public override void ActiveTick (float deltaTime) {
		Vector3 newPos = Vector3.zero;
		
		float t = AI.FuzzyLogic.IsItMax(_rollDuration, 0f, 0.3f, true); // Get roll progress t
		
		newPos.x = AI.FuzzyLogic.Defuzzify(t, _originalPos.x, _finalPos.x);
		newPos.y = AI.FuzzyLogic.Defuzzify(t, _originalPos.y, _finalPos.y);
		newPos.z = AI.FuzzyLogic.Defuzzify(t, _originalPos.z, _finalPos.z);
		
		// Moves by the change since the last tick, not to an absolute position, so the nav agent
		// carries the owner along the line.
		_owner.MoveNavAgent(newPos - _prevPos, false);
		_prevPos = newPos;
		
		_rollDuration += deltaTime;
		
		// Once 0.3 s have passed, the ability finishes.
		if(_rollDuration >= 0.3f) {
			_isFinished = true;
		}
	}
	
	public override void OnDeactivate () {
		// An aborted activation only clears the finished flag, so no cooldown is applied.
		if(!_triggered) {
			_isFinished = false;
			return;
		}

		_cooldown = GetCooldown(CurrentLevel);

		base.OnDeactivate ();

		_owner.CannotBeHit = false;
		_owner.DisableEnergyRegen(false);

		_isFinished = false;
	}
	
	#endregion
	
	private void TriggerBuff() {
		// Both buffs share this duration; each takes its amount from the current level's table.
		float duration = DURATION + _owner.Stats.Dexterity * _statCoefficient;

		StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.DODGE, duration, GetDodgeChance(CurrentLevel), null);
		StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.SPRINT, duration, GetMovementSpeed(CurrentLevel), null);
	}
}
