/*
 * An arctic alpha melee enemy that brings three pack enemies with it and shares incoming damage
 * with any of them still alive. Initialize spawns the pack before calling base.Initialize, which
 * in turn runs the InitializeAbilities and InitializeAnimations overrides below; only after that
 * are speed, ranges, sounds and name set. TakeDamage splits off a share for each living pack unit
 * and sends it as a homing particle through HealthLinkRoutine, which applies it on arrival. The
 * combat idle and leash state handlers pass the alpha's target and state on to the pack.
 */
using UnityEngine;
using System.Collections;
using AI;

[AddComponentMenu("Pylon/Actors/Enemy/Arctic/Alpha")]
public class MeleeEnemy_Arctic_Alpha : MeleeEnemy
{
     
    #region Fields
    private MeleeEnemy_Arctic_Pack[] _packUnits;

    /// <summary>
    /// Shared by every alpha, so each instance gets the next number in its GameObject name.
    /// </summary>
    private static uint _instanceNum = 0u;

    #endregion
     
    #region Interface
    public override void Initialize ()
    {
        // Spawn 3 packUnits
        _packUnits = new MeleeEnemy_Arctic_Pack[3];
        for (int i = 0; i < 3; i++)
        {
            // The int overload of Random.Range excludes its upper bound, so the level is the
            // player's level or one below it, then clamped to the allowed enemy levels.
            int level = Mathf.Clamp(
                UnityEngine.Random.Range(
                ActorManager.Player.PlayerStats.CurrentLevel - 1, 
                ActorManager.Player.PlayerStats.CurrentLevel + 1),
                Constants.GetEnemyMinLevel(),
                Constants.GetEnemyMaxLevel());
            // Every pack unit spawns at the alpha's position with its difficulty; the cast assumes
            // the factory returns that subclass for the Pack type.
            _packUnits[i] = (MeleeEnemy_Arctic_Pack)ActorFactory.SpawnEnemy(
                level, 
                Enemy.EnemyType.Pack, 
                this.difficulty,
                transform.position,
                Constants.EnemyStyle.ARCTIC);
        }

 		// Initialize base
		base.Initialize();
 
      	// Stats
        _defaultMovementSpeed = 9f;
        // Set after base.Initialize so these values are the ones that remain.
        _navAgent.speed = MaxMovementSpeed;
        _defaultRunAnimSpeed = 1.5f;
        AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;

        // SFX
        _hitReactionSounds = new string[] {
			"Sounds/Cave/Alpha/cave_alpha_sfx_hitReaction01",
			"Sounds/Cave/Alpha/cave_alpha_sfx_hitReaction02"
		};

        // These deal with the weird proxy behaviour in the first Scene
        _minRange = 0f;
        _desiredRange = 5f;
        _maxRange = 6f;

		// Generate Name
		if (difficulty == EnemyDifficulty.Elite)
		{ _name = ActorFactory.RollForEliteName(); }
        else
		{ _name = "Arctic Alpha"; }
 
        // Setup unique instance name (for debugging)
        gameObject.name = "arcticAlpha_" + _instanceNum;
        _instanceNum++;
   }

    protected override void InitializeAbilities()
    {
        // Instantiate new Enemy abilities
        _equippedActives = new EnemyAbility_Active[3];
        _equippedActives[0] = new EnemyAbility_Arctic_Alpha_LeftPunch(this);
        _equippedActives[1] = new EnemyAbility_Arctic_Alpha_RightPunch(this);
        _equippedActives[2] = new EnemyAbility_Arctic_Alpha_DoublePunch(this);

        // Equip the default actives
        for (int i = 0; i < _equippedActives.Length; i++)
        { _equippedActives[i].Equip(); }
    }
    protected override void InitializeAnimations()
    {
        // Requires Attack
        base.InitializeAnimations();

        // Layer 3 lets the attack animations play over the movement and idle layers set up in the
        // base classes.
        AnimationComponent["AttackRight"].layer = 3;
        AnimationComponent["AttackLeft"].layer = 3;
        AnimationComponent["GroundSlam"].layer = 3;
    }
 
    protected override EnemyAbility_Active ChooseNextAbility()
    {
        // This is the function which determines which ability we should use. Currently it's random, but you can adjust the weight
        // if you want certain abilities to be more/ less likely to be chosen (e.g. higher hp -> higher desire for big attack)
        if (!TargetIsInRange() || _equippedActives == null)
            return null;

        // Fuzzy Decision time! :O
        // This is a likeness curve for each skill that scores them higher the less range they are.
        // FLOATS = how much weight to give to each suck 'this.shouldFlee', 'this.disadvantaged'
        float[] decisions = new float[3];

        // The right punch weighs 1.0 against 0.4 for the left, so it is picked more often when
        // both are ready.
        if (_equippedActives[0].IsOffCooldown && DistanceToTarget <= _maxRange)
            decisions[0] = 0.4f;

        if (_equippedActives[1].IsOffCooldown && DistanceToTarget <= _maxRange)
            decisions[1] = 1.0f;

        // The double punch is allowed out to 10 units, further than the single punches, which need
        // the target within _maxRange.
        if (_equippedActives[2].IsOffCooldown && DistanceToTarget <= 10f)
            decisions[2] = 0.25f;

        int chosenSkill = FuzzyLogic.ChooseState(decisions.Length, decisions, false);
        // A result of -1 or lower means no weight was above zero, so no ability is returned this
        // time.
        if (chosenSkill > -1)
            return _equippedActives[chosenSkill];

        return null;
    }
 
    public override int TakeDamage(CombatActor assailant, int rawDamage, BaseAbility.DmgType damageType, bool wasCrit, bool wasReflected = false, float armorPen = 0)
    {
        if (_packUnits != null && _packUnits.Length > 0)
        {
            for (int i = 0; i < _packUnits.Length; i++)
            {
                if (_packUnits[i] != null && !_packUnits[i].IsDead())
                {
                    // Each share is taken from what remains, not from the original damage: 120
                    // damage with three living units gives shares of 20, 17 and 14, leaving 69 for
                    // the alpha.
                    int healthLinkDmg = Mathf.RoundToInt(rawDamage * .1666666f);
                    // The share only lands when the particle reaches the unit; if the unit dies
                    // first, that share is never applied.
                    ManagedCoroutine.Create(HealthLinkRoutine(_packUnits[i], healthLinkDmg, damageType, wasCrit, wasReflected, armorPen));
                    rawDamage -= healthLinkDmg;
                }
            }
        }

        return base.TakeDamage(assailant, rawDamage, damageType, wasCrit, wasReflected, armorPen);
    }
    #endregion
     
    #region State Handlers
    public override void CombatIdleBeginState(string prevStateName)
    {
        base.CombatIdleBeginState(prevStateName);

        if (_packUnits == null)
            return;

        for (int i = 0; i < _packUnits.Length; i++)
        {
            // Only pack units still in "idle" are pulled into combat, so units already fighting or
            // leashing keep their state.
            if (_packUnits[i] != null && _packUnits[i].IsInState("idle"))
            {    
                // The unit is made visible before it is given the alpha's target and switched to
                // combat idle.
                _packUnits[i].OnBecameVisible();
                _packUnits[i].SetTarget(_target);
                _packUnits[i].GoToState("combatIdle");
            }
        }
    }

    public override void LeashBeginState(string prevStateName)
    {
        base.LeashBeginState(prevStateName);

        if (_packUnits != null && _packUnits.Length > 0)
        {
            for (int i = 0; i < _packUnits.Length; i++)
            {
                // Dead pack units are skipped; living ones drop their target and leash back along
                // with the alpha.
                if (_packUnits[i] != null && !_packUnits[i].IsDead())
                {
                    _packUnits[i].SetTarget(null);
                    _packUnits[i].GoToState("leash");
                }
            }
        }
    }

    /// <summary>
    /// The death sound is played at the player's transform with a random factor between 0.85 and
    /// 1.15, then base death handling runs.
    /// </summary>
    public override void DeadBeginState(string prevStateName)
    {
		// Play Alpha death sound for 3d
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Alpha/cave_alpha_sfx_hitReaction03"), 1f, UnityEngine.Random.Range(0.85f, 1.15f));
		
        base.DeadBeginState(prevStateName);
    }

    #endregion

    #region Coroutines
    // Routine that handles healthlink routine
    private IEnumerator HealthLinkRoutine(CombatActor target, int dmg, BaseAbility.DmgType damageType, bool crit, bool reflected, float armorPen)
    {
        // The particle starts at the alpha's chest, facing the target's chest.
        if (target != null && !target.IsDead())
        {
            // Spawn mini ghost
            ReuseableParticle particle = 
                ParticleManager.GetInstance().SpawnParticle(
                                                            "Particles/Arctic_Alpha_HealthLink", 
                                                            chest.position, 
                                                            Quaternion.LookRotation(Vector3.Normalize(target.chest.position - chest.position)),
                                                            true).GetComponent<ReuseableParticle>();
            Vector3 dir = particle.transform.forward;
            float speed = 15f;
            float turnSpeed = 10f;
            while (true)
            {
                // Check for target death before moving
                if (target == null || target.IsDead())
                    break;

                // MoveTowards turns the direction vector by at most turnSpeed per second, so the
                // particle curves toward the target instead of snapping.
                dir = Vector3.MoveTowards(
                    dir, 
                    Vector3.Normalize(target.transform.position - particle.transform.position), 
                    turnSpeed * Time.deltaTime);
                // Advances 15 units per second along the current direction.
                particle.transform.position += dir * speed * Time.deltaTime;
                particle.transform.rotation = Quaternion.LookRotation(dir);

                // target close enough to apply damage
                if (Vector3.Distance(particle.transform.position, target.transform.position) <= 0.5f)
                {
                    // Reapply the damage
                    target.TakeDamage(null, dmg, damageType, crit, reflected, armorPen);
                    // The share is applied with a null assailant once the particle is within 0.5
                    // units of the target.
                    break;
                }

                yield return null;
            }
            // Reached after a hit, or when the target dies or is destroyed in flight; either way
            // the particle is stopped.
            particle.Stop();
        }
    }
    #endregion
}
