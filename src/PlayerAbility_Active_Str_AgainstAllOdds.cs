/*
 * Turns the ability into an instant buff that can only be cast at half health or less, and builds
 * the text for its tooltip. OnActivate spends the energy for the current level and calls
 * TriggerBuff once per trigger. TriggerBuff plays the sound, adds a timed damage buff and a timed
 * healing-bomb buff to the owner, and sets _success. OnDeactivate hands back to the base class
 * only after that flag is set. The Header properties read the same breakpoint tables that
 * activation uses.
 */
using UnityEngine;

/*-----------------------------------
 *         AGAINST ALL ODDS
 * ----------------------------------*/

public class PlayerAbility_Active_Str_AgainstAllOdds : PlayerAbility_Active 
{
    //Data
    private const float DURATION = 5f;
    private const float HEALTH_RETURN = 0.15f;
    /// <summary>
    /// Set only by TriggerBuff. Until the first buff fires, OnDeactivate skips base.OnDeactivate
    /// and leaves _triggered as it is.
    /// </summary>
    private bool _success;

	//CTOR
	public PlayerAbility_Active_Str_AgainstAllOdds(PlayerActor owner) 
	{
		//Ability params
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.NONE;
		_owner = owner;
		_minimumLevelRequired = 8;
		
		//Localized Name, description
		_name = Localization.instance.Get("againstAllOdds_name");
		_key = "Against All Odds";
		_iconName = "pylon_GUI_icon_AgainstAllOdds";
        _triggerDelay = 0;
        _cooldown = 30;
		
		//Buffs/Debuffs
		_mvmtSpdMod = 1.0F;
		_atkSpdCoeff = 1.0F;
        _triggerParticleReference = "Particles/Jane_AgainstAllOdds";
        _impactParticleReference = "Particles/Jane_AgainstAllOdds_Heal";
	    _statCoefficient = .1f;
	}

    public override bool CanUseAbility
    {
        // The owner can use the ability only at or below half of max health. For example, with
        // MaxHealth 400 it becomes usable at 200 health or less, on top of whatever the base class
        // requires.
        get { return base.CanUseAbility && _owner.GetCurrentHealth() <= _owner.Stats.MaxHealth * .5f; }
    }

    public override string Description
    {
        get
        {
            return Localization.instance.Get("againstAllOdds_desc");
        }
    }

    public override string ModifiedByAmount
    {
        // Shows only the Strength part of the buff, using the same coefficient as TriggerBuff. For
        // example, Strength 45 shows "(+4.5%)".
        get { return "(+" + (_owner.Stats.Strength*_statCoefficient).ToString("F1") + "%)"; }
    }

    public override string Header1_Title
    {
        get { return Localization.instance.Get("abilityWeaponDmg"); }
    }

    public override string Header1_Current
    {
        get { return _unlocked ? GetDamageAmount(CurrentLevel).ToString("N0") + "%" : "---"; }
    }

    public override string Header1_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                // Wraps the next level's value in NGUI green colour markup ([00FF00]…[-]) only
                // when it is strictly higher. Equal values stay plain.
                if (GetDamageAmount(NextLevel) > GetDamageAmount(CurrentLevel))
                {
                    return "[00FF00]" + GetDamageAmount(NextLevel).ToString("N0") + "%[-]";
                }
                else
                {
                    return GetDamageAmount(NextLevel).ToString("N0") + "%";
                }
            }
            return "N/A";
        }
    }

    public override string Header2_Title
    {
        get { return Localization.instance.Get("abilityDuration"); }
    }

    public override string Header2_Current
    {
        get { return _unlocked ? DURATION.ToString("F1") : "---"; }
    }

    public override string Header2_Upgrade
    {
        get
        {
            return !IsFullyUpgraded ? DURATION.ToString("F1") : "N/A";
        }
    }
    public override string Header3_Title
    {
        get { return Localization.instance.Get("abilityHealthReturn"); }
    }

    public override string Header3_Current
    {
        get { return _unlocked ? (HEALTH_RETURN*100).ToString("N0") + "%" : "---"; }
    }

    public override string Header3_Upgrade
    {
        get
        {
            return !IsFullyUpgraded ? (HEALTH_RETURN*100).ToString("N0") + "%" : "N/A"; 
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
                {
                    return "[00FF00]" + GetEnergyCost(NextLevel).ToString() + "[-]";
                }
                else
                {
                    return GetEnergyCost(NextLevel).ToString();
                }
            }
            return "N/A";
        }
    }

    public override string Header7_Current
    {
        get { return _unlocked ? _cooldown.ToString("F1") : "---"; }
    }

    public override string Header7_Upgrade
    {
        get
        {
            return !IsFullyUpgraded ? _cooldown.ToString("F1") : "N/A";
        }
    }

    /// <summary>
    /// Maps the upgrade breakpoint 0..5 to a flat damage bonus that rises by 10 per level, from 50
    /// to 100. Any other breakpoint falls back to the level-0 value of 50.
    /// </summary>
    private float GetDamageAmount(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 50;
            case 1:
                return 60;
            case 2:
                return 70;
            case 3:
                return 80;
            case 4:
                return 90;
            case 5:
                return 100;
        }
        return 50;
    }

    /// <summary>
    /// Energy cost falls by 5 per breakpoint, from 50 to 25. Out-of-range breakpoints fall back to
    /// 50.
    /// </summary>
    private int GetEnergyCost(int breakpoint)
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
        }
        return 50;
    }

    public override void Equip()
    {
        base.Equip();
    }

    //Behaviors
    public override void OnActivate()
    {
        _owner.DrawWeapons();
        // The guard keeps a repeated activation from charging energy or stacking buffs again while
        // _triggered is still set. DrawWeapons above runs either way.
        if (!_triggered)
        {
            // The level's cost is stored before base.OnActivate runs, so the cost for the current
            // level is in place when the base class handles activation.
            _energyCost = GetEnergyCost(CurrentLevel);
            base.OnActivate();
           
            TriggerBuff();
            _triggered = true;
        }
        // The ability has no active phase and is marked finished on every call, including when the
        // guard above skipped the buff.
        _isFinished = true;
    }

    public override void OnDeactivate()
    {
        if (_success)
        {
            // base.OnDeactivate runs and _triggered is cleared only after TriggerBuff has set
            // _success.
            base.OnDeactivate();
            _triggered = false;
        }
    }

    private void TriggerBuff()
    {
        AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Str Abilities/Jane_Ability_sfx_againstAllOdds_01"), 1, 1, 0);
        // The table bonus plus the Strength share. For example, level 2 (70) with Strength 45
        // gives 70 + 4.5 = 74.5, passed as the Damage affix amount for DURATION seconds.
        float amount = GetDamageAmount(CurrentLevel) + (_owner.Stats.Strength * _statCoefficient);
        StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("AgainstAllOdds_Damage", _owner, DURATION, LootManager.AffixType.Damage, amount, true, _triggerParticleReference, _owner.transform));

        // The second buff uses the same duration and passes HEALTH_RETURN (0.15, shown as 15% in
        // the tooltip) along with the heal particle.
        StatusEffectManager.GetInstance().AddBuff(new Buff_HealingBomb("AgainstAllOdds_HealBomb", _owner, DURATION, HEALTH_RETURN, _impactParticleReference, _owner.transform));
        _success = true;
    }

   
}
