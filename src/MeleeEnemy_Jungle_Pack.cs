/*
 * Sets up a pack member with a single claw ability, used whenever the target is in range and the
 * claw is ready. Enrage, which the Alpha calls on its death, boosts the claw and attack speed and
 * attaches frenzy particle effects to the body and both hands. These effects are kept in a list
 * that the death handler destroys.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Pylon/Actors/Enemy/Jungle/Pack")]
public class MeleeEnemy_Jungle_Pack : MeleeEnemy {
	static private uint _instanceNum = 0;
	/// <summary>
	/// Created lazily by Enrage; null means no frenzy effects are alive.
	/// </summary>
	private List<GameObject> _frenzyFX = null;

	/// <summary>
	/// Looked up through ResourceManager on every access rather than cached.
	/// </summary>
	static private Object _frenzyAuraResource
	{
		get { return ResourceManager.GetResource("Particles/Velociraptor_Frenzy_Aura"); }
	}
	
	static private Object _frenzyTrailResource
	{
		get { return ResourceManager.GetResource("Particles/Velociraptor_Frenzy_Trail"); }
	}

	override public void Initialize( ) { 
		base.Initialize();

		_defaultMovementSpeed = 12.0f;
		_navAgent.speed = MaxMovementSpeed;
		
		_defaultRunAnimSpeed = 1.5f;
		AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;
		
		_hitReactionSounds = new string[] {
			"Sounds/Jungle/Pack/jungle_monster_sfx_hitReaction_01"
		};
		
		_minRange = 0.0f;
		_desiredRange = 3.0f;
		_maxRange = 4.0f;

		_name = "Jungle Pack";

		gameObject.name = "junglePack_" + _instanceNum;
		_instanceNum++;
	}
	
	override protected void InitializeAbilities() {
		_equippedActives = new EnemyAbility_Active[1];
		
		_equippedActives[0] = new EnemyAbility_RaptorClaw( this );
		
		// Equip the abilities
		_equippedActives[0].Equip();
	}

	override protected void InitializeAnimations()
	{
		base.InitializeAnimations();

		AnimationComponent["Attack"].layer = 3;
	}
	
	override protected EnemyAbility_Active ChooseNextAbility() {
		if( _equippedActives == null ) return null;

		if( TargetIsInRange() &&  _equippedActives[0].IsOffCooldown ) {
			return _equippedActives[0];
		}

		return null;
	}

	public void Enrage() {
		if( Constants.showNotificationsText ) InterfaceManager.GetInstance().ShowCombatText( ScrollingCombatText.CombatTextType.NOTIFICATION, this, Localization.instance.Get("combatText23") );

		// Update ability
		if( _equippedActives != null && _equippedActives.Length > 0 ) {
			(_equippedActives[0] as EnemyAbility_RaptorClaw).Enrage();
		}
		// Add attack speed
		Stats.ModifyStat( LootManager.AffixType.Raw_Attack_Speed, 50, false );

		// Each Enrage call adds another 50 raw attack speed and appends up to three more effects
		// to this list, so repeated calls stack.
		if( _frenzyFX == null ) _frenzyFX = new List<GameObject>();
		GameObject temp = ParticleManager.GetInstance().SpawnParticle( _frenzyAuraResource, transform.position, Quaternion.identity, null );
		// Only effects that ParticleManager actually returns are parented and tracked: the aura
		// follows the body, and the trails follow each hand.
		if( temp ) {
			temp.transform.parent = transform;
			_frenzyFX.Add( temp );
		}
		temp = ParticleManager.GetInstance().SpawnParticle( _frenzyTrailResource, mainHand.transform.position, Quaternion.identity, null );
		if( temp ) {
			temp.transform.parent = mainHand;
			_frenzyFX.Add( temp );
		}
		temp = ParticleManager.GetInstance().SpawnParticle( _frenzyTrailResource, offHand.transform.position, Quaternion.identity, null );
		if( temp ) {
			temp.transform.parent = offHand;
			_frenzyFX.Add( temp );
		}
	}

	public override void DeadBeginState( string prevStateName ) {
		// Effects are destroyed before the base death handling, and the list is nulled so a later
		// Enrage starts with a fresh list.
		if( _frenzyFX != null && _frenzyFX.Count > 0 ) {
			SoldaTia.DestroyGameObjects( _frenzyFX.ToArray() );
			_frenzyFX.Clear();
			_frenzyFX = null;
		}
		base.DeadBeginState( prevStateName );
	}
}
