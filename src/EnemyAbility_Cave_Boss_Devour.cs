/*
 * Runs the cave boss's grab attack as a timed sequence. After the trigger delay, a coroutine picks
 * up the target and holds it at the boss's grab point. It then chews the target with a bleed and
 * finally spits it out with a knockback. The flags _pickedUp, _chewing and _spitOut record how far
 * the sequence has got: ActiveTick reads them to pin the player each frame, and OnDeactivate reads
 * them to release the player if the ability ends part way. The boss stays frozen and stun-immune
 * from activation until deactivation.
 */
using UnityEngine;

public class EnemyAbility_Cave_Boss_Devour : EnemyAbility_Active
{
    private const float HIT_RADIUS = 5f;

    /// <summary>
    /// Set by Pickup. While this is true and _chewing is false, ActiveTick moves the target to the
    /// mouth every frame.
    /// </summary>
    private bool _pickedUp;
    private bool _spitOut;
    private bool _chewing;

    /// <summary>
    /// Handle to the running DevourRoutine, so OnDeactivate can stop it before its remaining steps
    /// run.
    /// </summary>
    private ManagedCoroutine _devourRoutine;

    #region Constructors

    public EnemyAbility_Cave_Boss_Devour(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;
        _name = "Devour";
        _description = "Basic melee strike.";
        _triggerDelay = 0.33333334f;
        _cooldown = 8f;
        _wpnDmgMod = 1.875f;
        _animationName = "Devour";
        _atkSpdCoeff = 1f;
        _triggerParticleReference = null;
        _impactParticleReference = null;
    }

    #endregion Constructors

    #region Overrides

    public override void OnActivate()
    {
        base.OnActivate();
        _owner.AnimationComponent[_animationName].speed = 1f;
        // Rewinds rather than crossfades when the animation is already playing, so a back-to-back
        // use restarts from the first frame.
        if(_owner.AnimationComponent.IsPlaying(_animationName) == true)
        {
            _owner.AnimationComponent[_animationName].time = 0f;
        }
        else
        {
            _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        }
        _currentTriggerDelay = _triggerDelay;
        _triggered = false;
        _isFinished = false;

        // Cleared on every activation because OnDeactivate uses these three flags to decide
        // whether to spit the player out.
        _pickedUp = false;
        _chewing = false;
        _spitOut = false;

        _owner.FreezeRotation(true);
        _owner.FreezeMovement(true);
        _owner.SetStunImmunity(true);
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _owner.FreezeRotation(false);
        _owner.FreezeMovement(false);
        _owner.SetStunImmunity(false);
        if (_devourRoutine != null && _devourRoutine.IsRunning == true)
        {
            _devourRoutine.Kill();
        }
        _devourRoutine = null;

        // Releases the player whenever the sequence stopped between Pickup and SpitOut, so they
        // are not left stunned, frozen or hidden. The routine is killed above first, so it cannot
        // call SpitOut a second time.
        if ((_pickedUp == true && _chewing == false) ||
            (_chewing == true && _spitOut == false))
        {
            _spitOut = true;
            _triggered = true;
            SpitOut();
        }
    }

    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished == true)
        {
            return;
        }

        // Check if we lost the target
        if (_owner.GetTarget() == false)
        {
            // End early if we ended the attack early
            _isFinished = true;
            return;
        }

        // Move player to mouth
        if (_pickedUp == true && _chewing == false)
        {
            Vector3 pos = ((MeleeEnemy_Cave_Boss)_owner).grabTransform.position;
            // Lowers the point by the height of the character's center above its root, so the
            // center rather than the feet lands at the grab point. For example, a grab point at y
            // 4 with the center 1 above the root puts the root at y 3.
            pos.y -= Mathf.Abs(_owner.GetTarget().transform.position.y - _owner.GetTarget().characterCenter.position.y);
            _owner.GetTarget().transform.position = pos;
        }

        // Trigger the spell
        if(_currentTriggerDelay <= 0f)
        {
            if (_triggered == false)
            {
                // Started once; _triggered keeps later ticks from creating another routine.
                _devourRoutine = ManagedCoroutine.Create(DevourRoutine());
                _triggered = true;
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    protected void OnEnemyHit(CombatActor actor)
    {
        if (actor != null)
        {
            bool isCrit;
            int dmg = CalculateDamage(out isCrit);
            actor.TakeDamage(_owner, dmg, _damageType, isCrit);

            _owner.OnTargetHit();
        }
    }

    #endregion Overrides

    #region Private Functions

    /// <summary>
    /// Timeline from the trigger: pickup at 0 s, chewing at 1.15 s, spit-out at 3.65 s, finished at
    /// 3.85 s.
    /// </summary>
    private System.Collections.IEnumerator DevourRoutine()
    {
        Pickup();
        yield return new WaitForSeconds(1.15f);
        StartChewing();
        yield return new WaitForSeconds(2.5f);
        SpitOut();
        yield return new WaitForSeconds(0.2f);
        _isFinished = true;
    }

    private void Pickup()
    {
        PlayerActor player = _owner.GetTarget();
        // Aborts without grabbing when the target is absent, out of range, stun-immune or cannot
        // be hit, and returns the boss to its idle animation.
        if (player == null || _owner.TargetIsInRange() == false || player.IsStunImmune == true || player.CannotBeHit == true)
        {
            _isFinished = true;
            _owner.AnimationComponent.CrossFade(_owner.IdleAnim, 0.3f, PlayMode.StopAll);
            return;
        }
        
        CameraManager.GetInstance().SetTarget(_owner.transform, 0.2f);
        player.AddStun();
        player.AnimationComponent.CrossFade("Struggle", 0.2f);
        player.FreezeMovement();
        player.FreezeRotation();
        player.DisableNavAgent();
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Boss/cave_boss_sfx_grab"));
        // Set last, so the per-frame pinning in ActiveTick starts only after the player has been
        // stunned and frozen.
        _pickedUp = true;
    }

    private void StartChewing()
    {
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Boss/cave_boss_sfx_chew"));
        // Passes 10 and the damage modifier (1.875) to the bleed debuff.
        StatusEffectManager.GetInstance().AddDebuff(_owner, _owner.GetTarget(), Debuff.DebuffType.BLEED, 10f, _wpnDmgMod);
        _owner.GetTarget().SetInvisible();
        _owner.GetTarget().transform.parent = null;
        // Stops ActiveTick from pinning the now hidden player to the mouth.
        _chewing = true;
    }

    private void SpitOut()
    {
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Boss/cave_boss_sfx_spitOut"));
        CameraManager.GetInstance().SetTarget(ActorManager.Player.transform, 0.2f);
        // Acts on ActorManager.Player rather than the current target, so it still works when the
        // target has been lost.
        PlayerActor player = ActorManager.Player;
        // Drops the player 1.5 units in front of the boss, then the knockback below pushes them
        // further along the boss's facing.
        player.transform.position = _owner.transform.position + _owner.transform.forward * 1.5f;
        player.SetVisible();
        player.RemoveStun();
        player.EnableNavAgent();
        player.FreezeMovement(false);
        player.FreezeRotation(false);
        player.transform.parent = null;
        player.Knockback(_owner.transform.forward, 10f, 0.2f);
        _spitOut = true;
    }

    #endregion Private Functions
}
