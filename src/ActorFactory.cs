/*
 * Builds enemy and player-enemy actors by instantiating prefabs that ResourceManager loads from
 * per-realm paths, then initializing their components. The public SpawnEnemy overloads choose the
 * difficulty, roll elite affixes and resolve the visual style, then hand off to
 * GetEnemyGameObject. That method maps type, style and difficulty to one of the prefab properties,
 * and the caller checks the result for an Enemy component before initializing it. Three static
 * fields hold elite-pacing state shared by every caller, so Initialize has to run before a new map
 * to clear it. Group spawns scatter enemies around a point and allow at most the first of them to
 * be elite. Player-enemies come from a single prefab and take one of three initialization routes.
 */
using System;
using UnityEngine;

public static class ActorFactory
{
    #region Properties.JUNGLE
    /// <summary>
    /// Each getter calls ResourceManager.GetResource with its fixed path on every access, so a
    /// lookup happens each time GetEnemyGameObject instantiates. The getters return
    /// UnityEngine.Object, and the callers cast the instantiated result to GameObject. Every realm
    /// region defines Alpha, Magic, Melee, Pack, Ranged and Swarm in a normal and an _Elite form,
    /// plus one Boss.
    /// </summary>
    private static UnityEngine.Object Jungle_Alpha
    {
        get { return ResourceManager.GetResource("Characters/Jungle/Prefabs/Alpha"); }
    }

    private static UnityEngine.Object Jungle_Alpha_Elite
    {
        get { return ResourceManager.GetResource("Characters/Jungle/Prefabs/Alpha_Elite"); }
    }

    private static UnityEngine.Object Jungle_Boss
    {
        get { return ResourceManager.GetResource("Characters/Jungle/Prefabs/Boss"); }
    }

    private static UnityEngine.Object Jungle_Magic
    {
        get { return ResourceManager.GetResource("Characters/Jungle/Prefabs/Magic"); }
    }

    private static UnityEngine.Object Jungle_Magic_Elite
    {
        get { return ResourceManager.GetResource("Characters/Jungle/Prefabs/Magic_Elite"); }
    }

	private static UnityEngine.Object Jungle_Melee
	{
        get { return ResourceManager.GetResource("Characters/Jungle/Prefabs/Melee"); }
    }

    private static UnityEngine.Object Jungle_Melee_Elite
    {
        get { return ResourceManager.GetResource("Characters/Jungle/Prefabs/Melee_Elite"); }
    }

    private static UnityEngine.Object Jungle_Pack
    {
        get { return ResourceManager.GetResource("Characters/Jungle/Prefabs/Pack"); }
    }

    private static UnityEngine.Object Jungle_Pack_Elite
    {
        get { return ResourceManager.GetResource("Characters/Jungle/Prefabs/Pack_Elite"); }
    }

    private static UnityEngine.Object Jungle_Ranged
    {
        get { return ResourceManager.GetResource("Characters/Jungle/Prefabs/Ranged"); }
    }

    private static UnityEngine.Object Jungle_Ranged_Elite
    {
        get { return ResourceManager.GetResource("Characters/Jungle/Prefabs/Ranged_Elite"); }
    }

    private static UnityEngine.Object Jungle_Swarm
    {
        get { return ResourceManager.GetResource("Characters/Jungle/Prefabs/Swarm"); }
    }

    private static UnityEngine.Object Jungle_Swarm_Elite
    {
        get { return ResourceManager.GetResource("Characters/Jungle/Prefabs/Swarm_Elite"); }
    }
    #endregion
    #region Properties.DESERT
    /// <summary>
    /// The desert prefabs mirror the jungle set under the Characters/Desert/Prefabs folder.
    /// Changing a path here affects only the DESERT branches of GetEnemyGameObject and the
    /// DesertBoss case.
    /// </summary>
    private static UnityEngine.Object Desert_Alpha
    {
        get { return ResourceManager.GetResource("Characters/Desert/Prefabs/Alpha"); }
    }

    private static UnityEngine.Object Desert_Alpha_Elite
    {
        get { return ResourceManager.GetResource("Characters/Desert/Prefabs/Alpha_Elite"); }
    }

    private static UnityEngine.Object Desert_Boss
    {
        get { return ResourceManager.GetResource("Characters/Desert/Prefabs/Boss"); }
    }

    private static UnityEngine.Object Desert_Magic
    {
        get { return ResourceManager.GetResource("Characters/Desert/Prefabs/Magic"); }
    }

    private static UnityEngine.Object Desert_Magic_Elite
    {
        get { return ResourceManager.GetResource("Characters/Desert/Prefabs/Magic_Elite"); }
    }

    private static UnityEngine.Object Desert_Melee
    {
        get { return ResourceManager.GetResource("Characters/Desert/Prefabs/Melee"); }
    }

    private static UnityEngine.Object Desert_Melee_Elite
    {
        get { return ResourceManager.GetResource("Characters/Desert/Prefabs/Melee_Elite"); }
    }

    private static UnityEngine.Object Desert_Pack
    {
        get { return ResourceManager.GetResource("Characters/Desert/Prefabs/Pack"); }
    }

    private static UnityEngine.Object Desert_Pack_Elite
    {
        get { return ResourceManager.GetResource("Characters/Desert/Prefabs/Pack_Elite"); }
    }

    private static UnityEngine.Object Desert_Ranged
    {
        get { return ResourceManager.GetResource("Characters/Desert/Prefabs/Ranged"); }
    }

    private static UnityEngine.Object Desert_Ranged_Elite
    {
        get { return ResourceManager.GetResource("Characters/Desert/Prefabs/Ranged_Elite"); }
    }

    private static UnityEngine.Object Desert_Swarm
    {
        get { return ResourceManager.GetResource("Characters/Desert/Prefabs/Swarm"); }
    }

    private static UnityEngine.Object Desert_Swarm_Elite
    {
        get { return ResourceManager.GetResource("Characters/Desert/Prefabs/Swarm_Elite"); }
    }
    #endregion
    #region Properties.CAVE
    /// <summary>
    /// The cave prefabs mirror the jungle set under Characters/Cave/Prefabs. They are used when the
    /// resolved style is CAVE, and Cave_Boss is used for the CaveBoss type.
    /// </summary>
    private static UnityEngine.Object Cave_Alpha
    {
        get { return ResourceManager.GetResource("Characters/Cave/Prefabs/Alpha"); }
    }

    private static UnityEngine.Object Cave_Alpha_Elite
    {
        get { return ResourceManager.GetResource("Characters/Cave/Prefabs/Alpha_Elite"); }
    }

    private static UnityEngine.Object Cave_Boss
    {
        get { return ResourceManager.GetResource("Characters/Cave/Prefabs/Boss"); }
    }

    private static UnityEngine.Object Cave_Magic
    {
        get { return ResourceManager.GetResource("Characters/Cave/Prefabs/Magic"); }
    }

    private static UnityEngine.Object Cave_Magic_Elite
    {
        get { return ResourceManager.GetResource("Characters/Cave/Prefabs/Magic_Elite"); }
    }

    private static UnityEngine.Object Cave_Melee
    {
        get { return ResourceManager.GetResource("Characters/Cave/Prefabs/Melee"); }
    }

    private static UnityEngine.Object Cave_Melee_Elite
    {
        get { return ResourceManager.GetResource("Characters/Cave/Prefabs/Melee_Elite"); }
    }

    private static UnityEngine.Object Cave_Pack
    {
        get { return ResourceManager.GetResource("Characters/Cave/Prefabs/Pack"); }
    }

    private static UnityEngine.Object Cave_Pack_Elite
    {
        get { return ResourceManager.GetResource("Characters/Cave/Prefabs/Pack_Elite"); }
    }

    private static UnityEngine.Object Cave_Ranged
    {
        get { return ResourceManager.GetResource("Characters/Cave/Prefabs/Ranged"); }
    }

    private static UnityEngine.Object Cave_Ranged_Elite
    {
        get { return ResourceManager.GetResource("Characters/Cave/Prefabs/Ranged_Elite"); }
    }

    private static UnityEngine.Object Cave_Swarm
    {
        get { return ResourceManager.GetResource("Characters/Cave/Prefabs/Swarm"); }
    }

    private static UnityEngine.Object Cave_Swarm_Elite
    {
        get { return ResourceManager.GetResource("Characters/Cave/Prefabs/Swarm_Elite"); }
    }

    /// <summary>
    /// Final_Boss sits in the CAVE region but loads from the DimensionalRift folder. It is reached
    /// only through the FinalBoss enemy type, which ignores both style and difficulty.
    /// </summary>
    private static UnityEngine.Object Final_Boss
    {
        get { return ResourceManager.GetResource("Characters/DimensionalRift/Prefabs/FinalBoss"); }
    }
    #endregion
    #region Properties.ARCTIC
    /// <summary>
    /// The arctic prefabs mirror the other realms under Characters/Arctic/Prefabs and are selected
    /// when the style is ARCTIC or the type is ArcticBoss.
    /// </summary>
    private static UnityEngine.Object Arctic_Alpha
    {
        get { return ResourceManager.GetResource("Characters/Arctic/Prefabs/Alpha"); }
    }

    private static UnityEngine.Object Arctic_Alpha_Elite
    {
        get { return ResourceManager.GetResource("Characters/Arctic/Prefabs/Alpha_Elite"); }
    }

    private static UnityEngine.Object Arctic_Boss
    {
        get { return ResourceManager.GetResource("Characters/Arctic/Prefabs/Boss"); }
    }

    private static UnityEngine.Object Arctic_Magic
    {
        get { return ResourceManager.GetResource("Characters/Arctic/Prefabs/Magic"); }
    }

    private static UnityEngine.Object Arctic_Magic_Elite
    {
        get { return ResourceManager.GetResource("Characters/Arctic/Prefabs/Magic_Elite"); }
    }

	private static UnityEngine.Object Arctic_Melee
	{
        get { return ResourceManager.GetResource("Characters/Arctic/Prefabs/Melee"); }
    }

    private static UnityEngine.Object Arctic_Melee_Elite
    {
        get { return ResourceManager.GetResource("Characters/Arctic/Prefabs/Melee_Elite"); }
    }

    private static UnityEngine.Object Arctic_Pack
    {
        get { return ResourceManager.GetResource("Characters/Arctic/Prefabs/Pack"); }
    }

    private static UnityEngine.Object Arctic_Pack_Elite
    {
        get { return ResourceManager.GetResource("Characters/Arctic/Prefabs/Pack_Elite"); }
    }

    private static UnityEngine.Object Arctic_Ranged
    {
        get { return ResourceManager.GetResource("Characters/Arctic/Prefabs/Ranged"); }
    }

    private static UnityEngine.Object Arctic_Ranged_Elite
    {
        get { return ResourceManager.GetResource("Characters/Arctic/Prefabs/Ranged_Elite"); }
    }

    private static UnityEngine.Object Arctic_Swarm
    {
        get { return ResourceManager.GetResource("Characters/Arctic/Prefabs/Swarm"); }
    }

    private static UnityEngine.Object Arctic_Swarm_Elite
    {
        get { return ResourceManager.GetResource("Characters/Arctic/Prefabs/Swarm_Elite"); }
    }
    #endregion
    
    #region Fields
    /// <summary>
    /// Set once enough normal spawns have gone by since the last elite. While it is true, each
    /// random-spawn call rolls for an elite instead of counting.
    /// </summary>
    private static bool _canSpawnElite;
    /// <summary>
    /// Counts spawn calls that did not roll for an elite since the last reset. It is compared
    /// against Constants.Instance.minNumSpawnsBetweenElites to re-arm _canSpawnElite.
    /// </summary>
    private static int _currentSpawnCount;
    /// <summary>
    /// Counts elites granted by the random-spawn overloads since Initialize. Once it reaches
    /// Constants.Instance.maxNumElites, those overloads stop changing any pacing state and spawn
    /// only Normal enemies.
    /// </summary>
    private static int _numElitesSpawned;
    #endregion
	
    /// <summary>
    /// Resets any spawning information. Call before entering new map.
    /// </summary>
	public static void Initialize()
	{
        // All three fields are static, so without this reset a new map would start with the
        // previous map's elite count and cooldown. For example, a previous map that used up
        // maxNumElites would leave no elites for the next one.
        _canSpawnElite = false;
        _numElitesSpawned = 0;
        _currentSpawnCount = 0;
	}

	/// <summary>
	/// Rebuilds an enemy from stored map data: type, difficulty, position, stats and affixes all
	/// come from enemyInfo, so no elite rolling happens here.
	/// </summary>
	public static Enemy SpawnEnemy(BaseMapData.MapDataContainer.ActiveEnemyInfo enemyInfo)
	{
		// An enemyType of zero is treated as an empty entry and yields null without instantiating
		// anything.
		if (enemyInfo.enemyType != 0)
		{
			// This path passes Constants.Instance.enemyStyle straight through, without the
			// SAME_AS_REALM and ANY resolution done in the private overload. GetEnemyGameObject
			// matches only JUNGLE, DESERT, CAVE and ARCTIC for the regular types, so any other
			// style yields null here.
			GameObject enemyGo = GetEnemyGameObject(enemyInfo.enemyType, enemyInfo.difficulty, enemyInfo.location, Constants.Instance.enemyStyle);
			if (enemyGo == null)
			{
				return null;
			}
			// A prefab without an Enemy component is destroyed at once, so no orphan GameObject
			// stays in the scene, and the caller gets null.
			if (enemyGo.GetComponent<Enemy>() == null)
			{
                MonoBehaviour.Destroy(enemyGo);
				return null;
			}
			Enemy e = enemyGo.GetComponent<Enemy>();
			// This uses the Initialize overload that takes the saved stats, unlike the other
			// paths, which build an EnemyStatInitializer from level, difficulty and type.
			e.Initialize(enemyInfo.enemyType, enemyInfo.difficulty, enemyInfo.stats);
			// Affixes are applied only when the array is non-null and non-empty, so a saved normal
			// enemy with an empty array is left without elite abilities.
			if (enemyInfo.eliteAffixes != null && enemyInfo.eliteAffixes.Length > 0)
				e.InitializeEliteAbilities(enemyInfo.eliteAffixes);

			return e;
		}
		return null;
	}
	
	/// <summary>
	/// Decides Normal or Elite for a single enemy using the shared pacing fields, then delegates to
	/// the overload that takes an explicit difficulty.
	/// </summary>
	public static Enemy SpawnEnemy(int level, Enemy.EnemyType enemyType, Vector3 spawnPos, Constants.EnemyStyle enemyStyle = Constants.EnemyStyle.SAME_AS_REALM)
	{
        Enemy.EnemyDifficulty difficulty = Enemy.EnemyDifficulty.Normal;
		// Once the elite cap is reached, this whole block is skipped, so the counter and flag
		// freeze and every spawn is Normal.
		if (_numElitesSpawned < Constants.Instance.maxNumElites)
		{
			if (_canSpawnElite)
			{
				// The flag is armed, so each call has a 25% chance to become elite. On success the
				// enemy is counted toward the cap and the cooldown restarts from zero. On failure
				// the flag stays set, so the next call rolls again.
				if (SoldaTia.RollForSuccess(0.25f))
				{
					difficulty = Enemy.EnemyDifficulty.Elite;
					++_numElitesSpawned;
					_currentSpawnCount = 0;
					_canSpawnElite = false;
				}
			}
			else
			{
				// This is the cooldown branch. For example, with minNumSpawnsBetweenElites = 3,
				// calls one to three raise the count to 1, 2 and 3, and the third sets the flag.
				// Only the fourth call makes the first 25% roll, because the call that arms the
				// flag does not roll itself.
				++_currentSpawnCount;
				if (_currentSpawnCount >= Constants.Instance.minNumSpawnsBetweenElites)
					_canSpawnElite = true;
			}
		}
		return SpawnEnemy(level, enemyType, difficulty, spawnPos, enemyStyle);
	}

	/// <summary>
	/// Adds elite affixes when the difficulty is Elite and forwards everything to the private
	/// overload that resolves style and instantiates.
	/// </summary>
	public static Enemy SpawnEnemy(int level, Enemy.EnemyType enemyType, Enemy.EnemyDifficulty difficulty, Vector3 spawnPos, Constants.EnemyStyle enemyStyle = Constants.EnemyStyle.SAME_AS_REALM)
	{
        if (difficulty == Enemy.EnemyDifficulty.Elite)
        {
            // Elite Pack enemies return early with a null affix array, so they get the elite
            // prefab and stats but no elite abilities.
            if (enemyType == Enemy.EnemyType.Pack)
                return SpawnEnemy(level, enemyType, difficulty, null, spawnPos, enemyStyle);

            // Affix count scales with the global game difficulty: one by default, two on HARD and
            // three on VERY_HARD. Any other difficulty value keeps one.
            int numAffixes = 1;
            if (Constants.gameDifficulty == Constants.Difficulty.HARD)
                numAffixes = 2;
            else if (Constants.gameDifficulty == Constants.Difficulty.VERY_HARD)
                numAffixes = 3;
            // RollForEliteAffixes returns exactly numAffixes entries, and the private overload
            // applies them because the array is non-empty.
            return SpawnEnemy(level, enemyType, difficulty, RollForEliteAffixes(numAffixes), spawnPos, enemyStyle);
        }
        else
            return SpawnEnemy(level, enemyType, difficulty, null, spawnPos, enemyStyle);
	}

	/// <summary>
	/// Spawns a cluster of numToSpawn enemies around spawnPos. The elite decision runs once for the
	/// whole group, with a 30% roll instead of the single-spawn 25%, and the pacing fields change
	/// exactly as in the single overload.
	/// </summary>
	public static Enemy[] SpawnEnemy(int level, Enemy.EnemyType enemyType, Vector3 spawnPos, int numToSpawn, Constants.EnemyStyle enemyStyle = Constants.EnemyStyle.SAME_AS_REALM, float maxSpawnRadius = 2.5f)
	{
        Enemy.EnemyDifficulty difficulty = Enemy.EnemyDifficulty.Normal;
		if (_numElitesSpawned < Constants.Instance.maxNumElites)
		{
			if (_canSpawnElite)
			{
				if (SoldaTia.RollForSuccess(0.3f))
				{
					difficulty = Enemy.EnemyDifficulty.Elite;
					++_numElitesSpawned;
					_currentSpawnCount = 0;
					_canSpawnElite = false;
				}
			}
			else
			{
				++_currentSpawnCount;
				if (_currentSpawnCount >= Constants.Instance.minNumSpawnsBetweenElites)
					_canSpawnElite = true;
			}
		}

		// The array length equals numToSpawn, and each slot holds whatever the explicit-difficulty
		// overload returned, which may be null if the prefab lookup or the Enemy check fails. A
		// numToSpawn of zero still runs the pacing block and returns an empty array.
		Enemy[] enemies = new Enemy[numToSpawn];
		for (int i = 0; i < numToSpawn; ++i)
		{
			// insideUnitCircle gives a random point in the unit disc, scaled to maxSpawnRadius.
			// Its x and y are applied to world x and z, so enemies spread on the horizontal plane
			// at spawnPos.y. For example, spawnPos (10, 0, 4) with offset (1.2, -0.5) gives (11.2,
			// 0, 3.5).
			Vector2 offsetVector = UnityEngine.Random.insideUnitCircle * maxSpawnRadius;
			Vector3 offsetSpawnPos = spawnPos;
			offsetSpawnPos.x += offsetVector.x;
			offsetSpawnPos.z += offsetVector.y;
			enemies[i] = SpawnEnemy(level, enemyType, difficulty, offsetSpawnPos, enemyStyle);

			// Only the first enemy of a group can be elite, because difficulty drops back to
			// Normal after that iteration. This matches the single increment of _numElitesSpawned
			// for the group.
			if (difficulty == Enemy.EnemyDifficulty.Elite)
				difficulty = Enemy.EnemyDifficulty.Normal;
		}
		return enemies;
	}

    /// <summary>
    /// Spawns from a caller-supplied prefab, bypassing the style and type lookup and the elite
    /// pacing. The enemy gets EnemyStatInitializer stats for the given level, difficulty and type,
    /// but no elite affixes.
    /// </summary>
    public static Enemy SpawnEnemy(int level, UnityEngine.Object prefab, Enemy.EnemyType enemyType, Enemy.EnemyDifficulty difficulty, Vector3 spawnPos)
    {
        // Instantiate places the copy at spawnPos with no rotation, and the result is cast to
        // GameObject before the component checks.
        GameObject enemyGO = (GameObject)MonoBehaviour.Instantiate(prefab, spawnPos, Quaternion.identity);

        if (enemyGO == null)
            return null;
        // As in the other paths, a clone without an Enemy component is destroyed and the method
        // reports null.
        if (enemyGO.GetComponent<Enemy>() == null)
        {
            MonoBehaviour.Destroy(enemyGO);
            return null;
        }

        Enemy e = enemyGO.GetComponent<Enemy>();
        e.Initialize(new EnemyStatInitializer(level, difficulty, enemyType));
        return e;
    }

    /// <summary>
    /// This is the shared end of the SpawnEnemy chain. It resolves the style, instantiates through
    /// GetEnemyGameObject, verifies the Enemy component, initializes stats, and applies affixes
    /// when any are given.
    /// </summary>
    private static Enemy SpawnEnemy(int level, Enemy.EnemyType enemyType, Enemy.EnemyDifficulty difficulty, Enemy.EliteAffixes[] eliteAffixes, Vector3 spawnPos, Constants.EnemyStyle enemyStyle)
    {
        // SAME_AS_REALM is the default argument of the public overloads and is replaced by the
        // realm's configured style.
        if (enemyStyle == Constants.EnemyStyle.SAME_AS_REALM)
            enemyStyle = Constants.Instance.enemyStyle;
        // ANY is replaced by a style cast from NGUITools.RandomRange(1, 3), so each enemy in a
        // group can come out in a different realm style. The check runs after the SAME_AS_REALM
        // substitution, so a realm configured as ANY is also randomized.
        if (enemyStyle == Constants.EnemyStyle.ANY)
            enemyStyle = (Constants.EnemyStyle)NGUITools.RandomRange(1, 3);

        GameObject enemyGo = GetEnemyGameObject(enemyType, difficulty, spawnPos, enemyStyle);
        // A null here means no prefab matched the type, style and difficulty combination, and
        // nothing was instantiated.
        if (enemyGo == null)
        {
            return null;
        }
        if (enemyGo.GetComponent<Enemy>() == null)
        {
            MonoBehaviour.Destroy(enemyGo);
            return null;
        }

        Enemy e = enemyGo.GetComponent<Enemy>();
        // Stats are built from level, difficulty and type before the affixes are applied, so elite
        // abilities are initialized on an enemy whose base stats are already set.
        e.Initialize(new EnemyStatInitializer(level, difficulty, enemyType));
        if (eliteAffixes != null && eliteAffixes.Length > 0)
            e.InitializeEliteAbilities(eliteAffixes);

        return e;
    }

    /// <summary>
    /// Picks numAffixes affix values through AI.FuzzyLogic.ChooseState over a 12-entry weight
    /// table, storing each chosen index cast to Enemy.EliteAffixes.
    /// </summary>
    private static Enemy.EliteAffixes[] RollForEliteAffixes(int numAffixes)
    {
        Enemy.EliteAffixes[] affixes = new Enemy.EliteAffixes[numAffixes];
        // The table starts with a zero weight at index 0 and has equal weights for indices 1 to
        // 11. A fresh array is built on every call, so the zeroing below never leaks into later
        // rolls.
        float[] weights = new float[] { 0f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f };
        for (int i = 0; i < numAffixes; ++i)
        {
            int result = AI.FuzzyLogic.ChooseState(weights.Length, weights, true);
            affixes[i] = (Enemy.EliteAffixes)result;
            // The chosen index's weight is set to zero before the next roll, giving it the same
            // zero weight as index 0 when ChooseState runs again within this call.
            weights[result] = 0;
        }
        return affixes;
    }

    /// <summary>
    /// Returns one display name picked uniformly from a fixed list. The array is rebuilt on every
    /// call and is not linked to any enemy's type or realm.
    /// </summary>
    public static string RollForEliteName()
    {
        string[] names = new string[]
        {
            "Slorg the Dominator",
            "Bulgar Bizzleback",
            "Wyr the Null Lord",
            "Jeevil Jopple",
            "Rindil the Grindle",
            "Fario",
            "Billy",
            "Guiji Gumbleed",
            "Min Payn",
            "The Krishnak",
            "Zenthrar",
            "Fluupflapp",
            "Chizlit",
            "Qwarrawr",
            "Sytgwr the Crusher",
            "Vile Loompii",
            "Marglub the Glutton",
            "Oydos Oyxibar",
            "Phillip",
            "Rizniv",
            "Miggle",
            "Fulzik",
            "Uid Deathback",
            "Xdect the Primal",
            "The Constructor",
            "Mitmak Skulleater",
            "Pitpix Proxy of Anguish",
            "Harbinger of Gnashing",
            "Diiperba Rend",
            "Punkle",
            "Ral Rampager",
            "Tyky Nimble Claw",
            "Sebs the Sickly",
            "Siege Master",
            "Dreadfunk",
            "Ritchaka",
            "Bilbur Boogins",
            "The Krampus",
            "Trixyl Tuggleface",
            "Perfgarp",
            "Fumble Bramblebutte",
            "Weegris the Dusty",
            "Nakarishu",
            "Jugular Crusher",
            "Greepareep",
            "Mandalf the Diffuse",
            "Nigel the Normal",
            "Thought Ruiner",
            "Yolf the Ever Living",
            "Guarndo Duodili",
            "Little Brother",
            "Grapplerap the Wily",
            "Hokey Schnozzlebozzle",
            "Philth Phinger",
            "Dubledan Harsheel",
            "Rinfinkin",
            "The Maw",
            "Horace the Vomitter",
            "Gruble Wigglebottom",
            "Pilfpok the Lonely",
            "Smelly",
            "Avatar of Discomfort",
            "Gilfak",
            "The Dialator",
            "Drooksy",
            "Snaznith",
            "Flatface Mindlebin",
            "El Gigante",
            "Porkchop",
            "The Fertilizer",
            "Kimble Pooshinpop",
            "Enigmious Pox",
            "The Stain",
            "GUMP",
            "Mungle Bittertooth",
            "Flutch",
            "Djenkins",
            "Rigrok Rustlespear",
            "Scrumbledunk",
            "Pootnick",
            "Watanashi",
            "Roala",
            "Ooyiax",
            "Borblop",
            "Smarflark",
            "Erstnyggi",
            "Wultor the Scourge",
            "Coopajoop",
            "Flumpi",
            "Rexin the Meek",
            "The Rapture Bringer",
            "Rashibrash",
            "The Blind One",
            "Crushbucket",
            "Shovelfluff",
            "Dogglefin Hornsear",
            "Void Eater",
            "Six-Arm Shamblefoot",
            "Torquetongue the Angry",
            "Prince of Glowering",
            "Maynok D'Vii",
        };

        // The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
        // names.Length - 1 and every entry can be chosen.
        return names[UnityEngine.Random.Range(0, names.Length)];
    }

    /// <summary>
    /// Maps type, style and difficulty to a prefab and instantiates it at spawnPos with no
    /// rotation. It returns null when no case or branch matches, which the callers treat as a
    /// failed spawn.
    /// </summary>
    private static GameObject GetEnemyGameObject(Enemy.EnemyType enemyType, Enemy.EnemyDifficulty difficulty, Vector3 spawnPos, Constants.EnemyStyle enemyStyle)
	{
        GameObject enemyGo = null;
        switch (enemyType)
        {
		// The six regular types share one pattern: one branch per realm style, and within it
		// Normal picks the base prefab and Elite picks the _Elite prefab. Any other difficulty or
		// style leaves enemyGo null.
		case Enemy.EnemyType.Ranged:
			if(enemyStyle == Constants.EnemyStyle.JUNGLE) 
			{
                if (difficulty == Enemy.EnemyDifficulty.Normal)
                    enemyGo = (GameObject)MonoBehaviour.Instantiate(Jungle_Ranged, spawnPos, Quaternion.identity);
                else if (difficulty == Enemy.EnemyDifficulty.Elite)
                    enemyGo = (GameObject)MonoBehaviour.Instantiate(Jungle_Ranged_Elite, spawnPos, Quaternion.identity);
			}
			else if(enemyStyle == Constants.EnemyStyle.DESERT) 
			{
                if (difficulty == Enemy.EnemyDifficulty.Normal)
                    enemyGo = (GameObject)MonoBehaviour.Instantiate(Desert_Ranged, spawnPos, Quaternion.identity);
                else if (difficulty == Enemy.EnemyDifficulty.Elite)
                    enemyGo = (GameObject)MonoBehaviour.Instantiate(Desert_Ranged_Elite, spawnPos, Quaternion.identity);
			}
			else if(enemyStyle == Constants.EnemyStyle.CAVE) 
			{
                if (difficulty == Enemy.EnemyDifficulty.Normal)
                    enemyGo = (GameObject)MonoBehaviour.Instantiate(Cave_Ranged, spawnPos, Quaternion.identity);
                else if (difficulty == Enemy.EnemyDifficulty.Elite)
                    enemyGo = (GameObject)MonoBehaviour.Instantiate(Cave_Ranged_Elite, spawnPos, Quaternion.identity);
			}
			else if(enemyStyle == Constants.EnemyStyle.ARCTIC) 
			{
                if (difficulty == Enemy.EnemyDifficulty.Normal)
                    enemyGo = (GameObject)MonoBehaviour.Instantiate(Arctic_Ranged, spawnPos, Quaternion.identity);
                else if (difficulty == Enemy.EnemyDifficulty.Elite)
                    enemyGo = (GameObject)MonoBehaviour.Instantiate(Arctic_Ranged_Elite, spawnPos, Quaternion.identity);
			}

            break;
		// The Melee case repeats the Ranged layout in its own brace block, and each realm's Normal
		// and Elite prefabs are chosen the same way.
		case Enemy.EnemyType.Melee: 
			{
				if(enemyStyle == Constants.EnemyStyle.JUNGLE) 
				{
                    if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Jungle_Melee, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Jungle_Melee_Elite, spawnPos, Quaternion.identity);
				}
				else if(enemyStyle == Constants.EnemyStyle.DESERT) 
				{
                    if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Desert_Melee, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Desert_Melee_Elite, spawnPos, Quaternion.identity);
				}
				else if(enemyStyle == Constants.EnemyStyle.CAVE) 
				{
                    if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Cave_Melee, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Cave_Melee_Elite, spawnPos, Quaternion.identity);
				}
				else if(enemyStyle == Constants.EnemyStyle.ARCTIC) 
				{
                    if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Arctic_Melee, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Arctic_Melee_Elite, spawnPos, Quaternion.identity);
				}
				break;
			}
		// Pack elites reach this case with no affixes, because the explicit-difficulty overload
		// skips the affix roll for Pack, but they still get the _Elite prefab.
		case Enemy.EnemyType.Pack: 
			{
				if(enemyStyle == Constants.EnemyStyle.JUNGLE) 
				{
                    if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Jungle_Pack, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Jungle_Pack_Elite, spawnPos, Quaternion.identity);
				}
				else if(enemyStyle == Constants.EnemyStyle.DESERT) 
				{
                    if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Desert_Pack, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Desert_Pack_Elite, spawnPos, Quaternion.identity);
				}
				else if(enemyStyle == Constants.EnemyStyle.CAVE) 
				{
                    if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Cave_Pack, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Cave_Pack_Elite, spawnPos, Quaternion.identity);
				}
				else if(enemyStyle == Constants.EnemyStyle.ARCTIC) 
				{
                    if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Arctic_Pack, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Arctic_Pack_Elite, spawnPos, Quaternion.identity);
				}
				break;
			}
		// Swarm follows the same style and difficulty mapping as the other regular types.
		case Enemy.EnemyType.Swarm: 
			{
				if(enemyStyle == Constants.EnemyStyle.JUNGLE) 
				{
                    if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Jungle_Swarm, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Jungle_Swarm_Elite, spawnPos, Quaternion.identity);
				}
				else if(enemyStyle == Constants.EnemyStyle.DESERT) 
				{
                    if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Desert_Swarm, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Desert_Swarm_Elite, spawnPos, Quaternion.identity);
				}
				else if(enemyStyle == Constants.EnemyStyle.CAVE) 
				{
                    if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Cave_Swarm, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Cave_Swarm_Elite, spawnPos, Quaternion.identity);
				}
				else if(enemyStyle == Constants.EnemyStyle.ARCTIC) 
				{
                    if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Arctic_Swarm, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Arctic_Swarm_Elite, spawnPos, Quaternion.identity);
				}
				break;
			}
		// Alpha is the only regular type that also accepts Boss difficulty, and only in the jungle
		// style, where Boss uses the elite prefab. In the other three realms a Boss-difficulty
		// Alpha matches no branch and returns null.
		case Enemy.EnemyType.Alpha: 
			{
				if(enemyStyle == Constants.EnemyStyle.JUNGLE) 
				{
					if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Jungle_Alpha, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite || difficulty == Enemy.EnemyDifficulty.Boss)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Jungle_Alpha_Elite, spawnPos, Quaternion.identity);
				}
				else if(enemyStyle == Constants.EnemyStyle.DESERT) 
				{
					if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Desert_Alpha, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Desert_Alpha_Elite, spawnPos, Quaternion.identity);
				}
				else if(enemyStyle == Constants.EnemyStyle.CAVE) 
				{
					if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Cave_Alpha, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Cave_Alpha_Elite, spawnPos, Quaternion.identity);
				}
				else if(enemyStyle == Constants.EnemyStyle.ARCTIC) 
				{
					if (difficulty == Enemy.EnemyDifficulty.Normal)
						enemyGo = (GameObject)MonoBehaviour.Instantiate(Arctic_Alpha, spawnPos, Quaternion.identity);
					else if (difficulty == Enemy.EnemyDifficulty.Elite)
						enemyGo = (GameObject)MonoBehaviour.Instantiate(Arctic_Alpha_Elite, spawnPos, Quaternion.identity);
				}
				break;
			}
		// Magic uses the standard mapping: Normal gets the base prefab, Elite gets the _Elite
		// prefab, and anything else gets nothing.
		case Enemy.EnemyType.Magic: 
			{
				if(enemyStyle == Constants.EnemyStyle.JUNGLE) 
				{
					if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Jungle_Magic, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Jungle_Magic_Elite, spawnPos, Quaternion.identity);
				}
				else if(enemyStyle == Constants.EnemyStyle.DESERT) 
				{
					if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Desert_Magic, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Desert_Magic_Elite, spawnPos, Quaternion.identity);
				}
				else if(enemyStyle == Constants.EnemyStyle.CAVE) 
				{
					if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Cave_Magic, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Cave_Magic_Elite, spawnPos, Quaternion.identity);
				}
				else if(enemyStyle == Constants.EnemyStyle.ARCTIC) 
				{
					if (difficulty == Enemy.EnemyDifficulty.Normal)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Arctic_Magic, spawnPos, Quaternion.identity);
                    else if (difficulty == Enemy.EnemyDifficulty.Elite)
                        enemyGo = (GameObject)MonoBehaviour.Instantiate(Arctic_Magic_Elite, spawnPos, Quaternion.identity);
				}
				break;
			}
		// Boss types ignore both enemyStyle and difficulty and always instantiate their own
		// realm's boss prefab, so a jungle boss appears even if the resolved style is another
		// realm.
		case Enemy.EnemyType.JungleBoss:
			enemyGo = (GameObject)MonoBehaviour.Instantiate(Jungle_Boss, spawnPos, Quaternion.identity);
			break;
		case Enemy.EnemyType.DesertBoss:
			enemyGo = (GameObject)MonoBehaviour.Instantiate(Desert_Boss, spawnPos, Quaternion.identity);
			break;
		case Enemy.EnemyType.CaveBoss:
			enemyGo = (GameObject)MonoBehaviour.Instantiate(Cave_Boss, spawnPos, Quaternion.identity);
			break;
		// FinalBoss loads from the DimensionalRift folder through the Final_Boss property,
		// independent of any realm style.
		case Enemy.EnemyType.FinalBoss:
			enemyGo = (GameObject)MonoBehaviour.Instantiate(Final_Boss, spawnPos, Quaternion.identity);
			break;
		case Enemy.EnemyType.ArcticBoss:
			enemyGo = (GameObject)MonoBehaviour.Instantiate(Arctic_Boss, spawnPos, Quaternion.identity);
			break;
		}		
		// This stays null for any enemy type without a case, as well as for unmatched style or
		// difficulty branches.
		return enemyGo;
	}
	
	/// <summary>
	/// Instantiates the shared player-enemy prefab with the given position and rotation, then
	/// initializes its PlayerEnemy component from separate stats and equipment packs. None of the
	/// elite pacing state is touched.
	/// </summary>
	public static PlayerEnemy SpawnPlayerEnemy(DataPack_Stats playerStats, DataPack_Equipment playerEquipment, Vector3 position, Quaternion rotation)
	{
        GameObject go = (GameObject)MonoBehaviour.Instantiate(ResourceManager.GetResource("Characters/PlayerEnemy/PlayerEnemy"), position, rotation);
		PlayerEnemy player = go.GetComponent<PlayerEnemy>();
		player.Initialize(playerStats, playerEquipment);
		return player;
	}

    /// <summary>
    /// This uses the same prefab path, but initialization comes from a single
    /// PlayerEnemyDataContainer, which suits restoring a saved player-enemy.
    /// </summary>
    public static PlayerEnemy SpawnPlayerEnemy(PlayerEnemy.PlayerEnemyDataContainer playerData, Vector3 position, Quaternion rotation)
    {
        GameObject go = (GameObject)MonoBehaviour.Instantiate(ResourceManager.GetResource("Characters/PlayerEnemy/PlayerEnemy"), position, rotation);
        PlayerEnemy player = go.GetComponent<PlayerEnemy>();
        player.Initialize(playerData);
        return player;
    }

    /// <summary>
    /// This uses the same prefab and placement as the other player-enemy overloads, but the
    /// component is set up through InitializeRandom.
    /// </summary>
    public static PlayerEnemy SpawnPlayerEnemy_Random(int playerLevel, Vector3 position, Quaternion rotation)
    {
        GameObject go = (GameObject)MonoBehaviour.Instantiate(ResourceManager.GetResource("Characters/PlayerEnemy/PlayerEnemy"), position, rotation);
        PlayerEnemy player = go.GetComponent<PlayerEnemy>();
        player.InitializeRandom();
        return player;
    }
}
