/*
 * Orange-aura elite. Whenever it is damaged by a known assailant, it deals magical damage back at
 * a 0.75 weapon modifier. On death it spawns an explosion effect and a sphere trigger that deals
 * magical damage at a 2x modifier to every combat actor it reports.
 */
using UnityEngine;

public class EliteAbility_Burning : EliteAbility {
    public EliteAbility_Burning(Enemy owner) {
        _owner = owner;

        _name = "Elite Burning";
        _description = "Burning Ability For Elites";
        _abilityStat = AbilStat.INTELLIGENCE;

        _triggerParticleReference = "Particles/Elite_Burning";
        _impactParticleReference = "Particles/Elite_Explode";
    }

    //Properties

    public override Object AuraResource {
        get { return ResourceManager.GetResource("Particles/Aura_Orange"); }
    }

    //Functions

    public override void OnTakeDamage(CombatActor assailant, int dmg) {
        // Damage with no assailant gets no retaliation.
        if (assailant != null) {
            //Damage
            int damage = CalculateDamage_NoCrit(0.75f);

            // The hit and its particle happen only if the assailant accepts the damage.
            if (assailant.WillTakeDamage(_owner, damage)) {
                assailant.TakeDamage(_owner, damage, DmgType.MAGICAL, false, true, 0f);
                //Particles
                ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, assailant.transform.position, Quaternion.identity, true, assailant.transform);
            }
        }
    }

    public override void OnDeath() {
        //Particles
        ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, _owner.transform.position, Quaternion.identity);
        //Damage
        GameObject aoe = Object.Instantiate(_sphereTrigger, _owner.transform.position, Quaternion.identity) as GameObject;
        aoe.transform.parent = _owner.transform;
        // OnExplodeHit is the only callback given; the trigger is limited to the enemy attack
        // layer.
        aoe.GetComponent<AbilityTrigger>().Activate(OnExplodeHit, null, null, new Vector3(10f, 10f, 10f), new Vector3(10f, 10f, 10f), 0.2f, Constants.ENEMY_ATTACK_LAYER);
    }

    /// <summary>
    /// Ignores null objects and objects without a CombatActor. Damage is rolled separately for each
    /// actor hit.
    /// </summary>
    private void OnExplodeHit(GameObject obj) {
        if (obj == null) {
            return;
        }

        CombatActor actor = obj.GetComponent<CombatActor>();
        if (actor) {
            int damage = CalculateDamage_NoCrit(2f);

            if (actor.WillTakeDamage(_owner, damage)) {
                actor.TakeDamage(_owner, damage, DmgType.MAGICAL, false, false, 0f);
            }
        }
    }
}
