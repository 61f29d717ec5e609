/*
 * Swings an enemy along an arc around its target by attaching it to a temporary pivot object
 * placed at the target, then turning that pivot about Y. ActiveTick works in three phases over
 * successive ticks. The first tick creates the pivot and picks the swing angle. Later ticks ease
 * the pivot's rotation until the fixed rotate time has passed. One more tick then marks the
 * ability finished. OnDeactivate moves the owner back under the ActorManager transform and
 * destroys the pivot.
 */
using UnityEngine;

/// <summary>
/// Handles dodge move for enemies, swinging around their target.
/// </summary>
public class EnemyAbility_Desert_Melee_Dodge : EnemyAbility_Active
{
    #region Private Variables


    /// <summary>
    /// Length in seconds of the eased swing; rotation ticks keep running until the accumulated time
    /// reaches this value.
    /// </summary>
    private const float _rotateTime = 0.3f;

    private float _rotateAngle;
    private GameObject _rotObj;
    private Vector3 _originalRotation;

    private float _currentRotateTime;
    #endregion
    #region Public Methods
    public EnemyAbility_Desert_Melee_Dodge(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.DEXTERITY;
        _damageType = DmgType.NONE;
        _name = "Dodge";
        _description = "Dodge Move";
        _triggerDelay = 0.333333f;
        _cooldown = 2.0f;
        _wpnDmgMod = 1.3f;
        _animationName = "TailSwipe";
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = null;
        _impactParticleReference = null;
      
    }
    public override void OnActivate()
    {
        base.OnActivate();

        // The animation speed is fixed at 1.5 and is not scaled by AbilitySpeed.
        _owner.AnimationComponent[_animationName].speed = 1.5f;
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        _isFinished = false;
        _triggered = false;

        // The cooldown is restarted on every activation.
        _currentCooldown = _cooldown;
    }
    public override void OnDeactivate()
    {
        base.OnDeactivate();

        _owner.transform.parent = ActorManager.GetInstance().transform;

        if (_rotObj)
        {
            Object.Destroy(_rotObj);
            _rotObj = null;
        }
    }
    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished)
            return;

        // we're doing attack so create new rotation parent so we can rotate our character first
        if (!_triggered)
        {
            AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Desert/desert_melee_sfx_dodge_01"));

            _rotObj = new GameObject("melee_dodge_rot");
            // The pivot sits at the target's position, so the swing circles the target point as it
            // was on this tick.
            _rotObj.transform.position = _owner.GetTarget().transform.position;
            // A new GameObject has identity rotation, so this baseline starts at zero Euler
            // angles.
            _originalRotation = _rotObj.transform.rotation.eulerAngles;
            // Setting transform.parent keeps the owner's world position, so turning the pivot
            // carries the owner around the target instead of snapping it.
            _owner.transform.parent = _rotObj.transform;

            _currentRotateTime = 0.0f;

            // The swing angle lies between 30 and 75, picked by a fuzzy membership of the distance
            // to the target over the 3 to 20 range.
            _rotateAngle = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMin(_owner.DistanceToTarget, 3.0f, 20.0f), 30f, 75f);

            _triggered = true;
        }

        // do rotation
        else if (_currentRotateTime < _rotateTime)
        {
            _currentRotateTime += deltaTime;
            // Elapsed time is mapped through a membership over 0 to _rotateTime to give the easing
            // parameter t.
            float t = AI.FuzzyLogic.IsItMax(_currentRotateTime, 0.0f, _rotateTime);

            Vector3 newRotation = _originalRotation;
            // Only the Y angle is eased; X and Z keep their baseline values.
            newRotation.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, _originalRotation.y, _rotateAngle, t);
            _rotObj.transform.rotation = Quaternion.Euler(newRotation);

        }
        // all done
        else
        {
            // Finishing takes one tick after the swing ends. The pivot stays in the scene until
            // OnDeactivate destroys it.
            _isFinished = true;
        }
    }

    #endregion
}
