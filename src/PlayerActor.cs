using System;
using System.Collections.Generic;
using UnityEngine;
using AI;
using ItemSlot = LootManager.ItemSlot;
using AffixType = LootManager.AffixType;
using HeldItemType = InvHeldEquipmentItem.HeldItemType;

/// <summary>
/// The player: moved by the joystick, fights with the queued abilities, owns the inventory,
/// currencies, XP, stamina and waypoints, and survives level loads. The first Initialize applies
/// the loaded save (SaveData); every later one places the player in the new level and restores
/// what the load cleared (gear buffs, ability resources).
/// </summary>
public class PlayerActor : CombatActor
{
	#region Constants
	// Slot 0 holds the primary ability, slots 1 to 3 the optional actives.
	private const int NUM_ACTIVE_SLOTS = 4;
	private const int NUM_PASSIVE_SLOTS = 3;
	
	private const int MAX_STAMINA = 5;
	// One stamina point comes back every half hour of clock time (TimeManager.currentTime).
	private const double STAMINA_RECHARGE_MINUTES = 30.0;
	
	// Seconds of channelling before the town portal opens.
	private const float PORTAL_CAST_TIME = 3.0f;
	
	// Seconds without using an ability before the weapons are put away again.
	private const float SHEATHE_DELAY = 8.0f;
	
	// Enemies more than this many levels below the player give less XP.
	private const int XP_LEVEL_GRACE = 5;
	#endregion
	
	#region Actor variables
	private bool _initialized;
	private bool _resumeSavedQuest;
	private DataPack_Stats.MiniQuestContainer[] _savedMiniQuests;
	
	private InvStorage _storage;
	private InvEquipment _equipment;
	private LootCache _lootCache;
	private InvRechargeablePotion _potion;
	
	private int _currentXp;
	private Constants.Difficulty _highestDifficulty = Constants.Difficulty.NORMAL;
	private int _highestArenaWave;
	
	private int _staminaRemaining = MAX_STAMINA;
	private DateTime _staminaCountdownEnd;
	
	private List<int> _normalWaypoints;
	private List<int> _hardWaypoints;
	private List<int> _veryHardWaypoints;
	#endregion
	
	#region Movement Variables
	private Vector3 _moveDirection = Vector3.forward;
	private Vector3 _lookDirection = Vector3.forward;
	private float _moveAmount;
	private float _speed;
	private bool _lookDirLocked;
	private bool _cannotBeHit;
	private bool _preventIdle;
	private float _idleTime;
	#endregion
	
	#region Portal Variables
	private bool _isPortingOut;
	private float _portalTimeRemaining;
	private bool _hasActivePortal;
	private int _portalLevel;
	private Vector3 _portalPosition;
	#endregion
	
	#region Ability Variables
	private List<PlayerAbility> _allAbilities;
	private PlayerAbility_Active[] _equippedActives;
	private PlayerAbility_Passive[] _equippedPassives;
	
	private PlayerAbility_Active _activeAbility;
	private PlayerAbility_Active _queuedAbility;
	#endregion
	
	#region Character Stat Crap
	private bool _disableEnergyRegen;
	private List<AffixType> _statsChanged;
	#endregion
	
	#region Gear Crap
	private Dictionary<ItemSlot, GameObject> _equippedRenders;
	private bool _weaponsDrawn = true;
	#endregion
	
	#region Accessors
	public PlayerActorStats PlayerStats
	{
		get { return (PlayerActorStats)_stats; }
	}
	
	public InvStorage storage
	{
		get { return _storage; }
	}
	
	public InvEquipment equipment
	{
		get { return _equipment; }
	}
	
	public LootCache lootCache
	{
		get { return _lootCache; }
	}
	
	public InvRechargeablePotion Potion
	{
		get { return _potion; }
	}
	
	public Constants.Difficulty highestDifficulty
	{
		get { return _highestDifficulty; }
		set { _highestDifficulty = value; }
	}
	
	public int highestArenaWave
	{
		get { return _highestArenaWave; }
		set { _highestArenaWave = value; }
	}
	
	public int staminaRemaining
	{
		get { return _staminaRemaining; }
	}
	
	public int maxStamina
	{
		get { return MAX_STAMINA; }
	}
	
	public bool staminaIsFull
	{
		get { return _staminaRemaining >= MAX_STAMINA; }
	}
	
	/// <summary>
	/// When the point being recharged now comes back. Meaningless while stamina is full.
	/// </summary>
	public DateTime staminaCountdownEnd
	{
		get { return _staminaCountdownEnd; }
	}
	
	/// <summary>
	/// Progress of the point being recharged, from 0 (just started) to 1 (about to come back).
	/// </summary>
	public float staminaTimerNormalized
	{
		get
		{
			if(staminaIsFull)
			{
				return 1.0f;
			}
			double remaining = (_staminaCountdownEnd - TimeManager.currentTime).TotalMinutes;
			return Mathf.Clamp01(1.0f - (float)(remaining / STAMINA_RECHARGE_MINUTES));
		}
	}
	
	/// <summary>
	/// Time until the next stamina point as mm:ss, or h:mm:ss from an hour up.
	/// </summary>
	public string staminaRechargeTimeRemaining_formatted
	{
		get
		{
			TimeSpan remaining = staminaIsFull ? TimeSpan.Zero : _staminaCountdownEnd - TimeManager.currentTime;
			if(remaining < TimeSpan.Zero)
			{
				remaining = TimeSpan.Zero;
			}
			if(remaining.Hours > 0)
			{
				return string.Format("{0}:{1:D2}:{2:D2}", remaining.Hours, remaining.Minutes, remaining.Seconds);
			}
			return string.Format("{0:D2}:{1:D2}", remaining.Minutes, remaining.Seconds);
		}
	}
	
	public bool HasActivePortal
	{
		get { return _hasActivePortal; }
	}
	
	public bool IsPortingOut
	{
		get { return _isPortingOut; }
	}
	
	public bool CannotBeHit
	{
		get { return _cannotBeHit; }
		set { _cannotBeHit = value; }
	}
	
	/// <summary>
	/// While set, the player keeps the weapons drawn instead of putting them away when idle.
	/// </summary>
	public bool preventIdle
	{
		get { return _preventIdle; }
		set
		{
			_preventIdle = value;
			_idleTime = 0.0f;
		}
	}
	
	public float MaxMovementSpeed
	{
		get
		{
			if(_freezeMovement)
			{
				return 0.0f;
			}
			// MovementSpeed is a percentage, so 100 means the default run speed.
			return Constants.playerRunSpeed * (_stats.MovementSpeed / 100.0f);
		}
	}
	
	/// <summary>
	/// The speed the player is moving at this frame; 0 when standing.
	/// </summary>
	public float Speed
	{
		get { return _speed; }
	}
	
	public Vector3 LookDirection
	{
		get { return _lookDirection; }
	}
	
	private bool IsSlowed
	{
		get { return Stats.MovementSpeed < 100.0f; }
	}
	
	private HeadsUpDisplay Hud
	{
		get
		{
			InterfaceManager im = InterfaceManager.GetInstance();
			return im != null ? im.HUD : null;
		}
	}
	#endregion
	
	#region Initialize
	/// <summary>
	/// Runs on every level load (ActorManager.Initialize). The first call builds the player from
	/// SaveData; every call places the player at ActorManager.SpawnPoint and re-applies the
	/// permanent buffs that the level load cleared.
	/// </summary>
	public override void Initialize()
	{
		bool firstInitialize = !_initialized;
		if(firstInitialize)
		{
			_statsChanged = new List<AffixType>();
			_equippedRenders = new Dictionary<ItemSlot, GameObject>();
			_equippedActives = new PlayerAbility_Active[NUM_ACTIVE_SLOTS];
			_equippedPassives = new PlayerAbility_Passive[NUM_PASSIVE_SLOTS];
			
			LoadStats(SaveData.statsData);
		}
		
		// Sets the nav agent and animations, and creates the abilities on the first call.
		base.Initialize();
		
		if(firstInitialize)
		{
			LoadAbilities(SaveData.statsData);
			LoadInventory(SaveData.inventoryData);
			LoadEquipment(SaveData.equipmentData);
			
			_currentHealth = _stats.MaxHealth;
			_currentEnergy = PlayerStats.MaxEnergy;
			_initialized = true;
			
			// The player lives through level loads; GameManager destroys it on reload or quit.
			transform.parent = null;
			DontDestroyOnLoad(gameObject);
		}
		
		_rotateSpeed = 10.0f;
		_moveAmount = 0.0f;
		_speed = 0.0f;
		
		PlaceAtSpawnPoint();
		
		// The level load cleared every status effect, so the gear and passive buffs are applied
		// again, and the abilities reload the resources and effects the load released.
		ApplyBuffForArmorSet();
		ApplyBuffForWeaponLoadout();
		if(!firstInitialize)
		{
			ReequipAbilities();
		}
		
		SwapAnimSet();
		if(Constants.IsTownMap())
		{
			SheatheWeapons();
		}
		else
		{
			DrawWeapons();
		}
		
		if(minimapIcon)
		{
			minimapIcon.SetActive(true);
		}
		
		UpdateHud();
	}
	
	/// <summary>
	/// Runs after every manager is initialized. The first time, it starts the mini-quests with
	/// their saved progress and resumes the saved quest checkpoint of the current difficulty.
	/// </summary>
	public override void PostInitialize()
	{
		base.PostInitialize();
		
		if(!MiniQuestManager.Initialized)
		{
			MiniQuestManager.Initialize(_savedMiniQuests);
			_savedMiniQuests = null;
		}
		
		if(_resumeSavedQuest)
		{
			_resumeSavedQuest = false;
			
			// The quest manager starts at NOTHING; the checkpoint is begun from there, so the
			// quest knows it is resuming rather than being handed on.
			if(QuestManager.currentQuestObjective == QuestManager.QuestObjective.NOTHING)
			{
				QuestManager.QuestObjective checkpoint = GetQuestCheckpoint();
				if(checkpoint != QuestManager.QuestObjective.NOTHING)
				{
					QuestManager.BeginObjective(checkpoint);
				}
			}
		}
		
		InterfaceManager.GetInstance().HUD.UpdateAllAbilityIcons();
	}
	
	/// <summary>
	/// Stats, XP, waypoints, stamina, statistics and the quest checkpoints from the save, or a
	/// fresh level 1 character when there is none.
	/// </summary>
	private void LoadStats(DataPack_Stats data)
	{
		_normalWaypoints = new List<int>();
		_hardWaypoints = new List<int>();
		_veryHardWaypoints = new List<int>();
		
		if(data == null)
		{
			// A new character is a level 1 character with its first ability points, the same as
			// one loaded at level 1, so saving and loading changes nothing.
			_stats = new PlayerActorStats(this, 1);
			_potion = new InvRechargeablePotion();
			_staminaRemaining = MAX_STAMINA;
			_staminaCountdownEnd = TimeManager.currentTime;
			_potion.SetOwner(this);
			return;
		}
		
		_stats = new PlayerActorStats(this, data.level);
		_currentXp = Mathf.Max(data.xp, 0);
		_potion = data.potion != null ? data.potion : new InvRechargeablePotion();
		_potion.SetOwner(this);
		
		if(data.normalWaypointsFound != null)
		{
			_normalWaypoints.AddRange(data.normalWaypointsFound);
		}
		if(data.hardWaypointsFound != null)
		{
			_hardWaypoints.AddRange(data.hardWaypointsFound);
		}
		if(data.veryHardWaypointsFound != null)
		{
			_veryHardWaypoints.AddRange(data.veryHardWaypointsFound);
		}
		
		PlayerActorStats stats = PlayerStats;
		stats.NumberOfRespecsPurchased = data.numRespecs;
		stats.TotalDeaths = data.totalDeaths;
		stats.TotalEnemiesKilled = data.totalEnemiesKilled;
		stats.TotalElitesKilled = data.totalElitesKilled;
		stats.TotalJungleBossKills = data.totalJungleBossKills;
		stats.TotalDesertBossKills = data.totalDesertBossKills;
		stats.TotalCaveBossKills = data.totalCaveBossKills;
		stats.TotalFinalBossKills = data.totalFinalBossKills;
		stats.TotalGoldAcquired = data.totalGoldAcquired;
		stats.TotalEpicItemsDropped = data.totalEpicItemsDropped;
		stats.TotalRareItemsDropped = data.totalRareItemsDropped;
		stats.HighestNonCrit = data.highestNonCrit;
		stats.HighestCrit = data.highestCrit;
		stats.SkippedTutorial = data.skippedTutorial;
		stats.NextDailyReward = data.nextDailyReward;
		stats.TotalDailyRewardsClaimed = data.totalDailyRewardsClaimed;
		
		_highestDifficulty = data.highestDifficulty;
		_highestArenaWave = data.highestArenaWave;
		
		_staminaRemaining = Mathf.Clamp(data.stamina, 0, MAX_STAMINA);
		_staminaCountdownEnd = data.staminaCountdown;
		
		if(data.hasMadePurchase)
		{
			Constants.HAS_MADE_PURCHASE = true;
		}
		
		// Notifications scheduled by the previous session are remembered so they can be
		// cancelled.
		if(data.notificationIDs != null)
		{
			for(int i = 0; i < data.notificationIDs.Length; ++i)
			{
				if(!NotificationManager.NotificationIDs.Contains(data.notificationIDs[i]))
				{
					NotificationManager.NotificationIDs.Add(data.notificationIDs[i]);
				}
			}
		}
		
		QuestManager.checkpointObjective_normal = data.savedObjective;
		QuestManager.checkpointObjective_hard = data.savedObjective_hard;
		QuestManager.checkpointObjective_veryHard = data.savedObjective_veryHard;
		
		_savedMiniQuests = data.miniquests;
		_resumeSavedQuest = true;
	}
	
	/// <summary>
	/// Unlocks and levels the saved abilities (spending the points they cost, so the unspent
	/// points come out as saved) and equips the saved ones. A new character gets the first
	/// primary in slot 0.
	/// </summary>
	private void LoadAbilities(DataPack_Stats data)
	{
		if(data == null)
		{
			PlayerAbility_Active_Primary[] primaries = GetAllPrimaryAbilities();
			if(primaries.Length > 0)
			{
				EquipActiveAbility(0, primaries[0]);
			}
			return;
		}
		
		RestoreAbilityLevels(data.unlockedActiveAbilities);
		RestoreAbilityLevels(data.unlockedPassiveAbilities);
		
		if(data.equippedActiveAbilities != null)
		{
			for(int i = 0; i < data.equippedActiveAbilities.Length && i < NUM_ACTIVE_SLOTS; ++i)
			{
				PlayerAbility_Active active = FindAbility(data.equippedActiveAbilities[i]) as PlayerAbility_Active;
				if(active != null && active.IsUnlocked)
				{
					EquipActiveAbility(i, active);
				}
			}
		}
		
		if(data.equippedPassiveAbilities != null)
		{
			for(int i = 0; i < data.equippedPassiveAbilities.Length && i < NUM_PASSIVE_SLOTS; ++i)
			{
				PlayerAbility_Passive passive = FindAbility(data.equippedPassiveAbilities[i]) as PlayerAbility_Passive;
				if(passive != null && passive.IsUnlocked)
				{
					EquipPassiveAbility(i, passive);
				}
			}
		}
		
		// Every character has a primary attack.
		if(_equippedActives[0] == null)
		{
			PlayerAbility_Active_Primary[] primaries = GetAllPrimaryAbilities();
			if(primaries.Length > 0)
			{
				EquipActiveAbility(0, primaries[0]);
			}
		}
	}
	
	private void RestoreAbilityLevels(DataPack_Stats.UnlockedAbilityContainer[] unlocked)
	{
		if(unlocked == null)
		{
			return;
		}
		
		for(int i = 0; i < unlocked.Length; ++i)
		{
			if(unlocked[i] == null)
			{
				continue;
			}
			
			PlayerAbility ability = FindAbility(unlocked[i].key);
			if(ability == null)
			{
				ability = FindAbility(unlocked[i].name);
			}
			if(ability == null)
			{
				continue;
			}
			
			// Primaries start unlocked and cost nothing.
			if(!ability.IsUnlocked)
			{
				ability.Unlock();
			}
			for(int level = ability.CurrentLevel; level < unlocked[i].level; ++level)
			{
				if(!ability.Upgrade())
				{
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Finds an ability by its key, or by its shown name for saves written before keys existed.
	/// </summary>
	private PlayerAbility FindAbility(string keyOrName)
	{
		if(string.IsNullOrEmpty(keyOrName) || _allAbilities == null)
		{
			return null;
		}
		
		for(int i = 0; i < _allAbilities.Count; ++i)
		{
			if(_allAbilities[i].Key == keyOrName)
			{
				return _allAbilities[i];
			}
		}
		for(int i = 0; i < _allAbilities.Count; ++i)
		{
			if(_allAbilities[i].Name == keyOrName)
			{
				return _allAbilities[i];
			}
		}
		return null;
	}
	
	private void LoadInventory(DataPack_Inventory data)
	{
		_storage = data != null ? new InvStorage(data) : new InvStorage();
		_lootCache = new LootCache();
	}
	
	/// <summary>
	/// Equips the saved gear and marks the gear tiers the player has seen; a new character gets
	/// the starting sword and shield.
	/// </summary>
	private void LoadEquipment(DataPack_Equipment data)
	{
		if(data == null)
		{
			_equipment = new InvEquipment();
			_equipment.Equip(CreateStartingWeapon(HeldItemType.ONE_HAND_SWORD), ItemSlot.MainHand);
			_equipment.Equip(CreateStartingWeapon(HeldItemType.SHIELD), ItemSlot.OffHand);
			return;
		}
		
		// Equipping the saved gear reports every item and gem back through OnEquip.
		_equipment = new InvEquipment(data);
		
		if(data.seenArmor != null)
		{
			for(int i = 0; i < data.seenArmor.Length; ++i)
			{
				LootManager.ArmorTierContainer tier = InvEquipmentItem.GetArmorTierContainer(data.seenArmor[i].tier);
				if(tier != null)
				{
					tier.SetDropAsSeen(data.seenArmor[i].slot);
				}
			}
		}
		
		if(data.seenWeapons != null)
		{
			for(int i = 0; i < data.seenWeapons.Length; ++i)
			{
				LootManager.WeaponContainer weapon = GetWeaponContainer(data.seenWeapons[i].heldType);
				if(weapon != null)
				{
					weapon.SetDropAsSeen(data.seenWeapons[i].tier);
				}
			}
		}
	}
	
	private InvHeldEquipmentItem CreateStartingWeapon(HeldItemType heldType)
	{
		// Starting gear is common, item level 1 and always the first model.
		InvHeldEquipmentItem item = LootManager.RollNewHeldItem(1, LootManager.ItemQuality.Common, heldType, 0);
		item.isStartingGear = true;
		item.name = LootManager.GenerateName(item, item.itemLevel);
		return item;
	}
	
	private static LootManager.WeaponContainer GetWeaponContainer(HeldItemType heldType)
	{
		switch(heldType)
		{
			case HeldItemType.ONE_HAND_SWORD: return LootManager.oneHandSwords;
			case HeldItemType.SHIELD: return LootManager.shields;
			case HeldItemType.TWO_HAND_MACE: return LootManager.twoHandMaces;
			case HeldItemType.TWO_HAND_SWORD: return LootManager.twoHandSwords;
			case HeldItemType.STAFF: return LootManager.staves;
			case HeldItemType.WAND: return LootManager.wands;
		}
		return null;
	}
	
	/// <summary>
	/// Creates every ability the player can learn, once; they keep their levels for the rest of
	/// the session.
	/// </summary>
	protected override void InitializeAbilities()
	{
		if(_allAbilities != null)
		{
			return;
		}
		
		_allAbilities = new List<PlayerAbility>
		{
			// Strength
			new PlayerAbility_Active_Str_MightyStrike(this),
			new PlayerAbility_Active_Str_Whirlwind(this),
			new PlayerAbility_Active_Str_Charge(this),
			new PlayerAbility_Active_Str_PowerThrough(this),
			new PlayerAbility_Active_Str_Intimidate(this),
			new PlayerAbility_Active_Str_AgainstAllOdds(this),
			new PlayerAbility_Active_Str_Obliterate(this),
			new PlayerAbility_Passive_Str_RiddleOfSteel(this),
			new PlayerAbility_Passive_Str_Bloodlust(this),
			new PlayerAbility_Passive_Str_NoMercy(this),
			
			// Dexterity
			new PlayerAbility_Active_Dex_SwiftStrike(this),
			new PlayerAbility_Active_Dex_Evasion(this),
			new PlayerAbility_Active_Dex_Flurry(this),
			new PlayerAbility_Active_Dex_SleepingDart(this),
			new PlayerAbility_Active_Dex_PoisonDagger(this),
			new PlayerAbility_Active_Dex_Blur(this),
			new PlayerAbility_Active_Dex_Backstab(this),
			new PlayerAbility_Passive_Dex_OpenWounds(this),
			new PlayerAbility_Passive_Dex_DeathDance(this),
			new PlayerAbility_Passive_Dex_Cunning(this),
			
			// Intelligence
			new PlayerAbility_Active_Int_Fireball(this),
			new PlayerAbility_Active_Int_Heal(this),
			new PlayerAbility_Active_Int_AcidBurn(this),
			new PlayerAbility_Active_Int_Icicles(this),
			new PlayerAbility_Active_Int_WindStorm(this),
			new PlayerAbility_Active_Int_DeathVial(this),
			new PlayerAbility_Active_Int_Vortex(this),
			new PlayerAbility_Passive_Int_QuickRecovery(this),
			new PlayerAbility_Passive_Int_Clarity(this),
			new PlayerAbility_Passive_Int_Harmony(this),
		};
	}
	
	protected override void InitializeAnimations()
	{
		ANIM_IDLE = "1H_Idle";
		ANIM_MOVEMENT = "1H_Run";
		ANIM_HIT_REACTION = "HitReaction1";
		ANIM_STUNNED = "Stunned";
		ANIM_DEATH_01 = "1H_Kneel";
		
		// The clips keep their layers across level loads.
		if(_initialized)
		{
			return;
		}
		
		// Death and kneeling override attacks and casts, which override hit reactions.
		AnimationComponent[ANIM_HIT_REACTION].layer = 1;
		AnimationComponent[ANIM_STUNNED].layer = 4;
		
		// Attacks and casts play on the upper body only, so the legs keep running.
		string[] upperBody =
		{
			"1H_Attack_1", "2H_Attack_1", "DW_Attack_1",
			"1H_Attack_2", "2H_Attack_2", "DW_Attack_2",
			"1H_Attack_3", "2H_Attack_3", "DW_Attack_3",
			"1H_Cast", "2H_Cast", "DW_Cast",
			"1H_Charge", "2H_Charge", "DW_Charge",
			"Toss"
		};
		for(int i = 0; i < upperBody.Length; ++i)
		{
			AnimationComponent[upperBody[i]].layer = 3;
			AnimationComponent[upperBody[i]].blendMode = AnimationBlendMode.Blend;
			AnimationComponent[upperBody[i]].AddMixingTransform(chest);
		}
		AnimationComponent["Toss"].speed = 2.0f;
		
		string[] fullBody =
		{
			"1H_Obliterate", "2H_Obliterate", "DW_Obliterate",
			"1H_Roll", "2H_Roll", "DW_Roll",
			"1H_Whirlwind", "2H_Whirlwind", "DW_Whirlwind",
			"Roar_1H", "Roar_2H", "Roar_DW",
			"Backstab_1H", "Backstab_2H", "Backstab_DW",
			"Throw", "Flurry"
		};
		for(int i = 0; i < fullBody.Length; ++i)
		{
			AnimationComponent[fullBody[i]].layer = 3;
		}
		AnimationComponent["1H_Roll"].speed = 2.0f;
		AnimationComponent["2H_Roll"].speed = 2.0f;
		AnimationComponent["DW_Roll"].speed = 2.0f;
		
		string[] kneel =
		{
			"1H_Kneel", "1H_Kneel_To_Standing", "1H_Kneel_To_Death",
			"2H_Kneel", "2H_Kneel_To_Standing", "2H_Kneel_To_Death",
			"DW_Kneel", "DW_Kneel_To_Standing", "DW_Kneel_To_Death"
		};
		for(int i = 0; i < kneel.Length; ++i)
		{
			AnimationComponent[kneel[i]].layer = 5;
		}
	}
	
	/// <summary>
	/// Puts the player at the spawn point that the level change asked for (ActorManager.SpawnPoint).
	/// </summary>
	private void PlaceAtSpawnPoint()
	{
		Vector3 position = transform.position;
		Quaternion rotation = transform.rotation;
		bool found = false;
		
		if(ActorManager.SpawnPoint == Constants.SpawnLocation.PORTAL_LOCATION && _hasActivePortal && _portalLevel == Application.loadedLevel)
		{
			// Back through the town portal: the portal closes behind the player.
			position = _portalPosition;
			found = true;
			_hasActivePortal = false;
		}
		else if(Constants.Instance != null)
		{
			// Reaching a level another way closes the portal back from town.
			if(!Constants.IsTownMap())
			{
				_hasActivePortal = false;
			}
			
			Transform spawn = null;
			switch(ActorManager.SpawnPoint)
			{
				case Constants.SpawnLocation.NEXT_LEVEL_BORDER:
					spawn = Constants.Instance.spawnPoint_levelBorder_next;
				break;
				case Constants.SpawnLocation.PREV_LEVEL_BORDER:
					spawn = Constants.Instance.spawnPoint_levelBorder_prev;
				break;
			}
			if(spawn == null)
			{
				spawn = Constants.Instance.spawnPoint_waypoint;
			}
			if(spawn != null)
			{
				position = spawn.position;
				rotation = spawn.rotation;
				found = true;
			}
		}
		
		if(_navAgent != null)
		{
			_navAgent.enabled = false;
		}
		if(found)
		{
			transform.position = position;
			transform.rotation = rotation;
		}
		_lookDirection = transform.forward;
		_lookDirection.y = 0.0f;
		if(_lookDirection == Vector3.zero)
		{
			_lookDirection = Vector3.forward;
		}
		_moveDirection = _lookDirection;
		
		if(_navAgent != null)
		{
			_navAgent.enabled = true;
			_navAgent.updateRotation = false;
			_navAgent.Warp(transform.position);
		}
	}
	
	/// <summary>
	/// Re-equips the equipped abilities after a level load. An active's Equip only reloads what is
	/// missing; a passive is unequipped first so it does not listen twice.
	/// </summary>
	private void ReequipAbilities()
	{
		for(int i = 0; i < _equippedActives.Length; ++i)
		{
			if(_equippedActives[i] != null)
			{
				_equippedActives[i].Equip();
			}
		}
		for(int i = 0; i < _equippedPassives.Length; ++i)
		{
			if(_equippedPassives[i] != null)
			{
				_equippedPassives[i].Unequip();
				_equippedPassives[i].Equip();
			}
		}
	}
	
	private QuestManager.QuestObjective GetQuestCheckpoint()
	{
		switch(Constants.gameDifficulty)
		{
			case Constants.Difficulty.HARD:
				return QuestManager.checkpointObjective_hard;
			case Constants.Difficulty.VERY_HARD:
				return QuestManager.checkpointObjective_veryHard;
			default:
				return QuestManager.checkpointObjective_normal;
		}
	}
	#endregion
	
	#region Level Loading
	/// <summary>
	/// Called before a level change: everything in progress stops, and the nav agent is switched
	/// off until the next level places the player.
	/// </summary>
	public void PreLoadLevel()
	{
		StopPortal();
		DequeueAbility();
		if(_activeAbility != null)
		{
			EndActiveAbility();
		}
		StopAllMovement();
		
		if(_navAgent != null)
		{
			_navAgent.enabled = false;
		}
	}
	
	/// <summary>
	/// Called once the new level is in: travelling there costs its stamina, except through the
	/// town portal.
	/// </summary>
	public void PostLoadLevel()
	{
		if(!Constants.STAMINA_DISABLED && ActorManager.SpawnPoint != Constants.SpawnLocation.PORTAL_LOCATION)
		{
			ConsumeStamina(Constants.GetStaminaCost());
		}
		
		UpdateHud();
	}
	#endregion
	
	#region MonoBehaviour Overrides
	public override void Tick(float deltaTime)
	{
		base.Tick(deltaTime);
		
		if(!_initialized)
		{
			return;
		}
		
		TickStamina();
		
		if(_isDead)
		{
			return;
		}
		
		_currentHealth = Mathf.Min(_currentHealth + PlayerStats.HP_Regen * deltaTime, _stats.MaxHealth);
		if(!_disableEnergyRegen)
		{
			_currentEnergy = Mathf.Min(_currentEnergy + PlayerStats.Energy_Regen * deltaTime, PlayerStats.MaxEnergy);
		}
		
		// Stat changes are merged by OnStatChanged and raised once per tick.
		if(_statsChanged.Count > 0)
		{
			HandleChangedStats();
			_statsChanged.Clear();
		}
		
		TickAbilities(deltaTime);
		TickMovement(deltaTime);
		TickPortal(deltaTime);
		TickIdle(deltaTime);
		
		InterfaceManager.GetInstance().HUD.SetHealthBarValue(FuzzyLogic.IsItMax(_currentHealth, 0.0f, _stats.MaxHealth));
		InterfaceManager.GetInstance().HUD.SetEnergyBarValue(_currentEnergy, PlayerStats.MaxEnergy);
	}
	
	private void TickAbilities(float deltaTime)
	{
		for(int i = 0; i < _equippedActives.Length; ++i)
		{
			// The running ability counts its own time in ActiveTick.
			if(_equippedActives[i] != null && _equippedActives[i] != _activeAbility)
			{
				_equippedActives[i].IdleTick(deltaTime);
			}
		}
		
		// A stun cuts the running ability short and keeps new ones from starting.
		if(IsStunned())
		{
			if(_activeAbility != null)
			{
				EndActiveAbility();
			}
			return;
		}
		
		if(_activeAbility != null)
		{
			if(_activeAbility.IsFinished)
			{
				EndActiveAbility();
			}
			else
			{
				_activeAbility.ActiveTick(deltaTime);
			}
		}
		
		// The queued ability keeps firing while it stays queued (the button is held) and can be
		// used.
		if(_activeAbility == null && _queuedAbility != null && _queuedAbility.CanUseAbility)
		{
			StartAbility(_queuedAbility);
		}
	}
	
	private void StartAbility(PlayerAbility_Active ability)
	{
		StopPortal();
		_idleTime = 0.0f;
		_activeAbility = ability;
		_activeAbility.OnActivate();
	}
	
	private void EndActiveAbility()
	{
		PlayerAbility_Active ended = _activeAbility;
		_activeAbility = null;
		ended.OnDeactivate();
		
		if(onAbilityEndEvent != null)
		{
			onAbilityEndEvent(ended);
		}
	}
	
	private void TickMovement(float deltaTime)
	{
		_speed = 0.0f;
		
		// While a cutscene walks the player along a nav path, the path drives the player and the
		// run animation.
		if(_navAgent != null && _navAgent.enabled && _navAgent.hasPath)
		{
			_speed = _navAgent.speed;
			return;
		}
		
		if(!IsStunned() && _moveAmount > 0.0f && !_freezeMovement && _navAgent != null && _navAgent.enabled)
		{
			_speed = MaxMovementSpeed * _moveAmount;
			if(_activeAbility != null)
			{
				_speed *= _activeAbility.MovementSpeedCoeffecient;
			}
			if(_speed > 0.0f)
			{
				MoveNavAgent(_moveDirection * _speed * deltaTime);
			}
		}
		
		if(!IsStunned())
		{
			RotateToward(_lookDirection, deltaTime);
		}
		
		if(AnimationComponent)
		{
			if(_speed > 0.0f)
			{
				if(!AnimationComponent.IsPlaying(ANIM_MOVEMENT))
				{
					AnimationComponent.CrossFade(ANIM_MOVEMENT, 0.2f);
				}
				// The run follows the speed, so the feet keep in step with the ground.
				AnimationComponent[ANIM_MOVEMENT].speed = FuzzyLogic.IsItMax(_speed, 0.0f, Constants.playerRunSpeed);
			}
			else if(!IsStunned() && !AnimationComponent.IsPlaying(ANIM_IDLE))
			{
				AnimationComponent.CrossFade(ANIM_IDLE, 0.2f);
			}
		}
	}
	
	private void TickIdle(float deltaTime)
	{
		if(_preventIdle || _activeAbility != null || !_weaponsDrawn)
		{
			_idleTime = 0.0f;
			return;
		}
		
		_idleTime += deltaTime;
		if(_idleTime >= SHEATHE_DELAY)
		{
			SheatheWeapons();
		}
	}
	
	/// <summary>
	/// The weapon style decides the run and idle animations; a slowed player walks.
	/// </summary>
	private string GetMovementAnim()
	{
		if(PlayerStats.IsDualWielding)
		{
			return IsSlowed ? "Slow_DW" : "DW_Run";
		}
		else if(PlayerStats.IsUsingTwoHander)
		{
			return IsSlowed ? "Slow_2H" : "2H_Run";
		}
		return IsSlowed ? "Slow_1H" : "1H_Run";
	}
	
	private string GetIdleAnim()
	{
		if(PlayerStats.IsDualWielding)
		{
			return "DW_Idle";
		}
		else if(PlayerStats.IsUsingTwoHander)
		{
			return "2H_Idle";
		}
		return "1H_Idle";
	}
	
	private string GetAnim_AliveToKneel()
	{
		if(PlayerStats.IsUsingTwoHander)
		{
			return "2H_Kneel";
		}
		else if(PlayerStats.IsDualWielding)
		{
			return "DW_Kneel";
		}
		return "1H_Kneel";
	}
	
	private string GetAnim_KneelToStand()
	{
		if(PlayerStats.IsUsingTwoHander)
		{
			return "2H_Kneel_To_Standing";
		}
		else if(PlayerStats.IsDualWielding)
		{
			return "DW_Kneel_To_Standing";
		}
		return "1H_Kneel_To_Standing";
	}
	
	private void SwapAnimSet()
	{
		ANIM_MOVEMENT = GetMovementAnim();
		ANIM_IDLE = GetIdleAnim();
		ANIM_DEATH_01 = GetAnim_AliveToKneel();
		
		if(AnimationComponent && !_isDead)
		{
			AnimationComponent.CrossFade(_speed > 0.0f ? ANIM_MOVEMENT : ANIM_IDLE, 0.2f);
		}
	}
	#endregion
	
	#region Movement
	/// <summary>
	/// Joystick input (InputManager passes the left stick while the joystick is enabled): the
	/// direction to run and look in, and how far the stick is pushed, which sets the speed.
	/// </summary>
	public void SetMoveParams(VirtualJoystick.JoystickData data)
	{
		if(data == null || _isDead)
		{
			return;
		}
		
		_moveAmount = data.maxDistance > 0.0f ? Mathf.Clamp01(data.currentDistance / data.maxDistance) : 0.0f;
		
		Vector3 direction = data.direction;
		direction.y = 0.0f;
		if(direction != Vector3.zero)
		{
			direction = direction.normalized;
			_moveDirection = direction;
			if(!_lookDirLocked)
			{
				_lookDirection = direction;
			}
		}
		
		// Running off interrupts the portal cast.
		if(_moveAmount > 0.0f && _isPortingOut)
		{
			StopPortal();
		}
	}
	
	/// <summary>
	/// Faces the player along a direction; snapRotation turns at once instead of over the next
	/// frames.
	/// </summary>
	public void SetLookDirection(Vector3 direction, bool snapRotation = false)
	{
		direction.y = 0.0f;
		if(direction == Vector3.zero)
		{
			return;
		}
		
		_lookDirection = direction.normalized;
		if(snapRotation)
		{
			SetRotation(Quaternion.LookRotation(_lookDirection), true);
		}
	}
	
	/// <summary>
	/// While locked, the joystick moves the player without turning it; abilities still set the
	/// look direction.
	/// </summary>
	public void LockLookDir(bool locked)
	{
		_lookDirLocked = locked;
	}
	
	/// <summary>
	/// Sets the rotation; with updateLookDirection the player keeps facing that way afterwards
	/// instead of turning back to the previous look direction.
	/// </summary>
	public void SetRotation(Quaternion rotation, bool freezeOverride, bool updateLookDirection)
	{
		SetRotation(rotation, freezeOverride);
		if(updateLookDirection)
		{
			Vector3 forward = rotation * Vector3.forward;
			forward.y = 0.0f;
			if(forward != Vector3.zero)
			{
				_lookDirection = forward.normalized;
			}
		}
	}
	
	public void StopAllMovement()
	{
		_moveAmount = 0.0f;
		_speed = 0.0f;
		
		if(_navAgent != null && _navAgent.enabled && _navAgent.hasPath)
		{
			_navAgent.Stop();
			_navAgent.ResetPath();
		}
		
		if(AnimationComponent && !_isDead && !string.IsNullOrEmpty(ANIM_IDLE))
		{
			AnimationComponent.CrossFade(ANIM_IDLE, 0.2f);
		}
	}
	
	public override void Knockback(Vector3 direction, float distance, float duration, DelegateBank.Void_CombatActor onFinish = null, bool stunDuringMovement = true, bool adjustRotation = true)
	{
		// Knockback is ignored while the player cannot be hit.
		if(!CannotBeHit)
		{
			base.Knockback(direction, distance, duration, onFinish, stunDuringMovement, adjustRotation);
			// The player keeps facing against the push afterwards.
			if(adjustRotation && !_lookDirLocked && !IsKnockbackImmune)
			{
				SetLookDirection(-direction);
			}
		}
	}
	#endregion
	
	#region Weapons
	public void DrawWeapons()
	{
		_idleTime = 0.0f;
		if(!_weaponsDrawn)
		{
			_weaponsDrawn = true;
			PlaceWeapon(ItemSlot.MainHand);
			PlaceWeapon(ItemSlot.OffHand);
		}
	}
	
	public void SheatheWeapons()
	{
		if(_weaponsDrawn)
		{
			_weaponsDrawn = false;
			PlaceWeapon(ItemSlot.MainHand);
			PlaceWeapon(ItemSlot.OffHand);
		}
	}
	
	/// <summary>
	/// Rebuilds the models of every equipped item, for example after reforging cleared their
	/// attachments.
	/// </summary>
	public void ReloadAllEquipmentAttachments()
	{
		if(_equipment == null)
		{
			return;
		}
		
		ItemSlot[] slots = { ItemSlot.MainHand, ItemSlot.OffHand, ItemSlot.Helm, ItemSlot.Chest, ItemSlot.Gloves, ItemSlot.Legs, ItemSlot.Boots };
		for(int i = 0; i < slots.Length; ++i)
		{
			InvEquipmentItem item = _equipment.GetItemFromSlot(slots[i]);
			if(item != null && item.displayAttachment)
			{
				ShowItem(item, slots[i]);
			}
			else
			{
				HideItem(slots[i]);
			}
		}
	}
	
	private void ShowItem(InvEquipmentItem item, ItemSlot slot)
	{
		if(item == null || slot == ItemSlot.None)
		{
			return;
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
	
	private void HideItem(ItemSlot slot)
	{
		if(slot == ItemSlot.None)
		{
			return;
		}
		// Armour slots fall back to the default look; other slots show nothing.
		ShowArmor(null, slot);
	}
	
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
					attachment = LootManager.defaultGearRef.GetAttachment(slot);
				break;
			}
		}
		
		if(attachment)
		{
			GameObject go = (GameObject)Instantiate(attachment);
			SkinnedMeshRenderer skinnedMesh = go.GetComponentInChildren<SkinnedMeshRenderer>();
			if(skinnedMesh != null)
			{
				// The skinned mesh moves onto the player's rig; the temporary copy goes.
				SetRenderFromSlot(slot, SoldaTia.ProcessBonedObject(skinnedMesh, gameObject, true, lightprobeAnchor));
				Destroy(go);
			}
			else
			{
				go.transform.parent = transform;
				SetRenderFromSlot(slot, go);
			}
		}
		else
		{
			SetRenderFromSlot(slot, null);
		}
	}
	
	private void ShowWeapon(UnityEngine.Object attachment, ItemSlot slot, HeldItemType heldType)
	{
		if(attachment == null)
		{
			Debug.LogError("Weapon in slot " + slot + " has no attachment!  Weapon Type: " + heldType);
			SetRenderFromSlot(slot, null);
			return;
		}
		
		GameObject weaponObject = (GameObject)Instantiate(attachment);
		SoldaTia.SetLayerRecursively(weaponObject, gameObject.layer);
		MeshRenderer meshRenderer = weaponObject.GetComponentInChildren<MeshRenderer>();
		if(meshRenderer != null)
		{
			meshRenderer.lightProbeAnchor = lightprobeAnchor;
			meshRenderer.useLightProbes = true;
		}
		
		SetRenderFromSlot(slot, weaponObject);
		PlaceWeapon(slot);
	}
	
	/// <summary>
	/// Puts a weapon model in its hand when drawn, or on the back when sheathed.
	/// </summary>
	private void PlaceWeapon(ItemSlot slot)
	{
		GameObject weaponObject = GetRenderFromSlot(slot);
		if(weaponObject == null)
		{
			return;
		}
		
		HeldItemType heldType = slot == ItemSlot.MainHand ? PlayerStats.MainHandType : PlayerStats.OffHandType;
		
		Transform parent;
		Vector3 position;
		Vector3 rotation;
		
		if(slot == ItemSlot.MainHand)
		{
			if(_weaponsDrawn)
			{
				parent = mainHand;
				switch(heldType)
				{
					case HeldItemType.TWO_HAND_MACE:
					case HeldItemType.TWO_HAND_SWORD:
					case HeldItemType.STAFF:
						position = Constants.TWO_HANDED_RIGHT_HELD_POS;
						rotation = Constants.TWO_HANDED_RIGHT_HELD_ROT;
					break;
					default:
						position = Constants.ONE_HANDED_RIGHT_HELD_POS;
						rotation = Constants.ONE_HANDED_RIGHT_HELD_ROT;
					break;
				}
			}
			else
			{
				parent = chest;
				switch(heldType)
				{
					case HeldItemType.STAFF:
						position = Constants.STAFF_RIGHT_SHEATHED_POS;
						rotation = Constants.STAFF_RIGHT_SHEATHED_ROT;
					break;
					case HeldItemType.TWO_HAND_MACE:
					case HeldItemType.TWO_HAND_SWORD:
						position = Constants.TWO_HANDED_RIGHT_SHEATHED_POS;
						rotation = Constants.TWO_HANDED_RIGHT_SHEATHED_ROT;
					break;
					default:
						position = Constants.ONE_HANDED_RIGHT_SHEATHED_POS;
						rotation = Constants.ONE_HANDED_RIGHT_SHEATHED_ROT;
					break;
				}
			}
		}
		else
		{
			if(_weaponsDrawn)
			{
				parent = offHand;
				switch(heldType)
				{
					case HeldItemType.SHIELD:
						position = Constants.SHIELD_HELD_POS;
						rotation = Constants.SHIELD_HELD_ROT;
					break;
					case HeldItemType.TWO_HAND_MACE:
					case HeldItemType.TWO_HAND_SWORD:
					case HeldItemType.STAFF:
						position = Constants.TWO_HANDED_LEFT_HELD_POS;
						rotation = Constants.TWO_HANDED_LEFT_HELD_ROT;
					break;
					default:
						position = Constants.ONE_HANDED_LEFT_HELD_POS;
						rotation = Constants.ONE_HANDED_LEFT_HELD_ROT;
					break;
				}
			}
			else
			{
				parent = chest;
				switch(heldType)
				{
					case HeldItemType.SHIELD:
						position = Constants.SHIELD_SHEATHED_POS;
						rotation = Constants.SHIELD_SHEATHED_ROT;
					break;
					case HeldItemType.STAFF:
						position = Constants.STAFF_LEFT_SHEATHED_POS;
						rotation = Constants.STAFF_LEFT_SHEATHED_ROT;
					break;
					case HeldItemType.TWO_HAND_MACE:
					case HeldItemType.TWO_HAND_SWORD:
						position = Constants.TWO_HANDED_LEFT_SHEATHED_POS;
						rotation = Constants.TWO_HANDED_LEFT_SHEATHED_ROT;
					break;
					default:
						position = Constants.ONE_HANDED_LEFT_SHEATHED_POS;
						rotation = Constants.ONE_HANDED_LEFT_SHEATHED_ROT;
					break;
				}
			}
		}
		
		weaponObject.transform.parent = parent != null ? parent : transform;
		weaponObject.transform.localPosition = position;
		weaponObject.transform.localRotation = Quaternion.Euler(rotation);
	}
	
	private GameObject GetRenderFromSlot(ItemSlot slot)
	{
		GameObject render = null;
		if(_equippedRenders != null)
		{
			_equippedRenders.TryGetValue(slot, out render);
		}
		return render;
	}
	
	private void SetRenderFromSlot(ItemSlot slot, GameObject item)
	{
		// One model per slot: the previous one is destroyed.
		GameObject existingItem = GetRenderFromSlot(slot);
		if(existingItem != null && existingItem != item)
		{
			Destroy(existingItem);
		}
		_equippedRenders[slot] = item;
	}
	#endregion
	
	#region Equipment Handling
	/// <summary>
	/// Called by InvEquipment for every change of an item or of a socketed gem in a worn item.
	/// </summary>
	public void OnEquip(InvEquipment.OnEquipContainer onEquip)
	{
		if(onEquip == null)
		{
			return;
		}
		
		if(onEquip.oldItem is InvEquipmentItem || onEquip.newItem is InvEquipmentItem)
		{
			OnEquipmentChange(onEquip.slot, onEquip.oldItem as InvEquipmentItem, onEquip.newItem as InvEquipmentItem);
		}
		else if(onEquip.oldItem is InvGem || onEquip.newItem is InvGem)
		{
			OnSocketChange(onEquip.slot, onEquip.oldItem as InvGem, onEquip.newItem as InvGem);
		}
		
		if(onEquip.newItem != null && onEquipItemEvent != null)
		{
			onEquipItemEvent(onEquip.newItem);
		}
	}
	
	private void OnEquipmentChange(ItemSlot slot, InvEquipmentItem oldItem, InvEquipmentItem newItem)
	{
		// The socketed gems are reported separately, as gem changes in the same slot.
		if(oldItem != null && oldItem.affixes != null)
		{
			PlayerStats.DecrementStats(slot, oldItem.affixes.ToArray(), false);
		}
		if(newItem != null && newItem.affixes != null)
		{
			PlayerStats.IncrementStats(slot, newItem.affixes.ToArray(), false);
		}
		
		if(slot == ItemSlot.MainHand || slot == ItemSlot.OffHand)
		{
			InvHeldEquipmentItem newHeld = newItem as InvHeldEquipmentItem;
			if(slot == ItemSlot.MainHand)
			{
				// An empty main hand fights like a one-hand sword.
				PlayerStats.MainHandType = newHeld != null ? newHeld.heldType : HeldItemType.ONE_HAND_SWORD;
				PlayerStats.SetMainHandAttackSpeed(newHeld != null ? newHeld.attackSpeed : 1.0f);
				if(newHeld != null && newHeld.RequiresTwoHands())
				{
					PlayerStats.OffHandType = HeldItemType.NONE;
				}
				else if(_equipment != null)
				{
					// Back from a two-hander, the off hand counts again.
					InvHeldEquipmentItem offHandItem = _equipment.GetItemFromSlot(ItemSlot.OffHand) as InvHeldEquipmentItem;
					PlayerStats.OffHandType = offHandItem != null ? offHandItem.heldType : HeldItemType.NONE;
				}
			}
			else
			{
				PlayerStats.OffHandType = newHeld != null ? newHeld.heldType : HeldItemType.NONE;
				// A shield or an empty off hand adds a neutral attack speed.
				PlayerStats.SetOffHandAttackSpeed(newHeld != null && newHeld.heldType != HeldItemType.SHIELD ? newHeld.attackSpeed : 1.0f);
			}
			
			ApplyBuffForWeaponLoadout();
			SwapAnimSet();
		}
		else
		{
			ApplyBuffForArmorSet();
		}
		
		if(newItem != null && newItem.displayAttachment)
		{
			ShowItem(newItem, slot);
		}
		else
		{
			HideItem(slot);
		}
	}
	
	private void OnSocketChange(ItemSlot slot, InvGem oldGem, InvGem newGem)
	{
		if(oldGem != null && oldGem.affixes != null)
		{
			PlayerStats.DecrementStats(slot, oldGem.affixes.ToArray(), true);
		}
		if(newGem != null && newGem.affixes != null)
		{
			PlayerStats.IncrementStats(slot, newGem.affixes.ToArray(), true);
		}
	}
	
	/// <summary>
	/// The main hand and off hand together grant a loadout buff (staff, two-handers, wand and
	/// sword pairs, shields).
	/// </summary>
	public void ApplyBuffForWeaponLoadout()
	{
		StatusEffectManager.GetInstance().RemoveBuff(this, "weaponLoadout_1");
		StatusEffectManager.GetInstance().RemoveBuff(this, "weaponLoadout_2");
		
		string statID = "weaponLoadout_1";
		
		switch(PlayerStats.MainHandType)
		{
			case HeldItemType.STAFF:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, AffixType.Magic_Damage, 10, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout0"), "+10%")));
			break;
			case HeldItemType.TWO_HAND_MACE:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, AffixType.CritDamage, 50, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout1"), "+50%")));
			break;
			case HeldItemType.TWO_HAND_SWORD:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, AffixType.Physical_Damage, 10, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout2"), "+10%")));
			break;
			case HeldItemType.WAND:
				switch(PlayerStats.OffHandType)
				{
					case HeldItemType.WAND:
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, AffixType.Magic_Attack_Speed, 15, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout3"), "+15%")));
					break;
					case HeldItemType.ONE_HAND_SWORD:
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, AffixType.Physical_Damage, 5, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout4"), "+5%")));
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("weaponLoadout_2", this, AffixType.Magic_Damage, 5, false));
					break;
					case HeldItemType.SHIELD:
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, AffixType.Increased_Dmg_Reduction_Vs_Magic, 10, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout5"), "+10%")));
					break;
				}
			break;
			case HeldItemType.ONE_HAND_SWORD:
				switch(PlayerStats.OffHandType)
				{
					case HeldItemType.WAND:
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, AffixType.Physical_Damage, 5, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout4"), "+5%")));
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("weaponLoadout_2", this, AffixType.Magic_Damage, 5, false));
					break;
					case HeldItemType.ONE_HAND_SWORD:
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, AffixType.Physical_Attack_Speed, 15, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout7"), "+15%")));
					break;
					case HeldItemType.SHIELD:
						StatusEffectManager.GetInstance().AddBuff(new Buff_Stat(statID, this, AffixType.Increased_Dmg_Reduction_Vs_Physical, 10, false, toolTipOverride: string.Format(Localization.instance.Get("weaponLoadout8"), "+10%")));
					break;
				}
			break;
		}
	}
	
	/// <summary>
	/// Five armour pieces of one tier grant that tier's set bonus; anything else grants none.
	/// </summary>
	public void ApplyBuffForArmorSet()
	{
		StatusEffectManager.GetInstance().RemoveBuff(this, "armorSet_Bonus1");
		StatusEffectManager.GetInstance().RemoveBuff(this, "armorSet_Bonus2");
		StatusEffectManager.GetInstance().RemoveBuff(this, "armorSet_Bonus3");
		StatusEffectManager.GetInstance().RemoveBuff(this, "armorSet_Bonus4");
		
		if(_equipment == null)
		{
			return;
		}
		
		ItemSlot[] armorSlots = { ItemSlot.Helm, ItemSlot.Chest, ItemSlot.Gloves, ItemSlot.Legs, ItemSlot.Boots };
		int setTier = -1;
		for(int i = 0; i < armorSlots.Length; ++i)
		{
			InvEquipmentItem piece = _equipment.GetItemFromSlot(armorSlots[i]);
			if(piece == null || (i > 0 && piece.tier != setTier))
			{
				return;
			}
			setTier = piece.tier;
		}
		
		switch(setTier)
		{
			case 0:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Gold("armorSet_Bonus1", this, 20.0f, false, toolTipOverride: "% " + Localization.instance.Get("affix90")));
				break;
			case 1:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Energy_Regen("armorSet_Bonus1", this, 2.0f, toolTipOverride: " " + Localization.instance.Get("affix56")));
				break;
			case 2:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus1", this, AffixType.Movement_Speed, 15.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix127")));
				break;
			case 3:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Boss_Dmg("armorSet_Bonus1", this, 5.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix57")));
				break;
			case 4:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus1", this, AffixType.Strength, 15.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix0")));
				break;
			case 5:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus1", this, AffixType.Intelligence, 15.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix2")));
				break;
			case 6:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus1", this, AffixType.Dexterity, 15.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix1")));
				break;
			case 7:
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus1", this, AffixType.Strength, 10.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix0")));
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus2", this, AffixType.Dexterity, 10.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix1")));
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus3", this, AffixType.Intelligence, 10.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix2")));
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("armorSet_Bonus4", this, AffixType.Vitality, 10.0f, true, toolTipOverride: "% " + Localization.instance.Get("affix3")));
				break;
		}
	}
	#endregion
	
	#region Items
	/// <summary>
	/// Puts an item into storage. Loot is refused when its storage is full; bought items
	/// (ignoreStorageLimit) always go in. Returns whether the item was taken.
	/// </summary>
	public bool PickUpItem(InvBaseItem item, bool ignoreStorageLimit)
	{
		if(item == null || _storage == null)
		{
			return false;
		}
		
		if(item is InvEquipmentItem)
		{
			if(!ignoreStorageLimit && !_storage.HasRoomInEquipmentStorage())
			{
				return false;
			}
		}
		else if(item is InvGem)
		{
			if(!ignoreStorageLimit && !_storage.HasRoomInGemStorage())
			{
				return false;
			}
		}
		else
		{
			// Storage only holds equipment and gems.
			return false;
		}
		
		((InvAffixItem)item).isNew = true;
		_storage.AddItem(item, true);
		
		if(onItemPickedUpEvent != null)
		{
			onItemPickedUpEvent(item);
		}
		return true;
	}
	
	public void OnItemSold(uint price)
	{
		AddGold(price);
		if(onItemSoldEvent != null)
		{
			onItemSoldEvent();
		}
	}
	#endregion
	
	#region Potion
	public InvRechargeablePotion GetPotionInstance()
	{
		return _potion;
	}
	
	/// <summary>
	/// Drinks the potion when it is charged: it heals a share of max health (scaled by potion
	/// effectiveness) and applies its upgraded buffs.
	/// </summary>
	public void ActivatePotion()
	{
		if(_isDead || _potion == null)
		{
			return;
		}
		
		if(_potion.Consume())
		{
			int healing = Mathf.RoundToInt(_stats.MaxHealth * _potion.GetHealAmount() * (PlayerStats.PotionEffectiveness / 100.0f));
			ReceiveHealing(this, healing, false);
			
			if(onPotionUsedEvent != null)
			{
				onPotionUsedEvent();
			}
		}
	}
	
	public void ChargePotionToFull()
	{
		if(_potion != null)
		{
			_potion.FullyCharge();
		}
	}
	
	private void ChargePotion(float chargeMultiplier, Vector3 wsOrigin)
	{
		if(_potion != null)
		{
			_potion.Charge(chargeMultiplier, wsOrigin);
		}
	}
	#endregion
	
	#region Currency
	public uint GetGold()
	{
		return _storage.Gold;
	}
	
	public bool HasEnoughGold(uint amount)
	{
		return _storage.Gold >= amount;
	}
	
	public void AddGold(uint amount)
	{
		if(amount == 0)
		{
			return;
		}
		
		_storage.AddGold(amount);
		PlayerStats.TotalGoldAcquired += amount;
		
		if(Constants.showGoldText)
		{
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.GOLD, this, amount, false, "+", null);
		}
		InterfaceManager.GetInstance().HUD.UpdateGoldLabel();
	}
	
	public void AddGold(int amount)
	{
		if(amount > 0)
		{
			AddGold((uint)amount);
		}
	}
	
	public void RemoveGold(uint amount)
	{
		_storage.RemoveGold(amount);
		InterfaceManager.GetInstance().HUD.UpdateGoldLabel();
	}
	
	public uint GetRoyalCoins()
	{
		return _storage.RoyalCoins;
	}
	
	public bool HasEnoughRoyalCoins(uint amount)
	{
		return _storage.RoyalCoins >= amount;
	}
	
	public bool HasEnoughRoyalCoins(int amount)
	{
		return amount <= 0 || HasEnoughRoyalCoins((uint)amount);
	}
	
	public void AddRoyalCoins(uint amount)
	{
		_storage.AddRoyalCoins(amount);
		InterfaceManager.GetInstance().HUD.UpdateRoyalCoinLabel();
	}
	
	public void RemoveRoyalCoins(uint amount)
	{
		_storage.RemoveRoyalCoins(amount);
		InterfaceManager.GetInstance().HUD.UpdateRoyalCoinLabel();
	}
	
	public void RemoveRoyalCoins(int amount)
	{
		if(amount > 0)
		{
			RemoveRoyalCoins((uint)amount);
		}
	}
	
	public uint GetArenaPoints()
	{
		return _storage.ArenaPoints;
	}
	
	public bool HasEnoughArenaPoints(uint amount)
	{
		return _storage.ArenaPoints >= amount;
	}
	
	public void AddArenaPoints(uint amount)
	{
		_storage.AddArenaPoints(amount);
	}
	
	public void RemoveArenaPoints(uint amount)
	{
		_storage.RemoveArenaPoints(amount);
	}
	#endregion
	
	#region XP
	public int GetCurrentXp()
	{
		return _currentXp;
	}
	
	/// <summary>
	/// XP needed to go from the current level to the next: 250 * level^1.6, so 250 at level 1,
	/// about 10,000 at level 10 and about 88,000 at level 39.
	/// </summary>
	public int GetXpToNextLevel()
	{
		return Mathf.RoundToInt(250.0f * Mathf.Pow(_stats.CurrentLevel, 1.6f));
	}
	
	/// <summary>
	/// Adds XP for a kill: the XP bonus stat raises it, and enemies more than five levels below
	/// the player give 20% less per further level, down to a tenth. Enough XP levels the player
	/// up, possibly several times; nothing is gained at the level cap.
	/// </summary>
	public void AddXP(int xp, int enemyLevel)
	{
		if(xp <= 0 || _stats.CurrentLevel >= Constants.MAX_PLAYER_LEVEL)
		{
			return;
		}
		
		float levelCoefficient = 1.0f;
		int levelsBelow = _stats.CurrentLevel - enemyLevel - XP_LEVEL_GRACE;
		if(levelsBelow > 0)
		{
			levelCoefficient = Mathf.Max(1.0f - levelsBelow * 0.2f, 0.1f);
		}
		
		int amount = Mathf.RoundToInt(xp * levelCoefficient * (1.0f + PlayerStats.XPBonus / 100.0f));
		if(amount <= 0)
		{
			return;
		}
		
		if(Constants.showXPText)
		{
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.XP, this, (uint)amount, false, "+", " XP");
		}
		
		_currentXp += amount;
		while(_stats.CurrentLevel < Constants.MAX_PLAYER_LEVEL && _currentXp >= GetXpToNextLevel())
		{
			_currentXp -= GetXpToNextLevel();
			LevelUp();
		}
		if(_stats.CurrentLevel >= Constants.MAX_PLAYER_LEVEL)
		{
			_currentXp = 0;
		}
		
		InterfaceManager.GetInstance().HUD.SetXPBarValue(FuzzyLogic.IsItMax(_currentXp, 0, GetXpToNextLevel()));
	}
	
	/// <summary>
	/// Raises the level (stats and ability points come from PlayerActorStats) and refills health
	/// and energy.
	/// </summary>
	public void LevelUp()
	{
		if(_stats.CurrentLevel >= Constants.MAX_PLAYER_LEVEL)
		{
			return;
		}
		
		PlayerStats.LevelUp();
		_currentHealth = _stats.MaxHealth;
		_currentEnergy = PlayerStats.MaxEnergy;
		
		ParticleManager.GetInstance().SpawnLevelUpParticle(transform);
		
		InterfaceManager.GetInstance().HUD.SetLevelText(_stats.CurrentLevel);
		InterfaceManager.GetInstance().HUD.SetXPBarValue(FuzzyLogic.IsItMax(_currentXp, 0, GetXpToNextLevel()));
	}
	#endregion
	
	#region Energy
	public int GetCurrentEnergy()
	{
		return Mathf.FloorToInt(_currentEnergy);
	}
	
	public void AddEnergy(float amount)
	{
		if(amount <= 0.0f)
		{
			return;
		}
		
		_currentEnergy = Mathf.Min(_currentEnergy + amount, PlayerStats.MaxEnergy);
		
		if(Constants.showPlayerEnergyText && amount >= 1.0f)
		{
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.ENERGY, this, (uint)Mathf.RoundToInt(amount), false, "+", null);
		}
	}
	
	public void AddEnergy(int amount)
	{
		AddEnergy((float)amount);
	}
	
	/// <summary>
	/// Spends energy only when there is enough for the whole amount; returns whether it was
	/// spent. With unlimited energy nothing is taken.
	/// </summary>
	public bool ConsumeEnergy(float amount)
	{
		if(Constants.unlimitedEnergy)
		{
			return true;
		}
		if(_currentEnergy >= amount)
		{
			_currentEnergy = Mathf.Max(_currentEnergy - amount, 0.0f);
			return true;
		}
		return false;
	}
	
	public bool ConsumeEnergy(int amount)
	{
		return ConsumeEnergy((float)amount);
	}
	
	public void RefillEnergy()
	{
		_currentEnergy = PlayerStats.MaxEnergy;
	}
	
	public void DisableEnergyRegen(bool tf)
	{
		_disableEnergyRegen = tf;
	}
	#endregion
	
	#region Stamina
	public void RefillStamina()
	{
		_staminaRemaining = MAX_STAMINA;
		UpdateStaminaHud();
	}
	
	/// <summary>
	/// Time until every stamina point is back; zero when stamina is full.
	/// </summary>
	public TimeSpan GetTimeUntilStaminaFull()
	{
		if(staminaIsFull)
		{
			return TimeSpan.Zero;
		}
		
		TimeSpan untilNext = _staminaCountdownEnd - TimeManager.currentTime;
		if(untilNext < TimeSpan.Zero)
		{
			untilNext = TimeSpan.Zero;
		}
		return untilNext + TimeSpan.FromMinutes(STAMINA_RECHARGE_MINUTES * (MAX_STAMINA - _staminaRemaining - 1));
	}
	
	private void ConsumeStamina(int amount)
	{
		if(amount <= 0)
		{
			return;
		}
		
		// Leaving full stamina starts the recharge clock.
		if(staminaIsFull)
		{
			_staminaCountdownEnd = TimeManager.currentTime.AddMinutes(STAMINA_RECHARGE_MINUTES);
		}
		_staminaRemaining = Mathf.Max(_staminaRemaining - amount, 0);
		UpdateStaminaHud();
	}
	
	/// <summary>
	/// Gives back one point for every recharge period that has passed, also the ones that passed
	/// while the game was closed.
	/// </summary>
	private void TickStamina()
	{
		if(staminaIsFull)
		{
			return;
		}
		
		bool changed = false;
		while(!staminaIsFull && TimeManager.currentTime >= _staminaCountdownEnd)
		{
			_staminaRemaining++;
			_staminaCountdownEnd = _staminaCountdownEnd.AddMinutes(STAMINA_RECHARGE_MINUTES);
			changed = true;
		}
		if(changed)
		{
			UpdateStaminaHud();
		}
	}
	
	private void UpdateStaminaHud()
	{
		InterfaceManager.GetInstance().HUD.UpdateStaminaBars();
	}
	#endregion
	
	#region Portal and Waypoints
	/// <summary>
	/// In a level this channels the town portal and then goes to town, leaving a portal back; in
	/// town it steps back through that portal.
	/// </summary>
	public void PortalOut()
	{
		if(_isDead || _isPortingOut)
		{
			return;
		}
		
		if(Constants.IsTownMap())
		{
			if(_hasActivePortal)
			{
				ActorManager.SpawnPoint = Constants.SpawnLocation.PORTAL_LOCATION;
				LevelLoader.LoadLevel(_portalLevel, false);
			}
			return;
		}
		
		StopAllMovement();
		_isPortingOut = true;
		_portalTimeRemaining = PORTAL_CAST_TIME;
		
		InterfaceManager.GetInstance().HUD.ShowCastBar(string.Empty);
		InterfaceManager.GetInstance().HUD.SetCastBarValue(0.0f);
	}
	
	public void StopPortal()
	{
		if(!_isPortingOut)
		{
			return;
		}
		
		_isPortingOut = false;
		InterfaceManager.GetInstance().HUD.HideCastBar();
	}
	
	private void TickPortal(float deltaTime)
	{
		if(!_isPortingOut)
		{
			return;
		}
		
		_portalTimeRemaining -= deltaTime;
		InterfaceManager.GetInstance().HUD.SetCastBarValue(FuzzyLogic.IsItMin(_portalTimeRemaining, 0.0f, PORTAL_CAST_TIME));
		
		if(_portalTimeRemaining <= 0.0f)
		{
			StopPortal();
			
			_hasActivePortal = true;
			_portalLevel = Application.loadedLevel;
			_portalPosition = transform.position;
			
			ActorManager.SpawnPoint = Constants.SpawnLocation.WAYPOINT;
			LevelLoader.LoadLevel(Constants.TOWN_SCENE, false);
		}
	}
	
	private List<int> GetWaypointList()
	{
		switch(Constants.gameDifficulty)
		{
			case Constants.Difficulty.HARD:
				return _hardWaypoints;
			case Constants.Difficulty.VERY_HARD:
				return _veryHardWaypoints;
			default:
				return _normalWaypoints;
		}
	}
	
	/// <summary>
	/// Records the waypoint of the current level for the current difficulty.
	/// </summary>
	public void AddLevelWaypoint()
	{
		AddLevelWaypoint(Application.loadedLevel);
	}
	
	public void AddLevelWaypoint(int levelId)
	{
		List<int> waypoints = GetWaypointList();
		if(!waypoints.Contains(levelId))
		{
			waypoints.Add(levelId);
		}
	}
	
	public bool HasDiscoveredWaypoint(int levelId)
	{
		return GetWaypointList().Contains(levelId);
	}
	
	public int[] GetNormalWaypointsFound()
	{
		return _normalWaypoints.ToArray();
	}
	
	public int[] GetHardWaypointsFound()
	{
		return _hardWaypoints.ToArray();
	}
	
	public int[] GetVeryHardWaypointsFound()
	{
		return _veryHardWaypoints.ToArray();
	}
	#endregion
	
	#region Abilities
	/// <summary>
	/// Queues the ability of an action slot; it starts as soon as it can and repeats while it
	/// stays queued. A running primary attack gives way to it.
	/// </summary>
	public void QueueAbility(int index)
	{
		PlayerAbility_Active ability = GetActiveAbility(index);
		if(ability == null || _isDead)
		{
			return;
		}
		
		_queuedAbility = ability;
		if(_activeAbility != null && _activeAbility != ability)
		{
			_activeAbility.OnQueuedOtherAbility(ability);
		}
	}
	
	public void DequeueAbility()
	{
		_queuedAbility = null;
	}
	
	public bool AbilityIsQueued()
	{
		return _queuedAbility != null;
	}
	
	public bool AbilityIsQueued(int index)
	{
		return _queuedAbility != null && _queuedAbility == GetActiveAbility(index);
	}
	
	public bool AbilityIsQueued(PlayerAbility_Active ability)
	{
		return _queuedAbility != null && _queuedAbility == ability;
	}
	
	public PlayerAbility_Active GetQueuedAbility()
	{
		return _queuedAbility;
	}
	
	public PlayerAbility_Active GetActiveAbility(int index)
	{
		if(_equippedActives == null || index < 0 || index >= _equippedActives.Length)
		{
			return null;
		}
		return _equippedActives[index];
	}
	
	public PlayerAbility GetPassiveAbility(int index)
	{
		if(_equippedPassives == null || index < 0 || index >= _equippedPassives.Length)
		{
			return null;
		}
		return _equippedPassives[index];
	}
	
	public PlayerAbility_Active[] GetEquippedActives()
	{
		return (PlayerAbility_Active[])_equippedActives.Clone();
	}
	
	public PlayerAbility_Passive[] GetEquippedPassives()
	{
		return (PlayerAbility_Passive[])_equippedPassives.Clone();
	}
	
	/// <summary>
	/// Equips an unlocked active ability: a primary always goes to slot 0, the others to slots 1
	/// to 3. An ability already in another slot swaps places with the target slot's ability.
	/// </summary>
	public void EquipActiveAbility(int slot, PlayerAbility_Active ability)
	{
		if(ability == null || !ability.IsUnlocked)
		{
			return;
		}
		
		if(ability is PlayerAbility_Active_Primary)
		{
			slot = 0;
		}
		else if(slot < 1 || slot >= NUM_ACTIVE_SLOTS)
		{
			return;
		}
		
		int currentSlot = Array.IndexOf(_equippedActives, ability);
		if(currentSlot == slot)
		{
			return;
		}
		
		PlayerAbility_Active previous = _equippedActives[slot];
		if(currentSlot >= 0)
		{
			// Swap: the ability leaves its old slot to the one it replaces.
			_equippedActives[currentSlot] = previous;
		}
		else
		{
			if(previous != null)
			{
				UnequipActive(previous);
			}
			ability.Equip();
		}
		_equippedActives[slot] = ability;
		
		OnAbilityEquipped(ability);
	}
	
	/// <summary>
	/// Equips an unlocked passive ability into slot 0 to 2, swapping as for actives.
	/// </summary>
	public void EquipPassiveAbility(int slot, PlayerAbility_Passive ability)
	{
		if(ability == null || !ability.IsUnlocked || slot < 0 || slot >= NUM_PASSIVE_SLOTS)
		{
			return;
		}
		
		int currentSlot = Array.IndexOf(_equippedPassives, ability);
		if(currentSlot == slot)
		{
			return;
		}
		
		PlayerAbility_Passive previous = _equippedPassives[slot];
		if(currentSlot >= 0)
		{
			_equippedPassives[currentSlot] = previous;
		}
		else
		{
			if(previous != null)
			{
				previous.Unequip();
			}
			ability.Equip();
		}
		_equippedPassives[slot] = ability;
		
		OnAbilityEquipped(ability);
	}
	
	private void UnequipActive(PlayerAbility_Active ability)
	{
		if(_activeAbility == ability)
		{
			EndActiveAbility();
		}
		if(_queuedAbility == ability)
		{
			_queuedAbility = null;
		}
		ability.Unequip();
	}
	
	private void OnAbilityEquipped(BaseAbility ability)
	{
		// The saved abilities are equipped in Initialize, before the interface has made its HUD.
		HeadsUpDisplay hud = Hud;
		if(hud != null)
		{
			hud.UpdateAllAbilityIcons();
		}
		
		if(onAbilityEquippedEvent != null)
		{
			onAbilityEquippedEvent(ability);
		}
	}
	
	public PlayerAbility_Active[] GetAllUnlockedActives()
	{
		List<PlayerAbility_Active> unlocked = new List<PlayerAbility_Active>();
		for(int i = 0; i < _allAbilities.Count; ++i)
		{
			if(_allAbilities[i].IsUnlocked && _allAbilities[i] is PlayerAbility_Active)
			{
				unlocked.Add((PlayerAbility_Active)_allAbilities[i]);
			}
		}
		return unlocked.ToArray();
	}
	
	public PlayerAbility_Passive[] GetAllUnlockedPassives()
	{
		List<PlayerAbility_Passive> unlocked = new List<PlayerAbility_Passive>();
		for(int i = 0; i < _allAbilities.Count; ++i)
		{
			if(_allAbilities[i].IsUnlocked && _allAbilities[i] is PlayerAbility_Passive)
			{
				unlocked.Add((PlayerAbility_Passive)_allAbilities[i]);
			}
		}
		return unlocked.ToArray();
	}
	
	public PlayerAbility[] GetAllStrAbilities()
	{
		return GetAbilitiesOfStat(BaseAbility.AbilStat.STRENGTH);
	}
	
	public PlayerAbility[] GetAllDexAbilities()
	{
		return GetAbilitiesOfStat(BaseAbility.AbilStat.DEXTERITY);
	}
	
	public PlayerAbility[] GetAllIntAbilities()
	{
		return GetAbilitiesOfStat(BaseAbility.AbilStat.INTELLIGENCE);
	}
	
	/// <summary>
	/// The abilities of one stat, actives before passives, each in the order they become
	/// available by level.
	/// </summary>
	private PlayerAbility[] GetAbilitiesOfStat(BaseAbility.AbilStat stat)
	{
		List<PlayerAbility> abilities = new List<PlayerAbility>();
		for(int i = 0; i < _allAbilities.Count; ++i)
		{
			if(_allAbilities[i].AbilityStat == stat)
			{
				abilities.Add(_allAbilities[i]);
			}
		}
		// A stable sort, so abilities of the same level keep their order.
		PlayerAbility[] sorted = abilities.ToArray();
		int[] order = new int[sorted.Length];
		for(int i = 0; i < sorted.Length; ++i)
		{
			order[i] = (sorted[i] is PlayerAbility_Passive ? 1000 : 0) + sorted[i].MinimumLevelRequired * 100 + i;
		}
		Array.Sort(order, sorted);
		return sorted;
	}
	
	public PlayerAbility_Active_Primary[] GetAllPrimaryAbilities()
	{
		List<PlayerAbility_Active_Primary> primaries = new List<PlayerAbility_Active_Primary>();
		for(int i = 0; i < _allAbilities.Count; ++i)
		{
			if(_allAbilities[i] is PlayerAbility_Active_Primary)
			{
				primaries.Add((PlayerAbility_Active_Primary)_allAbilities[i]);
			}
		}
		return primaries.ToArray();
	}
	
	/// <summary>
	/// Spends one point to raise an unlocked ability a level; false when there is no point or the
	/// ability cannot go higher.
	/// </summary>
	public bool UpgradeAbility(PlayerAbility ability)
	{
		// Primaries have no levels.
		if(ability == null || ability is PlayerAbility_Active_Primary || !ability.IsUnlocked || ability.IsFullyUpgraded || PlayerStats.UnspentAbilityPoints < 1)
		{
			return false;
		}
		
		if(!ability.Upgrade())
		{
			return false;
		}
		
		if(onAbilityUpgradedEvent != null)
		{
			onAbilityUpgradedEvent(ability);
		}
		return true;
	}
	
	/// <summary>
	/// Locks and unequips every learned ability except the primaries and gives all ability
	/// points back.
	/// </summary>
	public void RespecAbilities()
	{
		for(int i = 1; i < _equippedActives.Length; ++i)
		{
			if(_equippedActives[i] != null)
			{
				UnequipActive(_equippedActives[i]);
				_equippedActives[i] = null;
			}
		}
		for(int i = 0; i < _equippedPassives.Length; ++i)
		{
			if(_equippedPassives[i] != null)
			{
				_equippedPassives[i].Unequip();
				_equippedPassives[i] = null;
			}
		}
		
		for(int i = 0; i < _allAbilities.Count; ++i)
		{
			if(!(_allAbilities[i] is PlayerAbility_Active_Primary))
			{
				_allAbilities[i].Respec();
			}
		}
		
		PlayerStats.RefundPoints(true);
		
		InterfaceManager.GetInstance().HUD.UpdateAllAbilityIcons();
	}
	
	public void ResetAllCooldowns()
	{
		for(int i = 0; i < _equippedActives.Length; ++i)
		{
			if(_equippedActives[i] != null)
			{
				_equippedActives[i].EndCooldown();
			}
		}
	}
	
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
	#endregion
	
	#region Combat Functions
	public override bool WillTakeDamage(CombatActor assailant, bool canDodge = true, bool canBlock = true)
	{
		return RollToTakeDamage(assailant, canDodge, canBlock, true);
	}
	
	public override bool WillTakeDamage(CombatActor assailant, int dmg, bool canDodge = true, bool canBlock = true, bool showPopup = true, bool doAccuracyCheck = true)
	{
		// Without the accuracy check the hit lands unless the player cannot be hit at all.
		if(!doAccuracyCheck)
		{
			return !_isDead && !_cannotBeHit;
		}
		return RollToTakeDamage(assailant, canDodge, canBlock, showPopup);
	}
	
	/// <summary>
	/// Nothing hits a dead or untouchable player; otherwise the dodge and then the block chance
	/// may stop the attack, which the dodge and block listeners hear of.
	/// </summary>
	private bool RollToTakeDamage(CombatActor assailant, bool canDodge, bool canBlock, bool showPopup)
	{
		if(_isDead || _cannotBeHit)
		{
			return false;
		}
		
		if(canDodge && SoldaTia.RollForSuccess(_stats.DodgeChance / 100.0f))
		{
			if(onAttackDodgedEvent != null)
			{
				onAttackDodgedEvent(assailant as Enemy);
			}
			if(showPopup && Constants.showPlayerMitigationText)
			{
				InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.MITIGATION, this, Localization.instance.Get("combatText18"));
			}
			return false;
		}
		
		if(canBlock && SoldaTia.RollForSuccess(_stats.BlockChance / 100.0f))
		{
			if(onAttackBlockedEvent != null)
			{
				onAttackBlockedEvent(assailant as Enemy);
			}
			if(showPopup && Constants.showPlayerMitigationText)
			{
				InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.MITIGATION, this, Localization.instance.Get("combatText20"));
			}
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Armour (less any armour penetration, more against elites) and the damage-type reductions
	/// lower the damage, to no less than 1; listeners (damage shields) may lower it further. Part
	/// of it is reflected back at the assailant. At 0 health the player dies.
	/// </summary>
	public override int TakeDamage(CombatActor assailant, int rawDamage, BaseAbility.DmgType damageType, bool wasCrit = false, bool wasReflected = false, float armorPen = 0.0f)
	{
		if(_isDead || _isImmortal || Constants.playerIsImmortal)
		{
			return 0;
		}
		
		// A hit wakes a sleeping player.
		if(StatusEffectManager.GetInstance().ActorHasDebuff(this, Debuff.DebuffType.SLEEP))
		{
			StatusEffectManager.GetInstance().RemoveDebuff(this, Debuff.DebuffType.SLEEP);
		}
		
		int dmg = rawDamage;
		
		if(Constants.IsPvPArenaMap())
		{
			dmg = Mathf.RoundToInt(dmg * Constants.PVP_DAMAGE_COEFFICIENT);
		}
		
		if(damageType != BaseAbility.DmgType.UNMITIGATABLE && armorPen < 1.0f)
		{
			int armor = _stats.Armor;
			Enemy enemy = assailant as Enemy;
			if(enemy != null && enemy.difficulty == Enemy.EnemyDifficulty.Elite)
			{
				armor += Mathf.RoundToInt(armor * (PlayerStats.Increased_Armor_Vs_Elites / 100.0f));
			}
			if(armorPen > 0.0f)
			{
				armor -= Mathf.RoundToInt(armor * armorPen);
			}
			
			float mitigatedFromArmor = Mathf.Clamp(_stats.CalculateMitigationFromArmor(armor), 0.0f, 1.0f);
			dmg = Mathf.RoundToInt(dmg * FuzzyLogic.NOT(mitigatedFromArmor));
		}
		
		if(damageType == BaseAbility.DmgType.PHYSICAL)
		{
			dmg = Mathf.RoundToInt(dmg * FuzzyLogic.NOT(Mathf.Clamp01(PlayerStats.Physical_Dmg_Reduction / 100.0f)));
		}
		else if(damageType == BaseAbility.DmgType.MAGICAL)
		{
			dmg = Mathf.RoundToInt(dmg * FuzzyLogic.NOT(Mathf.Clamp01(PlayerStats.Magic_Dmg_Reduction / 100.0f)));
		}
		
		// Armour and reductions leave at least 1; listeners (damage shields) may lower it further.
		dmg = Mathf.Max(dmg, 1);
		if(onDamageReceivedEvent != null)
		{
			onDamageReceivedEvent(ref dmg, wasCrit);
		}
		
		if(dmg <= 0)
		{
			if(Constants.showPlayerMitigationText && !wasReflected)
			{
				InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.MITIGATION, this, Localization.instance.Get("combatText21"));
			}
			return 0;
		}
		
		_currentHealth = Mathf.Max(_currentHealth - dmg, 0.0f);
		
		if(Constants.showPlayerDamageText)
		{
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.DAMAGE, this, (uint)dmg, wasCrit, "-");
		}
		
		if(!wasReflected && assailant != null && assailant != this && PlayerStats.Damage_Reflection > 0.0f)
		{
			int reflected = Mathf.RoundToInt(dmg * (PlayerStats.Damage_Reflection / 100.0f));
			if(reflected > 0)
			{
				assailant.TakeDamage(this, reflected, damageType, false, true);
			}
		}
		
		if(_currentHealth <= 0.0f)
		{
			Die();
		}
		else if(!wasReflected && _speed <= 0.0f && _activeAbility == null && AnimationComponent)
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
		
		return dmg;
	}
	
	public override void ReceiveHealing(CombatActor healer, int healing, bool wasCrit = false)
	{
		if(_isDead || healing <= 0)
		{
			return;
		}
		
		base.ReceiveHealing(healer, healing, wasCrit);
		
		if(Constants.showPlayerHealingText)
		{
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.HEAL, this, (uint)healing, wasCrit, "+");
		}
	}
	
	public override void AddStun(bool playStunAnim = true)
	{
		if(!_immuneToStun)
		{
			base.AddStun(playStunAnim);
			StopPortal();
		}
		else if(Constants.showNotificationsText)
		{
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, this, Localization.instance.Get("combatText22"));
		}
	}
	
	public override void RemoveStun()
	{
		if(_stunCount > 0)
		{
			base.RemoveStun();
			if(_stunCount < 1 && !_isDead && AnimationComponent)
			{
				AnimationComponent.CrossFade(ANIM_IDLE, 0.2f, PlayMode.StopAll);
			}
		}
	}
	
	private void Die()
	{
		if(_isDead)
		{
			return;
		}
		
		_isDead = true;
		_currentHealth = 0.0f;
		PlayerStats.TotalDeaths++;
		
		StopPortal();
		DequeueAbility();
		if(_activeAbility != null)
		{
			EndActiveAbility();
		}
		StopAllMovement();
		StatusEffectManager.GetInstance().RemoveAllDebuffsOnActor(this);
		
		if(AnimationComponent)
		{
			AnimationComponent.CrossFade(ANIM_DEATH_01, 0.2f, PlayMode.StopAll);
		}
		
		InterfaceManager.GetInstance().HUD.SetHealthBarValue(0.0f);
		
		// The arena match ends on its own screen.
		if(!Constants.IsPvPArenaMap())
		{
			InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Death);
		}
	}
	
	/// <summary>
	/// Brings a dead player back with full health and energy: HERE where the player fell, in
	/// town, or at the current level's waypoint. force also resets a living player.
	/// </summary>
	public void Respawn(DeathMenu.RespawnLocation location, bool force = false)
	{
		if(!_isDead && !force)
		{
			return;
		}
		
		bool wasDead = _isDead;
		_isDead = false;
		_currentHealth = _stats.MaxHealth;
		_currentEnergy = PlayerStats.MaxEnergy;
		
		InterfaceManager im = InterfaceManager.GetInstance();
		if(im != null && im.currentMenuType == InterfaceManager.MenuType.Death)
		{
			im.PopMenu();
		}
		
		if(_navAgent != null && !_navAgent.enabled)
		{
			_navAgent.enabled = true;
		}
		if(wasDead && AnimationComponent)
		{
			AnimationComponent.CrossFade(GetAnim_KneelToStand(), 0.2f, PlayMode.StopAll);
		}
		
		if(onPlayerSpawnEvent != null)
		{
			onPlayerSpawnEvent();
		}
		
		switch(location)
		{
			case DeathMenu.RespawnLocation.TOWN:
				ActorManager.SpawnPoint = Constants.SpawnLocation.WAYPOINT;
				LevelLoader.LoadLevel(Constants.TOWN_SCENE, false);
			break;
			case DeathMenu.RespawnLocation.WAYPOINT:
				ActorManager.SpawnPoint = Constants.SpawnLocation.WAYPOINT;
				LevelLoader.LoadLevel(Application.loadedLevel, false);
			break;
		}
	}
	#endregion
	
	#region Proc Triggers
	public void OnDamageInflicted(CombatActor actorHit, PlayerAbility_Active abilityUsed, ref int dmg, bool wasCrit, float procRateCoefficient = 1.0f)
	{
		BaseAbility.DmgType damageType = abilityUsed != null ? abilityUsed.DamageType : BaseAbility.DmgType.PHYSICAL;
		InflictDamage(actorHit, abilityUsed, damageType, ref dmg, wasCrit, procRateCoefficient);
	}
	
	public void OnDamageInflicted(CombatActor actorHit, BaseAbility.DmgType damageType, ref int dmg, bool wasCrit, float procRateCoefficient = 1.0f)
	{
		InflictDamage(actorHit, null, damageType, ref dmg, wasCrit, procRateCoefficient);
	}
	
	/// <summary>
	/// Deals a hit: bonuses against elites and bosses, the listeners (passives, legendaries), then
	/// the target's own mitigation; dmg ends as the damage dealt. Afterwards the hit charges the
	/// potion (primary attacks only) and rolls the weapon stun, slow, energy and life steal.
	/// </summary>
	private void InflictDamage(CombatActor actorHit, PlayerAbility_Active abilityUsed, BaseAbility.DmgType damageType, ref int dmg, bool wasCrit, float procRateCoefficient)
	{
		if(actorHit == null)
		{
			return;
		}
		
		Enemy enemy = actorHit as Enemy;
		if(enemy != null)
		{
			if(enemy.difficulty == Enemy.EnemyDifficulty.Elite)
			{
				dmg += Mathf.RoundToInt(dmg * PlayerStats.Increased_Dmg_Vs_Elites);
			}
			else if(enemy.difficulty == Enemy.EnemyDifficulty.Boss)
			{
				dmg += Mathf.RoundToInt(dmg * PlayerStats.Increased_Dmg_Vs_Bosses);
			}
		}
		
		if(onDamageInflictedEvent != null)
		{
			onDamageInflictedEvent(actorHit, abilityUsed, ref dmg, wasCrit);
		}
		
		dmg = actorHit.TakeDamage(this, dmg, damageType, wasCrit, false, PlayerStats.ArmorPenetration / 100.0f);
		
		if(wasCrit)
		{
			PlayerStats.HighestCrit = Mathf.Max(PlayerStats.HighestCrit, dmg);
		}
		else
		{
			PlayerStats.HighestNonCrit = Mathf.Max(PlayerStats.HighestNonCrit, dmg);
		}
		
		_idleTime = 0.0f;
		
		// Primary hits charge the potion; under dual wielding the melee primaries give half. The
		// charge is divided by attack speed, so faster attacks charge less per hit.
		if(abilityUsed != null && abilityUsed == _equippedActives[0])
		{
			float charge = (PlayerStats.IsDualWielding && !(abilityUsed is PlayerAbility_Active_Int_Fireball)) ? 0.5f : 1.0f;
			ChargePotion(charge / _stats.AttackSpeed, actorHit.transform.position);
		}
		
		if(!actorHit.IsDead())
		{
			if(SoldaTia.RollForSuccess((PlayerStats.StunChance * procRateCoefficient) / 100.0f))
			{
				StatusEffectManager.GetInstance().AddDebuff(actorHit, Debuff.DebuffType.STUN);
			}
			if(SoldaTia.RollForSuccess((PlayerStats.SlowChance * procRateCoefficient) / 100.0f))
			{
				StatusEffectManager.GetInstance().AddDebuff(actorHit, Debuff.DebuffType.SLOW);
			}
		}
		
		if(PlayerStats.Energy_On_Hit > 0)
		{
			AddEnergy(PlayerStats.Energy_On_Hit);
		}
		
		float lifeSteal = PlayerStats.LifeSteal;
		if(lifeSteal > 0.0f)
		{
			// Life steal counts at most the victim's max health.
			int healAmount = Mathf.RoundToInt(Mathf.Min(dmg, actorHit.Stats.MaxHealth) * (lifeSteal / 100.0f));
			if(healAmount > 0)
			{
				ReceiveHealing(this, healAmount, false);
			}
		}
	}
	
	/// <summary>
	/// Called by an enemy as it dies: counts the kill and tells the listeners.
	/// </summary>
	public void OnEnemyKilled(Enemy enemy)
	{
		if(enemy != null)
		{
			PlayerActorStats stats = PlayerStats;
			stats.TotalEnemiesKilled++;
			if(enemy.difficulty == Enemy.EnemyDifficulty.Elite)
			{
				stats.TotalElitesKilled++;
			}
			switch(enemy.enemyType)
			{
				case Enemy.EnemyType.JungleBoss:
					stats.TotalJungleBossKills++;
				break;
				case Enemy.EnemyType.DesertBoss:
					stats.TotalDesertBossKills++;
				break;
				case Enemy.EnemyType.CaveBoss:
					stats.TotalCaveBossKills++;
				break;
				case Enemy.EnemyType.FinalBoss:
					stats.TotalFinalBossKills++;
				break;
			}
		}
		
		if(onEnemyKilledEvent != null)
		{
			onEnemyKilledEvent(enemy);
		}
	}
	
	public void SmashBreakable(BreakableObject obj)
	{
		// A breakable already smashed this frame (its whole mesh hidden) counts only once.
		if(obj == null || !obj.wholeObject.activeSelf)
		{
			return;
		}
		
		obj.Activate();
		if(onBreakableSmashedEvent != null)
		{
			onBreakableSmashedEvent(obj);
		}
	}
	
	public void SmashBreakables(BreakableObject[] objs)
	{
		if(objs == null)
		{
			return;
		}
		for(int i = 0; i < objs.Length; ++i)
		{
			SmashBreakable(objs[i]);
		}
	}
	#endregion
	
	#region Misc
	/// <summary>
	/// Collects the changed stats; they are raised together in the next Tick.
	/// </summary>
	public void OnStatChanged(AffixType stat)
	{
		if(_statsChanged != null && !_statsChanged.Contains(stat))
		{
			_statsChanged.Add(stat);
		}
	}
	
	private void HandleChangedStats()
	{
		// A lower maximum cuts health and energy down to it.
		_currentHealth = Mathf.Min(_currentHealth, _stats.MaxHealth);
		_currentEnergy = Mathf.Min(_currentEnergy, PlayerStats.MaxEnergy);
		
		if(_statsChanged.Contains(AffixType.Movement_Speed))
		{
			SwapAnimSet();
		}
		
		if(onStatsChangedEvent != null)
		{
			onStatsChangedEvent(_statsChanged.ToArray());
		}
	}
	
	public override void SetVisible()
	{
		SetRenderLayer(Constants.PLAYER_LAYER);
	}
	
	public override void SetInvisible()
	{
		SetRenderLayer(Constants.CULLED_LAYER);
	}
	
	private void SetRenderLayer(int layer)
	{
		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
		for(int i = 0; i < meshRenderers.Length; ++i)
		{
			meshRenderers[i].gameObject.layer = layer;
		}
		SkinnedMeshRenderer[] skinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		for(int i = 0; i < skinnedRenderers.Length; ++i)
		{
			skinnedRenderers[i].gameObject.layer = layer;
		}
	}
	
	private void UpdateHud()
	{
		HeadsUpDisplay hud = Hud;
		if(hud == null || _stats == null)
		{
			return;
		}
		
		hud.SetLevelText(_stats.CurrentLevel);
		hud.SetHealthBarValue(FuzzyLogic.IsItMax(_currentHealth, 0.0f, _stats.MaxHealth));
		hud.SetEnergyBarValue(_currentEnergy, PlayerStats.MaxEnergy);
		hud.SetXPBarValue(FuzzyLogic.IsItMax(_currentXp, 0, GetXpToNextLevel()));
		hud.UpdateGoldLabel();
		hud.UpdateRoyalCoinLabel();
		if(_potion != null)
		{
			_potion.UpdatePotionText();
		}
	}
	#endregion
	
	#region Stat Buff/Debuff Handling
	public override void OnBuffAdded(Buff added)
	{
		string iconName = GetBuffIconName(added);
		if(iconName != null)
		{
			InterfaceManager.GetInstance().HUD.AddPlayerBuffIcon(added.TypeOfBuff, iconName, added.Duration, added.LastsUntilCancelled);
		}
	}
	
	public override void OnBuffRemoved(Buff removed)
	{
		// Timed icons run out on their own; only the lasting ones are taken off here.
		string iconName = GetBuffIconName(removed);
		if(iconName != null && removed.LastsUntilCancelled)
		{
			InterfaceManager.GetInstance().HUD.RemovePlayerBuffIcon(removed.TypeOfBuff, iconName);
		}
	}
	
	public override void OnDebuffAdded(Debuff added)
	{
		if(added == null)
		{
			return;
		}
		
		if(added.TypeOfDebuff == Debuff.DebuffType.STUN)
		{
			// Each stun makes the next ones shorter for 12 s: 25% per stack, up to 4 stacks.
			Buff_Stat_Stacking stunDR = StatusEffectManager.GetInstance().GetBuffOnActor(this, "stun_dr") as Buff_Stat_Stacking;
			if(stunDR == null || stunDR.NumStacks < stunDR.MaxStacks)
			{
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat_Stacking("stun_dr", this, 12.0f, AffixType.Reduced_Duration_Of_Mvmt_Impairs, 25.0f, 4));
			}
		}
		
		string iconName = GetDebuffIconName(added);
		if(iconName != null)
		{
			InterfaceManager.GetInstance().HUD.AddPlayerDebuffIcon(added.TypeOfDebuff, iconName, added.Duration, added.LastsUntilCancelled);
		}
	}
	
	public override void OnDebuffRemoved(Debuff removed)
	{
		// Sleep can end early, so its icon goes with it.
		string iconName = GetDebuffIconName(removed);
		if(iconName != null && (removed.LastsUntilCancelled || removed.TypeOfDebuff == Debuff.DebuffType.SLEEP))
		{
			InterfaceManager.GetInstance().HUD.RemovePlayerDebuffIcon(removed.TypeOfDebuff, iconName);
		}
	}
	
	private static string GetBuffIconName(Buff buff)
	{
		if(buff == null)
		{
			return null;
		}
		switch(buff.TypeOfBuff)
		{
			case Buff.BuffType.ARMOR: return "Armor_Buff";
			case Buff.BuffType.CRIT: return "CriticalHit_Buff";
			case Buff.BuffType.DODGE: return "Dodge_Buff";
			case Buff.BuffType.ENERGY_REDUCTION: return "EnergyReduction_Buff";
			case Buff.BuffType.HEAL_OVER_TIME: return "HoT_Buff";
			case Buff.BuffType.SPRINT: return "Sprint_Buff";
		}
		return null;
	}
	
	private static string GetDebuffIconName(Debuff debuff)
	{
		if(debuff == null)
		{
			return null;
		}
		switch(debuff.TypeOfDebuff)
		{
			case Debuff.DebuffType.ARMOR: return "Armor_Debuff";
			case Debuff.DebuffType.POISON: return "Poison_Debuff";
			case Debuff.DebuffType.BLEED: return "Bleeding_Debuff";
			case Debuff.DebuffType.SLEEP: return "Sleep_Debuff";
			case Debuff.DebuffType.STUN: return "Stun_Debuff";
			case Debuff.DebuffType.SLOW: return "Snare_Debuff";
		}
		return null;
	}
	#endregion
	
	#region Destruction
	void OnDestroy()
	{
		_equippedActives = null;
		_equippedPassives = null;
		_allAbilities = null;
	}
	#endregion
	
	#region Events
	public event Action<AffixType[]> onStatsChangedEvent;
	public event Action<PlayerAbility_Active> onAbilityEndEvent;
	public event Action<BaseAbility> onAbilityEquippedEvent;
	public event Action<PlayerAbility> onAbilityUpgradedEvent;
	public event Action<Enemy> onEnemyKilledEvent;
	public event Action<Enemy> onAttackDodgedEvent;
	public event Action<Enemy> onAttackBlockedEvent;
	public event Action<BreakableObject> onBreakableSmashedEvent;
	public event Action<InvBaseItem> onEquipItemEvent;
	public event Action<InvBaseItem> onItemPickedUpEvent;
	public event Action onItemSoldEvent;
	public event Action onPlayerSpawnEvent;
	public event Action onPotionUsedEvent;
	public event DelegateBank.DamageHandler onDamageReceivedEvent;
	public event DelegateBank.AttackHandler onDamageInflictedEvent;
	// The Str passives listen here, but nothing raises it: damage over time (Debuff_Bleed,
	// Debuff_Poison) hits its target directly, not through the player.
	public event DelegateBank.OverTimeAttackHandler onDotDamageInflicitedEvent;
	#endregion
}
