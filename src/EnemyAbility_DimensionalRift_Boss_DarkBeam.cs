/*
 * Channels a jittering line-renderer beam from the boss's staff tip toward its target for a fixed
 * time. OnActivate starts the animation and a looping sound and resets both timers. ActiveTick
 * waits out the trigger delay, and on its first tick after that spawns the line, a start effect
 * and an impact effect, then registers an AoE that uses the line's collider. Each later tick
 * raycasts toward the target, adds or removes the player as an AoE victim, moves the impact effect
 * and rebuilds the line's points. OnDeactivate removes the victim and destroys the three spawned
 * objects.
 */
using UnityEngine;

public class EnemyAbility_DimensionalRift_Boss_DarkBeam : EnemyAbility_Active
{
    /// <summary>
    /// The line has this many points: index 0 sits at the staff tip, the last index at the hit
    /// point, and the 13 in between are jittered.
    /// </summary>
    private const int numLinePoints = 15;
    private const float MIN_DISTANCE = 4f;
    /// <summary>
    /// Serves as the raycast range and as the divisor that spaces the interior line points.
    /// </summary>
    private const float MAX_DISTANCE = 15f;
    /// <summary>
    /// Seconds the beam keeps ticking after it spawns. The countdown only runs while the target is
    /// alive.
    /// </summary>
    private const float CHANNEL_TIME = 2.5f;
    /// <summary>
    /// Static, so every instance shares it. Each constructor takes the current value for its AoE id
    /// and then increments it, giving "darkBeam_0" and then "darkBeam_1".
    /// </summary>
    private static int _instanceNum = 0;
    private float _currentChannelTime = 0;
    private string _aoeId;
    /// <summary>
    /// True while the player is registered as a victim of this beam's AoE. Add and remove are each
    /// called once per change of state, not on every tick.
    /// </summary>
    private bool _addedPlayer;

    private GameObject _laserBegin;
    private LineRenderer _laser;
    /// <summary>
    /// Half-width of the random x and y offset applied to the interior points. It is recomputed
    /// only on ticks where the raycast hits something.
    /// </summary>
    private float _laserJitter = 0.15f;
    private ParticleSystem _laserEnd;
    private Vector3[] _laserPoints;
    /// <summary>
    /// Set to the raycast hit point, or to the staff tip when the ray hits nothing.
    /// </summary>
    private Vector3 _laserHitLocation;

    public EnemyAbility_DimensionalRift_Boss_DarkBeam(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.INTELLIGENCE;
        _damageType = DmgType.MAGICAL;
        _name = "Dark Beam";
        _description = "Basic ranged beam attack.";
        _triggerDelay = 0.2f;
        _cooldown = 2.0f;
        _wpnDmgMod = 0.8f;
        _animationName = "DarkBeam";
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = "Particles/FinalBoss_Beam";
        _impactParticleReference = "Particles/FinalBoss_BeamImpact";
        _aoeId = "darkBeam_" + _instanceNum;
        _instanceNum++;
    }

    private Vector3 MainLaserDirection
    {
        get
        {
            // Unit direction from the staff tip to the hit point. It is read only on ticks with a
            // raycast hit, so the tip-equals-hit case is not reached here.
            return Vector3.Normalize(_laserHitLocation - ((Enemy_DimensionalRift_Boss_Base)_owner).staffTip.position);
        }
    }

    private Object _laserBeginEffect
    {
        get
        {
            // Fetches the start effect through ResourceManager on every read.
            return ResourceManager.GetResource("Particles/FinalBoss_BeamStart");
        }
    }

	public override void Equip()
	{
		base.Equip();
        // ActiveTick writes each beam point into this buffer, so Equip has to run before the beam
        // ticks.
        _laserPoints = new Vector3[numLinePoints];
	}

	public override void Unequip()
	{
		base.Unequip();
        _laserPoints = null;
	}		

    public override void OnActivate()
    {
        base.OnActivate();
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        _currentTriggerDelay = _triggerDelay;
        _currentChannelTime = CHANNEL_TIME;
        // The looping sound plays on the player's transform and is stopped by clip name in
        // OnDeactivate.
        AudioManager.GetInstance().PlaySound_Looping(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_beamAttack"), 0.5f, 1f);
        _isFinished = false;
    }

    /// <summary>
    /// Takes the player out of the beam's area and destroys all three spawned effects so the next
    /// activation starts from a fresh beam.
    /// </summary>
    public override void OnDeactivate()
    {
        base.OnDeactivate();
        // With this flag cleared, the first tick after the next trigger delay takes the spawn
        // branch again.
        _triggered = false;
        if (_addedPlayer)
        {
            AoEManager.GetInstance().RemoveVictimFromAoE(_aoeId, ActorManager.Player);
            _addedPlayer = false;
        }
        _owner.AnimationComponent.CrossFade("Idle", 0.2f, PlayMode.StopAll);

        AudioManager.GetInstance().StopSound_Looping("dimensional_rift_boss_sfx_beamAttack");

        if (_laser)
        {
            Object.Destroy(_laser.gameObject);
            _laser = null;
        }

        if (_laserBegin)
        {
            Object.Destroy(_laserBegin);
            _laserBegin = null;
        }

        if (_laserEnd)
        {
            Object.Destroy(_laserEnd.gameObject);
            _laserEnd = null;
        }

        
    }


    public override void ActiveTick(float deltaTime)
    {
        if (_currentTriggerDelay <= 0)
        {
            // Unity's object truth test, so a destroyed target also ends the ability before
            // anything spawns.
            if (_owner == null || !_owner.GetTarget())
            {
                _isFinished = true;
                return;
            }

            if (!_triggered)
            {
                _triggered = true;

                _laser = ParticleManager.GetInstance().SpawnParticle(_triggerParticleResource, ((Enemy_DimensionalRift_Boss_Base)_owner).staffTip.position, 
                    Quaternion.LookRotation(_owner.transform.forward), null).GetComponent<LineRenderer>();
                // Points are given in world space, because the positions set below are world
                // coordinates.
                _laser.useWorldSpace = true;

                _laserBegin = ParticleManager.GetInstance().SpawnParticle(_laserBeginEffect, _laser.transform.position, 
                    Quaternion.LookRotation(_owner.transform.forward), _laser.transform);

                _laserEnd = ParticleManager.GetInstance().SpawnParticle(_impactParticleResource, _laser.transform.position, 
                    Quaternion.LookRotation(_owner.transform.forward), _laser.transform).GetComponent<ParticleSystem>();
                // The impact effect stays one unit ahead of the line, with emission off, until a
                // raycast first hits something.
                _laserEnd.transform.localPosition = new Vector3(0, 0, 1);
                _laserEnd.enableEmission = false;

                // Registers OnEnemyHit with the AoE manager under this instance's id. The line
                // object's collider is then added to that AoE.
                AoEManager.GetInstance().AddAoE(_aoeId, OnEnemyHit, 1.0f, true);
                AoEManager.GetInstance().AddColliderToAoE(_aoeId, _laser.gameObject);
            }
            else
            {
                //Beam logic here

                if (_currentChannelTime > 0)
                {
					//No target or dead, no beam
					if (!_owner.GetTarget() || _owner.GetTarget().IsDead())
					{
                    	// A zero channel time sends the next tick to the else branch, which marks
                    	// the ability finished.
                    	_currentChannelTime = 0f;
                    	return;
					}


                    _currentChannelTime -= deltaTime;

                    RaycastHit hit;

                    // The ray starts at the boss's character center, not the staff tip, and points
                    // at the target's center. It is capped at MAX_DISTANCE and tests only the
                    // vegetation, player and architecture layers, so vegetation or architecture in
                    // between is hit first.
                    if (Physics.Raycast(_owner.characterCenter.position, Vector3.Normalize(_owner.GetTarget().characterCenter.position - _owner.characterCenter.position), 
                        out hit, MAX_DISTANCE, 1 << Constants.VEGETATION_LAYER | 1 << Constants.PLAYER_LAYER | 1 << Constants.ARCHITECTURE_LAYER))
                    {
                        _laserHitLocation = hit.point;

                        // The player is a victim only while the first thing the ray hits carries a
                        // PlayerActor component.
                        if (hit.collider.gameObject.GetComponent<PlayerActor>() != null)
                        {
                            if (!_addedPlayer)
                            {
                                AoEManager.GetInstance().AddVictimToAoE(_aoeId, ActorManager.Player, false);
                                _addedPlayer = true;
                            }
                        }
                        else
                        {
                            if (_addedPlayer)
                            {
                                AoEManager.GetInstance().RemoveVictimFromAoE(_aoeId, ActorManager.Player);
                                _addedPlayer = false;
                            }
                        }

                        _laserEnd.transform.position = _laserHitLocation;
                        _laserEnd.transform.rotation = Quaternion.LookRotation(_owner.transform.forward);
                        _laserEnd.enableEmission = true;
                    }
                    else
                    {
                        // On a miss the end point collapses onto the staff tip. The step distance
                        // below then becomes zero, so the interior points are the tip plus jitter.
                        _laserHitLocation = ((Enemy_DimensionalRift_Boss_Base)_owner).staffTip.position;

                        if (_addedPlayer)
                        {
                            AoEManager.GetInstance().RemoveVictimFromAoE(_aoeId, ActorManager.Player);
                            _addedPlayer = false;
                        }

                        _laserEnd.enableEmission = false;
                    }

                    _laser.transform.position = ((Enemy_DimensionalRift_Boss_Base)_owner).staffTip.position;
                    // The line is re-aimed only on hit ticks. After a miss it keeps its last
                    // rotation.
                    if (_laserEnd.enableEmission)
                    {
                        _laser.transform.rotation = Quaternion.LookRotation(MainLaserDirection);
                        // The jitter comes from AI.FuzzyLogic, which rates the line's local z
                        // scale against the range 0 to MAX_DISTANCE and maps the result into the
                        // range 0.05 to 0.15.
                        _laserJitter = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(_laser.transform.localScale.z, 0, MAX_DISTANCE), 0.05f, 0.15f);
                    }

                    for (int i = 0; i < numLinePoints; ++i)
                    {
                        if (i == 0)
                        {
                            _laserPoints[i] = _laser.transform.position;
                        }
                        else if (i == numLinePoints - 1)
                        {
                            _laserPoints[i] = _laserHitLocation;    
                        }
                        else
                        {
                            // Point i sits at i times distance/MAX_DISTANCE along the line's
                            // forward axis. For a 6-unit beam the step is 0.4, so point 13 lands
                            // at 5.2 and the last point jumps to 6. A 15-unit beam gives evenly
                            // spaced 1-unit steps.
                            _laserPoints[i] = _laser.transform.position + _laser.transform.forward * 
                                (Vector3.Distance(_laser.transform.position, _laserHitLocation) / MAX_DISTANCE * i);
                            // Jitter is applied only on the world x and y axes. The z offset stays
                            // as computed.
                            _laserPoints[i].x += Random.Range(-_laserJitter, +_laserJitter);
                            _laserPoints[i].y += Random.Range(-_laserJitter, +_laserJitter);
                        }

                        _laser.SetPosition(i, _laserPoints[i]);
                    }
                }
                else
                {
                    // The channel has run out. The caller sees the finished flag, and cleanup
                    // happens in OnDeactivate.
                    _isFinished = true;
                }
            }

        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }

    }
	
    /// <summary>
    /// Calculates damage and crit together and applies them only if the victim accepts the damage,
    /// then notifies the owner of the hit.
    /// </summary>
    protected void OnEnemyHit(CombatActor actor)
    {
        if (actor != null)
        {
            bool didCrit = false;
            int damage = CalculateDamage(out didCrit);

            if (actor.WillTakeDamage(_owner, damage))
            {
                actor.TakeDamage(_owner, damage, _damageType, didCrit);

                _owner.OnTargetHit();
            }
        }
    }

    /// <summary>
    /// Level 1 sets a damage modifier of 1.0. Every other level, including 0, sets 1.2, while the
    /// constructor's default is 0.8.
    /// </summary>
    public void SetGrowthLevel(int level)
    {
        if (level == 1)
        {
            _wpnDmgMod = 1f;
        }
        else
        {
            _wpnDmgMod = 1.2f;
        }
    }
}
