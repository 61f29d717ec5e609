using UnityEngine;
using System;

/// <summary>
/// Collection of constants available from anywhere.
/// </summary>
public class Constants : MonoBehaviour
{
	public static bool ENABLE_AUDIO = true;
	public const bool ENABLE_PARTICLES = true;
	public const bool SPAWN_ENEMIES = true;
	/// <summary>
	/// Option flags that are static rather than const can be changed at runtime from settings.
	/// SetDefaultOptions resets most of the display ones.
	/// </summary>
	public static bool STAMINA_DISABLED = true;
	public const bool ENABLE_LOOT = true;
	public static bool LOCK_JOYSTICK = true;
	public static bool ENABLE_BLOOD = true;
	public static bool ENABLE_SHADOWS = true;
	public static bool ENABLE_FOLIAGE = true;
	public static bool USE_RENDER_TEXTURE = true;
	public static bool SHOW_GEM_SLOT_CHANGES = true;
	public static bool USE_BREAKABLE_PHYSICS = true;
	public static bool SHOW_FPS = false;
	public static bool UPLOAD_SAVE_TO_CLOUD = false;
	
	/// <summary>
	/// The explicit values 0 to 2 keep the enum stable if difficulty is stored as a number.
	/// </summary>
	public enum Difficulty { NORMAL = 0, HARD = 1, VERY_HARD = 2 }
	public static Difficulty gameDifficulty = Difficulty.NORMAL;

	public const bool DEBUG_MODE = false;
	public const bool REVIEW_MODE = false;
	public const bool DEVELOPER_LOG = false;
	public static bool useCumulativeText = false;
	public static bool showEnemyHealthBars = true;
	public static bool showEnemyDamageText = true;
	public static bool showEnemyHealingText = true;
	public static bool showEnemyMitigationText = true;
	
	public static bool showPlayerDamageText = true;
	public static bool showPlayerHealingText = true;
	public static bool showPlayerMitigationText = true;
	public static bool showPlayerEnergyText = true;

	public static bool showNotificationsText = true;
	public static bool showGoldText = true;
	public static bool showXPText = true;
	public static float joystickTransparency = 1f;
	public static bool playerIsImmortal = false;
	public static bool unlimitedEnergy = false;

	public static float playerRunSpeed = 12f;
	
	// Two handed weapon
	public static Vector3 TWO_HANDED_RIGHT_HELD_POS = new Vector3(0.2418456f, 0.03203566f, -0.1996726f);
	public static Vector3 TWO_HANDED_RIGHT_HELD_ROT = new Vector3(-16.45367f, -276.5166f, 247.0788f);
	
	public static Vector3 TWO_HANDED_LEFT_HELD_POS = new Vector3(-0.2251077f, -0.0827148f, 0.200954f);
	public static Vector3 TWO_HANDED_LEFT_HELD_ROT = new Vector3(29.34863f, -86.94647f, -64.26569f);
	
	public static Vector3 TWO_HANDED_RIGHT_SHEATHED_POS = new Vector3(-0.6270321f, 0.08145408f, 0.3504154f);
	public static Vector3 TWO_HANDED_RIGHT_SHEATHED_ROT = new Vector3(345.2173f, 26.63306f, 293.3011f);
	
	public static Vector3 TWO_HANDED_LEFT_SHEATHED_POS = new Vector3(-0.6150295f, 0.1247845f, -0.5005207f);
	public static Vector3 TWO_HANDED_LEFT_SHEATHED_ROT = new Vector3(346.8046f, 147.139f, 64.69003f);
	
	//One handed weapon
	public static Vector3 ONE_HANDED_RIGHT_HELD_POS = new Vector3(0.2074201f, 0.08800069f, -0.08558758f);
	public static Vector3 ONE_HANDED_RIGHT_HELD_ROT = new Vector3(340.0716f, 92.9519f, 245.5067f);
	
	public static Vector3 ONE_HANDED_LEFT_HELD_POS = new Vector3(-0.2082036f, -0.1082578f, 0.08290201f);
	public static Vector3 ONE_HANDED_LEFT_HELD_ROT = new Vector3(24.92462f, 272.4423f, 296.8817f);
	
	public static Vector3 ONE_HANDED_RIGHT_SHEATHED_POS = new Vector3(-0.6270321f, 0.08145408f, 0.3504154f);
	public static Vector3 ONE_HANDED_RIGHT_SHEATHED_ROT = new Vector3(345.2173f, 26.63306f, 293.3011f);
	
	public static Vector3 ONE_HANDED_LEFT_SHEATHED_POS = new Vector3(-0.6150295f, 0.1247845f, -0.5005207f);
	public static Vector3 ONE_HANDED_LEFT_SHEATHED_ROT = new Vector3(346.8046f, 147.139f, 64.69003f);

	//Shield
	public static Vector3 SHIELD_HELD_POS = new Vector3(-0.1686965f, 0.01614065f, -0.047844f);
	public static Vector3 SHIELD_HELD_ROT = new Vector3(315.312f, 238.5812f, 304.235f);
	
	public static Vector3 SHIELD_SHEATHED_POS = new Vector3(-0.07300195f, 0.5374011f, -0.009833053f);
	public static Vector3 SHIELD_SHEATHED_ROT = new Vector3(297.0353f, 257.7715f, 99.74002f);

	//Staff
	//Right
	public static Vector3 STAFF_RIGHT_SHEATHED_POS = new Vector3(0.127369f, 0.4531645f, 0.01611379f);
	public static Vector3 STAFF_RIGHT_SHEATHED_ROT = new Vector3(12.95114f, 202.3606f, 249.2588f);

	//Left
	public static Vector3 STAFF_LEFT_SHEATHED_POS = new Vector3(0.1178038f, 0.4707539f, 0.012913f);
	public static Vector3 STAFF_LEFT_SHEATHED_ROT = new Vector3(356.0707f, 142.9162f, 241.9398f);
		
	public const bool GOOGLE_PLAY = true;
	public const AndroidStoreType ANDROID_STORE_TYPE = AndroidStoreType.GOOGLE_PLAY;
	public const float GOOGLE_PLAY_TIMEOUT = 60f;
	/// <summary>
	/// 50 × 1.25 gives a leash distance of 62.5 units.
	/// </summary>
	public static float ENEMY_LEASH_DIST = 50.0f * 1.25f;
	public static float ENEMY_DEATH_TIME = 5f; //Erase this corpse
	
	public enum SpawnLocation {
		WAYPOINT,
		NEXT_LEVEL_BORDER,
		PREV_LEVEL_BORDER,
		PORTAL_LOCATION,
		TOWN_JUNGLE_PYLON,
		TOWN_DESERT_PYLON,
		TOWN_CAVE_PYLON,
		TOWN_CAMP
	}
	
	// layers
	public const int GUI_LAYER = 8;
	public const int NPC_LAYER = 9;
	public const int ARCHITECTURE_LAYER = 11;
	public const int PLAYER_LAYER = 12;
	public const int CULLED_LAYER = 14;
	public const int ENEMY_LAYER = 16;
	public const int VEGETATION_LAYER = 17;
	public const int PLAYER_ATTACK_LAYER = 18;
	public const int ENEMY_ATTACK_LAYER = 19;
	public const int PARTICLE_LAYER = 20;
	public const int MINIMAP_LAYER = 24;
	public const int MINIMAP_ICONS_LAYER = 25;
	public const int CAMERA_BLOCKERS_LAYER = 27;
	public const int TERRAIN_LAYER = 30;
	
	// sight & projectiles
	public const float MAX_SIGHT_RANGE = 25f;
	/// <summary>
	/// Projectiles travel 3 units past sight range, so 25 + 3 = 28.
	/// </summary>
	public const float MAX_PROJECTILE_DISTANCE = MAX_SIGHT_RANGE + 3;
	public const float ENEMY_AGGRO_RANGE = 20f;

	// level caps
	public const int MAX_PLAYER_LEVEL = 40;
	/// <summary>
	/// This is a percentage, so 175 means 1.75 times damage on a crit.
	/// </summary>
	public const float DEFAULT_CRIT_MULTIPLIER = 175.0f;

	// currencies
	public const uint MAX_ROYAL_COINS = 100000000;
	public const uint MAX_GOLD = 100000000;
    public const uint MAX_ARENA_POINTS = 100000000;
	
	// item pickup proximity
	public const float GOLD_PICKUP_RANGE = 7.5f;
	public const float LOOT_VISIBLE_RANGE = 30f;
	public const float LOOT_PICKUP_RANGE = 7.5f;
	
	// interactibles
	public const float INTERACT_RANGE = 5f;
	
	// level indexes
	public const int SCENE_LOADER = 0;
	public const int MAIN_MENU_SCENE = 1;
	public const int LOADING_SCENE = 2;
	public const int TOWN_SCENE = 3;
	public const int JUNGLE_01 = 4;
	public const int JUNGLE_02 = 5;
	public const int JUNGLE_03 = 6;
	public const int JUNGLE_04 = 7;
	public const int DESERT_01 = 8;
	public const int DESERT_02 = 9;
	public const int DESERT_03 = 10;
	public const int DESERT_04 = 11;
	public const int CAVE_01 = 12;
	public const int CAVE_02 = 13;
	public const int CAVE_03 = 14;
	public const int CAVE_04 = 15;
	public const int DR_01 = 16;
	public const int ARCTIC_01 = 17;
	public const int ARCTIC_02 = 18;
	public const int ARCTIC_03 = 19;
	public const int ARCTIC_04 = 20;
	public const int ARENA = 21;
    public const int PVP_ARENA = 22;
    public const int TRIAL_SCENE = 23;

	/// <summary>
	/// Returns whether or not the provided level is the main menu scene.
	/// </summary>
	/// <returns><c>true</c> if is main menu scene the specified level; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsMainMenuScene ()
	{
		// The parameterless checks below all go through Application.loadedLevel, so they depend on
		// the build indexes listed above.
		return IsMainMenuScene(Application.loadedLevel);
	}
	
	/// <summary>
	/// Returns whether or not the provided level is the main menu scene.
	/// </summary>
	/// <returns><c>true</c> if is main menu scene the specified level; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsMainMenuScene (int level)
	{
		return level == MAIN_MENU_SCENE;
	}
	
	/// <summary>
	/// Returns whether or not the provided level is the loading scene.
	/// </summary>
	/// <returns><c>true</c> if is loading scene the specified level; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsLoadingScene ()
	{
		return IsLoadingScene(Application.loadedLevel);
	}
	
	/// <summary>
	/// Returns whether or not the provided level is the loading scene.
	/// </summary>
	/// <returns><c>true</c> if is loading scene the specified level; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsLoadingScene (int level)
	{
		return level == LOADING_SCENE;
	}
	
	/// <summary>
	/// Returns whether or not the provided level is the town.
	/// </summary>
	/// <returns><c>true</c> if it is the town map; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsTownMap ()
	{
		return IsTownMap(Application.loadedLevel);
	}
	
	/// <summary>
	/// Returns whether or not the provided level is the town.
	/// </summary>
	/// <returns><c>true</c> if it is the town map; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsTownMap (int levelId)
	{
		return levelId == TOWN_SCENE;
	}

	/// <summary>
	/// Returns whether or not the provided level is any of the jungle levels.
	/// </summary>
	/// <returns><c>true</c> if it is in the jungle; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsJungleMap ()
	{
		return IsJungleMap(Application.loadedLevel);
	}
	
	/// <summary>
	/// Returns whether or not the provided level is any of the jungle levels.
	/// </summary>
	/// <returns><c>true</c> if it is in the jungle; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsJungleMap (int levelId)
	{
		return (levelId >= JUNGLE_01 && levelId <= JUNGLE_04);
	}
	
	/// <summary>
	/// Returns whether or not the provided level is any of the desert levels.
	/// </summary>
	/// <returns><c>true</c> if it is in the desert; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsDesertMap ()
	{
		return IsDesertMap(Application.loadedLevel);
	}
	
	/// <summary>
	/// Returns whether or not the provided level is any of the desert levels.
	/// </summary>
	/// <returns><c>true</c> if it is in the desert; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsDesertMap (int levelId)
	{
		return (levelId >= DESERT_01 && levelId <= DESERT_04);
	}
	
	/// <summary>
	/// Returns whether or not the provided level is any of the cave levels.
	/// </summary>
	/// <returns><c>true</c> if it is in the cave; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsCaveMap ()
	{
		return IsCaveMap(Application.loadedLevel);
	}
	
	/// <summary>
	/// Returns whether or not the provided level is any of the cave levels.
	/// </summary>
	/// <returns><c>true</c> if it is in the cave; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsCaveMap (int levelId)
	{
		return (levelId >= CAVE_01 && levelId <= CAVE_04);
	}
	
	/// <summary>
	/// Returns whether or not the provided level is the boss level.
	/// </summary>
	/// <returns><c>true</c> if it is the boss level; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsDimensionalRiftMap ()
	{
		return IsDimensionalRiftMap(Application.loadedLevel);
	}
	
	/// <summary>
	/// Returns whether or not the provided level is the boss level.
	/// </summary>
	/// <returns><c>true</c> if it is the boss level; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsDimensionalRiftMap (int levelId)
	{
		return levelId == DR_01;
	}
	
	/// <summary>
	/// Returns whether or not the provided level is the arena.
	/// </summary>
	/// <returns><c>true</c> if it is the arena; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsArenaMap ()
	{
		return IsArenaMap(Application.loadedLevel);
	}
	
	/// <summary>
	/// Returns whether or not the provided level is the arena.
	/// </summary>
	/// <returns><c>true</c> if it is the arena; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsArenaMap (int levelId)
	{
		return levelId == ARENA;
	}

    /// <summary>
    /// Returns whether or not the provided level is the PvP arena.
    /// </summary>
    /// <returns><c>true</c> if it is the PvP arena; otherwise, <c>false</c>.</returns>
    /// <param name="level">Level.</param>
    public static bool IsPvPArenaMap()
    {
        return IsPvPArenaMap(Application.loadedLevel);
    }

    /// <summary>
    /// Returns whether or not the provided level is the PvP arena.
    /// </summary>
    /// <returns><c>true</c> if it is the PvP arena; otherwise, <c>false</c>.</returns>
    /// <param name="level">Level.</param>
    public static bool IsPvPArenaMap(int levelId)
    {
        return levelId == PVP_ARENA;
    }

	/// <summary>
	/// Returns whether or not the provided level is a boss level.
	/// </summary>
	/// <returns><c>true</c> if it is a boss map; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsBossMap ()
	{
		return IsBossMap(Application.loadedLevel);
	}
	
	/// <summary>
	/// Returns whether or not the provided level is a boss level.
	/// </summary>
	/// <returns><c>true</c> if it is a boss map; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsBossMap (int levelId)
	{
		// These are the fourth map of each zone plus the rift. The arena and PvP scenes do not
		// count as boss maps.
		return 	levelId == JUNGLE_04 ||
				levelId == DESERT_04 ||
				levelId == CAVE_04 ||
				levelId == DR_01 ||
				levelId == ARCTIC_04;
	}
	
	/// <summary>
	/// Returns whether or not the provided level is in the arctic.
	/// </summary>
	/// <returns><c>true</c> if it is in the arctic; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsArcticMap ()
	{
		return IsArcticMap(Application.loadedLevel);
	}

	/// <summary>
	/// Returns whether or not the provided level is in the arctic.
	/// </summary>
	/// <returns><c>true</c> if it is in the arctic; otherwise, <c>false</c>.</returns>
	/// <param name="level">Level.</param>
	public static bool IsArcticMap (int levelId)
	{
		return (levelId >= ARCTIC_01 && levelId <= ARCTIC_04);
	}
	
	/// <summary>
	/// Gets the level identifier via the level name.
	/// </summary>
	/// <returns>The level identifier.</returns>
	/// <param name="editorSceneName">Editor scene name.</param>
	public static int GetLevelId (string editorSceneName)
	{
		// The lookup is case-insensitive because the name is lowered before the switch. A null
		// name throws here, and a name that is not listed returns -1.
		editorSceneName = editorSceneName.ToLower ();
		
		switch (editorSceneName)
		{
		case "sceneloader":
			return SCENE_LOADER;
		case "mainscene":
			return MAIN_MENU_SCENE;
		case "loadingscene":
			return LOADING_SCENE;
		case "town_01_01":
			return TOWN_SCENE;
		case "jungle_01_01":
			return JUNGLE_01;
		case "jungle_01_02":
			return JUNGLE_02;
		case "jungle_01_03":
			return JUNGLE_03;
		case "jungle_01_04":
			return JUNGLE_04;
		case "desert_01_01":
			return DESERT_01;
		case "desert_01_02":
			return DESERT_02;
		case "desert_01_03":
			return DESERT_03;
		case "desert_01_04":
			return DESERT_04;
		case "cave_01_01":
			return CAVE_01;
		case "cave_01_02":
			return CAVE_02;
		case "cave_01_03":
			return CAVE_03;
		case "cave_01_04":
			return CAVE_04;
		case "dr_01":
			return DR_01;
		case "ar_01":
			return ARCTIC_01;
		case "ar_02":
			return ARCTIC_02;
		case "ar_03":
			return ARCTIC_03;
		case "ar_04":
			return ARCTIC_04;
		}
		
		// The arena, PvP arena and trial scenes have no name mapping, so they also return -1.
		return -1;
	}
	
	public static string GetLevelName ()
	{
		return GetLevelName (Application.loadedLevel);
	}
	
	public static string GetLevelName (int levelId)
	{
		// Only the town through ARCTIC_04 (3 to 20) have localization keys of the form "level"
		// plus the index, so level 8 looks up "level8". The arena, PvP, trial, menu and loader
		// scenes get the unknown-level text instead.
		if (levelId >= TOWN_SCENE && levelId <= ARCTIC_04)
		{					
			return Localization.instance.Get ("level" + levelId);
		}

		return Localization.instance.Get ("unknownLevel");
	}
	
	public static int GetEnemyMinLevel ()
	{
		return GetEnemyMinLevel (Application.loadedLevel);
	}
	
	public static int GetEnemyMaxLevel ()
	{
		return GetEnemyMaxLevel (Application.loadedLevel);
	}
	
	/// <summary>
	/// Returns the lowest enemy level for a scene under the current gameDifficulty. Town and any
	/// unlisted scene give 1.
	/// </summary>
	public static int GetEnemyMinLevel (int levelId)
	{
		switch (levelId)
		{
		case TOWN_SCENE:
			return 1;
			
		case JUNGLE_01:
			
			return JUNGLE_01_MIN_LEVEL;
			
		case JUNGLE_02:
			
			return JUNGLE_02_MIN_LEVEL;
			
		case JUNGLE_03:
			
			return JUNGLE_03_MIN_LEVEL;
			
		case JUNGLE_04:
			
			return JUNGLE_04_MIN_LEVEL;
			
		case DESERT_01:
			
			return DESERT_01_MIN_LEVEL;
			
		case DESERT_02:
			
			return DESERT_02_MIN_LEVEL;
			
		case DESERT_03:
			
			return DESERT_03_MIN_LEVEL;
			
		case DESERT_04:
			
			return DESERT_04_MIN_LEVEL;
			
		case CAVE_01:
			
			return CAVE_01_MIN_LEVEL;
			
		case CAVE_02:
			
			return CAVE_02_MIN_LEVEL;
			
		case CAVE_03:
			
			return CAVE_03_MIN_LEVEL;
			
		case CAVE_04:
			
			return CAVE_04_MIN_LEVEL;
			
		case DR_01:
			
			return DR_01_MIN_LEVEL;
		case ARCTIC_01:
			
			return ARCTIC_01_MIN_LEVEL;
		case ARCTIC_02:
			
			return ARCTIC_02_MIN_LEVEL;
		case ARCTIC_03:
			
			return ARCTIC_03_MIN_LEVEL;
		case ARCTIC_04:
			
			return ARCTIC_04_MIN_LEVEL;
		// The arena, PvP arena and unknown ids share the default case with a floor of 1. On the
		// max side the same group returns 42, so enemies there can span the whole level range.
		case ARENA:
		case PVP_ARENA:
		default:
			
			return 1;
		}
	}
	
	/// <summary>
	/// Pairs with GetEnemyMinLevel, and for each scene and difficulty the value should be no lower
	/// than the matching minimum. Town returns 1, and the arena, PvP arena and unknown ids return
	/// 42.
	/// </summary>
	public static int GetEnemyMaxLevel (int levelId)
	{
		switch (levelId)
		{
		case TOWN_SCENE:
			return 1;
			
		case JUNGLE_01:
			
			return JUNGLE_01_MAX_LEVEL;
			
		case JUNGLE_02:
			
			return JUNGLE_02_MAX_LEVEL;
			
		case JUNGLE_03:
			
			return JUNGLE_03_MAX_LEVEL;
			
		case JUNGLE_04:
			
			return JUNGLE_04_MAX_LEVEL;
			
		case DESERT_01:
			
			return DESERT_01_MAX_LEVEL;
			
		case DESERT_02:
			
			return DESERT_02_MAX_LEVEL;
			
		case DESERT_03:
			
			return DESERT_03_MAX_LEVEL;
			
		case DESERT_04:
			
			return DESERT_04_MAX_LEVEL;
			
		case CAVE_01:
			
			return CAVE_01_MAX_LEVEL;
			
		case CAVE_02:
			
			return CAVE_02_MAX_LEVEL;
			
		case CAVE_03:
			
			return CAVE_03_MAX_LEVEL;
			
		case CAVE_04:
			
			return CAVE_04_MAX_LEVEL;
			
		case DR_01:
			
			return DR_01_MAX_LEVEL;
		case ARCTIC_01:
			
			return ARCTIC_01_MAX_LEVEL;
		case ARCTIC_02:
			
			return ARCTIC_02_MAX_LEVEL;
		case ARCTIC_03:
			
			return ARCTIC_03_MAX_LEVEL;
		case ARCTIC_04:
			
			return ARCTIC_04_MAX_LEVEL;
		case ARENA:
		case PVP_ARENA:
		default:
			
			return 42;
		}
	}
	
	/// <summary>
	/// Each of the per-zone level properties below reads gameDifficulty on every call, so changing
	/// the difficulty takes effect right away without any reset. The value after the switch is
	/// reached only if gameDifficulty holds a number outside the three enum members.
	/// </summary>
	private static int JUNGLE_01_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 1;
				case Difficulty.HARD:
					return 25;
				case Difficulty.VERY_HARD:
					return 35;
			}
			
			return 1;
		}
	}
	
	private static int JUNGLE_01_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 1;
				case Difficulty.HARD:
					return 25;
				case Difficulty.VERY_HARD:
					return 35;
			}
			
			return 2;
		}
	}
	
	private static int JUNGLE_02_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 2;
				case Difficulty.HARD:
					return 25;
				case Difficulty.VERY_HARD:
					return 35;
			}
			
			return 2;
		}
	}
	
	private static int JUNGLE_02_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 2;
				case Difficulty.HARD:
					return 25;
				case Difficulty.VERY_HARD:
					return 35;
			}
			
			return 2;
		}
	}
	
	private static int JUNGLE_03_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 3;
				case Difficulty.HARD:
					return 25;
				case Difficulty.VERY_HARD:
					return 35;
			}
			
			return 4;
		}
	}
	
	private static int JUNGLE_03_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 5;
				case Difficulty.HARD:
					return 25;
				case Difficulty.VERY_HARD:
					return 35;
			}
			
			return 6;
		}
	}
	
	private static int JUNGLE_04_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 7;
				case Difficulty.HARD:
					return 26;
				case Difficulty.VERY_HARD:
					return 36;
			}
			
			return 7;
		}
	}
	
	private static int JUNGLE_04_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 7;
				case Difficulty.HARD:
					return 26;
				case Difficulty.VERY_HARD:
					return 36;
			}
			
			return 7;
		}
	}
	
	private static int DESERT_01_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 8;
				case Difficulty.HARD:
					return 26;
				case Difficulty.VERY_HARD:
					return 37;
			}
			
			return 10;
		}
	}
	
	private static int DESERT_01_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 10;
				case Difficulty.HARD:
					return 26;
				case Difficulty.VERY_HARD:
					return 37;
			}
			
			return 11;
		}
	}
	
	private static int DESERT_02_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 10;
				case Difficulty.HARD:
					return 27;
				case Difficulty.VERY_HARD:
					return 37;
			}
			
			return 11;
		}
	}
	
	private static int DESERT_02_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 12;
				case Difficulty.HARD:
					return 27;
				case Difficulty.VERY_HARD:
					return 37;
			}
			
			return 12;
		}
	}
	
	private static int DESERT_03_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 12;
				case Difficulty.HARD:
					return 27;
				case Difficulty.VERY_HARD:
					return 37;
			}
			
			return 12;
		}
	}
	
	private static int DESERT_03_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 13;
				case Difficulty.HARD:
					return 27;
				case Difficulty.VERY_HARD:
					return 37;
			}
			
			return 13;
		}
	}
	
	private static int DESERT_04_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 14;
				case Difficulty.HARD:
					return 28;
				case Difficulty.VERY_HARD:
					return 38;
			}
			
			return 13;
		}
	}
	
	private static int DESERT_04_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 14;
				case Difficulty.HARD:
					return 28;
				case Difficulty.VERY_HARD:
					return 38;
			}
			
			return 18;
		}
	}
	
	private static int CAVE_01_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 14;
				case Difficulty.HARD:
					return 28;
				case Difficulty.VERY_HARD:
					return 39;
			}
			
			return 14;
		}
	}
	
	private static int CAVE_01_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 15;
				case Difficulty.HARD:
					return 28;
				case Difficulty.VERY_HARD:
					return 39;
			}
			
			return 15;
		}
	}
	
	private static int CAVE_02_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 15;
				case Difficulty.HARD:
					return 29;
				case Difficulty.VERY_HARD:
					return 39;
			}
			
			return 15;
		}
	}
	
	private static int CAVE_02_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 16;
				case Difficulty.HARD:
					return 29;
				case Difficulty.VERY_HARD:
					return 39;
			}
			
			return 16;
		}
	}
	
	private static int CAVE_03_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 16;
				case Difficulty.HARD:
					return 29;
				case Difficulty.VERY_HARD:
					return 39;
			}
			
			return 16;
		}
	}
	
	private static int CAVE_03_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 17;
				case Difficulty.HARD:
					return 29;
				case Difficulty.VERY_HARD:
					return 39;
			}
			
			return 17;
		}
	}
	
	private static int CAVE_04_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 17;
				case Difficulty.HARD:
					return 30;
				case Difficulty.VERY_HARD:
					return 40;
			}
			
			return 17;
		}
	}
	
	private static int CAVE_04_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 18;
				case Difficulty.HARD:
					return 30;
				case Difficulty.VERY_HARD:
					return 40;
			}
			
			return 18;
		}
	}
	
	private static int ARCTIC_01_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 21;
				case Difficulty.HARD:
					return 32;
				case Difficulty.VERY_HARD:
					return 40;
			}
			
			return 21;
		}
	}
	
	private static int ARCTIC_01_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 21;
				case Difficulty.HARD:
					return 32;
				case Difficulty.VERY_HARD:
					return 40;
			}
			
			return 21;
		}
	}
	
	private static int ARCTIC_02_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 21;
				case Difficulty.HARD:
					return 32;
				case Difficulty.VERY_HARD:
					return 40;
			}
			
			return 21;
		}
	}
	
	private static int ARCTIC_02_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 21;
				case Difficulty.HARD:
					return 32;
				case Difficulty.VERY_HARD:
					return 40;
			}
			
			return 21;
		}
	}
	
	private static int ARCTIC_03_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 22;
				case Difficulty.HARD:
					return 32;
				case Difficulty.VERY_HARD:
					return 40;
			}
			
			return 22;
		}
	}
	
	private static int ARCTIC_03_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 22;
				case Difficulty.HARD:
					return 32;
				case Difficulty.VERY_HARD:
					return 40;
			}
			
			return 22;
		}
	}
	
	private static int ARCTIC_04_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 22;
				case Difficulty.HARD:
					return 32;
				case Difficulty.VERY_HARD:
					return 40;
			}
			
			return 22;
		}
	}
	
	private static int ARCTIC_04_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 22;
				case Difficulty.HARD:
					return 32;
				case Difficulty.VERY_HARD:
					// VERY_HARD is the only place where the arctic range widens, going from 40 up
					// to 42. The maximum here is two levels past MAX_PLAYER_LEVEL.
					return 42;
			}
			
			return 22;
		}
	}

	private static int DR_01_MIN_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 20;
				case Difficulty.HARD:
					return 30;
				case Difficulty.VERY_HARD:
					return 41;
			}
			
			return 20;
		}
	}
	
	private static int DR_01_MAX_LEVEL {
		get {
			switch (gameDifficulty) {
				case Difficulty.NORMAL:
					return 20;
				case Difficulty.HARD:
					return 30;
				case Difficulty.VERY_HARD:
					return 42;
			}
			
			return 20;
		}
	}
	
	public static int GetStaminaCost ()
	{
		return GetStaminaCost (Application.loadedLevel);
	}
	
	public static int GetStaminaCost (int levelId)
	{
		// Every scene index up to and including JUNGLE_02 costs nothing. That covers the loader,
		// menu, loading and town scenes as well as the first two jungle maps, so this comparison
		// depends on the scene order declared above.
		if (levelId <= JUNGLE_02)
		{
			return 0;
		}

		// Boss maps and all other maps both return 1 at present. The separate branch is where a
		// boss-only cost would go.
		if (IsBossMap (levelId))
		{
			return 1;
		}
		
		// Any index past JUNGLE_02 lands here, including the arena, PvP and trial scenes and
		// unknown ids.
		return 1;
	}
	
	// easy access to script
    protected static Constants _instance;
    public static Constants Instance
    {
       get
       {
          // Unity's overloaded bool treats a destroyed component as false, so after a scene unload
          // the instance is looked up again. Returns null when no Constants exists in the scene.
          if(!_instance)
          {
             _instance = (Constants) FindObjectOfType(typeof(Constants));
          }
 
          return _instance;
       }
    }

	/// <summary>
	/// Clears the cached instance when the application quits.
	/// </summary>
	void OnApplicationQuit ()
	{
		// Drops the static reference so it does not point at a destroyed object during shutdown.
		_instance = null;
	}
	
	// ui
	public Camera mainCam, minimapCam;
	public Transform deadZone;
	public UICamera uiCamera;
	public UIRoot uiRoot;
	public UIAnchor leftAnchor;
	public UIAnchor rightAnchor;
	public UIAnchor topAnchor;
	public UIAnchor topLeftAnchor;
	public UIAnchor topRightAnchor;
	public UIAnchor bottomAnchor;
	public UIAnchor bottomLeftAnchor;
	public UIAnchor bottomRightAnchor;
	public float gameboardScale = 1f;
	public static int MinimapOrthoSize
	{
		get
		{
			// iPad uses a wider minimap view, with an orthographic size of 50 compared with 30
			// elsewhere.
			if (GameManager.DeviceIsIpad)
			{
				return 50;
			}
			return 30;
		}
	}
	
	public static bool UseKeyboardOrController
	{
		get
		{
			// Returns false instead of throwing when no Constants is in the scene. uiCamera must
			// still be assigned whenever an instance does exist.
			if (Instance == null) return false;
			return Instance.uiCamera.useKeyboard || Instance.uiCamera.useController;
		}
	}
	
	public static float PVP_DAMAGE_COEFFICIENT
	{
		get
		{
			// Blends between 0.1 and 0.55 according to how close the player's current level is to
			// the bottom of the 1 to 40 range. This needs ActorManager.Player to exist, so reading
			// it from the menu or loading scenes can fail.
			return AI.FuzzyLogic.Defuzzify (AI.FuzzyLogic.IsItMin (ActorManager.Player.Stats.CurrentLevel, 1f, MAX_PLAYER_LEVEL, true), 0.1f, 0.55f);
		}
	}
	
	public float UIScale
	{
		get
		{
			// Falls back to a scale of 1 when no UIRoot has been assigned.
			if (uiRoot != null)
			{
				return uiRoot.transform.localScale.x;
			}
			
			return 1f;
		}
	}
	
	// enemies
	public int maxNumElites;
	public int minNumSpawnsBetweenElites;
	public EnemyStyle enemyStyle;
	
	// spawn points
	public Transform spawnPoint_levelBorder_prev;
	public Transform spawnPoint_levelBorder_next;
	public Transform spawnPoint_waypoint;
	
	public enum EnemyStyle
	{
		NONE,
		JUNGLE,
		DESERT,
		CAVE,
		ANY,
		ARCTIC,
		SAME_AS_REALM = NONE // the spawners and summoners pass NONE for "the style of this level"
	}

	void Awake ()
	{
		if (mainCam)
		{
			// Replaces whatever mask was set on the camera in the scene with this fixed bit set,
			// and keeps a copy in MainCamCullingMask so other code can restore or compare against
			// it. Changing layer numbers above means this mask has to be rebuilt by hand.
			MainCamCullingMask = 1088403984;
			
			mainCam.cullingMask = MainCamCullingMask;
		}
	}
	
	public static Transform parentRotObj;
	public static Transform childRotObj;
	
	void Start ()
	{
		// Rotation helper objects are created only in gameplay scenes, at index 3 (the town) and
		// above. In the loader, menu and loading scenes parentRotObj and childRotObj stay null.
		if (Application.loadedLevel >= TOWN_SCENE)
		{
			parentRotObj = new GameObject ("ParentRotObj").transform;
			childRotObj = new GameObject ("ChildRotObj").transform;
			
			// Parenting the child to the parent lets callers set a rotation on the parent and read
			// the combined result back from the child.
			childRotObj.parent = parentRotObj;
		}
	}
	
	public static int MainCamCullingMask;
	
	public static bool isTrial
	{
		get
		{
			return false;
		}
	}
	
	private static string _deviceModel = null;
	public static bool isSamsungDevice
	{
		get
		{
			// The device model is read and lowered once and then cached. An empty model is stored
			// as "none" so the check below always has a non-null string to search.
			if (_deviceModel == null)
			{
				_deviceModel = SystemInfo.deviceModel;
				
				if (!string.IsNullOrEmpty(_deviceModel))
				{
					_deviceModel = _deviceModel.ToLower();
				}
				else
				{
					_deviceModel = "none";
				}
			}
			return _deviceModel.Contains ("samsung");
		}
	}
	
	/// <summary>
	/// Resets only the user-facing display options. Gameplay flags such as ENABLE_SHADOWS,
	/// ENABLE_AUDIO, USE_RENDER_TEXTURE and STAMINA_DISABLED keep their current values.
	/// </summary>
	public static void SetDefaultOptions()
	{
		ENABLE_BLOOD = true;
		ENABLE_FOLIAGE = true;
		SHOW_GEM_SLOT_CHANGES = true;
		LOCK_JOYSTICK = true;
		joystickTransparency = 1f;
		useCumulativeText = false;
		showEnemyHealthBars = true;
		showNotificationsText = true;
		showPlayerDamageText = true;
		showPlayerHealingText = true;
		showPlayerMitigationText = true;
		showPlayerEnergyText = true;
		showEnemyDamageText = true;
		showEnemyHealingText = true;
		showEnemyMitigationText = true;
		showGoldText = true;
		showXPText = true;
		UPLOAD_SAVE_TO_CLOUD = false;
	}
	
	/// <summary>
	/// Royal coins granted per pack rank. The bonus amounts below are listed separately from these
	/// base amounts.
	/// </summary>
	public const int INAPP_RANK0_ROYALCOINS = 1;
	public const int INAPP_RANK1_ROYALCOINS = 3;
	public const int INAPP_RANK2_ROYALCOINS = 15;
	public const int INAPP_RANK3_ROYALCOINS = 35;
	public const int INAPP_RANK4_ROYALCOINS = 50;
	public const int INAPP_RANK5_ROYALCOINS = 100;
	
	public const int INAPP_RANK0_BONUSROYALCOINS = 3;
	public const int INAPP_RANK1_BONUSROYALCOINS = 3;
	public const int INAPP_RANK2_BONUSROYALCOINS = 20;
	public const int INAPP_RANK3_BONUSROYALCOINS = 50;
	public const int INAPP_RANK4_BONUSROYALCOINS = 100;
	public const int INAPP_RANK5_BONUSROYALCOINS = 300;
	
	public const int INAPP_RANK0_GOLD = 50000;
	public const int INAPP_RANK1_GOLD = 100000;
	public const int INAPP_RANK2_GOLD = 750000;
	public const int INAPP_RANK3_GOLD = 2000000;
	public const int INAPP_RANK4_GOLD = 4000000;
	public const int INAPP_RANK5_GOLD = 10000000;
	
	public const string INAPP_RANK0_ID = "royalcoin_pack_0";
	public const string INAPP_RANK1_ID = "royalcoin_pack_1";
	public const string INAPP_RANK2_ID = "royalcoin_pack_2";
	public const string INAPP_RANK3_ID = "royalcoin_pack_3";
	public const string INAPP_RANK4_ID = "royalcoin_pack_4";
	public const string INAPP_RANK5_ID = "royalcoin_pack_5";
	
	/// <summary>
	/// These display prices are static rather than const, so they can be replaced at runtime. Each
	/// one lines up with the product of the same rank.
	/// </summary>
	public static string INAPP_RANK0_COST = "$0.99";
	public static string INAPP_RANK1_COST = "$2.99";
	public static string INAPP_RANK2_COST = "$14.99";
	public static string INAPP_RANK3_COST = "$34.99";
	public static string INAPP_RANK4_COST = "$49.99";
	public static string INAPP_RANK5_COST = "$99.99";
	
	/// <summary>
	/// The order here matches ranks 0 to 5, so index i goes with the INAPP_RANKi coin, bonus, gold
	/// and cost values.
	/// </summary>
	public static string[] PRODUCT_IDS = {INAPP_RANK0_ID, INAPP_RANK1_ID, INAPP_RANK2_ID, INAPP_RANK3_ID, INAPP_RANK4_ID, INAPP_RANK5_ID};
	
	public const int REVIVE_ROYALCOIN_COST = 1;
	public const int REVEAL_LOOT_ROYALCOIN_COST = 1;
	public const int REFILL_STAMINA_ROYALCOIN_COST = 1;
	public const int MAGIC_CHEST_COST = 1;
	public const int RARE_CHEST_COST = 2;
	public const int EPIC_CHEST_COST = 4;
	public const int LEGENDARY_CHEST_COST = 7;

	public static bool HAS_MADE_PURCHASE = false;
	
	public const int INAPP_ITEM_LEVEL_DIFFERENCE = 3;
	public const int MAGIC_ITEM_COST = 2;
	public const int RARE_ITEM_COST = 4;
	public const int EPIC_ITEM_COST = 7;
	public const int LEGENDARY_ITEM_COST = 10;

	/// <summary>
	/// The explicit numbers keep store types stable if they are stored or compared as ints.
	/// </summary>
	public enum AndroidStoreType
	{
		NONE = 0,
		GOOGLE_PLAY = 1,
		AMAZON = 2,
		OUYA = 3
	}
	
	public static class AchievementIDs
	{
		public const string OVERTHROW_THE_EMPEROR_RANK1 = "<ACHIEVEMENT_ID_OVERTHROW_THE_EMPEROR_RANK1>";
		public const string OVERTHROW_THE_EMPEROR_RANK2 = "<ACHIEVEMENT_ID_OVERTHROW_THE_EMPEROR_RANK2>";
		public const string OVERTHROW_THE_EMPEROR_RANK3 = "<ACHIEVEMENT_ID_OVERTHROW_THE_EMPEROR_RANK3>";
		
		public const string PEST_CONTROL_RANK1 = "<ACHIEVEMENT_ID_PEST_CONTROL_RANK1>";
		public const string PEST_CONTROL_RANK2 = "<ACHIEVEMENT_ID_PEST_CONTROL_RANK2>";
		public const string PEST_CONTROL_RANK3 = "<ACHIEVEMENT_ID_PEST_CONTROL_RANK3>";
		
		public const string BAD_GERG_RANK1 = "<ACHIEVEMENT_ID_BAD_GERG_RANK1>";
		public const string BAD_GERG_RANK2 = "<ACHIEVEMENT_ID_BAD_GERG_RANK2>";
		public const string BAD_GERG_RANK3 = "<ACHIEVEMENT_ID_BAD_GERG_RANK3>";
		
		public const string LORD_OF_ILLUSION_RANK1 = "<ACHIEVEMENT_ID_LORD_OF_ILLUSION_RANK1>";
		public const string LORD_OF_ILLUSION_RANK2 = "<ACHIEVEMENT_ID_LORD_OF_ILLUSION_RANK2>";
		public const string LORD_OF_ILLUSION_RANK3 = "<ACHIEVEMENT_ID_LORD_OF_ILLUSION_RANK3>";
	}
}
