/*
 * Implements a single homing dart. On striking a CombatActor, it puts every enemy within 5 units
 * of that actor to sleep for a duration that grows with level. OnDartImpact itself deals no
 * damage. OnActivate loads the level's energy cost before the base activation and arms a zero
 * trigger delay. ActiveTick shoots on the first tick and finishes on the next. The dart's
 * collision callback sends actors to OnDartImpact and anything else to the owner's breakable
 * smashing. OnDeactivate sets the level's cooldown before the base deactivation.
 */
using UnityEngine;

public class PlayerAbility_Active_Dex_SleepingDart : PlayerAbility_Active
{
	public PlayerAbility_Active_Dex_SleepingDart(PlayerActor owner)
	{
        _abilityStat = AbilStat.DEXTERITY;
        _damageType = DmgType.PHYSICAL;

		_owner = owner;
		_minimumLevelRequired = 7;
		_name = Localization.instance.Get("sleepingDart_name");
        _key = "Sleeping Dart";
		_iconName = "pylon_GUI_icon_sleepingDart";
		_animationName = "Throw";
		_triggerDelay = 0f;
		// Starting cooldown. OnDeactivate overwrites it with the level table's value, from 15 down
		// to 10.
		_cooldown = 10f;
		_wpnDmgMod = 0f;
		// Starting cost. OnActivate overwrites it with the level table's value, from 50 down to
		// 25.
		_energyCost = 35;
		_mvmtSpdMod = 1f;
        _atkSpdCoeff = 1f;
        _triggerParticleReference = "Particles/Jane_SleepingDart";
        _impactParticleReference = "Particles/Jane_SleepingDart_Impact";
	}

    public override string Description
    {
        get { return Localization.instance.Get("sleepingDart_desc"); }
    }

    public override string ModifiedByAmount
    {
        // Dexterity × 0.02 shown with one decimal, so 50 Dexterity reads "(+1.0%)".
        get { return "(+" + (_owner.Stats.Dexterity * 0.02f).ToString("F1") + "%)"; }
    }

    public override string Header1_Title
    {
        get { return Localization.instance.Get("abilityAdditionalDmg"); }
    }

    public override string Header1_Current
    {
        // Fixed text at every level.
        get { return _unlocked ? "50%" : "---"; }
    }

    public override string Header1_Upgrade
    {
        get { return !IsFullyUpgraded ? "50%" : "N/A"; }
    }

    public override string Header2_Title
    {
        get { return Localization.instance.Get("abilityRange"); }
    }

    public override string Header2_Current
    {
        get { return _unlocked ? Localization.instance.Get("abilRange_long") : "---"; }
    }

    public override string Header2_Upgrade
    {
        get { return !IsFullyUpgraded ? Localization.instance.Get("abilRange_long") : "N/A"; }
    }

    public override string Header3_Title
    {
        get { return Localization.instance.Get("abilityRadius"); }
    }

    public override string Header3_Current
    {
        // The radius label is always small. The radius actually used is 5 units, set in
        // OnDartImpact.
        get { return _unlocked ? Localization.instance.Get("abilRadius_small") : "---"; }
    }

    public override string Header3_Upgrade
    {
        get { return !IsFullyUpgraded ? Localization.instance.Get("abilRadius_small") : "N/A"; }
    }

    public override string Header4_Title
    {
        get { return Localization.instance.Get("abilitySleepDuration"); }
    }

    public override string Header4_Current
    {
        // Sleep seconds with one decimal, for example level 2 shows "7.0".
        get { return _unlocked ? GetSleepDuration(CurrentLevel).ToString("F1") : "---"; }
    }

    public override string Header4_Upgrade
    {
        get 
        {
            if (!IsFullyUpgraded)
            {
                // Highlighted green whenever a next level exists, since every step in the table
                // adds a second.
                if (GetSleepDuration(NextLevel) > GetSleepDuration(CurrentLevel))
                    return "[00FF00]" + GetSleepDuration(NextLevel).ToString("F1") + "[-]";
                else
                    return GetSleepDuration(NextLevel).ToString("F1");
            }
            else
                return "N/A";
        }
    }

    public override string Header6_Current
    {
        get { return _unlocked ? GetEnergyCost(CurrentLevel).ToString() : "---"; }
    }

    public override string Header6_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetEnergyCost(NextLevel) < GetEnergyCost(CurrentLevel))
                    return "[00FF00]" + GetEnergyCost(NextLevel).ToString() + "[-]";
                else
                    return GetEnergyCost(NextLevel).ToString();
            }
            else
                return "N/A";
        }
    }

    public override string Header7_Current
    {
        get { return _unlocked ? GetCooldown(CurrentLevel).ToString() : "---"; }
    }

    public override string Header7_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetCooldown(NextLevel) < GetCooldown(CurrentLevel))
                    return "[00FF00]" + GetCooldown(NextLevel).ToString() + "[-]";
                else
                    return GetCooldown(NextLevel).ToString();
            }
            else
                return "N/A";
        }
    }

    /// <summary>
    /// Sleep length in seconds, rising by 1 per level from 5 to 10. Unknown levels fall back to 5.
    /// </summary>
    public float GetSleepDuration(int breakpoint)
    {
        // level 1 2 3 4 5 6
        switch (breakpoint)
        {
            case 0:
                return 5f;
            case 1:
                return 6f;
            case 2:
                return 7f;
            case 3:
                return 8f;
            case 4:
                return 9f;
            case 5:
                return 10f;
            default:
                return 5f;
        }
    }

    /// <summary>
    /// Energy per throw, falling by 5 per level from 50 to 25. Unknown levels cost 50.
    /// </summary>
    public int GetEnergyCost(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 50;
            case 1:
                return 45;
            case 2:
                return 40;
            case 3:
                return 35;
            case 4:
                return 30;
            case 5:
                return 25;
            default:
                return 50;
        }
    }

    /// <summary>
    /// Cooldown seconds, falling by 1 per level from 15 to 10. Unknown levels get 15.
    /// </summary>
    public float GetCooldown(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 15f;
            case 1:
                return 14f;
            case 2:
                return 13f;
            case 3:
                return 12f;
            case 4:
                return 11f;
            case 5:
                return 10f;
            default:
                return 15f;
        }
    }

	/// <summary>
	/// Only forwards to base.Equip.
	/// </summary>
	public override void Equip()
	{
		base.Equip();
	}

    ////

	public override void OnActivate()
	{
        // Refreshed from the level table before base.OnActivate, replacing the constructor's 35.
        _energyCost = GetEnergyCost(CurrentLevel);

		base.OnActivate();

		_owner.SheatheWeapons();

		// The throw animation runs at a fixed speed of 3, not scaled by AbilitySpeed.
		_owner.AnimationComponent[_animationName].speed = 3f;
		_owner.AnimationComponent.CrossFade(_animationName, 0.2f);

		_currentTriggerDelay = _triggerDelay;

		_isFinished = false;
	}

    public override void OnDeactivate()
    {
        _cooldown = GetCooldown(CurrentLevel);

        base.OnDeactivate();
        _triggered = false;
    }

	public override void ActiveTick(float deltaTime)
	{
		if (!_isFinished)
		{
			if (_currentTriggerDelay <= 0f)
			{
				// The first tick after the delay shoots. The next tick sees _triggered and
				// finishes, so a cast takes two ticks.
				if (!_triggered)
				{
					ShootDart();

                    _triggered = true;
				}
				else
				{
					_isFinished = true;
					return;
				}
			}
			else
				_currentTriggerDelay -= deltaTime;
		}
	}

	private void ShootDart()
	{
        AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_sleepingDart_toss_01"), 1f, 1f, 0f);

        CombatActor _enemy = ActorManager.GetInstance().GetEnemyBestLineOfSight(_owner.transform.position, _owner.transform.forward, 0.5f);
        // The homing target is the chosen enemy's chest, or null when GetEnemyBestLineOfSight
        // finds no enemy.
        Transform _target = _enemy != null ? _enemy.chest : null;
        // Homing factor 0.7 at speed 24, launched from the chest position with no forward offset.
        ProjectileManager.LaunchHomingProjectile(_target, 0.7f, _owner.chest.position, Quaternion.LookRotation(_owner.transform.forward), _triggerParticleReference, _owner.transform.forward, 24f, new DelegateBank.Void_GameObject(OnTriggerCollision), false, Constants.PLAYER_ATTACK_LAYER);
	}

    /// <summary>
    /// Actors go to OnDartImpact. Anything else has its BreakableObject component handed to
    /// SmashBreakable.
    /// </summary>
    protected void OnTriggerCollision(GameObject obj)
    {
        if (obj.GetComponent<CombatActor>())
        {
            OnDartImpact(obj.GetComponent<CombatActor>());
        }
        else
        {
            OnBreakableObjectHit(obj.GetComponent<BreakableObject>());
        }
    }

	private void OnDartImpact(CombatActor actor)
	{
		if (actor)
        {
            // The impact effect and sound play at the struck actor before the sleep spreads.
            ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, null, true);
            AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_sleepingDart_impact_01"), 1f, 1f, 0f);

			// Every enemy within 5 units of the struck actor's position is collected for the
			// sleep.
			CombatActor[] enemiesHit = ActorManager.GetInstance().GetAllEnemiesInRange(actor.transform.position, 5f);

			for (int f = 0; f < enemiesHit.Length; f++)
			{
                // This AddDebuff overload takes no owner. The duration is read from the level at
                // impact time.
                StatusEffectManager.GetInstance().AddDebuff(enemiesHit[f], Debuff.DebuffType.SLEEP, GetSleepDuration(CurrentLevel), null, null);
			}
		}
	}

    protected void OnBreakableObjectHit(BreakableObject obj)
    {
        _owner.SmashBreakable(obj);
    }
}
