/*
 * Offers a stamina refill for a fixed royal-coin price. Open shows the cost, and RefillStamina
 * either charges the player, refills and pops the menu, or, when coins are short, opens the
 * dynamic in-app menu with a refill header.
 */
using UnityEngine;

public class RefillStaminaMenu : BaseMenu 
{
	public UILabel costLabel;
	
	public override HeadsUpDisplay.HudPiece[] hudPiecesToShowWhileOpen 
	{ 
		get { return new HeadsUpDisplay.HudPiece[] { HeadsUpDisplay.HudPiece.TreasureChests, HeadsUpDisplay.HudPiece.Currency }; } 
	}
	
	public override void Open()
	{
		costLabel.text = "x " + Constants.REFILL_STAMINA_ROYALCOIN_COST.ToString("N0");
		
		base.Open();
	}
	
	void RefillStamina()
	{
		if( ActorManager.Player.HasEnoughRoyalCoins(Constants.REFILL_STAMINA_ROYALCOIN_COST) )
		{
			ActorManager.Player.RemoveRoyalCoins(Constants.REFILL_STAMINA_ROYALCOIN_COST);
			ActorManager.Player.RefillStamina();
			InterfaceManager.GetInstance().PopMenu();
		}
		else
		{
			// The header is set before the push so the shared in-app menu opens with this menu's
			// message.
			InterfaceManager.GetInstance().inAppMenu_dynamic.headerLabel.text = Localization.instance.Get("refillStamina_inAppHeader");
			InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.InApp_Dynamic, null, null);
		}
	}
	void CloseMenu()
	{
		InterfaceManager.GetInstance().PopMenu();
	}
}
