/*
 * Runs the dimensional rift boss. Setup builds and equips six abilities, and ChooseNextAbility
 * picks one at each decision based on cooldowns and distance to the target. The damage overrides
 * refuse hits while _isImmortal is set. Otherwise they pass the hit to the base and then compare
 * health against the growth thresholds. Each growth step scales the model up in a coroutine, swaps
 * the staff particle and pushes the new level into five of the abilities. Death skips the base
 * handling and runs its own cleanup, then a timed coroutine of beams and a vortex while DeadTick
 * counts down to release.
 */
using AI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy_DimensionalRift_Boss : Enemy_DimensionalRift_Boss_Base
{
    /// <summary>
    /// Amount added to each local scale axis per growth step; after both steps a scale of 1 ends at
    /// 1.5.
    /// </summary>
    private const float GROWTH_INTERVAL = .25f;
    
    /// <summary>
    /// Growth steps taken so far, from 0 to 2; TakeDamage stops growing once this reaches 2.
    /// </summary>
    private int _growthLevel;
    /// <summary>
    /// Health at or below which the next growth step fires. It starts at two thirds of max health,
    /// then drops to one third, then to 0 once no steps remain.
    /// </summary>
    private float _nextGrowthHealth;
    public GameObject staffParent;
    public Animation staffAnim;

    public override void Initialize()
    {
        base.Initialize();

        _minRange = 0.0f;
        // These ranges feed TargetIsInRange and CheckForStateChange; a desired range of 10 means
        // any target closer than 10 can trigger a reposition roll.
        _maxRange = 13.0f;
        _desiredRange = 10.0f;

        _name = "Lord Neznarf";
        gameObject.name = _name;

        // Initialize the growth gimmick variables
        _growthLevel = 0;
        // Example: with 900 max health the first growth fires at 600 or below, and TakeDamage then
        // moves the threshold to 300.
        _nextGrowthHealth = Stats.MaxHealth * (2f / 3f);
    }

    protected override void InitializeAbilities()
    {
        // Index order matters, because ChooseNextAbility and TakeDamage address the abilities by
        // these positions; the shield at index 5 sits outside the weighted pick.
        _equippedActives = new EnemyAbility_Active[6];
        _equippedActives[0] = new EnemyAbility_DimensionalRift_Boss_StaffSwing(this);     // Melee attack
        _equippedActives[1] = new EnemyAbility_DimensionalRift_Boss_DarkBlast(this);      // Medium range nuke
        _equippedActives[2] = new EnemyAbility_DimensionalRift_Boss_DarkOrb(this);        // Long range nuke
        _equippedActives[3] = new EnemyAbility_DimensionalRift_Boss_DarkBeam(this);       // Close range nuke
        _equippedActives[4] = new EnemyAbility_DimensionalRift_Boss_Teleport(this);       // Short-ranged teleport to get away from player
        _equippedActives[5] = new EnemyAbility_DimensionalRift_Boss_DarkShield(this);     // Shield buff

        foreach (EnemyAbility_Active ability in _equippedActives)
            ability.Equip();
    }

    /// <summary>
    /// The shield wins outright whenever it is ready. Otherwise indices 0 to 4 get weights from
    /// cooldown and distance, and the pick returns one of them or null. Example at distance 4 with
    /// everything ready: blast 1, orb 0 because 4 is not above 5, beam 1, teleport 0.2 and swing 1.
    /// </summary>
    protected override EnemyAbility_Active ChooseNextAbility()
    {
        if (_equippedActives == null || !TargetIsInRange())
            return null;

        // Always cast the shield if it is off cooldown
        if (_equippedActives[5].IsOffCooldown)
            return _equippedActives[5];
        
        // One slot fewer than the ability array leaves out the shield, so a picked index maps
        // straight onto _equippedActives 0 to 4; slots that no rule sets stay 0.
        float[] weights = new float[_equippedActives.Length - 1];

        // Try to blast if it is off cooldown
        if (_equippedActives[1].IsOffCooldown && DistanceToTarget <= 10.0f)
            weights[1] = 1.0f;

        // Try to orb if it is off cooldown and we are far away from the target
        if (_equippedActives[2].IsOffCooldown && TargetIsInRange() && DistanceToTarget > 5.0f)
            weights[2] = 1.0f;

        // Try to beam if it is off cooldown
        if (_equippedActives[3].IsOffCooldown && TargetIsInRange() && DistanceToTarget >= 3.0f)
            weights[3] = 1.0f;

        // Try to blink if off cooldown
        if (_equippedActives[4].IsOffCooldown)
            weights[4] = 0.2f;

        // Try to swing if the player is near
        if (DistanceToTarget <= 5.0f)
            weights[0] = 1.0f;

        int result = FuzzyLogic.ChooseState(weights.Length, weights);
        if (result > -1) // A result equal to -1 means NO ACTIVES!
            return _equippedActives[result];

        // A null ability selection means no actives could be found during ChooseNextAbility
        return null;
    }

    /// <summary>
    /// Both WillTakeDamage overloads and TakeDamage share the same immune reaction: a sound at the
    /// player, mitigation text, and a refused hit before any base check runs.
    /// </summary>
    public override bool WillTakeDamage(CombatActor assailant, bool canDodge = true, bool canBlock = true)
    {
        if (_isImmortal)
        {
            AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_immuneReaction"));
            InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.MITIGATION, this, Localization.instance.Get("combatText19"));
            return false;
        }

        return base.WillTakeDamage(assailant, canDodge, canBlock);
    }

    public override bool WillTakeDamage(CombatActor assailant, int dmg, bool canDodge = true, bool canBlock = true, bool showPopup = true, bool doAccuracyCheck = true)
    {
        if(_isImmortal)
        {
            AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_immuneReaction"));
            // Only this overload honours showPopup; the immune sound still plays when the popup is
            // suppressed.
            if (showPopup) InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.MITIGATION, this, Localization.instance.Get("combatText19"));
            return false;
        }

        return base.WillTakeDamage(assailant, dmg, canDodge, canBlock, showPopup, doAccuracyCheck);
    }

    /// <summary>
    /// Growth is checked after the base applies damage, and only while alive and below two steps.
    /// One hit crosses at most one threshold. With 900 max, a hit from 700 to 200 grows once, and
    /// the next hit grows again because 200 is still at or below 300.
    /// </summary>
    public override int TakeDamage(CombatActor assailant, int rawDamage, BaseAbility.DmgType damageType, bool wasCrit, bool wasReflected = false, float armorPen = 0)
    {
        // Ignore damage if immune
        if(_isImmortal)
        {
            AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_immuneReaction"));
            InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.MITIGATION, this, Localization.instance.Get("combatText19"));
            return 0;
        }

        // Actually take damage here
        int dmg = base.TakeDamage(assailant, rawDamage, damageType, wasCrit, wasReflected, armorPen);

        // Growth gimmick
        // Determine if we've crossed a growth threshold
        if (_growthLevel < 2 && !IsDead() && GetCurrentHealth() <= _nextGrowthHealth)
        {
            Debug.Log("grow!");

            // Grow slowly over time
            ManagedCoroutine.Create(ScaleRoutine());

            // The level goes up before the threshold update and the SetGrowthLevel calls, since
            // both read the new level.
            _growthLevel++;
            
            // Spawn FX
            ParticleManager.GetInstance().SpawnParticle("Particles/FinalBoss_Growth", transform.position, Quaternion.identity, transform);
            
            AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_sizeIncrease"));
            
            // Update the health that will trigger the next size increase, if there is any left
            if (_growthLevel == 1)
            {
                // Second threshold; the medium staff effect replaces whatever effect is currently
                // on the staff tip.
                _nextGrowthHealth = Stats.MaxHealth * (1f / 3f);
                if (_staffParticle)
                    Destroy(_staffParticle.gameObject);
                _staffParticle = ParticleManager.GetInstance().SpawnParticle(ResourceManager.GetResource("Particles/FinalBoss_Staff_Medium"), staffTip.position, Quaternion.identity, staffTip);
            }
            else
            {
                // Level 2 is the last step, and the _growthLevel < 2 check keeps the block from
                // running again.
                _nextGrowthHealth = 0;
                if (_staffParticle)
                    Destroy(_staffParticle.gameObject);
                _staffParticle = ParticleManager.GetInstance().SpawnParticle(ResourceManager.GetResource("Particles/FinalBoss_Staff_Large"), staffTip.position, Quaternion.identity, staffTip);
            }

            ((EnemyAbility_DimensionalRift_Boss_StaffSwing)_equippedActives[0]).SetGrowthLevel(_growthLevel);
            ((EnemyAbility_DimensionalRift_Boss_DarkBlast)_equippedActives[1]).SetGrowthLevel(_growthLevel);
            ((EnemyAbility_DimensionalRift_Boss_DarkOrb)_equippedActives[2]).SetGrowthLevel(_growthLevel);
            ((EnemyAbility_DimensionalRift_Boss_DarkBeam)_equippedActives[3]).SetGrowthLevel(_growthLevel);
            ((EnemyAbility_DimensionalRift_Boss_Teleport)_equippedActives[4]).SetGrowthLevel(_growthLevel);
        }

        return dmg;
    }
    
    /// <summary>
    /// Grows the boss over about 0.8 seconds from the scale captured at start. Each frame the
    /// elapsed time goes through FuzzyLogic.IsItMax against the 0 to .8 span, and the result drives
    /// the ease on every axis. If the boss enters the dead state mid-growth, the routine exits and
    /// leaves the partial scale.
    /// </summary>
    private IEnumerator ScaleRoutine()
    {
        // Save our original scale
        Vector3 originalScale = transform.localScale;

        float duration = 0f;
        while(duration < .8f)
        {
            if(!IsInState("dead"))
            {
                // Scale the enemy
                float fuzzyTime = FuzzyLogic.IsItMax(duration, 0f, .8f, true);

                Vector3 scale = originalScale;
                scale.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, originalScale.x, GROWTH_INTERVAL, fuzzyTime);
                scale.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, originalScale.y, GROWTH_INTERVAL, fuzzyTime);
                scale.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, originalScale.z, GROWTH_INTERVAL, fuzzyTime);
                transform.localScale = scale;

                duration += Time.deltaTime;
                yield return null;
            }
            else
                yield break;
        }

        // Snaps to the final size, because the last loop frame stops short of .8 seconds; example:
        // 1.0 becomes 1.25.
        transform.localScale = new Vector3(originalScale.x + GROWTH_INTERVAL, originalScale.y + GROWTH_INTERVAL, originalScale.z + GROWTH_INTERVAL);
    }

    /// <summary>
    /// Each call with a target closer than _desiredRange (10) has a 25% chance to switch to
    /// reposition. At 10 or beyond, or with no target, the state is kept.
    /// </summary>
    protected override bool CheckForStateChange()
    {
        if (!_target)
            return false;

        // Reposition to a safer spot every so often if the target gets too close
        if (DistanceToTarget < _desiredRange && SoldaTia.RollForSuccess(.25f))
        {
            GoToState("reposition");
            return true;
        }

        return false;
    }

    /// <summary>
    /// The base death handling is not called, so every cleanup step the boss needs is done in this
    /// method.
    /// </summary>
    public override void DeadBeginState(string prevStateName)
    {
        // Unlocks the achievement for the current difficulty; any other difficulty value unlocks
        // nothing.
        switch(Constants.gameDifficulty)
        {
            case Constants.Difficulty.NORMAL:	GooglePlayManager.UnlockAchievement(GooglePlayManager.ACHIEVEMENT_DIFFICULTY_BEAT_NORMAL);		break;
		    case Constants.Difficulty.HARD:		GooglePlayManager.UnlockAchievement(GooglePlayManager.ACHIEVEMENT_DIFFICULTY_BEAT_HARD);		break;
		    case Constants.Difficulty.VERY_HARD:GooglePlayManager.UnlockAchievement(GooglePlayManager.ACHIEVEMENT_DIFFICULTY_BEAT_VERY_HARD);	break;
        }

        // If the player died too, they are respawned on the spot; otherwise their debuffs are
        // cleared.
        if (ActorManager.Player.IsDead())
            ActorManager.Player.Respawn(DeathMenu.RespawnLocation.HERE);
        else
            StatusEffectManager.GetInstance().RemoveAllDebuffsOnActor(ActorManager.Player);
        
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_Death"));
        

        _isDead = true;
        _target = null;

        // Award XP if NOT in arena map
		if (!Constants.IsArenaMap())
		{
			AwardXP(ActorManager.Player);

			// Drop loot
		    if(_canDropLoot)
		    {
			    // Three loot spawns, after which _canDropLoot is cleared so a repeated call cannot
			    // drop again; arena maps give neither XP nor loot.
			    LootManager.SpawnLoot(this);
                LootManager.SpawnLoot(this);
                LootManager.SpawnLoot(this);

		        _canDropLoot = false;
		    }
		}

		StatusEffectManager.GetInstance().RemoveAffectedActor(this);

		if(minimapIcon)
			minimapIcon.SetActive(false);

		// Unequip all abilities
        if (_equippedActives != null)
            foreach (EnemyAbility_Active a in _equippedActives)
                if (a != null)
                    a.Unequip();

        InterfaceManager.GetInstance().HUD.RemoveAllBossStatusEffectIcons();
        InterfaceManager.GetInstance().HUD.HideBossHealthBar(false);
		// Remove certain components
		if(rigidbody)
			Destroy(rigidbody);
		if(collider)
			Destroy(collider);
		_navAgent.enabled = false;

        ActorManager.Player.OnEnemyKilled(this);

        // DeadTick counts these 20 seconds down before flagging release. DeathRoutine's waits add
        // up to about 10.2 seconds, so it finishes first.
        _currentDeathTime = 20;
        // The stunned animation holds for the first two seconds of DeathRoutine before the death
        // animation is crossfaded in.
        AnimationComponent.CrossFade(ANIM_STUNNED, .2f);

        ManagedCoroutine.Create(DeathRoutine());
    }

    /// <summary>
    /// Subtracts each frame's delta from _currentDeathTime and sets needFree once it reaches 0 or
    /// below.
    /// </summary>
    public override void DeadTick(float deltaTime)
    {
        if (_currentDeathTime <= 0)
            needFree = true;
        else
            _currentDeathTime -= deltaTime;
    }

    /// <summary>
    /// Timed death sequence: 2 s stunned, then the death animation and .2 s. Next the staff is
    /// detached and animated, then .5 s, three beams and .5 s. The vortex follows, then 4.75 s,
    /// after which emission stops and the beams are destroyed. After a final 2.25 s the staff
    /// particles stop.
    /// </summary>
    private IEnumerator DeathRoutine()
    {
        // Play the stunned animation
        yield return new WaitForSeconds(2f);
        
        AnimationComponent.CrossFade(ANIM_DEATH_01, .2f);
        yield return new WaitForSeconds(.2f);
        
        // Break staff apart
        if (staffParent)
        {
            // Unparenting leaves the staff in place in the world while the body plays its death
            // animation; its rotation is reset to world identity.
            staffParent.transform.parent = null;
            staffParent.transform.rotation = Quaternion.identity;
        }
        
        // Play anim
        if (staffAnim)
        {
            staffAnim.Play();
        }

        yield return new WaitForSeconds(.5f);

        
        // Spawn the staff beams
        LineRenderer laser1 = ParticleManager.GetInstance().SpawnParticle(ResourceManager.GetResource("Particles/FinalBoss_Beam"), staffTip.position, Quaternion.LookRotation(transform.forward), null).GetComponent<LineRenderer>();
        laser1.useWorldSpace = true;
        ParticleManager.GetInstance().SpawnParticle(ResourceManager.GetResource("Particles/FinalBoss_BeamStart"), laser1.transform.position, Quaternion.LookRotation(transform.forward), laser1.transform);
        // The straight beam ends 4 units in front of the boss.
        ManagedCoroutine.Create(BeamRoutine(laser1, transform.position + transform.forward * 4));
        
        //Shift to the left.
        LineRenderer laser2 = ParticleManager.GetInstance().SpawnParticle(ResourceManager.GetResource("Particles/FinalBoss_Beam"), staffTip.position, Quaternion.LookRotation(transform.forward), null).GetComponent<LineRenderer>();
        laser2.useWorldSpace = true;
        // The target is 4 units along the normalized back-left diagonal plus 1 more unit to the
        // left, so this beam points behind and left of the boss.
        ManagedCoroutine.Create(BeamRoutine(laser2, transform.position + (Vector3.Normalize(transform.right * -1 - transform.forward) * 4) + (transform.right * -1)));
        
        //Shift to the right.
        LineRenderer laser3 = ParticleManager.GetInstance().SpawnParticle(ResourceManager.GetResource("Particles/FinalBoss_Beam"), staffTip.position, Quaternion.LookRotation(transform.forward), null).GetComponent<LineRenderer>();
        laser3.useWorldSpace = true;
        // Mirror of the previous beam, aimed back and to the right.
        ManagedCoroutine.Create(BeamRoutine(laser3, transform.position + (Vector3.Normalize(transform.right - transform.forward) * 4) + (transform.right * 1)));

        yield return new WaitForSeconds(.5f);

        // Spawn shrinking vortex
        GameObject vortex = ParticleManager.GetInstance().SpawnParticle(ResourceManager.GetResource("Particles/NeznarfVortex"), transform.position, Quaternion.identity, null);

        // Wait for vortex to finish
        yield return new WaitForSeconds(4.75f);
        // Only emission is turned off, so particles already alive can finish instead of vanishing.
        ParticleSystem[] particles = vortex.GetComponentsInChildren<ParticleSystem>();
        if(particles!=null && particles.Length>0)
	    {
            for(int i=0;i<particles.Length;i++)
	        {
                particles[i].enableEmission = false;
	        }
	    }

        // Get rid of beams
        Destroy(laser1.gameObject);
        // Destroying the beams ends each BeamRoutine loop, because a destroyed LineRenderer
        // compares equal to null.
        Destroy(laser2.gameObject);
        Destroy(laser3.gameObject);

        // Stop the staff particles after a short delay
        yield return new WaitForSeconds(2.25f);
        // The staff particles are looked up under staffParent, which was detached earlier and is
        // not destroyed here.
        ParticleSystem particle = staffParent.GetComponentInChildren<ParticleSystem>();
        if (particle)
            particle.enableEmission = false;
    }

    /// <summary>
    /// Redraws one beam every frame until it is destroyed. The rotation toward the end point is set
    /// once, so forward stays fixed even though the start follows staffTip. Fifteen points go to
    /// the LineRenderer: the tip, thirteen jittered points along forward, and the fixed end.
    /// </summary>
    private IEnumerator BeamRoutine(LineRenderer beam, Vector3 beamEndLocation)
    {
        beam.transform.rotation = Quaternion.LookRotation(Vector3.Normalize(beamEndLocation - staffTip.position));
        const float MAX_BEAM_LENGTH = 15;

        // Initialize the points
        Vector3[] points = new Vector3[15];
        // The jitter amplitude comes from the beam's z scale against MAX_BEAM_LENGTH, with .05 and
        // .15 passed to Defuzzify as its bounds.
        float laserJitter = 0;
        while(beam != null)
        {
            //start position is at the staff tip
            beam.transform.position = staffTip.position;
            
            //move beam torwards beam end logic
            laserJitter = FuzzyLogic.Defuzzify( FuzzyLogic.IsItMax(beam.transform.localScale.z, 0, MAX_BEAM_LENGTH, false), .05f, .15f);
            // Inner point i sits i/15 of the tip-to-end distance along forward. Example: at
            // distance 15, point 7 is 7 units out, and the last inner point, 13, leaves 2 units to
            // the end.
            for (int i = 0; i < points.Length; ++i)
            {
                if (i == 0) // Set the first one equal to the beam's current position
                    points[i] = beam.transform.position;
                else if (i == points.Length - 1) // Set the last one equal to the desired position
                    points[i] = beamEndLocation;
                else // Do some math to set all the bettween positions
                {
                    // Define our position
                    points[i] = beam.transform.position + (beam.transform.forward * (Vector3.Distance(beam.transform.position, beamEndLocation) / points.Length * i));

                    // Add some jitter
                    points[i].x += UnityEngine.Random.Range(-laserJitter, laserJitter);
                    // Jitter moves only x and y; z stays on the straight line.
                    points[i].y += UnityEngine.Random.Range(-laserJitter, laserJitter);
                }

                // Set the position
                beam.SetPosition(i, points[i]);
            }

            // Wait for next frame
            yield return null;
        }
    }
}
