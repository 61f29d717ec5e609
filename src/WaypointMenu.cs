/*
 * Lists the level waypoints as widgets in a scrolling table and keeps that list in step with other
 * menus. Open fills the table, links controller navigation one frame later, subscribes to
 * InterfaceManager's menu events and shifts the camera, and Close undoes each of these. While it
 * is open, other menus pushed on top are counted, so the menu moves off-screen when the first one
 * opens and comes back when the last one closes. The confirmation menu is found or created only
 * when it is first needed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaypointMenu : BaseMenu
{
	/// <summary>
	/// Number of other menus open above this one; Close resets it to zero.
	/// </summary>
	private int _otherMenuCount = 0;

	public UIPanel mainPanel;
	public UIHook mainHook;
	public UITable waypointTable;
	public Transform bgTransform;
	private UIDraggablePanel _draggablePanel;
	private GameObject _prevSelection;
	private WaypointConfirmationMenu _waypointConfirmationMenu;

	public override bool pauseGameWhenOpen { get { return false; } }
	public override HeadsUpDisplay.HudPiece[] hudPiecesToShowWhileOpen
	{
		get
		{
			// In town only currency is shown; elsewhere treasure chests are shown as well.
			if ( Constants.IsTownMap() ) return new HeadsUpDisplay.HudPiece[] { HeadsUpDisplay.HudPiece.Currency };
			return new HeadsUpDisplay.HudPiece[] { HeadsUpDisplay.HudPiece.TreasureChests, HeadsUpDisplay.HudPiece.Currency };
		}
	}

	private Object _widgetResource
	{
		get
		{
			// Fetched from ResourceManager on every access rather than cached.
			return ResourceManager.GetResource( "GUI/Menus/WaypointMenu/WaypointWidget" );
		}
	}

	public WaypointConfirmationMenu waypointConfirmationMenu
	{
		get
		{
			// Reuses any instance already in the scene and otherwise instantiates one at the dead
			// zone. Reparenting and Initialize happen only when the cached field is empty.
			if( !_waypointConfirmationMenu )
			{
				// Search for a currently cached menu.
				_waypointConfirmationMenu = (WaypointConfirmationMenu) FindObjectOfType( typeof( WaypointConfirmationMenu ) );
				
				// If none were found, create a new one.
				if( !_waypointConfirmationMenu )
				{
					_waypointConfirmationMenu = ( (GameObject) Instantiate( ResourceManager.GetResource( "GUI/Menus/WaypointMenu/WaypointConfirmationMenu" ), Constants.Instance.deadZone.position, Quaternion.identity ) ).GetComponent<WaypointConfirmationMenu>();
				}
				
				// Initialize the new or cached menu.
				_waypointConfirmationMenu.transform.parent = InterfaceManager.GetInstance().transform;
				_waypointConfirmationMenu.transform.localScale = Vector3.one;
				_waypointConfirmationMenu.Initialize();
			}
			
			return _waypointConfirmationMenu;
		}
	}

	public override void Initialize()
	{
		canCloseMenu = true;
		_draggablePanel = mainPanel.GetComponentInChildren<UIDraggablePanel>();
		SoldaTia.UpdateUIHooks( gameObject );

		// The "Unlock All" child under "Position" is destroyed whenever it exists.
		Transform unlockTransform = transform.FindChild( "Position" ).FindChild( "Unlock All" );
		if( unlockTransform ) Object.Destroy( unlockTransform.gameObject );
	}

	public override void Open()
	{
		base.Open();
		PopulateTable();
		ManagedCoroutine.Create( SetTableNavigation( waypointTable ) );
		SoldaTia.UpdateUIHooks( gameObject );
		// Close removes these same handlers, so Open and Close must be paired or the handlers
		// would be added twice.
		InterfaceManager.GetInstance().preMenuOpenedEvent += OnOtherMenuOpened;
		InterfaceManager.GetInstance().postMenuClosedEvent += OnOtherMenuClosed;
		FocusCamera();
	}

	public override void Close()
	{
		// Reading this property can create the confirmation menu if none exists yet.
		if( waypointConfirmationMenu.isOpen ) waypointConfirmationMenu.Close();
		
		base.Close();
		ClearTable();
		_otherMenuCount = 0;
		InterfaceManager.GetInstance().preMenuOpenedEvent -= OnOtherMenuOpened;
		InterfaceManager.GetInstance().postMenuClosedEvent -= OnOtherMenuClosed;
		CameraManager.GetInstance().ClearCustomOffset();
	}

	private IEnumerator SetTableNavigation( UITable table )
	{
		// Waits one frame before reading the table's children.
		yield return null;
		UINavigableControl prevNavigable = null;
		
		List<Transform> cards = table.children;
		// When an InputManager exists, focus starts on the first card.
		if( InputManager.hasInstance && cards.Count > 0 ) InputManager.Instance.SetCurrentButton( cards[0].GetComponent<WaypointWidget>().GetDefaultControl() );

		for( int i = 0; i < cards.Count; i++ )
		{
			UINavigableControl currentNavigable = cards[i].GetComponent<WaypointWidget>().GetDefaultControl();
			// Scroll fraction is i/(count-1): five cards get 0, 0.25, 0.5, 0.75 and 1. A single
			// card gets 0, which avoids dividing by zero.
			currentNavigable.Initialize( null, mainPanel.GetComponent<UIDraggablePanel>(), false, cards.Count == 1 ? 0f : (float)i / ((float)cards.Count-1) );

			currentNavigable.OnUpControl = prevNavigable;
			// Cards are chained top to bottom; the first has no up link and the last gets no down
			// link.
			if( prevNavigable != null ) prevNavigable.OnDownControl = currentNavigable;
			prevNavigable = currentNavigable;
		}
	}

	public void Hide()
	{
		// Moves the menu off-screen to the dead zone; Show brings it back to local zero.
		transform.position = Constants.Instance.deadZone.position;
	}

	public void Show()
	{
		transform.localPosition = Vector3.zero;
	}

	private void PopulateTable()
	{
		ClearTable();
		
		int highestLevelFound;
		int[] waypointArray = null;
		// Any other difficulty leaves the array null, and the table stays empty.
		switch( Constants.gameDifficulty )
		{
			case Constants.Difficulty.NORMAL:
				waypointArray = ActorManager.Player.GetNormalWaypointsFound();
				break;
			case Constants.Difficulty.HARD:
				waypointArray = ActorManager.Player.GetHardWaypointsFound();
				break;
			case Constants.Difficulty.VERY_HARD:
				waypointArray = ActorManager.Player.GetVeryHardWaypointsFound();
				break;
		}
		
		if( waypointArray != null && waypointArray.Length > 0 )
		{
			// Get the highest level waypoint found
			highestLevelFound = Constants.TOWN_SCENE;
			for( int i = 0; i < waypointArray.Length; i++ )
			{
				if( waypointArray[i] > highestLevelFound ) highestLevelFound = waypointArray[i];
			}
			
			// Cycle through waypoints list
			for( int i = Constants.TOWN_SCENE; i < Constants.ARCTIC_01; i++ )
			{
				// Build/populate the waypoint widgets
				GameObject newWidget = (GameObject) Instantiate( _widgetResource );
				// Added directly to children so that SetTableNavigation and ClearTable see the
				// widget.
				waypointTable.children.Add( newWidget.transform );
				newWidget.transform.parent = waypointTable.transform;
				newWidget.transform.localPosition = Vector3.zero;
				newWidget.transform.localScale = Vector3.one;
				WaypointWidget newWidgetItem = newWidget.GetComponent<WaypointWidget>();
				// One widget is built for each scene index from TOWN_SCENE up to ARCTIC_01,
				// excluding ARCTIC_01. Only indices above the highest one found are locked, so an
				// unfound level below that index is still shown unlocked.
				newWidgetItem.Initialize( i, Constants.GetLevelName( i ), i > highestLevelFound, false );
				newWidgetItem.mainPanel.SetClipRangePartner( mainPanel );
				newWidgetItem.mainHook.hookTo = bgTransform;
				newWidgetItem.mainHook.Tick();
				SoldaTia.UpdateUIHooks( newWidget );
				newWidgetItem.mainPanel.widgetsAreStatic = true;
			}
		}

		// Repositioning runs as a coroutine one frame after the table is filled.
		ManagedCoroutine.Create( RepositionTable() );
	}

	private IEnumerator RepositionTable()
	{
		yield return null;
		waypointTable.Reposition();
		if( _draggablePanel != null ) _draggablePanel.ResetPosition();
		waypointTable.Reposition();
		waypointTable.repositionNow = true;
	}

	private void ClearTable()
	{
		// DestroyAllChildren is called only when the table has children.
		if ( waypointTable.children.Count > 0 ) waypointTable.DestroyAllChildren();
	}

	private void UnlockAll()
	{
		// Add all levels to the waypoint list
		for( int i = Constants.TOWN_SCENE; i < Constants.ARENA; i++ )
		{
			// Adds every index from TOWN_SCENE up to ARENA, excluding ARENA, then rebuilds the
			// table if the menu is open.
			ActorManager.Player.AddLevelWaypoint( i );
		}
		
		if( isOpen ) PopulateTable();
	}

	private void OnOtherMenuOpened( InterfaceManager.MenuType menu )
	{
		if( isOpen && menu != InterfaceManager.MenuType.Waypoint )
		{
			_otherMenuCount++;
			// Only the first stacked menu hides this one. Two opens followed by one close leave
			// the count at 1, so the menu stays hidden.
			if( _otherMenuCount == 1 )
			{
				Hide();
				CameraManager.GetInstance().ClearCustomOffset();
			}
		}
	}

	private void OnOtherMenuClosed( InterfaceManager.MenuType menu )
	{
		if( isOpen && menu != InterfaceManager.MenuType.Waypoint )
		{
			_otherMenuCount--;
			// The menu comes back only when the count returns to zero.
			if( _otherMenuCount == 0 )
			{
				Show();
				FocusCamera();
			}
		}
	}

	private void FocusCamera()
	{
		// Moves the camera 10 units toward the main camera's right.
		CameraManager.GetInstance().SetCustomOffset( Constants.Instance.mainCam.transform.right * 10f );
	}

	private void CloseMenu()
	{
		if( canCloseMenu ) InterfaceManager.GetInstance().ClearMenuStack();
	}

	private void Info()
	{
		InterfaceManager.GetInstance().cutSceneHUD.Show();
		// Shows the cutscene HUD waiting for input, with HideInfo as its callback, and then shows
		// the waypoint tutorial overlay.
		InterfaceManager.GetInstance().cutSceneHUD.WaitForInput( HideInfo, 1f, false );
		InterfaceManager.GetInstance().DisplayOverlayScreen( InterfaceManager.TutorialOverlay.WaypointMenu );
	}
}
