using UnityEngine;
using AI;

[AddComponentMenu("Pylon/Actors/Enemy/Arctic/Melee")]
public class MeleeEnemy_Arctic_Melee : MeleeEnemy
{
    #region Fields
    private static uint _instanceNum = 0u;
    #endregion
     
    #region Interface
    public override void Initialize ()
    {
		// Initialize base
		base.Initialize ();
      
        // Stats
        _defaultMovementSpeed = 10f;
        _navAgent.speed = MaxMovementSpeed;
        _defaultRunAnimSpeed = 1.2f;
        AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;

        // SFX
        _hitReactionSounds = new string[] {
			"Sounds/Desert/desert_monster_sfx_hit_04"
		};

        // These deal with the weird proxy behaviour in the first Scene
        _minRange = 0f;
        _maxRange = 5f;
        _desiredRange = 3.5f;

		// Generate Name
		if (difficulty == EnemyDifficulty.Elite)
		{ _name = ActorFactory.RollForEliteName(); }
        else
		{ _name = "Arctic Melee"; }
 
        // Setup unique instance name (for debugging)
        gameObject.name = "arcticMelee_" + _instanceNum;
        // Static counter shared by all Arctic Melee instances.
        _instanceNum++;
   }
 
    protected override void InitializeAbilities()
    {
        // Instantiate new Enemy abilities
        _equippedActives = new EnemyAbility_Active[3];
        _equippedActives[0] = new EnemyAbility_Arctic_Melee_Bite(this);
        _equippedActives[1] = new EnemyAbility_Arctic_Melee_TailSwipe(this);
        _equippedActives[2] = new EnemyAbility_Arctic_Melee_Charge(this);

        // Equip the default actives
        for (int i = 0; i < _equippedActives.Length; i++)
        { _equippedActives[i].Equip(); }
    }

    protected override void InitializeAnimations()
    {
		// Requires attack animation
        base.InitializeAnimations();

        AnimationComponent["Attack"].layer = 3;
        AnimationComponent["TailSwipe"].layer = 3;
        AnimationComponent["Charge"].layer = 3;
		// Play the charge at half speed
		AnimationComponent["Charge"].speed = .5f;

	}
	public override bool WillTakeDamage(CombatActor assailant, bool canDodge = true, bool canBlock = true)
    {
         
        // are we dead
        if (_isDead )
            { return false; }
 
        return base.WillTakeDamage (assailant, canDodge, canBlock);
    }
 
    protected override EnemyAbility_Active ChooseNextAbility()
    {
        // This is the function which determines which ability we should use. Currently it's random, but you can adjust the weight
        // if you want certain abilities to be more/ less likely to be chosen (e.g. higher hp -> higher desire for big attack)
        if (_equippedActives == null)
            return null;

        // Fuzzy Decision time! :O
        // This is a likeness curve for each skill that scores them higher the less range they are.
        // FLOATS = how much weight to give to each suck 'this.shouldFlee', 'this.disadvantaged'
        float[] decisions = new float[3];

        if (_equippedActives[0].IsOffCooldown && DistanceToTarget <= _maxRange)
            decisions[0] = 1f;

        if (_equippedActives[1].IsOffCooldown && DistanceToTarget <= _maxRange)
            decisions[1] = .25f;

        if (_equippedActives[2].IsOffCooldown && DistanceToTarget <= 15f)
            decisions[2] = .25f;

        int chosenSkill = FuzzyLogic.ChooseState(decisions.Length, decisions, false);
        // -1 means no weight was positive, so no ability is used this decision.
        if (chosenSkill > -1)
            return _equippedActives[chosenSkill];

        return null;
    }

    public override void DeadBeginState(string prevStateName)
    {
		// Play Melee death sound for 3d
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Desert/desert_meleeAlphaRangeMagic_sfx_hit_death_01"), 1f, UnityEngine.Random.Range(0.85f, 1.15f));

		base.DeadBeginState(prevStateName);
    }
    #endregion
}
