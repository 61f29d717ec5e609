/*
 * Concrete active ability that adds nothing and keeps every base default.
 */
using UnityEngine;

using AI;

public class PlayerEnemyAbility_Active_Primary : PlayerEnemyAbility_Active
{
	public PlayerEnemyAbility_Active_Primary()
	{
	}
}
