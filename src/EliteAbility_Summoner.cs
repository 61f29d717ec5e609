/*
 * Dark-blue-aura elite. It summons waves of three normal Swarm enemies at its own level near
 * itself. A new wave comes only once the 15-second cooldown has elapsed and every minion of the
 * previous wave is dead or gone. On death it kills any minions still alive.
 */
using System.Collections.Generic;
using UnityEngine;

public class EliteAbility_Summoner : EliteAbility {
    public EliteAbility_Summoner(Enemy owner) {
        _owner = owner;

        _name = "Elite Summoner";
        _description = "Summoner Ability For Elites";

        _cooldown = 15f;
        
        _triggerParticleReference = "Particles/Elite_Summoner";
    }

    //Properties

    public override Object AuraResource {
        get { return ResourceManager.GetResource("Particles/Aura_DarkBlue"); }
    }

    //Fields

    private List<Enemy> _summoned;
    private bool _canSummon;

    //Functions

    public override void Equip() {
        base.Equip();
        // Holds one wave of three; Equip resets both the list and the flag.
        _summoned = new List<Enemy>(3);
        _canSummon = true;
        // Zero cooldown with _canSummon set means the first Tick after Equip summons immediately.
        _currentCooldown = 0f;
    }

    public override void Unequip() {
        base.Unequip();
        _summoned = null;
    }

    /// <summary>
    /// Iterates backward and deals each live minion its max health as unmitigatable damage, then
    /// empties the list.
    /// </summary>
    public override void OnDeath() {
        if (_summoned.Count > 0) {
            for (int i = _summoned.Count-1; i > -1; i--) {
                if (_summoned[i] != null && !_summoned[i].IsDead()) {
                    _summoned[i].TakeDamage(null, _summoned[i].Stats.MaxHealth, DmgType.UNMITIGATABLE);
                }
            }

            _summoned.Clear();
        }
    }

    public override void Tick(float deltaTime) {
        if (_currentCooldown <= 0f) {
            // While a wave is out, dead or null minions are pruned. Once none remain, _canSummon
            // is set, and because the cooldown is still at or below zero, the next Tick summons.
            if (!_canSummon) {
                for (int i = _summoned.Count-1; i > -1; i--) {
                    if (_summoned[i] == null || _summoned[i].IsDead()) {
                        _summoned.RemoveAt(i);
                    }
                }

                if (_summoned.Count < 1) {
                    _canSummon = true;
                }
            } else {
                for (int i = 0; i < 3; i++) {
                    // Spawn points are offset from the owner by RandomVector3 with extents
                    // (5,0,5).
                    Vector3 desiredPos = _owner.transform.position + SoldaTia.RandomVector3(new Vector3(5f, 0f, 5f));

                    _summoned.Add(ActorFactory.SpawnEnemy(_owner.Stats.CurrentLevel, Enemy.EnemyType.Swarm, Enemy.EnemyDifficulty.Normal, desiredPos, Constants.EnemyStyle.NONE));

                    ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, desiredPos, Quaternion.identity);
                }

                // The cooldown starts when the wave spawns, so the wait runs alongside the
                // minions' lifetime.
                _currentCooldown = _cooldown;
                _canSummon = false;
            }
        } else {
            _currentCooldown -= deltaTime;
        }
    }
}
