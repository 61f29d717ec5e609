/*
 * Legendary proc that, on a successful roll, resets all of the player's cooldowns and shows a
 * notification. It has no cooldown check and ignores the enemy argument.
 */
using UnityEngine;

public class LegendaryAbility_Juggernaut : BaseLegendaryAbility
{
	public LegendaryAbility_Juggernaut()
	{
		this._activateModifier = 1f;
	}
	
	public override void Activate(CombatActor enemy, float baseActivateChance)
	{
		if(SoldaTia.RollForSuccess(baseActivateChance * this._activateModifier)) {
			ActorManager.Player.ResetAllCooldowns();
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, ColorBank.Orange, Localization.instance.Get("combatText4"));
		}
	}
}
