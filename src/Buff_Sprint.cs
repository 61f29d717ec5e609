/// <summary>
/// Buff_Sprint represents an actor receiving a movement speed increase.
/// </summary>
public class Buff_Sprint : Buff
{
	/// <summary>
	/// Movement speed added as flat points (percent flag false), so 40 raises the stat by 40.
	/// </summary>
	public const float MOVE_SPEED_INCREASE	= 40f;
	public const float DEFAULT_DURATION		= 5f;

	//	CONSTRUCTORS
	public Buff_Sprint(CombatActor affected, string particleReference)
	{
		_name = "Sprint";
		_buffType = Buff.BuffType.SPRINT;
		// A new sprint replaces the current one by type.
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = DEFAULT_DURATION;
		_duration = DEFAULT_DURATION;

		// Falls back to the Sprint particle path when no reference is passed; each constructor
		// does the same.
		_particleReference = particleReference != null ? particleReference : "Particles/Sprint";
		
		_power = MOVE_SPEED_INCREASE;
	}
	
	public Buff_Sprint(CombatActor affected, float duration, string particleReference)
	{
		_name = "Sprint";
		_buffType = Buff.BuffType.SPRINT;
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = duration;
		_duration = duration;
		
		_particleReference = particleReference != null ? particleReference : "Particles/Sprint";
		
		_power = MOVE_SPEED_INCREASE;
	}
	
	/// <summary>
	/// The only constructor that takes the speed amount from the caller.
	/// </summary>
	public Buff_Sprint(CombatActor affected, float duration, float power, string particleReference)
	{
		_name = "Sprint";
		_buffType = Buff.BuffType.SPRINT;
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = duration;
		_duration = duration;
		
		_particleReference = particleReference != null ? particleReference : "Particles/Sprint";
		
		_power = power;
	}

	public override void OnAdd ()
	{
		base.OnAdd();

		if (_affectedActor)
		{
			// Skipped when there is no actor.
			_affectedActor.Stats.ModifyStat(LootManager.AffixType.Movement_Speed, _power, false);
		}
	}
	
	public override void OnRemove ()
	{
		base.OnRemove();
		
		if (_affectedActor)
		{
			// Removes the same amount OnAdd applied. Here the base removal runs first, before the
			// stat change.
			_affectedActor.Stats.ModifyStat(LootManager.AffixType.Movement_Speed, -_power, false);
		}
	}
}
