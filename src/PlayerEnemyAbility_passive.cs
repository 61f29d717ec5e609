using UnityEngine;

/// <summary>
/// Always active.
/// </summary>
public abstract class PlayerEnemyAbility_Passive : PlayerEnemyAbility {
	protected PlayerEnemyAbility_Passive() {}
}
