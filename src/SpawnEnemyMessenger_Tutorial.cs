/*
 * Spawns enemies whose level, damage and vitality come from each container rather than from the
 * player. Spawning happens once, in Start or after a delay, only while the quest objective allows
 * it, and the object then destroys itself. Each spawned enemy is added to the actor manager's
 * enemy total one at a time, gets the container's stats, is marked as seen by the player and is
 * tagged with this object's name.
 */
using UnityEngine;

public class SpawnEnemyMessenger_Tutorial : MonoBehaviour {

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
		/// <summary>
		/// Passed straight to the factory, with no clamp to the enemy level range.
		/// </summary>
		public int level = 1;
		/// <summary>
		/// minDmg and maxDmg are applied together through SetDamage after health is initialized.
		/// </summary>
		public int minDmg = 1;
		public int maxDmg = 2;
		public int vitality = 1;
		/// <summary>
		/// Applied together with vitality before InitializeHealth is called.
		/// </summary>
		public float vitalityModifier = 1;
		public bool melee = true, ranged = true, magic = true, alpha = true, swarm = true;
	}
	public SpawnContainer[] spawnContainers;
	public float delay = 0f;

	void Start () {
		if(delay <= 0) {
			// With no delay, an empty list destroys the object before the quest check runs.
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
	/// Called by name through Invoke from Start; keep the name in step with that string.
	/// </summary>
	private void DelayedSpawn() {
		if(CanSpawn())
			SpawnEnemies();
		else
			Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Spawns only while the quest is at or before PICKUP_ITEMS, which relies on the
	/// objective enum being ordered.
	/// </summary>
	private bool CanSpawn() {
		if(QuestManager.currentQuestObjective <= QuestManager.QuestObjective.PICKUP_ITEMS)
			return true;
		return false;
	}
	
	/// <summary>
	/// Picks types as the map-based spawner does, but overwrites stats after each spawn and counts
	/// enemies as they appear.
	/// </summary>
	private void SpawnEnemies() {
		for(int i=0;i<spawnContainers.Length;i++){	
			if(spawnContainers[i].spawnPosTransform) {
				Enemy.EnemyType typeToSpawn=Enemy.EnemyType.None;
				// Magic in the JUNGLE_01 scene is rewritten to Random in the container itself.
				if(spawnContainers[i].enemyType == SpawnType.Magic && Application.loadedLevel == Constants.JUNGLE_01)
					spawnContainers[i].enemyType = SpawnType.Random;
				switch(spawnContainers[i].enemyType) {
					case SpawnType.Random:
						// Slots 0 to 5 are ranged, melee, magic, alpha (0.2), a slot that is
						// always 0, and swarm.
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
							
						// The chosen index plus one becomes the Enemy.EnemyType value; for
						// example, index 0 gives value 1.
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
				if(typeToSpawn != Enemy.EnemyType.None){
					if(typeToSpawn == Enemy.EnemyType.Swarm){
						// The swarm group is spawned at the container's level, and every non-null
						// member gets the full stat override.
						Enemy[] enemy = ActorFactory.SpawnEnemy(spawnContainers[i].level,typeToSpawn,spawnContainers[i].spawnPosTransform.position,3,Constants.EnemyStyle.NONE,2.5f);
						if(enemy != null && enemy.Length > 0) {
							for(int ii=0;ii<enemy.Length;ii++){
								if(enemy[ii] != null){
									enemy[ii].SpawnName = gameObject.name;
									// Vitality and its modifier are written first, then
									// InitializeHealth is called, then damage is set; keep that
									// order when adding stats.
									enemy[ii].EnemyStats.SetVitality(spawnContainers[i].vitality);
									enemy[ii].EnemyStats.SetVitalityModifier(spawnContainers[i].vitalityModifier);
									enemy[ii].InitializeHealth();
									enemy[ii].EnemyStats.SetDamage(spawnContainers[i].minDmg,spawnContainers[i].maxDmg);
									// Every spawn starts with hasBeenSeenByPlayer already set.
									enemy[ii].hasBeenSeenByPlayer = true;
									// Counted per member, so a swarm adds one for each enemy that
									// actually spawned.
									ActorManager.GetInstance().AddToEnemyTotal(1);
								}	
							}
						}
					}
					else if(typeToSpawn == Enemy.EnemyType.JungleBoss || typeToSpawn == Enemy.EnemyType.DesertBoss || typeToSpawn == Enemy.EnemyType.CaveBoss || typeToSpawn == Enemy.EnemyType.FinalBoss || typeToSpawn == Enemy.EnemyType.ArcticBoss) {
						Enemy enemy = ActorFactory.SpawnEnemy(spawnContainers[i].level,typeToSpawn,Enemy.EnemyDifficulty.Boss,spawnContainers[i].spawnPosTransform.position,Constants.EnemyStyle.NONE);
						if(enemy != null) {
							// A boss is counted only when the factory returns it.
							ActorManager.GetInstance().AddToEnemyTotal(1);
							enemy.SpawnName = gameObject.name;
							enemy.EnemyStats.SetVitality(spawnContainers[i].vitality);
							enemy.EnemyStats.SetVitalityModifier(spawnContainers[i].vitalityModifier);
							enemy.InitializeHealth();
							enemy.EnemyStats.SetDamage(spawnContainers[i].minDmg,spawnContainers[i].maxDmg);
							enemy.hasBeenSeenByPlayer = true;
						}
					}	
					else{
						Enemy enemy = ActorFactory.SpawnEnemy(spawnContainers[i].level,typeToSpawn,spawnContainers[i].spawnPosTransform.position,Constants.EnemyStyle.NONE);
						if(enemy != null){
							ActorManager.GetInstance().AddToEnemyTotal(1);
							enemy.SpawnName = gameObject.name;
							enemy.EnemyStats.SetVitality(spawnContainers[i].vitality);
							enemy.EnemyStats.SetVitalityModifier(spawnContainers[i].vitalityModifier);
							enemy.InitializeHealth();
							enemy.EnemyStats.SetDamage(spawnContainers[i].minDmg,spawnContainers[i].maxDmg);
							enemy.hasBeenSeenByPlayer = true;
						}
					}
				}
			}
		}
			
		// The object goes away even if nothing spawned, so this spawner runs only once.
		Destroy(this.gameObject);
	}
}
