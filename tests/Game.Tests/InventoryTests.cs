using System.Linq;
using Xunit;
using ItemQuality = LootManager.ItemQuality;
using ItemSlot = LootManager.ItemSlot;

/// <summary>
/// Inventory &amp; currencies: the player's gold, royal coins and arena points, and the storage
/// that loot and purchases go into.
/// </summary>
public class InventoryTests : GameTest
{
	// Every currency stops at 100,000,000 and a removal larger than the balance leaves zero, not a wrap.
	[Fact]
	public void CurrenciesCapAtAHundredMillionAndRemovalsStopAtZero()
	{
		PlayerActor player = World.CreateCoreWorld();

		player.AddGold(99999990u);
		player.AddGold(50u);
		Assert.Equal(100000000u, player.GetGold());
		Assert.Equal(100000000u.ToString("N0"), InterfaceManager.GetInstance().HUD.goldLabel.text);
		player.RemoveGold(99999800u);
		Assert.False(player.HasEnoughGold(500u));
		player.RemoveGold(500u);
		Assert.Equal(0u, player.GetGold());
		Assert.Equal("0", InterfaceManager.GetInstance().HUD.goldLabel.text);

		player.AddRoyalCoins(99999999u);
		player.AddRoyalCoins(2u);
		Assert.Equal(100000000u, player.GetRoyalCoins());
		player.RemoveRoyalCoins(99999999u);
		player.RemoveRoyalCoins(3u);
		Assert.Equal(0u, player.GetRoyalCoins());

		player.AddArenaPoints(100000001u);
		Assert.Equal(100000000u, player.GetArenaPoints());
		player.RemoveArenaPoints(100000005u);
		Assert.Equal(0u, player.GetArenaPoints());
		Assert.False(player.HasEnoughArenaPoints(1u));
		AssertNoErrors();
	}

	// Picked-up equipment is kept highest first affix roll first; an equal roll goes after the one already there.
	[Fact]
	public void PickedUpEquipmentIsOrderedByItsFirstAffixRoll()
	{
		PlayerActor player = World.CreateCoreWorld();
		InvEquipmentItem[] helms = new[] { 5, 9, 7, 7 }.Select(Helm).ToArray();

		foreach (InvEquipmentItem helm in helms)
		{
			Assert.True(player.PickUpItem(helm, false));
		}

		Assert.Equal(new[] { helms[1], helms[2], helms[3], helms[0] }, player.storage.GetEquipmentStorage());
		Assert.All(helms, h => Assert.True(h.isNew));
		AssertNoErrors();
	}

	// Loot is refused when its storage is full (nothing stored, no pickup reported); bought items still go in.
	[Fact]
	public void FullStorageRefusesLootButTakesBoughtItems()
	{
		PlayerActor player = World.CreateCoreWorld();
		int reported = 0;
		player.onItemPickedUpEvent += item => reported++;
		for (int i = 0; player.storage.HasRoomInEquipmentStorage(); i++)
		{
			Assert.True(player.PickUpItem(Helm(i), false));
		}
		for (int i = 0; player.storage.HasRoomInGemStorage(); i++)
		{
			Assert.True(player.PickUpItem(LootManager.RollNewGem(10, ItemQuality.Rare), false));
		}
		int equipment = player.storage.GetEquipmentCount();
		int gems = player.storage.GetGemCount();
		reported = 0;

		Assert.False(player.PickUpItem(Helm(1), false));
		Assert.False(player.PickUpItem(LootManager.RollNewGem(10, ItemQuality.Rare), false));
		Assert.Equal(equipment, player.storage.GetEquipmentCount());
		Assert.Equal(gems, player.storage.GetGemCount());
		Assert.Equal(0, reported);

		Assert.True(player.PickUpItem(Helm(1), true));
		Assert.True(player.PickUpItem(LootManager.RollNewGem(10, ItemQuality.Rare), true));
		Assert.Equal(equipment + 1, player.storage.GetEquipmentCount());
		Assert.Equal(gems + 1, player.storage.GetGemCount());
		Assert.Equal(2, reported);
		AssertNoErrors();
	}

	/// <summary>A rolled rare helm whose first affix rolled the given amount.</summary>
	private static InvEquipmentItem Helm(int firstAffixRoll)
	{
		InvEquipmentItem helm = LootManager.RollNewArmorItem(10, ItemQuality.Rare, ItemSlot.Helm);
		helm.affixes[0].rolledAmount = firstAffixRoll;
		return helm;
	}
}
