/*
 * Heals the affected actor a fixed share of its maximum health once per second for the buff's
 * duration. OnAdd resets the tick timer. Tick accumulates frame time only after the base Tick has
 * had its chance to end the buff.
 */
using UnityEngine;

public class Buff_HoT : Buff
{
	private const float DEFAULT_DURATION = 5f;
	private const float TICK_INTERVAL = 1f;
	/// <summary>
	/// Percent of max health healed per tick. It is multiplied by 0.01 below, so 2 means 2%.
	/// </summary>
	private const float HEALTH_PERCENT_PER_TICK = 2f;
	
	private float _currentTickInterval;
	private float _currentDuration;
	
	//	CONSTRUCTORS
	public Buff_HoT(CombatActor affected, string particleReference)
	{
		_name = "Replenish";
		_buffType = Buff.BuffType.HEAL_OVER_TIME;
		_duplicateResponse = DuplicateEffectResponse.REFRESH;
		_affectedActor = affected;
		_affectedActorName = _affectedActor.name;
		_originalDuration = DEFAULT_DURATION;
		_duration = DEFAULT_DURATION;
		
		_particleReference = particleReference;
	}
	
	public Buff_HoT(CombatActor affected, float duration, string particleReference)
	{
		_name = "Replenish";
		_buffType = Buff.BuffType.HEAL_OVER_TIME;
		_duplicateResponse = DuplicateEffectResponse.REFRESH;
		_affectedActor = affected;
		_affectedActorName = _affectedActor.name;
		_originalDuration = duration;
		_duration = duration;
		
		_particleReference = particleReference;
	}
	
	public override void OnAdd ()
	{
		base.OnAdd();
		
		_currentTickInterval = 0f;
	}
	
	public override void Tick (float deltaTime)
	{
		base.Tick(deltaTime);
		
		// Stops healing on the frame the base Tick finishes the buff.
		if (IsFinished)
		{
			return;
		}
		
		_currentTickInterval += deltaTime;
		
		if (_currentTickInterval >= TICK_INTERVAL)
		{
			// A 500 max-health actor gets round(500 * 2 * 0.01) = 10 per tick, with a null source.
			_affectedActor.ReceiveHealing(null, Mathf.RoundToInt(_affectedActor.Stats.MaxHealth * HEALTH_PERCENT_PER_TICK * 0.01f));
			// Resetting to zero drops any overshoot. With 0.3 s frames, ticks land at 1.2 s and
			// 2.4 s rather than every second.
			_currentTickInterval = 0f;
		}
	}
}
