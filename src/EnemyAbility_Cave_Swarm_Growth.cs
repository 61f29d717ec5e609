/*
 * Lets a swarm enemy grow stronger, using the ability at most three times. Activation plays an
 * enrage sound and starts a 0.5 s countdown. On the first tick after it, the ability raises the
 * growth level, adds a heal-over-time buff and attaches a growth particle to the owner. It then
 * waits another 0.5 s before finishing. IsOffCooldown also returns false once three growths have
 * happened.
 */
using UnityEngine;
public class EnemyAbility_Cave_Swarm_Growth : EnemyAbility_Active
{
    // -------------------- DEFINITIONS --------------------

    // ---------- PRIVATE ----------
	int _growthLevel;
	

    // -------------------- METHODS --------------------
    // ---------- CREATION METHODS ----------
	public EnemyAbility_Cave_Swarm_Growth(Enemy owner)
    {
        // ------- STATS ------

        _abilityStat = AbilStat.DEXTERITY; 
        _damageType = DmgType.PHYSICAL;

        _owner = owner;

        _name = "Growth";
        _animationName = null;
        _triggerDelay = 0.5f;

        _cooldown = 5f;

        _wpnDmgMod = 1f;
        
        _atkSpdCoeff = 1f;

        // ------ VISUALS & AUDIO -----
        _triggerParticleReference = null;
        _impactParticleReference = "Particles/CaveSwarm_Growth";

    }

	public override bool IsOffCooldown 
	{
		get {
			// _growthLevel is private and only ever incremented, so after the third growth this
			// stays false for the life of the instance.
			return (_currentCooldown <= 0f && _growthLevel < 3);
		}
	}
    // ---------- CONTROL METHODS ----------
    public override void OnActivate()
    {
        _isFinished = false;
        _currentTriggerDelay = _triggerDelay;
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Cave/Swarm/cave_swarm_sfx_enrage") as AudioClip, 1, Random.Range(0.85f, 1.15f));
    }

	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;
	}

    // ---------- TICK METHODS ----------
    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished)
            return;
        if (_currentTriggerDelay <= 0)
        {
            if (!_triggered) // this is the first update after we hit the trigger delay
			{
				// The level is counted when the effect fires, not on activation, so a use that
				// ends before the trigger delay does not count.
				_growthLevel++;


				StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.HEAL_OVER_TIME);
				ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, _owner.transform.position, Quaternion.identity, true, _owner.transform);
                
				_triggered = true;
				// Re-arming the countdown gives a second 0.5 s wait; the else branch sets
				// _isFinished only once this has also run out.
				_currentTriggerDelay = 0.5f; 
            }
            else // this is every update after we've triggered the attack
            {
                	// Reached only after _triggered is set and the second delay has expired.
                	_isFinished = true;
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    private System.Collections.IEnumerator ScaleRoutine()
    {
        // Scales the transform that holds the AnimationComponent, and starts from its current
        // local scale.
        Vector3 originalScale = _owner.AnimationComponent.transform.localScale;
        float duration = 0f;
        while (duration < 0.4f)
        {
            // Stops scaling as soon as the owner is gone or enters the "dead" state, leaving
            // whatever scale was last set.
            if (_owner != null && !_owner.IsInState("dead"))
            {
                // Progress comes from elapsed time over 0.4 s through IsItMax; each axis eases
                // from its original value with 0.5 as the other end value.
                float fuzzyTime = AI.FuzzyLogic.IsItMax(duration, 0, 0.4f, true);
                Vector3 scale = Vector3.zero;
                scale.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, originalScale.x, 0.5f, fuzzyTime);
                scale.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, originalScale.y, 0.5f, fuzzyTime);
                scale.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, originalScale.z, 0.5f, fuzzyTime);
                _owner.AnimationComponent.transform.localScale = scale;
                duration += Time.deltaTime;
                yield return null;
            }
            else
                break;
        }
    }
}
