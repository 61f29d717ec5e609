/*
 * When the player enters, waits until no cutscene is playing and then opens one menu about moving
 * to levelToLoad. Every confirmation path ends in ConfirmEnterArea. It discards the loot cache
 * unless claimLootCache is set, stores the spawn point and loads the level. OnTriggerEnter only
 * sets a flag, which Update consumes once.
 */
using UnityEngine;

public class LoadLevelTrigger : MonoBehaviour {
	public string levelToLoad;
	public Constants.SpawnLocation nxtLvlSpawnLoc;
	public bool claimLootCache;

	private bool _openMenu;

	void Awake() {
		// Without a collider the trigger logs an error and never fires.
		if(gameObject.GetComponent<Collider>() == null) {
			Debug.LogError("LoadLevelTrigger on gameObject " + gameObject.name +
				" does not have a collider attached!");
		} else {
			gameObject.GetComponent<Collider>().isTrigger = true;
		}
	}

	void Update() {
		// Deferring to Update keeps the menu from opening during a cutscene. Clearing the flag
		// means one entry opens one menu.
		if(_openMenu && !CutSceneManager.HasActiveCutScene) {
			_openMenu = false;

			// Set the new spawn location so players spawn in the right place
			ActorManager.SpawnPoint = nxtLvlSpawnLoc;

				// If we need to enter the LevelComplete menu, then add the new waypoint
				// and open the level complete menu
				if(claimLootCache) {
					// Add the next level to the player's list of waypoints
					if(Application.loadedLevel > Constants.TOWN_SCENE && Application.loadedLevel < Constants.DR_01)
					{
						// A waypoint is added only when the current level lies strictly between
						// the two bounds. From level 3 it would add level 4.
						ActorManager.Player.AddLevelWaypoint(Application.loadedLevel + 1);
					}
					InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.LevelComplete,
															LevelCompleteMenuInitialize);
				} else {
					// Returning to town during either return-to-town objective skips the menu and
					// loads at once.
					if(Constants.GetLevelId(levelToLoad) == Constants.TOWN_SCENE &&
					(QuestManager.currentQuestObjective == QuestManager.QuestObjective.RETURN_TO_TOWN_01 || 
						QuestManager.currentQuestObjective == QuestManager.QuestObjective.RETURN_TO_TOWN_02)) {
						ConfirmEnterArea();
					} else if(Application.loadedLevel == Constants.TOWN_SCENE) {
						// Make sure we have room in our storage before leaving,
						// otherwise make the player manage their storage more first.
						int eqCount = ActorManager.Player.storage.GetEquipmentCount();
						int gemCount = ActorManager.Player.storage.GetGemCount();
						// Leaving town is blocked with a message while storage is full. Both
						// stores full is checked first, then each store alone, and the player must
						// re-enter to try again.
						if(eqCount >= ActorManager.Player.storage.EquipmentStorageSize &&
							gemCount >= ActorManager.Player.storage.GemStorageSize) {
							InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("waypoint_allFull"));
						}
						else if(eqCount >= ActorManager.Player.storage.EquipmentStorageSize) {
							InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("waypoint_equipmentFull"));
						}
						else if(gemCount >= ActorManager.Player.storage.GemStorageSize) {
							InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("waypoint_gemsFull"));
						} else {
							InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.ExitLevel,
								ExitLevelMenuInitialize);
						}
					} else {
						InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.ExitLevel,
							ExitLevelMenuInitialize);
					}
				}
		}
	}

	void OnTriggerEnter(Collider other) {
		if(other.gameObject.GetComponent<PlayerActor>() != null) {
			_openMenu = true;
		}
	}

	void OnClaimLootCacheMenuClose() {
		ShowLeaveAreaMenu();
	}

	/// <summary>
	/// For town, the message is a fixed text. Otherwise it is the level name with its enemy level
	/// range, shown as min-max or as a single number when the two match.
	/// </summary>
	void ShowLeaveAreaMenu() {
		string confirmationMessage = null;
		int idToLoad = Constants.GetLevelId(levelToLoad);
		if(idToLoad == Constants.TOWN_SCENE) {
			confirmationMessage = Localization.instance.Get("confirmation11");
		} else {
			string levelName = Constants.GetLevelName(idToLoad);
			int minLevel = Constants.GetEnemyMinLevel(idToLoad);
			int maxLevel = Constants.GetEnemyMaxLevel(idToLoad);
			
			if(minLevel != maxLevel) {
				confirmationMessage = string.Format(Localization.instance.Get("confirmation20"), levelName,
					minLevel.ToString() + "-" + maxLevel.ToString());
			} else {
				confirmationMessage = string.Format(Localization.instance.Get("confirmation20"), 
					levelName, minLevel.ToString());
			}
		}
		// A warning is appended when the cache is not claimed and the current map is neither a
		// town nor a boss map.
		if(!claimLootCache && !Constants.IsTownMap() && !Constants.IsBossMap()) {
			confirmationMessage += "\n" + Localization.instance.Get("confirmation12");
		}
		InterfaceManager.GetInstance().waypointMenu.waypointConfirmationMenu.Open(idToLoad,
			confirmationMessage, new DelegateBank.Void_NoParam(ConfirmEnterArea));
	}

	/// <summary>
	/// Every menu here passes this method as its confirm callback.
	/// </summary>
	void ConfirmEnterArea() {
		if(!claimLootCache) {
			ActorManager.Player.lootCache.Discard();
		}
		LoadLevel();
	}

	void LoadLevel() {
		// Set the new spawn location so players spawn in the right place
		ActorManager.SpawnPoint = nxtLvlSpawnLoc;

		LevelLoader.LoadLevel(levelToLoad, false, .1f);
	}

	/// <summary>
	/// The menu is cast to the type that PushMenu was asked to open.
	/// </summary>
	void ExitLevelMenuInitialize(BaseMenu menu) {
		((ExitLevelMenu)menu).Initialize(Constants.GetLevelId(levelToLoad), new DelegateBank.Void_NoParam(ConfirmEnterArea));
	}

	void LevelCompleteMenuInitialize(BaseMenu menu) {
		((LevelCompleteMenu)menu).Initialize(Constants.GetLevelId(levelToLoad), new DelegateBank.Void_NoParam(ConfirmEnterArea));
	}
}
