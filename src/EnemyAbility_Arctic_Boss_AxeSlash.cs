/*
 * Runs the boss's axe slash through the same OnActivate, per-frame ActiveTick and OnDeactivate
 * cycle as the other melee strikes, resolving at most one hit per activation. When the boss moves
 * faster than 5, the slash clip is limited to the chest's branch of the skeleton, so the upper
 * body swings while the rest keeps its own animation. _addedMixingTransform remembers that choice
 * across activations. A landed hit also drains player energy.
 */
using UnityEngine;

public class EnemyAbility_Arctic_Boss_AxeSlash : EnemyAbility_Active
{
    /// <summary>
    /// True while the chest is registered as a mixing transform on the slash state; it keeps Add
    /// and Remove paired so neither runs twice in a row.
    /// </summary>
    private	bool _addedMixingTransform;

    public EnemyAbility_Arctic_Boss_AxeSlash(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;
        _name = "Axe Slash";
        _description = "Basic melee strike.";
        _triggerDelay = 0.28f;
        _cooldown = 0f;
        _wpnDmgMod = 1.0f;
        _animationName = "AxeSlash";
        _atkSpdCoeff = 1f;
        _triggerParticleReference = null;
        _impactParticleReference = null;
    }

    //====================================================================================================================//
	
	public override void OnActivate()
    {
        base.OnActivate();
        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		
		// Above speed 5 the chest, and by default its children, becomes a mixing transform, so the
		// clip drives only that branch. At 5 or below it is removed and the clip drives the whole
		// body again.
		if(_owner.NavAgentSpeed > 5f)
		{
			if(!(_addedMixingTransform))
			{
				_owner.AnimationComponent[_animationName].AddMixingTransform(_owner.chest);
				_addedMixingTransform = true;
			}
		}
		else
		{
			if(_addedMixingTransform)
			{
				_owner.AnimationComponent[_animationName].RemoveMixingTransform(_owner.chest);
				_addedMixingTransform = false;
			}
		}
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        _currentTriggerDelay = _triggerDelay / AbilitySpeed;
        _isFinished = false;
    }
	
	//====================================================================================================================//

    public override void OnDeactivate()
    {
        base.OnDeactivate();

        _triggered = false;
    }

    //====================================================================================================================//

    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished == true)
            return;

        if (_currentTriggerDelay <= 0f)
        {
            if (_triggered == false)
            {
                _triggered = true;

                if (_owner.GetTarget() == null)
                    return;

                float distToTarget = _owner.DistanceToTarget;

                // Reach is wider than the punch: anything within 3 units is hit, and from 3 to 10
                // units only a target that is not behind the boss.
                if (distToTarget <= 3f)
                {
                    OnEnemyHit(_owner.GetTarget());
                }
                else if (distToTarget <= 10f)
                {
                    float normalDot = Vector3.Dot(_owner.transform.forward, _owner.DirectionToTarget);
                    if (normalDot >= 0f)
                    {
                        OnEnemyHit(_owner.GetTarget());
                    }
                }
            }
            else
            {
                if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || _owner.AnimationComponent.IsPlaying(_animationName) == false)
                {
                    _isFinished = true;
                }
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    //====================================================================================================================//

    protected void OnEnemyHit(CombatActor actor)
    {
        if (actor != null)
        {
            bool crit = false;
            int dmgAmount = CalculateDamage(out crit);

            if (actor.WillTakeDamage(_owner, dmgAmount, true))
            {
                actor.TakeDamage(_owner, dmgAmount, _damageType, crit);
                _owner.OnTargetHit();
                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
				
				// Only the player has energy to drain; other actors take damage alone.
				if(actor is PlayerActor)
				{
					((PlayerActor)actor).ConsumeEnergy(10f);
				}
            }
        }
    }
}
