/*
 * Makes the boss charge straight ahead until it runs into terrain or architecture. OnActivate
 * freezes the boss's movement and rotation and plays the wind-up clip, and the freeze holds until
 * OnDeactivate releases it and stops the Charge clip. After the trigger delay, ActiveTick switches
 * to the Charge clip. On each later frame it pushes the boss forward through MoveNavAgent, hits
 * the player once if close, and ends with a self-stun when a wall is ahead.
 */
using UnityEngine;

public class EnemyAbility_Arctic_Boss_Charge : EnemyAbility_Active
{
	private	bool _hitPlayer = false;

    public EnemyAbility_Arctic_Boss_Charge(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;
        _name = "Charge";
        _description = "Basic melee strike.";
        _triggerDelay = 0.5f;
        _cooldown = 6f;
        _wpnDmgMod = 1.5f;
        _animationName = "ChargeBegin";
        _atkSpdCoeff = 1f;
        _triggerParticleReference = null;
        _impactParticleReference = null;
    }

    //====================================================================================================================//
	
	public override void OnActivate()
    {
        base.OnActivate();
		
        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        _currentTriggerDelay = _triggerDelay / AbilitySpeed;
		
		_owner.FreezeMovement(true);
		_owner.FreezeRotation(true);
		
		_hitPlayer = false;
        _isFinished = false;
    }
    //====================================================================================================================//

    public override void OnDeactivate()
    {
        base.OnDeactivate();

        _triggered = false;
		
			_owner.AnimationComponent.Stop("Charge");			
			_owner.FreezeMovement(false);
			_owner.FreezeRotation(false);
    }

		//====================================================================================================================//
        
		public override void ActiveTick(float deltaTime)
			{
				if(_isFinished == true)
				return;

			if(_currentTriggerDelay <= 0f)
			{
				if(_triggered == false)
				{
					_triggered = true;
					
					// The wind-up gives way to the running clip; forward motion begins on the next
					// tick.
					_owner.AnimationComponent.CrossFade("Charge", 0.2f);
					
				}
				
				else
				{
					// Proximity alone decides the hit: a player within 4 units, in any direction,
					// is struck once per charge, since _hitPlayer is only cleared in OnActivate.
					if(!(_hitPlayer) && Vector3.Distance(_owner.transform.position, ActorManager.Player.transform.position) <= 4f)
					{
						_hitPlayer = true;
						OnEnemyHit(ActorManager.Player);
					}
					
					// The ray starts 3 units above the boss's position and looks 5 units ahead on
					// the terrain and architecture layers only. In this class it is the only way
					// the charge finishes.
					Vector3 chestPos = _owner.transform.position;
					chestPos.y += 3f;
					
					if(Physics.Raycast(chestPos, _owner.transform.forward, 5f, (1 << Constants.TERRAIN_LAYER) | (1 << Constants.ARCHITECTURE_LAYER)))
					{
						StatusEffectManager.GetInstance().AddDebuff(_owner, Debuff.DebuffType.STUN, 2f);
						_isFinished = true;
					}
					else
					{
						// Speed is 1.3 times the default, scaled by the movement-speed stat as a
						// percentage. A default of 8 with stat 100 gives 10.4 units per second,
						// about 0.17 per tick at 60 frames per second.
						_owner.MoveNavAgent(_owner.transform.forward * (_owner.DefaultMovementSpeed * 1.3f * (_owner.Stats.MovementSpeed / 100f)) * deltaTime, true);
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
				
				Vector3 moveDirection ;
				
				// Pushes the player diagonally away. A positive dot with right means the player is
				// on the boss's right, so the direction is halfway between forward and right,
				// normalized to a 45-degree diagonal; otherwise it is forward-left.
				float dot = Vector3.Dot(_owner.transform.right, Vector3.Normalize(ActorManager.Player.transform.position - _owner.transform.position));
				
				if(dot > 0f)
				{
					moveDirection = Vector3.Lerp(_owner.transform.forward, _owner.transform.right, 0.5f).normalized;
				}
				else
				{
					moveDirection = Vector3.Lerp(_owner.transform.forward, -_owner.transform.right, 0.5f).normalized;
				}
                actor.Knockback(moveDirection, 10f, 0.2f);
            }
        }
    }
}
