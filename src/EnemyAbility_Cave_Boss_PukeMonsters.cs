/*
 * Makes the cave boss puke up swarm enemies while keeping at most two of them alive at a time. The
 * list of spawned enemies exists only between Equip and Unequip. IdleTick prunes dead entries, and
 * OnActivate reads the count to decide whether to puke and which cooldown to set. A coroutine
 * started at the puke spawns enough enemies to refill the list. Each puke also gives the boss a
 * heal-over-time buff, and the boss cannot move, turn or be stunned until OnDeactivate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyAbility_Cave_Boss_PukeMonsters : EnemyAbility_Active
{
    private const int NUM_ENEMIES_TO_SPAWN = 2;

    /// <summary>
    /// Swarm enemies spawned by this ability and still tracked. The list is created in Equip, so
    /// OnActivate, IdleTick and SpawnRoutine rely on Equip having run and Unequip not yet.
    /// </summary>
    private List<Enemy> _swarmEnemies;
    private ManagedCoroutine _spawnCoroutine;

    #region Constructors

    public EnemyAbility_Cave_Boss_PukeMonsters(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;
        _name = "Puke Swarm";
        _description = "Basic melee strike.";
        _triggerDelay = 0.46666667f;
        _wpnDmgMod = 1f;
        _animationName = "PukeStart";
        _atkSpdCoeff = 1f;
        _triggerParticleReference = "Particles/CaveBoss_Puke_Enemies";
        _impactParticleReference = null;
    }

    #endregion Constructors

    #region Overrides

    public override void Equip()
    {
        base.Equip();

        _swarmEnemies = new List<Enemy>(NUM_ENEMIES_TO_SPAWN);
    }

    public override void Unequip()
    {
        _swarmEnemies = null;

        base.Unequip();
    }

    public override void OnActivate()
    {
        base.OnActivate();

        // If we already have enough enemies on the field, go straight to cooldown
        if (_swarmEnemies.Count == NUM_ENEMIES_TO_SPAWN)
        {
            // A full swarm gets a short 5 s cooldown before the next check; a puke sets the long
            // 20 s cooldown.
            _cooldown = 5f;
            _isFinished = true;
            return;
        }

        _cooldown = 20f;

        _owner.AnimationComponent[_animationName].time = 0f;
        _owner.AnimationComponent[_animationName].speed = 1f;
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);

        _owner.FreezeMovement(true);
        _owner.SetStunImmunity(true);
        // Rotation speed 0 keeps the boss facing one way for the whole puke.
        _owner.SetRotateSpeed(0f);

        _currentTriggerDelay = _triggerDelay;
        _isFinished = false;

        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Boss/cave_boss_sfx_belch"));
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _triggered = false;

        _owner.FreezeMovement(false);
        _owner.SetStunImmunity(false);
        _owner.SetRotateSpeed(5f);

        if (_spawnCoroutine != null && _spawnCoroutine.IsRunning == true)
        {
            _spawnCoroutine.Kill();
        }
        _spawnCoroutine = null;
    }

    public override void IdleTick(float deltaTime)
    {
        base.IdleTick(deltaTime);
        // Get rid of dead enemies
        if (_swarmEnemies.Count > 0)
        {
            // Walks backwards so that RemoveAt does not shift entries that have not been checked
            // yet.
            for (int i = _swarmEnemies.Count - 1; i > -1; --i)
            {
                if (_swarmEnemies[i] == null || _swarmEnemies[i].IsDead() == true)
                {
                    _swarmEnemies.RemoveAt(i);
                }
            }
        }
    }

    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished == true)
        {
            return;
        }

        if (_currentTriggerDelay <= 0f)
        {
            if (_triggered == false)
            {
                _triggered = true;
                _owner.AnimationComponent.CrossFade("PukeLoop", 0.2f);
                ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, ((MeleeEnemy_Cave_Boss)_owner).pukeTransform.position, ((MeleeEnemy_Cave_Boss)_owner).pukeTransform.rotation, true, ((MeleeEnemy_Cave_Boss)_owner).pukeTransform);
                if (_owner != null && _owner.IsDead() == false)
                {
                    // Spawning stops if OnDeactivate kills this routine before it completes.
                    _spawnCoroutine = ManagedCoroutine.Create(SpawnRoutine());
                }
                _currentTriggerDelay = 2f;
                // The heal buff is added once per puke, whether or not any spawn succeeds.
                StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.HEAL_OVER_TIME);
            }
            else
            {
                _owner.AnimationComponent.CrossFade("PukeEnd", 0.2f);
                _isFinished = true;
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    #endregion Overrides

    #region Private Functions

    private System.Collections.IEnumerator SpawnRoutine()
    {
        // If we have more enemies to spawn
        int numEnemiesToSpawn = NUM_ENEMIES_TO_SPAWN - _swarmEnemies.Count;
        if (numEnemiesToSpawn > 0)
        {
            // Spawn Swarms over 2 seconds
            for (int i = 0; i < numEnemiesToSpawn; ++i)
            {
                Enemy enemy = ActorFactory.SpawnEnemy(ActorManager.Player.Stats.CurrentLevel, Enemy.EnemyType.Swarm, Enemy.EnemyDifficulty.Normal, ((MeleeEnemy_Cave_Boss)_owner).pukeTransform.position, Constants.EnemyStyle.CAVE);
                if (enemy != null)
                {
                    // Spawned swarms give no experience or loot, cannot be leashed, and are
                    // knocked out along the boss's facing.
                    enemy.CanAwardXP = false;
                    enemy.CanDropLoot = false;
                    enemy.CanBeLeashed = false;
                    enemy.Knockback(_owner.transform.forward, 10f, 0.3f);
                    _swarmEnemies.Add(enemy);
                }
                // Spreads the spawns over 2 s: two spawns come 1 s apart, and a single spawn is
                // followed by a 2 s wait. A failed spawn still uses its time slot and is refilled
                // only by a later puke.
                yield return new WaitForSeconds(2f / numEnemiesToSpawn);
            }
        }
    }

    #endregion Private Functions
}
