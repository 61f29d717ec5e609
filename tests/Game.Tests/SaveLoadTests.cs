using System.Linq;
using UnityEngine;
using Xunit;
using ItemSlot = LootManager.ItemSlot;

/// <summary>
/// Save &amp; load: SaveData writes the player's stats, inventory, equipment and options packs to
/// the save file, and a later session loads them back into a new player.
/// </summary>
public class SaveLoadTests : GameTest
{
	[Fact]
	public void SavedCharacterComesBackInANewSessionWithLevelGoldItemsAndGear()
	{
		PlayerActor player = World.CreateCoreWorld();
		player.AddGold(12345u);
		player.AddXP(player.GetXpToNextLevel() * 3, player.PlayerStats.CurrentLevel);
		InvEquipmentItem stored = LootManager.RollNewArmorItem(5, LootManager.ItemQuality.Rare, ItemSlot.Chest);
		player.storage.AddItem(stored);
		InvEquipmentItem worn = LootManager.RollNewArmorItem(5, LootManager.ItemQuality.Rare, ItemSlot.Helm);
		player.equipment.Equip(worn, ItemSlot.Helm);

		int level = player.PlayerStats.CurrentLevel;
		int xp = player.GetCurrentXp();
		uint gold = player.GetGold();
		string[] affixes = Affixes(stored);
		string[] wornAffixes = Affixes(worn);
		string mainHand = player.equipment.GetItemFromSlot(ItemSlot.MainHand).name;
		string offHand = player.equipment.GetItemFromSlot(ItemSlot.OffHand).name;
		Assert.True(level > 1, "the XP should have levelled the new character up");
		Assert.NotEmpty(affixes);

		SaveData.Save(true, false);

		// A new run of the app: the title screen clears what was loaded and Continue loads the save.
		NewSession();
		SaveData.ClearAllLoadedInfo();
		SaveData.LoadFromLocal();
		Assert.False(SaveData.hadErrorWhileLoading, SaveData.errorMessage);
		Assert.True(SaveData.localDataIsValid);

		PlayerActor loaded = World.CreateCoreWorld();
		Assert.Equal(level, loaded.PlayerStats.CurrentLevel);
		Assert.Equal(xp, loaded.GetCurrentXp());
		Assert.Equal(gold, loaded.GetGold());
		InvEquipmentItem item = Assert.Single(loaded.storage.GetEquipmentStorage());
		Assert.Equal(stored.name, item.name);
		Assert.Equal(affixes, Affixes(item));
		InvEquipmentItem helm = loaded.equipment.GetItemFromSlot(ItemSlot.Helm);
		Assert.Equal(worn.name, helm.name);
		Assert.Equal(wornAffixes, Affixes(helm));
		Assert.Equal(mainHand, loaded.equipment.GetItemFromSlot(ItemSlot.MainHand).name);
		Assert.Equal(offHand, loaded.equipment.GetItemFromSlot(ItemSlot.OffHand).name);
		AssertNoErrors();
	}

	private static string[] Affixes(InvAffixItem item)
	{
		return item.affixes.Select(a => a.affixType + " " + a.rolledAmount).ToArray();
	}
}
