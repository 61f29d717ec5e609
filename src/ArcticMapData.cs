/*
 * Holds the remembered per-level state for the Arctic region on top of BaseMapData's level-indexed
 * container dictionary. CreateInstance builds one persistent GameObject carrying it, Instance
 * hands it out, and DiscardBossLevelItems clears stored drops and chest states for the Arctic boss
 * level only.
 */
using UnityEngine;

public class ArcticMapData : BaseMapData 
{
	/// <summary>
	/// Looked up in mapDataDictionary, whose entries GetCurrentLevelContainer creates under
	/// Application.loadedLevel, so this must equal the boss scene's level index for a discard to
	/// find anything.
	/// </summary>
	const int ArcticBossLevelNum = Constants.ARCTIC_04;

	//====================================================================================================
	// SINGLETON PATTERN
	static ArcticMapData _instance;
	
	//----------------------------------------------------------------------------------------------------
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static ArcticMapData Instance {
		// Null until CreateInstance has run.
		get { return _instance; }
	}

	//----------------------------------------------------------------------------------------------------
	public static void CreateInstance()
	{
		_instance = new GameObject("Arctic Map Data").AddComponent<ArcticMapData>();
		// Keeps the holder alive across scene loads so stored level data outlives each level.
		DontDestroyOnLoad(_instance.gameObject);
	}
	
	//----------------------------------------------------------------------------------------------------
	void OnApplicationQuit()
	{
		Destroy(_instance.gameObject);
	}
	
	//====================================================================================================
	public override void DiscardBossLevelItems()
	{
		if(mapDataDictionary.ContainsKey(ArcticBossLevelNum))
		{
			// Only drops and chest states are cleared; stored enemies stay. With no entry for the
			// boss level, nothing happens.
			mapDataDictionary[ArcticBossLevelNum].DiscardItemData();
		}
	}
}
