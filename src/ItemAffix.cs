/*
 * Holds one rolled item affix and turns it into a display label. The two ISerializable members
 * write and read its six fields under fixed string keys, storing the affix type as its integer
 * value. Those keys and types must stay matched for saved data to load. The label is a plus sign,
 * then either the min-max range or the rolled amount, then a localized name chosen by affix type.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;

[Serializable()]
public class ItemAffix : ISerializable{

	public LootManager.AffixType affixType;
	public int minAmount;
	public int maxAmount;
	public int rolledAmount;
	public bool printMinMax;
	public bool isPercent;

	public ItemAffix()
	{
	}
	
	//Deserialization
	public ItemAffix(SerializationInfo info, StreamingContext context){
		// The enum is cast from its stored integer, so renumbering AffixType changes what older
		// saved data loads as.
		affixType = (LootManager.AffixType)info.GetInt32("affixType");
		minAmount = info.GetInt32("minAmount");
		maxAmount = info.GetInt32("maxAmount");
		rolledAmount = info.GetInt32("rolledAmount");
		printMinMax = info.GetBoolean("printMinMax");
		isPercent = info.GetBoolean("isPercent");
	}

	//Serialization
	void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context){
		info.AddValue("affixType", (int)affixType);
		info.AddValue("minAmount", minAmount);
		info.AddValue("maxAmount", maxAmount);
		info.AddValue("rolledAmount", rolledAmount);
		info.AddValue("printMinMax", printMinMax);
		info.AddValue("isPercent", isPercent);
	}

	public float RolledAsPercent{
		get{
			return AI.FuzzyLogic.IsItMax(rolledAmount, minAmount, maxAmount, true);
		}
	}

	public string GetName(){
		switch(affixType){
		case LootManager.AffixType.Damage:
		case LootManager.AffixType.HasteRating:
		case LootManager.AffixType.Energy:
		case LootManager.AffixType.CritRating:
		case LootManager.AffixType.Energy_On_Hit:
		case LootManager.AffixType.Armor_Penetration_Rating:
		case LootManager.AffixType.Minimum_Damage:
		case LootManager.AffixType.Maximum_Damage:
		case LootManager.AffixType.Armor:
		case LootManager.AffixType.Dodge_Rating:
		case LootManager.AffixType.HP:
		case LootManager.AffixType.HP_Regen:
		case LootManager.AffixType.Strength:
		case LootManager.AffixType.Dexterity:
		case LootManager.AffixType.Intelligence:
		case LootManager.AffixType.Vitality:
			// Flat affixes get a leading space before the name. The lookup key is "affix" plus the
			// enum's integer, so a type with value 7 reads "affix7".
			return " " + Localization.instance.Get("affix"+((int)affixType).ToString());
		case LootManager.AffixType.Life_Steal:
		case LootManager.AffixType.CritDamage:
		case LootManager.AffixType.Slow:
		case LootManager.AffixType.Increased_Dmg_Vs_Elites:
		case LootManager.AffixType.Stun:
		case LootManager.AffixType.Flee:
		case LootManager.AffixType.Physical_Damage:
		case LootManager.AffixType.Magic_Damage:
		case LootManager.AffixType.Damage_Reflection:
		case LootManager.AffixType.Increased_Potion_Effectiveness:
		case LootManager.AffixType.Reduced_Duration_Of_Mvmt_Impairs:
		case LootManager.AffixType.Increased_Armor_Vs_Elites:
		case LootManager.AffixType.Increased_Dmg_Reduction_Vs_Physical:
		case LootManager.AffixType.Increased_Dmg_Reduction_Vs_Magic:
		case LootManager.AffixType.Gold_Bonus:
		case LootManager.AffixType.XP_Bonus:
		case LootManager.AffixType.Magic_Find:
		case LootManager.AffixType.Block_Chance:
			// These types get "% " so the number reads as a percentage. Any type not listed gets
			// an empty name, which leaves the label as just the number.
			return "% " + Localization.instance.Get("affix"+((int)affixType).ToString());
		default:
			return string.Empty;
		}
	}

	public string GetFullAffixLabel(){
		// With min 3 and max 7 on a flat type, the label is "+3-7 " followed by the name.
		// Otherwise, a rolled amount of 5 gives "+5 " and the name. Any percent sign comes only
		// from GetName's choice by type.
		if(printMinMax){
			return "+" + minAmount.ToString() + "-" + maxAmount.ToString() + GetName();
		}else{
			return "+" + rolledAmount.ToString() + GetName();
		}
	}
}
