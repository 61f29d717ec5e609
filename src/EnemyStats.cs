/*
 * Builds an enemy's stat containers from an EnemyStatInitializer. The constructor creates the
 * containers, including separate ones for min and max damage, then copies in each value as a base
 * value, which triggers the initializer's one-time rolls. XP is read once and stored, so it stays
 * fixed for this enemy. A Damage affix changes both ends of the range; other affixes go to the
 * base class.
 */
using UnityEngine;

public class EnemyStats : CombatActorStats{
	
	ActorStat _minDmg;
	ActorStat _maxDmg;
	int _xpWorth;
		
	#region Initialization Methods and Constructors
	public EnemyStats(EnemyStatInitializer initializer){
		InitializeContainers();
		InitializeStatValues(initializer);
	}
	
	protected override void InitializeContainers (){
		base.InitializeContainers ();
		_minDmg = new ActorStat();
		_maxDmg = new ActorStat();
	}
	
	public void InitializeStatValues(EnemyStatInitializer initializer){
		_level = initializer.Level;
		_vitality.baseValue = initializer.Vitality;
		_strength.baseValue = initializer.Strength;
		_dexterity.baseValue = initializer.Dexterity;
		_intelligence.baseValue = initializer.Intelligence;
		_armor.baseValue = initializer.Armor;
		// Stored as a whole-number percentage, so a fraction of 0.2 becomes 20.
		_rawCritChance.baseValue = initializer.CritChance * 100;
		_critDamage.baseValue = initializer.CritDamage;
		_minDmg.baseValue = initializer.Damage.x;
		_maxDmg.baseValue = initializer.Damage.y;
		_rawAtkSpd.baseValue = initializer.AttackSpeed * 100;
		_vitalityMod = 10f;
		
		_xpWorth = initializer.XP;
	}
	#endregion
	
	public override Vector2 Damage{
		get{
			return new Vector2(_minDmg.GetTotal_Int(), _maxDmg.GetTotal_Int());
		}
	}

	public int XP{
		get{
			return _xpWorth;
		}
	}
	
	public override void ModifyStat(LootManager.AffixType statToModify, float amount, bool isPercentage){
		switch(statToModify){
		case LootManager.AffixType.Damage:
			if(!isPercentage){
				_minDmg.bonusValue += amount;
				_maxDmg.bonusValue += amount;
			}else{
				_minDmg.bonusPercent += amount;
				_maxDmg.bonusPercent += amount;
			}
			break;
		default:
			base.ModifyStat(statToModify, amount, isPercentage);
			break;
		}
	}
	
	public void SetVitality(int amount){
		// Replaces the whole container, so bonuses added earlier through ModifyStat are dropped.
		_vitality = new ActorStat{ baseValue = amount };
	}
	
	public void SetVitalityModifier(float amount){
		_vitalityMod = amount;
	}
	
	public void SetDamage(int min, int max){
		_minDmg = new ActorStat{ baseValue = min };
		_maxDmg = new ActorStat{ baseValue = max };
	}
}
