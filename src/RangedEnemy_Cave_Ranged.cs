using UnityEngine;

/// <summary>
/// Spear thrower that keeps between 2 and 12 units from its target.
/// </summary>
[AddComponentMenu("Pylon/Actors/Enemy/Cave/Ranged")]
public class RangedEnemy_Cave_Ranged : RangedEnemy
{
	private static uint _instanceNum = 0;

	public override void Initialize ()
	{
		base.Initialize ();

		// Init movement vars.
		_defaultMovementSpeed = 10.0f;
		_navAgent.speed = MaxMovementSpeed;
		_defaultRunAnimSpeed = 1.2f;
		ANIM_MOVEMENT = "Movement";
		AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;

		// Init hit reaction sounds.
		_hitReactionSounds = new string[] { "Sounds/Cave/Ranged/cave_ranged_sfx_hitReaction01",
									  "Sounds/Cave/Ranged/cave_ranged_sfx_hitReaction02" };
		
		// Init attack ranges.
		_minRange = 2.0f;
		_desiredRange = 10.0f;
		_maxRange = 12.0f;
		
		// Init name.
		if(difficulty == EnemyDifficulty.Elite)
		{
			_name = ActorFactory.RollForEliteName();
		}
		else
		{
			_name = "Cave Ranged";
		}
		gameObject.name = "caveRanged_" + _instanceNum;
		++_instanceNum;
	}
	
	protected override void InitializeAnimations ()
	{
		base.InitializeAnimations();
		
		// Hit reactions play at double speed so they interrupt the spear throw only briefly.
		AnimationComponent[ANIM_HIT_REACTION].speed = 2.0f;
		AnimationComponent["Attack"].layer = 3;
		AnimationComponent["Attack"].blendMode = AnimationBlendMode.Blend;
		// Restricts the attack animation to characterCenter and its children, so the legs keep
		// their movement animation while throwing.
		AnimationComponent["Attack"].AddMixingTransform(characterCenter);
	}

	protected override void InitializeAbilities ()
	{
		// Init actives.
		_equippedActives = new EnemyAbility_Active[2];
		_equippedActives[0] = new EnemyAbility_Cave_Ranged_ThrowSpear(this);
		_equippedActives[1] = new EnemyAbility_Cave_Ranged_Multishot(this);

		// Tell each ability that I'm equipping it. (gives them a reference to me, so  they can do stuff)
		for(int i = 0; i < _equippedActives.Length; ++i)
		{
			_equippedActives[i].Equip();
		}
	}

	protected override EnemyAbility_Active ChooseNextAbility()
	{
		// If there's no target, don't try to pick the next ability.
		if(!TargetIsInRange() || _equippedActives == null)
			return null;

		// picking next ability.
		float[] states = new float[2];
		
		if(_equippedActives[0].IsOffCooldown) // Throw spear 
			states[0] = 1.0f;
		
		// Multishot is weighted a quarter as heavily as the single spear throw, so it appears much
		// less often.
		if(_equippedActives[1].IsOffCooldown) // Multishot 
			states[1] = 0.25f;

		// fuzzy logic! pick an ability.
		int choice = AI.FuzzyLogic.ChooseState(states.Length, states, true);
		if(choice > -1)
			return _equippedActives[choice];

		return null;
	}

	public override void DeadBeginState (string prevStateName)
	{
		// Play sfx.

		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip) ResourceManager.GetResource("Sounds/Cave/Ranged/cave_ranged_sfx_hitReaction02"), 1.0f, Random.Range(0.85f, 1.15f));

		base.DeadBeginState(prevStateName);
	}
}
