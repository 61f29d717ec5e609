/*
 * Cave counterpart of the region map-data holders: one persistent GameObject from CreateInstance,
 * reached through Instance, that keeps per-level containers and can clear stored drops and chests
 * for the Cave boss level.
 */
using UnityEngine;

public class CaveMapData : BaseMapData 
{
	/// <summary>
	/// Must match the Application.loadedLevel key the boss scene's container is stored under.
	/// </summary>
	const int CaveBossLevelNum = Constants.CAVE_04;

	//====================================================================================================
	// SINGLETON PATTERN
	static CaveMapData _instance;
	
	//----------------------------------------------------------------------------------------------------
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static CaveMapData Instance {
		get { return _instance; }
	}

	//----------------------------------------------------------------------------------------------------
	public static void CreateInstance()
	{
		// Calling this again replaces the static reference with a new GameObject.
		_instance = new GameObject("Cave Map Data").AddComponent<CaveMapData>();
		// Lets the stored per-level data survive scene changes.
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
		if(mapDataDictionary.ContainsKey(CaveBossLevelNum))
		{
			// Clears loot, gold and chest states but keeps stored enemies.
			mapDataDictionary[CaveBossLevelNum].DiscardItemData();
		}
	}
}
