/*
 * Casts an instant acid hit on the owner's current target. OnActivate sets the level's energy
 * cost, damages the target if it is within 10 units, spawns the cast particle and sound, and marks
 * the ability finished in the same call. Level-indexed tables supply the damage multiplier, the
 * energy cost and the cooldown, and the cooldown is applied in OnDeactivate. ShouldBeUsed gives
 * the AI an all-or-nothing score.
 */
using UnityEngine;
using AI;

/// <summary>
/// This ability burns the target with acid when it is within range.
/// </summary>
public class PlayerEnemyAbility_Active_Int_AcidBurn : PlayerEnemyAbility_Active
{
	public PlayerEnemyAbility_Active_Int_AcidBurn(PlayerEnemy owner)
    {
		_abilityStat = AbilStat.INTELLIGENCE;
		_damageType = DmgType.MAGICAL;

		_owner = owner;
		_name = Localization.instance.Get("acidBurn_name");
		_key = "Acid Burn";
		_iconName = "pylon_GUI_icon_AcidBurn";
		_triggerDelay = 0.2f;
		_mvmtSpdMod = 1.0f;
		_atkSpdCoeff = 1.0f;
		_triggerParticleReference = "Particles/Jane_AcidBurn";
		_impactParticleReference = "Particles/Jane_AcidBurn_OnHit";
    }

	public override float DesiredRange { get { return 8.0f; } }
	public override float MaxRange { get { return 10.0f; } }

	/// <summary>
	/// Returns 1 once energy is within 5 of the level's cost and at most 2 seconds of cooldown
	/// remain, else 0. At level 2 the cost is 40, so 35 energy already qualifies.
	/// </summary>
	public override float ShouldBeUsed
	{
		get
		{
			if(_owner.GetCurrentEnergy() >= GetEnergyCost(CurrentLevel) - 5 && _currentCooldown <= 2.0f)
			{
				return 1.0f;
			}
			return 0.0f;
		}
	}

	/// <summary>
	/// Damage multiplier per level. Levels outside 0 to 5 fall back to the level 0 value, as they
	/// do in the other two tables.
	/// </summary>
	private float GetDamageAmount(int breakpoint)
	{
		switch(breakpoint)
		{
			case 0:
			{
				return 1.1f;
			}
			case 1:
			{
				return 1.25f;
			}
			case 2:
			{
				return 1.4f;
			}
			case 3:
			{
				return 1.55f;
			}
			case 4:
			{
				return 1.75f;
			}
			case 5:
			{
				return 2.0f;
			}
			default:
			{
				return 1.1f;
			}
		}
	}

	public int GetEnergyCost(int breakpoint)
	{
		switch(breakpoint)
		{
			case 0:
			{
				return 50;
			}
			case 1:
			{
				return 45;
			}
			case 2:
			{
				return 40;
			}
			case 3:
			{
				return 35;
			}
			case 4:
			{
				return 30;
			}
			case 5:
			{
				return 25;
			}
			default:
			{
				return 50;
			}
		}
	}

	private float GetCooldown(int breakpoint)
	{
		switch(breakpoint)
		{
			case 0:
			{
				return 10.0f;
			}
			case 1:
			{
				return 9.0f;
			}
			case 2:
			{
				return 8.0f;
			}
			case 3:
			{
				return 6.0f;
			}
			case 4:
			{
				return 4.0f;
			}
			case 5:
			{
				return 2.0f;
			}
			default:
			{
				return 10.0f;
			}
		}
	}

	public override void Equip()
	{
		base.Equip();
	}

	public override void Unequip()
	{
		base.Unequip();
	}

	public override void OnActivate()
	{
		// Set before base.OnActivate so that the base call sees this level's cost.
		_energyCost = GetEnergyCost(CurrentLevel);

		base.OnActivate();

		// The hit lands on activation; there is no wait for the trigger delay here.
		HitEnemies();

		ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.chest.position, Quaternion.identity, true, _owner.transform, true);

		AudioManager.GetInstance().PlaySound(_owner.transform, ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_acidBurn_01") as AudioClip, 1.0f, 1.0f, 0.0f);

		// Finishes at once; ActiveTick adds nothing to the base behaviour.
		_isFinished = true;
	}

	public override void ActiveTick(float deltaTime)
	{
		base.ActiveTick(deltaTime);
	}

	public override void OnDeactivate()
	{
		// The level's cooldown is set before base.OnDeactivate, for example 6 seconds at level 3.
		_cooldown = GetCooldown(CurrentLevel);

		base.OnDeactivate();

		// Reset so the next activation starts unfinished.
		_isFinished = false;
	}

	private void HitEnemies()
    {
		// This 10-unit check matches MaxRange.
		if(_owner.DistanceToTarget <= 10.0f)
		{
			OnEnemyHit(_owner.Target);
		}
    }

	private void OnEnemyHit(CombatActor actor)
	{
		// A missing or dead target is skipped. The multiplier comes from the level table, for
		// example 1.55 at level 3.
		if(actor != null && !actor.IsDead())
		{
			bool isCrit = false;
			int dmg = CalculateDamage(GetDamageAmount(CurrentLevel), out isCrit);
			if(actor.WillTakeDamage(_owner, dmg, true, true))
			{
				_owner.OnDamageInflicted(actor, this, ref dmg, isCrit, 1.0f);
				ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, actor.chest, true);
			}
		}
    }
}
