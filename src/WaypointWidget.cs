/*
 * One waypoint row: Initialize builds its label, colour and lock state, Port decides what pressing
 * it does, and ConfirmPort performs the travel. Port does nothing for a locked row or the current
 * level. Returning to town during the listed quest objectives travels straight away, and leaving
 * town with full equipment or gem storage shows a message instead. Every other case pushes the
 * ExitLevel menu, with ConfirmPort as its confirm callback.
 */
using UnityEngine;

public class WaypointWidget : BaseWidget
{
	private int _levelId;
	private bool _isTownPortalWaypoint;
	private bool _isLocked;
	
	public UISprite bg;
	public UISprite lockIcon;
	public UIButtonColor buttonColor;
	public UINavigableControl button;

	public void Initialize( int levelId, string levelName, bool isLocked, bool isTownPortalWaypoint )
	{
		titleLabel.text = levelName;
		// Marks the row for the level that is loaded now.
		if( Application.loadedLevel == levelId ) titleLabel.text += " " + Localization.instance.Get( "currentWaypointLabel" );
		
		// Town rows get no monster-level line.
		if( levelId != Constants.TOWN_SCENE )
		{
			int minLevel = Constants.GetEnemyMinLevel( levelId );
			int maxLevel = Constants.GetEnemyMaxLevel( levelId );
			
			// "N0" adds group separators. A range of 5 to 8 gives "(Monster Levels 5-8)", while
			// equal values give the singular form.
			if( minLevel == maxLevel )
			{
				titleLabel.text += "\n(Monster Level " + minLevel.ToString( "N0" ) + ")";
			}
			else
			{
				titleLabel.text += "\n(Monster Levels " + minLevel.ToString( "N0" ) + "-" + maxLevel.ToString( "N0" ) + ")";
			}
		}
		
		// A level that matches none of these checks keeps bg's current colour.
		if( Constants.IsTownMap( levelId ) )
		{
			bg.color = ColorBank.LightBlue;
		}
		else if( Constants.IsJungleMap( levelId ) )
		{
			bg.color = ColorBank.DarkGreen;
		}
		else if( Constants.IsDesertMap( levelId ) )
		{
			bg.color = ColorBank.Gold;
		}
		else if( Constants.IsCaveMap( levelId ) )
		{
			bg.color = ColorBank.DarkPurple;
		}
		if( buttonColor )
		{
			// Pressed and default colours both match bg, so pressing does not change the colour.
			buttonColor.pressed = bg.color;
			buttonColor.defaultColor = bg.color;
		}

		_levelId = levelId;
		// Special locking when you get the newspaper, but haven't returned to town yet.
		if( ( QuestManager.currentQuestObjective == QuestManager.QuestObjective.ENTER_JUNGLE_LVL_02 ||
		      QuestManager.currentQuestObjective == QuestManager.QuestObjective.RETURN_TO_TOWN_02 ) &&
			Application.loadedLevel == Constants.JUNGLE_02 && _levelId != Constants.TOWN_SCENE )
		{
			// During these objectives in JUNGLE_02, every row except town is locked, whatever
			// value was passed in.
			_isLocked = true;
		}
		else
		{
			_isLocked = isLocked;
		}

		lockIcon.enabled = _isLocked;
		_isTownPortalWaypoint = isTownPortalWaypoint;
	}
	
	private void Port()
	{
		// Locked rows and the current level do nothing when pressed.
		if ( !_isLocked && _levelId != Application.loadedLevel )
		{
			// Special allowance of the waypoint back to the real town prior to entering the Swamp (just for quest reasons)
			if( _levelId == Constants.TOWN_SCENE && ( QuestManager.currentQuestObjective == QuestManager.QuestObjective.RETURN_TO_TOWN_01 || QuestManager.currentQuestObjective == QuestManager.QuestObjective.RETURN_TO_TOWN_02 ) )
			{
				// Skips both the storage checks and the ExitLevel menu.
				ConfirmPort();
				return;
			}

			if( Application.loadedLevel == Constants.TOWN_SCENE )
			{
				int currentEquipment = ActorManager.Player.storage.GetEquipmentCount();
				int currentGems = ActorManager.Player.storage.GetGemCount();
				// Storage is checked only when leaving town, and the case where both are full is
				// tested first so that it gets its own message.
				if( currentEquipment >= ActorManager.Player.storage.EquipmentStorageSize && currentGems >= ActorManager.Player.storage.GemStorageSize )
				{
					InterfaceManager.GetInstance().ShowInformativeMenu( Localization.instance.Get( "waypoint_allFull" ), null, string.Empty, 1f );
				}
				else if( currentEquipment >= ActorManager.Player.storage.EquipmentStorageSize )
				{
					InterfaceManager.GetInstance().ShowInformativeMenu( Localization.instance.Get( "waypoint_equipmentFull" ), null, string.Empty, 1f );
				}
				else if( currentGems >= ActorManager.Player.storage.GemStorageSize )
				{
					InterfaceManager.GetInstance().ShowInformativeMenu( Localization.instance.Get( "waypoint_gemsFull" ), null, string.Empty, 1f );
				}
				else InterfaceManager.GetInstance().PushMenu( InterfaceManager.MenuType.ExitLevel, ExitLevelMenuInitialize, null );
			}
			else InterfaceManager.GetInstance().PushMenu( InterfaceManager.MenuType.ExitLevel, ExitLevelMenuInitialize, null );
		}
	}

	public void ConfirmPort()
	{
		// The menu stack is cleared before travel; the flag then selects the spawn point.
		InterfaceManager.GetInstance().ClearMenuStack();
		
		if( !_isTownPortalWaypoint )
		{
			ActorManager.SpawnPoint = Constants.SpawnLocation.WAYPOINT;
		}
		else
		{
			ActorManager.SpawnPoint = Constants.SpawnLocation.PORTAL_LOCATION;
		}
		
		LevelLoader.LoadLevel( _levelId, false, 0.1f );
	}

	/// <summary>
	/// The menu is cast to ExitLevelMenu, and ConfirmPort runs when it confirms.
	/// </summary>
	private void ExitLevelMenuInitialize( BaseMenu menu )
	{
		( (ExitLevelMenu)menu ).Initialize( _levelId, ConfirmPort, null );
	}

	public override UINavigableControl GetDefaultControl ()
	{
		// The first UINavigableControl in the children is looked up and cached when no button was
		// assigned.
		if( button == null ) button = GetComponentInChildren<UINavigableControl>();
		return button;
	}
}
