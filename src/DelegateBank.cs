using UnityEngine;
/// <summary>
/// Shared delegate signatures; the class holds no state.
/// </summary>
public abstract class DelegateBank
{
	public delegate void Void_NoParam();
	public delegate void Void_GameObject( GameObject obj );
	
	// Foloowwing have different effects when used in menus:
	public delegate void Void_Float( float x );
	
	// Following are different params for abilities:
	public delegate void AttackHandler ( CombatActor target, PlayerAbility_Active abilityUsed, ref int dmg, bool isCrit );
	/// <summary>
	/// Same shape as AttackHandler, but takes PlayerEnemyAbility_Active.
	/// </summary>
	public delegate void AttackHandler_PlayerEnemy(CombatActor target, PlayerEnemyAbility_Active abilityUsed, ref int dmg, bool isCrit);
	/// <summary>
	/// The ref int lets each handler change the damage for the handlers after it and for the
	/// caller.
	/// </summary>
	public delegate void DamageHandler ( ref int dmg, bool isCrit );
	public delegate void OverTimeAttackHandler ( CombatActor target, ref int dmg, bool isCrit );
	
	public delegate void Void_Int( int x );
	public delegate void Void_Int_Int( int x, int y );
	public delegate void Void_String(string s);
	public delegate void Void_BaseMenu(BaseMenu menu);

	public delegate void Void_ItemQuality(LootManager.ItemQuality quality);
	
	////////////////////////////
	// These deal with the player or enemy in world:
	
	// Called when the player has reached a certain point in level.
	public delegate void Void_Vector3(Vector3 pos);
	
	public delegate void Void_Transform( Transform t );
	public delegate void Void_CombatActor( CombatActor actor );
}
