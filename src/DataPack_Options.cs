/*
 * Holds the player's option settings and round-trips them through ISerializable. The parameterless
 * constructor snapshots the current values from Constants, AudioManager and GooglePlayManager. The
 * SerializationInfo constructor restores a saved pack, and GetObjectData writes every field under
 * a key named like the field. Several reads sit in their own try blocks, so a save without those
 * keys gets a default. The volume, health-bar, cumulative-text and on-screen text keys are read
 * unguarded and must be present.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;

//====================================================================================================
[Serializable]
public class DataPack_Options : BaseDataPack, ISerializable
{
	/// <summary>
	/// Read in its own try; a save without it loads as 1.0.
	/// </summary>
	public float joystickTransparency;
	
	/// <summary>
	/// When absent from a save, this becomes true only on the HighRez quality level.
	/// </summary>
	public bool useBreakablePhysics;
	
	// GOOGLE PLAY SERVICES
	public bool autoSignInToGoogle;
	/// <summary>
	/// Both Google Play flags load as false when a save lacks them.
	/// </summary>
	public bool uploadSaveToCloud;
	
	//----------------------------------------------------------------------------------------------------
	// Graphics
	public bool enableFoliage = true;
	public bool enableShadows = true;
	public bool enableBlood = true;
	
	// Audio
	public bool enableAudio = true;
	/// <summary>
	/// Both constructors replace these 1.0 initializers. The parameterless one copies
	/// AudioManager's current levels.
	/// </summary>
	public float sfxVolume = 1.0f;
	public float musicVolume = 1.0f;
	public float ambientVolume = 1.0f;
	
	// UI
	public bool enemyHealthBars = true;
	public bool cumulativeText = true;
	public bool gemSlotChanges = true;
	
	// ON-SCREEN TEXT OPTIONS
	public bool playerDamage = true;
	public bool playerHealing = true;
	public bool playerMitigation = true;
	public bool playerEnergy = true;
	
	public bool enemyDamage = true;
	public bool enemyHealing = true;
	public bool enemyMitigation = true;
	
	public bool notifications = true;
	public bool gold = true;
	public bool xp = true;

	// JOYSTICK LOCK
	public bool lockJoystick = true;
	
	
	//====================================================================================================
	public DataPack_Options()
	{
		// Constants-defined options
		enableFoliage = Constants.ENABLE_FOLIAGE;
		enableShadows = Constants.ENABLE_SHADOWS;
		enableBlood = Constants.ENABLE_BLOOD;
		useBreakablePhysics = Constants.USE_BREAKABLE_PHYSICS;
		enableAudio = Constants.ENABLE_AUDIO;
		sfxVolume = AudioManager.sfxVolume;
		musicVolume = AudioManager.musicVolume;
		ambientVolume = AudioManager.ambientVolume;
		gemSlotChanges = Constants.SHOW_GEM_SLOT_CHANGES;
		
		enemyHealthBars = Constants.showEnemyHealthBars;
		cumulativeText = Constants.useCumulativeText;
		
		// ON-SCREEN TEXT OPTIONS
		playerDamage = Constants.showPlayerDamageText;
		playerHealing = Constants.showPlayerHealingText;
		playerMitigation = Constants.showPlayerMitigationText;
		playerEnergy = Constants.showPlayerEnergyText;
		
		enemyDamage = Constants.showEnemyDamageText;
		enemyHealing = Constants.showEnemyHealingText;
		enemyMitigation = Constants.showEnemyMitigationText;
		
		notifications = Constants.showNotificationsText;
		gold = Constants.showGoldText;
		xp = Constants.showXPText;

		// JOYSTICK LOCK
		lockJoystick = Constants.LOCK_JOYSTICK;
		
		// JOYSTICK OPACITY
		joystickTransparency = Constants.joystickTransparency;
		
		// GOOGLE PLAY SERVICES
		autoSignInToGoogle = GooglePlayManager.isSignedIn;
		// The sign-in state at snapshot time becomes the saved auto sign-in preference. Cloud
		// upload comes from Constants.
		uploadSaveToCloud = Constants.UPLOAD_SAVE_TO_CLOUD;
	}
	
	//====================================================================================================
	public DataPack_Options(SerializationInfo info, StreamingContext context)
	{
		// These five are read as one unit. If any key is missing, GetBoolean throws and all five
		// revert to their Constants defaults, including any already read.
		try
		{
			enableFoliage = info.GetBoolean("enableFoliage");
			enableShadows = info.GetBoolean("enableShadows");
			enableBlood = info.GetBoolean("enableBlood");
			gemSlotChanges = info.GetBoolean("gemSlotChanges");
			
			enableAudio = info.GetBoolean("enableAudio");
		}
		catch
		{
			// Constants-defined options
			enableFoliage = Constants.ENABLE_FOLIAGE;
			enableShadows = Constants.ENABLE_SHADOWS;
			enableBlood = Constants.ENABLE_BLOOD;
			gemSlotChanges = Constants.SHOW_GEM_SLOT_CHANGES;
			
			enableAudio = Constants.ENABLE_AUDIO;
		}
		
		// Unguarded from here through xp. A save lacking any of these keys makes SerializationInfo
		// throw, and the whole pack fails to load.
		sfxVolume = info.GetSingle("sfxVolume");
		musicVolume = info.GetSingle("musicVolume");
		ambientVolume = info.GetSingle("ambientVolume");
		
		enemyHealthBars = info.GetBoolean("enemyHealthBars");
		cumulativeText = info.GetBoolean("cumulativeText");
		
		// ON-SCREEN TEXT OPTIONS
		playerDamage = info.GetBoolean("playerDamage");
		playerHealing = info.GetBoolean("playerHealing");
		playerMitigation = info.GetBoolean("playerMitigation");
		playerEnergy = info.GetBoolean("playerEnergy");
		
		enemyDamage = info.GetBoolean("enemyDamage");
		enemyHealing = info.GetBoolean("enemyHealing");
		enemyMitigation = info.GetBoolean("enemyMitigation");
		
		notifications = info.GetBoolean("notifications");
		gold = info.GetBoolean("gold");
		xp = info.GetBoolean("xp");

		// JOYSTICK OPACITY
		try
		{
			joystickTransparency = info.GetSingle("joystickTransparency");
		}
		catch
		{
			joystickTransparency = 1.0f; // Full opacity by default
		}

		// Breakable Physics
		try
		{
			useBreakablePhysics = info.GetBoolean("useBreakablePhysics");
		}
		catch
		{
			// Ties the fallback to device quality: HighRez gives true, any other level false.
			useBreakablePhysics = GameManager.Quality == GameManager.QualityLevel.HighRez;
		}
		
		// GOOGLE PLAY SERVICES
		try
		{
			autoSignInToGoogle = info.GetBoolean("autoSignInToGoogle");
		}
		catch
		{
			autoSignInToGoogle = false;
		}
		
		try
		{
			uploadSaveToCloud = info.GetBoolean("uploadSaveToCloud");
		}
		catch
		{
			uploadSaveToCloud = false;
		}

		// JOYSTICK LOCK
		try
		{
			// A missing key means locked, which matches the field initializer.
			lockJoystick = info.GetBoolean("lockJoystick");
		}
		catch
		{
			lockJoystick = true; // Locked by default
		}
	}
	
	//====================================================================================================
	void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
	{
		// Each key written here is the name the deserializing constructor reads. Renaming one
		// sends later loads to the fallback branch if that read is guarded, or makes them fail if
		// it is not.
		info.AddValue("enableFoliage", enableFoliage);
		info.AddValue("enableShadows", enableShadows);
		info.AddValue("enableBlood", enableBlood);
		info.AddValue("useBreakablePhysics", useBreakablePhysics);
		
		info.AddValue("enableAudio", enableAudio);
		info.AddValue("sfxVolume", sfxVolume);
		info.AddValue("musicVolume", musicVolume);
		info.AddValue("ambientVolume", ambientVolume);
		
		info.AddValue("gemSlotChanges", gemSlotChanges);
		
		info.AddValue("enemyHealthBars", enemyHealthBars);
		info.AddValue("cumulativeText", cumulativeText);
		
		// ON-SCREEN TEXT OPTIONS
		info.AddValue("playerDamage", playerDamage);
		info.AddValue("playerHealing", playerHealing);
		info.AddValue("playerMitigation", playerMitigation);
		info.AddValue("playerEnergy", playerEnergy);
		
		info.AddValue("enemyDamage", enemyDamage);
		info.AddValue("enemyHealing", enemyHealing);
		info.AddValue("enemyMitigation", enemyMitigation);
		
		info.AddValue("notifications", notifications);
		info.AddValue("gold", gold);
		info.AddValue("xp", xp);

		// JOYSTICK LOCK AND OPACITY
		info.AddValue("lockJoystick", lockJoystick);
		// Written in a different order from the reads, which is harmless because SerializationInfo
		// finds values by name.
		info.AddValue("joystickTransparency", joystickTransparency);
		
		// GOOGLE PLAY SERVICES
		info.AddValue("autoSignInToGoogle", autoSignInToGoogle);
		info.AddValue("uploadSaveToCloud", uploadSaveToCloud);
	}
}
