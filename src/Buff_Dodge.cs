/// <summary>
/// Buff_Dodge represents the buff that raises an
/// actor's dodge chance.
/// </summary>
public class Buff_Dodge : Buff
{
	/// <summary>
	/// Dodge chance points added as a flat change (percent flag false), so 30 raises the stat by 30
	/// rather than by 30% of itself.
	/// </summary>
	public const float DODGE_AMOUNT = 30f;
	public const float DEFAULT_DURATION = 10f;
	
	//	CONSTRUCTORS
	public Buff_Dodge(CombatActor affected, string particleReference)
	{
		_name = "Elusive";
		_buffType = Buff.BuffType.DODGE;
		// A second dodge buff takes this one's place by type instead of refreshing or stacking.
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = DEFAULT_DURATION;
		_duration = DEFAULT_DURATION;

		_particleReference = particleReference;
		
		_power = DODGE_AMOUNT;
	}
	
	public Buff_Dodge(CombatActor affected, float duration, string particleReference)
	{
		_name = "Elusive";
		_buffType = Buff.BuffType.DODGE;
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = duration;
		_duration = duration;

		_particleReference = particleReference;
		
		_power = DODGE_AMOUNT;
	}
	
	/// <summary>
	/// Only this constructor takes the amount from the caller; the others use DODGE_AMOUNT.
	/// </summary>
	public Buff_Dodge(CombatActor affected
	                  , float duration
	                  , float power
	                  , string particleReference)
	{
		_name = "Elusive";
		_buffType = Buff.BuffType.DODGE;
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = duration;
		_duration = duration;

		_particleReference = particleReference;
		
		_power = power;
	}

	public override void OnAdd ()
	{
		base.OnAdd();

		// Skips the stat change when there is no actor to modify.
		if (_affectedActor)
		{
			_affectedActor.Stats.ModifyStat(LootManager.AffixType.Dodge_Chance, _power, false);
		}
	}
	
	public override void OnRemove ()
	{
		base.OnRemove();
		
		if (_affectedActor)
		{
			// Subtracts the same _power that OnAdd added, so the stat returns to its earlier value
			// only if _power is not changed while the buff is active.
			_affectedActor.Stats.ModifyStat(LootManager.AffixType.Dodge_Chance, -_power, false);
		}
	}
}
