using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's equipment: one icon per slot beside the paper doll, the item equipped in the
/// selected slot, and a scroll list of the stored items that fit that slot, headed by an item on
/// offer for royal coins. Items are equipped by tapping or dragging them onto the doll or a slot.
/// </summary>
public class EquipmentMenu : BaseMenu {
	#region Inspector Variables
	public UIDraggablePanel inventoryScrollList;
	
	public Transform InventorySide;
	public Transform PaperDollSide;
	public Transform LeftAnchor;
	
	public PaperDoll paperDoll;
	#endregion
	
	#region Instance Variables
	private EquipmentIconReceiver[] _slotIcons;
	private CurrentlyEquippedWidget _equippedWidget;
	private UITable _inventoryTable;
	private UIPanel _inventoryPanel;
	
	private LootManager.ItemSlot _currentSlot;
	private InventoryEquipmentWidget _selectedWidget;
	
	/// <summary>
	/// The item offered for royal coins, one per slot, kept until bought.
	/// </summary>
	private Dictionary<LootManager.ItemSlot, InvEquipmentItem> _inAppItems;
	
	private string _preventCloseMessage;
	#endregion
	
	private Object _inventoryEquipmentResource {
		get {
			return ResourceManager.GetResource("GUI/Menus/EquipmentMenu/InventoryEquipment");
		}
	}
	private Object _inAppEquipmentResource {
		get {
			return ResourceManager.GetResource("GUI/Menus/EquipmentMenu/InventoryEquipment_InApp");
		}
	}
	
	public override void Initialize () {
		base.Initialize();
		
		_slotIcons = GetComponentsInChildren<EquipmentIconReceiver>();
		_equippedWidget = GetComponentInChildren<CurrentlyEquippedWidget>();
		_inventoryTable = inventoryScrollList.GetComponentInChildren<UITable>();
		_inventoryPanel = inventoryScrollList.GetComponent<UIPanel>();
		_inAppItems = new Dictionary<LootManager.ItemSlot, InvEquipmentItem>();
		_currentSlot = LootManager.ItemSlot.MainHand;
		
		paperDoll.Initialize();
		
		UpdateHooks();
	}
	
	public override void Open () {
		UpdateHooks();
		
		base.Open();
		
		RefreshMenu();
	}
	
	public override void Close () {
		base.Close();
		
		UICursor.Clear();
		_selectedWidget = null;
		FreezeScrollList(false);
		_inventoryTable.DestroyAllChildren();
		paperDoll.ClearRenders();
	}
	
	/// <summary>
	/// Menus pause the game, so the doll's idle clip is advanced with real time.
	/// </summary>
	void Update() {
		if(isOpen) {
			paperDoll.TickPaperDoll(GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.fixedDeltaTime);
		}
	}
	
	#region Outside Calls
	public void CloseMenu() {
		if(canCloseMenu) {
			InterfaceManager.GetInstance().PopMenu();
		} else {
			// Tells the player why the menu cannot close now, using the text set in
			// DisableCloseButton.
			InterfaceManager.GetInstance().ShowInformativeMenu(_preventCloseMessage, null);
		}
	}
	
	public override void EnableCloseButton () {
		base.EnableCloseButton();
		
		_preventCloseMessage = null;
	}
	
	public void DisableCloseButton(string messageToPlayer) {
		DisableCloseButton();
		
		_preventCloseMessage = messageToPlayer;
	}
	
	public void UpdateHooks() {
		SoldaTia.UpdateUIHooks(gameObject);
		
		SoldaTia.UpdateScaleBetweenTransforms(gameObject);
	}
	
	public UINavigableControl GetDefaultControl() {
		// Controller focus starts on the icon of the selected slot.
		for(int i = 0; i < _slotIcons.Length; i++) {
			if(_slotIcons[i].slot == _currentSlot) {
				return _slotIcons[i];
			}
		}
		return _slotIcons.Length > 0 ? _slotIcons[0] : null;
	}
	#endregion
	
	#region Equipping
	/// <summary>
	/// Equips a stored item; the item it replaces goes back to storage. Without a slot, armor goes
	/// to its own slot and a held item to the selected hand when it fits there, else shields to the
	/// off hand and weapons to the main hand. A two-hander and an off-hand item never stay
	/// together: the one equipped now pushes the other out. An offer not yet bought is not equipped.
	/// </summary>
	public void EquipOnPlayer(InvEquipmentItem item, LootManager.ItemSlot slot = LootManager.ItemSlot.None) {
		if(item == null || _inAppItems.ContainsValue(item)) {
			return;
		}
		
		if(slot == LootManager.ItemSlot.None) {
			if(item.Slot != LootManager.ItemSlot.HeldItem) {
				slot = item.Slot;
			} else if(FitsSlot(item, _currentSlot)) {
				slot = _currentSlot;
			} else {
				slot = ((InvHeldEquipmentItem)item).heldType == InvHeldEquipmentItem.HeldItemType.SHIELD ? LootManager.ItemSlot.OffHand : LootManager.ItemSlot.MainHand;
			}
		}
		
		InvEquipment equipment = ActorManager.Player.equipment;
		equipment.Equip(item, slot);
		
		InvHeldEquipmentItem mainHand = equipment.GetItemFromSlot(LootManager.ItemSlot.MainHand) as InvHeldEquipmentItem;
		if(mainHand != null && mainHand.RequiresTwoHands() && equipment.GetItemFromSlot(LootManager.ItemSlot.OffHand) != null) {
			equipment.Equip(null, slot == LootManager.ItemSlot.OffHand ? LootManager.ItemSlot.MainHand : LootManager.ItemSlot.OffHand);
		}
		
		RefreshMenu(slot);
	}
	
	/// <summary>
	/// Shows the slot icons, the item equipped in the slot and the stored items that fit it. None
	/// keeps the slot selected before.
	/// </summary>
	public void RefreshMenu(LootManager.ItemSlot slot = LootManager.ItemSlot.None) {
		if(slot != LootManager.ItemSlot.None) {
			_currentSlot = slot;
		}
		
		InvEquipment equipment = ActorManager.Player.equipment;
		for(int i = 0; i < _slotIcons.Length; i++) {
			InvEquipmentItem equipped = equipment.GetItemFromSlot(_slotIcons[i].slot);
			_slotIcons[i].equipmentIcon.enabled = equipped != null;
			if(equipped != null) {
				_slotIcons[i].equipmentIcon.spriteName = equipped.iconName;
			}
			_slotIcons[i].bg.color = _slotIcons[i].slot == _currentSlot ? ColorBank.DarkGreen : ColorBank.DarkDarkGray;
		}
		
		_equippedWidget.UpdateDisplay(equipment.GetItemFromSlot(_currentSlot));
		paperDoll.ShowPaperDoll(ActorManager.Player);
		
		PopulateInventoryTable();
	}
	
	public LootManager.ItemSlot GetCurrentlySelectedSlot() {
		return _currentSlot;
	}
	
	public void ShowEquippedItem(InvEquipmentItem item) {
		paperDoll.ShowItem(item, _currentSlot);
	}
	
	public void HideEquippedItem() {
		paperDoll.HideItem(_currentSlot);
	}
	
	/// <summary>
	/// Drops the offer of the selected slot, after it was bought; the next refresh rolls a new one.
	/// </summary>
	public void ResetInAppItem() {
		_inAppItems.Remove(_currentSlot);
	}
	#endregion
	
	#region Inventory Calls
	/// <summary>
	/// The widget being dragged, or null.
	/// </summary>
	public void SetSelectedInventoryItem(InventoryEquipmentWidget widget) {
		_selectedWidget = widget;
	}
	
	public UIInventoryWidget GetSelectedInventoryWidget() {
		// Unity's null test, so a widget destroyed since it was selected counts as none.
		return _selectedWidget != null ? _selectedWidget : null;
	}
	
	public void FreezeScrollList(bool freeze) {
		inventoryScrollList.enabled = !freeze;
	}
	
	/// <summary>
	/// The main hand takes any weapon, the off hand shields and one-handers; armor fits only its
	/// own slot.
	/// </summary>
	private static bool FitsSlot(InvEquipmentItem item, LootManager.ItemSlot slot) {
		if(item.Slot != LootManager.ItemSlot.HeldItem) {
			return item.Slot == slot;
		}
		InvHeldEquipmentItem held = (InvHeldEquipmentItem)item;
		if(slot == LootManager.ItemSlot.MainHand) {
			return held.heldType != InvHeldEquipmentItem.HeldItemType.SHIELD;
		}
		return slot == LootManager.ItemSlot.OffHand && (held.heldType == InvHeldEquipmentItem.HeldItemType.SHIELD || !held.RequiresTwoHands());
	}
	
	/// <summary>
	/// Rolls an item for the slot the way the death menu's offers are rolled: three levels above
	/// the player, at most 40, Rare quality or better.
	/// </summary>
	private static InvEquipmentItem RollInAppItem(LootManager.ItemSlot slot) {
		int itemLevel = Mathf.Min(ActorManager.Player.Stats.CurrentLevel + Constants.INAPP_ITEM_LEVEL_DIFFERENCE, Constants.MAX_PLAYER_LEVEL);
		LootManager.ItemQuality quality = LootManager.RollForQuality_Random_NoCommonOrMagic();
		
		if(slot == LootManager.ItemSlot.MainHand) {
			return LootManager.RollNewHeldItem(itemLevel, quality, LootManager.RollForHeldItemType_MainHand());
		}
		if(slot == LootManager.ItemSlot.OffHand) {
			return LootManager.RollNewHeldItem(itemLevel, quality, LootManager.RollForHeldItemType_OffHand());
		}
		return LootManager.RollNewArmorItem(itemLevel, quality, slot);
	}
	
	private void PopulateInventoryTable() {
		_inventoryTable.DestroyAllChildren();
		_selectedWidget = null;
		
		InvEquipmentItem inAppItem;
		if(!_inAppItems.TryGetValue(_currentSlot, out inAppItem)) {
			inAppItem = RollInAppItem(_currentSlot);
			_inAppItems.Add(_currentSlot, inAppItem);
		}
		AddInventoryWidget(_inAppEquipmentResource, inAppItem);
		
		InvEquipmentItem[] items = ActorManager.Player.storage.GetEquipmentStorage();
		for(int i = 0; i < items.Length; i++) {
			if(FitsSlot(items[i], _currentSlot)) {
				AddInventoryWidget(_inventoryEquipmentResource, items[i]);
			}
		}
		
		_inventoryTable.Reposition();
		inventoryScrollList.ResetPosition();
		_inventoryTable.repositionNow = true;
		
		ManagedCoroutine.Create(SetTableNavigation());
	}
	
	private void AddInventoryWidget(Object resource, InvEquipmentItem item) {
		GameObject widgetObject = (GameObject)Instantiate(resource);
		_inventoryTable.children.Add(widgetObject.transform);
		
		widgetObject.transform.parent = _inventoryTable.transform;
		widgetObject.transform.localPosition = Vector3.zero;
		widgetObject.transform.localScale = Vector3.one;
		
		InventoryEquipmentWidget widget = widgetObject.GetComponent<InventoryEquipmentWidget>();
		widget.Initialize(item);
		// Rows clip against the scroll list, so rows scrolled out of view are hidden.
		widget.mainPanel.SetClipRangePartner(_inventoryPanel);
		widget.mainHook.hookTo = _inventoryPanel.transform;
		widget.mainHook.Tick();
		
		SoldaTia.UpdateUIHooks(widgetObject);
	}
	
	/// <summary>
	/// Chains the rows for the controller, a frame later so rows destroyed this frame are gone.
	/// </summary>
	private IEnumerator SetTableNavigation() {
		yield return null;
		if(!InputManager.hasInstance || _inventoryTable.children.Count < 1) {
			yield break;
		}
		
		List<Transform> rows = _inventoryTable.children;
		UINavigableControl previous = null;
		for(int i = 0; i < rows.Count; i++) {
			UINavigableControl current = rows[i].GetComponent<InventoryEquipmentWidget>();
			current.Initialize(null, inventoryScrollList, false, rows.Count == 1 ? 0f : (float)i / (rows.Count - 1));
			current.OnUpControl = previous;
			if(previous != null) {
				previous.OnDownControl = current;
			}
			previous = current;
		}
	}
	#endregion
}
