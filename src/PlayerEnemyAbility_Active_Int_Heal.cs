/*
 * Heals the owner by a share of its maximum health. OnActivate sets the level's energy cost and
 * plays the stance's cast clip, ActiveTick runs TriggerHeal once, and the ability finishes when
 * the clip stops playing. ShouldBeUsed scores the heal from the owner's health when energy and
 * cooldown allow it.
 */
using UnityEngine;
using AI;

/// <summary>
/// This ability triggers a heal on the controlling actor.
/// </summary>
public class PlayerEnemyAbility_Active_Int_Heal : PlayerEnemyAbility_Active
{
	public PlayerEnemyAbility_Active_Int_Heal(PlayerEnemy owner)
    {
		_abilityStat = AbilStat.INTELLIGENCE;
		_damageType = DmgType.NONE;

		_owner = owner;
		_name = Localization.instance.Get("heal_name");
		_key = "Heal";
		_iconName = "pylon_GUI_icon_Heal";
		_animationName = "DW_Cast";
		_triggerDelay = 0.0f;
		_cooldown = 15.0f;
		_mvmtSpdMod = 1.0f;
		_atkSpdCoeff = 2.0f;
		_triggerParticleReference = "Particles/Jane_Heal";
		_impactParticleReference = null;

		// Intelligence scaling used by TriggerHeal, which divides it by 100, so each point of
		// Intelligence adds 0.0001 of max health.
		_statCoefficient = 0.01f;
    }

	public override float DesiredRange { get { return MaxRange; } }
	public override float MaxRange { get { return 20.0f; } }

	public override float ShouldBeUsed
	{
		get
		{
			// Passes only when energy is within 5 of the level's cost and at most 2 seconds of
			// cooldown remain. The score then comes from FuzzyLogic.IsItMin over current health,
			// with bounds at 25% and 85% of max health, which are 250 and 850 for 1000 max health.
			if(_owner.GetCurrentEnergy() >= GetEnergyCost(CurrentLevel) - 5 && _currentCooldown <= 2.0f)
			{
				return FuzzyLogic.IsItMin(_owner.GetCurrentHealth(), _owner.PlayerEnemyStats.MaxHealth * 0.25f, _owner.PlayerEnemyStats.MaxHealth * 0.85f, true);
			}
			return 0.0f;
		}
	}

	/// <summary>
	/// Base fraction of max health healed per level, from 0.2 at level 0 to 0.5 at level 5; other
	/// levels fall back to 0.2.
	/// </summary>
	private float GetHealAmount(int breakpoint)
	{
		switch(breakpoint)
		{
			case 0:
				{
					return 0.2f;
				}
			case 1:
				{
					return 0.25f;
				}
			case 2:
				{
					return 0.3f;
				}
			case 3:
				{
					return 0.35f;
				}
			case 4:
				{
					return 0.4f;
				}
			case 5:
				{
					return 0.5f;
				}
			default:
				{
					return 0.2f;
				}
		}
	}

	/// <summary>
	/// Energy cost per level, from 50 down to 25, with other levels falling back to 50. The
	/// cooldown stays at the constructor's fixed 15 seconds.
	/// </summary>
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

	public override void OnActivate()
	{
		// Set before base.OnActivate so that the base call sees this level's cost.
		_energyCost = GetEnergyCost(CurrentLevel);
		base.OnActivate();
		
		if(_owner.PlayerEnemyStats.IsDualWielding)
		{
			_animationName = "DW_Cast";
		}
		else if(_owner.PlayerEnemyStats.IsUsingSwordAndShield)
		{
			_animationName = "1H_Cast";
		}
		else if(_owner.PlayerEnemyStats.IsUsingTwoHander)
		{
			_animationName = "2H_Cast";
		}

		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		_owner.AnimationComponent.CrossFade(_animationName, 0.2f);
		// Not scaled by AbilitySpeed. With a delay of 0, the heal fires on the first ActiveTick.
		_currentTriggerDelay = _triggerDelay;
		_isFinished = false;
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();

		// Cleared so the next activation heals again.
		_triggered = false;
	}

	public override void ActiveTick(float deltaTime)
	{
		if(_currentTriggerDelay <= 0.0f)
		{
			if(!_triggered)
			{
				_triggered = true;
				TriggerHeal();
			}
			else if(!_owner.AnimationComponent.IsPlaying(_animationName))
			{
				// Finishing waits for the clip to stop, not for a normalized-time threshold.
				_isFinished = true;
			}
		}
		else
		{
			_currentTriggerDelay -= deltaTime;
		}
	}

	private void TriggerHeal()
	{
		// For example, level 2 gives 0.3, and 50 Intelligence adds 50 * 0.01 / 100 = 0.005, for
		// 0.305. With 1000 max health, RoundToInt gives 305.
		float healPercent = GetHealAmount(CurrentLevel) + _owner.Stats.Intelligence * _statCoefficient / 100.0f;
		int healAmount = Mathf.RoundToInt(_owner.Stats.MaxHealth * healPercent);

		// The owner is both the healer and the one healed.
		_owner.ReceiveHealing(_owner, healAmount, false);
		ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.transform.position, Quaternion.identity, true, _owner.transform, true);

		AudioManager.GetInstance().PlaySound(_owner.transform, ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_heal_01") as AudioClip, 1.0f, 1.0f, 0.0f);
	}
}
