/*
 * Dashes the owner 13 units toward its target. After about 0.33 s it freezes the owner's movement
 * and rotation, then over 0.15 s eases the position from the start point to the end point and
 * applies each frame's step through MoveNavAgent. As the owner passes 3, 6, 9 and 12 units from
 * the start, it spawns the charge particle at that distance along the path. Only the first of
 * these carries a box trigger, whose OnEnemyHit gives a player touching it a SLOW debuff.
 * OnDeactivate releases the freezes.
 */
using UnityEngine;
using AI;

public class EnemyAbility_Arctic_Melee_Charge : EnemyAbility_Active
{
    Vector3 _originalPos;
    Vector3 _finalPos;
    Vector3 _prevPos;
    /// <summary>
    /// Seconds since the dash began; the dash ends once this reaches 0.15.
    /// </summary>
    float _chargeDuration = 0f;

    /// <summary>
    /// How many of the four spikes have spawned. Each check below requires the previous count, so
    /// the spikes appear in order.
    /// </summary>
    int _numSpikesSpawned = 0;

    public EnemyAbility_Arctic_Melee_Charge (Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;

        _name = "Charge";
        _description = "Charges forward, leaving an icy trail behind him.";

        _triggerDelay = 0.1f / 0.3f;
        _cooldown = 8f;
        _wpnDmgMod = 1.0f;
        _animationName = "Charge";
        _atkSpdCoeff = 1f;

        _triggerParticleReference = "Particles/Arctic_Melee_Charge";
        _impactParticleReference = null;
    }

    public override void   OnActivate ()
    {
        base.OnActivate();

        // Reset here so that every activation starts a fresh dash.
        _triggered = false;
        _isFinished = false;

        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME, PlayMode.StopSameLayer);
        _currentTriggerDelay = _triggerDelay;

        _numSpikesSpawned = 0;
    }
    public override void    OnDeactivate ()
    {
        base.OnDeactivate();

        _owner.FreezeMovement(false);
        _owner.FreezeRotation(false);
    }

    public override void    ActiveTick   (float deltaTime)
    {
        if (_isFinished) { return; }

        if(_currentTriggerDelay <= 0f)
        {
            if(!_triggered)
            {
                _triggered = true;

                _owner.AnimationComponent.Stop(_animationName);

                _owner.FreezeMovement(true);
                _owner.FreezeRotation(true);

                _chargeDuration = 0f;
                _originalPos = _owner.transform.position;
                // The end point is fixed when the trigger fires; the dash does not follow the
                // target after that.
                _finalPos = _originalPos + (_owner.DirectionToTarget) * 13f;
                _prevPos = _originalPos;

                // The sound is played on the player's transform, not the owner's.
                AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Str Abilities/Jane_Ability_sfx_charge_01"), 2f, 1f);
            }
            else
            {
                _chargeDuration += deltaTime;
                // Elapsed time in the 0 to 0.15 s window becomes the easing input, and each axis
                // below eases from the start to the end with EaseInOutQuad.
                float chargeFuzzy = FuzzyLogic.IsItMax(_chargeDuration, 0f, .15f);

                Vector3 newPos = Vector3.zero;
                
                newPos.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _originalPos.x, _finalPos.x - _originalPos.x, chargeFuzzy);
                newPos.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _originalPos.y, _finalPos.y - _originalPos.y, chargeFuzzy);
                newPos.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _originalPos.z, _finalPos.z - _originalPos.z, chargeFuzzy);

                // Only the per-frame delta is applied, so MoveNavAgent keeps the owner on the
                // navmesh; the override moves it although the charge froze its movement.
                _owner.MoveNavAgent(newPos - _prevPos, true);
                // Stores the eased position rather than the owner's real one, so any part of a
                // step the navmesh blocked is not made up on later frames.
                _prevPos = newPos;

                // Distances use the owner's real position, so if the owner is blocked before 3
                // units, no spike appears. The checks run in sequence within one tick, so a frame
                // that moves the owner from 2 to 7 units spawns the first and second spikes
                // together.
                if(_numSpikesSpawned == 0 && Vector3.Distance(_owner.transform.position, _originalPos) >= 3f)
                {
                    _numSpikesSpawned++;

                    Vector3 dir = Vector3.Normalize(_finalPos - _originalPos);

                    GameObject spike = ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _originalPos + dir * 3f, Quaternion.LookRotation(dir));

                    // The spike sits 3 units along the path and faces along it, so stepping 3
                    // units back and 1 unit up places the trigger at the start point, raised by 1.
                    Vector3 offset = spike.transform.position - spike.transform.forward * 3f;
                    offset.y += 1f;

                    GameObject trigger = (GameObject)Object.Instantiate(_boxTrigger, offset, Quaternion.identity);
                    trigger.transform.parent = spike.transform;
                    // With an identity local rotation, the box's 12-unit long axis lies along the
                    // spike's facing and covers the path.
                    trigger.transform.localRotation = Quaternion.identity;
                    trigger.GetComponent<AbilityTrigger>().Activate(OnEnemyHit, null, null, new Vector3 (1f, 1f, 12f), Constants.ENEMY_ATTACK_LAYER);
                }

                if(_numSpikesSpawned == 1 && Vector3.Distance(_owner.transform.position, _originalPos) >= 6f)
                {
                    _numSpikesSpawned++;

                    Vector3 dir = Vector3.Normalize(_finalPos - _originalPos);

                    GameObject spike = ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _originalPos + dir * 6f, Quaternion.LookRotation(dir));
                }

                if(_numSpikesSpawned == 2 && Vector3.Distance(_owner.transform.position, _originalPos) >= 9f)
                {
                    _numSpikesSpawned++;

                    Vector3 dir = Vector3.Normalize(_finalPos - _originalPos);

                    GameObject spike = ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _originalPos + dir * 9f, Quaternion.LookRotation(dir));
                }

                if(_numSpikesSpawned == 3 && Vector3.Distance(_owner.transform.position, _originalPos) >= 12f)
                {
                    _numSpikesSpawned++;

                    Vector3 dir = Vector3.Normalize(_finalPos - _originalPos);

                    GameObject spike = ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _originalPos + dir * 12f, Quaternion.LookRotation(dir));
                }

                if(_chargeDuration >= .15f)
                {
                    _isFinished = true;
                }
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    protected void OnEnemyHit (GameObject obj)
    {
        // Deals no damage; only objects that carry a PlayerActor get the SLOW debuff.
        if (obj != null)
        {
            PlayerActor player = obj.GetComponent<PlayerActor>();

            if(player)
            {
                StatusEffectManager.GetInstance().AddDebuff(player, Debuff.DebuffType.SLOW, 2f, null);
            }
        }
    }
}
