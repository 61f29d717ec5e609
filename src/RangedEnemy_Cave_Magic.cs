/*
 * Sets up a ranged cave caster that fights from 2 to 12 units away from its target, preferring 10,
 * using an orb attack and a lightning shield. ChooseNextAbility weights Orb at 1.0 and
 * LightningShield at 0.5 when each is off cooldown, and returns nothing while the target is out of
 * range. Death plays its own sound before the base handling.
 */
using UnityEngine;

[AddComponentMenu("Pylon/Actors/Enemy/Cave/Magic")]
public class RangedEnemy_Cave_Magic : RangedEnemy
{
	/// <summary>
	/// Shared by all instances, so objects are named caveMagic_0, caveMagic_1 and so on in spawn
	/// order.
	/// </summary>
	private static uint _instanceNum = 0;

	public Transform[] orbPoints;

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
		_hitReactionSounds = new string[] { "Sounds/Cave/Magic/cave_magic_sfx_hitReaction01",
									"Sounds/Cave/Magic/cave_magic_sfx_hitReaction02",
									"Sounds/Cave/Magic/cave_magic_sfx_hitReaction03" };
		
		// Init attack ranges.
		_minRange = 2.0f;
		_desiredRange = 10.0f;
		_maxRange = 12.0f;

		// Init name.
		if(difficulty == EnemyDifficulty.Elite)
		{
			// Elite casters roll an elite display name; the object name below still uses the
			// counter.
			_name = ActorFactory.RollForEliteName();
		}
		else
		{
			_name = "Cave Magic";
		}
		gameObject.name = "caveMagic_" + _instanceNum;
		++_instanceNum;
	}
	
	protected override void InitializeAnimations ()
	{
		base.InitializeAnimations();
		
		AnimationComponent["Projectile"].layer = 3;
		AnimationComponent["Cast"].layer = 3;
	}

	protected override void InitializeAbilities ()
	{
		// Init actives.
		_equippedActives = new EnemyAbility_Active[2];
		// Slot 0 must stay Orb and slot 1 LightningShield, because ChooseNextAbility weights them
		// by index.
		_equippedActives[0] = new EnemyAbility_Cave_Magic_Orb(this);
		_equippedActives[1] = new EnemyAbility_Cave_Magic_LightningShield(this);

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
		
		if(_equippedActives[0].IsOffCooldown) // Orb 
			states[0] = 1.0f;
		else
			states[0] = 0.0f;

		if(_equippedActives[1].IsOffCooldown) // Lightning
			states[1] = 0.5f;
		
		int choice = AI.FuzzyLogic.ChooseState(states.Length, states, false);
		// A negative choice means no ability this round.
		if(choice > -1)
			return _equippedActives[choice];
		
		return null;
	}

	public override void DeadBeginState (string prevStateName)
	{
		// Play sfx.

		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip) ResourceManager.GetResource("Sounds/Cave/Magic/cave_magic_sfx_hitReaction02"), 1.0f, Random.Range(0.85f, 1.15f));

		base.DeadBeginState(prevStateName);
	}
}
