using System;
using System.Collections.Generic;

/// <summary>
/// Treasure chests the player picked up in a level, and items bought from the in-app vendor
/// (PlayerActor.lootCache). They wait here, unidentified, until claimed into storage
/// (ClaimLootCacheMenu, one at a time, oldest first) or thrown away when the player leaves
/// without claiming. Not saved.
/// </summary>
public class LootCache
{
	private List<InvBaseItem> _items = new List<InvBaseItem>();

	public event Action<InvBaseItem> onItemAddedToCache;

	public int numItemsInCache
	{
		get { return _items.Count; }
	}

	public int numMagicItems
	{
		get { return CountItems(LootManager.ItemQuality.Magic); }
	}

	public int numRareItems
	{
		get { return CountItems(LootManager.ItemQuality.Rare); }
	}

	public int numEpicItems
	{
		get { return CountItems(LootManager.ItemQuality.Epic); }
	}

	public int numLegendaryItems
	{
		get { return CountItems(LootManager.ItemQuality.Legendary); }
	}

	/// <summary>
	/// The oldest item still in the cache, or null when it is empty. It stays in the cache until
	/// claimed.
	/// </summary>
	public InvBaseItem nextItem
	{
		get { return _items.Count > 0 ? _items[0] : null; }
	}

	public void AddItem(InvBaseItem item)
	{
		if (item == null)
		{
			return;
		}
		_items.Add(item);
		UpdateHudCount();
		// Listeners may claim at once (the tutorial does), so this comes last.
		if (onItemAddedToCache != null)
		{
			onItemAddedToCache(item);
		}
	}

	/// <summary>
	/// Moves the item into the player's storage as a pickup, even past the storage size (a soft
	/// limit), so the claim menu always advances.
	/// </summary>
	public void ClaimItem(InvBaseItem item)
	{
		if (item != null && _items.Remove(item))
		{
			ActorManager.Player.storage.AddItem(item, true);
			UpdateHudCount();
		}
	}

	/// <summary>
	/// Claims every item whose storage has room left; the others stay in the cache.
	/// </summary>
	public void ClaimAll()
	{
		InvStorage storage = ActorManager.Player.storage;
		int i = 0;
		while (i < _items.Count)
		{
			InvBaseItem item = _items[i];
			bool hasRoom = (item is InvEquipmentItem && storage.HasRoomInEquipmentStorage()) || (item is InvGem && storage.HasRoomInGemStorage());
			if (hasRoom)
			{
				_items.RemoveAt(i);
				storage.AddItem(item, true);
			}
			else
			{
				i++;
			}
		}
		UpdateHudCount();
	}

	public void Discard()
	{
		_items.Clear();
		UpdateHudCount();
	}

	private int CountItems(LootManager.ItemQuality quality)
	{
		int count = 0;
		for (int i = 0; i < _items.Count; i++)
		{
			if (_items[i].quality == quality)
			{
				count++;
			}
		}
		return count;
	}

	private void UpdateHudCount()
	{
		HeadsUpDisplay hud = InterfaceManager.GetInstance().HUD;
		if (hud)
		{
			hud.UpdateLootCacheCount();
		}
	}
}
