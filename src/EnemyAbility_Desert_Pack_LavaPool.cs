/*
 * Drops a damaging pool at the owner's position. OnActivate spawns the pool effect and a sphere
 * trigger, and registers an AoE entry with AoEManager under this instance's id. It also finishes
 * the ability at once. The trigger's enter and exit callbacks add and remove CombatActors as
 * victims of that entry. OnPlayerHit is the damage callback registered with the entry.
 */
using UnityEngine;

/// <summary>
/// Handles lava pool area ability for enemies.
/// </summary>
public class EnemyAbility_Desert_Pack_LavaPool : EnemyAbility_Active
{
    #region Private Variables
    /// <summary>
    /// Shared by all instances and never reset, so each constructed ability takes the next number:
    /// lavaPool_0, lavaPool_1, and so on.
    /// </summary>
    private static int _instanceNum = 0;
    private string _aoeId;
    #endregion
    #region Public Methods
    public EnemyAbility_Desert_Pack_LavaPool(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.DEXTERITY;
        _damageType = DmgType.MAGICAL;
        _name = "Lava Pool";
        _description = "Basic ranged attack.";
        _triggerDelay = 0.8f;
        _cooldown = 0.5f;
        _wpnDmgMod = 1.5f;
        _animationName = "Attack";
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = "Particles/LavaPool";
        _impactParticleReference = "Particles/Explosion";

        // The id is fixed per ability instance, so repeated activations of one enemy register
        // under the same id.
        _aoeId = "lavaPool_" + _instanceNum;
        _instanceNum++;
    }

    private Vector3 SpawnPos
    {
        // The spawn point is 0.5 units above the owner's position, with the same X and Z.
        get { return new Vector3(_owner.transform.position.x, _owner.transform.position.y + 0.5f, _owner.transform.position.z); }
    }

    public override void OnActivate()
    {
        base.OnActivate();

        // The ability is marked finished before anything spawns, so it ends during this activation
        // while the pool lives on by itself.
        _isFinished = true;
        // The pool effect gets a random yaw between 0 and 360 degrees.
        ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, SpawnPos, Quaternion.Euler(0, Random.Range(0f, 360f), 0), true, null);

        // _sphereTrigger is inherited from the base class and is copied here at the spawn point.
        GameObject trigger = (GameObject)UnityEngine.Object.Instantiate(_sphereTrigger, SpawnPos, Quaternion.identity);
        trigger.GetComponent<AbilityTrigger>().Activate(TriggerEnter, null, TriggerExit, new Vector3(4f, 4f, 4f), new Vector3(4f, 4f, 4f), 3f, Constants.ENEMY_ATTACK_LAYER);
        ((SphereCollider)trigger.collider).radius = 1f;

        // This registers the AoE entry, with OnPlayerHit as its callback.
        AoEManager.GetInstance().AddAoE(_aoeId, OnPlayerHit, 0.5f, true);
        // This ties the spawned trigger to the entry.
        AoEManager.GetInstance().AddColliderToAoE(_aoeId, trigger);
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _triggered = false;
    }

    private void TriggerEnter(GameObject obj)
    {
        // Callbacks with a null object are ignored.
        if (obj == null)
            return;

        CombatActor actor = obj.GetComponent<CombatActor>();

        if (actor)
        {
            // Only objects carrying a CombatActor become victims.
            AoEManager.GetInstance().AddVictimToAoE(_aoeId, actor, false);
        }
    }
    private void TriggerExit(GameObject obj)
    {
        if (obj == null)
            return;

        CombatActor actor = obj.GetComponent<CombatActor>();

        if (actor)
        {
            // Removing on exit means only actors still inside the trigger stay in the victim list.
            AoEManager.GetInstance().RemoveVictimFromAoE(_aoeId, actor);
        }
    }

    protected void OnPlayerHit(CombatActor actor)
    {        
        // Both the actor and the owner must be non-null before damage is rolled.
        if (actor != null && _owner != null)
        {
            bool isCriticalHit = false;
            int dmg = CalculateDamage(out isCriticalHit);

            if (actor.WillTakeDamage(_owner, dmg, true))
            {
                // Unlike the other abilities here, a hit from the pool does not call the owner's
                // OnTargetHit.
                actor.TakeDamage(_owner, dmg, _damageType, isCriticalHit);

                ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity);
            }
        }
    }
    #endregion
}
