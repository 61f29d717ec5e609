using UnityEngine;
using System.Collections.Generic;

//====================================================================================================
public abstract class BaseMapData : MonoBehaviour 
{
	//====================================================================================================
	// MAP DATA CONTAINER
	public class MapDataContainer
	{
		//========================================
		// ACTIVE ENEMIES
		// Holds the information about the active enemies so they can be respawned with their state and stats
		public struct ActiveEnemyInfo
		{
			public string name; // The ID of the enemy
			public Vector3 location;
			public EnemyStats stats;
			// The enemy current difficulty, preserved between zone transitions
			public Enemy.EnemyDifficulty difficulty;
			// The enemy type, preserved between zone transitions
			public Enemy.EnemyType enemyType;
			// The enemy elite affixes (if any), injected again upon any zone transition
			public Enemy.EliteAffixes[] eliteAffixes;
			// The state of minimap visibility, restored when the player re-enters
			public bool hasBeenSeenByPlayer;
		}
		
		public ActiveEnemyInfo[] activeEnemies;
		
		//========================================
		// TREASURE CHESTS
		public struct TreasureChestInfo
		{
			public int uniqueId;
			public bool opened;
		}
		
		public TreasureChestInfo[] chestInfo;
		
		//========================================
		// LOOT DROPS & GOLD DROPS
		public struct LootDropInfo
		{
			public InvBaseItem item;
			public Vector3 position;
			public Quaternion rotation;
			public bool resultOfConsume;
		}
		
		public struct GoldDropInfo
		{
			public uint amount;
			public Vector3 position;
			public Quaternion rotation;
		}
		
		public LootDropInfo[] lootDrops;
		public GoldDropInfo[] goldDrops;
		
		//========================================
		// STATS
		// Zone stat information
		public int deaths = 0;
		public int normalKills = 0;
		public int eliteKills = 0;
		public int chests = 0;
		public int consumes = 0;
		public int commonDrops = 0;
		public int magicDrops = 0;
		public int rareDrops = 0;
		public int epicDrops = 0;
		public int LegendaryDrops = 0;
		public int goldDropped = 0;
		public int potionsUsed = 0;
		public int mapOpens = 0;
		public int levelUps = 0;
		public int breakablesBroken = 0;
		
		// Beginning and ending level (to track how many levels the player gained)
		public int beginningLevel = 0;
		public int endingLevel = 0;

		//====================================================================================================
		public bool collectedData
		{
			get;
			private set;
		}
		
		//----------------------------------------------------------------------------------------------------
		public void CollectData()
		{
			// Clears the previous snapshot first, so any category with nothing in the scene ends
			// as null, not as stale data or an empty array.
			collectedData = true;
			
			// Discard old stuff
			goldDrops = null;
			lootDrops = null;
			activeEnemies = null;
			chestInfo = null;
			
			//----------------------------------------------------------------------------------------------------
			LootManager lootManager = LootManager.GetInstance();
			
			// Gold drops
			// Adding dropped gold to the current zone persistent data so that they are seen again on return
			LootManager.DroppedGoldContainer[] gArray = lootManager.GetGoldDropArray();
			if(gArray != null && gArray.Length > 0)
			{
				goldDrops = new GoldDropInfo[gArray.Length];
				for(int i = 0; i < goldDrops.Length; i++)
				{
					goldDrops[i] = new GoldDropInfo {
						amount = gArray[i].amount,
						position = gArray[i].position,
						rotation = gArray[i].rotation,
					};
				}
			}
			
			// Loot drops
			// Adding dropped loot to the current zone persistent data so that they are seen again on return
			LootManager.DroppedLootContainer[] lArray = lootManager.GetLootDropArray();
			if(lArray != null && lArray.Length > 0)
			{
				lootDrops = new LootDropInfo[lArray.Length];
				for(int i = 0; i < lootDrops.Length; i++)
				{
					lootDrops[i] = new LootDropInfo {
						item = lArray[i].item,
						position = lArray[i].position,
						rotation = lArray[i].rotation,
						resultOfConsume = lArray[i].isResultOfConsume,
					};
				}
			}
			
			//--------------------------------
			// Direct list of all Enemies present on the map
			Enemy[] enemyArray = (Enemy[]) GameObject.FindObjectsOfType(typeof(Enemy));
			
			if(enemyArray != null && enemyArray.Length > 0)
			{
				List<ActiveEnemyInfo> infoList = new List<ActiveEnemyInfo>();
				// Pack enemies are skipped because their normal spawners create them again, so
				// saving them would duplicate them.
				for(int i = 0; i < enemyArray.Length; i++)
				{
					// Ignore:
					// Dead enemies
					if(enemyArray[i].IsDead())
						continue;
					
					// Pack enemies (they are automatically spawned by normal spawners)
					if(enemyArray[i].enemyType == Enemy.EnemyType.Pack)
						continue;
					
					// Dimensional Rift boss (bad things happen if we save it)
					if(Constants.IsDimensionalRiftMap() && (enemyArray[i] is MeleeEnemy_DimensionalRift_Boss || enemyArray[i] is RangedEnemy_DimensionalRift_Boss))
						continue;
					
					ActiveEnemyInfo info;
					
					info = new ActiveEnemyInfo();
					info.name = enemyArray[i].Name;
					info.difficulty = enemyArray[i].difficulty;
					info.enemyType = enemyArray[i].enemyType;
					info.eliteAffixes = enemyArray[i].GetEliteAffixes();
					info.location = enemyArray[i].transform.position;
					// The stats reference is stored as is; if EnemyStats is a class, the snapshot
					// shares it with the live enemy.
					info.stats = enemyArray[i].EnemyStats;
					
					// Save the state of minimap visibility so that it can be restored when player re-enters
					info.hasBeenSeenByPlayer = enemyArray[i].hasBeenSeenByPlayer;
					infoList.Add(info);
				}
				
				activeEnemies = infoList.ToArray();
			}
			
			//--------------------------------
			// Direct list of all TreasureChestReceivers present on the map
			TreasureChestReceiver[] tArray = (TreasureChestReceiver[]) GameObject.FindObjectsOfType(typeof(TreasureChestReceiver));
			
			if(tArray != null && tArray.Length > 0)
			{
				chestInfo = new TreasureChestInfo[tArray.Length];
				for(int i = 0; i < chestInfo.Length; i++)
				{
					chestInfo[i] = new TreasureChestInfo {
						uniqueId = tArray[i].uniqueId,
						opened = tArray[i].opened,
					};
				}
			}
		}
		
		//----------------------------------------------------------------------------------------------------
		public void InjectData()
		{
			// Marks the container as consumed; each snapshot array is nulled once replayed, so
			// data is restored only once.
			collectedData = false;
			
			//----------------------------------------------------------------------------------------------------
			int i;
			
			// Drop any loot
			if(lootDrops != null && lootDrops.Length > 0)
			{
				for(i = 0; i < lootDrops.Length; i++)
				{
					LootManager.AddLootDrop(new LootManager.DroppedLootContainer {
						item = lootDrops[i].item,
						position = lootDrops[i].position,
						rotation = lootDrops[i].rotation,
						isResultOfConsume = lootDrops[i].resultOfConsume,
					});
				}
				
				lootDrops = null;
			}
			
			// Drop any gold
			if(goldDrops != null && goldDrops.Length > 0)
			{
				for(i = 0; i < goldDrops.Length; i++)
				{
					LootManager.AddGoldDrop(new LootManager.DroppedGoldContainer {
						amount = goldDrops[i].amount,
						position = goldDrops[i].position,
						rotation = goldDrops[i].rotation,
					});
				}
				
				goldDrops = null;
			}
			
			//--------------------------------
			// Inject any enemies
			if(activeEnemies != null && activeEnemies.Length > 0)
			{
				// Enemies spawn in reverse of the order they were collected in.
				for(i = activeEnemies.Length - 1; i > -1; i--)
				{
					Enemy spawnedEnemy = ActorFactory.SpawnEnemy(activeEnemies[i]);
					
					// Restore the state of minimap visibility
					if(spawnedEnemy != null)
					{
						spawnedEnemy.hasBeenSeenByPlayer = activeEnemies[i].hasBeenSeenByPlayer;
						spawnedEnemy.Name = activeEnemies[i].name;
					}
				}
				
				activeEnemies = null;
			}
			
			//--------------------------------
			// Inject any open treasure chests
			// Find the chests present on the map and match them by unique id
			if(chestInfo != null && chestInfo.Length > 0)
			{
				// Chests are matched to saved entries by uniqueId, so ids must be unique within a
				// scene; saved ids with no chest in the scene are ignored.
				TreasureChestReceiver[] cArray = (TreasureChestReceiver[]) GameObject.FindObjectsOfType(typeof(TreasureChestReceiver));
				
				if(cArray != null && cArray.Length > 0)
				{
					for(i = 0; i < chestInfo.Length; i++)
					{
						for(int j = 0; j < cArray.Length; j++)
						{
							if(cArray[j].uniqueId == chestInfo[i].uniqueId)
							{
								// Match found, set opened state
								cArray[j].SetOpenedState(chestInfo[i].opened);
								break;
							}
						}
					}
				}
				
				chestInfo = null;
			}
		}
		
		//----------------------------------------------------------------------------------------------------
		// CLear out all dynamic map content that we have on file. This is useful when entering the Boss map, where anything that might linger
		// can affect the progress of the guided quest.
		public void DiscardItemData()
		{
			lootDrops = null;
			goldDrops = null;
			chestInfo = null;
		}
		
		//----------------------------------------------------------------------------------------------------
		// CLear out all enemies that we have on file. 
		public void DiscardEnemyData()
		{
			activeEnemies = null;
		}
	}
	
	//////////////////////////////////////////////////////////////////////////////////////////////////////////
	//======================================================================================================//
	//												MAP DATA												//
	//======================================================================================================//
	//////////////////////////////////////////////////////////////////////////////////////////////////////////
	Dictionary<int, MapDataContainer> _mapDataDictionary;
	/// <summary>
	/// Made on first use, keyed by scene build index, and holds one container per visited level.
	/// </summary>
	public Dictionary<int, MapDataContainer> mapDataDictionary
	{
		get
		{
			if(_mapDataDictionary == null)
			{
				_mapDataDictionary = new Dictionary<int, MapDataContainer>();
			}
			
			return _mapDataDictionary;
		}
	}
	
	//////////////////////////////////////////////////////////////////////////////////////////////////////////
	//======================================================================================================//
	//												METHODS													//
	//======================================================================================================//
	//////////////////////////////////////////////////////////////////////////////////////////////////////////
	//----------------------------------------------------------------------------------------------------
	// Save data to the referenced map pool
	public void CollectData()
	{
		GetCurrentLevelContainer().CollectData();
	}
	
	//----------------------------------------------------------------------------------------------------
	public MapDataContainer GetCurrentLevelContainer()
	{
		// Creates an empty container for a level on first visit, so collecting data never fails on
		// a missing key.
		if(!mapDataDictionary.ContainsKey(Application.loadedLevel))
		{
			mapDataDictionary.Add(Application.loadedLevel, new MapDataContainer());
		}
		
		return mapDataDictionary[Application.loadedLevel];
	}
	
	//----------------------------------------------------------------------------------------------------
	public MapDataContainer GetMapDataContainer(int levelId)
	{
		MapDataContainer mdc;
		if(mapDataDictionary.TryGetValue(levelId, out mdc))
		{
			return mdc;
		}
		
		return null;
	}
	
	//----------------------------------------------------------------------------------------------------
	public bool MapDataContainerHasCollectedData(int levelId)
	{
		MapDataContainer mdc;
		if(mapDataDictionary.TryGetValue(levelId, out mdc))
		{
			return mdc.collectedData;
		}
		
		return false;
	}
	
	//----------------------------------------------------------------------------------------------------
	// Inject data, and clean it out from the local pool so we don't use stale content.
	public void InjectData()
	{
		MapDataContainer container = null;
		// A level never collected has no container, and injection does nothing.
		mapDataDictionary.TryGetValue(Application.loadedLevel, out container);
		if(container != null)
		{
			// We found some data, so we are coming into a map that has already been visited. Go through any stored objects and respawn them.
			container.InjectData();
			// Discards run after InjectData even though it already nulls each array it replays, so
			// nothing stored can be replayed twice.
			container.DiscardItemData();
			container.DiscardEnemyData();
		}
	}
	
	//----------------------------------------------------------------------------------------------------
	// To be used when a new game starts; discard any leftover stuff just to be safe.
	public void DiscardAllData()
	{
		mapDataDictionary.Clear();
	}
	
	//----------------------------------------------------------------------------------------------------
	// Clear out any stored items for the level the player is in. This is useful when entering the Boss map as the player should
	// not bring any item drops into the level.
	public abstract void DiscardBossLevelItems();
}
