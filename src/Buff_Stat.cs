/*
 * Changes one chosen stat of the affected actor by a fixed amount while active, either for a set
 * duration or until cancelled, and undoes the change on removal. OnAdd applies power after the
 * base add, and OnRemove subtracts it before the base removal, so the stat change sits inside the
 * buff's active span. A subclass uses the protected constructor and fills the fields itself.
 */
using UnityEngine;

/// <summary>
/// Buff_Stat represents a buff changing the value of one
/// of the affected's stats.
/// </summary>
public class Buff_Stat : Buff
{
	protected LootManager.AffixType _modifiedStat;
	/// <summary>
	/// Passed straight to ModifyStat on both add and remove, so both calls treat the amount the
	/// same way.
	/// </summary>
	protected bool _isPercentage;
	
	//	CONSTRUCTORS
	protected Buff_Stat() {}
	
	public Buff_Stat(string name, CombatActor affected, float duration, LootManager.AffixType statToModify
	           	 , float modifyAmount, bool isPercentage = false, string particleReference = null, Transform particleParent = null)
	{
		_buffType = Buff.BuffType.STAT_BONUS;
		// A second instance replaces the first instead of stacking.
		_duplicateResponse = DuplicateEffectResponse.REPLACE;
		
		_name = name;
		_affectedActor = affected;
		_affectedActorName = _affectedActor.name;
		
		_duration = duration;
		_originalDuration = duration;
		
		_modifiedStat = statToModify;
		_power = modifyAmount;
		_isPercentage = isPercentage;
		
		_particleReference = particleReference;
		_particleParent = particleParent;
	}
	
	public Buff_Stat(string name, CombatActor affected, LootManager.AffixType statToModify
	           	 , float modifyAmount, bool isPercentage = false, string particleReference = null
	           	 , Transform particleParent = null, string toolTipOverride = "")
	{
		_buffType = Buff.BuffType.STAT_BONUS;
		_duplicateResponse = DuplicateEffectResponse.REPLACE;
		
		_name = name;
		_affectedActor = affected;
		_affectedActorName = _affectedActor.name;
		
		_modifiedStat = statToModify;
		_power = modifyAmount;
		_isPercentage = isPercentage;
		
		_particleReference = particleReference;
		_particleParent = particleParent;
		
		// This constructor sets no duration, so the buff runs until cancelled and shows the
		// tooltip override as its description.
		_lastsUntilCancelled = true;
		_description = toolTipOverride;
	}
	
	//	ACCESSORS
	public LootManager.AffixType ModifiedStat
	{
		get { return _modifiedStat; }
	}

	//	BUFF METHODS
	public override void OnAdd ()
	{
		// Call base onAdd method
		base.OnAdd();
		
		_affectedActor.Stats.ModifyStat(_modifiedStat, _power, _isPercentage);
	}
	
	public override void OnRemove ()
	{
		// Negating the same power reverts exactly what OnAdd applied, provided power and the stat
		// are unchanged while the buff is active.
		_affectedActor.Stats.ModifyStat(_modifiedStat, -_power, _isPercentage);
		
		// Call the base method
		base.OnRemove();
	}
}
