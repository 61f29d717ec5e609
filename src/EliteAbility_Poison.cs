/*
 * Green-aura elite. It drops a poison pool every 5 seconds: a randomly rotated effect plus a
 * radius-5 sphere trigger. The pool is registered with AoEManager under this instance's id. The
 * trigger's enter and exit callbacks add and remove victims, and AoEManager calls OnDotHit at the
 * 1-second interval to deal magical damage at a 3x weapon modifier.
 */
using UnityEngine;

public class EliteAbility_Poison : EliteAbility {

    private const float _poisonPoolRadius = 5f;
    private const float _tickInterval = 1f;
    private const float _dotWpnDmgMod = 3f;
    /// <summary>
    /// A static counter shared by all instances, used to give each elite its own AoE id.
    /// </summary>
    private static int _instanceNum = 0;

    private string _aoeId;

    public EliteAbility_Poison(Enemy owner) {
        _owner = owner;

        _name = "Elite Poison";
        _description = "Poison Ability For Elites";
        _abilityStat = AbilStat.INTELLIGENCE;
        _cooldown = 5f;

        _triggerParticleReference = "Particles/Elite_Poison";
        _impactParticleReference = "Particles/PoisonDmgEffect";

        // For example, the first elite gets "elite_poison_0" and the next "elite_poison_1". Every
        // pool from the same elite uses that one id.
        _aoeId = "elite_poison_" + _instanceNum;
        _instanceNum++;
    }

    //Properties

    public override Object AuraResource {
        get { return ResourceManager.GetResource("Particles/Aura_Green"); }
    }

    //Functions

    public override void Tick(float deltaTime) {
        // Unlike the other cooldown elites, this does not check for a target or an active ability.
        // Because _currentCooldown starts at zero, the first Tick drops a pool at once.
        if (_currentCooldown <= 0f) {
            DropPoisonPool();

            _currentCooldown = _cooldown;
        } else {
            _currentCooldown -= deltaTime;
        }
    }

    private void DropPoisonPool() {
        //Particles
        ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.transform.position, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f));

        GameObject go = Object.Instantiate(_sphereTrigger, _owner.transform.position, Quaternion.identity) as GameObject;
        
        // AoEEnter fills the first two callback slots and AoEExit the third; both size vectors use
        // the pool radius.
        go.GetComponent<AbilityTrigger>().Activate(
            AoEEnter,
            AoEEnter,
            AoEExit,
            new Vector3(_poisonPoolRadius, _poisonPoolRadius, _poisonPoolRadius),
            new Vector3(_poisonPoolRadius, _poisonPoolRadius, _poisonPoolRadius),
            10f,
            Constants.ENEMY_ATTACK_LAYER
        );

        // OnDotHit is passed with the 1-second tick interval, and the trigger object is then
        // attached to the same id.
        AoEManager.GetInstance().AddAoE(_aoeId, OnDotHit, _tickInterval, true);
        AoEManager.GetInstance().AddColliderToAoE(_aoeId, go);

    }

    protected void OnDotHit(CombatActor actor) {
        bool isCrit;
        // Each tick rolls fresh damage, crits included, for each victim.
        int damage = CalculateDamage(_dotWpnDmgMod, out isCrit);

        if (actor.WillTakeDamage(_owner, damage)) {
            actor.TakeDamage(_owner, damage, DmgType.MAGICAL, isCrit);
            ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, actor.chest);
        }
    }

    /// <summary>
    /// Objects without a CombatActor are not added as victims.
    /// </summary>
    protected void AoEEnter(GameObject obj) {
        if (obj == null) {
            return;
        }

        CombatActor actor = obj.GetComponent<CombatActor>();
        if (actor) {
            AoEManager.GetInstance().AddVictimToAoE(_aoeId, actor, true);
        }
    }

    /// <summary>
    /// Removes the actor from the shared id, so it stops taking damage from this elite's pools.
    /// </summary>
    protected void AoEExit(GameObject obj) {
        if (obj == null) {
            return;
        }

        CombatActor actor = obj.GetComponent<CombatActor>();
        if (actor) {
            AoEManager.GetInstance().RemoveVictimFromAoE(_aoeId, actor);
        }
    }

}
