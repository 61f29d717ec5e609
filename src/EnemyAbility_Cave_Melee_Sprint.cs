/// <summary>
/// Gives the owner a SPRINT buff through StatusEffectManager on activation and marks itself
/// finished in the same call. It uses no animation, delay, target or damage, and the 8 s _cooldown
/// is its only timing value.
/// </summary>
public class EnemyAbility_Cave_Melee_Sprint : EnemyAbility_Active
{
	public EnemyAbility_Cave_Melee_Sprint(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_name = "Tail Swipe";
		_triggerDelay = 0.3333333f;
		_cooldown = 8f;
		_wpnDmgMod = 1.45f;
		_description = null;
		_animationName = null;
		_atkSpdCoeff = 1f;
		_triggerParticleReference = null;
		_impactParticleReference = null;
	}

	public override void OnActivate()
	{
		base.OnActivate();
		StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.SPRINT);
		_isFinished = true;
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;
	}
}
