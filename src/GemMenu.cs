/*
 * Runs the gem socketing menu, with two scrolling tables: sockets on the player's equipped items
 * and gems in the player's gem storage. Both are filtered by the socket type chosen with three tab
 * buttons (stat, offense, defense). Changing the filter clears and rebuilds both tables, then sets
 * up controller up/down links a frame later with coroutines. InventoryGemWidget rows report a
 * dragged or controller-picked gem through SetSelectedGemWidget, and OnEquipmentDrop sockets that
 * gem into the equipped socket it lands on and updates storage and the stat labels. Close destroys
 * every row, so each Open rebuilds them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Pylon/UI/Menus/Gems/GemMenu")]
public partial class GemMenu : BaseMenu {
	#region Inspector Variables
	public UIPanel equippedPanel;
	public UIPanel inventoryPanel;
	
	public UITable equippedTable;
	public UITable inventoryTable;
	
	public Transform equipmentSide;
	public Transform inventorySide;
	
	public UISprite statGemIcon;
	public UISprite offenseGemIcon;
	public UISprite defenseGemIcon;
	
	public UISprite statGemBG;
	public UISprite offenseGemBG;
	public UISprite defenseGemBG;
	
	public UIButtonMessenger offenseGemButton;
	public UIButtonMessenger defenseGemButton;
	public UIButtonMessenger statGemButton;
	
	public GameObject statGemNewItem;
	public GameObject offenseGemNewItem;
	public GameObject defenseGemNewItem;
	
	public UILabel strLabel;
	public UILabel dexLabel;
	public UILabel intLabel;
	public UILabel vitLabel;
	
	public UILabel inventoryCountLabel;
	
	#endregion
	
	#region Instance Variables
	private InventoryGemWidget _selectedGemWidget;
	
	private UIDraggablePanel _inventoryDraggablePanel;
	private UIDraggablePanel _equipmentDraggablePanel;
	
	/// <summary>
	/// None only before the first Open; after that it keeps the last tab chosen, across closes.
	/// </summary>
	private LootManager.SocketType _currentFilter;
	
	/// <summary>
	/// Message shown by CloseMenu while closing is disabled; set by DisableCloseButton(string),
	/// cleared by EnableCloseButton.
	/// </summary>
	private string _preventCloseMessage;
	
	/// <summary>
	/// True after a gem was picked with the controller; the first cancel only clears it, and a
	/// later one closes the menu.
	/// </summary>
	private bool _equippingGem;
	#endregion
	
	private Object _equippedGemResource {
		get {
			return ResourceManager.GetResource("GUI/Menus/GemMenu/EquippedGems");
		}
	}
	private Object _inventoryGemResource {
		get {
			return ResourceManager.GetResource("GUI/Menus/GemMenu/InventoryGem");
		}
	}
	
	public override void Initialize () {
		base.canCloseMenu = true;
		_currentFilter = LootManager.SocketType.None;
		
		statGemIcon.spriteName = LootManager.statGems.GetIconName(3);
		offenseGemIcon.spriteName = LootManager.offensiveGems.GetIconName(3);
		defenseGemIcon.spriteName = LootManager.defensiveGems.GetIconName(3);
		
		_inventoryDraggablePanel = inventoryPanel.GetComponent<UIDraggablePanel>();
		_equipmentDraggablePanel = equippedPanel.GetComponent<UIDraggablePanel>();
		
		UpdateHooks();
    }
	
	public override void Open () {
		UpdateHooks();
		
		base.Open();
		
		UpdateInventoryCount();
		
		// Left and right wrap around the three tabs: stat, offense, defense, back to stat.
		statGemButton.OnLeftControl = defenseGemButton;
		statGemButton.OnRightControl = offenseGemButton;
		
		offenseGemButton.OnLeftControl = statGemButton;
		offenseGemButton.OnRightControl = defenseGemButton;
		
		defenseGemButton.OnLeftControl = offenseGemButton;
		defenseGemButton.OnRightControl = statGemButton;
		
		strLabel.text = Localization.instance.Get("statName_STRENGTH") + ": " + ActorManager.Player.Stats.Strength.ToString("N0");
		dexLabel.text = Localization.instance.Get("statName_DEXTERITY") + ": " + ActorManager.Player.Stats.Dexterity.ToString("N0");
		intLabel.text = Localization.instance.Get("statName_INTELLIGENCE") + ": " + ActorManager.Player.Stats.Intelligence.ToString("N0");
		vitLabel.text = Localization.instance.Get("statName_VITALITY") + ": " + ActorManager.Player.Stats.Vitality.ToString("N0");
		
		// Counts unseen gems per socket type for the "new" badges on each tab. Example: two new
		// offensive gems show "2" on the offense tab and hide the other badges if they have none.
		int newStatGems = 0;
		int newOffenseGems = 0;
		int newDefenseGems = 0;
		
		InvGem[] gems = ActorManager.Player.storage.GetGemStorage();
		if(gems != null && gems.Length > 0)
		{
			for(int i = 0; i < gems.Length; i++)
			{
				if(gems[i].isNew)
				{
					switch(gems[i].socketType)
					{
						case LootManager.SocketType.Stat:
							newStatGems++;
						break;
						case LootManager.SocketType.Offensive:
							newOffenseGems++;
						break;
						case LootManager.SocketType.Defensive:
							newDefenseGems++;
						break;
					}
				}
			}
		}
		
		if(newStatGems > 0)
		{
			statGemNewItem.SetActive(true);
			statGemNewItem.GetComponentInChildren<UILabel>().text = newStatGems.ToString("N0");
		}
		else
		{
			statGemNewItem.SetActive(false);
		}
		
		if(newOffenseGems > 0)
		{
			offenseGemNewItem.SetActive(true);
			offenseGemNewItem.GetComponentInChildren<UILabel>().text = newOffenseGems.ToString("N0");
		}
		else
		{
			offenseGemNewItem.SetActive(false);
		}
		
		if(newDefenseGems > 0)
		{
			defenseGemNewItem.SetActive(true);
			defenseGemNewItem.GetComponentInChildren<UILabel>().text = newDefenseGems.ToString("N0");
		}
		else
		{
			defenseGemNewItem.SetActive(false);
		}
		
		
		// On the first Open FilterByStat sets the filter and builds the tables. Afterwards
		// OnFilterChanged is called directly, because a Filter method with an unchanged filter
		// only resets navigation and would leave the tables empty after Close.
		if(_currentFilter == LootManager.SocketType.None)
		{
			FilterByStat();
		}
		else
		{
			OnFilterChanged();
		}
    }
	
	public override void Close () {
		base.Close();
		
		// Clears any gem icon still held as the cursor from an unfinished drag.
		UICursor.Clear();
		
		ClearInventoryTable();
		ClearEquippedTable();
		
		_equippingGem = false;
	}
	
	#region Outside Calls
	/// <summary>
	/// Pops the menu when closing is allowed; otherwise it explains why through an informative
	/// menu.
	/// </summary>
	public void CloseMenu()
	{
		if(canCloseMenu)
		{
			InterfaceManager.GetInstance().PopMenu();
		}
		else
		{
			InterfaceManager.GetInstance().ShowInformativeMenu(_preventCloseMessage, null);
		}
	}
	
	public override void EnableCloseButton ()
	{
		base.EnableCloseButton ();
		
		_preventCloseMessage = null;
	}
	
	public void DisableCloseButton(string messageToPlayer)
	{
		DisableCloseButton();
		
		_preventCloseMessage = messageToPlayer;
	}
	#endregion
	
	
	#region General Functionality (Filter/Refresh)
	
	
	/// <summary>
	/// Repositions the inventory table first, then the equipment table.
	/// </summary>
	private void RepositionTables()
	{
		RepositionInventoryTable();
		
		RepositionEquipmentTable();
	}
	
	private void RepositionInventoryTable()
	{
		// NOTE: Reposition calls don't go through immediately after setting a value in the TablePosition (SetDragAmount) if the delta is 0, so we'll just arbitrarily set this bool to true
		
		// and sometimes, the reposition call still doesn't go through after this, so we had to force a value when setting scroll view positions results in no change. We're forcing 0,1 - the position we're automatically tweening to
		// on reset
		inventoryTable.Reposition();
		_inventoryDraggablePanel.SetDragAmount(_inventoryDraggablePanel.relativePositionOnReset.x, _inventoryDraggablePanel.relativePositionOnReset.y, false);
		inventoryTable.repositionNow = true;
	}
	
	private void RepositionEquipmentTable()
	{
		equippedTable.Reposition();
		_equipmentDraggablePanel.SetDragAmount(_inventoryDraggablePanel.relativePositionOnReset.x, _inventoryDraggablePanel.relativePositionOnReset.y, false);
		equippedTable.repositionNow = true;
	}
	
	/// <summary>
	/// Fills only tables that are still empty, with a reposition before and after.
	/// </summary>
	private void PopulateTables()
	{
		RepositionTables();
		
		if(equippedTable.children.Count < 1)
		{
			PopulateEquippedTable();
		}
		
		if(inventoryTable.children.Count < 1)
		{
			PopulateInventoryTable();
		}
		
		RepositionTables();
	}

	private void PopulateEquippedTable()
	{
		InvEquipmentItem.Socket[] currentSockets;
		// Ring and neck slots are skipped; every other equipped item adds one row for each socket
		// GetSockets returns for the current filter.
		foreach(KeyValuePair<LootManager.ItemSlot, InvEquipmentItem> pair in ActorManager.Player.equipment.equippedDictionary)
		{
			if(pair.Key != LootManager.ItemSlot.Ring && pair.Key != LootManager.ItemSlot.Neck)
			{
				currentSockets = pair.Value.GetSockets(_currentFilter);
				if(currentSockets != null && currentSockets.Length > 0)
				{
					for(int i = 0; i < currentSockets.Length; i++)
					{
						GameObject newEquippedGem = (GameObject)Instantiate(_equippedGemResource);
						// The row goes into the table's children list by hand as well as being
						// parented, since the navigation coroutines and the row count checks read
						// that list.
						equippedTable.children.Add(newEquippedGem.transform);
						
						newEquippedGem.transform.parent = equippedTable.transform;
						newEquippedGem.transform.localPosition = Vector3.zero;
						newEquippedGem.transform.localScale = Vector3.one;
						
						EquippedGemWidget equipGemWidget = newEquippedGem.GetComponent<EquippedGemWidget>();
						equipGemWidget.Initialize(pair.Value, currentSockets[i]);
						
						// Each panel inside the row is paired with equippedPanel through
						// SetClipRangePartner, and the row's hook is tied to that panel and ticked
						// once.
						UIPanel[] panelsInWidget = equipGemWidget.GetComponentsInChildren<UIPanel>();
						for(int j = 0; j < panelsInWidget.Length; j++)
						{
							panelsInWidget[j].SetClipRangePartner(equippedPanel);
						}
						equipGemWidget.mainHook.hookTo = equippedPanel.transform;
						equipGemWidget.mainHook.Tick();
						
						// update all uihooks throughout the prefab
						SoldaTia.UpdateUIHooks(newEquippedGem);
					}
				}
			}
		}
	}
	
	private void ClearEquippedTable()
	{
		equippedTable.DestroyAllChildren();
	}
	
	private void PopulateInventoryTable()
	{
		InvGem[] gems = ActorManager.Player.storage.GetGemStorage();
		if(gems != null && gems.Length > 0)
		{
			for(int i = 0; i < gems.Length; i++)
			{
				// Prismatic gems pass under every filter; any other gem shows only under its own
				// socket type.
				if(gems[i].socketType != _currentFilter && !gems[i].isPrismatic)
				{
					continue;
				}
				
				GameObject newInventoryGemGO = (GameObject)Instantiate(_inventoryGemResource);
				inventoryTable.children.Add(newInventoryGemGO.transform);
				
				newInventoryGemGO.transform.parent = inventoryTable.transform;
				newInventoryGemGO.transform.localScale = Vector3.one;
				newInventoryGemGO.transform.localPosition = Vector3.zero;
				
				InventoryGemWidget newInventoryGemWidget = newInventoryGemGO.GetComponent<InventoryGemWidget>();
				newInventoryGemWidget.Initialize(gems[i]);
				newInventoryGemWidget.mainPanel.SetClipRangePartner(inventoryPanel);
				newInventoryGemWidget.mainHook.hookTo = inventoryPanel.transform;
				newInventoryGemWidget.mainHook.Tick();
				
				// update all uihooks throughout the prefab
				SoldaTia.UpdateUIHooks(newInventoryGemGO);
				
			}
		}
		
		
		
	}
	
	private void ClearInventoryTable()
	{
		inventoryTable.DestroyAllChildren();
	}
	
	
	/// <summary>
	/// Turns off scrolling of both lists while a gem is being dragged; the widget turns it back on
	/// when the drag is released.
	/// </summary>
	public void FreezeScrollList(bool freeze)
	{
		_inventoryDraggablePanel.enabled = !freeze;
		_equipmentDraggablePanel.enabled = !freeze;
	}
	
	private void UpdateInventoryCount()
	{
		int gemCount = ActorManager.Player.storage.GetGemCount();
		int gemStorageSize = ActorManager.Player.storage.GemStorageSize;
		Color colorToUse = Color.green;
		// Colors the count by fill level. Example with 40 slots: 19 gems green, 20 to 39 yellow
		// (half is 20.0), 40 or more red.
		if(gemCount >= gemStorageSize)
		{
			colorToUse = Color.red;
		}
		else if (gemCount >= (gemStorageSize*0.5f))
		{
			colorToUse = Color.yellow;
		}
		
		inventoryCountLabel.text = Localization.instance.Get("inventoryLabel2") + ": [" + NGUITools.EncodeColor(colorToUse) + "]" + gemCount.ToString("N0") + 
			"/" + gemStorageSize.ToString("N0");
	}
	#endregion

	#region Equipment Calls
	public void OnEquipmentDrop(EquippedGemWidget itemClicked)
	{
		// Needs both a selected inventory gem and a target socket; otherwise the drop does
		// nothing.
		if(_selectedGemWidget != null && itemClicked != null)
		{
			InvGem gemToAdd = _selectedGemWidget.GetAttachedGem();
			InvGem storedGem = ActorManager.Player.equipment.SocketGem(gemToAdd, itemClicked.GetAttachedItem(), itemClicked.GetAttachedSocket());
			// The equip sound plays whether or not SocketGem changed anything.
			AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/alll_action_sfx_gemEquip"));
			
			// If SocketGem returns the same gem, the drop counts as refused and nothing else
			// changes. A different non-null result is the gem taken out of the socket: it goes
			// back to storage and reuses the dragged row. A null result means the socket was
			// empty, so the dragged row is destroyed.
			if(storedGem != gemToAdd)
			{
				if(storedGem != null)
				{
					ActorManager.Player.storage.AddGem(storedGem, false);
					_selectedGemWidget.Initialize(storedGem);
				}
				else
				{
					DestroyInventoryGemWidget(_selectedGemWidget);
				}
				
				// The socketed gem leaves storage and the socket row is rebuilt to show it.
				ActorManager.Player.storage.RemoveGem(gemToAdd);
				itemClicked.Initialize(itemClicked.GetAttachedItem(), itemClicked.GetAttachedSocket());
				
				// Update these stats after equipping new gem
				strLabel.text = Localization.instance.Get("statName_STRENGTH") + ": " + ActorManager.Player.Stats.Strength.ToString("N0");
				dexLabel.text = Localization.instance.Get("statName_DEXTERITY") + ": " + ActorManager.Player.Stats.Dexterity.ToString("N0");
				intLabel.text = Localization.instance.Get("statName_INTELLIGENCE") + ": " + ActorManager.Player.Stats.Intelligence.ToString("N0");
				vitLabel.text = Localization.instance.Get("statName_VITALITY") + ": " + ActorManager.Player.Stats.Vitality.ToString("N0");
			}
		}
	}
	#endregion
	
	#region Inventory Calls
	/// <summary>
	/// Drag selections pass false and leave _equippingGem alone; controller selections set it to
	/// whether a widget was given and reposition the equipment table before focus moves there.
	/// </summary>
	public void SetSelectedGemWidget(InventoryGemWidget gemWidget, bool controllerSelected)
	{
		_selectedGemWidget = gemWidget;
		if(controllerSelected)
		{
			RepositionEquipmentTable();
			if(_selectedGemWidget)
			{
				_equippingGem = true;
			}
			else
			{
				_equippingGem = false;
			}
		}
	}
	
	public InventoryGemWidget GetSelectedGemWidget()
	{
		return _selectedGemWidget;
	}
	
	/// <summary>
	/// Removed from the children list before Destroy so navigation and repositioning no longer see
	/// the row; also clears the current selection.
	/// </summary>
	public void DestroyInventoryGemWidget(InventoryGemWidget toDestroy)
	{
		inventoryTable.children.Remove(toDestroy.transform);
		Destroy(toDestroy.gameObject);
		_selectedGemWidget = null;
		
		inventoryTable.repositionNow = true;
	}
	
	public LootManager.SocketType GetCurrentFilter()
	{
		return _currentFilter;
	}
	
	/// <summary>
	/// Picking the tab that is already active does not rebuild anything; it only rebuilds
	/// navigation for the inventory rows.
	/// </summary>
	private void FilterByStat()
	{
		if(_currentFilter != LootManager.SocketType.Stat)
		{
			_currentFilter = LootManager.SocketType.Stat;
			statGemBG.color = ColorBank.DarkGreen;
			offenseGemBG.color = ColorBank.DarkDarkGray;
			defenseGemBG.color = ColorBank.DarkDarkGray;
			
			OnFilterChanged();
		}
		else
		{
			ManagedCoroutine.Create(SetTableNavigation(inventoryTable));
		}
	}
	
	private void FilterByOffense()
	{
		if(_currentFilter != LootManager.SocketType.Offensive)
		{
			_currentFilter = LootManager.SocketType.Offensive;
			statGemBG.color = ColorBank.DarkDarkGray;
			offenseGemBG.color = ColorBank.DarkGreen;
			defenseGemBG.color = ColorBank.DarkDarkGray;
			
			OnFilterChanged();
		}
		else
		{
			ManagedCoroutine.Create(SetTableNavigation(inventoryTable));
		}
	}
	
	private void FilterByDefense()
	{
		if(_currentFilter != LootManager.SocketType.Defensive)
		{
			_currentFilter = LootManager.SocketType.Defensive;
			statGemBG.color = ColorBank.DarkDarkGray;
			offenseGemBG.color = ColorBank.DarkDarkGray;
			defenseGemBG.color = ColorBank.DarkGreen;
			OnFilterChanged();
		}
		else
		{
			ManagedCoroutine.Create(SetTableNavigation(inventoryTable));
		}
	}
	
	/// <summary>
	/// Tab button of the current filter; GetDefaultControl returns it so focus goes back to the
	/// active tab.
	/// </summary>
	private UINavigableControl lastControlSelected;
	
	/// <summary>
	/// Switching to a type clears its "new" badge, since its gems are now being shown.
	/// </summary>
	private void OnFilterChanged()
	{
		switch(_currentFilter)
		{
			case LootManager.SocketType.Stat:
				statGemNewItem.SetActive(false);
				break;
			case LootManager.SocketType.Offensive:
				offenseGemNewItem.SetActive(false);
				break;
			case LootManager.SocketType.Defensive:
				defenseGemNewItem.SetActive(false);
				break;
		}
		
		// Both tables are emptied and filled again for the new filter, with a reposition before
		// and after.
		ClearInventoryTable();
		ClearEquippedTable();
		
		RepositionTables();
		
		PopulateEquippedTable();
		PopulateInventoryTable();
		
		RepositionTables();
		
		// The navigation coroutines yield one frame, so they link the rows only after this rebuild
		// has finished.
		ManagedCoroutine.Create(SetEquippedTableNavigation(equippedTable));
		switch(_currentFilter)
		{
			case LootManager.SocketType.Stat:
			ManagedCoroutine.Create(SetTableNavigation(inventoryTable));
			lastControlSelected = statGemButton;
				break;
			case LootManager.SocketType.Offensive:
			ManagedCoroutine.Create(SetTableNavigation(inventoryTable));
			lastControlSelected = offenseGemButton;
				break;
			case LootManager.SocketType.Defensive:
			ManagedCoroutine.Create(SetTableNavigation(inventoryTable));
			lastControlSelected = defenseGemButton;
				break;
		}
	}
	
	/// <summary>
	/// Runs a frame late; when an InputManager exists it links the table's rows top to bottom and
	/// focuses the first, or clears focus if the table is empty.
	/// </summary>
	public IEnumerator SetTableNavigation(UITable table)
	{
		yield return null;
		if(InputManager.hasInstance)
		{
			if(table.children.Count > 0)
			{
				// Back input on the list closes the whole menu.
				InputManager.Instance.menuCloseAction = () => {
					InterfaceManager.GetInstance().PopMenu();
				};
				UINavigableControl prevNavigable = null;
				UINavigableControl currentNavigable = null;
				
				List<Transform> cards = table.children;
				for(int i = 0; i < cards.Count; i++)
				{
					currentNavigable = cards[i].GetComponent<InventoryGemWidget>();
					// Each row gets its fraction down the list. Example: with 5 rows the third (i
					// = 2) gets 2/4 = 0.5; a single row gets 0, which avoids dividing by zero.
					currentNavigable.Initialize(null, inventoryPanel.GetComponent<UIDraggablePanel>(), false, cards.Count == 1 ? 0f : ((float)i) / ((float)(cards.Count-1)));
					
					// Rows are linked up and down in table order; the first has no up link, the
					// last no down link, and nothing wraps around.
					currentNavigable.OnUpControl = prevNavigable;
					if(prevNavigable != null)
					{
						prevNavigable.OnDownControl = currentNavigable;
					}
					prevNavigable = currentNavigable;
				}
				
				InputManager.Instance.SetCurrentButton(cards[0].GetComponent<InventoryGemWidget>());
			}
			else
			{
				InputManager.Instance.SetCurrentButton(null);
			}
		}
	}
	
	/// <summary>
	/// Same linking as SetTableNavigation for the equipped socket rows, but it leaves focus and the
	/// back action unchanged and does not check for an InputManager.
	/// </summary>
	private IEnumerator SetEquippedTableNavigation(UITable table)
	{
		yield return null;

		if(table.children.Count > 0)
		{
			UINavigableControl prevNavigable = null;
			UINavigableControl currentNavigable = null;
			
			List<Transform> cards = table.children;
			for(int i = 0; i < cards.Count; i++)
			{
				currentNavigable = cards[i].GetComponent<EquippedGemWidget>();
				currentNavigable.Initialize(null, equippedPanel.GetComponent<UIDraggablePanel>(), false, cards.Count == 1 ? 0f : ((float)i) / ((float)(cards.Count-1)));
				
				currentNavigable.OnUpControl = prevNavigable;
				if(prevNavigable != null)
				{
					prevNavigable.OnDownControl = currentNavigable;
				}
				prevNavigable = currentNavigable;
			}
		}
	}
	
	/// <summary>
	/// Rebuilds inventory navigation for any set filter; while the filter is still None it does
	/// nothing.
	/// </summary>
	public void ResetTableNavigation()
	{
		switch(_currentFilter)
		{
			case LootManager.SocketType.Stat:
				ManagedCoroutine.Create(SetTableNavigation(inventoryTable));
				break;
			case LootManager.SocketType.Offensive:
				ManagedCoroutine.Create(SetTableNavigation(inventoryTable));
				break;
			case LootManager.SocketType.Defensive:
				ManagedCoroutine.Create(SetTableNavigation(inventoryTable));
				break;
		}
	}
	#endregion
	
	/// <summary>
	/// Called from Initialize and again at the start of each Open, before base.Open.
	/// </summary>
	public void UpdateHooks() {
		SoldaTia.UpdateUIHooks(gameObject);

		SoldaTia.UpdateScaleBetweenTransforms(gameObject);
	}
	
	#region Controller Input Function Calls
	public GameObject InfoButton;
	/// <summary>
	/// Shows the cutscene HUD with the gem menu tutorial overlay; HideInfo is passed to
	/// WaitForInput to run on the player's next input.
	/// </summary>
	private void Info()
	{
		InterfaceManager.GetInstance ().cutSceneHUD.Show ();
		InterfaceManager.GetInstance ().cutSceneHUD.WaitForInput (HideInfo, 1f);
		InterfaceManager.GetInstance ().DisplayOverlayScreen (InterfaceManager.TutorialOverlay.GemMenu);
	}
	
	private void OnCancel()
	{
		// Ignored while a generic menu, such as a confirmation prompt, is open over this one.
		if(!InterfaceManager.genericMenuIsOpen)
		{
			if(_equippingGem)
			{
				_equippingGem = false;
			}
			else
			{
				InterfaceManager.GetInstance().PopMenu();
			}
		}
	}
	
	/// <summary>
	/// Falls back to the stat tab until a filter change has recorded a tab.
	/// </summary>
	public UINavigableControl GetDefaultControl()
	{
		if(lastControlSelected == null)
		{
			return statGemButton;
		}
		else
		{
			return lastControlSelected;	
		}
	}
	#endregion
}
