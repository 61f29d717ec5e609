/*
 * Holds a player's refillable potion: a pool of float charges that fills through Charge or
 * FullyCharge and drains by a fixed cost per Consume, plus a rank from 0 to MAX_BUFF_RANK for each
 * PotionBuff. Consume spends the cost, refreshes the HUD gauge and calls ActivateBuff.
 * ActivateBuff turns each nonzero rank into area damage, a stun, a timed buff or an instant
 * effect, using the per-rank lookup tables below. SetOwner must be called before a use has any
 * effect, because ActivateBuff returns early without an owner. Only the twelve ranks are
 * serialized or copied; charges, bonus capacity and owner start fresh.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class InvRechargeablePotion : ISerializable
{
	/// <summary>
	/// None sits at -1 so the twelve real buffs number from 0. Every switch below sends None to its
	/// default branch.
	/// </summary>
	public enum PotionBuff
	{
		None = -1,
		Heal,
		Sprint,
		Armor,
		Evade,
		Crit,
		AoE,
		Stun,
		Energy,
		Cooldown,
		Strength,
		Dexterity,
		Intelligence
	}

	/// <summary>
	/// Upper bound for every buff rank.
	/// </summary>
	public const int MAX_BUFF_RANK = 6;

	/// <summary>
	/// Charges added per Charge call before the multiplier. With the default cost of 14, an
	/// unmultiplied pool needs seven calls to go from empty to one use.
	/// </summary>
	private const float POTION_RECHARGE_RATE = 2f;

	private PlayerActor _owner;

	/// <summary>
	/// Base capacity; the real ceiling is this plus _bonusCharges. With the default cost of 14 it
	/// holds exactly one use.
	/// </summary>
	private float _maxCharges = 14f;

	/// <summary>
	/// Starts at 0, so a new, copied or deserialized potion is empty until charged.
	/// </summary>
	private float _chargesRemaining;

	/// <summary>
	/// Cost of one use; bonus uses are also counted in multiples of it.
	/// </summary>
	private float _chargesConsumedOnUse = 14f;

	private float _rechargeRate = POTION_RECHARGE_RATE;

	/// <summary>
	/// Extra capacity on top of _maxCharges, kept as charges rather than uses; it never goes below
	/// 0.
	/// </summary>
	private float _bonusCharges;

	/// <summary>
	/// Heal is the only rank that starts at 1. The rest start at 0, meaning that buff is not on the
	/// potion.
	/// </summary>
	private int _healRank = 1;

	private int _sprintRank;

	private int _armorRank;

	private int _evadeRank;

	private int _critRank;

	private int _aoeRank;

	private int _stunRank;

	private int _energyRank;

	private int _cooldownRank;

	private int _strRank;

	private int _dexRank;

	private int _intRank;

	public InvRechargeablePotion()
	{
	}

	/// <summary>
	/// Copies only the buff ranks. The new potion has no owner, zero charges and default capacity,
	/// so it needs SetOwner and fresh charging before a use does anything.
	/// </summary>
	public InvRechargeablePotion(InvRechargeablePotion other)
	{
		_healRank = other._healRank;
		_sprintRank = other._sprintRank;
		_armorRank = other._armorRank;
		_evadeRank = other._evadeRank;
		_critRank = other._critRank;
		_aoeRank = other._aoeRank;
		_stunRank = other._stunRank;
		_energyRank = other._energyRank;
		_cooldownRank = other._cooldownRank;
		_strRank = other._strRank;
		_dexRank = other._dexRank;
		_intRank = other._intRank;
	}

	/// <summary>
	/// Deserialization constructor for ISerializable. It reads the same twelve keys GetObjectData
	/// writes, and GetInt32 throws if a key is missing.
	/// </summary>
	public InvRechargeablePotion(SerializationInfo info, StreamingContext context)
	{
		_healRank = info.GetInt32("healRank");
		_sprintRank = info.GetInt32("sprintRank");
		_armorRank = info.GetInt32("armorRank");
		_evadeRank = info.GetInt32("evadeRank");
		_critRank = info.GetInt32("critRank");
		_aoeRank = info.GetInt32("aoeRank");
		_stunRank = info.GetInt32("stunRank");
		_energyRank = info.GetInt32("energyRank");
		_cooldownRank = info.GetInt32("cooldownRank");
		_strRank = info.GetInt32("strRank");
		_dexRank = info.GetInt32("dexRank");
		_intRank = info.GetInt32("intRank");
	}

	/// <summary>
	/// Writes only the ranks. A key renamed here must also be renamed in the deserialization
	/// constructor, or existing data won't load.
	/// </summary>
	void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue("healRank", _healRank);
		info.AddValue("sprintRank", _sprintRank);
		info.AddValue("armorRank", _armorRank);
		info.AddValue("evadeRank", _evadeRank);
		info.AddValue("critRank", _critRank);
		info.AddValue("aoeRank", _aoeRank);
		info.AddValue("stunRank", _stunRank);
		info.AddValue("energyRank", _energyRank);
		info.AddValue("cooldownRank", _cooldownRank);
		info.AddValue("strRank", _strRank);
		info.AddValue("dexRank", _dexRank);
		info.AddValue("intRank", _intRank);
	}

	public void SetOwner(PlayerActor owner)
	{
		_owner = owner;
	}

	/// <summary>
	/// True when at least one full use is stored; partial charges don't count.
	/// </summary>
	public bool CanConsume()
	{
		return _chargesRemaining >= _chargesConsumedOnUse;
	}

	public bool Consume()
	{
		if (_chargesRemaining >= _chargesConsumedOnUse)
		{
			_chargesRemaining -= _chargesConsumedOnUse;
			UpdatePotionText();
			ActivateBuff();
			// Truncates both sides before comparing, so 13.9 left against a cost of 14 hides the
			// ready particle. Charge uses the same truncation to show it again.
			if ((int)_chargesRemaining < (int)_chargesConsumedOnUse)
			{
				InterfaceManager.GetInstance().HUD.HidePotionParticle();
			}
			// When no map data container is returned, the use is simply not tallied.
			BaseMapData.MapDataContainer currentMapDataContainer = GameManager.GetCurrentMapDataContainer();
			if (currentMapDataContainer != null)
			{
				currentMapDataContainer.potionsUsed++;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns 0 for None or any value outside the enum.
	/// </summary>
	public int GetBuffRank(PotionBuff buffType)
	{
		switch (buffType)
		{
		case PotionBuff.AoE:
			return _aoeRank;
		case PotionBuff.Armor:
			return _armorRank;
		case PotionBuff.Cooldown:
			return _cooldownRank;
		case PotionBuff.Crit:
			return _critRank;
		case PotionBuff.Dexterity:
			return _dexRank;
		case PotionBuff.Energy:
			return _energyRank;
		case PotionBuff.Evade:
			return _evadeRank;
		case PotionBuff.Heal:
			return _healRank;
		case PotionBuff.Intelligence:
			return _intRank;
		case PotionBuff.Sprint:
			return _sprintRank;
		case PotionBuff.Strength:
			return _strRank;
		case PotionBuff.Stun:
			return _stunRank;
		default:
			return 0;
		}
	}

	/// <summary>
	/// UpgradeBuff raises a rank without a cap, so keeping ranks at or below MAX_BUFF_RANK depends
	/// on calling this first. None and unknown values return false.
	/// </summary>
	public bool CanUpgrade(PotionBuff buffType)
	{
		switch (buffType)
		{
		case PotionBuff.AoE:
			return _aoeRank < MAX_BUFF_RANK;
		case PotionBuff.Armor:
			return _armorRank < MAX_BUFF_RANK;
		case PotionBuff.Cooldown:
			return _cooldownRank < MAX_BUFF_RANK;
		case PotionBuff.Crit:
			return _critRank < MAX_BUFF_RANK;
		case PotionBuff.Dexterity:
			return _dexRank < MAX_BUFF_RANK;
		case PotionBuff.Energy:
			return _energyRank < MAX_BUFF_RANK;
		case PotionBuff.Evade:
			return _evadeRank < MAX_BUFF_RANK;
		case PotionBuff.Heal:
			return _healRank < MAX_BUFF_RANK;
		case PotionBuff.Intelligence:
			return _intRank < MAX_BUFF_RANK;
		case PotionBuff.Sprint:
			return _sprintRank < MAX_BUFF_RANK;
		case PotionBuff.Strength:
			return _strRank < MAX_BUFF_RANK;
		case PotionBuff.Stun:
			return _stunRank < MAX_BUFF_RANK;
		default:
			return false;
		}
	}

	/// <summary>
	/// Raises one rank by one; None and unknown values change nothing.
	/// </summary>
	public void UpgradeBuff(PotionBuff buffType)
	{
		switch (buffType)
		{
		case PotionBuff.AoE:
			_aoeRank++;
			break;
		case PotionBuff.Armor:
			_armorRank++;
			break;
		case PotionBuff.Cooldown:
			_cooldownRank++;
			break;
		case PotionBuff.Crit:
			_critRank++;
			break;
		case PotionBuff.Dexterity:
			_dexRank++;
			break;
		case PotionBuff.Energy:
			_energyRank++;
			break;
		case PotionBuff.Evade:
			_evadeRank++;
			break;
		case PotionBuff.Heal:
			_healRank++;
			break;
		case PotionBuff.Intelligence:
			_intRank++;
			break;
		case PotionBuff.Sprint:
			_sprintRank++;
			break;
		case PotionBuff.Strength:
			_strRank++;
			break;
		case PotionBuff.Stun:
			_stunRank++;
			break;
		}
	}

	/// <summary>
	/// Converts uses into charges: with a cost of 14, adding 2 uses raises the ceiling by 28. Only
	/// the ceiling grows; the pool fills through later charging.
	/// </summary>
	public void AddBonusUses(int numToAdd)
	{
		_bonusCharges += (float)numToAdd * _chargesConsumedOnUse;
		UpdatePotionText();
	}

	public void RemoveBonusUses(int numToRemove)
	{
		// Subtracts uses the same way and floors at 0, so removing more than was added leaves no
		// bonus.
		_bonusCharges = Mathf.Max(_bonusCharges - (float)numToRemove * _chargesConsumedOnUse, 0f);
		// Clamps the pool to the base capacity, not base plus remaining bonus, so any stored
		// charge above _maxCharges is dropped.
		_chargesRemaining = Mathf.Min(_chargesRemaining, _maxCharges);
		UpdatePotionText();
	}

	/// <summary>
	/// Passes a world-space origin to the HUD gauge; otherwise it follows the same steps as the
	/// overload below.
	/// </summary>
	public void Charge(float chargeMultiplier, Vector3 wsOrigin)
	{
		// The guard uses the base cap plus bonus, so recharging continues until bonus capacity is
		// filled.
		if (_chargesRemaining < _maxCharges + _bonusCharges)
		{
			// Adds _rechargeRate times the multiplier and clamps to the ceiling. At 10 of 14 with
			// a multiplier of 1 the pool becomes 12; at 13 it becomes 14, not 15.
			_chargesRemaining = Mathf.Min(_chargesRemaining + _rechargeRate * chargeMultiplier, _maxCharges + _bonusCharges);
			UpdatePotionText(wsOrigin);
			// The particle and replenish sound play on every call that ends with at least one
			// truncated use stored, not only the call that crosses the threshold. They are skipped
			// during a cutscene or without a HUD.
			if ((int)_chargesRemaining >= (int)_chargesConsumedOnUse && !CutSceneManager.HasActiveCutScene && InterfaceManager.GetInstance() != null && InterfaceManager.GetInstance().HUD != null)
			{
				InterfaceManager.GetInstance().HUD.ShowPotionParticle();
				AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Global/alll_action_sfx_potionReplenish") as AudioClip);
			}
		}
		else if (InterfaceManager.GetInstance() && InterfaceManager.GetInstance().HUD)
		{
			InterfaceManager.GetInstance().HUD.ShowPotionParticle();
		}
	}

	/// <summary>
	/// Same steps as the overload above, but the gauge update carries no origin.
	/// </summary>
	public void Charge(float chargeMultiplier)
	{
		if (_chargesRemaining < _maxCharges + _bonusCharges)
		{
			_chargesRemaining = Mathf.Min(_chargesRemaining + _rechargeRate * chargeMultiplier, _maxCharges + _bonusCharges);
			UpdatePotionText();
			if ((int)_chargesRemaining >= (int)_chargesConsumedOnUse && !CutSceneManager.HasActiveCutScene && InterfaceManager.GetInstance() != null && InterfaceManager.GetInstance().HUD != null)
			{
				InterfaceManager.GetInstance().HUD.ShowPotionParticle();
				AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Global/alll_action_sfx_potionReplenish") as AudioClip);
			}
		}
		else if (InterfaceManager.GetInstance() && InterfaceManager.GetInstance().HUD)
		{
			InterfaceManager.GetInstance().HUD.ShowPotionParticle();
		}
	}

	/// <summary>
	/// Jumps straight to the ceiling. Unlike Charge, the HUD calls here have no null checks, so
	/// InterfaceManager and its HUD must exist when this runs.
	/// </summary>
	public void FullyCharge()
	{
		if (_chargesRemaining < _maxCharges + _bonusCharges)
		{
			_chargesRemaining = _maxCharges + _bonusCharges;
			UpdatePotionText();
			if (!CutSceneManager.HasActiveCutScene)
			{
				InterfaceManager.GetInstance().HUD.ShowPotionParticle();
				AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Global/alll_action_sfx_potionReplenish") as AudioClip);
			}
		}
		else
		{
			InterfaceManager.GetInstance().HUD.ShowPotionParticle();
		}
	}

	/// <summary>
	/// Sends the pool and its range, 0 to the ceiling, through AI.FuzzyLogic.IsItMax and hands the
	/// result to the HUD gauge. Nothing happens when the interface or HUD is absent.
	/// </summary>
	public void UpdatePotionText(Vector3 wsOrigin)
	{
		if (InterfaceManager.GetInstance() != null && InterfaceManager.GetInstance().HUD != null)
		{
			InterfaceManager.GetInstance().HUD.SetPotionValue(AI.FuzzyLogic.IsItMax(_chargesRemaining, 0f, _maxCharges + _bonusCharges), wsOrigin);
		}
	}

	public void UpdatePotionText()
	{
		if (InterfaceManager.GetInstance() != null && InterfaceManager.GetInstance().HUD != null)
		{
			InterfaceManager.GetInstance().HUD.SetPotionValue(AI.FuzzyLogic.IsItMax(_chargesRemaining, 0f, _maxCharges + _bonusCharges));
		}
	}

	/// <summary>
	/// Applies every nonzero rank in a fixed order. Area damage and stun hit enemies within 10 of
	/// the owner, then come timed self-buffs of duration 5, then instant energy and cooldown
	/// effects, then stat buffs. The heal rank is not read here.
	/// </summary>
	public void ActivateBuff()
	{
		if (_owner == null)
		{
			return;
		}
		if (_aoeRank > 0)
		{
			CombatActor[] allEnemiesInRange = ActorManager.GetInstance().GetAllEnemiesInRange(_owner.transform.position, 10f);
			if (allEnemiesInRange != null && allEnemiesInRange.Length > 0)
			{
				for (int i = 0; i < allEnemiesInRange.Length; i++)
				{
					// Damage is rebuilt for each enemy, and each enemy gets its own crit roll. For
					// example, Damage.y 100 with a highest main stat of 50 gives 150, MagicDamage
					// 20 raises it to 180, and rank 1 scales it by 0.5 to 90.
					float damage = _owner.PlayerStats.Damage.y;
					damage += damage * (_owner.PlayerStats.HighestMainStatValue / 100f);
					damage += damage * (_owner.PlayerStats.MagicDamage / 100f);
					damage *= GetAoeDamage();
					bool isCritical = SoldaTia.RollForSuccess(_owner.Stats.CritChance / 100f);
					if (isCritical)
					{
						// A crit multiplies by CritDamage read as a percent and rounds. With
						// CritDamage 150, 90 becomes 135.
						damage = Mathf.RoundToInt(damage * (_owner.Stats.CritDamage / 100f));
					}
					int dmg = Mathf.RoundToInt(damage);
					_owner.OnDamageInflicted(allEnemiesInRange[i], BaseAbility.DmgType.MAGICAL, ref dmg, isCritical, 1f);
				}
			}
		}
		if (_stunRank > 0)
		{
			CombatActor[] allEnemiesInRange = ActorManager.GetInstance().GetAllEnemiesInRange(_owner.transform.position, 10f);
			if (allEnemiesInRange != null && allEnemiesInRange.Length > 0)
			{
				for (int j = 0; j < allEnemiesInRange.Length; j++)
				{
					// Each enemy in range gets its own stun with the rank's duration, 0.5 at rank
					// 1.
					StatusEffectManager.GetInstance().AddDebuff(allEnemiesInRange[j], Debuff.DebuffType.STUN, GetStunDuration());
				}
			}
		}
		if (_armorRank > 0)
		{
			StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.ARMOR, 5f, GetArmorAmount());
		}
		if (_sprintRank > 0)
		{
			StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.SPRINT, 5f, GetSprintAmount());
		}
		if (_evadeRank > 0)
		{
			StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.DODGE, 5f, GetEvadeAmount());
		}
		if (_critRank > 0)
		{
			StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.CRIT, 5f, GetCritAmount());
		}
		if (_energyRank > 0)
		{
			_owner.AddEnergy(GetEnergyAmount());
		}
		if (_cooldownRank > 0)
		{
			_owner.ReduceAllActiveCooldowns(GetCooldownReduction());
		}
		if (_strRank > 0)
		{
			// The stat tables hold fractions, so the value is scaled by 100: rank 3 gives 0.15,
			// which is sent as 15.
			StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("potion_str", _owner, 5f, LootManager.AffixType.Strength, GetStrAmount() * 100f, true));
		}
		if (_dexRank > 0)
		{
			StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("potion_dex", _owner, 5f, LootManager.AffixType.Dexterity, GetDexAmount() * 100f, true));
		}
		if (_intRank > 0)
		{
			StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("potion_int", _owner, 5f, LootManager.AffixType.Intelligence, GetIntAmount() * 100f, true));
		}
	}

	public float GetHealAmount()
	{
		return GetHealAmount(_healRank);
	}

	/// <summary>
	/// Out-of-range ranks, including 0, fall back to the rank 1 value, and rank 6 is a larger step
	/// than the others. The tables below follow the same pattern, except for energy.
	/// </summary>
	public float GetHealAmount(int rank)
	{
		switch (rank)
		{
		case 1:
			return 0.25f;
		case 2:
			return 0.35f;
		case 3:
			return 0.45f;
		case 4:
			return 0.55f;
		case 5:
			return 0.65f;
		case 6:
			return 1f;
		default:
			return 0.25f;
		}
	}

	public float GetSprintAmount()
	{
		return GetSprintAmount(_sprintRank);
	}

	public float GetSprintAmount(int rank)
	{
		switch (rank)
		{
		case 1:
			return 10f;
		case 2:
			return 20f;
		case 3:
			return 30f;
		case 4:
			return 40f;
		case 5:
			return 50f;
		case 6:
			return 75f;
		default:
			return 10f;
		}
	}

	public float GetArmorAmount()
	{
		return GetArmorAmount(_armorRank);
	}

	public float GetArmorAmount(int rank)
	{
		switch (rank)
		{
		case 1:
			return 5f;
		case 2:
			return 10f;
		case 3:
			return 15f;
		case 4:
			return 20f;
		case 5:
			return 30f;
		case 6:
			return 50f;
		default:
			return 5f;
		}
	}

	public float GetEvadeAmount()
	{
		return GetEvadeAmount(_evadeRank);
	}

	public float GetEvadeAmount(int rank)
	{
		switch (rank)
		{
		case 1:
			return 5f;
		case 2:
			return 10f;
		case 3:
			return 15f;
		case 4:
			return 20f;
		case 5:
			return 30f;
		case 6:
			return 50f;
		default:
			return 5f;
		}
	}

	public float GetCritAmount()
	{
		return GetCritAmount(_critRank);
	}

	public float GetCritAmount(int rank)
	{
		switch (rank)
		{
		case 1:
			return 5f;
		case 2:
			return 10f;
		case 3:
			return 15f;
		case 4:
			return 20f;
		case 5:
			return 30f;
		case 6:
			return 50f;
		default:
			return 5f;
		}
	}

	public float GetAoeDamage()
	{
		return GetAoeDamage(_aoeRank);
	}

	public float GetAoeDamage(int rank)
	{
		switch (rank)
		{
		case 1:
			return 0.5f;
		case 2:
			return 0.7f;
		case 3:
			return 0.9f;
		case 4:
			return 1.1f;
		case 5:
			return 1.3f;
		case 6:
			return 2f;
		default:
			return 0.5f;
		}
	}

	public float GetStunDuration()
	{
		return GetStunDuration(_stunRank);
	}

	public float GetStunDuration(int rank)
	{
		switch (rank)
		{
		case 1:
			return 0.5f;
		case 2:
			return 1f;
		case 3:
			return 1.5f;
		case 4:
			return 2f;
		case 5:
			return 2.5f;
		case 6:
			return 5f;
		default:
			return 0.5f;
		}
	}

	public int GetEnergyAmount()
	{
		return GetEnergyAmount(_energyRank);
	}

	/// <summary>
	/// Unlike the other tables, the fallback for 0 or out-of-range ranks is 10, which is below the
	/// rank 1 value of 20.
	/// </summary>
	public int GetEnergyAmount(int rank)
	{
		switch (rank)
		{
		case 1:
			return 20;
		case 2:
			return 30;
		case 3:
			return 40;
		case 4:
			return 60;
		case 5:
			return 80;
		case 6:
			return 100;
		default:
			return 10;
		}
	}

	public float GetCooldownReduction()
	{
		return GetCooldownReduction(_cooldownRank);
	}

	/// <summary>
	/// The result goes unchanged to ReduceAllActiveCooldowns.
	/// </summary>
	public float GetCooldownReduction(int rank)
	{
		switch (rank)
		{
		case 1:
			return 2f;
		case 2:
			return 4f;
		case 3:
			return 6f;
		case 4:
			return 9f;
		case 5:
			return 12f;
		case 6:
			return 20f;
		default:
			return 2f;
		}
	}

	public float GetStrAmount()
	{
		return GetStrAmount(_strRank);
	}

	public float GetStrAmount(int rank)
	{
		switch (rank)
		{
		case 1:
			return 0.05f;
		case 2:
			return 0.1f;
		case 3:
			return 0.15f;
		case 4:
			return 0.2f;
		case 5:
			return 0.25f;
		case 6:
			return 0.5f;
		default:
			return 0.05f;
		}
	}

	public float GetDexAmount()
	{
		return GetDexAmount(_dexRank);
	}

	public float GetDexAmount(int rank)
	{
		switch (rank)
		{
		case 1:
			return 0.05f;
		case 2:
			return 0.1f;
		case 3:
			return 0.15f;
		case 4:
			return 0.2f;
		case 5:
			return 0.25f;
		case 6:
			return 0.5f;
		default:
			return 0.05f;
		}
	}

	public float GetIntAmount()
	{
		return GetIntAmount(_intRank);
	}

	public float GetIntAmount(int rank)
	{
		switch (rank)
		{
		case 1:
			return 0.05f;
		case 2:
			return 0.1f;
		case 3:
			return 0.15f;
		case 4:
			return 0.2f;
		case 5:
			return 0.25f;
		case 6:
			return 0.5f;
		default:
			return 0.05f;
		}
	}
}
