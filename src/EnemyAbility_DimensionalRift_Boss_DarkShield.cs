/*
 * Shields the boss while two copies fight in its place. OnActivate freezes the boss, makes it
 * immune and immortal, disables its collider, attaches a shield effect, starts a looping sound and
 * spawns a melee copy and a ranged copy at its position. ActiveTick finishes the ability once both
 * copies are gone or dead. OnDeactivate reverses each flag, re-enables the collider, stops the
 * sound and destroys the shield.
 */
using UnityEngine;

public class EnemyAbility_DimensionalRift_Boss_DarkShield : EnemyAbility_Active
{
    /// <summary>
    /// Created once and reused on each activation. Slot 0 holds the melee copy and slot 1 the
    /// ranged copy.
    /// </summary>
    private Enemy[] _copies;
    private GameObject _shield;

    public EnemyAbility_DimensionalRift_Boss_DarkShield(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.INTELLIGENCE;
        _damageType = DmgType.MAGICAL;
        _name = "Dark Shield";
        _description = "Basic melee strike.";
        _triggerDelay = 0.33333334f;
        _cooldown = 60f;
        _wpnDmgMod = 1f;
        _animationName = "DarkShield_Cast";
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = "Particles/FinalBoss_DarkShield";
        _impactParticleReference = null;
        // The cooldown counter starts at the full 60 s instead of zero.
        _currentCooldown = _cooldown;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        _triggered = false;
        _isFinished = false;
        _currentTriggerDelay = _triggerDelay;
        
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        // The shield idle clip is queued to follow the cast clip.
        _owner.AnimationComponent.CrossFadeQueued("DarkShield_Idle", 0.2f);
        _owner.FreezeMovement(true);
        _owner.FreezeRotation(true);
        _owner.SetStunImmunity(true);
        _owner.SetKnockbackImmunity(true);
        ((Enemy_DimensionalRift_Boss)_owner).SetImmortal(true);

        // The collider stays disabled for as long as the shield is up. OnDeactivate turns it back
        // on.
        if(_owner.collider != null)
            _owner.collider.enabled = false;

        // The shield is parented to the character center so it follows the boss. Its local scale
        // is forced to one.
        _shield = ParticleManager.GetInstance().SpawnParticle(_triggerParticleResource, _owner.characterCenter.position, Quaternion.identity, _owner.characterCenter);
        _shield.transform.localScale = Vector3.one;

        AudioManager.GetInstance().PlaySound_Looping(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_blackShield"), 0.5f, 1f);

      
        if(_copies == null)
        {
            _copies = new Enemy[2];
        }

        // Each copy spawns at the boss's current level and position and takes the boss's scale.
        _copies[0] = ActorFactory.SpawnEnemy(_owner.Stats.CurrentLevel, (GameObject)ResourceManager.GetResource("Characters/DimensionalRift/Prefabs/FinalBoss_MeleeCopy"),
            Enemy.EnemyType.FinalBoss, Enemy.EnemyDifficulty.Normal, _owner.transform.position);
        _copies[0].transform.localScale = _owner.transform.localScale;

        _copies[1] = ActorFactory.SpawnEnemy(_owner.Stats.CurrentLevel, (GameObject)ResourceManager.GetResource("Characters/DimensionalRift/Prefabs/FinalBoss_RangedCopy"),
            Enemy.EnemyType.FinalBoss, Enemy.EnemyDifficulty.Normal, _owner.transform.position);
        _copies[1].transform.localScale = _owner.transform.localScale;

    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _owner.FreezeMovement(false);
        _owner.FreezeRotation(false);
        _owner.SetStunImmunity(false);
        _owner.SetKnockbackImmunity(false);
        ((Enemy_DimensionalRift_Boss)_owner).SetImmortal(false);

        if (_owner.collider != null)
            _owner.collider.enabled = true;

        AudioManager.GetInstance().StopSound_Looping("dimensional_rift_boss_sfx_blackShield");

        if (_shield)
        {
            Object.Destroy(_shield);
        }
    }

    public override void ActiveTick(float deltaTime)
    {
		if (_isFinished)
		{
			return;
		}


        // A copy counts as finished if its slot is null or it reports dead. Only when both are
        // finished does the shield end.
        bool copyOneIsFinished = _copies[0] == null || _copies[0].IsDead();
        bool copyTwoIsFinished = _copies[1] == null || _copies[1].IsDead();

        if (copyOneIsFinished && copyTwoIsFinished)
        {
            _isFinished = true;
        }
    }
}
