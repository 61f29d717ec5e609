/*
 * Legendary proc that, on a successful roll against an Enemy that is not a boss, shows a
 * notification and calls InstaGib(true) on it. The conditions are checked left to right, so the
 * chance is rolled before the type and difficulty checks.
 */
using UnityEngine;

public class LegendaryAbility_Destroyer : BaseLegendaryAbility
{
	public LegendaryAbility_Destroyer()
	{
		this._activateModifier = 1f;
	}
	
	public override void Activate(CombatActor enemy, float baseActivateChance)
	{
		if(enemy != null && !this._isOnCooldown && SoldaTia.RollForSuccess(baseActivateChance * this._activateModifier) && enemy is Enemy && ((Enemy)enemy).difficulty != Enemy.EnemyDifficulty.Boss) {
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, Color.yellow, Localization.instance.Get("combatText1"));
			((Enemy)enemy).InstaGib(true);
		}
	}
}
