/*
 * Base for chance-triggered legendary effects. A subclass can set _isOnCooldown and run
 * CooldownRoutine, which clears the flag after _internalCooldown seconds. ResetCooldown clears it
 * at once.
 */
using System.Collections;
using UnityEngine;

public abstract class BaseLegendaryAbility : BaseAbility
{
	protected float _activateModifier = 0f;
	protected float _internalCooldown = 0f;
	protected bool _isOnCooldown = false;
	
	public abstract void Activate(CombatActor enemy, float baseActivateChance);
	
	protected IEnumerator CooldownRoutine()
	{
		this._isOnCooldown = true;
		yield return new WaitForSeconds(this._internalCooldown);
		this._isOnCooldown = false;
	}
	
	public void ResetCooldown()
	{
		this._isOnCooldown = false;
	}
}
