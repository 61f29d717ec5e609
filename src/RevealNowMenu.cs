/*
 * Lets the player pay royal coins to reveal the loot cache early, or buy one of two randomly
 * rolled items. Open pops itself when the cache is empty; otherwise it fills any empty item slot
 * and shows the prices. Rolled items stay in _item1 and _item2 across openings and are replaced
 * only when bought, since a purchase clears the slot and InitializeItems rolls a new one. Any
 * purchase the player cannot afford opens the dynamic in-app menu instead.
 */
using UnityEngine;

public class RevealNowMenu : BaseMenu 
{
	public UILabel costLabel;
	
	// item panels
	public GameObject itemParent1;
	public GameObject itemParent2;
	public CurrentlyEquippedWidget equipment1;
	public CurrentlyEquippedWidget equipment2;
	public InventoryGemWidget gem1;
	public InventoryGemWidget gem2;
	public UILabel item1CostLabel;
	public UILabel item2CostLabel;
	
	// items
	private InvBaseItem _item1;
	private InvBaseItem _item2;
	
	public override HeadsUpDisplay.HudPiece[] hudPiecesToShowWhileOpen 
	{ 
		get { return new HeadsUpDisplay.HudPiece[] { HeadsUpDisplay.HudPiece.TreasureChests, HeadsUpDisplay.HudPiece.Currency }; } 
	}
	
	public override void Open()
	{
		// With an empty cache the menu pops itself instead of opening, so nothing is rolled or
		// shown.
		if(ActorManager.Player.lootCache.numItemsInCache > 0)
		{
			InitializeItems();
			
			costLabel.text = "x " + Constants.REVEAL_LOOT_ROYALCOIN_COST.ToString("N0");
			base.Open();
		}
		else
		{
			InterfaceManager.GetInstance().PopMenu();
		}
	}
	/// <summary>
	/// Rolls only for null slots, so a displayed item keeps its price until bought. The widget
	/// matching the rolled type, gem or equipment, is shown, and both are hidden for any other
	/// type; the price label is set either way.
	/// </summary>
	void InitializeItems()
	{
		if( _item1 == null )
		{
			itemParent1.SetActive(true);
			_item1 = GetRandomItem();
			item1CostLabel.text = "x " + GetItemRoyalCoinCost(_item1).ToString("N0");
			if(_item1 is InvGem)
			{
				gem1.gameObject.SetActive(true);
				equipment1.gameObject.SetActive(false);
				gem1.Initialize(_item1 as InvGem);
			}
			else if(_item1 is InvEquipmentItem)
			{
				equipment1.gameObject.SetActive(true);
				gem1.gameObject.SetActive(false);
				equipment1.UpdateDisplay(_item1 as InvEquipmentItem);
			}
			else
			{
				equipment1.gameObject.SetActive(false);
				gem1.gameObject.SetActive(false);
			}
		}
		
		if( _item2 == null )
		{
			itemParent2.SetActive(true);
			_item2 = GetRandomItem();
			item2CostLabel.text = "x " + GetItemRoyalCoinCost(_item2).ToString("N0");
			if(_item2 is InvGem)
			{
				gem2.gameObject.SetActive(true);
				equipment2.gameObject.SetActive(false);
				gem2.Initialize(_item2 as InvGem);
			}
			else if(_item2 is InvEquipmentItem)
			{
				equipment2.gameObject.SetActive(true);
				gem2.gameObject.SetActive(false);
				equipment2.UpdateDisplay(_item2 as InvEquipmentItem);
			}
			else
			{
				equipment2.gameObject.SetActive(false);
				gem2.gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Picks one of three item types with equal weights, then rolls that type at a capped level
	/// with a randomly rolled quality.
	/// </summary>
	InvBaseItem GetRandomItem()
	{
		// generate a random array of weights, 1/3 for each
		float[] weightsArray = new float[3]{  1.0f, 
			1.0f, 
			1.0f
		};
		
		// randomly pick whether we want it to be a gem, armor, or held item
		/*		0 = gem, 
				1 = armor, 
				2 = held item			*/
		int itemType = AI.FuzzyLogic.ChooseState(3, weightsArray, true);
		
		// The level is the player's level plus INAPP_ITEM_LEVEL_DIFFERENCE, clamped by Min so it
		// never exceeds MAX_PLAYER_LEVEL.
		int itemLevel = Mathf.Min(ActorManager.Player.Stats.CurrentLevel + Constants.INAPP_ITEM_LEVEL_DIFFERENCE, Constants.MAX_PLAYER_LEVEL);
		LootManager.ItemQuality quality = LootManager.RollForQuality_Random_NoCommonOrMagic();
		
		InvBaseItem rolledItem = null;
		
		// Type 0 rolls a gem with SocketType.None, type 1 an armour item, and any other result a
		// held item.
		if( itemType == 0 )
		{
			rolledItem = LootManager.RollNewGem(itemLevel, quality, LootManager.SocketType.None);
		}
		else if( itemType == 1 )
		{
			rolledItem = LootManager.RollNewArmorItem(itemLevel, quality);
		}
		else
		{
			rolledItem = LootManager.RollNewHeldItem(itemLevel, quality);
		}
		
		return rolledItem;
	}
	/// <summary>
	/// Magic, Rare, Epic and Legendary each map to a price constant, and any other quality costs 0.
	/// </summary>
	int GetItemRoyalCoinCost(InvBaseItem item)
	{
		switch(item.quality)
		{
		case LootManager.ItemQuality.Magic:
			return Constants.MAGIC_ITEM_COST;
		case LootManager.ItemQuality.Rare:
			return Constants.RARE_ITEM_COST;
		case LootManager.ItemQuality.Epic:
			return Constants.EPIC_ITEM_COST;
		case LootManager.ItemQuality.Legendary:
			return Constants.LEGENDARY_ITEM_COST;
		default:
			return 0;
		}
	}
	/// <summary>
	/// Only after the coin check passes does it log the identified_early event through Flurry, take
	/// the reveal price and push the claim-loot menu.
	/// </summary>
	void IdentifyLoot()
	{
		if( ActorManager.Player.HasEnoughRoyalCoins( Constants.REVEAL_LOOT_ROYALCOIN_COST ) )
		{
			FlurryAndroid.logEvent("identified_early");
			ActorManager.Player.RemoveRoyalCoins(Constants.REVEAL_LOOT_ROYALCOIN_COST);
			InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.ClaimLootCache, null, null);
		}
		else
		{
			InterfaceManager.GetInstance().inAppMenu_dynamic.headerLabel.text = Localization.instance.Get("revealNow_inAppHeader");
			InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.InApp_Dynamic, null, null);
		}
	}
	void CancelIdentify()
	{
		InterfaceManager.GetInstance().PopMenu();
	}
	void BuyItem1()
	{
		// The int price is cast to uint for the coin calls. The item is picked up and the slot
		// cleared before InitializeItems runs, so only this slot is rolled again.
		if( ActorManager.Player.HasEnoughRoyalCoins( (uint)GetItemRoyalCoinCost(_item1) ) )
		{
			ActorManager.Player.RemoveRoyalCoins((uint)GetItemRoyalCoinCost(_item1));
			ActorManager.Player.PickUpItem(_item1, true);
			_item1 = null;
			InitializeItems();
		}
		else
		{
			InterfaceManager.GetInstance().inAppMenu_dynamic.headerLabel.text = Localization.instance.Get("revealNow_inAppHeader");
			InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.InApp_Dynamic, null, null);
		}
	}
	void BuyItem2()
	{
		// Same flow as BuyItem1, for the second slot.
		if( ActorManager.Player.HasEnoughRoyalCoins( (uint)GetItemRoyalCoinCost(_item2) ) )
		{
			ActorManager.Player.RemoveRoyalCoins((uint)GetItemRoyalCoinCost(_item2));
			ActorManager.Player.PickUpItem(_item2, true);
			_item2 = null;
			InitializeItems();
		}
		else
		{
			InterfaceManager.GetInstance().inAppMenu_dynamic.headerLabel.text = Localization.instance.Get("revealNow_inAppHeader");
			InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.InApp_Dynamic, null, null);
		}
	}
}
