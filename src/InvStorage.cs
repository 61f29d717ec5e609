/*
 * Keeps the player's stored equipment and gems in two lists with nominal sizes, plus three
 * currency balances, each held between 0 and its Constants cap. AddItem routes items by runtime
 * type. Equipment goes to AddEquipmentItem, which keeps it ordered by the first affix's rolled
 * amount, and gems go to AddGem, which appends. Either one raises onItemPickup when the add is
 * flagged as a pickup. The size limits are reported through the HasRoom checks, not applied by the
 * add methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InvStorage
{
	private List<InvEquipmentItem> _equipmentStorage;

	private List<InvGem> _gemStorage;

	private uint _royalCoins;

	private uint _gold;

	private uint _arenaPoints;

	private int _equipmentStorageSize = 30;

	private int _gemStorageSize = 30;

	/// <summary>
	/// Invoked with the added item only when the add passes pickedUp true; it is skipped when there
	/// are no subscribers.
	/// </summary>
	public Action<InvBaseItem> onItemPickup;

	public InvStorage()
	{
		_equipmentStorage = new List<InvEquipmentItem>(_equipmentStorageSize);
		_gemStorage = new List<InvGem>(_gemStorageSize);
	}

	public InvStorage(DataPack_Inventory pack)
	{
		_equipmentStorageSize = pack.equipmentStorageSize;
		_gemStorageSize = pack.gemStorageSize;
		_royalCoins = pack.royalCoins;
		_gold = pack.gold;
		_arenaPoints = pack.arenaPoints;
		_equipmentStorage = new List<InvEquipmentItem>(pack.equipmentStorage);
		_gemStorage = new List<InvGem>(pack.gemStorage);
		// Setting Capacity below Count throws, so it takes the larger of the loaded count and the
		// stored size. A save holding 35 items with a size of 30 gets a capacity of 35.
		_equipmentStorage.Capacity = Mathf.Max(_equipmentStorage.Count, _equipmentStorageSize);
		_gemStorage.Capacity = Mathf.Max(_gemStorage.Count, _gemStorageSize);
	}

	public int EquipmentStorageSize => _equipmentStorageSize;

	public int GemStorageSize => _gemStorageSize;

	public uint RoyalCoins => _royalCoins;

	public uint Gold => _gold;

	public uint ArenaPoints => _arenaPoints;

	public bool HasRoomInEquipmentStorage()
	{
		return _equipmentStorage.Count < _equipmentStorageSize;
	}

	public int GetEquipmentCount()
	{
		return _equipmentStorage.Count;
	}

	public void AddEquipmentItem(InvEquipmentItem item, bool pickedUp = false)
	{
		if (item != null)
		{
			if (_equipmentStorage.Count < 1)
			{
				_equipmentStorage.Add(item);
			}
			else
			{
				bool inserted = false;
				for (int i = 0; i < _equipmentStorage.Count; i++)
				{
					// Inserts before the first item whose first affix rolled lower, keeping
					// descending order: with amounts 30, 20, 10, a new 25 goes at index 1. Stored
					// items without affixes are passed over, a new item without affixes goes to
					// the end, and ties land after existing equals.
					if (item.affixes != null && item.affixes.Count > 0 && _equipmentStorage[i].affixes != null && _equipmentStorage[i].affixes.Count > 0 && item.affixes[0].rolledAmount > _equipmentStorage[i].affixes[0].rolledAmount)
					{
						_equipmentStorage.Insert(i, item);
						inserted = true;
						break;
					}
				}
				if (!inserted)
				{
					_equipmentStorage.Add(item);
				}
			}
			if (pickedUp && onItemPickup != null)
			{
				onItemPickup(item);
			}
		}
	}

	public bool HasEquipmentItemInStorage(string itemName)
	{
		// Matches by exact, case-sensitive name; null or empty names return false.
		if (!string.IsNullOrEmpty(itemName) && _equipmentStorage.Count > 0)
		{
			for (int i = 0; i < _equipmentStorage.Count; i++)
			{
				if (_equipmentStorage[i].name == itemName)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool HasEquipmentItemInStorage(LootManager.ItemSlot slot)
	{
		if (_equipmentStorage.Count > 0)
		{
			for (int i = 0; i < _equipmentStorage.Count; i++)
			{
				if (_equipmentStorage[i].Slot == slot)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool HasNewEquipmentItemInStorage()
	{
		for (int i = 0; i < _equipmentStorage.Count; i++)
		{
			if (_equipmentStorage[i].isNew)
			{
				return true;
			}
		}
		return false;
	}

	public bool HasNewGemItemInStorage()
	{
		for (int i = 0; i < _gemStorage.Count; i++)
		{
			if (_gemStorage[i].isNew)
			{
				return true;
			}
		}
		return false;
	}

	public void AddItem(InvBaseItem item, bool pickedUp = false)
	{
		if (item != null)
		{
			// Items that are neither equipment nor gems are ignored without error.
			if (item is InvEquipmentItem)
			{
				AddEquipmentItem((InvEquipmentItem)item, pickedUp);
			}
			else if (item is InvGem)
			{
				AddGem((InvGem)item, pickedUp);
			}
		}
	}

	public InvEquipmentItem[] GetEquipmentStorage()
	{
		// Returns a new array, so reordering it leaves storage unchanged, though the items
		// themselves are shared.
		return _equipmentStorage.ToArray();
	}

	public bool HasRoomInGemStorage()
	{
		return _gemStorage.Count < _gemStorageSize;
	}

	public int GetGemCount()
	{
		return _gemStorage.Count;
	}

	public void AddGem(InvGem gem, bool pickedUp = false)
	{
		if (gem != null)
		{
			_gemStorage.Add(gem);
			if (pickedUp && onItemPickup != null)
			{
				onItemPickup(gem);
			}
		}
	}

	public void RemoveGem(InvGem gem)
	{
		if (gem == null)
		{
			return;
		}
		_gemStorage.Remove(gem);
	}

	public InvGem[] GetGemStorage()
	{
		return _gemStorage.ToArray();
	}

	public void RemoveEquipment(InvEquipmentItem item)
	{
		if (item == null)
		{
			return;
		}
		_equipmentStorage.Remove(item);
	}

	public void AddRoyalCoins(uint amount)
	{
		_royalCoins += amount;
		// Clamps to the Constants cap after adding.
		if (_royalCoins >= Constants.MAX_ROYAL_COINS)
		{
			_royalCoins = Constants.MAX_ROYAL_COINS;
		}
	}

	public void RemoveRoyalCoins(uint amount)
	{
		// Removes at most what is held: with 50 held, removing 80 leaves 0 instead of wrapping the
		// unsigned value.
		if (amount > _royalCoins)
		{
			amount = _royalCoins;
		}
		_royalCoins -= amount;
	}

	public void AddGold(uint amount)
	{
		_gold += amount;
		if (_gold >= Constants.MAX_GOLD)
		{
			_gold = Constants.MAX_GOLD;
		}
	}

	public void RemoveGold(uint amount)
	{
		if (amount > _gold)
		{
			amount = _gold;
		}
		_gold -= amount;
	}

	public void AddArenaPoints(uint amount)
	{
		_arenaPoints += amount;
		if (_arenaPoints >= Constants.MAX_ARENA_POINTS)
		{
			_arenaPoints = Constants.MAX_ARENA_POINTS;
		}
	}

	public void RemoveArenaPoints(uint amount)
	{
		if (amount > _arenaPoints)
		{
			amount = _arenaPoints;
		}
		_arenaPoints -= amount;
	}

	public void DeleteEquipmentStorage()
	{
		// Empties the list but keeps its size limit and capacity.
		_equipmentStorage.Clear();
	}

	public void DeleteGemStorage()
	{
		_gemStorage.Clear();
	}
}
