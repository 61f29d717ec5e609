/// <summary>
/// Buff_Energy_Regen represents the buff for 
/// increasing an actor's energy regeneration
/// </summary>
public class Buff_Energy_Regen : Buff
{
	public const float ENERGY_INCREASE = 50f;
	/// <summary>
	/// Used as the default duration, not as a cap: the duration constructors accept any value.
	/// </summary>
	private const float MAX_DURATION = 5f;
	
	//	CONSTRUCTORS
	public Buff_Energy_Regen(CombatActor affected, string particleReference)
	{
		_name = "Recovery";
		_buffType = Buff.BuffType.ENERGY_REGEN;
		// Reapplying replaces the active regen buff by type, so a new one takes the old one's
		// place.
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = MAX_DURATION;
		_duration = MAX_DURATION;

		_particleReference = particleReference;
		
		_power = ENERGY_INCREASE;
	}
	
	public Buff_Energy_Regen(CombatActor affected, float duration, string particleReference)
	{
		_name = "Recovery";
		_buffType = Buff.BuffType.ENERGY_REGEN;
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = duration;
		_duration = duration;

		_particleReference = particleReference;
		
		_power = ENERGY_INCREASE;
	}
	
	public Buff_Energy_Regen(CombatActor affected, float duration, float power, string particleReference)
	{
		_name = "Recovery";
		_buffType = Buff.BuffType.ENERGY_REGEN;
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = duration;
		_duration = duration;

		_particleReference = particleReference;
		
		_power = power;
	}

	// Constructor for setting the name and power scalar explicitly.
	public Buff_Energy_Regen(string name, CombatActor affected, float power, string particleReference = null, string toolTipOverride = "")
	{
		_name = name;
		_buffType = Buff.BuffType.ENERGY_REGEN;
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_particleReference = particleReference;
		
		// Power here is the caller's scalar rather than ENERGY_INCREASE.
		_power = power;
		_description = toolTipOverride;
		// No duration is set in this constructor, so the buff runs until something cancels it, and
		// the tooltip text passed in becomes its description.
		_lastsUntilCancelled = true;
	}

	public override void OnAdd ()
	{
		base.OnAdd();
		
		if (_affectedActor)
		{
			// Unlike Dodge and Sprint, regen is applied with the percentage flag true.
			_affectedActor.Stats.ModifyStat(LootManager.AffixType.Energy_Regen, _power, true);
		}
	}

	public override void OnRemove ()
	{
		base.OnRemove();
		
		if (_affectedActor)
		{
			// Reverses OnAdd with the same amount and flag. Both must match, or the regen stat is
			// left changed after removal.
			_affectedActor.Stats.ModifyStat(LootManager.AffixType.Energy_Regen, -_power, true);
		}
	}
}
