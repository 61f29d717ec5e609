/*
 * Drives the blacksmith's reforge screen. Three top tabs (weapons, armor, gems) and, under gems,
 * three socket-type sub-tabs decide which of the player's items fill the vendor table as
 * ReforgeWidget rows. Each rebuild clears the table, merges equipped and stored items, filters
 * them through GetWidgetArray using the current tab state, and creates one widget per result. It
 * then starts coroutines that reposition the table and wire up navigation. The OnReforge_ handlers
 * charge gold, change the item, refresh player buffs and rebuild the table without resetting the
 * scroll position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VendorMenu_Blacksmith : VendorMenu_Base
{
	/// <summary>
	/// Holds what one row needs to initialize a ReforgeWidget. The constructors differ only in
	/// where tier, slot and held type come from.
	/// </summary>
	public struct ReforgeWidgetContainer
	{
		public InvAffixItem item;

		public int tier;

		public LootManager.ItemSlot slot;

		public InvHeldEquipmentItem.HeldItemType heldType;

		public ReforgeWidgetContainer(InvAffixItem item, int tier, LootManager.ItemSlot slot)
		{
			this.item = item;
			this.tier = tier;
			this.slot = slot;
			heldType = InvHeldEquipmentItem.HeldItemType.NONE;
		}

		/// <summary>
		/// Gems have no tier or slot here, so tier 0 and ItemSlot.None are used.
		/// </summary>
		public ReforgeWidgetContainer(InvGem gem)
		{
			item = gem;
			tier = 0;
			slot = LootManager.ItemSlot.None;
			heldType = InvHeldEquipmentItem.HeldItemType.NONE;
		}

		/// <summary>
		/// Tier and slot are read from the item itself, and the given held type is kept; the other
		/// two constructors set HeldItemType.NONE.
		/// </summary>
		public ReforgeWidgetContainer(InvHeldEquipmentItem item, InvHeldEquipmentItem.HeldItemType heldType)
		{
			this.item = item;
			tier = item.tier;
			slot = item.Slot;
			this.heldType = heldType;
		}
	}

	public enum ReforgeType
	{
		Weapons,
		Armor,
		Gems
	}

	public UISprite weaponsBG;

	public UISprite armorBG;

	public UISprite gemsBG;

	public UISprite blueGemBG;

	public UISprite redGemBG;

	public UISprite greenGemBG;

	public UISprite blueGemSprite;

	public UISprite redGemSprite;

	public UISprite greenGemSprite;

	public GameObject gemTabsParent;

	public UINavigableControl weaponsTab;

	public UINavigableControl armorTab;

	public UINavigableControl gemsTab;

	public UINavigableControl blueGemTab;

	public UINavigableControl redGemTab;

	public UINavigableControl greenGemTab;

	private ArmorReforgeConfirmationMenu _reforgeOptionMenu;

	/// <summary>
	/// Only Initialize sets this, to Weapons, so the last tab chosen survives Close and a later
	/// Open.
	/// </summary>
	private ReforgeType _currentSlotFilter;

	/// <summary>
	/// Filters gem rows and colors the gem sub-tabs. Nothing here assigns it before a sub-tab is
	/// picked, so it starts at the enum's default value.
	/// </summary>
	private LootManager.SocketType _gemFilter;

	/// <summary>
	/// Created lazily. It reuses a menu already in the scene, or else instantiates the prefab at
	/// the dead-zone position. It is then reparented under this menu at unit scale and initialized
	/// once per cached instance.
	/// </summary>
	public ArmorReforgeConfirmationMenu reforgeOptionMenu
	{
		get
		{
			if (_reforgeOptionMenu == null)
			{
				_reforgeOptionMenu = (ArmorReforgeConfirmationMenu)UnityEngine.Object.FindObjectOfType(typeof(ArmorReforgeConfirmationMenu));
				if (_reforgeOptionMenu == null)
				{
					_reforgeOptionMenu = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("GUI/Menus/VendorMenu/Blacksmith/ArmorReforgeConfirmationMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<ArmorReforgeConfirmationMenu>();
				}
				_reforgeOptionMenu.transform.parent = base.transform;
				_reforgeOptionMenu.transform.localScale = Vector3.one;
				_reforgeOptionMenu.Initialize();
			}
			return _reforgeOptionMenu;
		}
	}

	public ReforgeType CurrentSlotFilter => _currentSlotFilter;

	/// <summary>
	/// Looked up through ResourceManager on every access, once for each row instantiated.
	/// </summary>
	private UnityEngine.Object _reforgeWidgetResource => ResourceManager.GetResource("GUI/Menus/VendorMenu/Blacksmith/ReforgeWidget");

	/// <summary>
	/// Resets the tab to Weapons, hides the gem sub-tabs and assigns the three gem sub-tab icons.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		_currentSlotFilter = ReforgeType.Weapons;
		gemTabsParent.SetActive(false);
		blueGemSprite.spriteName = "icon_gem_blue_01";
		redGemSprite.spriteName = "icon_gem_red_01";
		greenGemSprite.spriteName = "icon_gem_green_01";
		blueGemSprite.MarkAsChanged();
		redGemSprite.MarkAsChanged();
		greenGemSprite.MarkAsChanged();
	}

	/// <summary>
	/// Refreshes tab colors before filling the table, so the visible tab always matches the rows
	/// that are built.
	/// </summary>
	public override void Open()
	{
		base.Open();
		TickHooks();
		UpdateTabs();
		if (_currentSlotFilter == ReforgeType.Gems)
		{
			PopulateVendorTable_Gems(resetPanelPos: true);
		}
		else
		{
			PopulateVendorTable_Equipment(resetPanelPos: true);
		}
	}

	/// <summary>
	/// The table is emptied first, and then the player's equipment attachments are reloaded;
	/// OnReforge_Armor nulls an item's attachment.
	/// </summary>
	public override void Close()
	{
		base.Close();
		ClearTable();
		ActorManager.Player.ReloadAllEquipmentAttachments();
	}

	private void CloseMenu()
	{
		InterfaceManager.GetInstance().PopMenu();
	}

	/// <summary>
	/// Cycles the gem sub-tab Stat, Offensive, Defensive and wraps around. For example, right from
	/// Defensive gives Stat, and left from Stat gives Defensive. Any other _gemFilter value does
	/// nothing.
	/// </summary>
	public void ToggleGemTab(bool left)
	{
		if (left)
		{
			switch (_gemFilter)
			{
			case LootManager.SocketType.Stat:
				defenseGems();
				break;
			case LootManager.SocketType.Offensive:
				statGems();
				break;
			case LootManager.SocketType.Defensive:
				offenseGems();
				break;
			}
			return;
		}
		switch (_gemFilter)
		{
		case LootManager.SocketType.Stat:
			offenseGems();
			break;
		case LootManager.SocketType.Offensive:
			defenseGems();
			break;
		case LootManager.SocketType.Defensive:
			statGems();
			break;
		}
	}

	/// <summary>
	/// Rebuilds the table for the Weapons or Armor tab. With the Gems filter, widgets stays null and
	/// the table is left empty.
	/// </summary>
	private void PopulateVendorTable_Equipment(bool resetPanelPos)
	{
		ClearTable();
		ReforgeWidgetContainer[] widgets = null;
		switch (_currentSlotFilter)
		{
		case ReforgeType.Weapons:
		{
			// Equipped gear comes first, then storage. With 3 equipped and 2 stored, index 3 maps
			// to storage[0] and index 4 to storage[1].
			InvEquipmentItem[] equippedGear = ActorManager.Player.equipment.GetEquippedGear();
			InvEquipmentItem[] equipmentStorage = ActorManager.Player.storage.GetEquipmentStorage();
			InvEquipmentItem[] reforgeableItems = new InvEquipmentItem[equippedGear.Length + equipmentStorage.Length];
			for (int j = 0; j < reforgeableItems.Length; j++)
			{
				if (j < equippedGear.Length)
				{
					reforgeableItems[j] = equippedGear[j];
				}
				else
				{
					reforgeableItems[j] = equipmentStorage[j - equippedGear.Length];
				}
			}
			// The merged list still holds armor, so GetWidgetArray keeps only held items on this
			// tab.
			widgets = GetWidgetArray(reforgeableItems);
			break;
		}
		case ReforgeType.Armor:
			// Armor rows come from equipped gear only; stored armor is not offered.
			widgets = GetWidgetArray(ActorManager.Player.equipment.GetEquippedGear());
			break;
		}
		if (widgets != null && widgets.Length > 0)
		{
			for (int i = 0; i < widgets.Length; i++)
			{
				GameObject widgetObj = (GameObject)UnityEngine.Object.Instantiate(_reforgeWidgetResource);
				vendorTable.children.Add(widgetObj.transform);
				widgetObj.transform.parent = vendorTable.transform;
				widgetObj.transform.localPosition = Vector3.zero;
				widgetObj.transform.localScale = Vector3.one;
				ReforgeWidget widget = widgetObj.GetComponent<ReforgeWidget>();
				widget.mainPanel.SetClipRangePartner(mainPanel);
				widget.Initialize(widgets[i].item, widgets[i].tier, widgets[i].slot, InvHeldEquipmentItem.HeldItemType.NONE);
				// Equipment rows hide the gold cost display; gem rows keep it.
				widget.goldIcon.gameObject.SetActive(value: false);
				widget.goldLabel.gameObject.SetActive(value: false);
				widget.mainHook.hookTo = BG;
				SoldaTia.UpdateUIHooks(widgetObj);
			}
			vendorTable.repositionNow = true;
		}
		// Both coroutines start even when no row was added, so an emptied table is still
		// repositioned and its navigation rebuilt.
		ManagedCoroutine.Create(RepositionTable(resetPanelPos));
		ManagedCoroutine.Create(SetTableNavigation<ReforgeWidget>(vendorTable, null));
	}

	private void PopulateVendorTable_Gems(bool resetPanelPos)
	{
		ClearTable();
		InvGem[] equippedGems = ActorManager.Player.equipment.GetEquippedGems();
		InvGem[] gemStorage = ActorManager.Player.storage.GetGemStorage();
		// Same merge as the weapons tab: equipped gems first, stored gems after.
		InvGem[] gems = new InvGem[equippedGems.Length + gemStorage.Length];
		for (int i = 0; i < gems.Length; i++)
		{
			if (i < equippedGems.Length)
			{
				gems[i] = equippedGems[i];
			}
			else
			{
				gems[i] = gemStorage[i - equippedGems.Length];
			}
		}
		ReforgeWidgetContainer[] widgets = GetWidgetArray(gems);
		if (widgets != null && widgets.Length > 0)
		{
			for (int j = 0; j < widgets.Length; j++)
			{
				GameObject widgetObj = (GameObject)UnityEngine.Object.Instantiate(_reforgeWidgetResource);
				vendorTable.children.Add(widgetObj.transform);
				widgetObj.transform.parent = vendorTable.transform;
				widgetObj.transform.localPosition = Vector3.zero;
				widgetObj.transform.localScale = Vector3.one;
				ReforgeWidget widget = widgetObj.GetComponent<ReforgeWidget>();
				widget.mainPanel.SetClipRangePartner(mainPanel);
				widget.Initialize(widgets[j].item, widgets[j].tier, widgets[j].slot, InvHeldEquipmentItem.HeldItemType.NONE);
				widget.mainHook.hookTo = BG;
				SoldaTia.UpdateUIHooks(widgetObj);
			}
			vendorTable.repositionNow = true;
		}
		ManagedCoroutine.Create(RepositionTable(resetPanelPos));
		ManagedCoroutine.Create(SetTableNavigation<ReforgeWidget>(vendorTable, null));
	}

	private ReforgeWidgetContainer[] GetWidgetArray(InvEquipmentItem[] equippedArray)
	{
		if (equippedArray == null)
		{
			return null;
		}
		List<ReforgeWidgetContainer> containers = new List<ReforgeWidgetContainer>();
		for (int i = 0; i < equippedArray.Length; i++)
		{
			InvEquipmentItem item = equippedArray[i];
			// Armor keeps non-held items except Neck and Ring slots; Weapons keeps only
			// InvHeldEquipmentItem. A null entry or the Gems filter adds nothing, which gives an
			// empty array rather than null.
			if (item != null && ((_currentSlotFilter == ReforgeType.Armor && !(item is InvHeldEquipmentItem) && item.Slot != LootManager.ItemSlot.Neck && item.Slot != LootManager.ItemSlot.Ring) || (_currentSlotFilter == ReforgeType.Weapons && item is InvHeldEquipmentItem)))
			{
				containers.Add(new ReforgeWidgetContainer(item, item.tier, item.Slot));
			}
		}
		return containers.ToArray();
	}

	private ReforgeWidgetContainer[] GetWidgetArray(InvGem[] gems)
	{
		if (gems == null)
		{
			return null;
		}
		List<ReforgeWidgetContainer> containers = new List<ReforgeWidgetContainer>();
		for (int i = 0; i < gems.Length; i++)
		{
			// Prismatic gems pass every sub-tab, so they appear under all three.
			if (gems[i].socketType == _gemFilter || gems[i].isPrismatic)
			{
				containers.Add(new ReforgeWidgetContainer(gems[i]));
			}
		}
		return containers.ToArray();
	}

	/// <summary>
	/// The chosen row is handed to the shared confirmation menu before it opens.
	/// </summary>
	public void ShowReforgeOptionMenu(ReforgeWidget basedOn)
	{
		reforgeOptionMenu.reportWidget = basedOn;
		reforgeOptionMenu.Open();
	}

	/// <summary>
	/// The gold check comes before anything else changes. Without enough gold, only a message is
	/// shown and the confirmation menu stays open.
	/// </summary>
	public void OnReforge_Armor(InvEquipmentItem item, uint cost, int newTier)
	{
		if (item == null)
		{
			return;
		}
		if (!ActorManager.Player.HasEnoughGold(cost))
		{
			InterfaceManager.GetInstance().ShowInformativeMenu(string.Format(Localization.instance.Get("informative8"), item.name));
			return;
		}
		if (reforgeOptionMenu.isOpen)
		{
			reforgeOptionMenu.Close();
		}
		// Logs an analytics event with the slot and the new tier.
		Dictionary<string, string> flurryParameters = new Dictionary<string, string>();
		flurryParameters.Add("armorSlot", item.Slot.ToString());
		flurryParameters.Add("set", newTier.ToString());
		FlurryAndroid.logEvent("reforge_Armor", flurryParameters);
		// The label is refreshed right after the deduction so the shown gold matches the player's.
		ActorManager.Player.RemoveGold(cost);
		playerGoldLabel.text = ActorManager.Player.GetGold().ToString("N0");
		item.tier = newTier;
		// Name and icon are rebuilt from quality, slot and the new tier, so they follow the tier
		// change.
		item.name = LootManager.GetEquipmentPrefix(item.quality) + " " + LootManager.GetArmorName(item.Slot, item.tier);
		item.iconName = LootManager.GetIconName_Armor(item.Slot, item.tier);
		// Clears the cached visual references for the old tier; Close reloads all equipment
		// attachments.
		item.attachment = null;
		item.lootDropMeshRef = null;
		// The armor set buff is recomputed because the tier change can alter set membership.
		ActorManager.Player.ApplyBuffForArmorSet();
		// Keeps the scroll position so the player stays near the reforged row.
		PopulateVendorTable_Equipment(resetPanelPos: false);
	}

	public void OnReforge_Gem(InvGem gem, uint cost)
	{
		if (gem == null)
		{
			return;
		}
		if (!ActorManager.Player.HasEnoughGold(cost))
		{
			InterfaceManager.GetInstance().ShowInformativeMenu(string.Format(Localization.instance.Get("informative8"), gem.name));
			return;
		}
		if (reforgeOptionMenu.isOpen)
		{
			reforgeOptionMenu.Close();
		}
		Dictionary<string, string> flurryParameters = new Dictionary<string, string>();
		flurryParameters.Add("gemType", gem.socketType.ToString());
		FlurryAndroid.logEvent("reforge_Gem", flurryParameters);
		ActorManager.Player.RemoveGold(cost);
		playerGoldLabel.text = ActorManager.Player.GetGold().ToString("N0");
		// The socket is read before the gem is taken out, so after the reroll the gem goes back
		// into the same socket on the same item.
		InvEquipmentItem.Socket socket = gem.socket;
		if (socket != null)
		{
			ActorManager.Player.equipment.SocketGem(null, socket.item, socket);
		}
		LootManager.RerollGem(gem);
		if (socket != null)
		{
			ActorManager.Player.equipment.SocketGem(gem, socket.item, socket);
		}
		PopulateVendorTable_Gems(resetPanelPos: false);
	}

	public void OnReforge_Weapon(InvHeldEquipmentItem item, uint cost, InvHeldEquipmentItem.HeldItemType newWeaponType)
	{
		if (item == null)
		{
			return;
		}
		if (!ActorManager.Player.HasEnoughGold(cost))
		{
			InterfaceManager.GetInstance().ShowInformativeMenu(string.Format(Localization.instance.Get("informative8"), item.name));
			return;
		}
		if (reforgeOptionMenu.isOpen)
		{
			reforgeOptionMenu.Close();
		}
		ActorManager.Player.RemoveGold(cost);
		playerGoldLabel.text = ActorManager.Player.GetGold().ToString("N0");
		// The weapon is unequipped before its type changes and the reroll, and the flags record
		// which hand it left.
		bool wasInMainHand = false;
		bool wasInOffHand = false;
		if (ActorManager.Player.equipment.GetItemFromSlot(LootManager.ItemSlot.MainHand) == item)
		{
			ActorManager.Player.equipment.Equip(null, LootManager.ItemSlot.MainHand);
			wasInMainHand = true;
		}
		else if (ActorManager.Player.equipment.GetItemFromSlot(LootManager.ItemSlot.OffHand) == item)
		{
			ActorManager.Player.equipment.Equip(null, LootManager.ItemSlot.OffHand);
			wasInOffHand = true;
		}
		item.heldType = newWeaponType;
		LootManager.RerollWeapon(item);
		// It returns to the main hand unless it became a shield; a two-handed result also empties
		// the off hand. It returns to the off hand only if it is not two-handed. Any other case
		// leaves it unequipped.
		if (wasInMainHand && item.heldType != InvHeldEquipmentItem.HeldItemType.SHIELD)
		{
			ActorManager.Player.equipment.Equip(item, LootManager.ItemSlot.MainHand);
			if (item.RequiresTwoHands())
			{
				InvEquipmentItem offHandItem = ActorManager.Player.equipment.GetItemFromSlot(LootManager.ItemSlot.OffHand);
				if (offHandItem != null)
				{
					ActorManager.Player.equipment.Equip(null, LootManager.ItemSlot.OffHand);
				}
			}
		}
		else if (wasInOffHand && !item.RequiresTwoHands())
		{
			ActorManager.Player.equipment.Equip(item, LootManager.ItemSlot.OffHand);
		}
		// The weapon loadout buff is recomputed after any equip changes.
		ActorManager.Player.ApplyBuffForWeaponLoadout();
		PopulateVendorTable_Equipment(resetPanelPos: false);
	}

	private void TickHooks()
	{
		SoldaTia.UpdateUIHooks(base.gameObject);
	}

	private void UpdateTabs()
	{
		// The active tab is dark green and the others dark gray.
		weaponsBG.color = ((_currentSlotFilter != ReforgeType.Weapons) ? ColorBank.DarkDarkGray : ColorBank.DarkGreen);
		armorBG.color = ((_currentSlotFilter != ReforgeType.Armor) ? ColorBank.DarkDarkGray : ColorBank.DarkGreen);
		gemsBG.color = ((_currentSlotFilter != ReforgeType.Gems) ? ColorBank.DarkDarkGray : ColorBank.DarkGreen);
		// Gem sub-tabs show only on the Gems tab: blue is Stat, red is Offensive and green is
		// Defensive. The activeSelf checks skip redundant SetActive calls.
		if (_currentSlotFilter == ReforgeType.Gems)
		{
			if (!gemTabsParent.activeSelf)
			{
				gemTabsParent.SetActive(value: true);
			}
			blueGemBG.color = ((_gemFilter != LootManager.SocketType.Stat) ? ColorBank.DarkDarkGray : ColorBank.DarkGreen);
			redGemBG.color = ((_gemFilter != LootManager.SocketType.Offensive) ? ColorBank.DarkDarkGray : ColorBank.DarkGreen);
			greenGemBG.color = ((_gemFilter != LootManager.SocketType.Defensive) ? ColorBank.DarkDarkGray : ColorBank.DarkGreen);
		}
		else if (gemTabsParent.activeSelf)
		{
			gemTabsParent.SetActive(value: false);
		}
	}

	/// <summary>
	/// Each tab handler sets the filter, recolors the tabs and rebuilds with the scroll reset.
	/// </summary>
	private void Weapons()
	{
		_currentSlotFilter = ReforgeType.Weapons;
		UpdateTabs();
		PopulateVendorTable_Equipment(resetPanelPos: true);
	}

	private void Armor()
	{
		_currentSlotFilter = ReforgeType.Armor;
		UpdateTabs();
		PopulateVendorTable_Equipment(resetPanelPos: true);
	}

	private void Gems()
	{
		_currentSlotFilter = ReforgeType.Gems;
		UpdateTabs();
		PopulateVendorTable_Gems(resetPanelPos: true);
	}

	/// <summary>
	/// The sub-tab handlers change only _gemFilter and leave _currentSlotFilter untouched.
	/// </summary>
	private void statGems()
	{
		_gemFilter = LootManager.SocketType.Stat;
		UpdateTabs();
		PopulateVendorTable_Gems(resetPanelPos: true);
	}

	private void offenseGems()
	{
		_gemFilter = LootManager.SocketType.Offensive;
		UpdateTabs();
		PopulateVendorTable_Gems(resetPanelPos: true);
	}

	private void defenseGems()
	{
		_gemFilter = LootManager.SocketType.Defensive;
		UpdateTabs();
		PopulateVendorTable_Gems(resetPanelPos: true);
	}

	/// <summary>
	/// The Weapons tab is always the initial navigation target.
	/// </summary>
	public UINavigableControl GetDefaultControl()
	{
		return weaponsTab;
	}
}
