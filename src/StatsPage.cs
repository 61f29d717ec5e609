/*
 * Fills two labels with localized stat lines for a player. The primary label holds health, energy
 * and the four attributes. The secondary label holds weapon loadout and armor set bonuses,
 * offense, defense and reward bonuses; each section's header gets the "[00FF00]" and "[-]" colour
 * tags as format arguments. Loadout and set text comes from buffs on ActorManager.Player, looked
 * up by fixed names in StatusEffectManager.
 */
using UnityEngine;

public class StatsPage : MonoBehaviour {
    public UILabel statLabel_primary;
    public UILabel statLabel_secondary;

    public StatsPage() {
    }

    public void ShowStatsFor(PlayerActor player) {
        // A null player only sets the secondary label to the cannot-load text; the primary label
        // keeps its old text.
        if (player == null) {
			this.statLabel_secondary.text = Localization.instance.Get("cantLoadLabel");
			return;
		}

		Vector2 damage = player.PlayerStats.Damage;
		// Each end of the damage range gets one decimal, e.g. (12.34, 20) gives 12.3-20.0.
		string damageString = damage.x.ToString("F1") + "-" + damage.y.ToString("F1");

		// The health and energy lines take the current and maximum values.
		this.statLabel_primary.text =
			string.Format(Localization.instance.Get("statPage0"),"[00FF00]","[-]") + "\n" + 
			string.Format(Localization.instance.Get("statPage1"),player.GetCurrentHealth(), player.PlayerStats.MaxHealth) + "\n" +
			string.Format(Localization.instance.Get("statPage2"),player.GetCurrentEnergy(), player.PlayerStats.MaxEnergy) + "\n" + 
			string.Format(Localization.instance.Get("statPage3"),player.PlayerStats.Strength) + "\n" + 
			string.Format(Localization.instance.Get("statPage4"),player.PlayerStats.Dexterity) + "\n" + 
			string.Format(Localization.instance.Get("statPage5"),player.PlayerStats.Intelligence) + "\n" + 
			string.Format(Localization.instance.Get("statPage6"),player.PlayerStats.Vitality);

		// Physical and magic damage show 100 plus the stat (15 gives 115). Attack speeds show
		// AttackSpeed times 100 plus the physical or magic bonus (1.1 and 5 give 115). Haste and
		// dodge ratings are truncated to int, and elite damage is multiplied by 100 (0.25 gives
		// 25). The armor line gets the armor and its mitigation times 100. Each buff block ends
		// with a newline and another is appended, so a blank line follows it.
		this.statLabel_secondary.text = "\n" +
			string.Format(Localization.instance.Get("statPage7"),"[00FF00]","[-]") + "\n" +
			GetWeaponLoadoutDescription() + "\n" +
			string.Format(Localization.instance.Get("statPage41"),"[00FF00]","[-]") + "\n" +
			GetArmorSetDescription() + "\n" +				
			string.Format(Localization.instance.Get("statPage8"),"[00FF00]","[-]") + "\n" +
			string.Format(Localization.instance.Get("statPage9"),damageString) + "\n" +
			string.Format(Localization.instance.Get("statPage10"),(100+player.PlayerStats.PhysicalDamage)) + "\n" +
			string.Format(Localization.instance.Get("statPage11"),(100+player.PlayerStats.MagicDamage)) + "\n" +
			string.Format(Localization.instance.Get("statPage12"),((int)player.PlayerStats.HasteRating)) + "\n" + 
			string.Format(Localization.instance.Get("statPage13"),(player.PlayerStats.AttackSpeed*100f + player.PlayerStats.PhysicalAttackSpeed)) + "\n" +
			string.Format(Localization.instance.Get("statPage14"),(player.PlayerStats.AttackSpeed*100f + player.PlayerStats.MagicAttackSpeed)) + "\n" + 
			string.Format(Localization.instance.Get("statPage15"),player.PlayerStats.ArmorPenetrationRating) + "\n" + 
			string.Format(Localization.instance.Get("statPage16"),player.PlayerStats.ArmorPenetration) + "\n" +
			string.Format(Localization.instance.Get("statPage17"),player.PlayerStats.CritRating) + "\n" +
			string.Format(Localization.instance.Get("statPage18"),player.PlayerStats.CritChance) + "\n" + 
			string.Format(Localization.instance.Get("statPage19"),player.PlayerStats.CritDamage) + "\n" + 
			string.Format(Localization.instance.Get("statPage20"), player.PlayerStats.Energy_Regen) + "\n" +
			string.Format(Localization.instance.Get("statPage21"), player.PlayerStats.Energy_On_Hit) + "\n" +
			string.Format(Localization.instance.Get("statPage22"), player.PlayerStats.LifeSteal) + "\n" +
			string.Format(Localization.instance.Get("statPage23"), player.PlayerStats.StunChance) + "\n" +
			string.Format(Localization.instance.Get("statPage24"), player.PlayerStats.SlowChance) + "\n" +
			string.Format(Localization.instance.Get("statPage25"), (100f*player.PlayerStats.Increased_Dmg_Vs_Elites)) + "\n" + 
			string.Format(Localization.instance.Get("statPage26"), player.PlayerStats.MovementSpeed) + "\n" + 
			"\n" +
			string.Format(Localization.instance.Get("statPage27"),"[00FF00]","[-]") + "\n" +
			string.Format(Localization.instance.Get("statPage28"),player.PlayerStats.Armor, player.PlayerStats.CalculateMitigationFromArmor(player.PlayerStats.Armor) * 100f) + "\n" +
			string.Format(Localization.instance.Get("statPage29"),((int)player.PlayerStats.DodgeRating)) + "\n" +
			string.Format(Localization.instance.Get("statPage30"),player.PlayerStats.DodgeChance) + "\n" +
			string.Format(Localization.instance.Get("statPage31"), player.PlayerStats.HP_Regen) + "\n" +
			string.Format(Localization.instance.Get("statPage32"), player.PlayerStats.Damage_Reflection) + "\n" +
			string.Format(Localization.instance.Get("statPage33"), player.PlayerStats.PotionEffectiveness) + "\n" +
			string.Format(Localization.instance.Get("statPage34"), player.PlayerStats.Increased_Armor_Vs_Elites) + "\n" +
			string.Format(Localization.instance.Get("statPage35"), player.PlayerStats.Physical_Dmg_Reduction) + "\n" +
			string.Format(Localization.instance.Get("statPage36"), player.PlayerStats.Magic_Dmg_Reduction) + "\n" +
			string.Format(Localization.instance.Get("statPage37"), player.PlayerStats.ReducedMovementImpairs) + "\n" +
			"\n" +
			string.Format(Localization.instance.Get("statPage38"),"[00FF00]","[-]") + "\n" +
			string.Format(Localization.instance.Get("statPage39"),player.PlayerStats.GoldBonus) + "\n" +
			string.Format(Localization.instance.Get("statPage40"),player.PlayerStats.XPBonus);
    }

	private string GetWeaponLoadoutDescription() {
		string weaponLoadoutString = string.Empty;

		// Looks up weaponLoadout_1 and weaponLoadout_2; each buff found adds its description and a
		// newline. If none is found, the localized none label is returned.
		Buff[] weaponLoadoutBuffs = new Buff[2];
		for (int i = 0; i < weaponLoadoutBuffs.Length; i ++) {
			weaponLoadoutBuffs[i] = StatusEffectManager.GetInstance().GetBuffOnActor(ActorManager.Player,"weaponLoadout_" + (i+1));
			if (weaponLoadoutBuffs[i] != null) {
				weaponLoadoutString += weaponLoadoutBuffs[i].Description + "\n";
			}
		}
		
		if (string.IsNullOrEmpty(weaponLoadoutString)) {
			return Localization.instance.Get("noneLabel") + "\n";
		}
		return weaponLoadoutString;
	}

	private string GetArmorSetDescription() {		
		string armorSetString = string.Empty;
		Buff[] armorSetBuffs = new Buff[4];
		// Looks up armorSet_Bonus1 through armorSet_Bonus4; each buff found adds a line of a plus
		// sign, its Power and its description, e.g. Power 5 gives +5 followed by the description.
		for (int i = 0; i < armorSetBuffs.Length; i ++) {
			armorSetBuffs[i] = StatusEffectManager.GetInstance().GetBuffOnActor(ActorManager.Player,"armorSet_Bonus" + (i+1));
			if (armorSetBuffs[i] != null) {
				armorSetString += "+" + armorSetBuffs[i].Power.ToString() + armorSetBuffs[i].Description + "\n";
			}
		}

		if (string.IsNullOrEmpty(armorSetString)) {
			return Localization.instance.Get("noneLabel") + "\n";
		}
		return armorSetString;
	}
}
