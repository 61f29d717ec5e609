/*
 * Lists mini-quests in a scrollable table. Open spawns one widget per quest from MiniQuestManager,
 * shifts the camera aside and clears the HUD's mini-quest alerts, then a one-frame-delayed
 * coroutine links the widgets for up/down navigation. Close destroys the widgets and restores the
 * camera. Table layout is redone through coroutines that wait one frame so that newly spawned or
 * destroyed children are settled first.
 */
using UnityEngine;
using System.Collections;

public class MiniQuestMenu : BaseMenu
{
	public UIPanel listPanel;
	public UITable listTable;
	public GameObject bg;
	
	private UIDraggablePanel _draggablePanel;
	
	/// <summary>
	/// Loads the widget prefab through ResourceManager on every access, including once per quest in
	/// PopulateTable.
	/// </summary>
	private Object _widgetResource
	{
		get{ return ResourceManager.GetResource("GUI/Menus/MiniQuests/MiniQuestWidget"); }
	}

	//----------------

	public override void Initialize()
	{
		_draggablePanel = listPanel.GetComponent<UIDraggablePanel>();
		
		SoldaTia.UpdateUIHooks(gameObject);
	}
	
	public override void Open()
	{
		base.Open();

		// While the menu is open, the camera is shifted 10 units against the main camera's right
		// vector; Close clears this offset.
		CameraManager.GetInstance().SetCustomOffset(-Constants.Instance.mainCam.transform.right * 10);
		
		InterfaceManager.GetInstance().HUD.FlashMiniQuestIcon(false);
		InterfaceManager.GetInstance().HUD.HideMiniQuestNewLabel();
		
		PopulateTable();
		
		SoldaTia.UpdateUIHooks( gameObject );
		
		ManagedCoroutine.Create( SetTableNavigation(listTable) );
	}
	
	public override void Close()
	{
		base.Close();
		
		ClearTable();
		
		CameraManager.GetInstance().ClearCustomOffset();
	}

	private void CloseMenu() {
		InterfaceManager.GetInstance().PopMenu();
	}

	private void Info()
	{
		InterfaceManager.GetInstance().cutSceneHUD.Show();
		InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(HideInfo);
		
		InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.Tasks);
	}
	
	/// <summary>
	/// Waits a frame, then chains the table's widgets top to bottom, so each one's up control is
	/// the previous widget and the previous widget's down control is the current one. The last
	/// argument spreads scroll positions evenly from 0 to 1; for 3 cards this gives 0, 0.5 and 1,
	/// and a single card gets 0, which avoids dividing by zero.
	/// </summary>
	private IEnumerator SetTableNavigation( UITable table )
	{
		yield return null;
		
		UINavigableControl prevNavigable = null;
		
		var cards = table.children;
		
		for(int i=0; i < cards.Count; i++)
		{
			UINavigableControl currentNavigable = cards[i].GetComponent<MiniQuestWidget>();
			currentNavigable.Initialize(null, listPanel.GetComponent<UIDraggablePanel>(), false, cards.Count == 1 ? 0 : (float)i / (cards.Count - 1f));
			
			currentNavigable.OnUpControl = prevNavigable;
			
			if(prevNavigable != null)
				prevNavigable.OnDownControl = currentNavigable;
			
			prevNavigable = currentNavigable;
		}
	}
	
	public void ShowClaimButtonOnTopMostWidget(bool tf)
	{
		// Only the first child is affected, and an empty table does nothing.
		if( listTable.children.Count > 0 )
		{
			MiniQuestWidget widget = listTable.children[0].gameObject.GetComponent<MiniQuestWidget>();
			widget.ShowClaimButton(tf);
		}
	}
	
	private void PopulateTable()
	{
		// One repositioning is queued before spawning and one after; both run on the next frame,
		// once all widgets exist.
		ManagedCoroutine.Create( RepositionTable(true) );
		
		MiniQuest[] quests = MiniQuestManager.GetMiniQuestDisplayList();
		
		if(quests != null && quests.Length > 0)
		{
			for(int i = 0; i < quests.Length; i++)
			{
				GameObject newWidget = (GameObject)Object.Instantiate(_widgetResource);
				
				// Widgets are added to the table's children list directly here, and ClearTable
				// relies on that list to find and destroy them.
				listTable.children.Add(newWidget.transform);
				
				newWidget.transform.parent = listTable.transform;
				newWidget.transform.localPosition = Vector3.zero;
				newWidget.transform.localScale = Vector3.one;
				
				MiniQuestWidget widgetScript = newWidget.GetComponent<MiniQuestWidget>();
				widgetScript.Initialize(quests[i]);
				widgetScript.mainPanel.SetClipRangePartner(listPanel);
				// Each widget is hooked to the menu background and clipped along with the list
				// panel.
				widgetScript.mainHook.hookTo = bg.transform;
				SoldaTia.UpdateUIHooks( widgetScript.gameObject );
			}
		}

		ManagedCoroutine.Create( RepositionTable(true) );
	}
	
	private IEnumerator RepositionTable(bool resetPanelPos)
	{
		yield return null;
		
		listTable.Reposition();
		
		if(resetPanelPos && _draggablePanel != null)
		{
			_draggablePanel.ResetPosition();
		}
		
		listTable.repositionNow = true;
	}
	
	private void ClearTable()
	{
		if(listTable.children.Count > 0)
		{
			for(int i = 0; i < listTable.children.Count; i++)
			{
				// Destroyed or missing entries are skipped before the list is emptied.
				if(listTable.children[i] != null && listTable.children[i].gameObject != null)
				{
					Destroy(listTable.children[i].gameObject);
				}
			}
			
			listTable.children.Clear();
			
			// Repositioning after a clear leaves the scroll position where it was.
			ManagedCoroutine.Create( RepositionTable(false) );
		}	
	}
}
