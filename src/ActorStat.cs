using UnityEngine;

/// <summary>
/// Represents a compound stat value used by many equations.
/// </summary>
public class ActorStat {
	/// <summary>
	/// The base value of the stat
	/// </summary>
	public float baseValue;
	/// <summary>
	/// Amount of modified stats that can only be gained from level ups and attribute points.
	/// </summary>
	public float bonusValue;
	/// <summary>
	/// Percent increase to modified stats ONLY do not apply this to RAW STATS that are NOT temporary.
	/// </summary>
	public float bonusPercent;
	/// <summary>
	/// Value that affects raw stats or items. Used very temporarily usually by PERK or status buffs
	/// </summary>
	public float buffValue;
	/// <summary>
	/// Percent increase to raw stats or items. Used very temporarily usually by PERK or status buffs. These do not get loaded in saves.
	/// </summary>
	public float buffPercent;

	public ActorStat()
	{
		
	}
	/// <summary>
	/// Gets the final converted result of the stat
	/// </summary>
	/// <returns>The total converted to int.</returns>
	public int GetTotal_Int()
	{
		// Flat parts are summed before the combined percent is applied, so percentages also scale
		// the buff. With base 100, buffValue 20, buffPercent 50: (120) * 1.5 = 180. Rounds to the
		// nearest int, ties to even.
		return Mathf.RoundToInt((baseValue + bonusValue + buffValue) * (1 + (bonusPercent + buffPercent)/100));
	}

	/// <summary>
	/// Gets the final converted result of the stat
	/// </summary>
	/// <returns>The total converted to float.</returns>
	public float GetTotal_Float()
	{
		// Same formula as GetTotal_Int without rounding, for stats that need fractions.
		return (baseValue + bonusValue + buffValue) * (1 + (bonusPercent + buffPercent)/100);
	}
}
