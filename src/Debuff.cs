/*
 * Base for harmful status effects. It holds the debuff type, counts the duration down in Tick, and
 * tells the affected actor when a debuff is added, stacked, refreshed or removed.
 */
using UnityEngine;

public abstract class Debuff : StatusEffect
{
	public enum DebuffType
	{
		SLOW
		, ROOT
		, STUN
		, DoT
		, SLEEP
		, STAT
		, POISON
		, BLEED
		, ARMOR
		, ATTACK_SPEED
		, UNIQUE
		, NONE
		, FROZEN
	}
	
	//	FIELDS
	protected Debuff.DebuffType	_debuffType;

	//	CONSTRUCTORS
	protected Debuff() { }
	
	//	ACCESSORS
	public Debuff.DebuffType TypeOfDebuff
	{
		get { return _debuffType; }
	}

	//	DEBUFF METHODS
	public virtual void Tick (float deltaTime)
	{
		if (IsFinished)
		{
			return;
		}
		
		// A missing or dead target ends the debuff at once.
		if (_affectedActor == null || _affectedActor.IsDead())
		{
			IsFinished = true;
			
			return;
		}
		
		if (!_lastsUntilCancelled)
		{	
			// With a duration of 2 and 0.5 s frames, the debuff finishes on the fourth Tick.
			_duration -= deltaTime;
			
			if (_duration <= 0)
			{
				IsFinished = true;
			}
		}
	}
	
	public override void OnAdd ()
	{
		base.OnAdd();
		
		if (_affectedActor != null)
		{
			// Add the debuff
			_affectedActor.OnDebuffAdded( this );
		}
	}
	
	public override void OnRemove ()
	{
		if (_affectedActor != null)
		{
			// Remove the debuff
			_affectedActor.OnDebuffRemoved( this );
		}
		
		// Call the base method
		base.OnRemove();
	}
	
	public virtual void AddToStack ()
	{
		if (_affectedActor != null)
		{
			_affectedActor.OnDebuffAdded(this);
		}
	}
	
	public virtual void Refresh()
	{
		// Never shortens the duration: 3 s left of 10 becomes 10, but 12 s left stays 12.
		_duration = Mathf.Max(_duration, _originalDuration);
		
		if (_affectedActor != null)
		{
			_affectedActor.OnDebuffAdded(this);
		}
	}
}
