using UnityEngine;
using System;
using AI;

// --------------------------------------------------------------------------------------------
[AddComponentMenu("Pylon/Actors/Enemy/Desert/Melee")]
public class MeleeEnemy_Desert_Melee : MeleeEnemy 
{
	/// <summary>
	/// Shared by every instance of this type; counts up forever so each spawned object gets a
	/// distinct name suffix.
	/// </summary>
	private static uint _instanceNum = 0;
	/// <summary>
	/// Set when an incoming hit is dodged so the next ability choice returns the dodge ability.
	/// </summary>
	private bool _useDodge;
	
	// Note: Inherited Initialize(), InitializeAnimations(), and InitializeAI() should be called after the below code is executed
	public override void Initialize()
	{
		base.Initialize();
		
		// Set before copying MaxMovementSpeed into the nav agent, since the agent speed is read
		// from it right after.
		_defaultMovementSpeed = 10.0f;
		_navAgent.speed = MaxMovementSpeed;
        
        _defaultRunAnimSpeed = 1.2f;
        AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;
        
        _hitReactionSounds = new string[] { "Sounds/Desert/desert_monster_sfx_hit_04" };

        _minRange = 0.0f;
        _maxRange = 5.0f;
        _desiredRange = 3.5f;

        if (difficulty == EnemyDifficulty.Elite)
            _name = ActorFactory.RollForEliteName();
        else
            _name = "Desert Melee";

        gameObject.name = "desertMelee_" + _instanceNum;

        ++_instanceNum;
	}
	
	protected override void InitializeAbilities()
	{
		// Dodge must stay in slot 2: WillTakeDamage and ChooseNextAbility index it directly.
		_equippedActives = new EnemyAbility_Active[3];
		_equippedActives[0] = new EnemyAbility_Desert_Melee_Bite(this);
		_equippedActives[1] = new EnemyAbility_Desert_Melee_DoubleBite(this);
        _equippedActives[2] = new EnemyAbility_Desert_Melee_Dodge(this);

        foreach (EnemyAbility_Active ability in _equippedActives)
			ability.Equip();
	}

	protected override void InitializeAnimations()
	{
        base.InitializeAnimations();

        AnimationComponent["Attack"].layer = (int)SoldaTia.AnimationLayerStates.Attack;
        AnimationComponent["TailSwipe"].layer = (int)SoldaTia.AnimationLayerStates.Attack;
        AnimationComponent["Charge"].layer = (int)SoldaTia.AnimationLayerStates.Attack;
        AnimationComponent["Charge"].speed = 0.5f;
	}

    public override bool WillTakeDamage(CombatActor assailant, bool canDodge = true, bool canBlock = true)
    {
        if (_isDead) return false;

        // Instantly dodge incoming melee attacks
        if(canDodge && _stunCount < 1 && Mathf.RoundToInt(Stats.MovementSpeed) != 0 &&
           _equippedActives[2].IsOffCooldown && SoldaTia.RollForSuccess(0.5f))
        {
            if (Constants.showEnemyMitigationText)
                InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.MITIGATION, this,
                                                                "Dodged!");

            // The flag is consumed by ChooseNextAbility once the attack state asks for an ability.
            _useDodge = true;
            GoToState("attack");
            return false;
        }

        return base.WillTakeDamage(assailant, canDodge, canBlock);
    }

	
	protected override EnemyAbility_Active ChooseNextAbility()
	{
		if(_equippedActives == null)
			return null;

        // Instantly dodge melee attacks if we already armed the dodge routine
        if (_useDodge)
        {
            _useDodge = false;
            return _equippedActives[2];
        }

        // One weight fewer than abilities, so the dodge in slot 2 can never be picked by chance;
        // it only comes through _useDodge.
        float[] weights = new float[_equippedActives.Length - 1];

        // Try to strike the target if we are in range
        if (_equippedActives[0].IsOffCooldown && DistanceToTarget <= _maxRange)
            weights[0] = 1.0f;

        // Try to do a high damage double bite if it is off cooldown
        if (_equippedActives[1].IsOffCooldown && DistanceToTarget <= _maxRange)
            weights[1] = 0.25f;

		int result = FuzzyLogic.ChooseState(weights.Length, weights);
		if(result > -1) // A result equal to -1 means NO ACTIVES!
			return _equippedActives[result];

		// A null ability selection means no actives could be found during ChooseNextAbility
		return null;
	}
	
	public override void DeadBeginState(string prevStateName)
	{
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Desert/desert_meleeAlphaRangeMagic_sfx_hit_death_01"), 1.0f, UnityEngine.Random.Range(0.85f, 1.15f));

        base.DeadBeginState(prevStateName);
	}
}
