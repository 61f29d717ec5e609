/*
 * Keeps this area's map data on one scene-persistent component reached through Instance after
 * CreateInstance, and can drop the stored item data of one boss level.
 */
using UnityEngine;

public class DimensionalRiftData : BaseMapData {

	#region Members:

	public static DimensionalRiftData Instance {
		get {
			return _instance;
		}
	}
	
	private static DimensionalRiftData _instance;

	#endregion
	
	#region MonoBehaviour Functions:
	
	private void OnApplicationQuit(){
		Destroy(_instance.gameObject);
	}
	
	#endregion
	
	#region Static Functions:
	
	public static void CreateInstance()
	{
		_instance = new GameObject("DRift Map Data").AddComponent<DimensionalRiftData>();
		DontDestroyOnLoad(_instance.gameObject);
	}
	
	#endregion
	
	#region Public Functions:

	public override void DiscardBossLevelItems()
	{
		// Does nothing when no entry exists under that key.
		if (mapDataDictionary.ContainsKey(Constants.DR_01))
		{
			mapDataDictionary[Constants.DR_01].DiscardItemData();
		}
	}

	#endregion
}
