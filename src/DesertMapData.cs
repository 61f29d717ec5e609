/*
 * Desert region's holder of remembered per-level state, built on BaseMapData's container
 * dictionary. CreateInstance makes one persistent GameObject, Instance returns it, and
 * DiscardBossLevelItems clears stored drops and chest states for the Desert boss level only.
 */
using UnityEngine;

public class DesertMapData : BaseMapData 
{
	/// <summary>
	/// Must equal the Application.loadedLevel key under which the boss scene's container is stored.
	/// </summary>
	const int DesertBossLevelNum = Constants.DESERT_04;

	//====================================================================================================
	// SINGLETON PATTERN
	static DesertMapData _instance;
	
	//----------------------------------------------------------------------------------------------------
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static DesertMapData Instance {
		// Null until CreateInstance has run.
		get { return _instance; }
	}

	//----------------------------------------------------------------------------------------------------
	public static void CreateInstance()
	{
		_instance = new GameObject("Desert Map Data").AddComponent<DesertMapData>();
		// Keeps the stored level data alive across scene loads.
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
		if(mapDataDictionary.ContainsKey(DesertBossLevelNum))
		{
			// Clears loot, gold and chest states only; stored enemies remain. With no entry for
			// the boss level, nothing happens.
			mapDataDictionary[DesertBossLevelNum].DiscardItemData();
		}
	}
}
