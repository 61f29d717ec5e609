/*
 * Legendary proc that, on a successful roll, heals the player for half its maximum health and
 * shows a notification. Example: 301 max health gives 150.5, which RoundToInt rounds to the even
 * number 150.
 */
using UnityEngine;

public class LegendaryAbility_Remedy : BaseLegendaryAbility
{
	public LegendaryAbility_Remedy()
	{
		this._activateModifier = 1f;
	}
	
	public override void Activate(CombatActor enemy, float baseActivateChance)
	{
		if(SoldaTia.RollForSuccess(baseActivateChance * this._activateModifier)) {
			int healAmt = Mathf.RoundToInt(ActorManager.Player.Stats.MaxHealth * 0.5f);
			ActorManager.Player.ReceiveHealing(ActorManager.Player, healAmt, false);
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, Color.green, Localization.instance.Get("combatText5"));
		}
	}
}
