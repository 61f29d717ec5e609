/*
 * Legendary proc that, on a successful roll, gives the player an ATTACK_SPEED buff (passing 6 to
 * AddBuff) and shows a notification. It has no cooldown check and ignores the enemy argument.
 */
using UnityEngine;

public class LegendaryAbility_Frenzy : BaseLegendaryAbility
{
	public LegendaryAbility_Frenzy()
	{
		this._activateModifier = 1f;
	}
	
	public override void Activate(CombatActor enemy, float baseActivateChance)
	{
		if(SoldaTia.RollForSuccess(baseActivateChance * this._activateModifier)) {
			StatusEffectManager.GetInstance().AddBuff(ActorManager.Player, Buff.BuffType.ATTACK_SPEED, 6f);
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, Color.red, Localization.instance.Get("combatText3"));
		}
	}
}
