/*
 * Legendary proc that, against a non-null enemy while not on cooldown, rolls the chance scaled by
 * _activateModifier. On success it shows a notification and stuns the enemy with a frozen
 * particle. Nothing here starts the cooldown.
 */
using UnityEngine;

public class LegendaryAbility_Arctic : BaseLegendaryAbility
{
	public LegendaryAbility_Arctic()
	{
		this._activateModifier = 1f;
	}
	
	public override void Activate(CombatActor enemy, float baseActivateChance)
	{
		if(enemy != null && !this._isOnCooldown && SoldaTia.RollForSuccess(baseActivateChance * this._activateModifier)) {
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, ColorBank.LightBlue, Localization.instance.Get("combatText0"));
			StatusEffectManager.GetInstance().AddDebuff(enemy, Debuff.DebuffType.STUN, "Particles/Debuff_Frozen", enemy.transform);
		}
	}
}
