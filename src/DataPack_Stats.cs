/*
 * Snapshot of the player's long-term progress, serialized with ISerializable. It covers level, XP,
 * potion, abilities, per-difficulty waypoints, lifetime counters, quest checkpoints, miniquests,
 * stamina, the daily reward and save labels. The PlayerActor constructor pulls everything from the
 * live player and from static managers such as QuestManager, MiniQuestManager, NotificationManager
 * and Constants. The SerializationInfo constructor rebuilds the pack from a save, and
 * GetObjectData writes it back under matching keys. The nested ability and miniquest containers
 * serialize themselves the same way and are stored as arrays. The hard and very hard objectives,
 * and every key from stamina onward, are read in try blocks with defaults; the rest must be
 * present.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;

//====================================================================================================
[Serializable]
public class DataPack_Stats : BaseDataPack, ISerializable
{
	//----------------------------------------------------------------------------------------------------
	// ABILITIES, XP, AND POTIONS
	public int level;
	public int xp;
	/// <summary>
	/// Stored as a whole object through AddValue and GetValue, so InvRechargeablePotion must itself
	/// be serializable.
	/// </summary>
	public InvRechargeablePotion potion;
	
	/// <summary>
	/// One entry per unlocked ability, in the order the player returns them.
	/// </summary>
	public UnlockedAbilityContainer[] unlockedActiveAbilities;
	public UnlockedAbilityContainer[] unlockedPassiveAbilities;
	/// <summary>
	/// Equipped slots hold ability keys, not names. An empty slot stays null, so each array is as
	/// long as the player's slot array.
	/// </summary>
	public string[] equippedActiveAbilities;
	public string[] equippedPassiveAbilities;
	public int numRespecs; // For XP formula calculation when respeccing
	
	//----------------------------------------------------------------------------------------------------
	// WAYPOINTS FOUND
	public int[] normalWaypointsFound;
	/// <summary>
	/// Each difficulty keeps its own array of found waypoints, copied as the player returns it.
	/// </summary>
	public int[] hardWaypointsFound;
	public int[] veryHardWaypointsFound;
	
	//----------------------------------------------------------------------------------------------------
	// STATS
	public Constants.Difficulty highestDifficulty;
	
	/// <summary>
	/// Lifetime counters are unsigned, and gold is the only 64-bit one. The load side uses
	/// GetUInt32 and GetUInt64 to mirror these types.
	/// </summary>
	public uint totalDeaths;
	public uint totalEnemiesKilled;
	public uint totalElitesKilled;
	public uint totalJungleBossKills;
	public uint totalDesertBossKills;
	public uint totalCaveBossKills;
	public uint totalFinalBossKills;
	public ulong totalGoldAcquired;
	public uint totalEpicItemsDropped;
	public uint totalRareItemsDropped;
	
	// COMBAT POWER
	public int highestNonCrit;
	public int highestCrit;
	
	// SAVED OBJECTIVES
	public QuestManager.QuestObjective savedObjective;
	/// <summary>
	/// When a save has no hard or very hard checkpoint, these load as ENTER_JUNGLE_LVL_03.
	/// </summary>
	public QuestManager.QuestObjective savedObjective_hard;
	public QuestManager.QuestObjective savedObjective_veryHard;

	// MINIQUESTS
	public MiniQuestContainer[] miniquests;

	// ARENA DATA
	public int highestArenaWave;

	// STAMINA
	public int stamina;
	/// <summary>
	/// When absent from a save, this loads as TimeManager.currentTime.
	/// </summary>
	public DateTime staminaCountdown;

	// PURCHASE STATES
	public bool hasMadePurchase;
	
	// TUTORIAL
	public bool skippedTutorial;
	
	// DAILY REWARD
	public DateTime nextDailyReward;
	/// <summary>
	/// When the daily reward keys are missing, this loads as 0 claims and the next reward at
	/// DateTime.Now.
	/// </summary>
	public int totalDailyRewardsClaimed;

	// PENDING NOTIFICATIONS
	public int[] notificationIDs;
	
	//----------------------------------------------------------------------------------------------------
	// SAVE LABELS
	// Device ID and timestamp for saved character (used for GPS saving)
	public string uniqueDeviceID;
	/// <summary>
	/// Both labels load as null when the save lacks them.
	/// </summary>
	public string saveTimestamp;
	
	//====================================================================================================
	[Serializable]
	public class UnlockedAbilityContainer: ISerializable
	{
		public string name;
		public string key; // Key of the ability, which never changes regardless of localization
		public int level;
		
		//----------------------------------------------------------------------------------------------------
		// Parameterless constructor needed for XML Serialization
		public UnlockedAbilityContainer()
		{
		}
		
		//----------------------------------------------------------------------------------------------------
		public UnlockedAbilityContainer(SerializationInfo info, StreamingContext context)
		{
			// Name and level are required; only key is optional.
			name = info.GetString("name");
			level = info.GetInt32("level");

			// For backward compatibility with older saved data, if the key element doesn't exist, default it to the name
			try{
				key = info.GetString("key");
			}
			catch{
				// For example, a save holding a name but no key loads with key equal to that name,
				// so key-based lookups still get a value.
				key = name;
			}
		}
		
		//----------------------------------------------------------------------------------------------------
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			info.AddValue("name", name);
			info.AddValue("level", level);
			// Key is always written, so a container saved here reloads without the fallback.
			info.AddValue("key", key);
		}
	}
	
	//====================================================================================================
	[Serializable]
	public class MiniQuestContainer: ISerializable
	{
		public string name;
		public int progress;
		public int currentRank;
		public MiniQuest.Status currentStatus;

		//----------------------------------------------------------------------------------------------------
		// Parameterless constructor needed for XML Serialization
		public MiniQuestContainer()
		{
		}
		
		//----------------------------------------------------------------------------------------------------
		public MiniQuestContainer(SerializationInfo info, StreamingContext context)
		{
			name = info.GetString("name");
			progress = info.GetInt32("progress");
			currentRank = info.GetInt32("currentRank");
			// Status is stored as an int and cast back, so the enum's numeric values decide what a
			// saved status means.
			currentStatus = (MiniQuest.Status) info.GetInt32("currentStatus");
		}

		//----------------------------------------------------------------------------------------------------
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			info.AddValue("name", name);
			info.AddValue("progress", progress);
			info.AddValue("currentRank", currentRank);
			// Written as int to pair with the GetInt32 cast on load.
			info.AddValue("currentStatus", (int) currentStatus);
		}
	}
	
	//====================================================================================================
	public DataPack_Stats(string deviceID, string timestamp, PlayerActor createFrom)
	{
		// Device ID
		uniqueDeviceID = deviceID;
		saveTimestamp = timestamp;
		
		//----------------------------------------------------------------------------------------------------
		// ABILITIES, XP, AND POTIONS
		level = createFrom.PlayerStats.CurrentLevel;
		xp = createFrom.GetCurrentXp();
		potion = createFrom.GetPotionInstance();
		numRespecs = createFrom.PlayerStats.NumberOfRespecsPurchased;
		
		//----------------------------------------------------------------------------------------------------
		// WAYPOINTS
		normalWaypointsFound = createFrom.GetNormalWaypointsFound();
		hardWaypointsFound = createFrom.GetHardWaypointsFound();
		veryHardWaypointsFound = createFrom.GetVeryHardWaypointsFound();
		
		//----------------------------------------------------------------------------------------------------
		int i;
		
		// Copies every unlocked ability with its current level and key.
		var actives = createFrom.GetAllUnlockedActives();
		unlockedActiveAbilities = new UnlockedAbilityContainer[actives.Length];
		for(i = 0; i < unlockedActiveAbilities.Length; i++)
		{
			unlockedActiveAbilities[i] = new UnlockedAbilityContainer {name = actives[i].Name, level = actives[i].CurrentLevel, key = actives[i].Key};
		}
		
		var passives = createFrom.GetAllUnlockedPassives();
		unlockedPassiveAbilities = new UnlockedAbilityContainer[passives.Length];
		for(i = 0; i < unlockedPassiveAbilities.Length; i++)
		{
			unlockedPassiveAbilities[i] = new UnlockedAbilityContainer {name = passives[i].Name, level = passives[i].CurrentLevel, key = passives[i].Key};
		}
		
		var equippedActives = createFrom.GetEquippedActives();
		this.equippedActiveAbilities = new string[equippedActives.Length];
		for(i = 0; i < this.equippedActiveAbilities.Length; i++)
		{
			// A null slot is skipped, which leaves null at that index and keeps slot positions
			// aligned.
			if(equippedActives[i] != null)
				this.equippedActiveAbilities[i] = equippedActives[i].Key; // Use the key rather than the name to stay consistent with any localization changes
		}
		
		var equippedPassives = createFrom.GetEquippedPassives();
		this.equippedPassiveAbilities = new string[equippedPassives.Length];
		for(i = 0; i < this.equippedPassiveAbilities.Length; i++)
		{
			if(equippedPassives[i] != null)
				this.equippedPassiveAbilities[i] = equippedPassives[i].Key; // Use the key rather than the name to stay consistent with any localization changes
		}
		
		//----------------------------------------------------------------------------------------------------
		totalDeaths = createFrom.PlayerStats.TotalDeaths;
		totalEnemiesKilled = createFrom.PlayerStats.TotalEnemiesKilled;
		totalElitesKilled = createFrom.PlayerStats.TotalElitesKilled;
		totalJungleBossKills = createFrom.PlayerStats.TotalJungleBossKills;
		totalDesertBossKills = createFrom.PlayerStats.TotalDesertBossKills;
		totalCaveBossKills = createFrom.PlayerStats.TotalCaveBossKills;
		totalFinalBossKills = createFrom.PlayerStats.TotalFinalBossKills;
		totalGoldAcquired = createFrom.PlayerStats.TotalGoldAcquired;
		totalEpicItemsDropped = createFrom.PlayerStats.TotalEpicItemsDropped;
		totalRareItemsDropped = createFrom.PlayerStats.TotalRareItemsDropped;
		
		highestNonCrit = createFrom.PlayerStats.HighestNonCrit;
		highestCrit = createFrom.PlayerStats.HighestCrit;
		// Read from the actor itself, unlike the counters above that come from PlayerStats.
		highestDifficulty = createFrom.highestDifficulty;
		nextDailyReward = createFrom.PlayerStats.NextDailyReward;
		totalDailyRewardsClaimed = createFrom.PlayerStats.TotalDailyRewardsClaimed;
		skippedTutorial = createFrom.PlayerStats.SkippedTutorial;
		
		//----------------------------------------------------------------------------------------------------
		// SAVED OBJECTIVES
		savedObjective = QuestManager.checkpointObjective_normal;
		// Checkpoints come from QuestManager's static state rather than createFrom, so they
		// reflect quest progress at the moment the pack is built.
		savedObjective_hard = QuestManager.checkpointObjective_hard;
		savedObjective_veryHard = QuestManager.checkpointObjective_veryHard;
		
		// MINIQUEST DATA
		miniquests = MiniQuestManager.GetMiniQuestsToSave();
		
		// ARENA DATA
		highestArenaWave = createFrom.highestArenaWave;

		// STAMINA
		stamina = createFrom.staminaRemaining;
		staminaCountdown = createFrom.staminaCountdownEnd;
		
		// Copied from the global Constants flag at snapshot time.
		hasMadePurchase = Constants.HAS_MADE_PURCHASE;

		// TIMED NOTIFICATIONS
		notificationIDs = NotificationManager.NotificationIDs.ToArray();
	}

	//====================================================================================================
	public DataPack_Stats(SerializationInfo info, StreamingContext context)
	{
		//----------------------------------------------------------------------------------------------------
		// ABILITIES, XP, AND POTIONS
		level = info.GetInt32("level");
		xp = info.GetInt32("xp");
		// Reference-typed members come back through GetValue with their declared type and are
		// cast.
		potion = (InvRechargeablePotion) info.GetValue("potion", typeof(InvRechargeablePotion));
		unlockedActiveAbilities = (UnlockedAbilityContainer[]) info.GetValue("unlockedActiveAbilities", typeof(UnlockedAbilityContainer[]));
		unlockedPassiveAbilities = (UnlockedAbilityContainer[]) info.GetValue("unlockedPassiveAbilities", typeof(UnlockedAbilityContainer[]));
		equippedActiveAbilities = (string[]) info.GetValue("equippedActiveAbilities", typeof(string[]));
		equippedPassiveAbilities = (string[]) info.GetValue("equippedPassiveAbilities", typeof(string[]));
		// Read unguarded, like everything up to highestArenaWave, so every save must carry it.
		numRespecs = info.GetInt32("numRespecs");
		
		//----------------------------------------------------------------------------------------------------
		// WAYPOINTS
		normalWaypointsFound = (int[]) info.GetValue("normalWaypointsFound", typeof(int[]));
		hardWaypointsFound = (int[]) info.GetValue("hardWaypointsFound", typeof(int[]));
		veryHardWaypointsFound = (int[]) info.GetValue("veryHardWaypointsFound", typeof(int[]));
		
		//----------------------------------------------------------------------------------------------------
		// STATS
		totalDeaths = info.GetUInt32("totalDeaths");
		totalEnemiesKilled = info.GetUInt32("totalEnemiesKilled");
		totalElitesKilled = info.GetUInt32("totalElitesKilled");
		totalJungleBossKills = info.GetUInt32("totalJungleBossKills");
		totalDesertBossKills = info.GetUInt32("totalDesertBossKills");
		totalCaveBossKills = info.GetUInt32("totalCaveBossKills");
		totalFinalBossKills = info.GetUInt32("totalFinalBossKills");
		// The only 64-bit counter, read with GetUInt64.
		totalGoldAcquired = info.GetUInt64("totalGoldAcquired");
		totalEpicItemsDropped = info.GetUInt32("totalEpicItemsDropped");
		totalRareItemsDropped = info.GetUInt32("totalRareItemsDropped");
		
		// COMBAT POWER
		highestNonCrit = info.GetInt32("highestNonCrit");
		highestCrit = info.GetInt32("highestCrit");
		
		// Stored as an int; the cast accepts any int, including ones no enum member has.
		highestDifficulty = (Constants.Difficulty) info.GetInt32("highestDifficulty");
		
		//----------------------------------------------------------------------------------------------------
		// SAVED OBJECTIVES
		savedObjective = (QuestManager.QuestObjective) info.GetInt32("savedObjective");
		// The normal checkpoint above is required; only hard and very hard have fallbacks.
		try
		{
			savedObjective_hard = (QuestManager.QuestObjective) info.GetInt32("savedObjective_hard");
		}
		catch
		{
			savedObjective_hard = QuestManager.QuestObjective.ENTER_JUNGLE_LVL_03;
		}
		
		try
		{
			savedObjective_veryHard = (QuestManager.QuestObjective) info.GetInt32("savedObjective_veryHard");
		}
		catch
		{
			savedObjective_veryHard = QuestManager.QuestObjective.ENTER_JUNGLE_LVL_03;
		}
		
		// MINIQUEST DATA
		miniquests = (MiniQuestContainer[]) info.GetValue("miniquests", typeof(MiniQuestContainer[]));
		
		// ARENA DATA
		highestArenaWave = info.GetInt32("highestArenaWave");

		// STAMINA
		try
		{
			// A save without stamina loads with 5.
			stamina = info.GetInt32("stamina");
		}
		catch
		{
			// Leftover players from before launch might need this safeguard
			stamina = 5;
		}
		
		try
		{
			staminaCountdown = (DateTime) info.GetValue("staminaCountdown", typeof(DateTime));
		}
		catch
		{
			// Leftover players from before launch might need this safeguard
			staminaCountdown = TimeManager.currentTime;
		}
		
		try
		{
			// If the key is missing, the catch sets the shared Constants.HAS_MADE_PURCHASE flag to
			// false and leaves this field at its default of false.
			hasMadePurchase = info.GetBoolean("hasMadePurchase");
		}
		catch
		{
			// Constants value is already defaulted to false.
			// We want to make this safeguard because it has been determined that we don't actually require
			// a save for this option, as it can simply be checked once per app launch.
			Constants.HAS_MADE_PURCHASE = false;
		}

		try
		{
			// A missing list loads as null rather than as an empty array.
			notificationIDs = (int[]) info.GetValue("notificationIDs", typeof(int[]));
		}
		catch
		{
			notificationIDs = null;
		}

		//----------------------------------------------------------------------------------------------------
		// SAVE LABELS
		try
		{
			// Device ID and timestamp each load as null when absent.
			uniqueDeviceID = info.GetString("uniqueDeviceID");
		}
		catch
		{
			uniqueDeviceID = null;
		}
		
		try
		{
			saveTimestamp = info.GetString("saveTimestamp");
		}
		catch
		{
			saveTimestamp = null;
		}
		
		//----------------------------------------------------------------------------------------------------
		// TUTORIAL
		try
		{
			// A missing flag means the tutorial was not skipped.
			skippedTutorial = info.GetBoolean("skippedTutorial");
		}
		catch
		{
			skippedTutorial = false;
		}
		
		//DAILY REWARD
		try
		{
			// The fallback uses DateTime.Now, the local clock at load time, whereas
			// staminaCountdown falls back to TimeManager.currentTime.
			nextDailyReward = (DateTime)info.GetValue("nextDailyReward", typeof(DateTime));
		}
		catch
		{
			nextDailyReward = DateTime.Now;
		}
		
		try
		{
			totalDailyRewardsClaimed = info.GetInt32("totalDailyRewardsClaimed");
		}
		catch
		{
			totalDailyRewardsClaimed = 0;
		}
	}
	
	//====================================================================================================
	void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) 
	{
		//----------------------------------------------------------------------------------------------------
		// ABILITIES, XP, AND POTIONS
		info.AddValue("level", level);
		// Keys here must match the names read by the constructor above; write order does not
		// matter because SerializationInfo looks values up by name.
		info.AddValue("xp", xp);
		info.AddValue("potion", potion);
		info.AddValue("unlockedActiveAbilities", unlockedActiveAbilities);
		info.AddValue("unlockedPassiveAbilities", unlockedPassiveAbilities);
		info.AddValue("equippedActiveAbilities", equippedActiveAbilities);
		info.AddValue("equippedPassiveAbilities", equippedPassiveAbilities);
		info.AddValue("numRespecs", numRespecs);
		
		//----------------------------------------------------------------------------------------------------
		// WAYPOINTS
		info.AddValue("normalWaypointsFound", normalWaypointsFound);
		info.AddValue("hardWaypointsFound", hardWaypointsFound);
		info.AddValue("veryHardWaypointsFound", veryHardWaypointsFound);
		
		//----------------------------------------------------------------------------------------------------
		// STATS
		info.AddValue("totalDeaths", totalDeaths);
		info.AddValue("totalEnemiesKilled", totalEnemiesKilled);
		info.AddValue("totalElitesKilled", totalElitesKilled);
		info.AddValue("totalJungleBossKills", totalJungleBossKills);
		info.AddValue("totalDesertBossKills", totalDesertBossKills);
		info.AddValue("totalCaveBossKills", totalCaveBossKills);
		info.AddValue("totalFinalBossKills", totalFinalBossKills);
		info.AddValue("totalGoldAcquired", totalGoldAcquired);
		info.AddValue("totalEpicItemsDropped", totalEpicItemsDropped);
		info.AddValue("totalRareItemsDropped", totalRareItemsDropped);
		
		// COMBAT POWER
		info.AddValue("highestNonCrit", highestNonCrit);
		info.AddValue("highestCrit", highestCrit);

		// Enums are written as int to pair with the GetInt32 casts on load.
		info.AddValue("highestDifficulty", (int) highestDifficulty);
		
		//----------------------------------------------------------------------------------------------------
		// SAVED OBJECTIVES
		info.AddValue("savedObjective", (int) savedObjective);
		info.AddValue("savedObjective_hard", (int) savedObjective_hard);
		info.AddValue("savedObjective_veryHard", (int) savedObjective_veryHard);
		
		// MINIQUEST DATA
		info.AddValue("miniquests", miniquests);
		
		// ARENA DATA
		info.AddValue("highestArenaWave", highestArenaWave);

		// STAMINA
		info.AddValue("stamina", stamina);
		// DateTime values are stored as whole objects and read back with GetValue.
		info.AddValue("staminaCountdown", staminaCountdown);

		// PURCHASE STATES
		info.AddValue("hasMadePurchase", hasMadePurchase);
		
		// TIMED NOTIFICATIONS
		info.AddValue("notificationIDs", notificationIDs);
		
		//----------------------------------------------------------------------------------------------------
		// SAVE LABELS
		info.AddValue("uniqueDeviceID", uniqueDeviceID);
		info.AddValue("saveTimestamp", saveTimestamp);
		
		//----------------------------------------------------------------------------------------------------
		// TUTORIAL
		info.AddValue("skippedTutorial", skippedTutorial);
		
		//----------------------------------------------------------------------------------------------------
		// DAILY REWARD
		info.AddValue("nextDailyReward", nextDailyReward);
		// Every guarded key is always written, so a pack saved here reloads without reaching any
		// fallback branch.
		info.AddValue("totalDailyRewardsClaimed", totalDailyRewardsClaimed);
	}
}
