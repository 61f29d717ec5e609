using System.Linq;
using UnityEngine;
using Xunit;
using PotionBuff = InvRechargeablePotion.PotionBuff;

/// <summary>
/// Gypsy: the gypsy sells ranks of the potion's twelve buffs for gold, and the potion button
/// on the HUD drinks a charged potion, healing the player and applying the bought buffs.
/// </summary>
public class GypsyTests : GameTest
{
	private const string MenuPath = "GUI/Menus/VendorMenu/Gypsy/VendorMenu_Gypsy";
	private const string WidgetPath = "GUI/Menus/VendorMenu/Gypsy/GypsyWidget_PotionUpgrade";

	private readonly PlayerActor _player;

	public GypsyTests()
	{
		World.RegisterMenuPrefab<VendorMenu_Gypsy>(MenuPath);
		World.AutoWire<GypsyWidget_PotionUpgrade>(Resources.CreatePrefab(WidgetPath));
		// The "potion ready" effect the HUD shows on the potion button once it is charged.
		Resources.CreatePrefab("Particles/PotionBottleFull").AddComponent<ParticleSystem>();
		_player = World.CreateCoreWorld();
		Localization.instance.Load("English", "potionBuff1_title = Bolster\ninformative6 = Not enough gold for {0}");
	}

	// The first Armor rank costs 5,000 gold; once bought the potion has rank 1 and the row asks 10,000 for the next.
	[Fact]
	public void BuyingABuffRankChargesItsCostAndRaisesTheRank()
	{
		_player.AddGold(6000u);
		VendorMenu_Gypsy menu = OpenGypsy();
		Assert.Equal(12, menu.vendorTable.children.Count);
		Assert.Equal("5,000", Row(menu, PotionBuff.Armor).goldLabel.text);

		Row(menu, PotionBuff.Armor).gameObject.SendMessage("Upgrade");
		InterfaceManager.GetInstance().confirmationMenu.gameObject.SendMessage("Confirm");

		Assert.Equal(1000u, _player.GetGold());
		Assert.Equal("1,000", menu.playerGoldLabel.text);
		Assert.Equal(1, _player.GetPotionInstance().GetBuffRank(PotionBuff.Armor));
		Assert.Equal("5%", menu.currentlyEquippedBolsterText.text);
		Assert.Equal(12, menu.vendorTable.children.Count);
		Assert.Equal("10,000", Row(menu, PotionBuff.Armor).goldLabel.text);
		AssertNoErrors();
	}

	// A fully upgraded buff offers nothing more, and a rank the player can't afford only shows a notice.
	[Fact]
	public void MaxedOrUnaffordableRankIsNotSold()
	{
		for (int rank = _player.GetPotionInstance().GetBuffRank(PotionBuff.Heal); rank < InvRechargeablePotion.MAX_BUFF_RANK; rank++)
		{
			_player.GetPotionInstance().UpgradeBuff(PotionBuff.Heal);
		}
		_player.AddGold(4999u);
		VendorMenu_Gypsy menu = OpenGypsy();

		GypsyWidget_PotionUpgrade heal = Row(menu, PotionBuff.Heal);
		Assert.Equal("potionUpgradeFullyUpgraded", heal.instructionLabel.text);
		heal.gameObject.SendMessage("Upgrade");
		Assert.False(InterfaceManager.GetInstance().confirmationMenu.isOpen);
		Assert.False(InterfaceManager.GetInstance().informativeMenu.isOpen);

		Row(menu, PotionBuff.Armor).gameObject.SendMessage("Upgrade");
		Assert.False(InterfaceManager.GetInstance().confirmationMenu.isOpen);
		Assert.Equal("Not enough gold for Bolster", InterfaceManager.GetInstance().informativeMenu.bodyLabel.text);
		Assert.Equal(4999u, _player.GetGold());
		Assert.Equal(6, _player.GetPotionInstance().GetBuffRank(PotionBuff.Heal));
		Assert.Equal(0, _player.GetPotionInstance().GetBuffRank(PotionBuff.Armor));
		AssertNoErrors();
	}

	// Pressing the potion button drinks a full potion: it heals a quarter of max health (rank 1) and applies
	// the bought Armor buff; pressed again while empty it does nothing.
	[Fact]
	public void ChargedPotionHealsAndAppliesBuffsAndAnEmptyOneDoesNothing()
	{
		GameObject potionButton = InterfaceManager.GetInstance().HUD.potionCollider.gameObject;
		potionButton.AddComponent<PotionReceiver>();
		_player.GetPotionInstance().UpgradeBuff(PotionBuff.Armor);
		int used = 0;
		_player.onPotionUsedEvent += () => used++;
		_player.TakeDamage(null, _player.Stats.MaxHealth / 2, BaseAbility.DmgType.UNMITIGATABLE);
		int damaged = _player.GetCurrentHealth();
		_player.ChargePotionToFull();

		UICamera.Tap(potionButton);
		StatusEffectManager.GetInstance().Tick(Time.deltaTime);

		int healing = Mathf.RoundToInt(_player.Stats.MaxHealth * 0.25f * (_player.PlayerStats.PotionEffectiveness / 100f));
		Assert.True(healing > 0);
		Assert.Equal(damaged + healing, _player.GetCurrentHealth());
		Assert.True(StatusEffectManager.GetInstance().ActorHasBuff(_player, Buff.BuffType.ARMOR));
		Assert.Equal(1, used);

		UICamera.Tap(potionButton);
		Assert.Equal(damaged + healing, _player.GetCurrentHealth());
		Assert.Equal(1, used);
		AssertNoErrors();
	}

	private VendorMenu_Gypsy OpenGypsy()
	{
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Vendor_Gypsy);
		Assert.Equal(InterfaceManager.MenuType.Vendor_Gypsy, InterfaceManager.GetInstance().currentMenuType);
		return InterfaceManager.GetInstance().vendorMenu_Gypsy;
	}

	private static GypsyWidget_PotionUpgrade Row(VendorMenu_Gypsy menu, PotionBuff buff)
	{
		return menu.vendorTable.children.Select(t => t.GetComponent<GypsyWidget_PotionUpgrade>()).Single(w => w.GetBuff() == buff);
	}
}
