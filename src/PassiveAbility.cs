using UnityEngine;
/// <summary>
/// Base class for all passive abilities that are added and/or passed to the player
/// </summary>
public abstract class PassiveAbility
{
    protected PassiveAbility()
    {

    }
}
