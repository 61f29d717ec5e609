/*
 * Runs a desert boss leap in two modes, chosen by the boss's IsInRangedMode. In melee mode the
 * boss jumps to a point ahead of the target. It stuns the target on landing if it is within
 * _hitRadius. In ranged mode it leaps backwards away from the target, first dropping a poison pool
 * that slows and damages actors inside it. In both modes movement is frozen during the leap, the
 * position is moved over 0.75 s, and then the ability waits out _triggerDelay before finishing.
 * OnDeactivate unfreezes movement only if activation got past its early exit.
 */
using UnityEngine;
public class EnemyAbility_Desert_Boss_Leap : EnemyAbility_Active
{
    // -------------------- DEFINITIONS --------------------

    // ---------- PRIVATE ----------
	private float _hitRadius;
    /// <summary>
    /// Shared by all instances to give each its own AoE id: the first is "desertBoss_poisonPool_0",
    /// the next "_1", and so on.
    /// </summary>
    static int _instanceNum;
    string _aoeId;
	private Vector3 _originalPos;
	private Vector3 _finalPos;
	private Vector3 _prevPos;
	private float _jumpDuration;
	private const float _totalJumpDuration = 0.75f;
    const float _poisonPoolRadius = 10;
    const float _tickInterval = 1f;
    const float _dotWpnDmgMod = 1;
    bool _landed;
    bool _hitEnemies;

    // -------------------- METHODS --------------------
    // ---------- CREATION METHODS ----------
    public EnemyAbility_Desert_Boss_Leap(Enemy owner)
    {
        // ------- STATS ------
        _abilityStat = AbilStat.DEXTERITY;
        _damageType = DmgType.PHYSICAL;
        _owner = owner;
		_name = "Leap";
		_animationName = "Leap";
		_triggerDelay = 1f;
		_cooldown = 3.5f;

        _wpnDmgMod = 2.5f;
        _atkSpdCoeff = 1f;
		_hitRadius = 7;
        // ------ VISUALS & AUDIO -----
        _triggerParticleReference = null;
		_impactParticleReference = null;
        _aoeId = "desertBoss_poisonPool_" + _instanceNum;
        _instanceNum++;
    }

    // ---------- CONTROL METHODS ----------
    public override void OnActivate()
    {
		// A boss that cannot move finishes at once, skipping base activation, freezing and
		// _triggered; OnDeactivate then returns early.
		if(_owner.Stats.MovementSpeed <= 0.001f)
		{
			_isFinished = true;
			return;
		}

		base.OnActivate();

		_isFinished = false;
		_triggered = true; // keep here for health door
		_landed = false;
        _hitEnemies = false;
		_currentTriggerDelay = _triggerDelay;
        _jumpDuration = 0;
		// Movement and rotation stay frozen until OnDeactivate, so the tick code alone positions
		// and turns the boss.
		_owner.FreezeMovement(true);
		_owner.FreezeRotation(true);
        if (((MeleeEnemy_Desert_Boss)_owner).IsInRangedMode)
        {
            _originalPos = _owner.transform.position;
            // The back-leap target is 10 units (_poisonPoolRadius) directly away from the target.
            _finalPos = _owner.transform.position + (-_owner.DirectionToTarget * _poisonPoolRadius);
			_prevPos = _originalPos;
            // Playing the leap clip backwards from 90% makes the jump read as a retreat.
            _owner.AnimationComponent[_animationName].speed = -1.5f;
            _owner.AnimationComponent[_animationName].normalizedTime = 0.9f;
            // The pool is dropped at the starting position before the boss leaves it.
            DropPoisonPool();
        }
        else
        {
            _originalPos = _owner.transform.position;
            // Leads the target along its forward direction by 0 to 5 units, depending on its
            // current speed against run speed scaled by MovementSpeed percent.
            _finalPos = _owner.GetTarget().transform.position + (_owner.GetTarget().transform.forward * AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(_owner.GetTarget().Speed, 0, Constants.playerRunSpeed * (_owner.GetTarget().Stats.MovementSpeed / 100f)), 0, 5));
            // Adds 2 units along the boss's own forward direction to the landing point.
            _finalPos += (_owner.transform.forward * 2);
            _prevPos = _originalPos;
            _owner.AnimationComponent[_animationName].speed = 1.5f;
            _owner.AnimationComponent[_animationName].normalizedTime = 0;
        }
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Desert/desert_boss_sfx_jump") as AudioClip);

		_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
    }


	public override void OnDeactivate()
	{
		// Relies on _triggered being set in OnActivate, so a skipped activation does not unfreeze
		// or reset anything.
		if(!_triggered) // we shouldnt trigger because we never started
			return;

		base.OnDeactivate();
		_owner.FreezeMovement(false);
        _owner.FreezeRotation(false);
        _triggered = false;
        _originalPos = Vector3.zero;
        _finalPos = Vector3.zero;
	}




    // ---------- TICK METHODS ----------
    public override void ActiveTick(float deltaTime)
    {
        // The mode is read again each tick, so a mode change mid-leap switches which tick runs.
        if(((MeleeEnemy_Desert_Boss)_owner).IsInRangedMode)
        {
            RangedTick(deltaTime);
        }
        else
        {
            MeleeTick(deltaTime);
        }
    }

    private void RangedTick(float deltaTime)
    {
        if(_jumpDuration < _totalJumpDuration)
        {
            if(_originalPos != _finalPos)
            {
                Vector3 newPos = Vector3.zero;

			    // Elapsed jump time goes through IsItMax over 0 to 0.75 s, and each axis is
			    // Defuzzify'd between the start and end points.
			    float timeFuzz = AI.FuzzyLogic.IsItMax(_jumpDuration, 0, _totalJumpDuration);

                newPos.x = AI.FuzzyLogic.Defuzzify(timeFuzz, _originalPos.x, _finalPos.x);
                newPos.y = AI.FuzzyLogic.Defuzzify(timeFuzz, _originalPos.y, _finalPos.y);
                newPos.z = AI.FuzzyLogic.Defuzzify(timeFuzz, _originalPos.z, _finalPos.z);

                // Moves by the change from the last interpolated point rather than setting the
                // position directly, so the nav agent applies the motion.
                _owner.MoveNavAgent(newPos - _prevPos, true);

			    _prevPos = newPos;
                // Turns toward original minus final, so while retreating the boss keeps facing the
                // target.
                _owner.SetRotation(Quaternion.Slerp(_owner.transform.rotation, Quaternion.LookRotation(Vector3.Normalize(_originalPos - _finalPos)), 5 * deltaTime), true);
            }
            _jumpDuration += deltaTime;
        }
        else
        {
            if(!_hitEnemies) // we are close enough to land
            {
                // Runs once on landing to return to idle; _hitEnemies guards it from repeating.
                _owner.AnimationComponent.CrossFade(_owner.IdleAnim, 0.2f);
                _hitEnemies = true;
            }
            if (_landed) // have we finished the animation of the attack?
            {
                _isFinished = true;
            }
            else if (_currentTriggerDelay <= 0)
            {
                // _currentTriggerDelay is only counted down after the jump, so the boss waits
                // about 1 s after landing before finishing.
                _landed = true;
            }
            else
            {
                _currentTriggerDelay -= deltaTime;
            }
        }
    }

    private void MeleeTick(float deltaTime)
    {
        if(_jumpDuration < _totalJumpDuration)
        {
            if(_originalPos != _finalPos)
            {
                Vector3 newPos = Vector3.zero;

			    float timeFuzz = AI.FuzzyLogic.IsItMax(_jumpDuration, 0, _totalJumpDuration);

                newPos.x = AI.FuzzyLogic.Defuzzify(timeFuzz, _originalPos.x, _finalPos.x);
                newPos.y = AI.FuzzyLogic.Defuzzify(timeFuzz, _originalPos.y, _finalPos.y);
                newPos.z = AI.FuzzyLogic.Defuzzify(timeFuzz, _originalPos.z, _finalPos.z);

                _owner.MoveNavAgent(newPos - _prevPos, true);

			    _prevPos = newPos;
                // In melee the boss turns toward its direction of travel.
                _owner.SetRotation(Quaternion.Slerp(_owner.transform.rotation, Quaternion.LookRotation(Vector3.Normalize(_finalPos - _originalPos)), 5 * deltaTime), true);
            }
            _jumpDuration += deltaTime;
        }
        else
        {
            if(!_hitEnemies) // we are close enough to land
            {
                // The stun check happens once, on the first tick after the jump time runs out.
                StunPlayer();
                _owner.AnimationComponent.CrossFade(_owner.IdleAnim, 0.2f);
                _hitEnemies = true;

            }
            if (_landed) // have we finished the animation of the attack?
            {
                _isFinished = true;
            }
            else if (_currentTriggerDelay <= 0)
            {
                _landed = true;
            }
            else
            {
                _currentTriggerDelay -= deltaTime;
            }
        }
    }

    private void StunPlayer()
    {
        // Only a target within _hitRadius (7 units) of the landing spot is hit.
        if (_owner.DistanceToTarget <= _hitRadius)
        {
            OnEnemyHit(_owner.GetTarget());
        }
    }

    private void DropPoisonPool()
    {
        ParticleManager.GetInstance().SpawnParticle("Particles/DesertBoss_PoisonPool", _owner.transform.position, Quaternion.identity);

        // The instantiated sphere trigger is the collider that defines the pool area.
        GameObject clone = Object.Instantiate(_sphereTrigger, _owner.transform.position, Quaternion.identity) as GameObject;
        // AoEEnter is passed in two callback slots and AoEExit in the third, along with the pool
        // radius for both size vectors and 20 as a further argument.
        clone.GetComponent<AbilityTrigger>().Activate(AoEEnter, AoEEnter, AoEExit, new Vector3(_poisonPoolRadius, _poisonPoolRadius, _poisonPoolRadius), new Vector3(_poisonPoolRadius,_poisonPoolRadius,_poisonPoolRadius), 20f, Constants.ENEMY_ATTACK_LAYER);
        // Registers OnDotHit to tick every 1 s for actors in this instance's AoE.
        AoEManager.GetInstance().AddAoE(_aoeId, OnDotHit, _tickInterval, true);
        AoEManager.GetInstance().AddColliderToAoE(_aoeId, clone);
    }

    protected void OnEnemyHit(CombatActor actor)
    {
        bool wasCritical = false;
		int dmgAmount = CalculateDamage(out wasCritical);

        if (actor.WillTakeDamage(_owner, dmgAmount, true, true))
        {
			actor.TakeDamage(_owner, dmgAmount, _damageType, wasCritical);
			ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
            StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.STUN);
            int mod = NGUITools.RandomRange(1, 2);
            AudioManager.GetInstance().PlaySound(actor.transform, ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + mod) as AudioClip, 1, Random.Range(0.85f, 1.15f));
        }
    }

    protected void OnDotHit(CombatActor actor)
    {
        bool wasCritical = false;
        // Pool ticks use _dotWpnDmgMod of 1 in place of the leap's 2.5 weapon modifier.
        int dmgAmount = CalculateDamage(_dotWpnDmgMod, out wasCritical);

        if (actor.WillTakeDamage(_owner, dmgAmount, true, true))
        {
            actor.TakeDamage(_owner, dmgAmount, _damageType, wasCritical);
            ParticleManager.GetInstance().SpawnParticle("Particles/PoisonDmgEffect", actor.chest.position, Quaternion.identity, true, actor.chest);
        }
    }

    protected void AoEEnter(GameObject obj)
    {
        if (obj == null)
            return;
        CombatActor actor = obj.GetComponent<CombatActor>();
        if (actor)
        {
            // An actor entering is both added as an AoE victim and slowed; AoEExit undoes both.
            AoEManager.GetInstance().AddVictimToAoE(_aoeId, actor, true);
            StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.SLOW);
        }
    }

    protected void AoEExit(GameObject obj)
    {
        if (obj == null)
            return;
        CombatActor actor = obj.GetComponent<CombatActor>();
        if (actor)
        {
            // Leaving the pool ends both the damage ticks and the slow for that actor.
            AoEManager.GetInstance().RemoveVictimFromAoE(_aoeId, actor);
            StatusEffectManager.GetInstance().RemoveDebuff(actor, Debuff.DebuffType.SLOW);
        }
    }
}
