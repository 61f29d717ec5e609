/*
 * Throws the boss's two axes out in front of it and pulls them back, hitting the player at most
 * once per throw. ActiveTick only counts down the trigger delay. When the delay expires, it
 * detaches the axes and starts AxeRoutine as a managed coroutine, which owns the rest of the
 * ability. The routine moves both axes each frame, plays the catch clip, checks for the hit,
 * reattaches the axes and finally sets _isFinished. The ability therefore stays active through the
 * flight plus a half-second hold after the catch.
 */
using UnityEngine;
using System.Collections;

public class EnemyAbility_Arctic_Boss_Boomerang : EnemyAbility_Active
{
	private GameObject _leftAxe;
	private GameObject _rightAxe;
	
    public EnemyAbility_Arctic_Boss_Boomerang(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;
        _name = "Axe Boomerang";
        _description = "Basic melee strike.";
        _triggerDelay = 0.28f;
        _cooldown = 5f;
        _wpnDmgMod = 0.75f;
        _animationName = "AxeThrow";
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
				// Set first so the throw starts only once. The owner must be a
				// MeleeEnemy_Arctic_Boss for these casts, and from here on ActiveTick does nothing
				// until AxeRoutine sets _isFinished.
				_triggered = true;
				((MeleeEnemy_Arctic_Boss)_owner).DetachAxes();
				
				_leftAxe = ((MeleeEnemy_Arctic_Boss)_owner).leftAxe;
				_rightAxe = ((MeleeEnemy_Arctic_Boss)_owner).rightAxe;
				ManagedCoroutine.Create(AxeRoutine());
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
                StatusEffectManager.GetInstance().AddDebuff(_owner, actor, Debuff.DebuffType.SLOW, 2f, 40f);
                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
            }
        }
    }

		private IEnumerator AxeRoutine()
		{
			bool playedCatchAnim = false;
			bool hitPlayer = false;
			
			// Total flight time shared by the outward and return legs. It is counted down with
			// Time.deltaTime, not with the deltaTime that ActiveTick receives.
			float axeTravelTime = 0.6f;
			Vector3 startLeftPos =	_leftAxe.transform.position;
			Vector3	startRightPos = _rightAxe.transform.position;
			
			// Both axes aim at the same point 15 units ahead of the chest, fixed at throw time, so
			// turning mid-flight does not bend the path. Each axe returns to its own starting
			// position.
			Vector3 endLeftPos =	_owner.chest.position + _owner.transform.forward * 15f;
			Vector3	endRightPos = _owner.chest.position + _owner.transform.forward * 15f;
			
			Vector3 leftPos = startLeftPos;
			Vector3 rightPos = startRightPos;
			
			((MeleeEnemy_Arctic_Boss)_owner).trailRenderer_leftHand.SetActive(true);
			((MeleeEnemy_Arctic_Boss)_owner).trailRenderer_rightHand.SetActive(true);
			
			// Spins the axe meshes while they fly; the Rotator children are stopped and reset
			// after the loop.
			_leftAxe.GetComponentInChildren<Rotator>().xRotationSpeed = 1000f;
			_rightAxe.GetComponentInChildren<Rotator>().xRotationSpeed = 1000f;
			_rightAxe.GetComponentInChildren<Rotator>().enabled = true;
			_leftAxe.GetComponentInChildren<Rotator>().enabled = true;
	
		while (axeTravelTime > 0f)
			{
				axeTravelTime -= Time.deltaTime;
				
				// fuzzyTime, as returned by IsItMin for the remaining time over 0 to 0.6, picks
				// the leg. Below one half, each coordinate eases out from start toward the end
				// point using start, change and fuzzyTime; otherwise it eases back from the end
				// point toward start.
				float fuzzyTime = AI.FuzzyLogic.IsItMin(axeTravelTime, 0f, 0.6f);
				
				if(fuzzyTime < (1f/2f))
				{
					leftPos.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, startLeftPos.x, endLeftPos.x - startLeftPos.x, fuzzyTime);	
					leftPos.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, startLeftPos.y, endLeftPos.y - startLeftPos.y, fuzzyTime);
					leftPos.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, startLeftPos.z, endLeftPos.z - startLeftPos.z, fuzzyTime);
					_leftAxe.transform.position = leftPos;
					
					rightPos.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, startRightPos.x, endRightPos.x - startRightPos.x, fuzzyTime);	
					rightPos.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, startRightPos.y, endRightPos.y - startRightPos.y, fuzzyTime);
					rightPos.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, startRightPos.z, endRightPos.z - startRightPos.z, fuzzyTime);
					_rightAxe.transform.position = rightPos;
				}
				
				else
				{
					leftPos.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseInQuad, endLeftPos.x, startLeftPos.x - endLeftPos.x, fuzzyTime);	
					leftPos.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseInQuad, endLeftPos.y	, startLeftPos.y- endLeftPos.y, fuzzyTime);
					leftPos.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseInQuad, endLeftPos.z, startLeftPos.z- endLeftPos.z, fuzzyTime);
					_leftAxe.transform.position = leftPos;
					
					rightPos.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseInQuad, endRightPos.x, startRightPos.x - endRightPos.x, fuzzyTime);	
					rightPos.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseInQuad, endRightPos.y, startRightPos.y- endRightPos.y, fuzzyTime);
					rightPos.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseInQuad, endRightPos.z, startRightPos.z- endRightPos.z, fuzzyTime);
					_rightAxe.transform.position = rightPos;		
					
					// The catch clip starts only once, on the first frame of the return leg.
					if(!(playedCatchAnim))
					{
						_owner.AnimationComponent.CrossFade("AxeCatch", 0.2f);
						playedCatchAnim = true;
					}
				}
			// Hit
				
				if(!(hitPlayer))
				{
					// The hit test uses the boss and player positions, not the axes. The player
					// must be within 60 degrees of forward (dot above 0.5 with a normalized
					// direction) and 3 to 15 units away. For example, a player 10 units straight
					// ahead gives dot 1 and is hit on the first frame.
					float dot = Vector3.Dot(_owner.transform.forward, Vector3.Normalize(ActorManager.Player.transform.position - _owner.transform.position));
					float dist = Vector3.Distance(ActorManager.Player.transform.position, _owner.transform.position);
					
					if(dot > 0.5f && dist >= 3f && dist <= 15f)
					{
						OnEnemyHit(ActorManager.Player);
						hitPlayer = true;
					}
				}
				
				yield return null;
			
			}
			// Stops the spin and zeroes the Rotator children's local rotation and position, so the
			// axes reattach in their resting pose.
			_rightAxe.GetComponentInChildren<Rotator>().enabled = false;
			_leftAxe.GetComponentInChildren<Rotator>().enabled = false;
			
			_leftAxe.GetComponentInChildren<Rotator>().transform.localRotation = Quaternion.identity;
			_leftAxe.GetComponentInChildren<Rotator>().transform.localPosition = Vector3.zero;
			
			_rightAxe.GetComponentInChildren<Rotator>().transform.localRotation = Quaternion.identity;
			_rightAxe.GetComponentInChildren<Rotator>().transform.localPosition = Vector3.zero;
			
			((MeleeEnemy_Arctic_Boss)_owner).trailRenderer_leftHand.SetActive(false);
			((MeleeEnemy_Arctic_Boss)_owner).trailRenderer_rightHand.SetActive(false);
			((MeleeEnemy_Arctic_Boss)_owner).AttachAxes();
			// Holds half a second after the catch before the ability reports itself finished.
			yield return new WaitForSeconds(0.5f);
			_isFinished = true;
			
		}	
}
