using System.Collections.Generic;

/// <summary>
/// The player's equipped gear, one item per slot (held items sit in MainHand and OffHand).
/// Equipped items are not in storage: equipping takes an item out of the player's storage, and the
/// item it replaces goes back there. Every change of an item or a socketed gem is passed to the
/// player as an OnEquipContainer (PlayerActor.OnEquip), which updates stats and visuals.
/// </summary>
public class InvEquipment
{
	/// <summary>
	/// One change in a slot: an item for an item, or a gem for a gem, never mixed. Either side may
	/// be null (equipping into an empty slot, or emptying it).
	/// </summary>
	public class OnEquipContainer
	{
		public InvBaseItem newItem;
		public InvBaseItem oldItem;
		public LootManager.ItemSlot slot;
	}

	public Dictionary<LootManager.ItemSlot, InvEquipmentItem> equippedDictionary;

	public InvEquipment()
	{
		equippedDictionary = new Dictionary<LootManager.ItemSlot, InvEquipmentItem>();
	}

	/// <summary>
	/// Restores saved gear by equipping each saved item in its slot, so the player gets the same
	/// notifications as for a normal equip; ActorManager.Player must be able to take them.
	/// </summary>
	public InvEquipment(DataPack_Equipment pack)
		: this()
	{
		if (pack != null && pack.equipment != null)
		{
			for (int i = 0; i < pack.equipment.Length; i++)
			{
				if (pack.equipment[i] != null && pack.equipment[i].item != null)
				{
					Equip(pack.equipment[i].item, pack.equipment[i].slot);
				}
			}
		}
	}

	public InvEquipmentItem GetItemFromSlot(LootManager.ItemSlot slot)
	{
		InvEquipmentItem item;
		if (equippedDictionary.TryGetValue(slot, out item))
		{
			return item;
		}
		return null;
	}

	/// <summary>
	/// Puts item into slot, or empties the slot when item is null. The item is taken out of
	/// storage (and out of another slot it was in); the replaced item goes to storage. Checking
	/// that the item suits the slot (hands, two-handers) is up to the caller.
	/// </summary>
	public void Equip(InvEquipmentItem item, LootManager.ItemSlot slot)
	{
		InvEquipmentItem oldItem = GetItemFromSlot(slot);
		if (oldItem == item)
		{
			return;
		}

		if (item != null)
		{
			LootManager.ItemSlot currentSlot = GetSlotOfItem(item);
			if (currentSlot != LootManager.ItemSlot.None)
			{
				Equip(null, currentSlot);
			}
			ActorManager.Player.storage.RemoveEquipment(item);
			equippedDictionary[slot] = item;
			item.equipped = true;
		}
		else
		{
			equippedDictionary.Remove(slot);
		}

		if (oldItem != null)
		{
			oldItem.equipped = false;
			ActorManager.Player.storage.AddEquipmentItem(oldItem);
		}

		if (oldItem is InvHeldEquipmentItem_Legendary)
		{
			((InvHeldEquipmentItem_Legendary)oldItem).OnUnequip();
		}
		if (item is InvHeldEquipmentItem_Legendary)
		{
			((InvHeldEquipmentItem_Legendary)item).OnEquip();
		}

		// The gems leave and arrive with their item, each as its own change in the same slot.
		NotifySocketedGems(oldItem, slot, true);
		ActorManager.Player.OnEquip(new OnEquipContainer{newItem = item, oldItem = oldItem, slot = slot});
		NotifySocketedGems(item, slot, false);
	}

	/// <summary>
	/// The equipped items in slot order (MainHand first, Neck last); empty slots are left out.
	/// </summary>
	public InvEquipmentItem[] GetEquippedGear()
	{
		List<InvEquipmentItem> gear = new List<InvEquipmentItem>();
		for (LootManager.ItemSlot slot = LootManager.ItemSlot.MainHand; slot < LootManager.ItemSlot._LastDoNotUse; slot++)
		{
			InvEquipmentItem item = GetItemFromSlot(slot);
			if (item != null)
			{
				gear.Add(item);
			}
		}
		return gear.ToArray();
	}

	/// <summary>
	/// Every gem socketed in equipped gear, in gear order.
	/// </summary>
	public InvGem[] GetEquippedGems()
	{
		List<InvGem> gems = new List<InvGem>();
		InvEquipmentItem[] gear = GetEquippedGear();
		for (int i = 0; i < gear.Length; i++)
		{
			if (gear[i].sockets == null)
			{
				continue;
			}
			for (int s = 0; s < gear[i].sockets.Length; s++)
			{
				if (gear[i].sockets[s] != null && gear[i].sockets[s].socketedGem != null)
				{
					gems.Add(gear[i].sockets[s].socketedGem);
				}
			}
		}
		return gems.ToArray();
	}

	public bool IsGemEquipped(InvGem gem)
	{
		return gem != null && System.Array.IndexOf(GetEquippedGems(), gem) >= 0;
	}

	/// <summary>
	/// Puts gem into the socket of item (null empties it) and returns the gem that was there
	/// before, or null. A gem that does not fit (wrong type and not prismatic) is refused: nothing
	/// changes and the same gem is returned. Storage is left to the caller. A gem socketed
	/// elsewhere leaves that socket first.
	/// </summary>
	public InvGem SocketGem(InvGem gem, InvEquipmentItem item, InvEquipmentItem.Socket socket)
	{
		if (socket == null)
		{
			return gem;
		}
		if (gem != null && !gem.isPrismatic && gem.socketType != socket.socketType)
		{
			return gem;
		}

		InvGem oldGem = socket.socketedGem;
		if (oldGem == gem)
		{
			return gem;
		}

		if (gem != null && gem.socket != null)
		{
			SocketGem(null, gem.socket.item, gem.socket);
		}

		socket.socketedGem = gem;

		// Only gear that is worn changes the player's stats.
		LootManager.ItemSlot slot = GetSlotOfItem(item);
		if (slot != LootManager.ItemSlot.None)
		{
			ActorManager.Player.OnEquip(new OnEquipContainer{newItem = gem, oldItem = oldGem, slot = slot});
		}
		return oldGem;
	}

	private LootManager.ItemSlot GetSlotOfItem(InvEquipmentItem item)
	{
		foreach (KeyValuePair<LootManager.ItemSlot, InvEquipmentItem> pair in equippedDictionary)
		{
			if (pair.Value == item)
			{
				return pair.Key;
			}
		}
		return LootManager.ItemSlot.None;
	}

	private void NotifySocketedGems(InvEquipmentItem item, LootManager.ItemSlot slot, bool removed)
	{
		if (item == null || item.sockets == null)
		{
			return;
		}
		for (int i = 0; i < item.sockets.Length; i++)
		{
			if (item.sockets[i] != null && item.sockets[i].socketedGem != null)
			{
				if (removed)
				{
					ActorManager.Player.OnEquip(new OnEquipContainer{oldItem = item.sockets[i].socketedGem, slot = slot});
				}
				else
				{
					ActorManager.Player.OnEquip(new OnEquipContainer{newItem = item.sockets[i].socketedGem, slot = slot});
				}
			}
		}
	}
}
