/// <summary>
/// Buff_Energy_Reduction reduces the total 
/// energy consumption of the affected actor
/// by 50%. This affects all active ability
/// energy use.
/// </summary>
public class Buff_Energy_Reduction : Buff
{
	/// <summary>
	/// Added as flat points to the energy reduction stat, which is itself a percentage: 50 halves
	/// energy use.
	/// </summary>
	public const float ENERGY_REDUCTION_PERCENT = 50f;

	public Buff_Energy_Reduction(CombatActor affected, string particleReference)
	{
		_name = "Second Wind";
		_buffType = Buff.BuffType.ENERGY_REDUCTION;
		// A second application is ignored, so the reduction never exceeds one buff's power.
		_duplicateResponse = DuplicateEffectResponse.IGNORE;
		_affectedActor = affected;
		_affectedActorName = _affectedActor.name;
		// This constructor sets no duration; the buff stays until something cancels it.
		_lastsUntilCancelled = true;
		
		_particleReference = particleReference;
		
		_power = ENERGY_REDUCTION_PERCENT;
	}
	
	public Buff_Energy_Reduction(CombatActor affected, float duration, string particleReference)
	{
		_name = "Second Wind";
		_buffType = Buff.BuffType.ENERGY_REDUCTION;
		_duplicateResponse = DuplicateEffectResponse.IGNORE;
		_affectedActor = affected;
		_affectedActorName = _affectedActor.name;
		_originalDuration = duration;
		_duration = duration;
		
		_particleReference = particleReference;
		
		_power = ENERGY_REDUCTION_PERCENT;
	}
	
	public Buff_Energy_Reduction(CombatActor affected
	                             , float duration
	                             , float power
	                             , string particleReference)
	{
		_name = "Second Wind";
		_buffType = Buff.BuffType.ENERGY_REDUCTION;
		_duplicateResponse = DuplicateEffectResponse.IGNORE;
		_affectedActor = affected;
		_affectedActorName = _affectedActor.name;
		_originalDuration = duration;
		_duration = duration;
		
		_particleReference = particleReference;
		
		_power = power;
	}

	public override void OnAdd ()
	{
		base.OnAdd();
		
		if (_affectedActor)
		{
			// Flat points (the stat has no base for a percentage to scale); OnRemove subtracts the
			// same power, so power must stay fixed while active.
			_affectedActor.Stats.ModifyStat(LootManager.AffixType.Energy_Reduction, _power, false);
		}
	}
	
	public override void OnRemove ()
	{
		base.OnRemove();
		
		if (_affectedActor)
		{
			_affectedActor.Stats.ModifyStat(LootManager.AffixType.Energy_Reduction, -_power, false);
		}
	}
}
