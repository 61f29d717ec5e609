/*
 * Spawns the enemies configured on this object once, either in Start or after a delay, then
 * destroys the whole object. Before spawning it checks the current map's data for the loaded scene
 * and skips everything once data has been collected there. Each container gives a fixed enemy type
 * or a weighted random pick. Each spawn's level is drawn between one below and one above the
 * player's level, clamped to the enemy level range, and the enemy is tagged with this object's
 * name.
 */
using UnityEngine;

public class SpawnEnemyMessenger : MonoBehaviour {

	/// <summary>
	/// Kinds chosen in the inspector. Each one except None and Random maps to the Enemy.EnemyType
	/// of the same name in SpawnEnemies.
	/// </summary>
	public enum SpawnType {
		None,
		Ranged,
		Melee,
		Magic,
		Alpha,
        Pack, 
        Swarm,
        JungleBoss,
        DesertBoss,
        CaveBoss,
		FinalBoss,
		Random,
		ArcticBoss
	}
	
	[System.Serializable]
	public class SpawnContainer {
		public SpawnType enemyType;
		public Transform spawnPosTransform;
		public bool melee=true,ranged=true,magic=true,alpha=true,swarm=true;
	}
	public SpawnContainer[] spawnContainers;
	/// <summary>
	/// Seconds to wait before spawning; zero or less spawns right away in Start.
	/// </summary>
	public float delay = 0f;

	void Start () {
		if(delay <= 0) {
			// On the immediate path, an empty container list removes the object without reading
			// map data.
			if(spawnContainers.Length < 1)
				Destroy(this.gameObject);
			else {
				if(CanSpawn()) {
					SpawnEnemies();	
				}
				else 
					Destroy(this.gameObject);
			}
		}
		else
			Invoke("DelayedSpawn", delay);
	}
	
	/// <summary>
	/// Called by name through Invoke from Start, so renaming it breaks the delayed path without any
	/// error.
	/// </summary>
	private void DelayedSpawn() {
		if(CanSpawn())
			SpawnEnemies();
		else
			Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Returns false once the current map has collected data for the loaded scene. Otherwise it
	/// adds the container count to the actor manager's enemy total and returns true. With no
	/// current map data it allows spawning and counts nothing.
	/// </summary>
	private bool CanSpawn() {
		BaseMapData currentMapData = GameManager.GetCurrenMapData();
		if(currentMapData != null) {
			if(currentMapData.MapDataContainerHasCollectedData(Application.loadedLevel))
				return false;
			
			ActorManager.GetInstance().AddToEnemyTotal(spawnContainers.Length);
			return true;
		}
		else
			return true;
	}
	
	/// <summary>
	/// Handles only containers that have a spawn transform, then destroys this object in every
	/// case.
	/// </summary>
	private void SpawnEnemies() {
		for(int i=0;i<spawnContainers.Length;i++){	
			if(spawnContainers[i].spawnPosTransform) {
				Enemy.EnemyType typeToSpawn=Enemy.EnemyType.None;
				// Magic in the JUNGLE_01 scene is rewritten to Random inside the container itself,
				// not in a local copy.
				if(spawnContainers[i].enemyType == SpawnType.Magic && Application.loadedLevel == Constants.JUNGLE_01)
					spawnContainers[i].enemyType = SpawnType.Random;
				switch(spawnContainers[i].enemyType) {
					case SpawnType.Random:
						// Slots 0 to 5 are ranged, melee, magic, alpha, a slot that is always 0,
						// and swarm. Alpha weighs 0.2 where the other enabled kinds weigh 1.
						float[] typeWeights = new float[6];
						if(spawnContainers[i].ranged)
							typeWeights[0] = 1;
						if(spawnContainers[i].melee)
							typeWeights[1] = 1;
						if(spawnContainers[i].magic)
							if(Application.loadedLevel != Constants.JUNGLE_01)
								typeWeights[2]=1;
							else
								typeWeights[2]=0;
						if(spawnContainers[i].alpha)
							typeWeights[3]=0.2f;
						typeWeights[4]=0;
						if(spawnContainers[i].swarm)
							typeWeights[5]=1;
							
						// The chosen index plus one is cast to Enemy.EnemyType; for example, index
						// 5 (swarm) gives value 6.
						typeToSpawn=(Enemy.EnemyType)(AI.FuzzyLogic.ChooseState(typeWeights.Length,typeWeights,true)+1);
						break;
					case SpawnType.Alpha:
						typeToSpawn = Enemy.EnemyType.Alpha;
						break;
					case SpawnType.Magic:
						typeToSpawn = Enemy.EnemyType.Magic;
						break;
					case SpawnType.Melee:
						typeToSpawn = Enemy.EnemyType.Melee;
						break;
					case SpawnType.Pack:
						typeToSpawn = Enemy.EnemyType.Pack;
						break;
					case SpawnType.Ranged:
						typeToSpawn = Enemy.EnemyType.Ranged;
						break;
					case SpawnType.Swarm:
						typeToSpawn = Enemy.EnemyType.Swarm;
						break;
					case SpawnType.CaveBoss:
						typeToSpawn = Enemy.EnemyType.CaveBoss;
						break;
					case SpawnType.DesertBoss:
						typeToSpawn = Enemy.EnemyType.DesertBoss;
						break;
					case SpawnType.FinalBoss:
						typeToSpawn = Enemy.EnemyType.FinalBoss;
						break;
					case SpawnType.JungleBoss:
						typeToSpawn = Enemy.EnemyType.JungleBoss;
						break;
					case SpawnType.ArcticBoss:
						typeToSpawn = Enemy.EnemyType.ArcticBoss;
                        break;
				}
				// None means no case matched, so this container spawns nothing.
				if(typeToSpawn != Enemy.EnemyType.None){
					if(typeToSpawn == Enemy.EnemyType.Swarm){
						// The random level is then clamped. For example, with an enemy minimum of
						// 1, a level-1 player never meets a level-0 enemy.
						int level = Mathf.Clamp(NGUITools.RandomRange(ActorManager.Player.PlayerStats.CurrentLevel - 1,ActorManager.Player.PlayerStats.CurrentLevel + 1),Constants.GetEnemyMinLevel(),Constants.GetEnemyMaxLevel());
						// The swarm overload returns an array, and each non-null member is tagged
						// with this spawner's name.
						Enemy[] enemy = ActorFactory.SpawnEnemy(level,typeToSpawn,spawnContainers[i].spawnPosTransform.position,3,Constants.EnemyStyle.NONE,2.5f);
						if(enemy != null && enemy.Length > 0) {
							for(int ii=0;ii<enemy.Length;ii++){
								if(enemy[ii] != null)
									enemy[ii].SpawnName = gameObject.name;
							}	
						}
					}
					else if(typeToSpawn == Enemy.EnemyType.JungleBoss || typeToSpawn == Enemy.EnemyType.DesertBoss || typeToSpawn == Enemy.EnemyType.CaveBoss || typeToSpawn == Enemy.EnemyType.FinalBoss || typeToSpawn == Enemy.EnemyType.ArcticBoss) {
						int level = Mathf.Clamp(NGUITools.RandomRange(ActorManager.Player.PlayerStats.CurrentLevel - 1,ActorManager.Player.PlayerStats.CurrentLevel + 1),Constants.GetEnemyMinLevel(),Constants.GetEnemyMaxLevel());	
						// Boss types go through the overload that takes an explicit Boss
						// difficulty.
						Enemy enemy = ActorFactory.SpawnEnemy(level,typeToSpawn,Enemy.EnemyDifficulty.Boss,spawnContainers[i].spawnPosTransform.position,Constants.EnemyStyle.NONE);
						if(enemy != null)
							enemy.SpawnName = gameObject.name;
					}	
					else{
						int level = Mathf.Clamp(NGUITools.RandomRange(ActorManager.Player.PlayerStats.CurrentLevel - 1,ActorManager.Player.PlayerStats.CurrentLevel + 1),Constants.GetEnemyMinLevel(),Constants.GetEnemyMaxLevel());	
						Enemy enemy = ActorFactory.SpawnEnemy(level,typeToSpawn,spawnContainers[i].spawnPosTransform.position,Constants.EnemyStyle.NONE);
						if(enemy != null)
							enemy.SpawnName = gameObject.name;
					}
				}
			}
		}
			
		// The object goes away even if nothing spawned, so this spawner never runs twice.
		Destroy(this.gameObject);
	}
}
