/*
 * Configures a ranged caster with a channelled attack and a heal. Initialize sets speeds, ranges
 * and a counter-based object name, and InitializeAnimations moves the channel and heal clips onto
 * the attack layer. ChooseNextAbility then weighs the two abilities against each other.
 */
using UnityEngine;
using System;
using AI;

// --------------------------------------------------------------------------------------------
[AddComponentMenu("Pylon/Actors/Enemy/Desert/Magic")]
public class RangedEnemy_Desert_Magic : RangedEnemy 
{
	/// <summary>
	/// Shared by every instance, so object names run desertMagic_0, desertMagic_1 and so on.
	/// </summary>
	private static uint _instanceNum = 0;
	
	// Note: Inherited Initialize(), InitializeAnimations(), and InitializeAI() should be called after the below code is executed
	public override void Initialize()
	{
		base.Initialize();
		
		_defaultMovementSpeed = 10.0f;
		_navAgent.speed = MaxMovementSpeed;
		
        _defaultRunAnimSpeed = 1.2f;
        AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;

        _hitReactionSounds = new string[] { "Sounds/Desert/desert_magic_sfx_hitReaction01" };

        _minRange = 2.0f;
        _desiredRange = 10.0f;
        _maxRange = 12.0f;

        // Elite casters get a rolled display name, while the object name still uses the counter.
        if (difficulty == EnemyDifficulty.Elite)
            _name = ActorFactory.RollForEliteName();
        else
            _name = "Desert Magic";

        gameObject.name = "desertMagic_" + _instanceNum;

        ++_instanceNum;
	}
	
	protected override void InitializeAnimations()
	{
        base.InitializeAnimations();

        AnimationComponent["Channel"].layer = (int)SoldaTia.AnimationLayerStates.Attack;
        AnimationComponent["ChannelEnter"].layer = (int)SoldaTia.AnimationLayerStates.Attack;
        AnimationComponent["ChannelExit"].layer = (int)SoldaTia.AnimationLayerStates.Attack;
        AnimationComponent["ChannelLoop"].layer = (int)SoldaTia.AnimationLayerStates.Attack;
        // The channel loop clip plays at a quarter of its normal speed.
        AnimationComponent["ChannelLoop"].speed = .25f;
        AnimationComponent["Heal"].layer = (int)SoldaTia.AnimationLayerStates.Attack;
	}
	
	protected override void InitializeAbilities()
	{
		_equippedActives = new EnemyAbility_Active[2];
		_equippedActives[0] = new EnemyAbility_Desert_Magic_Laser(this);
		_equippedActives[1] = new EnemyAbility_Desert_Magic_Heal(this);

		_equippedActives[0].Equip();
		_equippedActives[1].Equip();
	}

	/// <summary>
	/// Returns null when the target is out of range. Otherwise the attack gets weight 1 when ready
	/// and the heal 0.5 when ready. With both ready it is 1 against 0.5, so the attack is the
	/// heavier choice. With the attack on cooldown the heal is the only nonzero weight, and with
	/// both cooling down ChooseState decides, where -1 yields null.
	/// </summary>
	protected override EnemyAbility_Active ChooseNextAbility()
	{
		if(!TargetIsInRange() || _equippedActives == null)
			return null;

        float[] weights = new float[_equippedActives.Length];

        // Try to attack if we are in range 
        weights[0] = 1.0f;

        if (!_equippedActives[0].IsOffCooldown)
            weights[0] = 0;

        // Only heal if it is off cooldown, otherwise try to attack instead
        if (_equippedActives[1].IsOffCooldown)
            weights[1] = 0.5f;

		int result = FuzzyLogic.ChooseState(weights.Length, weights);
		if(result > -1) // A result equal to -1 means NO ACTIVES!
			return _equippedActives[result];

		// A null ability selection means no actives could be found during ChooseNextAbility
		return null;
	}

    public override void DeadBeginState(string prevStateName)
    {
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Desert/desert_magic_sfx_hitReaction02"), 1.0f, UnityEngine.Random.Range(0.85f, 1.15f));

        base.DeadBeginState(prevStateName);
    }
}
