/*
 * Sets up a fast pack enemy built on RangedEnemy with three abilities. Its ranged attack is chosen
 * only when the target is in range and the attack is ready. A pool ability is run once on death,
 * and Enrage forces an explode ability as every later choice.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AI;

// --------------------------------------------------------------------------------------------
[AddComponentMenu("Pylon/Actors/Enemy/Desert/Pack")]
public class MeleeEnemy_Desert_Pack : RangedEnemy 
{
	/// <summary>
	/// Shared by every instance, so each spawn gets a distinct object name: desertPack_0,
	/// desertPack_1 and so on.
	/// </summary>
	private static uint _instanceNum = 0;
	private bool _enraged;
	
	/// <summary>
	/// Both resources are looked up again on each access rather than cached.
	/// </summary>
	private static UnityEngine.Object _frenzyAuraResource { get { return ResourceManager.GetResource("Particles/Velociraptor_Frenzy_Aura");} }
	private static UnityEngine.Object _frenzyTrailResource { get { return ResourceManager.GetResource("Particles/Velociraptor_Frenzy_Trail");} }
	
	private List<GameObject> _frenzyFX;
	
	// Note: Inherited Initialize(), InitializeAnimations(), and InitializeAI() should be called after the below code is executed
	public override void Initialize()
	{
		base.Initialize();
		
		_defaultMovementSpeed = 12.0f;
		_navAgent.speed = MaxMovementSpeed;

        _defaultRunAnimSpeed = 1.5f;
        AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;
        
        _hitReactionSounds = new string[] { "Sounds/Desert/desert_monster_sfx_hit_01" };
		
		_minRange = 2.0f;
		_desiredRange = 10.0f;
		_maxRange = 12.0f;
		
		_name = "Desert Pack";
        gameObject.name = "desertPack_" + _instanceNum;

        ++_instanceNum;
	}
	
	protected override void InitializeAbilities()
	{
		_equippedActives = new EnemyAbility_Active[3];
		_equippedActives[0] = new EnemyAbility_Desert_Pack_Fireball(this);
		_equippedActives[1] = new EnemyAbility_Desert_Pack_LavaPool(this);
		_equippedActives[2] = new EnemyAbility_Desert_Pack_Explode(this);

		_equippedActives[0].Equip();
		_equippedActives[1].Equip();
		_equippedActives[2].Equip();
	}
	
	protected override void InitializeAnimations()
	{
        base.InitializeAnimations();

        AnimationComponent["Attack"].layer = (int)SoldaTia.AnimationLayerStates.Attack;
	}
	
	protected override EnemyAbility_Active ChooseNextAbility()
	{
		if(_equippedActives == null)
			return null;

        // Once enraged, every choice returns the explode ability with no range or cooldown check.
        if(_enraged)
        {
            return _equippedActives[2];
        }

        if (TargetIsInRange() && _equippedActives[0].IsOffCooldown)
            return _equippedActives[0];

		return null;
	}
	
	/// <summary>
	/// Sets the enraged flag and enters the attack state so the explode ability is chosen next.
	/// </summary>
	public void Enrage()
	{
		_enraged = true;
		
		GoToState("attack");
	}
	
	public override void DeadBeginState(string prevStateName)
	{
		// Runs the pool ability's activate and deactivate once as the pack dies, before the base
		// death handling.
		_equippedActives[1].OnActivate();
		_equippedActives[1].OnDeactivate();

        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Desert/desert_meleeAlphaRangeMagic_sfx_hit_death_01"), 1.0f, UnityEngine.Random.Range(0.85f, 1.15f));

        base.DeadBeginState(prevStateName);
	}
}
