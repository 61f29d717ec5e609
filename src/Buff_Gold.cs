/// <summary>
/// Buff_Gold represents an actor receiving bonus Gold from chests/objects.
/// </summary>
public class Buff_Gold : Buff
{
	bool	_isPercent	= false;
	
	//	CONSTRUCTORS
	public Buff_Gold(string name, CombatActor affected, float power, bool isPercentage, string particleReference = null, string toolTipOverride = "")
	{
		_name = name;
		_buffType = Buff.BuffType.GOLD_BONUS;
		// Duplicates stack, and each instance adds its own power to the gold bonus.
		_duplicateResponse = DuplicateEffectResponse.STACK;
		
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_particleReference = particleReference;
		
		_power = power;
		_description = toolTipOverride;
		// No duration is set, so the buff lasts until cancelled.
		_lastsUntilCancelled = true;
		
		_isPercent = isPercentage;
	}

	public override void OnAdd ()
	{
		base.OnAdd();
		
		_affectedActor.Stats.ModifyStat(LootManager.AffixType.Gold_Bonus, _power, _isPercent);
	}

	public override void OnRemove ()
	{
		// Reverts the bonus before the base removal, mirroring OnAdd, which applies it after the
		// base add. Power and the percent flag must match the add.
		_affectedActor.Stats.ModifyStat(LootManager.AffixType.Gold_Bonus, -_power, _isPercent);
		
		base.OnRemove();
	}
}
