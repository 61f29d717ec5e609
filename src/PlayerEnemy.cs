/*
 * Drives a computer-controlled opponent built like a player character. It takes stats, gear, gems
 * and abilities from saved player data packs, from a filled data container, or from a random roll
 * near the player's level, then fights the player through a string-keyed state machine. Each Tick
 * clears per-frame caches, regenerates, ticks idle abilities, flushes changed stats and advances
 * the machine, whose combatIdle state weighs the slot-0 primary against a pending special from
 * slots 1 to 3. Gear changes flow through OnEquip into stats, held types, loadout buffs, animation
 * sets and per-slot renders, and damage and healing pass through ref events that listeners may
 * alter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AI;
using ItemSlot = LootManager.ItemSlot;
using AffixType = LootManager.AffixType;
using SocketType = LootManager.SocketType;
using ItemQuality = LootManager.ItemQuality;
using HeldItemType = InvHeldEquipmentItem.HeldItemType;

/// <summary>
/// Builds on CombatActor and uses its _stats, _navAgent, health and energy values, stun and freeze
/// counters, and the animation name fields that InitializeAnimations fills in.
/// </summary>
public class PlayerEnemy : CombatActor
{
	#region Actor variables
	//State Machine stuff
	private StateMachine _stateMachine;
	//Target (Always the Player for the time being)
	private PlayerActor _target;
	
	private InvRechargeablePotion _potion;
	#endregion
	
	#region Brain Variables
	//State update interval
	private bool _checkForStateChange;
	/// <summary>
	/// Seconds between chances for CheckForStateChange, set to 0.5 in Initialize.
	/// _currentCheckStateInterval counts down in Tick, and _checkForStateChange is raised for the
	/// next combatIdle tick each time the countdown runs out.
	/// </summary>
	private float _checkStateInterval;
	private float _currentCheckStateInterval;
	//Movement
	private float _minRange;
	/// <summary>
	/// Engagement ranges copied from whichever ability CalculateMovementRange or AttackEndState
	/// selects. TickMovement aims for a point _desiredRange short of the target and treats anything
	/// within _maxRange as in range.
	/// </summary>
	private float _maxRange;
	private float _desiredRange;
	/// <summary>
	/// Base run speed before the MovementSpeed percentage is applied in MaxMovementSpeed;
	/// _defaultRunAnimSpeed is the run clip's rate at full pace.
	/// </summary>
	private float _defaultMovementSpeed;
	private float _defaultRunAnimSpeed;
	//Distance to Target
	private float _distanceToTarget;
	/// <summary>
	/// These flags are cleared at the top of every Tick, so distance and direction are computed at
	/// most once per frame however often they are read, and never go stale across frames.
	/// </summary>
	private bool _updatedTargetDistance;
	//Direction to Target
	private Vector3 _directionToTarget;
	private bool _updatedTargetDirection;
	#endregion
	
	#region Ability Variables
	/// <summary>
	/// Slot 0 of the actives holds the primary, which is the fallback attack and the default range
	/// source; slots 1 to 3 hold the specials that ChooseNextAbility draws from. Passives have
	/// three slots.
	/// </summary>
	private PlayerEnemyAbility_Active[] _equippedActives;
	private PlayerEnemyAbility_Passive[] _equippedPassives;
	
	/// <summary>
	/// _activeAbility is the ability running during the attack state. _pendingAbility is the
	/// special chosen in combatIdle; it is kept until it actually runs, so the enemy can keep
	/// closing to its range.
	/// </summary>
	private PlayerEnemyAbility_Active _activeAbility;
	private PlayerEnemyAbility_Active _pendingAbility;
	#endregion
	
	#region Character Stat Crap
	/// <summary>
	/// Set through DisableEnergyRegen; when true, Tick skips only energy regeneration, and health
	/// still regenerates.
	/// </summary>
	private bool _disableEnergyRegen;
	#endregion
	
	#region Gear Crap
	/// <summary>
	/// One render object per item slot, replaced and destroyed through SetRenderFromSlot. It stays
	/// null when the data-pack Initialize received no equipment.
	/// </summary>
	private Dictionary<ItemSlot, GameObject> _equippedRenders;
	#endregion
	
	#region Debug Info
	/// <summary>
	/// Stats reported through OnStatChanged since the last Tick, held without duplicates; Tick
	/// passes them to onStatsChangedEvent and then clears the list.
	/// </summary>
	private List<AffixType> _statsChanged;
	#endregion
	
	/// <summary>
	/// Read by Knockback: while true, every knockback is ignored.
	/// </summary>
	private bool _cannotBeHit;
	
	#region Accessors
	public float MaxRange
	{
		get { return _maxRange; }
		set { _maxRange = value; }
	}
	
	public PlayerActor Target
	{
		get { return _target; }
	}
	
	/// <summary>
	/// Without a target this reports _maxRange + 1, so TargetIsInRange fails; for example, a max
	/// range of 5 gives 6.
	/// </summary>
	public float DistanceToTarget
	{
		get
		{
			if(!_updatedTargetDistance)
			{
				if(_target != null)
				{
					_distanceToTarget = Vector3.Distance(transform.position, _target.transform.position);
				}
				else
				{
					_distanceToTarget = _maxRange + 1.0f;
				}
				_updatedTargetDistance = true;
			}
			return _distanceToTarget;
		}
	}
	
	/// <summary>
	/// Unit vector from this actor to the target, or the actor's forward vector when there is no
	/// target; it is cached per frame like DistanceToTarget.
	/// </summary>
	public Vector3 DirectionToTarget
	{
		get
		{
			if(!_updatedTargetDirection)
			{
				if(_target)
				{
					_directionToTarget = Vector3.Normalize(_target.transform.position - transform.position);
				}
				else
				{
					_directionToTarget = transform.forward;
				}
				_updatedTargetDirection = true;
			}
			return _directionToTarget;
		}
	}
	
	/// <summary>
	/// Cosine of the angle between facing and target direction, from 1 straight ahead to -1
	/// directly behind. With no target it returns -10, a value no dot product of unit vectors can
	/// reach, so callers can tell the cases apart.
	/// </summary>
	public float TargetDotProduct
	{
		get
		{
			if(_target)
			{
				return Vector3.Dot(transform.forward, Vector3.Normalize(_target.transform.position - transform.position));
			}
			return -10.0f;
		}
	}
	
	/// <summary>
	/// Typed view of the inherited _stats, which both data-driven Initialize overloads set to a
	/// PlayerEnemyStats.
	/// </summary>
	public PlayerEnemyStats PlayerEnemyStats
	{
		get{return (PlayerEnemyStats)_stats;}
	}
	
	/// <summary>
	/// MovementSpeed is a percentage: a base of 8 with a stat of 75 gives 8 * 0.75 = 6. A frozen
	/// actor reports 0. The setter changes only the base, never the stat.
	/// </summary>
	public float MaxMovementSpeed
	{
		get
		{
			if(_freezeMovement)
			{
				return 0.0f;
			}
			return _defaultMovementSpeed * (_stats.MovementSpeed / 100.0f);
		}
		set{_defaultMovementSpeed = value;}
	}
	
	/// <summary>
	/// Slowed means a movement percentage under 100, which makes GetMovementAnim return the Slow_
	/// clips.
	/// </summary>
	private bool IsSlowed
	{
		get{return Stats.MovementSpeed < 100.0f;}
	}
	
	public bool CannotBeHit
	{
		get {return _cannotBeHit;}
		set {_cannotBeHit = value;}
	}
	#endregion
	
	#region Temp stuff for ui crap
	/// <summary>
	/// Weighted random choice of a held type by enum index, where a zero weight excludes that
	/// index; the off-hand property below uses its own weight table.
	/// </summary>
	private HeldItemType RandomHeldType_MainHand
	{
		get
		{
			float[] probabilities =
			{
				1,
				0,
				1,
				1,
				1,
				1
			};
			return (HeldItemType)FuzzyLogic.ChooseState(probabilities.Length, probabilities, true);
		}
	}
	
	private HeldItemType RandomHeldType_OffHand
	{
		get
		{
			float[] probabilities =
			{
				1,
				1,
				0,
				0,
				0,
				1
			};
			return (HeldItemType)FuzzyLogic.ChooseState(probabilities.Length, probabilities, true);
		}
	}
	#endregion
	
	#region Initialize
	/// <summary>
	/// Builds the enemy from a saved player's stats and equipment packs. Equipped ability names are
	/// matched against the unlocked lists to get their levels, and names without a match are
	/// dropped, so the survivors are packed toward slot 0 instead of keeping their original
	/// positions. Without a stats pack the enemy gets default stats and empty ability arrays. It
	/// finishes with the parameterless Initialize, which reads the arrays created here.
	/// </summary>
	public void Initialize(DataPack_Stats playerStats, DataPack_Equipment playerEquipment)
	{
		_statsChanged = new List<LootManager.AffixType>();
		
		if(playerStats != null)
		{
			// The saved level seeds the stats; the else branch below uses the parameterless stats
			// constructor instead.
			_stats = new PlayerEnemyStats(this, playerStats.level);
			
			_equippedActives = new PlayerEnemyAbility_Active[4];
			_equippedPassives = new PlayerEnemyAbility_Passive[3];
			if(playerStats.equippedActiveAbilities != null)
			{
				List<AbilityContainer> activeAbilities = new List<AbilityContainer>();
				int i;
				int j;
				for(i = 0; i < playerStats.equippedActiveAbilities.Length; ++i)
				{
					if(playerStats.equippedActiveAbilities[i] == null)
					{
						continue;
					}
					
					// Bug Fix: Hope no player ability name's match these default abilities.
					if(playerStats.equippedActiveAbilities[i] == "Smash" || playerStats.equippedActiveAbilities[i] == "Swift Strike" || playerStats.equippedActiveAbilities[i] == "Fireball")
					{
						// These three primaries are always taken at level 1, with no lookup in the
						// unlocked list.
						activeAbilities.Add(new AbilityContainer(playerStats.equippedActiveAbilities[i], 1));
					}
					else
					{
						// Linear search of the unlocked actives; the first entry with the same
						// name supplies the level.
						for(j = 0; j < playerStats.unlockedActiveAbilities.Length; ++j)
						{
							if(playerStats.unlockedActiveAbilities[j].name == playerStats.equippedActiveAbilities[i])
							{
								activeAbilities.Add(new AbilityContainer(playerStats.equippedActiveAbilities[i], playerStats.unlockedActiveAbilities[j].level));
								break;
							}
						}
					}
				}
				
				InitializeActiveAbilities(activeAbilities.ToArray());
			}
			
			if(playerStats.equippedPassiveAbilities != null)
			{
				List<AbilityContainer> passiveAbilities = new List<AbilityContainer>();
				int i;
				int j;
				for(i = 0; i < playerStats.equippedPassiveAbilities.Length; ++i)
				{
					if(playerStats.equippedPassiveAbilities[i] == null)
					{
						continue;
					}
					
					for(j = 0; j < playerStats.unlockedPassiveAbilities.Length; ++j)
					{
						if(playerStats.unlockedPassiveAbilities[j].name == playerStats.equippedPassiveAbilities[i])
						{
							passiveAbilities.Add(new AbilityContainer(playerStats.equippedPassiveAbilities[i], playerStats.unlockedPassiveAbilities[j].level));
							break;
						}
					}
				}
				
				InitializePassiveAbilities(passiveAbilities.ToArray());
			}
		}
		else
		{
			_stats = new PlayerEnemyStats(this);
			
			_equippedActives = new PlayerEnemyAbility_Active[4];
			_equippedPassives = new PlayerEnemyAbility_Passive[3];
		}
		
		// Renders are only tracked when equipment exists. Each non-null item goes through
		// EquipItem, which also applies the gems socketed in it.
		if(playerEquipment != null && playerEquipment.equipment != null && playerEquipment.equipment.Length > 0)
		{
			_equippedRenders = new Dictionary<ItemSlot, GameObject>();
			
			// Tiers start at -1, so a missing piece can only match other missing pieces. If all
			// five are missing the tier is -1, and ApplyBuffForArmorSet has no case for it.
			int armorSetTier_0 = -1;
			int armorSetTier_1 = -1;
			int armorSetTier_2 = -1;
			int armorSetTier_3 = -1;
			int armorSetTier_4 = -1;
			
			for(int i = 0; i < playerEquipment.equipment.Length; ++i)
			{
				if(playerEquipment.equipment[i] != null && playerEquipment.equipment[i].item != null)
				{
					switch(playerEquipment.equipment[i].slot)
					{
						case ItemSlot.Helm:
							armorSetTier_0 = playerEquipment.equipment[i].item != null ? playerEquipment.equipment[i].item.tier : -1;
						break;
						case ItemSlot.Chest:
							armorSetTier_1 = playerEquipment.equipment[i].item != null ? playerEquipment.equipment[i].item.tier : -1;
						break;
						case ItemSlot.Gloves:
							armorSetTier_2 = playerEquipment.equipment[i].item != null ? playerEquipment.equipment[i].item.tier : -1;
						break;
						case ItemSlot.Legs:
							armorSetTier_3 = playerEquipment.equipment[i].item != null ? playerEquipment.equipment[i].item.tier : -1;
						break;
						case ItemSlot.Boots:
							armorSetTier_4 = playerEquipment.equipment[i].item != null ? playerEquipment.equipment[i].item.tier : -1;
						break;
						default:
						break;
					}
					
					EquipItem(playerEquipment.equipment[i].item, playerEquipment.equipment[i].slot);
				}
			}
			
			// The set bonus needs helm, chest, gloves, legs and boots all of one tier; for
			// example, tiers 3, 3, 3, 3, 2 give no buff.
			if(armorSetTier_0 == armorSetTier_1 && armorSetTier_0 == armorSetTier_2 && armorSetTier_0 == armorSetTier_3 && armorSetTier_0 == armorSetTier_4)
			{
				ApplyBuffForArmorSet(armorSetTier_0);
			}
		}
		
		Initialize();
	}
	
	/// <summary>
	/// Builds the enemy from a filled container such as the one GetRandomOpponent returns. All nine
	/// slots go through EquipItem, which skips nulls. The five armor pieces are then read for their
	/// tier, so they must be present; RollArmor guarantees this by rolling any missing piece.
	/// </summary>
	public void Initialize(PlayerEnemyDataContainer playerData)
	{
		_statsChanged = new List<LootManager.AffixType>();
		_equippedRenders = new Dictionary<ItemSlot, GameObject>();
		
		_equippedActives = new PlayerEnemyAbility_Active[4];
		_equippedPassives = new PlayerEnemyAbility_Passive[3];
		
		_stats = new PlayerEnemyStats(this, playerData.level);
		
		EquipItem(playerData.mainHand, ItemSlot.MainHand);
		EquipItem(playerData.offHand, ItemSlot.OffHand);
		EquipItem(playerData.helm, ItemSlot.Helm);
		EquipItem(playerData.chest, ItemSlot.Chest);
		EquipItem(playerData.gloves, ItemSlot.Gloves);
		EquipItem(playerData.legs, ItemSlot.Legs);
		EquipItem(playerData.boots, ItemSlot.Boots);
		EquipItem(playerData.ring, ItemSlot.Ring);
		EquipItem(playerData.neck, ItemSlot.Neck);
		
		int armorSetTier_0 = playerData.helm.tier;
		int armorSetTier_1 = playerData.chest.tier;
		int armorSetTier_2 = playerData.gloves.tier;
		int armorSetTier_3 = playerData.legs.tier;
		int armorSetTier_4 = playerData.boots.tier;
		
		if(armorSetTier_0 == armorSetTier_1 && armorSetTier_0 == armorSetTier_2 && armorSetTier_0 == armorSetTier_3 && armorSetTier_0 == armorSetTier_4)
		{
			ApplyBuffForArmorSet(armorSetTier_0);
		}
		
		// Positions in the container arrays become slot indices, so activeAbilities[0] becomes the
		// primary.
		InitializeActiveAbilities(playerData.activeAbilities);
		InitializePassiveAbilities(playerData.passiveAbilities);
		
		Initialize();
	}
	
	/// <summary>
	/// Rolls an opponent around the live player's current level and builds the enemy from that
	/// roll.
	/// </summary>
	public void InitializeRandom()
	{
		PlayerEnemyDataContainer data = GetRandomOpponent(ActorManager.Player.Stats.CurrentLevel);
		Initialize(data);
	}
	
	/// <summary>
	/// Final setup shared by every build path. Ranges are read from slot 0, so the ability arrays
	/// must already exist; without a primary the ranges fall back to 0, 5 and 4. Health and energy
	/// start full from the stats. The boss health bar is shown with fixed labels, the actor is
	/// registered as active, and the machine starts in idle.
	/// </summary>
	public override void Initialize ()
	{
		base.Initialize ();
		
		InitializeStates();
		_name = string.Empty;
		
		// Every skinned and plain mesh under this object samples light probes from the same
		// anchor, so the body and its attachments are lit alike.
		SkinnedMeshRenderer[] skinnedRenders = GetComponentsInChildren<SkinnedMeshRenderer>();
		if(skinnedRenders != null && skinnedRenders.Length > 0)
		{
			for(int i = 0; i < skinnedRenders.Length; ++i)
			{
				skinnedRenders[i].useLightProbes = true;
				skinnedRenders[i].lightProbeAnchor = lightprobeAnchor;
			}
		}
		
		MeshRenderer[] meshRenders = GetComponentsInChildren<MeshRenderer>();
		if(meshRenders != null && meshRenders.Length > 0)
		{
			for(int i = 0; i < meshRenders.Length; ++i)
			{
				meshRenders[i].useLightProbes = true;
				meshRenders[i].lightProbeAnchor = lightprobeAnchor;
			}
		}
		
		// Reparents under the actor manager's object and enables the nav agent before any state
		// uses it.
		transform.parent = ActorManager.GetInstance().transform;
		_navAgent.enabled = true;
		_navAgent.Move(Vector3.zero);
		
		if(minimapIcon)
		{
			minimapIcon.SetActive(false);
		}
		
		_defaultMovementSpeed = Constants.playerRunSpeed;
		_defaultRunAnimSpeed = 1.0f;
		_checkStateInterval = 0.5f;
		_currentCheckStateInterval = _checkStateInterval;
		_rotateSpeed = 5.0f;
		
		// Initial ranges come from the primary, the same source CalculateMovementRange uses when
		// nothing else is pending.
		_minRange = _equippedActives[0] != null ? _equippedActives[0].MinRange : 0.0f;
		_maxRange = _equippedActives[0] != null ? _equippedActives[0].MaxRange : 5.0f;
		_desiredRange = _equippedActives[0] != null ? _equippedActives[0].DesiredRange : 4.0f;
		
		_currentHealth = PlayerEnemyStats.MaxHealth;
		_currentEnergy = PlayerEnemyStats.MaxEnergy;
		
		InterfaceManager.GetInstance().HUD.ShowBossHealthBar("Jane's Clone", "It's like looking into a mirror!");
		ActorManager.GetInstance().AddActiveActor(this);
		GoToState("idle");
	}
	
	/// <summary>
	/// Sets the base animation names and the legacy Animation layers: hit reaction on 1, every
	/// attack, cast and skill clip on 3, kneel clips on 4 and the first death clip on 5. In the
	/// legacy system a higher layer takes priority over lower ones.
	/// </summary>
	protected override void InitializeAnimations()
	{
		ANIM_IDLE = "1H_Idle";
		ANIM_MOVEMENT = "1H_Run";
		ANIM_HIT_REACTION = "HitReaction1";
		ANIM_STUNNED = "Stunned";
		ANIM_DEATH_01 = "1H_Kneel";
		
		// ANIM_DEATH_01 is 1H_Kneel, so this layer 5 is later replaced by the layer 4 assignment
		// for 1H_Kneel near the end of this method.
		AnimationComponent[ANIM_DEATH_01].layer = 5;
		
		AnimationComponent[ANIM_HIT_REACTION].layer = 1;
		
		// Blend mode plus a chest mixing transform limits the clip to the chest and the bones
		// under it, so the legs keep their run or idle motion underneath.
		AnimationComponent["1H_Attack_1"].layer = 3;
		AnimationComponent["1H_Attack_1"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["1H_Attack_1"].AddMixingTransform(chest);
		
		AnimationComponent["2H_Attack_1"].layer = 3;
		AnimationComponent["2H_Attack_1"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["2H_Attack_1"].AddMixingTransform(chest);
		
		AnimationComponent["DW_Attack_1"].layer = 3;
		AnimationComponent["DW_Attack_1"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["DW_Attack_1"].AddMixingTransform(chest);
		
		AnimationComponent["1H_Attack_2"].layer = 3;
		AnimationComponent["1H_Attack_2"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["1H_Attack_2"].AddMixingTransform(chest);
		
		AnimationComponent["2H_Attack_2"].layer = 3;
		AnimationComponent["2H_Attack_2"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["2H_Attack_2"].AddMixingTransform(chest);
		
		AnimationComponent["DW_Attack_2"].layer = 3;
		AnimationComponent["DW_Attack_2"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["DW_Attack_2"].AddMixingTransform(chest);
		
		AnimationComponent["1H_Attack_3"].layer = 3;
		AnimationComponent["1H_Attack_3"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["1H_Attack_3"].AddMixingTransform(chest);
		
		AnimationComponent["2H_Attack_3"].layer = 3;
		AnimationComponent["2H_Attack_3"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["2H_Attack_3"].AddMixingTransform(chest);
		
		AnimationComponent["DW_Attack_3"].layer = 3;
		AnimationComponent["DW_Attack_3"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["DW_Attack_3"].AddMixingTransform(chest);
		
		AnimationComponent["1H_Cast"].layer = 3;
		AnimationComponent["1H_Cast"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["1H_Cast"].AddMixingTransform(chest);
		
		AnimationComponent["2H_Cast"].layer = 3;
		AnimationComponent["2H_Cast"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["2H_Cast"].AddMixingTransform(chest);
		
		AnimationComponent["DW_Cast"].layer = 3;
		AnimationComponent["DW_Cast"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["DW_Cast"].AddMixingTransform(chest);
		
		AnimationComponent["1H_Obliterate"].layer = 3;
		AnimationComponent["2H_Obliterate"].layer = 3;
		AnimationComponent["DW_Obliterate"].layer = 3;
		
		AnimationComponent["Toss"].layer = 3;
		AnimationComponent["Toss"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["Toss"].AddMixingTransform(chest);
		// A speed of 2 plays the toss at double rate; the three roll clips below get the same
		// speed.
		AnimationComponent["Toss"].speed = 2.0f;
		
		AnimationComponent["1H_Roll"].layer = 3;
		AnimationComponent["2H_Roll"].layer = 3;
		AnimationComponent["DW_Roll"].layer = 3;
		AnimationComponent["1H_Roll"].speed = 2.0f;
		AnimationComponent["2H_Roll"].speed = 2.0f;
		AnimationComponent["DW_Roll"].speed = 2.0f;
		
		AnimationComponent["1H_Charge"].layer = 3;
		AnimationComponent["1H_Charge"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["1H_Charge"].AddMixingTransform(chest);
		
		AnimationComponent["2H_Charge"].layer = 3;
		AnimationComponent["2H_Charge"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["2H_Charge"].AddMixingTransform(chest);
		
		AnimationComponent["DW_Charge"].layer = 3;
		AnimationComponent["DW_Charge"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["DW_Charge"].AddMixingTransform(chest);
		
		AnimationComponent["1H_Whirlwind"].layer = 3;
		AnimationComponent["2H_Whirlwind"].layer = 3;
		AnimationComponent["DW_Whirlwind"].layer = 3;
		
		AnimationComponent["Roar_1H"].layer = 3;
		AnimationComponent["Roar_2H"].layer = 3;
		AnimationComponent["Roar_DW"].layer = 3;
		
		AnimationComponent["Backstab_1H"].layer = 3;
		AnimationComponent["Backstab_2H"].layer = 3;
		AnimationComponent["Backstab_DW"].layer = 3;
		
		AnimationComponent["Throw"].layer = 3;
		
		AnimationComponent["Flurry"].layer = 3;
		
		AnimationComponent["1H_Kneel"].layer = 4;
		AnimationComponent["1H_Kneel_To_Standing"].layer = 4;
		AnimationComponent["1H_Kneel_To_Death"].layer = 4;
		AnimationComponent["2H_Kneel"].layer = 4;
		AnimationComponent["2H_Kneel_To_Standing"].layer = 4;
		AnimationComponent["2H_Kneel_To_Death"].layer = 4;
		AnimationComponent["DW_Kneel"].layer = 4;
		AnimationComponent["DW_Kneel_To_Standing"].layer = 4;
		AnimationComponent["DW_Kneel_To_Death"].layer = 4;
	}
	
	/// <summary>
	/// Turns names into ability objects at the same index in _equippedActives. The array has four
	/// slots, so a fifth entry throws inside the try and is skipped, as is any entry whose
	/// construction or setup throws. Unknown names leave the slot null. Each created ability gets
	/// its level and is equipped.
	/// </summary>
	private void InitializeActiveAbilities(AbilityContainer[] activeAbilities)
	{
		for(int i = 0; i < activeAbilities.Length; ++i)
		{
			try
			{
				if(!string.IsNullOrEmpty(activeAbilities[i].abilityName))
				{
					switch(activeAbilities[i].abilityName)
					{
						case "Smash":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Str_MightyStrike(this);
						break;
						case "Against All Odds":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Str_AgainstAllOdds(this);
						break;
						case "Charge":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Str_Charge(this);
						break;
						case "Roar":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Str_Intimidate(this);
						break;
						case "Obliterate":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Str_Obliterate(this);
						break;
						case "Protection":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Str_PowerThrough(this);
						break;
						case "Whirlwind":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Str_Whirlwind(this);
						break;
						case "Swift Strike":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Dex_SwiftStrike(this);
						break;
						case "Backstab":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Dex_Backstab(this);
						break;
						case "Blur":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Dex_Blur(this);
						break;
						case "Evasion":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Dex_Evasion(this);
						break;
						case "Flurry":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Dex_Flurry(this);
						break;
						case "Poison Dagger":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Dex_PoisonDagger(this);
						break;
						case "Sleeping Dart":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Dex_SleepingDart(this);
						break;
						case "Fireball":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Int_Fireball(this);
						break;
						case "Acid Burn":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Int_AcidBurn(this);
						break;
						case "Heal":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Int_Heal(this);
						break;
						case "Icicles":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Int_Icicles(this);
						break;
						case "Death Vial":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Int_Poison(this);
						break;
						case "Vortex":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Int_Vortex(this);
						break;
						case "Wind Storm":
							_equippedActives[i] = new PlayerEnemyAbility_Active_Int_Windstorm(this);
						break;
						default:
							_equippedActives[i] = null;
						break;
					}
					if(_equippedActives[i] != null)
					{
						_equippedActives[i].SetLevel(activeAbilities[i].abilityLevel);
						_equippedActives[i].Equip();
						if(!(_equippedActives[i] is PlayerEnemyAbility_Active_Primary))
						{
							// Every ability that is not a primary starts with a remaining cooldown
							// of 2, so specials cannot fire until that runs down, while the
							// primary is available at once.
							_equippedActives[i].RemainingCooldown = 2.0f;
						}
					}
				}
			}
			catch(Exception)
			{
			}
		}
	}
	
	/// <summary>
	/// Same name-to-object mapping for the three passive slots. Passives get a level and are
	/// equipped, but no starting cooldown.
	/// </summary>
	private void InitializePassiveAbilities(AbilityContainer[] passiveAbilities)
	{
		for(int i = 0; i < passiveAbilities.Length; ++i)
		{
			try
			{
				if(!string.IsNullOrEmpty(passiveAbilities[i].abilityName))
				{
					switch(passiveAbilities[i].abilityName)
					{
						case "Cunning":
							_equippedPassives[i] = new PlayerEnemyAbility_Passive_Dex_Cunning(this);
						break;
						case "Death Dance":
							_equippedPassives[i] = new PlayerEnemyAbility_Passive_Dex_DeathDance(this);
						break;
						case "Open Wounds":
							_equippedPassives[i] = new PlayerEnemyAbility_Passive_Dex_OpenWounds(this);
						break;
						case "Clarity":
							_equippedPassives[i] = new PlayerEnemyAbility_Passive_Int_Clarity(this);
						break;
						case "Harmony":
							_equippedPassives[i] = new PlayerEnemyAbility_Passive_Int_Harmony(this);
						break;
						case "Recovery":
							_equippedPassives[i] = new PlayerEnemyAbility_Passive_Int_QuickRecovery(this);
						break;
						case "Bloodlust":
							_equippedPassives[i] = new PlayerEnemyAbility_Passive_Str_Bloodlust(this);
						break;
						case "No Mercy":
							_equippedPassives[i] = new PlayerEnemyAbility_Passive_Str_NoMercy(this);
						break;
						case "Riddle of Steel":
							_equippedPassives[i] = new PlayerEnemyAbility_Passive_Str_RiddleOfSteel(this);
						break;
						default:
							_equippedPassives[i] = null;
						break;
					}
					if(_equippedPassives[i] != null)
					{
						_equippedPassives[i].SetLevel(passiveAbilities[i].abilityLevel);
						_equippedPassives[i].Equip();
					}
				}
			}
			catch(Exception)
			{
			}
		}
	}
	
	/// <summary>
	/// Registers eight named states, each with begin, end and tick delegates, and makes idle the
	/// automatic state. GoToState and IsInState refer to these names.
	/// </summary>
	protected virtual void InitializeStates()
	{
		_stateMachine = new StateMachine();
		
		State[] states =
		{
			new State("idle",
			          new State.DelegateStateChange(IdleBeginState),
			          new State.DelegateStateChange(IdleEndState),
			          new State.DelegateTick(IdleTick)),
			new State("combatIdle",
			          new State.DelegateStateChange(CombatIdleBeginState),
			          new State.DelegateStateChange(CombatIdleEndState),
			          new State.DelegateTick(CombatIdleTick)),
			new State("attack",
			          new State.DelegateStateChange(AttackBeginState),
			          new State.DelegateStateChange(AttackEndState),
			          new State.DelegateTick(AttackTick)),
			new State("reposition",
			          new State.DelegateStateChange(RepositionBeginState),
			          new State.DelegateStateChange(RepositionEndState),
			          new State.DelegateTick(RepositionTick)),
			new State("seek",
			          new State.DelegateStateChange(SeekBeginState),
			          new State.DelegateStateChange(SeekEndState),
			          new State.DelegateTick(SeekTick)),
			new State("dead",
			          new State.DelegateStateChange(DeadBeginState),
			          new State.DelegateStateChange(DeadEndState),
			          new State.DelegateTick(DeadTick)),
			new State("stunned",
			          new State.DelegateStateChange(StunnedBeginState),
			          new State.DelegateStateChange(StunnedEndState),
			          new State.DelegateTick(StunnedTick)),
			new State("puppet",
			          new State.DelegateStateChange(PuppetBeginState),
			          new State.DelegateStateChange(PuppetEndState),
			          new State.DelegateTick(PuppetTick))
		};
		
		// All states are pushed in one call; the first entry, idle, is the auto state.
		_stateMachine.PushState(states);
		_stateMachine.SetAutoState(states[0]);
	}
	#endregion
	
	#region MonoBehaviour Overrides
	/// <summary>
	/// Per-frame update. The caches are invalidated before base.Tick and the state code read them,
	/// and regeneration runs even while stunned. A positive stun count returns before ability idle
	/// ticks, stat notifications, the check timer and the state machine, so none of these advance
	/// while stunned.
	/// </summary>
	public override void Tick(float deltaTime)
	{
		_updatedTargetDistance = false;
		_updatedTargetDirection = false;
		
		base.Tick(deltaTime);
		
		_currentHealth += PlayerEnemyStats.HP_Regen * deltaTime;
		// Health is capped at the stat maximum, and the boss bar receives IsItMax of current
		// health over the range 0 to max.
		_currentHealth = Mathf.Min(_currentHealth, PlayerEnemyStats.MaxHealth);
		InterfaceManager.GetInstance().HUD.SetBossHealthBarValue(FuzzyLogic.IsItMax(_currentHealth, 0.0f, (float)PlayerEnemyStats.MaxHealth));
		
		if(!_disableEnergyRegen)
		{
			_currentEnergy += PlayerEnemyStats.Energy_Regen * deltaTime;
			_currentEnergy = Mathf.Min(_currentEnergy, PlayerEnemyStats.MaxEnergy);
		}
		
		if(_stunCount > 0)
		{
			return;
		}
		
		if(_target != null && !_isDead && _equippedActives != null)
		{
			// Each equipped active except the one currently running gets IdleTick, but only while
			// a living target exists.
			for(int i = 0; i < _equippedActives.Length; ++i)
			{
				if(_equippedActives[i] != null && _equippedActives[i] != _activeAbility)
				{
					_equippedActives[i].IdleTick(deltaTime);
				}
			}
		}
		
		if(_statsChanged.Count > 0)
		{
			HandleChangedStats();
			_statsChanged.Clear();
		}
		
		// Counts down; once it reaches zero or below, it raises the check flag and restarts at
		// 0.5. At frames of about 0.0167 seconds, the flag rises roughly every 30 frames.
		if(_currentCheckStateInterval > 0.0f)
		{
			_currentCheckStateInterval -= deltaTime;
		}
		else
		{
			_checkForStateChange = true;
			_currentCheckStateInterval = _checkStateInterval;
		}
		
		_stateMachine.Tick(deltaTime);
	}
	
	/// <summary>
	/// Dual wielding is checked before two-handers here and in GetIdleAnim, whereas the kneel
	/// helpers below check two-handers first. Slowed picks the Slow_ clip for the same grip.
	/// </summary>
	private string GetMovementAnim()
	{
		if(PlayerEnemyStats.IsDualWielding)
		{
			return IsSlowed ? "Slow_DW" : "DW_Run";
		}
		else if(PlayerEnemyStats.IsUsingTwoHander)
		{
			return IsSlowed ? "Slow_2H" : "2H_Run";
		}
		return IsSlowed ? "Slow_1H" : "1H_Run";
	}
	
	private string GetIdleAnim()
	{
		if(PlayerEnemyStats.IsDualWielding)
		{
			return "DW_Idle";
		}
		else if(PlayerEnemyStats.IsUsingTwoHander)
		{
			return "2H_Idle";
		}
		return "1H_Idle";
	}
	
	private string GetAnim_AliveToKneel()
	{
		if(PlayerEnemyStats.IsUsingTwoHander)
		{
			return "2H_Kneel";
		}
		else if(PlayerEnemyStats.IsDualWielding)
		{
			return "DW_Kneel";
		}
		return "1H_Kneel";
	}
	
	private string GetAnim_KneelToStand()
	{
		if(PlayerEnemyStats.IsUsingTwoHander)
		{
			return "2H_Kneel_To_Standing";
		}
		else if(PlayerEnemyStats.IsDualWielding)
		{
			return "DW_Kneel_To_Standing";
		}
		return "1H_Kneel_To_Standing";
	}
	
	private string GetAnim_KneelToDead()
	{
		if(PlayerEnemyStats.IsUsingTwoHander)
		{
			return "2H_Kneel_To_Death";
		}
		else if(PlayerEnemyStats.IsDualWielding)
		{
			return "DW_Kneel_To_Death";
		}
		return "1H_Kneel_To_Death";
	}
	
	/// <summary>
	/// Called after a weapon change. It refreshes the idle and movement names and crossfades to
	/// whichever one matches _playIdleAnim, so the new grip shows at once.
	/// </summary>
	private void SwapAnimSet()
	{
		ANIM_MOVEMENT = GetMovementAnim();
		ANIM_IDLE = GetIdleAnim();
		
		if(!_playIdleAnim)
		{
			AnimationComponent.CrossFade(ANIM_MOVEMENT, 0.2f);
		}
		else
		{
			AnimationComponent.CrossFade(ANIM_IDLE, 0.2f);
		}
	}
	
	/// <summary>
	/// Updates ranges, steers the nav agent and picks the idle or run animation. Without a target
	/// it only restores full speed and the normal run rate.
	/// </summary>
	protected virtual void TickMovement(float deltaTime)
	{
		CalculateMovementRange();
		
		if(_target)
		{
			if(!_freezeMovement)
			{
				if(_navAgent.enabled)
				{
					// The destination is the point _desiredRange short of the target along the
					// line from this actor, so the agent stops at fighting distance rather than on
					// the target.
					_navAgent.SetDestination(_target.transform.position + -DirectionToTarget * _desiredRange);
				}
				
				if(!_navAgent.hasPath)
				{
					_navAgent.speed = 0.0f;
				}
				else
				{
					// Speed ramps with distance: IsItMax of DistanceToTarget, between desired
					// range plus stopping distance and _maxRange, is scaled to the range
					// 0..MaxMovementSpeed and then multiplied by the running ability's
					// coefficient.
					_navAgent.speed = FuzzyLogic.Defuzzify(FuzzyLogic.IsItMax(DistanceToTarget, _desiredRange + _navAgent.stoppingDistance, _maxRange), 0.0f, MaxMovementSpeed);
					
					if(_activeAbility != null)
					{
						_navAgent.speed *= _activeAbility.MovementSpeedCoeffecient;
					}
				}
			}
			
			// In range: below speed 4 the enemy idles and turns toward the target by hand; faster
			// than that, it runs, with the clip rate following speed, and lets the agent rotate.
			if(TargetIsInRange())
			{
				if(_navAgent.speed < 4.0f)
				{
					if(!AnimationComponent.IsPlaying(ANIM_IDLE))
					{
						AnimationComponent.CrossFade(ANIM_IDLE, 0.2f);
					}
					
					RotateToward(DirectionToTarget, _rotateSpeed * deltaTime);
				}
				else
				{
					if(!AnimationComponent.IsPlaying(ANIM_MOVEMENT))
					{
						AnimationComponent.CrossFade(ANIM_MOVEMENT, 0.2f);
					}
					
					AnimationComponent[ANIM_MOVEMENT].speed = FuzzyLogic.Defuzzify(FuzzyLogic.IsItMax(_navAgent.speed, 0.0f, MaxMovementSpeed), 0.0f, _defaultRunAnimSpeed);
					
					if(!_navAgent.updateRotation)
					{
						_navAgent.updateRotation = true;
					}
				}
			}
			else if(!_freezeMovement && NavAgentSpeed > 3.0f)
			{
				// Out of range and moving faster than 3: play the run clip at a rate matched to
				// speed, and hand rotation back to the agent.
				if(!AnimationComponent.IsPlaying(ANIM_MOVEMENT))
				{
					AnimationComponent.CrossFade(ANIM_MOVEMENT, 0.2f);
				}
				
				AnimationComponent[ANIM_MOVEMENT].speed = FuzzyLogic.Defuzzify(FuzzyLogic.IsItMax(_navAgent.speed, 0.0f, MaxMovementSpeed), 0.0f, _defaultRunAnimSpeed);
				
				if(!_navAgent.updateRotation)
				{
					_navAgent.updateRotation = true;
				}
			}
			else
			{
				// Out of range but slow or frozen: idle in place while turning toward the target.
				if(!AnimationComponent.IsPlaying(ANIM_IDLE))
				{
					AnimationComponent.CrossFade(ANIM_IDLE, 0.2f);
				}
				
				RotateToward(DirectionToTarget, _rotateSpeed * deltaTime);
			}
		}
		else
		{
			// No target: restore full speed and the default run rate.
			_navAgent.speed = MaxMovementSpeed;
			AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;
		}
	}
	
	/// <summary>
	/// Range sources in order of precedence: the running ability, then a pending ability that is
	/// affordable and off cooldown, otherwise the primary in slot 0, which therefore must be set
	/// whenever this runs.
	/// </summary>
	private void CalculateMovementRange()
	{
		if(_activeAbility != null)
		{
			_minRange = _activeAbility.MinRange;
			_maxRange = _activeAbility.MaxRange;
			_desiredRange = _activeAbility.DesiredRange;
		}
		else if(_pendingAbility != null && _pendingAbility.OwnerHasEnoughEnergy && _pendingAbility.IsOffCooldown)
		{
			_minRange = _pendingAbility.MinRange;
			_maxRange = _pendingAbility.MaxRange;
			_desiredRange = _pendingAbility.DesiredRange;
		}
		else
		{
			_minRange = _equippedActives[0].MinRange;
			_maxRange = _equippedActives[0].MaxRange;
			_desiredRange = _equippedActives[0].DesiredRange;
		}
	}
	
	/// <summary>
	/// Reference-counted: only the first freeze stops agent rotation, and only the release that
	/// brings the count back to zero restores it, so nested callers do not undo each other. Every
	/// true call needs a matching false call.
	/// </summary>
	public override void FreezeRotation(bool freeze)
	{
		if(freeze)
		{
			_freezeRotationStack++;
			if(_freezeRotationStack == 1)
			{
				_navAgent.updateRotation = false;
			}
		}
		else
		{
			_freezeRotationStack--;
			if(_freezeRotationStack == 0)
			{
				_navAgent.updateRotation = true;
			}
		}
	}
	
	/// <summary>
	/// Counted the same way: the first freeze zeroes and stops the agent, and the last release
	/// resumes it at MaxMovementSpeed. The agent is only touched when it exists and is enabled.
	/// </summary>
	public override void FreezeMovement(bool freeze)
	{
		if(freeze)
		{
			_freezeMovementStack++;
			if(_freezeMovementStack == 1)
			{
				if(_navAgent != null && _navAgent.enabled)
				{
					_navAgent.speed = 0.0f;
					_navAgent.Stop();
				}
			}
		}
		else
		{
			_freezeMovementStack--;
			if(_freezeMovementStack == 0)
			{
				if(_navAgent != null && _navAgent.enabled)
				{
					_navAgent.speed = MaxMovementSpeed;
					_navAgent.Resume();
				}
			}
		}
	}
	#endregion
	
	#region EquipableItemHandling
	/// <summary>
	/// Routes an equip event by item kind: equipment goes to OnEquipmentChange and gems to
	/// OnSocketChange. A null on one side still passes the type test through the other side.
	/// </summary>
	public void OnEquip(InvEquipment.OnEquipContainer onEquip)
	{
		if(onEquip.oldItem is InvEquipmentItem || onEquip.newItem is InvEquipmentItem)
		{
			OnEquipmentChange(onEquip.slot, (InvEquipmentItem)onEquip.oldItem, (InvEquipmentItem)onEquip.newItem);
		}
		else if(onEquip.oldItem is InvGem || onEquip.newItem is InvGem)
		{
			OnSocketChange(onEquip.slot, (InvGem)onEquip.oldItem, (InvGem)onEquip.newItem);
		}
	}
	
	/// <summary>
	/// Moves an item's affixes into or out of the stats. A pure removal decrements, a pure addition
	/// increments, and a swap with affixes on both sides recalculates in one step. The false flag
	/// marks item affixes; the gem path passes true.
	/// </summary>
	protected void OnEquipmentChange(ItemSlot slot, InvEquipmentItem oldItem, InvEquipmentItem newItem)
	{
		if(newItem == null)
		{
			if(oldItem.affixes != null)
			{
				PlayerEnemyStats.DecrementStats(slot, oldItem.affixes.ToArray(), false);
			}
		}
		else if(oldItem == null)
		{
			if(newItem.affixes != null)
			{
				PlayerEnemyStats.IncrementStats(slot, newItem.affixes.ToArray(), false);
			}
		}
		else if(newItem.affixes != null && oldItem.affixes != null)
		{
			PlayerEnemyStats.CalculateStatsFromItemSwap(slot, oldItem.affixes.ToArray(), newItem.affixes.ToArray(), false);
		}
		
		// Weapon slots also update held types, attack speed, the loadout buff and the animation
		// set, in that order, because the buff and the animations read the held types set here.
		if(slot == ItemSlot.MainHand || slot == ItemSlot.OffHand)
		{
			if(slot == ItemSlot.MainHand)
			{
				if(newItem == null)
				{
					// An empty main hand counts as a one-handed sword.
					PlayerEnemyStats.MainHandType = HeldItemType.ONE_HAND_SWORD;
				}
				else
				{
					PlayerEnemyStats.MainHandType = ((InvHeldEquipmentItem)newItem).heldType;
					
					// A two-hander sets the off hand's type to NONE. Replacing a two-hander with a
					// one-hander restores the off-hand type to SHIELD.
					if(((InvHeldEquipmentItem)newItem).RequiresTwoHands())
					{
						PlayerEnemyStats.OffHandType = HeldItemType.NONE;
					}
					else if(oldItem != null && ((InvHeldEquipmentItem)oldItem).RequiresTwoHands())
					{
						PlayerEnemyStats.OffHandType = HeldItemType.SHIELD;
					}
				}
			}
			else if(slot == ItemSlot.OffHand)
			{
				if(newItem == null)
				{
					// Emptied off hand: NONE behind a two-hand mace, two-hand sword or staff, and
					// SHIELD behind nothing, a one-hand sword or a wand. Other main-hand types
					// leave it unchanged.
					switch(PlayerEnemyStats.MainHandType)
					{
						case HeldItemType.TWO_HAND_MACE:
						case HeldItemType.TWO_HAND_SWORD:
						case HeldItemType.STAFF:
							PlayerEnemyStats.OffHandType = HeldItemType.NONE;
						break;
						case HeldItemType.NONE:
						case HeldItemType.ONE_HAND_SWORD:
						case HeldItemType.WAND:
							PlayerEnemyStats.OffHandType = HeldItemType.SHIELD;
						break;
					}
				}
				else
				{
					PlayerEnemyStats.OffHandType = ((InvHeldEquipmentItem)newItem).heldType;
				}
			}
			
			// newItem may be null here; SetAttackSpeed then uses a speed of 1 for that hand.
			SetAttackSpeed((InvHeldEquipmentItem)newItem, slot);
			
			ApplyBuffForWeaponLoadout();
			SwapAnimSet();
		}
		
		// A displayed attachment replaces the slot's render. Items without one, and emptied slots,
		// go to HideItem, which puts default gear back on armor slots.
		if(newItem != null)
		{
			newItem.equipped = true;
			if(newItem.displayAttachment)
			{
				ShowItem(newItem, slot);
			}
			else
			{
				HideItem(slot);
			}
		}
		else
		{
			HideItem(slot);
		}
		
		if(oldItem != null)
		{
			oldItem.equipped = false;
		}
	}
	
	/// <summary>
	/// Gem counterpart of the stat update, using the socket flag true: removal decrements, addition
	/// increments, a swap recalculates.
	/// </summary>
	private void OnSocketChange(ItemSlot slot, InvGem oldGem, InvGem newGem)
	{
		if(newGem == null)
		{
			PlayerEnemyStats.DecrementStats(slot, oldGem.affixes.ToArray(), true);
		}
		else if(oldGem == null)
		{
			PlayerEnemyStats.IncrementStats(slot, newGem.affixes.ToArray(), true);
		}
		else
		{
			PlayerEnemyStats.CalculateStatsFromItemSwap(slot, oldGem.affixes.ToArray(), newGem.affixes.ToArray(), true);
		}
	}
	
	#region Gear Handling
	/// <summary>
	/// Destroys the slot's existing render, then builds the new one. Held items become weapon
	/// objects parented to a hand; everything else is skinned onto this body by ShowArmor.
	/// </summary>
	public void ShowItem(InvEquipmentItem item, ItemSlot slot)
	{
		if(item == null || slot == ItemSlot.None)
		{
			return;
		}
		
		GameObject existingRender = GetRenderFromSlot(slot);
		if(existingRender != null)
		{
			Destroy(existingRender);
		}
		
		if(item is InvHeldEquipmentItem)
		{
			ShowWeapon(item.attachment, slot, ((InvHeldEquipmentItem)item).heldType);
		}
		else
		{
			ShowArmor(item.attachment, slot);
		}
	}
	
	/// <summary>
	/// Clears the slot's render, then passes a null attachment to ShowArmor. This restores default
	/// gear on the five armor slots and leaves other slots empty.
	/// </summary>
	public void HideItem(ItemSlot slot)
	{
		if(slot == ItemSlot.None)
		{
			return;
		}
		
		GameObject existingRender = GetRenderFromSlot(slot);
		if(existingRender != null)
		{
			Destroy(existingRender);
		}
		ShowArmor(null, slot);
	}
	
	/// <summary>
	/// The attachment prefab is instantiated only long enough to hand its skinned mesh to
	/// SoldaTia.ProcessBonedObject, along with this game object and the light-probe anchor. The
	/// returned object becomes the slot's render, and the temporary copy is destroyed.
	/// </summary>
	private void ShowArmor(UnityEngine.Object attachment, ItemSlot slot)
	{
		if(attachment == null)
		{
			switch(slot)
			{
				case ItemSlot.Helm:
				case ItemSlot.Chest:
				case ItemSlot.Gloves:
				case ItemSlot.Legs:
				case ItemSlot.Boots:
					attachment = (GameObject)LootManager.defaultGearRef.GetAttachment(slot);
				break;
				default:
				break;
			}
		}
		
		GameObject go;
		
		if(attachment)
		{
			go = (GameObject)Instantiate(attachment);
			SkinnedMeshRenderer skinnedMesh = go.GetComponentInChildren<SkinnedMeshRenderer>();
			
			SetRenderFromSlot(slot, SoldaTia.ProcessBonedObject(skinnedMesh, gameObject, true, lightprobeAnchor));
			Destroy(go);
		}
		else
		{
			SetRenderFromSlot(slot, null);
		}
	}
	
	/// <summary>
	/// Creates the weapon, puts it on this actor's layer, sets up its light probes and stores it as
	/// the slot's render. It is then parented to the main-hand or off-hand bone using the position
	/// and rotation constants for its grip. A missing attachment only logs an error and returns.
	/// </summary>
	private void ShowWeapon(UnityEngine.Object attachment, ItemSlot slot, HeldItemType heldType)
	{
		if(attachment == null)
		{
			Debug.LogError("Weapon in slot " + slot + " has no attachment!  Weapon Type: " + heldType);
			return;
		}
		
		GameObject weaponObject = (GameObject)Instantiate(attachment);
		SoldaTia.SetLayerRecursively(weaponObject, gameObject.layer);
		MeshRenderer renderer = weaponObject.GetComponentInChildren<MeshRenderer>();
		renderer.lightProbeAnchor = lightprobeAnchor;
		renderer.useLightProbes = true;
		
		SetRenderFromSlot(slot, weaponObject);
		if(slot == ItemSlot.MainHand)
		{
			switch(heldType)
			{
				case HeldItemType.ONE_HAND_SWORD:
				case HeldItemType.SHIELD:
				case HeldItemType.WAND:
					weaponObject.transform.parent = mainHand;
					weaponObject.transform.localPosition = Constants.ONE_HANDED_RIGHT_HELD_POS;
					weaponObject.transform.localRotation = Quaternion.Euler(Constants.ONE_HANDED_RIGHT_HELD_ROT);
				break;
				case HeldItemType.TWO_HAND_MACE:
				case HeldItemType.TWO_HAND_SWORD:
				case HeldItemType.STAFF:
					weaponObject.transform.parent = mainHand;
					weaponObject.transform.localPosition = Constants.TWO_HANDED_RIGHT_HELD_POS;
					weaponObject.transform.localRotation = Quaternion.Euler(Constants.TWO_HANDED_RIGHT_HELD_ROT);
				break;
			}
		}
		else
		{
			switch(heldType)
			{
				case HeldItemType.ONE_HAND_SWORD:
				case HeldItemType.WAND:
					weaponObject.transform.parent = offHand;
					weaponObject.transform.localPosition = Constants.ONE_HANDED_LEFT_HELD_POS;
					weaponObject.transform.localRotation = Quaternion.Euler(Constants.ONE_HANDED_LEFT_HELD_ROT);
				break;
				case HeldItemType.SHIELD:
					weaponObject.transform.parent = offHand;
					weaponObject.transform.localPosition = Constants.SHIELD_HELD_POS;
					weaponObject.transform.localRotation = Quaternion.Euler(Constants.SHIELD_HELD_ROT);
				break;
				case HeldItemType.TWO_HAND_MACE:
				case HeldItemType.TWO_HAND_SWORD:
				case HeldItemType.STAFF:
					weaponObject.transform.parent = offHand;
					weaponObject.transform.localPosition = Constants.TWO_HANDED_LEFT_HELD_POS;
					weaponObject.transform.localRotation = Quaternion.Euler(Constants.TWO_HANDED_LEFT_HELD_ROT);
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns null when the slot has no entry or renders were never set up.
	/// </summary>
	private GameObject GetRenderFromSlot(ItemSlot slot)
	{
		GameObject render = null;
		
		if(_equippedRenders != null)
		{
			_equippedRenders.TryGetValue(slot, out render);
		}
		
		return render;
	}
	
	/// <summary>
	/// Destroys the slot's previous render before storing the new one, so each slot owns at most
	/// one live object. This requires _equippedRenders to exist.
	/// </summary>
	private void SetRenderFromSlot(ItemSlot slot, GameObject item)
	{
		if(_equippedRenders.ContainsKey(slot))
		{
			GameObject existingItem = _equippedRenders[slot];
			if(existingItem != null)
			{
				Destroy(existingItem);
				existingItem = null;
			}
			
			_equippedRenders[slot] = item;
		}
		else
		{
			_equippedRenders.Add(slot, item);
		}
	}
	
	/// <summary>
	/// Empty hands use attack speed 1. A shield in the off hand also uses 1 rather than its own
	/// value.
	/// </summary>
	private void SetAttackSpeed(InvHeldEquipmentItem item, ItemSlot slot)
	{
		if(slot == ItemSlot.MainHand)
		{
			if(item == null)
			{
				PlayerEnemyStats.SetMainHandAttackSpeed(1.0f);
			}
			else
			{
				PlayerEnemyStats.SetMainHandAttackSpeed(item.attackSpeed);
			}
		}
		else if(slot == ItemSlot.OffHand)
		{
			if(item == null || item.heldType == HeldItemType.SHIELD)
			{
				PlayerEnemyStats.SetOffHandAttackSpeed(1.0f);
			}
			else
			{
				PlayerEnemyStats.SetOffHandAttackSpeed(item.attackSpeed);
			}
		}
	}
	
	/// <summary>
	/// Grants one buff per weapon pairing under the id weaponLoadout_1. Staff, two-hand mace and
	/// two-hand sword count on the main hand alone; wand and one-hand sword depend on the off hand.
	/// Pairings not listed add nothing.
	/// </summary>
	public void ApplyBuffForWeaponLoadout()
	{
		StatusEffectManager.GetInstance().RemoveBuff(this, "weaponLoadout_2");
		
		string statID = "weaponLoadout_1";
		
		switch(PlayerEnemyStats.MainHandType)
		{
			case HeldItemType.STAFF:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, LootManager.AffixType.Magic_Damage, 10, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout0"), "+10%")));
			break;
			case HeldItemType.TWO_HAND_MACE:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, LootManager.AffixType.CritDamage, 50, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout1"), "+50%")));
			break;
			case HeldItemType.TWO_HAND_SWORD:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, LootManager.AffixType.Physical_Damage, 10, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout2"), "+10%")));
			break;
			case HeldItemType.WAND:
				switch(PlayerEnemyStats.OffHandType)
				{
					case HeldItemType.WAND:
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, LootManager.AffixType.Magic_Attack_Speed, 15, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout3"), "+15%")));
						break;
					case HeldItemType.ONE_HAND_SWORD:
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, LootManager.AffixType.Physical_Damage, 5, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout4"), "+5%")));
						// Wand plus sword, in either order, also adds weaponLoadout_2. That buff
						// is removed at the top of every call, so it never outlives the pairing.
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("weaponLoadout_2", this, LootManager.AffixType.Magic_Damage, 5, false));
					break;
					case HeldItemType.SHIELD:
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, LootManager.AffixType.Increased_Dmg_Reduction_Vs_Magic, 10, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout5"), "+10%")));
						break;
				}
			break;
			case HeldItemType.ONE_HAND_SWORD:
				switch(PlayerEnemyStats.OffHandType)
				{
					case HeldItemType.WAND:
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, LootManager.AffixType.Physical_Damage, 5, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout4"), "+5%")));
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("weaponLoadout_2", this, LootManager.AffixType.Magic_Damage, 5, false));
					break;
					case HeldItemType.ONE_HAND_SWORD:
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, LootManager.AffixType.Physical_Attack_Speed, 15, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout7"), "+15%")));
					break;
					case HeldItemType.SHIELD:
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, LootManager.AffixType.Increased_Dmg_Reduction_Vs_Physical, 10, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout8"), "+10%")));
					break;
				}
			break;
		}
	}
	
	/// <summary>
	/// Tiers 0 to 6 each grant one bonus under armorSet_Bonus1. Tier 7 grants four bonuses of 10
	/// each, to strength, dexterity, intelligence and vitality, under ids 1 to 4. Any other tier,
	/// including -1, grants nothing.
	/// </summary>
	public void ApplyBuffForArmorSet(int setTier)
	{
		switch(setTier)
		{
			case 0:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Gold("armorSet_Bonus1", this, 20.0f, false, toolTipOverride: "% " + Localization.instance.Get("affix90")));
				break;
			case 1:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Energy_Regen("armorSet_Bonus1", this, 2.0f, toolTipOverride: " " + Localization.instance.Get("affix56")));
				break;
			case 2:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus1", this, LootManager.AffixType.Movement_Speed, 15.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix127")));
				break;
			case 3:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Boss_Dmg("armorSet_Bonus1", this, 5.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix57")));
				break;
			case 4:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus1", this, LootManager.AffixType.Strength, 15.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix0")));
				break;
			case 5:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus1", this, LootManager.AffixType.Intelligence, 15.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix2")));
				break;
			case 6:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus1", this, LootManager.AffixType.Dexterity, 15.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix1")));
				break;
			case 7:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus1", this, LootManager.AffixType.Strength, 10.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix0")));
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus2", this, LootManager.AffixType.Dexterity, 10.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix1")));
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus3", this, LootManager.AffixType.Intelligence, 10.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix2")));
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus4", this, LootManager.AffixType.Vitality, 10.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix3")));
				break;
		}
	}
	#endregion
	
	/// <summary>
	/// Equips through the same OnEquip path a live equip uses, then feeds every socketed gem into
	/// the same slot so that gem affixes are counted too. Null items are ignored.
	/// </summary>
	private void EquipItem(InvEquipmentItem item, ItemSlot slot)
	{
		if(item != null)
		{
			InvEquipment.OnEquipContainer data = new InvEquipment.OnEquipContainer{newItem = item, slot = slot};
			OnEquip(data);
			
			if(item.sockets != null && item.sockets.Length > 0)
			{
				for(int i = 0; i < item.sockets.Length; ++i)
				{
					if(item.sockets[i] != null && item.sockets[i].socketedGem != null)
					{
						data = new InvEquipment.OnEquipContainer{newItem = item.sockets[i].socketedGem, slot = slot};
						OnEquip(data);
					}
				}
			}
		}
	}
	#endregion
	
	#region Combat Functions
	/// <summary>
	/// Only the upper bound is tested; _minRange is not used here.
	/// </summary>
	public bool TargetIsInRange()
	{
		if(!_target)
		{
			return false;
		}
		
		return DistanceToTarget <= _maxRange;
	}
	
	/// <summary>
	/// Rolls dodge first, then block, each from a percentage stat divided by 100; a dodge chance of
	/// 12.5 is a 0.125 roll. On success it raises the matching event, passing the assailant only if
	/// it is the player, optionally shows mitigation text with a sound at the player, and returns
	/// false.
	/// </summary>
	public override bool WillTakeDamage(CombatActor assailant, bool canDodge = true, bool canBlock = true)
	{
		if(canDodge && SoldaTia.RollForSuccess(_stats.DodgeChance / 100.0f))
		{
			if(assailant is PlayerActor)
			{
				OnAttackDodged((PlayerActor)assailant);
			}
			else
			{
				OnAttackDodged(null);
			}
			
			if(Constants.showEnemyMitigationText)
			{
				InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.MITIGATION, this, Localization.instance.Get("combatText18"), false);
				AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_swipe_02"), 1.0f, UnityEngine.Random.Range(0.85f, 1.15f));
			}
			return false;
		}
		
		if(canBlock && SoldaTia.RollForSuccess(_stats.BlockChance / 100.0f))
		{
			if(assailant is PlayerActor)
			{
				OnAttackBlocked((PlayerActor)assailant);
			}
			else
			{
				OnAttackBlocked(null);
			}
			
			if(Constants.showEnemyMitigationText)
			{
				InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.MITIGATION, this, Localization.instance.Get("combatText20"), false);
				AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bluntHitSound_02"), 1.0f, UnityEngine.Random.Range(0.85f, 1.15f));
			}
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Order of steps: hit reaction, sleep bonus, PvP scaling, armor, typed reduction,
	/// received-damage listeners, then a floor of 1 before health drops. Returns the damage
	/// applied, or 0 when already dead.
	/// </summary>
	public override int TakeDamage(CombatActor assailant, int rawDamage, BaseAbility.DmgType damageType, bool wasCrit, bool wasReflected = false, float armorPen = 0.0f)
	{
		if(_isDead)
		{
			return 0;
		}
		
		// The hit reaction plays only for direct hits while nearly stationary. If it is already
		// playing, it restarts at time 0 instead of crossfading again.
		if(!wasReflected && NavAgentSpeed < 3.0f)
		{
			if(AnimationComponent.IsPlaying(ANIM_HIT_REACTION))
			{
				AnimationComponent[ANIM_HIT_REACTION].time = 0.0f;
			}
			else
			{
				AnimationComponent.CrossFade(ANIM_HIT_REACTION, 0.2f);
			}
		}
		
		// A sleeping enemy wakes on any hit and takes 50% bonus damage plus 0.02% per attacker
		// dexterity point. For example, 100 dexterity gives 0.52, turning 100 raw damage into 152.
		if(StatusEffectManager.GetInstance().ActorHasDebuff(this, Debuff.DebuffType.SLEEP))
		{
			StatusEffectManager.GetInstance().RemoveDebuff(this, Debuff.DebuffType.SLEEP);
			float bonusDamageCoefficient;
			if(assailant != null)
			{
				bonusDamageCoefficient = 0.5f + (assailant.Stats.Dexterity * 0.02f) / 100.0f;
			}
			else
			{
				bonusDamageCoefficient = 0.5f;
			}
			
			rawDamage += Mathf.RoundToInt(rawDamage * bonusDamageCoefficient);
		}
		
		int dmg = rawDamage;
		
		if(Constants.IsPvPArenaMap())
		{
			dmg = Mathf.RoundToInt(dmg * Constants.PVP_DAMAGE_COEFFICIENT);
		}
		
		// Armor applies unless the damage is unmitigatable or penetration is total. Penetration
		// first removes its share of armor, so 200 armor at 0.25 leaves 150. The stat's mitigation
		// fraction, clamped to 0..1, is then taken off through FuzzyLogic.NOT.
		if(damageType != BaseAbility.DmgType.UNMITIGATABLE && armorPen < 1.0f)
		{
			int armorAfterPen = _stats.Armor;
			if(armorPen > 0.0f)
			{
				armorAfterPen -= Mathf.RoundToInt(armorAfterPen * armorPen);
			}
			
			float mitigatedFromArmor = Mathf.Clamp(_stats.CalculateMitigationFromArmor(armorAfterPen), 0.0f, 1.0f);
			dmg = Mathf.RoundToInt(dmg * FuzzyLogic.NOT(mitigatedFromArmor));
		}
		
		// Physical and magical damage then lose their percentage reduction stat; other damage
		// types skip this step.
		if(damageType == BaseAbility.DmgType.PHYSICAL)
		{
			dmg = Mathf.RoundToInt(dmg * FuzzyLogic.NOT(PlayerEnemyStats.Physical_Dmg_Reduction / 100.0f));
		}
		else if(damageType == BaseAbility.DmgType.MAGICAL)
		{
			dmg = Mathf.RoundToInt(dmg * FuzzyLogic.NOT(PlayerEnemyStats.Magic_Dmg_Reduction / 100.0f));
		}
		
		// Listeners may change dmg through the ref before it is floored and applied.
		OnDamageReceived(ref dmg, wasCrit);
		
		// Any hit that gets this far deals at least 1.
		dmg = Mathf.Max(dmg, 1);
		
		if(!wasReflected && Constants.showEnemyMitigationText && dmg <= 0)
		{
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.MITIGATION, this, Localization.instance.Get("combatText21"), false);
			return 0;
		}
		
		_currentHealth -= dmg;
		_currentHealth = Mathf.Max(_currentHealth, 0.0f);
		
		if(Constants.showEnemyDamageText)
		{
			if(!Constants.useCumulativeText)
			{
				InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.DAMAGE, this, (uint)dmg, wasCrit, wasCrit ? "-" + Localization.instance.Get("criticalLabel") + "-\n-" : "-");
			}
			else
			{
				InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.DAMAGE, this, (uint)dmg, wasCrit, "-");
			}
		}
		
		if(SoldaTia.RollForSuccess(0.25f) && _hitReactionSounds != null && _hitReactionSounds.Length > 0)
		{
			AudioManager.GetInstance().PlaySound(transform, (AudioClip)ResourceManager.GetResource(_hitReactionSounds[UnityEngine.Random.Range(0, _hitReactionSounds.Length)]));
		}
		
		// Zero health enters the dead state; a player hit while no target is set starts combat.
		if(_currentHealth <= 0.0f)
		{
			GoToState("dead");
		}
		else if(_target == null && assailant != null && assailant is PlayerActor)
		{
			GoToState("CombatIdle");
		}
		
		return dmg;
	}
	
	/// <summary>
	/// Dead enemies ignore healing. Listeners may adjust the amount by ref before the base class
	/// applies it, and the shown text uses the adjusted value.
	/// </summary>
	public override void ReceiveHealing(CombatActor healer, int healing, bool wasCrit)
	{
		if(_isDead)
		{
			return;
		}
			
		OnHealingReceived(ref healing, wasCrit);
		
		base.ReceiveHealing(healer, healing, wasCrit);
		
		if(Constants.showEnemyHealingText)
		{
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.HEAL, this, (uint)healing, false);
		}
	}
	
	/// <summary>
	/// Stun-immune enemies only show a notification. Otherwise the base count rises, and a living
	/// enemy not already stunned enters the stunned state.
	/// </summary>
	public override void AddStun(bool playStunAnim = true)
	{
		if(!_immuneToStun)
		{
			base.AddStun(playStunAnim);
			
			if(!_isDead && !IsInState("Stunned"))
			{
				GoToState("Stunned");
			}
		}
		else if(Constants.showNotificationsText)
		{
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, this, Localization.instance.Get("combatText22"), false);
		}
	}
	
	/// <summary>
	/// Only decrements a positive count. When the count reaches zero, the enemy goes to dead or
	/// back to combat; Tick skips the state machine while the count is positive, so this is where
	/// stun ends.
	/// </summary>
	public override void RemoveStun()
	{
		if(_stunCount > 0)
		{
			base.RemoveStun();
			if(_stunCount < 1)
			{
				if(IsDead())
				{
					GoToState("dead");
				}
				else
				{
					GoToState("CombatIdle");
				}
			}
		}
	}
	#endregion
	
	#region Proc Triggers
	/// <summary>
	/// Outgoing hit: inflicted-damage listeners may alter dmg, then the target's TakeDamage applies
	/// it with this enemy's armor penetration as a fraction. dmg is overwritten with the damage
	/// actually dealt before on-hit effects run. The next overload does the same without an ability
	/// object.
	/// </summary>
	public void OnDamageInflicted(CombatActor actorHit, PlayerEnemyAbility_Active abilityUsed, ref int dmg, bool wasCrit, float procRateCoefficient = 1.0f)
	{
		if(onDamageInflictedEvent != null)
		{
			onDamageInflictedEvent(actorHit, abilityUsed, ref dmg, wasCrit);
		}
		
		dmg = actorHit.TakeDamage(this, dmg, abilityUsed.DamageType, wasCrit, false, PlayerEnemyStats.ArmorPenetration / 100.0f);
		OnDamageInflicted_Misc(actorHit, abilityUsed, dmg, wasCrit, procRateCoefficient);
	}
	
	public void OnDamageInflicted(CombatActor actorHit, BaseAbility.DmgType damageType, ref int dmg, bool wasCrit, float procRateCoefficient = 1.0f)
	{
		if(onDamageInflictedEvent != null)
		{
			onDamageInflictedEvent(actorHit, null, ref dmg, wasCrit);
		}
		
		dmg = actorHit.TakeDamage(this, dmg, damageType, wasCrit, false, PlayerEnemyStats.ArmorPenetration / 100.0f);
		OnDamageInflicted_Misc(actorHit, null, dmg, wasCrit, procRateCoefficient);
	}
	
	/// <summary>
	/// Damage over time uses its own listener event and a proc coefficient of 0, so stun and slow
	/// rolls have zero chance on ticks, while energy on hit and life steal still apply.
	/// </summary>
	public void OnDoTDamageInflicted(CombatActor actorHit, BaseAbility.DmgType damageType, ref int dmg, bool wasCrit)
	{
		if(onDotDamageInflicitedEvent != null)
		{
			onDotDamageInflicitedEvent(actorHit, ref dmg, wasCrit);
		}
		
		dmg = actorHit.TakeDamage(this, dmg, damageType, wasCrit, false, PlayerEnemyStats.ArmorPenetration / 100.0f);
		OnDamageInflicted_Misc(actorHit, null, dmg, wasCrit, 0.0f);
	}
	
	/// <summary>
	/// Only hits from the slot-0 primary charge the potion: by 1 over attack speed, or half that
	/// when dual wielding unless the primary is Fireball. Attack speed 1.25 gives 0.8, or 0.4 when
	/// dual wielding. Weapon procs, energy, life steal and a kill check follow.
	/// </summary>
	private void OnDamageInflicted_Misc(CombatActor actorHit, PlayerEnemyAbility_Active abilityUsed, int dmg, bool wasCrit, float procRateCoefficient)
	{
		if(abilityUsed == _equippedActives[0])
		{
			if(PlayerEnemyStats.IsDualWielding)
			{
				if(abilityUsed is PlayerEnemyAbility_Active_Int_Fireball)
				{
					ChargePotion(1.0f / _stats.AttackSpeed);
				}
				else
				{
					ChargePotion(0.5f / _stats.AttackSpeed);
				}
			}
			else
			{
				ChargePotion(1.0f / _stats.AttackSpeed);
			}
		}
		
		ApplyWeaponStun(actorHit, procRateCoefficient);
		ApplyWeaponSlow(actorHit, procRateCoefficient);
		ApplyEnergyOnHit();
		ApplyLifeSteal(actorHit, dmg);
		
		if(actorHit != null && actorHit.IsDead())
		{
			if(actorHit is PlayerActor)
			{
				OnEnemyKilled((PlayerActor)actorHit);
			}
			else
			{
				OnEnemyKilled(null);
			}
		}
	}
	
	/// <summary>
	/// Stun chance is a percentage scaled by the proc coefficient; a chance of 10 at coefficient
	/// 0.5 becomes a 0.05 roll. Slow below works the same way.
	/// </summary>
	private void ApplyWeaponStun(CombatActor actor, float procRateCoefficient)
	{
		if(SoldaTia.RollForSuccess((PlayerEnemyStats.StunChance * procRateCoefficient) / 100.0f))
		{
			StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.STUN);
		}
	}
	
	private void ApplyWeaponSlow(CombatActor actor, float procRateCoefficient)
	{
		if(SoldaTia.RollForSuccess((PlayerEnemyStats.SlowChance * procRateCoefficient) / 100.0f))
		{
			StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.SLOW);
		}
	}
	
	/// <summary>
	/// Heals a percentage of the damage dealt, counting at most the target's max health. For
	/// example, 10 life steal on a 250 hit heals 25; a result that rounds to 0 heals nothing.
	/// </summary>
	private void ApplyLifeSteal(CombatActor actorHit, int dmg)
	{
		float lifeSteal = PlayerEnemyStats.LifeSteal;
		if(lifeSteal > 0.0f)
		{
			int dmgForCalc = dmg;
			if(actorHit != null)
			{
				dmgForCalc = Mathf.Min(dmg, actorHit.Stats.MaxHealth);
			}
			
			int healAmount = Mathf.RoundToInt(dmgForCalc * (lifeSteal / 100.0f));
			if(healAmount > 0)
			{
				ReceiveHealing(this, healAmount, false);
			}
		}
	}
	
	/// <summary>
	/// Energy on hit is rounded to a whole number first, so a stat below 0.5 grants nothing.
	/// </summary>
	private void ApplyEnergyOnHit()
	{
		int energyPerHit = Mathf.RoundToInt(PlayerEnemyStats.Energy_On_Hit);
		if(energyPerHit > 0)
		{
			AddEnergy(energyPerHit);
		}
	}
	
	public void OnDamageReceived(ref int dmg, bool wasCrit)
	{
		if(onDamageReceivedEvent != null)
		{
			onDamageReceivedEvent(ref dmg, wasCrit);
		}
	}
	
	public void OnDoTDamageReceived(ref int dmg, bool wasCrit)
	{
		if(onDotDamageReceivedEvent != null)
		{
			onDotDamageReceivedEvent(ref dmg, wasCrit);
		}
	}
	
	public void OnHealingReceived(ref int healing, bool wasCrit)
	{
		if(onHealingReceivedEvent != null)
		{
			onHealingReceivedEvent(ref healing, wasCrit);
		}
	}
	
	/// <summary>
	/// Ignored while CannotBeHit is set. Otherwise the base knockback runs and, when requested, the
	/// enemy turns to face back along the push direction.
	/// </summary>
	public override void Knockback(Vector3 direction, float distance, float duration, DelegateBank.Void_CombatActor onFinish, bool stunDuringMovement = true, bool adjustRotation = true)
	{
		if(!CannotBeHit)
		{
			base.Knockback(direction, distance, duration, onFinish, stunDuringMovement);
			if(adjustRotation)
			{
				SetRotation(Quaternion.LookRotation(-direction), false);
			}
		}
	}
	
	public void OnAttackDodged(PlayerActor assailant)
	{
		if(onAttackDodgedEvent != null)
		{
			onAttackDodgedEvent(assailant);
		}
	}
	
	public void OnAttackBlocked(PlayerActor assailant)
	{
		if(onAttackBlockedEvent != null)
		{
			onAttackBlockedEvent(assailant);
		}
	}
	
	public void OnEnemyKilled(PlayerActor enemy)
	{
		if(onEnemyKilledEvent != null)
		{
			onEnemyKilledEvent(enemy);
		}
	}
	#endregion
	
	#region Misc
	/// <summary>
	/// Queues a changed stat at most once between Ticks; Tick sends the batch.
	/// </summary>
	public void OnStatChanged(AffixType stat)
	{
		if(!_statsChanged.Contains(stat))
		{
			_statsChanged.Add(stat);
		}
	}
	
	/// <summary>
	/// Listeners receive an array copy of the queue; Tick clears the queue right after this call.
	/// </summary>
	public void HandleChangedStats()
	{
		if(onStatsChangedEvent != null)
		{
			AffixType[] changedStats = _statsChanged.ToArray();
			onStatsChangedEvent(changedStats);
		}
	}
	
	/// <summary>
	/// Energy is stored as a float; callers see only the whole part.
	/// </summary>
	public int GetCurrentEnergy()
	{
		return Mathf.FloorToInt(_currentEnergy);
	}
	
	public void AddEnergy(float amount)
	{
		_currentEnergy += amount;
		_currentEnergy = Mathf.Min(_currentEnergy, PlayerEnemyStats.MaxEnergy);
	}
	
	/// <summary>
	/// Spends energy only when the full amount is available and reports whether it did; there is no
	/// partial spend.
	/// </summary>
	public bool ConsumeEnergy(int amount)
	{
		if(_currentEnergy >= amount)
		{
			_currentEnergy = Mathf.Max(_currentEnergy - amount, 0);
			return true;
		}
		return false;
	}
	
	public bool ConsumeEnergy(float amount)
	{
		if(_currentEnergy >= amount)
		{
			_currentEnergy = Mathf.Max(_currentEnergy - amount, 0.0f);
			return true;
		}
		return false;
	}
	
	public void DisableEnergyRegen(bool tf)
	{
		_disableEnergyRegen = tf;
	}
	#endregion
	
	#region Stat Buff/Debuff Handling
	/// <summary>
	/// Mirrors six buff types onto the boss HUD as icons with their duration; other buff types show
	/// nothing.
	/// </summary>
	public override void OnBuffAdded(Buff added)
	{
		if(added != null)
		{
			string iconName = null;
			switch(added.TypeOfBuff)
			{
				case Buff.BuffType.ARMOR:
					iconName = "Armor_Buff";
				break;
				case Buff.BuffType.CRIT:
					iconName = "CriticalHit_Buff";
				break;
				case Buff.BuffType.DODGE:
					iconName = "Dodge_Buff";
				break;
				case Buff.BuffType.ENERGY_REDUCTION:
					iconName = "EnergyReduction_Buff";
				break;
				case Buff.BuffType.HEAL_OVER_TIME:
					iconName = "HoT_Buff";
				break;
				case Buff.BuffType.SPRINT:
					iconName = "Sprint_Buff";
				break;
			}
			
			if(iconName != null)
			{
				InterfaceManager.GetInstance().HUD.AddBossBuffIcon(added.TypeOfBuff, iconName, added.Duration, added.LastsUntilCancelled);
			}
		}
	}
	
	/// <summary>
	/// Icons are removed only for buffs that last until cancelled; timed buffs are not removed
	/// here.
	/// </summary>
	public override void OnBuffRemoved(Buff removed)
	{
		if(removed != null && removed.LastsUntilCancelled)
		{
			string iconName = null;
			switch(removed.TypeOfBuff)
			{
				case Buff.BuffType.ARMOR:
					iconName = "Armor_Buff";
				break;
				case Buff.BuffType.CRIT:
					iconName = "CriticalHit_Buff";
				break;
				case Buff.BuffType.DODGE:
					iconName = "Dodge_Buff";
				break;
				case Buff.BuffType.ENERGY_REDUCTION:
					iconName = "EnergyReduction_Buff";
				break;
				case Buff.BuffType.HEAL_OVER_TIME:
					iconName = "HoT_Buff";
				break;
				case Buff.BuffType.SPRINT:
					iconName = "Sprint_Buff";
				break;
			}
			
			InterfaceManager.GetInstance().HUD.RemoveBossBuffIcon(removed.TypeOfBuff, iconName);
		}
	}
	
	/// <summary>
	/// Each stun adds a stacking stun_dr buff of Reduced_Duration_Of_Mvmt_Impairs, 25 per stack, up
	/// to 4 stacks, duration 12; the add is skipped once all 4 stacks are present. Six debuff types
	/// then get HUD icons.
	/// </summary>
	public override void OnDebuffAdded(Debuff added)
	{
		if(added != null)
		{
			if(added.TypeOfDebuff == Debuff.DebuffType.STUN)
			{
				bool shouldAddBuff = true;
				
				Buff_Stat_Stacking stunDR = StatusEffectManager.GetInstance().GetBuffOnActor(this, "stun_dr") as Buff_Stat_Stacking;
				if(stunDR != null && stunDR.NumStacks == stunDR.MaxStacks)
				{
					shouldAddBuff = false;
				}
				
				if(shouldAddBuff)
				{
					StatusEffectManager.GetInstance().AddBuff(new Buff_Stat_Stacking("stun_dr", this, 12.0f, LootManager.AffixType.Reduced_Duration_Of_Mvmt_Impairs, 25.0f, 4));
				}
			}
			
			string iconName = null;
			switch(added.TypeOfDebuff)
			{
				case Debuff.DebuffType.ARMOR:
					iconName = "Armor_Debuff";
				break;
				case Debuff.DebuffType.POISON:
					iconName = "Poison_Debuff";
				break;
				case Debuff.DebuffType.BLEED:
					iconName = "Bleeding_Debuff";
				break;
				case Debuff.DebuffType.SLEEP:
					iconName = "Sleep_Debuff";
				break;
				case Debuff.DebuffType.STUN:
					iconName = "Stun_Debuff";
				break;
				case Debuff.DebuffType.SLOW:
					iconName = "Snare_Debuff";
				break;
			}
			
			if(iconName != null)
			{
				InterfaceManager.GetInstance().HUD.AddBossDebuffIcon(added.TypeOfDebuff, iconName, added.Duration, added.LastsUntilCancelled);
			}
		}
	}
	
	/// <summary>
	/// Removes icons for debuffs that last until cancelled, and always for sleep, since a hit in
	/// TakeDamage can end sleep early.
	/// </summary>
	public override void OnDebuffRemoved(Debuff removed)
	{
		if(removed != null)
		{
			if(removed.LastsUntilCancelled || removed.TypeOfDebuff == Debuff.DebuffType.SLEEP)
			{
				string iconName = null;
				switch(removed.TypeOfDebuff)
				{
					case Debuff.DebuffType.ARMOR:
						iconName = "Armor_Buff";
					break;
					case Debuff.DebuffType.POISON:
						iconName = "Poison_Debuff";
					break;
					case Debuff.DebuffType.BLEED:
						iconName = "Bleeding_Debuff";
					break;
					case Debuff.DebuffType.SLEEP:
						iconName = "Sleep_Debuff";
					break;
					case Debuff.DebuffType.STUN:
						iconName = "Stun_Debuff";
					break;
					case Debuff.DebuffType.SLOW:
						iconName = "Snare_Debuff";
					break;
				}
				
				InterfaceManager.GetInstance().HUD.RemoveBossDebuffIcon(removed.TypeOfDebuff, iconName);
			}
		}
	}
	#endregion
	
	#region Potion Crap
	public void ActivatePotion()
	{
	}
	
	public void ChargePotionToFull()
	{
	}
	
	public void ChargePotion(float chargeMultiplier)
	{
	}
	#endregion
	
	/// <summary>
	/// Weighs slots 1 to 3 by each ability's ShouldBeUsed score, with slot 1 at values[0], and maps
	/// the winner back by adding 1. Empty slots keep weight 0. Returns null when ChooseState
	/// reports -1.
	/// </summary>
	protected PlayerEnemyAbility_Active ChooseNextAbility()
	{
		float[] values = new float[3];
		
		for(int i = 1; i < _equippedActives.Length; ++i)
		{
			if(_equippedActives[i] != null)
			{
				values[i - 1] = _equippedActives[i].ShouldBeUsed;
			}
		}
		
		int winner = FuzzyLogic.ChooseState(values.Length, values, false);
		if(winner > -1)
		{
			return _equippedActives[winner + 1];
		}
		return null;
	}
	
	/// <summary>
	/// Only abilities still on cooldown are reduced.
	/// </summary>
	public override void ReduceAllActiveCooldowns(float amount)
	{
		for(int i = 0; i < _equippedActives.Length; ++i)
		{
			if(_equippedActives[i] != null && !_equippedActives[i].IsOffCooldown)
			{
				_equippedActives[i].RemainingCooldown -= amount;
			}
		}
	}
	
	public void OnAbilityBegin(PlayerEnemyAbility_Active abil)
	{
		if(onAbilityBeginEvent != null)
		{
			onAbilityBeginEvent(abil);
		}
	}
	
	public void OnAbilityEnd(PlayerEnemyAbility_Active abil)
	{
		if(onAbilityEndEvent != null)
		{
			onAbilityEndEvent(abil);
		}
	}
	
	/// <summary>
	/// Hook that combatIdle calls at most once per check interval; returning true ends that tick
	/// early. This version always returns false.
	/// </summary>
	protected virtual bool CheckForStateChange()
	{
		return false;
	}
	
	/// <summary>
	/// Raycasts from the chest toward the target for the full distance, against only the
	/// architecture and vegetation layers. Any hit means no line of sight; other actors never block
	/// it.
	/// </summary>
	protected bool HasLineOfSight()
	{
		if(Physics.Raycast(chest.position, DirectionToTarget, DistanceToTarget, (1 << Constants.ARCHITECTURE_LAYER) | (1 << Constants.VEGETATION_LAYER)))
		{
			return false;
		}
		return true;
	}
	
	#region Misc State Machine Crap
	/// <summary>
	/// Ignored until InitializeStates has created the machine.
	/// </summary>
	public void GoToState(string stateName)
	{
		if(_stateMachine != null)
		{
			_stateMachine.GoToState(stateName);
		}
	}
	
	/// <summary>
	/// Lower-cases the requested name, then compares it with the current state's name exactly as
	/// stored.
	/// </summary>
	public bool IsInState(string stateName)
	{
		if(_stateMachine == null)
		{
			return false;
		}
		
		stateName = stateName.ToLower();
		return _stateMachine.CurrentState.name == stateName;
	}
	#endregion
	
	#region Idle State Functions
	/// <summary>
	/// Idle turns the agent and its avoidance off; IdleEndState turns both back on, so every state
	/// entered from idle has a working agent.
	/// </summary>
	public virtual void IdleBeginState(string prevStateName)
	{
		if(AnimationComponent)
		{
			AnimationComponent.CrossFade(ANIM_IDLE, 0.2f);
		}
		
		//Cheat to save resources.
		_navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
		_navAgent.enabled = false;
	}
	
	/// <summary>
	/// Leaves idle as soon as the player is alive.
	/// </summary>
	public virtual void IdleTick(float deltaTime)
	{
		if(!ActorManager.Player.IsDead())
		{
			GoToState("combatIdle");
		}
	}
	
	public virtual void IdleEndState(string nextStateName)
	{
		_navAgent.enabled = true;
		_navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
	}
	#endregion
	
	#region CombatIdle State Functions
	/// <summary>
	/// Takes the player as target when entering combat without one.
	/// </summary>
	public virtual void CombatIdleBeginState(string prevStateName)
	{
		if(!_target)
		{
			_target = ActorManager.Player;
		}
	}
	
	/// <summary>
	/// Main decision loop. A dead enemy goes to dead, and a missing or dead target sends it back to
	/// idle. Otherwise it moves, gives CheckForStateChange a chance each interval, decides whether
	/// to attack when it has line of sight, and seeks when it does not.
	/// </summary>
	public virtual void CombatIdleTick(float deltaTime)
	{
		if(IsDead())
		{
			GoToState("dead");
			return;
		}
		else if(!_target || _target.IsDead())
		{
			GoToState("idle");
			return;
		}
		
		//Default movement goes here
		TickMovement(deltaTime);
		
		if(_checkForStateChange)
		{
			_checkForStateChange = false;
			
			if(CheckForStateChange())
			{
				return;
			}
		}
		
		// The pending special is chosen once and kept across ticks until AttackEndState clears it
		// after it has run.
		if(HasLineOfSight())
		{
			if(_pendingAbility == null)
			{
				_pendingAbility = ChooseNextAbility();
			}
			
			if(_pendingAbility != null)
			{
				// Attacks when the pending special is usable, or when the primary is usable and
				// holding out for the special would not help: the primary reaches at least as far,
				// or the special is on cooldown or unaffordable. A ready range-2 special with a
				// range-10 primary makes the enemy hold off and close in; a range-12 special lets
				// it keep using the primary.
				if(_pendingAbility.CanUseAbility || ( _equippedActives[0].CanUseAbility && (_equippedActives[0].MaxRange <= _pendingAbility.MaxRange || !_pendingAbility.IsOffCooldown || !_pendingAbility.OwnerHasEnoughEnergy) ) )
				{
					GoToState("Attack");
					return;
				}
			}
			else if(_equippedActives[0].CanUseAbility)
			{
				GoToState("Attack");
				return;
			}
		}
		else
		{
			GoToState("Seek");
			return;
		}
	}
	
	public virtual void CombatIdleEndState(string nextStateName)
	{
	}
	#endregion
	
	#region Attack State Functions
	/// <summary>
	/// Runs the pending special if it is usable, otherwise the primary, and announces the start to
	/// listeners.
	/// </summary>
	public virtual void AttackBeginState(string prevStateName)
	{
		_activeAbility = (_pendingAbility != null && _pendingAbility.CanUseAbility) ? _pendingAbility : _equippedActives[0];
		if(_activeAbility != null)
		{
			_activeAbility.OnActivate();
			OnAbilityBegin(_activeAbility);
		}
	}
	
	/// <summary>
	/// Keeps moving during the ability and returns to combat idle once it is missing or finished.
	/// </summary>
	public virtual void AttackTick(float deltaTime)
	{
		TickMovement(deltaTime);
		
		if(_activeAbility == null || _activeAbility.IsFinished)
		{
			GoToState("combatidle");
			return;
		}
		
		_activeAbility.ActiveTick(deltaTime);
	}
	
	/// <summary>
	/// Deactivates the ability and announces the end. A pending special is cleared only if it is
	/// the one that just ran, so one that lost out to the primary is kept. Ranges then switch to
	/// the pending ability or the primary for the next approach.
	/// </summary>
	public virtual void AttackEndState(string nextStateName)
	{
		if(_activeAbility != null)
		{
			_activeAbility.OnDeactivate();
			OnAbilityEnd(_activeAbility);
			
			if(_activeAbility == _pendingAbility)
			{
				_pendingAbility = null;
			}
			
			_activeAbility = null;
		}
		
		if(_pendingAbility != null)
		{
			_minRange = _pendingAbility.MinRange;
			_maxRange = _pendingAbility.MaxRange;
			_desiredRange = _pendingAbility.DesiredRange;
		}
		else
		{
			_minRange = _equippedActives[0].MinRange;
			_maxRange = _equippedActives[0].MaxRange;
			_desiredRange = _equippedActives[0].DesiredRange;
		}
	}
	#endregion
	
	#region Reposition State Functions
	/// <summary>
	/// Uses the shared Constants rotation objects as scratch transforms: the parent is placed on
	/// the target and the child on this actor, then the parent turns up to 30 degrees either way.
	/// The direction between them, scaled by _desiredRange from the target, is the destination. If
	/// the agent rejects it, the reversed direction is tried.
	/// </summary>
	public virtual void RepositionBeginState(string prevStateName)
	{
		AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;
		AnimationComponent.CrossFade(ANIM_MOVEMENT, 0.2f);
		
		float angle = UnityEngine.Random.Range(-30.0f, 30.0f);
		
		Constants.parentRotObj.position = _target.transform.position;
		Constants.childRotObj.position = transform.position;
		
		Constants.parentRotObj.Rotate(Vector3.up, angle);
		
		_navAgent.speed = MaxMovementSpeed;
		Vector3 move_to = _target.transform.position + Vector3.Normalize(Constants.childRotObj.position - Constants.parentRotObj.position) * _desiredRange;
		if(!_navAgent.SetDestination(move_to))
		{
			move_to = _target.transform.position + Vector3.Normalize(Constants.parentRotObj.position - Constants.childRotObj.position) * _desiredRange;
			_navAgent.SetDestination(move_to);
		}
	}
	
	/// <summary>
	/// Runs at full speed and returns to combat idle within stopping distance of the destination.
	/// </summary>
	public virtual void RepositionTick(float deltaTime)
	{
		_navAgent.speed = MaxMovementSpeed;
		if(Vector3.Distance(transform.position, _navAgent.destination) <= _navAgent.stoppingDistance)
		{
			GoToState("combatidle");
		}
	}
	
	public virtual void RepositionEndState(string nextStateName)
	{
	}
	#endregion
	
	#region Seek State Functions
	/// <summary>
	/// Runs at the base speed, without the MovementSpeed stat, toward the target's position until
	/// line of sight returns.
	/// </summary>
	public void SeekBeginState(string prevStateName)
	{
		_navAgent.speed = _defaultMovementSpeed;
		
		AnimationComponent.CrossFade(ANIM_MOVEMENT, 0.2f);
	}
	
	public void SeekTick(float deltaTime)
	{
		if(HasLineOfSight())
		{
			GoToState("combatIdle");
		}
		else if(_target)
		{
			SetNavAgentDestination(_target.transform.position);
		}
	}
	
	public void SeekEndState(string nextStateName)
	{
	}
	#endregion
	
	#region Stunned State Functions
	/// <summary>
	/// Begin and end pair one FreezeMovement(true) with one FreezeMovement(false), which keeps the
	/// freeze count balanced.
	/// </summary>
	public virtual void StunnedBeginState(string prevStateName)
	{
		AnimationComponent.CrossFade(ANIM_STUNNED, 0.2f);
		FreezeMovement(true);
	}
	
	public virtual void StunnedTick (float deltaTime)
	{
		if(_stunCount < 1)
		{
			if(IsDead())
			{
				GoToState("dead");
			}
			else
			{
				GoToState("CombatIdle");
			}
		}
	}
	
	public virtual void StunnedEndState(string nextStateName)
	{
		AnimationComponent.CrossFade(ANIM_IDLE, 0.2f, PlayMode.StopAll);
		FreezeMovement(false);
	}
	#endregion
	
	#region Dead State Functions
	/// <summary>
	/// Its effects run only once, guarded by _isDead: it drops the target, leaves status-effect
	/// tracking, removes the rigidbody and collider, disables the agent and plays the death clip
	/// over everything else.
	/// </summary>
	public virtual void DeadBeginState(string prevStateName)
	{
		if(!_isDead)
		{
			_isDead = true;
			_target = null;
			
			StatusEffectManager.GetInstance().RemoveAffectedActor(this);
			
			if(this.rigidbody)
			{
				Destroy(this.rigidbody);
			}
			if(this.collider)
			{
				Destroy(this.collider);
			}
			_navAgent.enabled = false;
			
			AnimationComponent.CrossFade(ANIM_DEATH_01, 0.2f, PlayMode.StopAll);
		}
	}
	
	public virtual void DeadTick(float deltaTime)
	{
	}
	
	public virtual void DeadEndState(string nextStateName)
	{
	}
	#endregion
	
	#region Destruction
	/// <summary>
	/// Drops the ability arrays when the object is destroyed.
	/// </summary>
	void OnDestroy()
	{
		_equippedActives = null;
		_equippedPassives = null;
	}
	#endregion
	
	#region Puppet State
	public void PuppetBeginState(string prevStateName)
	{
	}
	
	public void PuppetTick(float deltaTime)
	{
	}
	
	public void PuppetEndState(string nextStateName)
	{
	}
	#endregion
	
	#region Random Opponent Helper Functions
	/// <summary>
	/// Rolls a full opponent: a level within one of the player's, clamped to 1..MAX_PLAYER_LEVEL,
	/// then weapons, armor and sorted gem lists. Gems fill sockets in item order, best first per
	/// socket type, and the strength, dexterity and intelligence of socketed stat gems are summed.
	/// Those sums steer the jewelry, active and passive picks toward the dominant stat.
	/// </summary>
	public static PlayerEnemyDataContainer GetRandomOpponent(int playerLevel)
	{
		PlayerEnemyDataContainer data = new PlayerEnemyDataContainer();
		
		// Level
		data.level = Mathf.Clamp(NGUITools.RandomRange(playerLevel - 1, playerLevel + 1), 1, Constants.MAX_PLAYER_LEVEL);
		
		// Weapons
		RollWeapons(data.level, out data.mainHand, out data.offHand);
		
		// Armor
		RollArmor(data.level, out data.helm, out data.chest, out data.gloves, out data.legs, out data.boots);
		
		// Gems
		List<InvGem> statGems;
		List<InvGem> offensiveGems;
		List<InvGem> defensiveGems;
		RollGems(data.level, out statGems, out offensiveGems, out defensiveGems);
		
		// Gem assignment/Stat balance
		int str = 0;
		int dex = 0;
		int intel = 0;
		List<InvEquipmentItem> items = new List<InvEquipmentItem>{data.mainHand, data.offHand, data.helm, data.chest, data.gloves, data.legs, data.boots};
		
		// The seven weapon and armor items; jewelry is rolled afterwards, so it receives no gems
		// here.
		for(int i = 0; i < 7; ++i)
		{
			if(items[i] != null && items[i].sockets != null && items[i].sockets.Length > 0)
			{
				for(int j = 0; j < items[i].sockets.Length; ++j)
				{
					switch(items[i].sockets[j].socketType)
					{
						case SocketType.Stat:
							if(statGems.Count > 0)
							{
								for(int k = 0; k < statGems[0].affixes.Count; ++k)
								{
									switch(statGems[0].affixes[k].affixType)
									{
										case AffixType.Strength:
											str += statGems[0].affixes[k].rolledAmount;
											break;
										case AffixType.Dexterity:
											dex += statGems[0].affixes[k].rolledAmount;
											break;
										case AffixType.Intelligence:
											intel += statGems[0].affixes[k].rolledAmount;
											break;
									}
								}
								
								// RollGems sorts each list best first, so index 0 is always the
								// best gem still unassigned.
								items[i].sockets[j].socketedGem = statGems[0];
								statGems.RemoveAt(0);
							}
							break;
						case SocketType.Offensive:
							if(offensiveGems.Count > 0)
							{
								items[i].sockets[j].socketedGem = offensiveGems[0];
								offensiveGems.RemoveAt(0);
							}
							break;
						case SocketType.Defensive:
							if(defensiveGems.Count > 0)
							{
								items[i].sockets[j].socketedGem = defensiveGems[0];
								defensiveGems.RemoveAt(0);
							}
							break;
					}
				}
			}
		}
		
		// Jewelry
		RollJewelry(data.level, out data.ring, out data.neck, str, dex, intel);
		
		// Ability points
		int numPoints = data.level - 1;
		// Ability points equal level minus 1. The first six go one each to the six slots in order.
		// The rest are spent in passes where each active slot takes its random 1 to 3 and each
		// passive slot takes 0 or 1, always 1 once the actives are maxed, with every slot capped
		// at 6.
		int str_add_amount = NGUITools.RandomRange(1, 3);
		int dex_add_amount = NGUITools.RandomRange(1, 3);
		int int_add_amount = NGUITools.RandomRange(1, 3);
		
		int lvl_1 = 0;
		int lvl_2 = 0;
		int lvl_3 = 0;
		int lvl_4 = 0;
		int lvl_5 = 0;
		int lvl_6 = 0;
		
		// For example, level 8 starts with 7 points, and six go out one each, leaving 1. With
		// str_add_amount 2, the first pass raises lvl_1 by min(2, 1) to 2 and numPoints becomes
		// -1, which ends the loop.
		if(data.level > 1)
		{
			lvl_1 = 1;
			numPoints--;
		}
		
		if(data.level > 2)
		{
			lvl_2 = 1;
			numPoints--;
		}
		
		if(data.level > 3)
		{
			lvl_3 = 1;
			numPoints--;
		}
		
		if(data.level > 4)
		{
			lvl_4 = 1;
			numPoints--;
		}
		
		if(data.level > 5)
		{
			lvl_5 = 1;
			numPoints--;
		}
		
		if(data.level > 6)
		{
			lvl_6 = 1;
			numPoints--;
		}
		
		while(numPoints > 0)
		{
			// Stops once all six slots reach 6, even if points remain.
			bool blessing_maxed = lvl_1 >= 6 && lvl_2 >= 6 && lvl_3 >= 6;
			bool defense_maxed = lvl_4 >= 6 && lvl_5 >= 6 && lvl_6 >= 6;
			if(blessing_maxed && defense_maxed)
			{
				break;
			}
			
			if(lvl_1 < 6)
			{
				int num_left_to_max = Mathf.Min(str_add_amount, 6 - lvl_1);
				lvl_1 += Mathf.Min(num_left_to_max, numPoints);
				numPoints -= num_left_to_max;
			}
			
			if(numPoints > 0 && lvl_2 < 6)
			{
				int num_left_to_max = Mathf.Min(dex_add_amount, 6 - lvl_2);
				lvl_2 += Mathf.Min(num_left_to_max, numPoints);
				numPoints -= num_left_to_max;
			}
			
			if(numPoints > 0 && lvl_3 < 6)
			{
				int num_left_to_max = Mathf.Min(int_add_amount, 6 - lvl_3);
				lvl_3 += Mathf.Min(num_left_to_max, numPoints);
				numPoints -= num_left_to_max;
			}
			
			if(numPoints > 0 && lvl_4 < 6)
			{
				int num_to_add = blessing_maxed ? 1 : NGUITools.RandomRange(0, 1);
				lvl_4 += num_to_add;
				numPoints -= num_to_add;
			}
			
			if(numPoints > 0 && lvl_5 < 6)
			{
				int num_to_add = blessing_maxed ? 1 : NGUITools.RandomRange(0, 1);
				lvl_5 += num_to_add;
				numPoints -= num_to_add;
			}
			
			if(numPoints > 0 && lvl_6 < 6)
			{
				int num_to_add = blessing_maxed ? 1 : NGUITools.RandomRange(0, 1);
				lvl_6 += num_to_add;
				numPoints -= num_to_add;
			}
		}
		
		// Abilities
		List<AbilityContainer> activeAbilities = RollAbilities_Active(str, dex, intel);
		// Recovery, the passive at index 8, can only be drawn when the off hand is a shield.
		List<AbilityContainer> passiveAbilities = RollAbilities_Passive(data.offHand != null && data.offHand.heldType == HeldItemType.SHIELD, str, dex, intel);
		
		// Active index 0 is the primary and keeps level 1; the three specials and the three
		// passives take the computed levels in order.
		activeAbilities[1].abilityLevel = lvl_1;
		activeAbilities[2].abilityLevel = lvl_2;
		activeAbilities[3].abilityLevel = lvl_3;
		passiveAbilities[0].abilityLevel = lvl_4;
		passiveAbilities[1].abilityLevel = lvl_5;
		passiveAbilities[2].abilityLevel = lvl_6;
		
		data.activeAbilities = activeAbilities.ToArray();
		data.passiveAbilities = passiveAbilities.ToArray();
		
		return data;
	}
	
	/// <summary>
	/// Rolls a pool of held items around the level and keeps the best-rated main hand and off hand.
	/// The pool is 1 to 5 items below level 10, otherwise five per full ten levels, so level 25
	/// rolls 10. Shields can only be off hands and two-handers only main hands. A two-handed main
	/// hand leaves the off hand null.
	/// </summary>
	private static void RollWeapons(int currentLevel, out InvHeldEquipmentItem mainHand, out InvHeldEquipmentItem offHand)
	{
		mainHand = null;
		offHand = null;
		
		List<InvHeldEquipmentItem> potentialMainHands = new List<InvHeldEquipmentItem>();
		List<InvHeldEquipmentItem> potentialOffHands = new List<InvHeldEquipmentItem>();
		
		int numWeaponsToGenerate;
		if(currentLevel < 10)
		{
			numWeaponsToGenerate = NGUITools.RandomRange(1, 5);
		}
		else
		{
			numWeaponsToGenerate = Mathf.FloorToInt(currentLevel / 10) * 5;
		}
		
		for(int i = 0; i < numWeaponsToGenerate; ++i)
		{
			InvHeldEquipmentItem item = LootManager.RollNewHeldItem(Mathf.Clamp(NGUITools.RandomRange(currentLevel - 4, currentLevel + 2), 1, Constants.MAX_PLAYER_LEVEL), GetRandomQuality(currentLevel), (HeldItemType)NGUITools.RandomRange(0, 5));
			
			if(item.heldType != HeldItemType.SHIELD)
			{
				potentialMainHands.Add(item);
			}
			
			if(!item.RequiresTwoHands())
			{
				potentialOffHands.Add(item);
			}
		}
		
		if(potentialMainHands.Count > 0)
		{
			for(int i = 0; i < potentialMainHands.Count; ++i)
			{
				// Only a strictly higher rating replaces the pick, starting from the 0 that a null
				// scores. One item can be in both lists, which is why the off-hand loop skips the
				// chosen main hand.
				if(GetItemRating_Weapon(currentLevel, potentialMainHands[i]) > GetItemRating_Weapon(currentLevel, mainHand))
				{
					mainHand = potentialMainHands[i];
				}
			}
		}
		else
		{
			// With no main-hand candidate, one is rolled from type indices 2 to 5; a missing off
			// hand is later rolled from indices 0 to 1.
			mainHand = LootManager.RollNewHeldItem(Mathf.Clamp(NGUITools.RandomRange(currentLevel - 4, currentLevel + 2), 1, Constants.MAX_PLAYER_LEVEL), GetRandomQuality(currentLevel), (HeldItemType)NGUITools.RandomRange(2, 5));
		}
		
		if(!mainHand.RequiresTwoHands())
		{
			if(potentialOffHands.Count > 0)
			{
				for(int i = 0; i < potentialOffHands.Count; ++i)
				{
					if(mainHand != potentialOffHands[i] && (GetItemRating_Weapon(currentLevel, potentialOffHands[i]) > GetItemRating_Weapon(currentLevel, offHand)))
					{
						offHand = potentialOffHands[i];
					}
				}
			}
			
			if(offHand == null)
			{
				offHand = LootManager.RollNewHeldItem(Mathf.Clamp(NGUITools.RandomRange(currentLevel - 4, currentLevel + 2), 1, Constants.MAX_PLAYER_LEVEL), GetRandomQuality(currentLevel), (HeldItemType)NGUITools.RandomRange(0, 1));
			}
		}
	}
	
	/// <summary>
	/// Rolls 5 to 10 pieces below level 10, otherwise fifteen per full ten levels, keeping the best
	/// per slot. Ties go to the later roll, and a rating of 0 still fills an empty slot because the
	/// comparison is &gt;=. Any slot still empty is rolled directly with common or magic weights,
	/// so all five pieces are always set.
	/// </summary>
	private static void RollArmor(int currentLevel, out InvEquipmentItem helm, out InvEquipmentItem chest, out InvEquipmentItem gloves, out InvEquipmentItem legs, out InvEquipmentItem boots)
	{
		helm = null;
		chest = null;
		gloves = null;
		legs = null;
		boots = null;
		
		int numItemsToGenerate;
		if(currentLevel < 10)
		{
			numItemsToGenerate = NGUITools.RandomRange(5, 10);
		}
		else
		{
			numItemsToGenerate = Mathf.FloorToInt(currentLevel / 10) * 15;
		}
		
		for(int i = 0; i < numItemsToGenerate; ++i)
		{
			InvEquipmentItem item = LootManager.RollNewArmorItem(NGUITools.RandomRange(currentLevel - 4, currentLevel + 2), GetRandomQuality(currentLevel));
			switch(item.Slot)
			{
				case ItemSlot.Helm:
					if(GetItemRating_Armor(item) >= GetItemRating_Armor(helm))
					{
						helm = item;
					}
				break;
				case ItemSlot.Chest:
					if(GetItemRating_Armor(item) >= GetItemRating_Armor(chest))
					{
						chest = item;
					}
				break;
				case ItemSlot.Gloves:
					if(GetItemRating_Armor(item) >= GetItemRating_Armor(gloves))
					{
						gloves = item;
					}
				break;
				case ItemSlot.Legs:
					if(GetItemRating_Armor(item) >= GetItemRating_Armor(legs))
					{
						legs = item;
					}
				break;
				case ItemSlot.Boots:
					if(GetItemRating_Armor(item) >= GetItemRating_Armor(boots))
					{
						boots = item;
					}
				break;
			}
		}
		
		if(helm == null)
		{
			helm = LootManager.RollNewArmorItem(Mathf.Clamp(NGUITools.RandomRange(currentLevel - 4, currentLevel + 2), 1, Constants.MAX_PLAYER_LEVEL), GetRandomQuality(1.0f, 0.5f, 0.0f, 0.0f, 0.0f), ItemSlot.Helm);
		}
		
		if(chest == null)
		{
			chest = LootManager.RollNewArmorItem(Mathf.Clamp(NGUITools.RandomRange(currentLevel - 4, currentLevel + 2), 1, Constants.MAX_PLAYER_LEVEL), GetRandomQuality(1.0f, 0.5f, 0.0f, 0.0f, 0.0f), ItemSlot.Chest);
		}
		
		if(gloves == null)
		{
			gloves = LootManager.RollNewArmorItem(Mathf.Clamp(NGUITools.RandomRange(currentLevel - 4, currentLevel + 2), 1, Constants.MAX_PLAYER_LEVEL), GetRandomQuality(1.0f, 0.5f, 0.0f, 0.0f, 0.0f), ItemSlot.Gloves);
		}
		
		if(legs == null)
		{
			legs = LootManager.RollNewArmorItem(Mathf.Clamp(NGUITools.RandomRange(currentLevel - 4, currentLevel + 2), 1, Constants.MAX_PLAYER_LEVEL), GetRandomQuality(1.0f, 0.5f, 0.0f, 0.0f, 0.0f), ItemSlot.Legs);
		}
		
		if(boots == null)
		{
			boots = LootManager.RollNewArmorItem(Mathf.Clamp(NGUITools.RandomRange(currentLevel - 4, currentLevel + 2), 1, Constants.MAX_PLAYER_LEVEL), GetRandomQuality(1.0f, 0.5f, 0.0f, 0.0f, 0.0f), ItemSlot.Boots);
		}
	}
	
	/// <summary>
	/// Uses the same pool size as weapons, rolled separately for ring and neck and rated against
	/// the stat totals. A slot stays null if no roll rates above 0.
	/// </summary>
	private static void RollJewelry(int currentLevel, out InvEquipmentItem ring, out InvEquipmentItem neck, int str, int dex, int intel)
	{
		int numItemsToGenerate;
		if(currentLevel < 10)
		{
			numItemsToGenerate = NGUITools.RandomRange(1, 5);
		}
		else
		{
			numItemsToGenerate = Mathf.FloorToInt(currentLevel / 10) * 5;
		}
		
		ring = null;
		neck = null;
		
		for(int i = 0; i < numItemsToGenerate; ++i)
		{
			InvEquipmentItem item = LootManager.RollNewArmorItem(NGUITools.RandomRange(currentLevel - 4, currentLevel + 2), GetRandomQuality(currentLevel), ItemSlot.Ring);
			if(GetItemRating_Jewelry(item, str, dex, intel) > GetItemRating_Jewelry(ring, str, dex, intel))
			{
				ring = item;
			}
		}
		
		for(int i = 0; i < numItemsToGenerate; ++i)
		{
			InvEquipmentItem item = LootManager.RollNewArmorItem(NGUITools.RandomRange(currentLevel - 4, currentLevel + 2), GetRandomQuality(currentLevel), ItemSlot.Neck);
			if(GetItemRating_Jewelry(item, str, dex, intel) > GetItemRating_Jewelry(neck, str, dex, intel))
			{
				neck = item;
			}
		}
	}
	
	/// <summary>
	/// Rolls 5 to 15 gems below level 10, otherwise twenty per full ten levels. Strength, dexterity
	/// and intelligence from gems whose socket type is None are summed to steer the ratings.
	/// </summary>
	private static void RollGems(int currentLevel, out List<InvGem> statGems, out List<InvGem> offensiveGems, out List<InvGem> defensiveGems)
	{
		int str = 0;
		int dex = 0;
		int intel = 0;
		
		statGems = new List<InvGem>();
		offensiveGems = new List<InvGem>();
		defensiveGems = new List<InvGem>();
		
		int numItemsToGenerate;
		if(currentLevel < 10)
		{
			numItemsToGenerate = NGUITools.RandomRange(5, 15);
		}
		else
		{
			numItemsToGenerate = Mathf.FloorToInt(currentLevel / 10) * 20;
		}
		
		List<InvGem> rolledGems = new List<InvGem>(numItemsToGenerate);
		
		for(int i = 0; i < numItemsToGenerate; ++i)
		{
			InvGem gem = LootManager.RollNewGem(Mathf.Clamp(NGUITools.RandomRange(currentLevel - 4, currentLevel + 2), 1, Constants.MAX_PLAYER_LEVEL), GetRandomQuality(currentLevel), SocketType.None);
			
			switch(gem.socketType)
			{
				case SocketType.None:
					if(gem.affixes != null && gem.affixes.Count > 0)
					{
						for(int j = 0; j < gem.affixes.Count; ++j)
						{
							switch(gem.affixes[j].affixType)
							{
								case AffixType.Strength:
									str += gem.affixes[j].rolledAmount;
									break;
								case AffixType.Dexterity:
									dex += gem.affixes[j].rolledAmount;
									break;
								case AffixType.Intelligence:
									intel += gem.affixes[j].rolledAmount;
									break;
							}
						}
					}
					break;
			}
			
			rolledGems.Add(gem);
		}
		
		// Each stat, offensive or defensive gem is inserted before the first gem in its list that
		// it outrates, which keeps each list in descending order; equal ratings keep roll order.
		for(int i = 0; i < numItemsToGenerate; ++i)
		{
			InvGem item = rolledGems[i];
			float newItemRating = 0.0f;
			
			switch(item.socketType)
			{
				case SocketType.Stat:
					if(statGems.Count < 1)
					{
						statGems.Add(item);
					}
					else
					{
						bool shouldBreak = false;
						newItemRating = GetItemRating_Gem_Stat(item, str, dex, intel);
						for(int j = 0; j < statGems.Count; ++j)
						{
							float oldItemRating = GetItemRating_Gem_Stat(statGems[j], str, dex, intel);
							if(newItemRating > oldItemRating)
							{
								statGems.Insert(j, item);
								shouldBreak = true;
								break;
							}
						}
						
						if(!shouldBreak)
						{
							statGems.Add(item);
						}
					}
					break;
				case SocketType.Offensive:
					if(offensiveGems.Count < 1)
					{
						offensiveGems.Add(item);
					}
					else
					{
						bool shouldBreak = false;
						newItemRating = GetItemRating_Gem_Offense(item, str, dex, intel);
						for(int j = 0; j < offensiveGems.Count; ++j)
						{
							float oldItemRating = GetItemRating_Gem_Offense(offensiveGems[j], str, dex, intel);
							if(newItemRating > oldItemRating)
							{
								offensiveGems.Insert(j, item);
								shouldBreak = true;
								break;
							}
						}
						
						if(!shouldBreak)
						{
							offensiveGems.Add(item);
						}
					}
					break;
				case SocketType.Defensive:
					if(defensiveGems.Count < 1)
					{
						defensiveGems.Add(item);
					}
					else
					{
						bool shouldBreak = false;
						newItemRating = GetItemRating_Gem_Defense(item);
						for(int j = 0; j < defensiveGems.Count; ++j)
						{
							float oldItemRating = GetItemRating_Gem_Defense(defensiveGems[j]);
							if(newItemRating > oldItemRating)
							{
								defensiveGems.Insert(j, item);
								shouldBreak = true;
								break;
							}
						}
						
						if(!shouldBreak)
						{
							defensiveGems.Add(item);
						}
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// The highest of the three stats picks the primary, with ties going to strength, then
	/// dexterity. The same branch sets weights for the 18 specials, mostly from that stat's tree
	/// with a few cross-tree entries. The returned list holds the primary followed by three
	/// specials.
	/// </summary>
	private static List<AbilityContainer> RollAbilities_Active(int currentStr, int currentDex, int currentInt)
	{
		List<AbilityContainer> abilities = new List<AbilityContainer>();
		float[] probabilities = new float[18];
		
		int maxStat = Mathf.Max(new int[]{currentStr, currentDex, currentInt});
		if(currentStr == maxStat)
		{
			abilities.Add(new AbilityContainer("Smash", 1));
			probabilities[0] = 0.5f;
			probabilities[1] = 1.0f;
			probabilities[2] = 0.8f;
			
			probabilities[3] = 1.0f;
			probabilities[4] = 1.0f;
			probabilities[5] = 0.6f;
			// Backstab is a candidate for strength builds only when dexterity is at least half of
			// strength, using integer halving: strength 9 needs dexterity 4.
			if(currentDex >= (currentStr / 2))
			{
				probabilities[6] = 0.75f;
			}
			
			probabilities[13] = 0.7f;
			
			probabilities[17] = 0.75f;
		}
		else if(currentDex == maxStat)
		{
			abilities.Add(new AbilityContainer("Swift Strike", 1));
			probabilities[6] = 1.0f;
			probabilities[7] = 1.0f;
			probabilities[8] = 1.0f;
			probabilities[9] = 0.6f;
			
			probabilities[10] = 1.0f;
			probabilities[11] = 0.5f;
			probabilities[1] = 0.65f;
			
			if(currentStr >= (currentDex / 2))
			{
				probabilities[4] = 0.6f;
			}
		}
		else
		{
			abilities.Add(new AbilityContainer("Fireball", 1));
			probabilities[12] = 0.8f;
			probabilities[13] = 1.0f;
			probabilities[14] = 0.8f;
			
			probabilities[15] = 1.0f;
			probabilities[16] = 1.0f;
			probabilities[17] = 0.9f;
			
			probabilities[1] = 0.35f;
			probabilities[8] = 0.5f;
			
			if(currentDex >= (currentInt / 2))
			{
				probabilities[10] = 0.35f;
			}
		}
		
		// Three weighted draws without repeats: each winner's weight is zeroed, and a draw that
		// returns -1 is retried without counting.
		for(int i = 0; i < 3; ++ i)
		{
			int winner = FuzzyLogic.ChooseState(probabilities.Length, probabilities, true);
			if(winner == -1)
			{
				--i;
				continue;
			}
			
			probabilities[winner] = 0.0f;
			
			switch(winner)
			{
				case 0:
					abilities.Add(new AbilityContainer("Against All Odds", 1));
					break;
				case 1:
					abilities.Add(new AbilityContainer("Charge", 1));
					break;
				case 2:
					abilities.Add(new AbilityContainer("Roar", 1));
					break;
				case 3:
					abilities.Add(new AbilityContainer("Obliterate", 1));
					break;
				case 4:
					abilities.Add(new AbilityContainer("Protection", 1));
					break;
				case 5:
					abilities.Add(new AbilityContainer("Whirlwind", 1));
					break;
				case 6:
					abilities.Add(new AbilityContainer("Backstab", 1));
					break;
				case 7:
					abilities.Add(new AbilityContainer("Blur", 1));
					break;
				case 8:
					abilities.Add(new AbilityContainer("Evasion", 1));
					break;
				case 9:
					abilities.Add(new AbilityContainer("Flurry", 1));
					break;
				case 10:
					abilities.Add(new AbilityContainer("Poison Dagger", 1));
					break;
				case 11:
					abilities.Add(new AbilityContainer("Sleeping Dart", 1));
					break;
				case 12:
					abilities.Add(new AbilityContainer("Acid Burn", 1));
					break;
				case 13:
					abilities.Add(new AbilityContainer("Heal", 1));
					break;
				case 14:
					abilities.Add(new AbilityContainer("Icicles", 1));
					break;
				case 15:
					abilities.Add(new AbilityContainer("Death Vial", 1));
					break;
				case 16:
					abilities.Add(new AbilityContainer("Vortex", 1));
					break;
				case 17:
					abilities.Add(new AbilityContainer("Wind Storm", 1));
					break;
			}
		}
		
		return abilities;
	}
	
	/// <summary>
	/// Same highest-stat rule and tie order, with three draws without repeats from nine passives.
	/// </summary>
	private static List<AbilityContainer> RollAbilities_Passive(bool isUsingShield, int currentStr, int currentDex, int currentInt)
	{
		List<AbilityContainer> abilities = new List<AbilityContainer>();
		float[] probabilities = new float[9];
		
		int maxStat = Mathf.Max(new int[]{currentStr, currentDex, currentInt});
		if(currentStr == maxStat)
		{
			probabilities[0] = 1.0f;
			probabilities[1] = 1.0f;
			probabilities[2] = 1.0f;
			
			probabilities[5] = 0.75f;
			
			probabilities[7] = 0.3f;
			
			if(isUsingShield)
			{
				probabilities[8] = 0.5f;
			}
		}
		else if(currentDex == maxStat)
		{
			probabilities[3] = 1.0f;
			probabilities[4] = 1.0f;
			probabilities[5] = 1.0f;
			
			probabilities[1] = 0.5f;
			probabilities[2] = 0.3f;
			
			probabilities[7] = 0.3f;
		}
		else
		{
			probabilities[6] = 1.0f;
			probabilities[7] = 1.0f;
			probabilities[8] = isUsingShield ? 1.0f : 0.0f;
			
			probabilities[1] = 0.4f;
			probabilities[5] = 0.5f;
			probabilities[2] = 0.3f;
		}
		
		for(int i = 0; i < 3; ++ i)
		{
			int winner = FuzzyLogic.ChooseState(probabilities.Length, probabilities, true);
			if(winner == -1)
			{
				--i;
				continue;
			}
			
			probabilities[winner] = 0.0f;
			
			switch(winner)
			{
				case 0:
					abilities.Add(new AbilityContainer("Bloodlust", 1));
					break;
				case 1:
					abilities.Add(new AbilityContainer("No Mercy", 1));
					break;
				case 2:
					abilities.Add(new AbilityContainer("Riddle of Steel", 1));
					break;
				case 3:
					abilities.Add(new AbilityContainer("Cunning", 1));
					break;
				case 4:
					abilities.Add(new AbilityContainer("Death Dance", 1));
					break;
				case 5:
					abilities.Add(new AbilityContainer("Open Wounds", 1));
					break;
				case 6:
					abilities.Add(new AbilityContainer("Clarity", 1));
					break;
				case 7:
					abilities.Add(new AbilityContainer("Harmony", 1));
					break;
				case 8:
					abilities.Add(new AbilityContainer("Recovery", 1));
					break;
			}
		}
		
		return abilities;
	}
	
	/// <summary>
	/// Sums quality (0 to 3), normalized damage, shield armor and shield block chance. Damage and
	/// armor are scaled by a level factor between 0.65 and 1 across the -4..+2 level window; block
	/// chance ignores level.
	/// </summary>
	private static float GetItemRating_Weapon(int currentLevel, InvHeldEquipmentItem item)
	{
		if(item == null)
		{
			return 0.0f;
		}
		
		float levelRating = 0.0f;
		float qualityRating = 0.0f;
		float damageRating = 0.0f;
		float armorRating = 0.0f;
		float blockRating = 0.0f;
		
		levelRating = FuzzyLogic.Defuzzify(FuzzyLogic.IsItMax(item.itemLevel, Mathf.Max(currentLevel - 4, 1), Mathf.Min(currentLevel + 2, Constants.MAX_PLAYER_LEVEL)), 0.65f, 1.0f);
		
		switch(item.quality)
		{
			case ItemQuality.Common:
				qualityRating = 0.0f;
				break;
			case ItemQuality.Magic:
				qualityRating = 0.5f;
				break;
			case ItemQuality.Rare:
				qualityRating = 1.0f;
				break;
			case ItemQuality.Epic:
				qualityRating = 1.5f;
				break;
			case ItemQuality.Legendary:
				qualityRating = 3.0f;
				break;
		}
		
		if(item.affixes != null)
		{
			for(int i = 0; i < item.affixes.Count; ++i)
			{
				if(item.affixes[i] != null)
				{
					if(item.affixes[i].affixType == AffixType.Damage)
					{
						damageRating = LootManager.GetNormalizedWeaponDamage(item.affixes[i].minAmount, item.affixes[i].maxAmount, item.attackSpeed, item.itemLevel, item.quality, item.RequiresTwoHands()) * levelRating;
					}
					else if(item.affixes[i].affixType == AffixType.Armor)
					{
						armorRating = FuzzyLogic.Defuzzify(LootManager.GetNormalizedShieldArmorValue(item.affixes[i].rolledAmount, item.itemLevel, item.quality), 0.0f, 0.35f) * levelRating;
					}
					else if(item.affixes[i].affixType == AffixType.Block_Chance)
					{
						blockRating = FuzzyLogic.Defuzzify(LootManager.GetNormalizedShieldBlockValue(item.affixes[i].rolledAmount, item.quality), 0.0f, 0.75f);
					}
				}
			}
		}
		
		return qualityRating + damageRating + armorRating + blockRating;
	}
	
	/// <summary>
	/// Quality counts 0 to 5, plus sockets: 1 per stat socket, 0.5 per offensive and 0.1 per
	/// defensive. A Rare with one stat and one defensive socket scores 1.5 + 1.1 = 2.6. Jewelry
	/// scores 0 here.
	/// </summary>
	private static float GetItemRating_Armor(InvEquipmentItem item)
	{
		if(item == null)
		{
			return 0.0f;
		}
		
		if(item.Slot == ItemSlot.Neck || item.Slot == ItemSlot.Ring)
		{
			return 0.0f;
		}
		
		float qualityRating = 0;
		float socketRating = 0.0f;
		
		switch(item.quality)
		{
			case ItemQuality.Common:
				qualityRating = 0.0f;
				break;
			case ItemQuality.Magic:
				qualityRating = 0.5f;
				break;
			case ItemQuality.Rare:
				qualityRating = 1.5f;
				break;
			case ItemQuality.Epic:
				qualityRating = 3.0f;
				break;
			case ItemQuality.Legendary:
				qualityRating = 5.0f;
				break;
		}
		
		if(item.sockets != null && item.sockets.Length > 0)
		{
			for(int i = 0; i < item.sockets.Length; ++i)
			{
				switch(item.sockets[i].socketType)
				{
					case SocketType.Stat:
						socketRating += 1.0f;
						break;
					case SocketType.Offensive:
						socketRating += 0.5f;
						break;
					case SocketType.Defensive:
						socketRating += 0.1f;
						break;
				}
			}
		}
		
		return qualityRating + socketRating;
	}
	
	/// <summary>
	/// Each affix's normalized value is multiplied by a weight. Stun's weight is random between 0.5
	/// and 1 on every call, so one item can rate differently in the two calls of a single
	/// comparison.
	/// </summary>
	private static float GetItemRating_Jewelry(InvEquipmentItem item, int str, int dex, int intel)
	{
		if(item == null || (item.Slot != ItemSlot.Neck && item.Slot != ItemSlot.Ring))
		{
			return 0.0f;
		}
		
		float boon_str = 0.5f;
		float boon_dex = 0.5f;
		float boon_int = 0.5f;
		float boon_vit = 1.0f;
		float boon_cr = 0.9f;
		float boon_ls = 1.75f;
		float boon_crit = 0.8f;
		float boon_stun = UnityEngine.Random.Range(0.5f, 1.0f);
		float boon_mind = 0.9f;
		float boon_maxd = 1.1f;
		float boon_pd = 1.0f;
		float boon_md = 1.0f;
		float boon_arm = 0.5f;
		float boon_er = 0.2f;
		float boon_hp = 0.75f;
		float boon_gs = 0.6f;
		float boon_phys_dr = 0.45f;
		float boon_mag_dr = 0.45f;
		
		int maxStat = Mathf.Max(new int[]{str, dex, intel});
		
		// The dominant stat's weight rises from 0.5 to 1.5, and the damage type that build does
		// not use drops to 0. Ties favor strength, then dexterity.
		if(str == maxStat)
		{
			boon_str++;
			boon_md = 0.0f;
		}
		else if(dex == maxStat)
		{
			boon_dex++;
			boon_md = 0.0f;
		}
		else
		{
			boon_int++;
			boon_pd = 0.0f;
		}
		
		float rating_str = 0.0f;
		float rating_dex = 0.0f;
		float rating_int = 0.0f;
		float rating_vit = 0.0f;
		float rating_cr = 0.0f;
		float rating_ls = 0.0f;
		float rating_crit = 0.0f;
		float rating_stun = 0.0f;
		float rating_mind = 0.0f;
		float rating_maxd = 0.0f;
		float rating_pd = 0.0f;
		float rating_md = 0.0f;
		float rating_arm = 0.0f;
		float rating_er = 0.0f;
		float rating_hp = 0.0f;
		float rating_gs = 0.0f;
		float rating_phys_dr = 0.0f;
		float rating_mag_dr = 0.0f;
		
		if(item.affixes != null && item.affixes.Count > 0)
		{
			for(int i = 0; i < item.affixes.Count; ++i)
			{
				switch(item.affixes[i].affixType)
				{
					case AffixType.Strength:
						rating_str += LootManager.GetNormalizedAffixValue(AffixType.Strength, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_str;
					break;
					case AffixType.Dexterity:
						rating_dex += LootManager.GetNormalizedAffixValue(AffixType.Dexterity, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_dex;
					break;
					case AffixType.Intelligence:
						rating_int += LootManager.GetNormalizedAffixValue(AffixType.Intelligence, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_int;
					break;
					case AffixType.Vitality:
						rating_vit += LootManager.GetNormalizedAffixValue(AffixType.Vitality, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_vit;
					break;
					case AffixType.HasteRating:
						rating_cr += LootManager.GetNormalizedAffixValue(AffixType.HasteRating, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_cr;
					break;
					case AffixType.Life_Steal:
						rating_ls += LootManager.GetNormalizedAffixValue(AffixType.Life_Steal, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_ls;
					break;
					case AffixType.CritRating:
						rating_crit += LootManager.GetNormalizedAffixValue(AffixType.CritRating, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_crit;
					break;
					case AffixType.Stun:
						rating_stun += LootManager.GetNormalizedAffixValue(AffixType.Stun, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_stun;
					break;
					case AffixType.Minimum_Damage:
						rating_mind += LootManager.GetNormalizedAffixValue(AffixType.Minimum_Damage, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_mind;
					break;
					case AffixType.Maximum_Damage:
						rating_maxd += LootManager.GetNormalizedAffixValue(AffixType.Maximum_Damage, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_maxd;
					break;
					case AffixType.Physical_Damage:
						rating_pd += LootManager.GetNormalizedAffixValue(AffixType.Physical_Damage, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_pd;
					break;
					case AffixType.Magic_Damage:
						rating_md += LootManager.GetNormalizedAffixValue(AffixType.Magic_Damage, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_md;
					break;
					case AffixType.Armor:
						rating_arm += LootManager.GetNormalizedAffixValue(AffixType.Armor, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_arm;
					break;
					case AffixType.Dodge_Rating:
						rating_er += LootManager.GetNormalizedAffixValue(AffixType.Dodge_Rating, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_er;
					break;
					case AffixType.HP:
						rating_hp += LootManager.GetNormalizedAffixValue(AffixType.HP, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_hp;
					break;
					case AffixType.Increased_Potion_Effectiveness:
						rating_gs += LootManager.GetNormalizedAffixValue(AffixType.Increased_Potion_Effectiveness, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_gs;
					break;
					case AffixType.Increased_Dmg_Reduction_Vs_Physical:
						rating_phys_dr += LootManager.GetNormalizedAffixValue(AffixType.Increased_Dmg_Reduction_Vs_Physical, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_phys_dr;
					break;
					case AffixType.Increased_Dmg_Reduction_Vs_Magic:
						rating_mag_dr += LootManager.GetNormalizedAffixValue(AffixType.Increased_Dmg_Reduction_Vs_Magic, item.affixes[i].rolledAmount, item.itemLevel, item.quality) * boon_mag_dr;
					break;
				}
			}
		}
		
		return rating_str + rating_dex + rating_int + rating_vit + rating_cr +
			rating_ls + rating_crit + rating_stun + rating_mind + rating_maxd +
			rating_pd + rating_md + rating_arm + rating_er + rating_hp +
			rating_gs + rating_phys_dr + rating_mag_dr;
	}
	
	/// <summary>
	/// Raw rolled amounts are weighted: 1 for the dominant stat, 0.2 for the other two and 0.5 for
	/// vitality. A gem with 10 strength and 4 vitality under a strength build rates 10 + 2 = 12.
	/// </summary>
	private static float GetItemRating_Gem_Stat(InvGem gem, int currentStr, int currentDex, int currentInt)
	{
		if(gem == null)
		{
			return 0.0f;
		}
		
		float boon_str = 0.2f;
		float boon_dex = 0.2f;
		float boon_int = 0.2f;
		float boon_vit = 0.5f;
		
		if(currentStr >= currentDex && currentStr >= currentInt)
		{
			boon_str = 1.0f;
		}
		else if(currentDex >= currentStr && currentDex >= currentInt)
		{
			boon_dex = 1.0f;
		}
		else
		{
			boon_int = 1.0f;
		}
		
		float rating_str = 0.0f;
		float rating_dex = 0.0f;
		float rating_int = 0.0f;
		float rating_vit = 0.0f;
		
		if(gem.affixes != null && gem.affixes.Count > 0)
		{
			for(int i = 0; i < gem.affixes.Count; ++i)
			{
				switch(gem.affixes[i].affixType)
				{
					case AffixType.Strength:
						rating_str += gem.affixes[i].rolledAmount * boon_str;
					break;
					case AffixType.Dexterity:
						rating_dex += gem.affixes[i].rolledAmount * boon_dex;
					break;
					case AffixType.Intelligence:
						rating_int += gem.affixes[i].rolledAmount * boon_int;
					break;
					case AffixType.Vitality:
						rating_vit += gem.affixes[i].rolledAmount * boon_vit;
					break;
				}
			}
		}
		
		return rating_str + rating_dex + rating_int + rating_vit;
	}
	
	/// <summary>
	/// If intelligence is the top stat, even tied, physical damage is zeroed; otherwise magic
	/// damage is. Stun again has a random weight.
	/// </summary>
	private static float GetItemRating_Gem_Offense(InvGem gem, int str, int dex, int intel)
	{
		if(gem == null)
		{
			return 0.0f;
		}
		
		float boon_cr = 0.9f;
		float boon_ls = 1.5f;
		float boon_crit = 0.8f;
		float boon_stun = UnityEngine.Random.Range(0.5f, 1.0f);
		float boon_mind = 0.9f;
		float boon_maxd = 1.1f;
		float boon_pd = 1.0f;
		float boon_md = 1.0f;
		
		int maxStat = Mathf.Max(new int[]{str, dex, intel});
		
		if(intel == maxStat)
		{
			boon_pd = 0.0f;
		}
		else
		{
			boon_md = 0.0f;
		}
		
		float rating_cr = 0.0f;
		float rating_ls = 0.0f;
		float rating_crit = 0.0f;
		float rating_stun = 0.0f;
		float rating_mind = 0.0f;
		float rating_maxd = 0.0f;
		float rating_pd = 0.0f;
		float rating_md = 0.0f;
		
		if(gem.affixes != null && gem.affixes.Count > 0)
		{
			for(int i = 0; i < gem.affixes.Count; ++i)
			{
				switch(gem.affixes[i].affixType)
				{
					case AffixType.HasteRating:
						rating_cr += LootManager.GetNormalizedAffixValue(AffixType.HasteRating, gem.affixes[i].rolledAmount, gem.itemLevel, gem.quality) * boon_cr;
					break;
					case AffixType.Life_Steal:
						rating_ls += LootManager.GetNormalizedAffixValue(AffixType.Life_Steal, gem.affixes[i].rolledAmount, gem.itemLevel, gem.quality) * boon_ls;
					break;
					case AffixType.CritRating:
						rating_crit += LootManager.GetNormalizedAffixValue(AffixType.CritRating, gem.affixes[i].rolledAmount, gem.itemLevel, gem.quality) * boon_crit;
					break;
					case AffixType.Stun:
						rating_stun += LootManager.GetNormalizedAffixValue(AffixType.Stun, gem.affixes[i].rolledAmount, gem.itemLevel, gem.quality) * boon_stun;
					break;
					case AffixType.Minimum_Damage:
						rating_mind += LootManager.GetNormalizedAffixValue(AffixType.Minimum_Damage, gem.affixes[i].rolledAmount, gem.itemLevel, gem.quality) * boon_mind;
					break;
					case AffixType.Maximum_Damage:
						rating_maxd += LootManager.GetNormalizedAffixValue(AffixType.Maximum_Damage, gem.affixes[i].rolledAmount, gem.itemLevel, gem.quality) * boon_maxd;
					break;
					case AffixType.Physical_Damage:
						rating_pd += LootManager.GetNormalizedAffixValue(AffixType.Physical_Damage, gem.affixes[i].rolledAmount, gem.itemLevel, gem.quality) * boon_pd;
					break;
					case AffixType.Magic_Damage:
						rating_md += LootManager.GetNormalizedAffixValue(AffixType.Magic_Damage, gem.affixes[i].rolledAmount, gem.itemLevel, gem.quality) * boon_md;
					break;
				}
			}
		}
		
		return rating_cr + rating_ls + rating_crit + rating_stun + rating_mind + rating_maxd + rating_pd + rating_md;
	}
	
	/// <summary>
	/// Fixed weights that do not depend on stats, with armor weighted most.
	/// </summary>
	private static float GetItemRating_Gem_Defense(InvGem gem)
	{
		if(gem == null)
		{
			return 0.0f;
		}
		
		float boon_arm = 1.5f;
		float boon_er = 1.0f;
		float boon_hp = 1.2f;
		float boon_gs = 0.9f;
		float boon_phys_dr = 0.8f;
		float boon_mag_dr = 0.8f;
		
		float rating_arm = 0.0f;
		float rating_er = 0.0f;
		float rating_hp = 0.0f;
		float rating_gs = 0.0f;
		float rating_phys_dr = 0.0f;
		float rating_mag_dr = 0.0f;
		
		if(gem.affixes != null && gem.affixes.Count > 0)
		{
			for(int i = 0; i < gem.affixes.Count; ++i)
			{
				switch(gem.affixes[i].affixType)
				{
					case AffixType.Armor:
						rating_arm += LootManager.GetNormalizedAffixValue(AffixType.Armor, gem.affixes[i].rolledAmount, gem.itemLevel, gem.quality) * boon_arm;
					break;
					case AffixType.Dodge_Rating:
						rating_er += LootManager.GetNormalizedAffixValue(AffixType.Dodge_Rating, gem.affixes[i].rolledAmount, gem.itemLevel, gem.quality) * boon_er;
					break;
					case AffixType.HP:
						rating_hp += LootManager.GetNormalizedAffixValue(AffixType.HP, gem.affixes[i].rolledAmount, gem.itemLevel, gem.quality) * boon_hp;
					break;
					case AffixType.Increased_Potion_Effectiveness:
						rating_gs += LootManager.GetNormalizedAffixValue(AffixType.Increased_Potion_Effectiveness, gem.affixes[i].rolledAmount, gem.itemLevel, gem.quality) * boon_gs;
					break;
					case AffixType.Increased_Dmg_Reduction_Vs_Physical:
						rating_phys_dr += LootManager.GetNormalizedAffixValue(AffixType.Increased_Dmg_Reduction_Vs_Physical, gem.affixes[i].rolledAmount, gem.itemLevel, gem.quality) * boon_phys_dr;
					break;
					case AffixType.Increased_Dmg_Reduction_Vs_Magic:
						rating_mag_dr += LootManager.GetNormalizedAffixValue(AffixType.Increased_Dmg_Reduction_Vs_Magic, gem.affixes[i].rolledAmount, gem.itemLevel, gem.quality) * boon_mag_dr;
					break;
				}
			}
		}
		
		return rating_arm + rating_er + rating_hp + rating_gs + rating_phys_dr + rating_mag_dr;
	}
	
	/// <summary>
	/// Weighted draw over common, magic, rare, epic and legendary; the chosen index minus one is
	/// cast to ItemQuality.
	/// </summary>
	private static LootManager.ItemQuality GetRandomQuality(float commonChance = 1.0f, float magicChance = 1.0f, float rareChance = 1.0f, float epicChance = 1.0f, float legendaryChance = 1.0f)
	{
		float[] probabilities =
		{
			commonChance,
			magicChance,
			rareChance,
			epicChance,
			legendaryChance
		};
		return (ItemQuality)(FuzzyLogic.ChooseState(probabilities.Length, probabilities, true) - 1);
	}
	
	/// <summary>
	/// Level-driven weights: the first two come from IsItMin of the level over 1..10 and 10..20,
	/// followed by fixed 0.6 and 0.2. This gives four weights, one fewer than the other overload.
	/// </summary>
	private static LootManager.ItemQuality GetRandomQuality(int currentLevel)
	{
		float[] probabilities =
		{
			FuzzyLogic.IsItMin(currentLevel, 1, 10),
			FuzzyLogic.IsItMin(currentLevel, 10, 20),
			0.6f,
			0.2f
		};
		return (ItemQuality)(FuzzyLogic.ChooseState(probabilities.Length, probabilities, true) - 1);
	}
	#endregion
	
	#region Debug Functions
	/// <summary>
	/// Writes health, energy, state, ranges and the pending and active ability names to the HUD
	/// debug label.
	/// </summary>
	private void ShowDebug()
	{
		string debugText = "Current Health: " + _currentHealth
							+ "\nCurrent Energy: " + _currentEnergy
							+ "\nState: " + _stateMachine.CurrentState.name
							+ "\nMin Range: " + _minRange
							+ "\nMax Range: " + _maxRange
							+ "\nDesired Range: " + _desiredRange
							+ "\nPending Ability: " + (_pendingAbility != null ? _pendingAbility.Name : "NULL")
							+ "\nActive Ability: " + (_activeAbility != null ? _activeAbility.Name : "NULL");
		
		InterfaceManager.GetInstance().HUD.debugLabel.text = debugText;
	}
	
	/// <summary>
	/// Lists the derived stats in an informative menu and pauses the game; the menu's close
	/// callback resumes it.
	/// </summary>
	private void DumpStats()
	{
		string text_1 = "Level: " + PlayerEnemyStats.CurrentLevel
		+ "\nMax Health: " + PlayerEnemyStats.MaxHealth
		+ "\nMax Energy: " + PlayerEnemyStats.MaxEnergy
		+ "\nStrength: " + PlayerEnemyStats.Strength
		+ "\nDexterity: " + PlayerEnemyStats.Dexterity
		+ "\nIntelligence: " + PlayerEnemyStats.Intelligence;
		
		string text_2 = "Damage: " + PlayerEnemyStats.Damage
		+ "\nPhysical Damage: " + PlayerEnemyStats.PhysicalDamage
		+ "\nMagic Damage: " + PlayerEnemyStats.MagicDamage
		+ "\nHaste Rating: " + PlayerEnemyStats.HasteRating
		+ "\nAttack Speed: " + PlayerEnemyStats.PhysicalAttackSpeed
		+ "\nCast Speed: " + PlayerEnemyStats.MagicAttackSpeed
		+ "\nArmor Penetration Rating: " + PlayerEnemyStats.ArmorPenetrationRating
		+ "\nAttacks Ignore " + PlayerEnemyStats.ArmorPenetration + "% of Armor"
		+ "\nCrit Rating: " + PlayerEnemyStats.CritRating
		+ "\nCrit Chance: " + PlayerEnemyStats.CritChance
		+ "\nCrit Damage: " + PlayerEnemyStats.CritDamage
		+ "\nEnergy Regen: " + PlayerEnemyStats.Energy_Regen
		+ "\nEnergy Per Hit: " + PlayerEnemyStats.Energy_On_Hit
		+ "\nLife Steal: " + PlayerEnemyStats.LifeSteal
		+ "\nChance To Stun On Hit: " + PlayerEnemyStats.StunChance
		+ "\nChance To Slow On Hit: " + PlayerEnemyStats.SlowChance
		+ "\nMovement Speed: " + PlayerEnemyStats.MovementSpeed;
		
		string text_3 = "Armor: " + PlayerEnemyStats.Armor
		+ "\nDodge Rating: " + PlayerEnemyStats.DodgeRating
		+ "\nDodge Chance: " + PlayerEnemyStats.DodgeChance
		+ "\nHP Regen: " + PlayerEnemyStats.HP_Regen
		+ "\nDamage Reflection: " + PlayerEnemyStats.Damage_Reflection
		+ "\nPotion Effectiveness: " + PlayerEnemyStats.PotionEffectiveness
		+ "\nPhysical Damage Reduction: " + PlayerEnemyStats.Physical_Dmg_Reduction
		+ "\nMagic Damage Reduction: " + PlayerEnemyStats.Magic_Dmg_Reduction
		+ "\nMovement Impairs Reduction: " + PlayerEnemyStats.ReducedMovementImpairs;
		
		InterfaceManager.GetInstance().ShowInformativeMenu(text_1 + "\n" + text_2 + "\n" + text_3, GameManager.ResumeGame, string.Empty, 1.0f);
		GameManager.PauseGame();
	}
	#endregion
	
	#region Structs
	/// <summary>
	/// Name and level pair. The name must match a string handled in InitializeActiveAbilities or
	/// InitializePassiveAbilities, otherwise its slot stays empty.
	/// </summary>
	public class AbilityContainer
	{
		public string abilityName;
		public int abilityLevel;
		
		public AbilityContainer(string abilName, int level)
		{
			abilityName = abilName;
			abilityLevel = level;
		}
	}
	
	/// <summary>
	/// Everything Initialize(PlayerEnemyDataContainer) reads: the level, nine gear slots and
	/// ability arrays whose positions become slot indices.
	/// </summary>
	public class PlayerEnemyDataContainer
	{
		public int level;
		
		public InvHeldEquipmentItem mainHand;
		public InvHeldEquipmentItem offHand;
		public InvEquipmentItem helm;
		public InvEquipmentItem chest;
		public InvEquipmentItem gloves;
		public InvEquipmentItem legs;
		public InvEquipmentItem boots;
		public InvEquipmentItem ring;
		public InvEquipmentItem neck;
		
		public PlayerEnemy.AbilityContainer[] activeAbilities;
		public PlayerEnemy.AbilityContainer[] passiveAbilities;
	}
	#endregion
	
	#region Events
	/// <summary>
	/// Listeners are optional, since every raiser checks for null first. The DamageHandler and
	/// attack handler events pass the amount by ref, so handlers can change it before it is
	/// applied.
	/// </summary>
	public event Action<AffixType[]> onStatsChangedEvent;
	public event Action<PlayerEnemyAbility_Active> onAbilityBeginEvent;
	public event Action<PlayerEnemyAbility_Active> onAbilityEndEvent;
	public event Action<PlayerActor> onEnemyKilledEvent;
	public event Action<PlayerActor> onAttackDodgedEvent;
	public event Action<PlayerActor> onAttackBlockedEvent;
	public event DelegateBank.DamageHandler onDamageReceivedEvent;
	public event DelegateBank.DamageHandler onDotDamageReceivedEvent;
	public event DelegateBank.DamageHandler onHealingReceivedEvent;
	public event DelegateBank.AttackHandler_PlayerEnemy onDamageInflictedEvent;
	public event DelegateBank.OverTimeAttackHandler onDotDamageInflicitedEvent;
	#endregion
}
