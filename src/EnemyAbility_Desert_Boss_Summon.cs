/*
 * Keeps a capped list of pack enemies summoned for the owner. Equip creates the list, and each
 * OnActivate spawns one more enemy while the list is below the difficulty cap. IdleTick drops dead
 * or destroyed entries so later activations can refill the list. Unequip clears the list, and
 * summoning stays off until the next Equip.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A very weak active ability that spawns a few spiders.
/// </summary>
public class EnemyAbility_Desert_Boss_Summon : EnemyAbility_Active
{
	/// <summary>
	/// Caps on live summons for each difficulty; HARD and VERY_HARD share the cap of 5.
	/// </summary>
	private const int MAX_SUMMONS_NORMAL = 3;
	private const int MAX_SUMMONS_HARD = 5;
	private const int MAX_SUMMONS_VERYHARD = 5;

	private List<Enemy> _packMobs;

	public EnemyAbility_Desert_Boss_Summon(Enemy owner)
	{
		_abilityStat = AbilStat.INTELLIGENCE;
		_damageType = DmgType.NONE;
		_owner = owner;
		_name = "Summon Swarm";
		_animationName = null;
		_triggerDelay = 0.0f;
		_cooldown = 5.0f;
		_wpnDmgMod = 1.2f;
		_atkSpdCoeff = 1.0f;
		_triggerParticleReference = "Particles/DesertBoss_Summon";
		_impactParticleReference = null;
	}

	/// <summary>
	/// Any difficulty outside the three listed cases falls back to the NORMAL cap of 3.
	/// </summary>
	private int maxSummons
	{
		get
		{
			switch( Constants.gameDifficulty )
			{
				case Constants.Difficulty.NORMAL:
				return MAX_SUMMONS_NORMAL;

				case Constants.Difficulty.HARD:
				return MAX_SUMMONS_HARD;

				case Constants.Difficulty.VERY_HARD:
				return MAX_SUMMONS_VERYHARD;
			}

			return MAX_SUMMONS_NORMAL;
		}
	}

	public override void Equip()
	{
		base.Equip();
		// The capacity is only a preallocation, because the cap is read again on every activation.
		_packMobs = new List<Enemy>( maxSummons );
	}

	public override void Unequip()
	{
		base.Unequip();
		_packMobs = null;
	}

	public override void OnActivate()
	{
		// The ability is marked finished at once, since the whole summon happens inside this call.
		_isFinished = true;

		if( _packMobs != null && _packMobs.Count < maxSummons )
		{
			// The spawn point is 5 units ahead of the owner plus the offset that
			// SoldaTia.RandomVector3 returns for extents (5, 0, 5).
			Vector3 summonPos = _owner.transform.position + _owner.transform.forward * 5.0f + SoldaTia.RandomVector3( new Vector3( 5.0f, 0.0f, 5.0f ) );

			Enemy packMob = ActorFactory.SpawnEnemy( _owner.Stats.CurrentLevel, Enemy.EnemyType.Pack, Enemy.EnemyDifficulty.Normal, summonPos, Constants.EnemyStyle.NONE );
			if( packMob != null ) // Defensive, should always have a valid result
			{
				packMob.CanAwardXP = false;
				packMob.CanDropLoot = false;
				packMob.CanBeLeashed = false;

				_packMobs.Add( packMob );
			}

			// Trigger summoning effect at the pack mobs spawn position
			ParticleManager.GetInstance().SpawnParticle( _triggerParticleReference, summonPos, Quaternion.identity, true, null, true );

			Object summonSound = ResourceManager.GetResource( "Sounds/Desert/desert_boss_sfx_summon" );
			AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, (AudioClip)summonSound, 1.0f, 1.0f, 0.0f );
		}
	}

	public override void IdleTick( float deltaTime )
	{
		base.IdleTick( deltaTime );

		// Remove dead pack mobs, signaling that more mobs can be summoned from the boss
		if( _packMobs != null && _packMobs.Count > 0 )
		{
			// Walks backward so that RemoveAt never shifts an entry not yet checked; with 3 mobs
			// and index 1 dead, index 2 was already visited when index 1 is removed.
			for( int i = _packMobs.Count - 1; i > -1; --i )
			{
				if( _packMobs[i] == null || _packMobs[i].IsDead() )
					_packMobs.RemoveAt( i );
			}
		}
	}
}
