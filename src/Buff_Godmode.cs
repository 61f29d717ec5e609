/*
 * Makes the player immortal for a short time through the shared Constants.playerIsImmortal flag,
 * saving the flag's prior value in OnAdd and putting it back in OnRemove. The affected actor
 * supplies only the name; the flag and the sound both apply to the player.
 */
using UnityEngine;

/// <summary>
/// Buff_Godmode makes the affected actor immune to damage.
/// </summary>
public class Buff_Godmode : Buff
{
	public const float DEFAULT_DURATION		= 3f;
	
	/// <summary>
	/// Flag value seen at OnAdd. It is restored on removal, so a flag already set elsewhere stays
	/// set.
	/// </summary>
	bool	_previousImmortal	= false;
	
	public Buff_Godmode(CombatActor affected, string particleReference)
	{
		_name = "Immortality";
		_buffType = Buff.BuffType.GOD_MODE;
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = DEFAULT_DURATION;
		_duration = DEFAULT_DURATION;

		_particleReference = particleReference;
	}
	
	public Buff_Godmode(CombatActor affected, float duration, string particleReference)
	{
		_name = "Immortality";
		_buffType = Buff.BuffType.GOD_MODE;
		_duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
		_affectedActor = affected;
		_affectedActorName = affected.name;
		_originalDuration = duration;
		_duration = duration;

		_particleReference = particleReference;
	}

	public override void OnAdd ()
	{
		base.OnAdd();
		// Plays at the player's transform, whatever actor the buff is on.
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Global/alll_action_sfx_godMode") as AudioClip);
		
		_previousImmortal = Constants.playerIsImmortal;
		Constants.playerIsImmortal = true;
	}

	public override void OnRemove ()
	{
		base.OnRemove();
		
		Constants.playerIsImmortal = _previousImmortal;
	}
}
