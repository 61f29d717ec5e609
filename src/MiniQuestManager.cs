/*
 * Tracks a fixed catalogue of mini quests keyed by string, advances them from gameplay events, and
 * reports their state to the HUD and the save system. Initialize builds the SortedDictionary and
 * subscribes private handlers to player, chest and loot events. ClearInitialization drops the
 * dictionary and unsubscribes those handlers, so every query and handler assumes the initialized
 * state. Each handler turns an event into IncrementMiniQuest calls on specific keys, and that call
 * flashes the HUD icon when a quest becomes complete. GetMiniQuestsToSave and the loading overload
 * of Initialize round-trip progress through the same string keys.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MiniQuestManager
{
	/// <summary>
	/// Guards Initialize and ClearInitialization so the handlers are subscribed at most once and
	/// removed only while subscribed.
	/// </summary>
	public static bool Initialized = false;
	/// <summary>
	/// Set during a save load when any loaded quest is complete but unclaimed; it decides the final
	/// HUD icon state at the end of that load.
	/// </summary>
	private static bool completeQuest = false;
	
	/// <summary>
	/// Keyed by quest id; these keys are the names written to and matched against save containers,
	/// so renaming one orphans its saved progress. As a SortedDictionary it enumerates in the
	/// default string comparer's key order, not insertion order. Null until Initialize runs, and
	/// null again after ClearInitialization.
	/// </summary>
	private static SortedDictionary<string, MiniQuest> _miniQuestDict = null;
	
	/// <summary>
	/// Builds the catalogue and hooks the handlers only on the first call; later calls keep the
	/// existing dictionary and its progress. ActorManager.Player must already exist, because its
	/// events are subscribed directly.
	/// </summary>
	public static void Initialize()
	{
		if(!Initialized)
		{
			InitializeDictionary();
			
			ActorManager.Player.onEnemyKilledEvent 		+= OnEnemyKilled;
			ActorManager.Player.onPotionUsedEvent 			+= OnPotionUsed;
			ActorManager.Player.onBreakableSmashedEvent 	+= OnBreakableSmashed;
			ActorManager.Player.onEquipItemEvent 			+= OnItemEquipped;
			ActorManager.Player.onAbilityEquippedEvent 	+= OnAbilityEquipped;
			ActorManager.Player.onItemSoldEvent 			+= OnItemSold;
			ActorManager.Player.onItemPickedUpEvent 		+= OnItemPickedUp;
			ActorManager.Player.onAbilityUpgradedEvent		+= OnAbilityUpgraded;
			
			TreasureChestReceiver.onChestOpenedEvent 		+= OnChestOpened;
			LootManager.onConsumeUsedEvent					+= OnConsume;
			
			Initialized = true;
		}
	}
	/// <summary>
	/// Loads saved progress on top of the catalogue. Initialize() does nothing when already
	/// initialized, so a second load overlays data onto the existing quest objects rather than a
	/// fresh set, and quests absent from the save keep their current state.
	/// </summary>
	public static void Initialize(DataPack_Stats.MiniQuestContainer[] loadedProgress) 
	{
		Initialize();
		// Reset so that a previous load's result does not keep the icon flashing.
		completeQuest = false;
		
		// A null or empty array skips straight to the HUD update, which then stops the icon
		// flashing and hides the label.
		if(loadedProgress != null && loadedProgress.Length > 0) 
		{
			for (int i = 0; i < loadedProgress.Length; i++)
			{
				if (loadedProgress[i] != null)
				{
					MiniQuest mq = null;
					
					// Names that are not in the catalogue are ignored silently.
					if (_miniQuestDict.TryGetValue(loadedProgress[i].name, out mq))
					{
						// Overwrites progress, rank and status with the saved values before
						// completeness is checked.
						mq.InjectSaveData(loadedProgress[i].progress, loadedProgress[i].currentRank, loadedProgress[i].currentStatus);
						
						//Fire off flash quest here
						if (mq.IsComplete && !mq.WasClaimed)
						{
							completeQuest = true;						
							InterfaceManager.GetInstance().HUD.FlashMiniQuestIcon(true);
							InterfaceManager.GetInstance().HUD.ShowMiniQuestNewLabel();
						}
					}
				}
			}
		}
		
		// Final HUD state: flashing with the label if any loaded quest awaits claiming, otherwise
		// explicitly cleared.
		if(completeQuest)
		{
			InterfaceManager.GetInstance().HUD.FlashMiniQuestIcon(true);
			InterfaceManager.GetInstance().HUD.ShowMiniQuestNewLabel();
		}
		else
		{
			InterfaceManager.GetInstance().HUD.FlashMiniQuestIcon(false);
			InterfaceManager.GetInstance().HUD.HideMiniQuestNewLabel();
		}
	}
	
	
	/// <summary>
	/// Creates every quest with its localized name and description. The first four entries take a
	/// count of 3 with three-element goal and reward arrays; all others take a count of 1 with
	/// single-element arrays, so the array lengths must match that count when editing. Duplicate
	/// keys make Add throw ArgumentException, which leaves Initialized false and no handlers
	/// subscribed.
	/// </summary>
	private static void InitializeDictionary()
	{
		_miniQuestDict = new SortedDictionary<string, MiniQuest>();
		
		// Jungle
		_miniQuestDict.Add("overthrowTheEmperor", new MiniQuest(Localization.instance.Get("miniQuest_name_0"), Localization.instance.Get("miniQuest_desc_0"), 3, new int[] { 1, 1, 1 }, new uint[] { 1000, 10000, 25000 }, null, true, 0)); //Overthrow the Emporer
		_miniQuestDict.Add("pestControl", new MiniQuest(Localization.instance.Get("miniQuest_name_1"), Localization.instance.Get("miniQuest_desc_1"), 3, new int[] { 1, 1, 1 }, new uint[] { 1000, 10000, 25000 }, null, true, 0)); //Pest Control
		
		// Catacomb
		_miniQuestDict.Add("badGerg", new MiniQuest(Localization.instance.Get("miniQuest_name_2"), Localization.instance.Get("miniQuest_desc_2"), 3, new int[] { 1, 1, 1 }, new uint[] { 1000, 10000, 25000 }, null, true, 0)); //Bad Gerg
		
		// Gemlik
		_miniQuestDict.Add("lordOfIllusion", new MiniQuest(Localization.instance.Get("miniQuest_name_3"), Localization.instance.Get("miniQuest_desc_3"), 3, new int[] { 1, 1, 1 }, new uint[] { 5000, 20000, 50000 }, null, true, 0)); //Lord of Illusion
		
		// Over 9000
		_miniQuestDict.Add("over9000_rank1", new MiniQuest(Localization.instance.Get("miniQuest_name_4"), Localization.instance.Get("miniQuest_desc_4"), 1, new int[] { 250 }, new uint[] { 2000 }, null, false, 0)); // Over 9000
		// Ranked chains pass the previous rank's key as the string argument. Here the goals climb
		// 250, 2500, 9001, and all three ranks are fed by the same kill events.
		_miniQuestDict.Add("over9000_rank2", new MiniQuest(Localization.instance.Get("miniQuest_name_4"), Localization.instance.Get("miniQuest_desc_4"), 1, new int[] { 2500 }, new uint[] { 20000 }, "over9000_rank1", false, 1)); // Over 9000
		_miniQuestDict.Add("over9000_rank3", new MiniQuest(Localization.instance.Get("miniQuest_name_4"), Localization.instance.Get("miniQuest_desc_4"), 1, new int[] { 9001 }, new uint[] { 90001 }, "over9000_rank2", false, 2)); // Over 9000
		
		// Halp
		_miniQuestDict.Add("eliter_rank1", new MiniQuest(Localization.instance.Get("miniQuest_name_5"), Localization.instance.Get("miniQuest_desc_5"), 1, new int[] { 10 }, new uint[] { 1000 }, null, false, 0)); // Eliter, done with HALP
		_miniQuestDict.Add("eliter_rank2", new MiniQuest(Localization.instance.Get("miniQuest_name_5"), Localization.instance.Get("miniQuest_desc_5"), 1, new int[] { 100 }, new uint[] { 25000 }, "eliter_rank1", false, 1)); // Eliter, done with HALP
		_miniQuestDict.Add("eliter_rank3", new MiniQuest(Localization.instance.Get("miniQuest_name_5"), Localization.instance.Get("miniQuest_desc_5"), 1, new int[] { 1000 }, new uint[] { 250000 }, "eliter_rank2", false, 2)); // Eliter, done with HALP
		
		_miniQuestDict.Add("janeSmash_rank1", new MiniQuest(Localization.instance.Get("miniQuest_name_6"), Localization.instance.Get("miniQuest_desc_6"), 1, new int[] { 250 }, new uint[] { 500 }, null, false, 0)); // Jane Smash
		_miniQuestDict.Add("janeSmash_rank2", new MiniQuest(Localization.instance.Get("miniQuest_name_6"), Localization.instance.Get("miniQuest_desc_6"), 1, new int[] { 5000 }, new uint[] { 10000 }, "janeSmash_rank1", false, 1)); // Jane Smash
		_miniQuestDict.Add("janeSmash_rank3", new MiniQuest(Localization.instance.Get("miniQuest_name_6"), Localization.instance.Get("miniQuest_desc_6"), 1, new int[] { 25000 }, new uint[] { 50000 }, "janeSmash_rank2", false, 2)); // Jane Smash
		
		_miniQuestDict.Add("plunderPilgrim_rank1", new MiniQuest(Localization.instance.Get("miniQuest_name_7"), Localization.instance.Get("miniQuest_desc_7"), 1, new int[] { 25 }, new uint[] { 500 }, null, false, 0)); // Plunder Pilgrim
		_miniQuestDict.Add("plunderPilgrim_rank2", new MiniQuest(Localization.instance.Get("miniQuest_name_7"), Localization.instance.Get("miniQuest_desc_7"), 1, new int[] { 150 }, new uint[] { 5000 }, "plunderPilgrim_rank1", false, 1)); // Plunder Pilgrim
		_miniQuestDict.Add("plunderPilgrim_rank3", new MiniQuest(Localization.instance.Get("miniQuest_name_7"), Localization.instance.Get("miniQuest_desc_7"), 1, new int[] { 500 }, new uint[] { 25000 }, "plunderPilgrim_rank2", false, 2)); // Plunder Pilgrim
		
		_miniQuestDict.Add("toSkillOrNotToSkill_rank1", new MiniQuest(Localization.instance.Get("miniQuest_name_8"), Localization.instance.Get("miniQuest_desc_8"), 1, new int[] { 1 }, new uint[] { 2500 }, null, false, 0)); // To Skill Or Not To Skill
		_miniQuestDict.Add("toSkillOrNotToSkill_rank2", new MiniQuest(Localization.instance.Get("miniQuest_name_8"), Localization.instance.Get("miniQuest_desc_8"), 1, new int[] { 3 }, new uint[] { 10000 }, "toSkillOrNotToSkill_rank1", false, 0)); // To Skill Or Not To Skill
		_miniQuestDict.Add("toSkillOrNotToSkill_rank3", new MiniQuest(Localization.instance.Get("miniQuest_name_8"), Localization.instance.Get("miniQuest_desc_8"), 1, new int[] { 6 }, new uint[] { 25000 }, "toSkillOrNotToSkill_rank2", false, 0)); // To Skill Or Not To Skill
		
		_miniQuestDict.Add("rollinTheDice_rank1", new MiniQuest(Localization.instance.Get("miniQuest_name_9"), Localization.instance.Get("miniQuest_desc_9"), 1, new int[] { 10 }, new uint[] { 1000 }, null, false, 0)); // Cheater Cheater
		_miniQuestDict.Add("rollinTheDice_rank2", new MiniQuest(Localization.instance.Get("miniQuest_name_9"), Localization.instance.Get("miniQuest_desc_9"), 1, new int[] { 100 }, new uint[] { 10000 }, "rollinTheDice_rank1", false, 1)); // Cheater Cheater
		_miniQuestDict.Add("rollinTheDice_rank3", new MiniQuest(Localization.instance.Get("miniQuest_name_9"), Localization.instance.Get("miniQuest_desc_9"), 1, new int[] { 1000 }, new uint[] { 50000 }, "rollinTheDice_rank2", false, 2)); // Cheater Cheater
		
		// Unlike the chains, the bling, gem and quality entries pass null in the chain slot and
		// use their own text keys; each needs a single qualifying event.
		_miniQuestDict.Add("kingsAndQueensOfBling_rank1", new MiniQuest(Localization.instance.Get("miniQuest_name_10a"), Localization.instance.Get("miniQuest_desc_10a"), 1, new int[] { 1 }, new uint[] { 500 }, null, false, 0)); // King of Bling 1
		_miniQuestDict.Add("kingsAndQueensOfBling_rank2", new MiniQuest(Localization.instance.Get("miniQuest_name_10b"), Localization.instance.Get("miniQuest_desc_10b"), 1, new int[] { 1 }, new uint[] { 2500 }, null, false, 0)); // King of Bling 2
		_miniQuestDict.Add("kingsAndQueensOfBling_rank3", new MiniQuest(Localization.instance.Get("miniQuest_name_10c"), Localization.instance.Get("miniQuest_desc_10c"), 1, new int[] { 1 }, new uint[] { 25000 }, null, false, 0)); // King of Bling 3
		
		_miniQuestDict.Add("scavengerPro_rank1", new MiniQuest(Localization.instance.Get("miniQuest_name_11"), Localization.instance.Get("miniQuest_desc_11"), 1, new int[] { 100 }, new uint[] { 500 }, null, false, 0)); // Pro Scavenger
		_miniQuestDict.Add("scavengerPro_rank2", new MiniQuest(Localization.instance.Get("miniQuest_name_11"), Localization.instance.Get("miniQuest_desc_11"), 1, new int[] { 1000 }, new uint[] { 5000 }, "scavengerPro_rank1", false, 1)); // Pro Scavenger
		_miniQuestDict.Add("scavengerPro_rank3", new MiniQuest(Localization.instance.Get("miniQuest_name_11"), Localization.instance.Get("miniQuest_desc_11"), 1, new int[] { 5000 }, new uint[] { 25000 }, "scavengerPro_rank2", false, 2)); // Pro Scavenger
		
		_miniQuestDict.Add("alchemistAnarchy_rank1", new MiniQuest(Localization.instance.Get("miniQuest_name_12"), Localization.instance.Get("miniQuest_desc_12"), 1, new int[] { 25 }, new uint[] { 500 }, null, false, 0)); // Alchemist Anarchy
		_miniQuestDict.Add("alchemistAnarchy_rank2", new MiniQuest(Localization.instance.Get("miniQuest_name_12"), Localization.instance.Get("miniQuest_desc_12"), 1, new int[] { 250 }, new uint[] { 10000 }, "alchemistAnarchy_rank1", false, 1)); // Alchemist Anarchy
		_miniQuestDict.Add("alchemistAnarchy_rank3", new MiniQuest(Localization.instance.Get("miniQuest_name_12"), Localization.instance.Get("miniQuest_desc_12"), 1, new int[] { 2500 }, new uint[] { 50000 }, "alchemistAnarchy_rank2", false, 2)); // Alchemist Anarchy
		
		// Each of these needs one qualifying equip event, judged in OnAbilityEquipped.
		_miniQuestDict.Add("identityCrisis_str", new MiniQuest(Localization.instance.Get("miniQuest_name_13"), Localization.instance.Get("miniQuest_desc_13"), 1, new int[] { 1 }, new uint[] { 2500 }, null, false, 0)); // Identity Crisis - Str
		_miniQuestDict.Add("identityCrisis_dex", new MiniQuest(Localization.instance.Get("miniQuest_name_14"), Localization.instance.Get("miniQuest_desc_14"), 1, new int[] { 1 }, new uint[] { 2500 }, null, false, 0)); // Identity Crisis - Dex
		_miniQuestDict.Add("identityCrisis_int", new MiniQuest(Localization.instance.Get("miniQuest_name_15"), Localization.instance.Get("miniQuest_desc_15"), 1, new int[] { 1 }, new uint[] { 2500 }, null, false, 0)); // Identity Crisis - Int
		
		_miniQuestDict.Add("theAlmightyCoin_rank1", new MiniQuest(Localization.instance.Get("miniQuest_name_16"), Localization.instance.Get("miniQuest_desc_16"), 1, new int[] { 25 }, new uint[] { 500 }, null, false, 0)); // Almighty Coin
		_miniQuestDict.Add("theAlmightyCoin_rank2", new MiniQuest(Localization.instance.Get("miniQuest_name_16"), Localization.instance.Get("miniQuest_desc_16"), 1, new int[] { 250 }, new uint[] { 2500 }, "theAlmightyCoin_rank1", false, 1)); // Almighty Coin
		_miniQuestDict.Add("theAlmightyCoin_rank3", new MiniQuest(Localization.instance.Get("miniQuest_name_16"), Localization.instance.Get("miniQuest_desc_16"), 1, new int[] { 1000 }, new uint[] { 10000 }, "theAlmightyCoin_rank2", false, 2)); // Almighty Coin
		
		_miniQuestDict.Add("beGemmed_rank1", new MiniQuest(Localization.instance.Get("miniQuest_name_17a"), Localization.instance.Get("miniQuest_desc_17a"), 1, new int[] { 1 }, new uint[] { 10000 }, null, false, 0)); // Be Gemmed 1
		_miniQuestDict.Add("beGemmed_rank2", new MiniQuest(Localization.instance.Get("miniQuest_name_17b"), Localization.instance.Get("miniQuest_desc_17b"), 1, new int[] { 1 }, new uint[] { 50000 }, null, false, 0)); // Be Gemmed 2
		_miniQuestDict.Add("beGemmed_rank3", new MiniQuest(Localization.instance.Get("miniQuest_name_17c"), Localization.instance.Get("miniQuest_desc_17c"), 1, new int[] { 1 }, new uint[] { 250000 }, null, false, 0)); // Be Gemmed 3
		
		_miniQuestDict.Add("qualityControl_rank1", new MiniQuest(Localization.instance.Get("miniQuest_name_18a"), Localization.instance.Get("miniQuest_desc_18a"), 1, new int[] { 1 }, new uint[] { 10000 }, null, false, 0)); // Quality Control 1
		_miniQuestDict.Add("qualityControl_rank2", new MiniQuest(Localization.instance.Get("miniQuest_name_18b"), Localization.instance.Get("miniQuest_desc_18b"), 1, new int[] { 1 }, new uint[] { 50000 }, null, false, 0)); // Quality Control 2
		_miniQuestDict.Add("qualityControl_rank3", new MiniQuest(Localization.instance.Get("miniQuest_name_18c"), Localization.instance.Get("miniQuest_desc_18c"), 1, new int[] { 1 }, new uint[] { 250000 }, null, false, 0)); // Quality Control 3
	}
	
	/// <summary>
	/// Drops all quest state and removes the same handlers Initialize added, so no handler runs
	/// against the null dictionary. After this the public queries throw until Initialize is called
	/// again, and any progress not saved beforehand is lost.
	/// </summary>
	public static void ClearInitialization()
	{
		if(Initialized)
		{
			_miniQuestDict.Clear();
			_miniQuestDict = null;
			
			ActorManager.Player.onEnemyKilledEvent 		-= OnEnemyKilled;
			ActorManager.Player.onPotionUsedEvent 			-= OnPotionUsed;
			ActorManager.Player.onBreakableSmashedEvent 	-= OnBreakableSmashed;
			ActorManager.Player.onEquipItemEvent 			-= OnItemEquipped;
			ActorManager.Player.onAbilityEquippedEvent 	-= OnAbilityEquipped;
			ActorManager.Player.onItemSoldEvent 			-= OnItemSold;
			ActorManager.Player.onItemPickedUpEvent 		-= OnItemPickedUp;
			ActorManager.Player.onAbilityUpgradedEvent  	-= OnAbilityUpgraded;
			
			TreasureChestReceiver.onChestOpenedEvent 						-= OnChestOpened;
			LootManager.onConsumeUsedEvent		 						-= OnConsume;
			
			Initialized = false;
		}
	}
	
	/// <summary>
	/// Collects the quests whose CanDisplay is true, in the dictionary's key order, into a new
	/// array on each call.
	/// </summary>
	public static MiniQuest[] GetMiniQuestDisplayList()
	{
		List<MiniQuest> mq_list = new List<MiniQuest>();
		
		foreach(KeyValuePair<string, MiniQuest> kvp in _miniQuestDict)
		{
			if(kvp.Value.CanDisplay)
			{
				mq_list.Add(kvp.Value);
			}
		}
		
		return mq_list.ToArray();
	}
	
	/// <summary>
	/// Builds save records only for quests touched in play: any progress, a rank above 0, or a
	/// status past DISCOVERED by the enum's numeric order. Untouched quests are omitted, so they
	/// return to their catalogue defaults on load.
	/// </summary>
	public static DataPack_Stats.MiniQuestContainer[] GetMiniQuestsToSave()
	{
		List<DataPack_Stats.MiniQuestContainer> list = new List<DataPack_Stats.MiniQuestContainer>();
		
		foreach(KeyValuePair<string, MiniQuest> kvp in _miniQuestDict)
		{
			if(kvp.Value.CurrentProgress > 0 || kvp.Value.CurrentRank > 0 || kvp.Value.CurrentStatus > MiniQuest.Status.DISCOVERED)
			{
				DataPack_Stats.MiniQuestContainer container = new DataPack_Stats.MiniQuestContainer();
				container.name = kvp.Key;
				container.progress = kvp.Value.CurrentProgress;
				container.currentRank = kvp.Value.CurrentRank;
				container.currentStatus = kvp.Value.CurrentStatus;
				
				list.Add(container);
			}
		}
		
		return list.ToArray();
	}
	
	/// <summary>
	/// An unknown id returns false; a null id makes TryGetValue throw ArgumentNullException.
	/// </summary>
	public static bool MiniQuestIsComplete(string id)
	{
		MiniQuest mq = null;
		_miniQuestDict.TryGetValue(id, out mq);
		
		if(mq != null) return mq.IsComplete;
		return false;
	}
	
	/// <summary>
	/// Returns the claimed flag alone, and false for an unknown id.
	/// </summary>
	public static bool MiniQuestIsCompleteAndClaimed(string id)
	{
		MiniQuest mq = null;
		_miniQuestDict.TryGetValue(id, out mq);
		
		if(mq != null) return mq.WasClaimed;
		return false;
	}
	
	/// <summary>
	/// Stops at the first complete but unclaimed quest; returns false when there is none.
	/// </summary>
	public static bool AnyMiniQuestsCompletedAndNotClaimed()
	{
		foreach(KeyValuePair<string, MiniQuest> kvp in _miniQuestDict)
		{
			if(kvp.Value.IsComplete && !kvp.Value.WasClaimed) return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The single path by which the handlers advance quests. A null quest or an already completed
	/// one is skipped, so the HUD flash below fires only on the call that crosses into completion.
	/// </summary>
	private static void IncrementMiniQuest(MiniQuest mq, int count)
	{
		if(mq != null && !mq.IsComplete)
		{
			mq.IncrementGoal(count);
			
			if(mq.IsComplete)
			{
				//Flash new mini quest notification
				InterfaceManager.GetInstance().HUD.FlashMiniQuestIcon(true);
				InterfaceManager.GetInstance().HUD.ShowMiniQuestNewLabel();
			}
		}
	}
	
	/// <summary>
	/// Routes a kill by difficulty. A boss kill logs an analytics event and may advance its
	/// region's quest. Elite and normal kills advance a three-rank chain and bump the current map's
	/// kill counter.
	/// </summary>
	private static void OnEnemyKilled(Enemy enemy)
	{
		// Unity's overloaded equality also treats destroyed objects as null.
		if(enemy == null)
			return;
		
		// Checked for null before each counter update below.
		BaseMapData.MapDataContainer data = GameManager.GetCurrentMapDataContainer();
		
		// Created fresh on each call because every boss case adds the same key, and a second Add
		// of that key would throw.
		Dictionary<string,string> flurryParams = new Dictionary<string, string>();
		
		switch(enemy.difficulty)
		{
		   case Enemy.EnemyDifficulty.Boss:
			{
				switch(enemy.enemyType)
				{
				    // Jungle
				    case Enemy.EnemyType.JungleBoss:
					{	
						flurryParams.Add("bossName","OnaiCul");
						FlurryAndroid.logEvent("boss_Killed",flurryParams);
						// Boss quests advance only when their CurrentRank equals the numeric game
						// difficulty. Example: at rank 0, only a kill at the difficulty whose
						// value is 0 counts; kills at other difficulties are logged but change
						// nothing.
						if( _miniQuestDict["overthrowTheEmperor"].CurrentRank == (int)Constants.gameDifficulty ) IncrementMiniQuest(_miniQuestDict["overthrowTheEmperor"], 1);
						break;
					}
					
				    case Enemy.EnemyType.DesertBoss:
					{
						flurryParams.Add("bossName","Neb");
						FlurryAndroid.logEvent("boss_Killed",flurryParams);
						if( _miniQuestDict["pestControl"].CurrentRank == (int)Constants.gameDifficulty ) IncrementMiniQuest(_miniQuestDict["pestControl"], 1);
						break;
					}
					
				    // Catacomb
				    case Enemy.EnemyType.CaveBoss:
					{
						flurryParams.Add("bossName","Gerg");
						FlurryAndroid.logEvent("boss_Killed",flurryParams);
						if( _miniQuestDict["badGerg"].CurrentRank == (int)Constants.gameDifficulty ) IncrementMiniQuest(_miniQuestDict["badGerg"], 1);
						break;
					}
					// Gem
				    case Enemy.EnemyType.FinalBoss:
					{
						flurryParams.Add("bossName","Neznarf");
						FlurryAndroid.logEvent("boss_Killed",flurryParams);
						if( _miniQuestDict["lordOfIllusion"].CurrentRank == (int)Constants.gameDifficulty ) IncrementMiniQuest(_miniQuestDict["lordOfIllusion"], 1);
						break;
					}
				}
				
				// Boss kills leave the map's kill counters untouched, and boss types not listed
				// above do nothing.
				break;
		   }
		   	
		   case Enemy.EnemyDifficulty.Elite:
			{
				// All three ranks receive every elite kill, against goals of 10, 100 and 1000;
				// IncrementMiniQuest skips a rank once it completes, while the others keep
				// counting.
				IncrementMiniQuest(_miniQuestDict["eliter_rank1"], 1); 
				IncrementMiniQuest(_miniQuestDict["eliter_rank2"], 1); 
				IncrementMiniQuest(_miniQuestDict["eliter_rank3"], 1); 
				
				if(data != null)
					data.eliteKills++;
				
				break;
		   }
		   
		   case Enemy.EnemyDifficulty.Normal:
			{
				// Same pattern for normal kills, against goals of 250, 2500 and 9001.
				IncrementMiniQuest(_miniQuestDict["over9000_rank1"], 1);
				IncrementMiniQuest(_miniQuestDict["over9000_rank2"], 1);
				IncrementMiniQuest(_miniQuestDict["over9000_rank3"], 1);
				
				if(data != null)
					data.normalKills++;
				
				break;
		   }
		}
	}
	
	/// <summary>
	/// Each smashed object counts once toward all three ranks (goals 250, 5000, 25000).
	/// </summary>
	private static void OnBreakableSmashed(BreakableObject obj)
	{
		if(obj != null)
		{
			IncrementMiniQuest(_miniQuestDict["janeSmash_rank1"], 1);
			IncrementMiniQuest(_miniQuestDict["janeSmash_rank2"], 1);
			IncrementMiniQuest(_miniQuestDict["janeSmash_rank3"], 1);
			
		}
	}
	
	/// <summary>
	/// Each potion counts toward all three ranks (goals 25, 250, 2500).
	/// </summary>
	private static void OnPotionUsed()
	{
		IncrementMiniQuest(_miniQuestDict["alchemistAnarchy_rank1"], 1);
		IncrementMiniQuest(_miniQuestDict["alchemistAnarchy_rank2"], 1);
		IncrementMiniQuest(_miniQuestDict["alchemistAnarchy_rank3"], 1);
	}
	
	/// <summary>
	/// On each equip it recounts the stat of every equipped active and passive ability rather than
	/// tracking changes, and it skips the work once all three quests are done.
	/// </summary>
	private static void OnAbilityEquipped(BaseAbility ability)
	{
		if(!_miniQuestDict["identityCrisis_str"].IsComplete || !_miniQuestDict["identityCrisis_dex"].IsComplete || !_miniQuestDict["identityCrisis_int"].IsComplete)
		{
			int strCount = 0;
			int dexCount = 0;
			int intCount = 0;
			
			PlayerAbility_Active[] actives = ActorManager.Player.GetEquippedActives();
			for(int i = 0, imax = actives.Length; i < imax; ++i)
			{
				// Empty slots are skipped, and abilities with any other stat count toward none of
				// the three totals.
				if(actives[i] == null) continue;
				
				if(actives[i].AbilityStat == BaseAbility.AbilStat.STRENGTH)
					strCount++;
				else if(actives[i].AbilityStat == BaseAbility.AbilStat.INTELLIGENCE)
					intCount++;
				else if(actives[i].AbilityStat == BaseAbility.AbilStat.DEXTERITY)
					dexCount++;
			}
			
			PlayerAbility_Passive[] passives = ActorManager.Player.GetEquippedPassives();
			for(int i = 0, imax = passives.Length; i < imax; ++i)
			{
				if(passives[i] == null) continue;
				
				if(passives[i].AbilityStat == BaseAbility.AbilStat.STRENGTH)
					strCount++;
				else if(passives[i].AbilityStat == BaseAbility.AbilStat.INTELLIGENCE)
					intCount++;
				else if(passives[i].AbilityStat == BaseAbility.AbilStat.DEXTERITY)
					dexCount++;
			}
			
			// Needs exactly seven abilities of one stat. The else-if order means at most one quest
			// advances per call, with strength checked first; IncrementMiniQuest ignores a
			// completed quest passed here.
			if(strCount == 7)
				IncrementMiniQuest(_miniQuestDict["identityCrisis_str"], 1);
			else if(dexCount == 7)
				IncrementMiniQuest(_miniQuestDict["identityCrisis_dex"], 1);
			else if(intCount == 7)
				IncrementMiniQuest(_miniQuestDict["identityCrisis_int"], 1);
		}
	}
	
	/// <summary>
	/// Only items above Common quality are considered, so a common gem or piece of gear never
	/// reaches any check. Equipment drives the bling and quality-control quests, a gem drives the
	/// socket quests, and each check recounts the full equipped gear.
	/// </summary>
	private static void OnItemEquipped(InvBaseItem item)
	{
		if(item != null)
		{
			if(item.quality > LootManager.ItemQuality.Common)
			{
				// Held equipment also counts toward the bling quests by the equipped item's own
				// quality; Magic quality matches none of these cases.
				if(item is InvEquipmentItem)
				{	
					if(item is InvHeldEquipmentItem)
					{
						switch(item.quality)
						{
						case LootManager.ItemQuality.Rare:
							if(!_miniQuestDict["kingsAndQueensOfBling_rank1"].IsComplete)
								IncrementMiniQuest(_miniQuestDict["kingsAndQueensOfBling_rank1"], 1);
							break;
						case LootManager.ItemQuality.Epic:
							if(!_miniQuestDict["kingsAndQueensOfBling_rank2"].IsComplete)
								IncrementMiniQuest(_miniQuestDict["kingsAndQueensOfBling_rank2"], 1);
							break;
						case LootManager.ItemQuality.Legendary:
							if(!_miniQuestDict["kingsAndQueensOfBling_rank3"].IsComplete)
								IncrementMiniQuest(_miniQuestDict["kingsAndQueensOfBling_rank3"], 1);
							break;
						}
					}
					
					// Counts the equipped gear by quality. A rank completes when exactly nine
					// pieces share Magic, Rare or Epic quality respectively; Legendary and other
					// qualities are not counted. Example: nine Rare pieces fail rank 1's Magic
					// test and advance rank 2.
					if(!_miniQuestDict["qualityControl_rank1"].IsComplete || !_miniQuestDict["qualityControl_rank2"].IsComplete || !_miniQuestDict["qualityControl_rank3"].IsComplete)
					{
						int magicCount = 0;
						int rareCount = 0;
						int epicCount = 0;
						
						InvEquipmentItem[] equips = ActorManager.Player.equipment.GetEquippedGear();
						for(int i = 0, imax = equips.Length; i < imax; ++i)
						{
							if(equips[i] != null)
							{
								switch(equips[i].quality)
								{
								case LootManager.ItemQuality.Magic:
									magicCount++;
									break;
								case LootManager.ItemQuality.Rare:
									rareCount++;
									break;
								case LootManager.ItemQuality.Epic:
									epicCount++;
									break;
								}
							}
						}
						
						// The first matching tier wins; a tier that is already complete falls
						// through to the next test.
						if(magicCount == 9 && !_miniQuestDict["qualityControl_rank1"].IsComplete)
						{
							IncrementMiniQuest(_miniQuestDict["qualityControl_rank1"], 1);
						}
						else if(rareCount == 9 && !_miniQuestDict["qualityControl_rank2"].IsComplete)
						{
							IncrementMiniQuest(_miniQuestDict["qualityControl_rank2"], 1);
						}
						else if(epicCount == 9 && !_miniQuestDict["qualityControl_rank3"].IsComplete)
						{
							IncrementMiniQuest(_miniQuestDict["qualityControl_rank3"], 1);
						}
					}
				}
				else if(item is InvGem)
				{
					if(!_miniQuestDict["beGemmed_rank1"].IsComplete || !_miniQuestDict["beGemmed_rank2"].IsComplete || !_miniQuestDict["beGemmed_rank3"].IsComplete)
					{
						// Counts the non-null sockets across the equipped gear, empty or filled,
						// and tallies the filled ones by gem quality.
						int totalGemSockets = 0;
						int totalMagic = 0;
						int totalRare = 0;
						int totalEpic = 0;
						
						InvEquipmentItem[] equips = ActorManager.Player.equipment.GetEquippedGear();
						
						if(equips != null && equips.Length > 0)
						{						
							for(int i = 0, imax = equips.Length; i < imax; ++i)
							{
								if(equips[i] != null && equips[i].sockets != null && equips[i].sockets.Length > 0)
								{
									for(int j = 0, jmax = equips[i].sockets.Length; j < jmax; ++j)
									{
										if(equips[i].sockets[j] != null)
										{
											totalGemSockets++;
											
											if(equips[i].sockets[j].socketedGem != null)
											{					
												switch(equips[i].sockets[j].socketedGem.quality)
												{
												case LootManager.ItemQuality.Magic:
													totalMagic++;
													break;
												case LootManager.ItemQuality.Rare:
													totalRare++;
													break;
												case LootManager.ItemQuality.Epic:
													totalEpic++;
													break;
												}
											}
										}
									}
								}
							}
						}
						
						// With no sockets, no gem quest can advance.
						if(totalGemSockets > 0)
						{
							totalGemSockets = Mathf.Max(totalGemSockets, 18);
							// The first quality whose tally equals the socket total advances its
							// rank, checked in Magic, Rare, Epic order.
							if(totalMagic == totalGemSockets && !_miniQuestDict["beGemmed_rank1"].IsComplete)
							{
								IncrementMiniQuest(_miniQuestDict["beGemmed_rank1"], 1);
							}
							else if(totalRare == totalGemSockets && !_miniQuestDict["beGemmed_rank2"].IsComplete)
							{
								IncrementMiniQuest(_miniQuestDict["beGemmed_rank2"], 1);
							}
							else if(totalEpic == totalGemSockets && !_miniQuestDict["beGemmed_rank3"].IsComplete)
							{
								IncrementMiniQuest(_miniQuestDict["beGemmed_rank3"], 1);
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Each opened chest counts toward all three ranks (goals 25, 150, 500).
	/// </summary>
	private static void OnChestOpened()
	{
		IncrementMiniQuest(_miniQuestDict["plunderPilgrim_rank1"], 1);
		IncrementMiniQuest(_miniQuestDict["plunderPilgrim_rank2"], 1);
		IncrementMiniQuest(_miniQuestDict["plunderPilgrim_rank3"], 1);
	}
	
	/// <summary>
	/// Each sale counts toward all three ranks (goals 25, 250, 1000).
	/// </summary>
	private static void OnItemSold()
	{
		IncrementMiniQuest(_miniQuestDict["theAlmightyCoin_rank1"], 1);
		IncrementMiniQuest(_miniQuestDict["theAlmightyCoin_rank2"], 1);
		IncrementMiniQuest(_miniQuestDict["theAlmightyCoin_rank3"], 1);
	}
	
	/// <summary>
	/// Every pickup counts, whatever the item, toward goals of 100, 1000 and 5000.
	/// </summary>
	private static void OnItemPickedUp(InvBaseItem item)
	{
		IncrementMiniQuest(_miniQuestDict["scavengerPro_rank1"], 1);
		IncrementMiniQuest(_miniQuestDict["scavengerPro_rank2"], 1);
		IncrementMiniQuest(_miniQuestDict["scavengerPro_rank3"], 1);
	}
	
	/// <summary>
	/// Only upgrades after which the ability reports IsFullyUpgraded count, toward goals of 1, 3
	/// and 6.
	/// </summary>
	private static void OnAbilityUpgraded(PlayerAbility abil)
	{
		if(abil != null && abil.IsFullyUpgraded)
		{
			IncrementMiniQuest(_miniQuestDict["toSkillOrNotToSkill_rank1"], 1);
			IncrementMiniQuest(_miniQuestDict["toSkillOrNotToSkill_rank2"], 1);
			IncrementMiniQuest(_miniQuestDict["toSkillOrNotToSkill_rank3"], 1);
		}
	}
	
	/// <summary>
	/// Each consumable use raised by LootManager counts toward goals of 10, 100 and 1000.
	/// </summary>
	private static void OnConsume()
	{
		IncrementMiniQuest(_miniQuestDict["rollinTheDice_rank1"], 1);
		IncrementMiniQuest(_miniQuestDict["rollinTheDice_rank2"], 1);
		IncrementMiniQuest(_miniQuestDict["rollinTheDice_rank3"], 1);
	}
}
