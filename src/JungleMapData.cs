/*
 * Keeps this area's map data on one scene-persistent component reached through Instance after
 * CreateInstance, and can drop the stored item data of one boss level.
 */
using UnityEngine;

public class JungleMapData : BaseMapData {

	#region Members:

	public static JungleMapData Instance {
		get {
			return _instance;
		}
	}
	
	private static JungleMapData _instance;

	#endregion
	
	#region MonoBehaviour Functions:
	
	private void OnApplicationQuit(){
		Destroy(_instance.gameObject);
	}
	
	#endregion
	
	#region Static Functions:
	
	public static void CreateInstance()
	{
		_instance = new GameObject("Jungle Map Data").AddComponent<JungleMapData>();
		DontDestroyOnLoad(_instance.gameObject);
	}
	
	#endregion
	
	#region Public Functions:

	public override void DiscardBossLevelItems()
	{
		// Does nothing when no entry exists under that key.
		if (mapDataDictionary.ContainsKey(Constants.JUNGLE_04))
		{
			mapDataDictionary[Constants.JUNGLE_04].DiscardItemData();
		}
	}

	#endregion
}
