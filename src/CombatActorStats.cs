/*
 * Keeps one ActorStat container per combat stat and turns their totals into the numbers the rest
 * of the game reads. The constructor builds the containers through the virtual
 * InitializeContainers, so an override runs before any derived constructor body. Item and buff
 * effects come in through ModifyStat, which only adds to a container's buffValue or buffPercent.
 * Every property recomputes its total from the containers each time it is read.
 */
using UnityEngine;

public class CombatActorStats  {
	protected int _level = 0;

	/// <summary>
	/// Multiplier that turns the vitality total into extra health in MaxHealth. This class never
	/// assigns it, so it stays 0 here and vitality adds nothing unless a subclass sets it.
	/// </summary>
	protected float _vitalityMod;

	protected ActorStat _strength = null;

	protected ActorStat _dexterity = null;

	protected ActorStat _intelligence = null;

	protected ActorStat _vitality = null;

	protected ActorStat _armor = null;

	protected ActorStat _health = null;

	protected ActorStat _rawAtkSpd = null;

	protected ActorStat _rawDodgeChance = null;

	protected ActorStat _rawCritChance = null;

	protected ActorStat _critRating = null;

	protected ActorStat _critDamage = null;

	protected ActorStat _movementSpeed = null;

	protected ActorStat _blockChance = null;

	protected ActorStat _reducedMovementImpairs = null;

	public CombatActorStats() {
		InitializeContainers();
	}

	#region PROPERTIES

	/// <summary>
	/// Block chance is exposed as a float but read through GetTotal_Int, so fractions are lost. For
	/// example, base 5 plus a 0.3 buff gives 5.3, which returns 5. Dodge chance, crit chance, crit
	/// damage and movement speed round the same way.
	/// </summary>
	public float BlockChance {
		get {
			return _blockChance.GetTotal_Int();
	}
	}

	public int CurrentLevel {
		get {
			return _level;
		}
	}

	public int HighestMainStatValue {
		get {
			return Mathf.Max(Strength, Dexterity, Intelligence);
		}
	}

	public int Strength {
		get {
			return _strength.GetTotal_Int();
		}
	}
	public int Dexterity {
		get {
			return _dexterity.GetTotal_Int();
		}
	}
	public int Intelligence {
		get {
			return _intelligence.GetTotal_Int();
		}
	}
	public int Vitality {
		get {
			return _vitality.GetTotal_Int();
		}
	}
	public int Armor {
		get {
			return _armor.GetTotal_Int();
		}
	}
	public int MaxHealth {
		get {
			// Both parts are rounded before they are added. For example, health 100, vitality 10
			// and a modifier of 2.5 give 100 + 25 = 125.
			return Mathf.RoundToInt(_health.GetTotal_Int() + (_vitality.GetTotal_Int() * _vitalityMod));
		}
	}

	public virtual float DodgeChance {
		get {
			return _rawDodgeChance.GetTotal_Int();
		}
	}

	public virtual float CritChance {
		get {
			return _rawCritChance.GetTotal_Int();
		} 
	}
	public float CritDamage {
		get {
			return _critDamage.GetTotal_Int();
		}
	}
	public float MovementSpeed {
		get {
			return _movementSpeed.GetTotal_Int();
		}
	}

	public virtual float AttackSpeed {
		get {
			// The raw total is read as a percentage, so a total of 150 gives 1.5.
			return _rawAtkSpd.GetTotal_Int()/100f;		
		}
	}

	public virtual Vector2 Damage {
		get {
			// This class has no damage range, so AverageDamage returns 0 unless Damage is
			// overridden.
			return Vector2.zero;
		}
	}

	public float AverageDamage {
		get {
			Vector2 damageRange = Damage;
			return (damageRange.x + damageRange.y) / 2f;
		}
	}

	public float ReducedMovementImpairs {
		get {
			// Uses the unrounded float total, unlike the other stat properties.
			return _reducedMovementImpairs.GetTotal_Float();
		}
	}
	#endregion

	/// <summary>
	/// Every container must be created here, since the properties dereference them without null
	/// checks. An override that skips one makes reading that property throw a
	/// NullReferenceException.
	/// </summary>
	protected virtual void InitializeContainers () {
		_strength = new ActorStat();
		_dexterity = new ActorStat();
		_intelligence = new ActorStat();
		_vitality = new ActorStat();
		_armor = new ActorStat();
		_health = new ActorStat();
		_rawAtkSpd = new ActorStat();
		_rawDodgeChance = new ActorStat();
		_rawCritChance = new ActorStat();
		_critRating = new ActorStat();
		_critDamage = new ActorStat();
		_movementSpeed = new ActorStat();
		_blockChance = new ActorStat ();
		_reducedMovementImpairs = new ActorStat ();

		// Defaults that apply before any modifier: a movement speed base of 100 and a crit chance
		// base of 5.
		_movementSpeed.baseValue = 100.0f;
		_rawCritChance.baseValue = 5f;

	}

	/// <summary>
	/// Adds to the chosen stat's buffValue, or to its buffPercent as percentage points, where 20
	/// means ×1.2 in the total. To undo an effect, pass the same stat and flag with the amount
	/// negated. Affix types not listed in the switch are ignored.
	/// </summary>
	public virtual void ModifyStat(LootManager.AffixType statToModify, float amount, bool isPercentage)
	{
		switch(statToModify)
		{
		case LootManager.AffixType.Block_Chance:
			if(isPercentage == false)
				_blockChance.buffValue += amount;
			else
				_blockChance.buffPercent += amount;
			break;
		case LootManager.AffixType.Raw_Attack_Speed:	
			if(isPercentage == false)
				_rawAtkSpd.buffValue += amount;
			else
				_rawAtkSpd.buffPercent += amount;
			break;

		case LootManager.AffixType.Armor:	
			if(isPercentage == false)
				_armor.buffValue += amount;
			else
				_armor.buffPercent += amount;
			break;

		case LootManager.AffixType.Dodge_Chance:	
			if(isPercentage == false)
				_rawDodgeChance.buffValue += amount;
			else
				_rawDodgeChance.buffPercent += amount;
			break;

		case LootManager.AffixType.Raw_Crit_Chance:	
			if(isPercentage == false)
				_rawCritChance.buffValue += amount;
			else
				_rawCritChance.buffPercent += amount;
			break;

		case LootManager.AffixType.CritDamage:	
			if(isPercentage == false)
				_critDamage.buffValue += amount;
			else
				_critDamage.buffPercent += amount;
			break;

		case LootManager.AffixType.CritRating:	
			if(isPercentage == false)
				_critRating.buffValue += amount;
			else
				_critRating.buffPercent += amount;						
			break;

		case LootManager.AffixType.Dexterity:	
			if(isPercentage == false)
				_dexterity.buffValue += amount;
			else
				_dexterity.buffPercent += amount;
			break;

		case LootManager.AffixType.HP:	
			if(isPercentage == false)
				_health.buffValue += amount;
			else
				_health.buffPercent += amount;
			break;

		case LootManager.AffixType.Intelligence:	
			if(isPercentage == false)
				_intelligence.buffValue += amount;
			else
				_intelligence.buffPercent += amount;

			break;

		case LootManager.AffixType.Movement_Speed:	
			if(isPercentage == false)
				_movementSpeed.buffValue += amount;
			else
				_movementSpeed.buffPercent += amount;
			break;

		case LootManager.AffixType.Strength:	
			if(isPercentage == false)
				_strength.buffValue += amount;
			else
				_strength.buffPercent += amount;
			break;
			
		case LootManager.AffixType.Vitality:	
			if(isPercentage == false)
				_vitality.buffValue += amount;
			else
				_vitality.buffPercent += amount;
			break;

		case LootManager.AffixType.Reduced_Duration_Of_Mvmt_Impairs:	
			if(isPercentage == false)
				_reducedMovementImpairs.buffValue += amount;
			else
				_reducedMovementImpairs.buffPercent += amount;
			break;
		}

	}

	public float CalculateMitigationFromArmor (int armor)
	{
		// The expression reduces to armor / _level × 0.003. For example, level 10 and armor 200
		// give 10 × 200 × 0.01 × 0.003 = 0.06.
		return _level*armor * Mathf.Pow(1f/_level,2) * 0.3f/100;
	}
}
