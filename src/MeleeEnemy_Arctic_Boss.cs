using UnityEngine;
using System.Collections;
using AI;

[AddComponentMenu("Pylon/Actors/Enemy/Arctic/Boss")]
public class MeleeEnemy_Arctic_Boss : MeleeEnemy
{
    #region Public Members

    // Axes
    public GameObject leftAxe;
    public GameObject rightAxe;

    // Glowing eyes
    public GameObject enrage_leftEye;
    public GameObject enrage_rightEye;

    // arm trail renderers
    public GameObject trailRenderer_leftHand;
    public GameObject trailRenderer_rightHand;

    #endregion

    #region Protected Members

    /// <summary>
    /// _enraged is set once and never cleared here, so the enrage can trigger only once per
    /// instance.
    /// </summary>
    private bool _enraged = false;
    private bool _enraging = false;

    #endregion

    #region Interface
    public override void Initialize()
    {
        // Initialize Base
        base.Initialize();
 
        // Stats
        _defaultMovementSpeed = 12f;
        _navAgent.speed = MaxMovementSpeed;
        _defaultRunAnimSpeed = 1f;
        AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;

        // SFX
        _hitReactionSounds = new string[] {
			"Sounds/Jungle/Boss/jungle_boss_sfx_hitReaction_01",
			"Sounds/Jungle/Boss/jungle_boss_sfx_hitReaction_02"
		};

        // These deal with the weird proxy behaviour in the first Scene
        _minRange = 0f;
        _maxRange = 6f;
        _desiredRange = 4f;

        _name = "Ey-Nahd, the Unyielding Smith";
        gameObject.name = _name;

        // Some Model VFX Setup
        enrage_leftEye.SetActive(false);
        enrage_rightEye.SetActive(false);
        trailRenderer_leftHand.SetActive(false);
        trailRenderer_rightHand.SetActive(false);
    }
    protected override void InitializeAbilities()
    {
        // Instantiate new Enemy abilities
        _equippedActives = new EnemyAbility_Active[6];
        _equippedActives[0] = new EnemyAbility_Arctic_Boss_AxeSlash(this);
        _equippedActives[1] = new EnemyAbility_Arctic_Boss_Boomerang(this);
        _equippedActives[2] = new EnemyAbility_Arctic_Boss_Charge(this);
        _equippedActives[3] = new EnemyAbility_Arctic_Boss_TuskSwipe(this);
        _equippedActives[4] = new EnemyAbility_Arctic_Boss_Warcry(this);
        _equippedActives[5] = new EnemyAbility_Arctic_Boss_Whirlwind(this);

        // Equip all the default abilities
        for (int i = 0; i < _equippedActives.Length; i++)
        {
            _equippedActives[i].Equip();
        }
    }
 
    protected override void InitializeAnimations()
    {
        // Requires Attack
        base.InitializeAnimations();

        AnimationComponent["AxeSlash"].layer = 3;
        AnimationComponent["ChargeBegin"].layer = 3;
        AnimationComponent["Charge"].layer = 3;
        AnimationComponent["AxeThrow"].layer = 3;
        AnimationComponent["AxeCatch"].layer = 4;
        AnimationComponent["TuskToss"].layer = 3;
        AnimationComponent["Whirlwind"].layer = 3;
        AnimationComponent["Warcry"].layer = 3;
    }
 
    protected override EnemyAbility_Active ChooseNextAbility()
    {
        // If currently enraging, don't choose an ability
        if (_enraging || _equippedActives == null)
            return null;

        // This is a likeness curve for each skill that scores them higher the less range they are.
        // FLOATS = how much weight to give to each task ('chooseActive', 'shouldBreak', 'shouldAttack')
        // X axis = distance away
        // Botton right of likeness curve should be 0

        // We have all the decisions inside an array, of floats. so custom skills can just put more inside
        // instead of changing out a huge amount of variables.
        float[] decisions = new float[6];

        // Execute Abilities weighed by distance, health
        if (_equippedActives[0].IsOffCooldown && TargetIsInRange())
            decisions[0] = 1f;

        // The boomerang is only considered when the target is at least 7 units away.
        if (_equippedActives[1].IsOffCooldown && DistanceToTarget >= 7f)
        {
            if (_enraged)
                decisions[1] = .8f;
            else
                decisions[1] = .4f;
        }
            
        if (_equippedActives[2].IsOffCooldown)
        {
            // The charge is favoured whenever the player is stunned, even when the player is not
            // the current target.
            if (StatusEffectManager.GetInstance().ActorHasDebuff(ActorManager.Player, Debuff.DebuffType.STUN))
            {
                if (_enraged)
                    decisions[2] = 1f;
                else
                    decisions[2] = .6f;
            }
            else
            {
                if (_enraged)
                    decisions[2] = .4f;
                else
                    decisions[2] = .2f;
            }
            
        }
            
        if (_equippedActives[3].IsOffCooldown && TargetIsInRange())
        {
            if (_enraged)
                decisions[3] = .6f;
            else
                decisions[3] = .3f;
        }

        if (_equippedActives[4].IsOffCooldown)
        {
            if (_enraged)
                decisions[4] = .4f;
            else
                decisions[4] = .2f;
        }
            
        if (_equippedActives[5].IsOffCooldown)
        {
            if (_enraged)
                decisions[5] = .8f;
            else
                decisions[5] = .4f;
        }
            
        // Higher the number, the higher the likeness the enemy prefers to choose this skill
        int chosenSkill = FuzzyLogic.ChooseState(decisions.Length, decisions, false);
        if (chosenSkill != -1)
            return _equippedActives[chosenSkill];

        return null;
    }

    public override int TakeDamage(CombatActor assailant, int rawDamage, BaseAbility.DmgType damageType, bool wasCrit, bool wasReflected = false, float armorPen = 0)
    {
        // Boost Damage taken when enraged
        if (_enraged)
            rawDamage = Mathf.RoundToInt(rawDamage * 1.25f);

        int returnVal = base.TakeDamage(assailant, rawDamage, damageType, wasCrit, wasReflected, armorPen);

        // Check for enrage
        if (!_enraged && GetCurrentHealth() <= Stats.MaxHealth * .25f)
        {
            // Set before the routine starts so that further hits cannot start a second enrage.
            _enraged = true;
            ManagedCoroutine.Create(EnrageRoutine());
        }

        return returnVal;
    }

    #endregion

    #region State Handlers
    public override void DeadBeginState(string prevStateName)
    {
        // Respawn the player if dead, otherwise clear their debuffs
        if (ActorManager.Player.IsDead())
            ActorManager.Player.Respawn(DeathMenu.RespawnLocation.HERE, true);
        else
            StatusEffectManager.GetInstance().RemoveAllDebuffsOnActor(ActorManager.Player);

        // Unset enraged vfxs (so they aren't around on next attempt)
        enrage_leftEye.SetActive(false);
        enrage_rightEye.SetActive(false);
            
       // The hand trails are not reset here, unlike the eyes.
       base.DeadBeginState(prevStateName);
    }
    #endregion

    #region Coroutines
    // Handles enrage visuals and stat boosts
    private IEnumerator EnrageRoutine()
    {
        _enraging = true;

        // Set vfxs
        enrage_leftEye.SetActive(true);
        enrage_rightEye.SetActive(true);

        // Spawn the FX
        ParticleManager.GetInstance().SpawnParticle(
            ResourceManager.GetResource("Particles/Arctic_Boss_Enrage"), 
            characterCenter.position, 
            Quaternion.identity, 
            characterCenter);

        AnimationComponent.CrossFade("Warcry", .2f);

        // Waits while the warcry clip is playing; if the clip is missing, it falls straight
        // through to the buff.
        while (AnimationComponent.IsPlaying("Warcry"))
            yield return null;

        // Grants a +25 damage affix; the buff is not removed here, even on death.
        StatusEffectManager.GetInstance().AddBuff(
            new Buff_Stat("Enrage_Dmg", 
            this, 
            LootManager.AffixType.Damage, 
            25f, 
            true));

        _enraging = false;
    }

    #endregion
    #region Misc
    // Attach weapons to the mainHand/ offHand transforms.
    public void AttachAxes()
    {
        rightAxe.transform.parent = mainHand;
        // These offsets fit the axe meshes to the hand bones and must change together with the
        // model.
        rightAxe.transform.localPosition = new Vector3(0.6311482f, 0.31907f, -0.1861677f);
        rightAxe.transform.localRotation = Quaternion.Euler(new Vector3(-33.06662f, 104.9925f, -168.64f));
        leftAxe.transform.parent = offHand;
        leftAxe.transform.localPosition = new Vector3(-0.7455071f, -0.340778f, 0.1160689f);
        leftAxe.transform.localRotation = Quaternion.Euler(new Vector3(34.87498f, -75.83902f, -23.43567f));
    }

    // Detatch weapons since we don't have the Axe manually parented to the weapon bone for them to follow.
    // This leaves the axes in the last position they were attached to (due to parenting, no improper offsets) at runtime until re-attaching again
    public void DetachAxes()
    {
        // Unparenting keeps the world pose, so the axes stay where they were until AttachAxes runs
        // again.
        rightAxe.transform.parent = null;
        leftAxe.transform.parent = null;
    }    
    #endregion
}
