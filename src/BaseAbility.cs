using System;
using UnityEngine;

/// <summary>
/// This is the base class for any ability that the monster could have.
/// </summary>
public abstract class BaseAbility
{	
	public enum AbilStat
	{
		/// <summary>
		/// NONE comes first, so an ability that never sets _abilityStat reports NONE.
		/// </summary>
		NONE,
		STRENGTH,
		DEXTERITY,
		INTELLIGENCE
	}
	
	public enum DmgType
	{
		/// <summary>
		/// Likewise, a damage type left unset defaults to NONE.
		/// </summary>
		NONE,
		PHYSICAL,
		MAGICAL,
		UNMITIGATABLE,
	}
	
	/// <summary>
	/// Abilities must have a name.
	/// </summary>
	protected string _name;
		
	/// <summary>
	/// Abilities may have a description. -OPTIONAL
	/// </summary>
	protected string _description;
	
	/// <summary>
	/// Abilities may have a breakpoint? -Optional
	/// </summary>
	protected AbilStat _abilityStat;
	
	/// <summary>
	/// Abilities may have a string identifier for Item transfer. ie key in a dictionary.
	/// </summary>
	protected string _key;
	
	public string Name { get { return _name; } }
	public virtual string Description { get { return _description; } }
	public string Key { get { return _key; } }
	/// <summary>
	/// Empty unless a subclass overrides it.
	/// </summary>
	public virtual string BreakpointInformation { get { return string.Empty; } }	
	public AbilStat AbilityStat { get { return _abilityStat; } }
	
	/// <summary>
	/// Looked up through ResourceManager on every access. Nothing is cached here.
	/// </summary>
	protected static UnityEngine.Object _boxTrigger { get { return ResourceManager.GetResource( "AbilityFX/Generic/BoxTrigger" ); } }
	protected static UnityEngine.Object _sphereTrigger { get {  return ResourceManager.GetResource( "AbilityFX/Generic/SphereTrigger" ); } }
	protected static UnityEngine.Object _capsuleTrigger { get {  return ResourceManager.GetResource( "AbilityFX/Generic/CapsuleTrigger" ); } }
	
	protected BaseAbility(){}
	
	public virtual void Equip(){}
	public virtual void Unequip(){}
}
