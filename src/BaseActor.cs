using UnityEngine;

// A basic Actor, which serves as the template for all Actor types in the game
[RequireComponent(typeof(NavMeshAgent))]
public abstract class BaseActor : MonoBehaviour
{
    #region Public Fields

    public GameObject blobShadow;

    [HideInInspector]
    public bool needFree;

    #endregion

    #region Protected Fields

    protected NavMeshAgent _navAgent = null;
    /// <summary>
    /// Cached lazily by AnimationComponent; read it through that accessor, not this field directly.
    /// </summary>
    private Animation _animationComponent;

    protected string ANIM_IDLE;
    protected string ANIM_MOVEMENT;

    protected string _movementAnim;

    // Whether or not the actor should continue to play the idle animation if the player is attacking:
    // Example: Sometimes humanoid NPCs should stand still while in an attack animation.
    protected bool _playIdleAnim;
    protected float _rotateSpeed;

    /// <summary>
    /// Freeze requests are counted, so two callers freezing and one releasing still leaves the
    /// actor frozen.
    /// </summary>
    protected int _freezeMovementStack;
    protected int _freezeRotationStack;

    #endregion

    #region Accessors

    // NavAgent of Actor
    public NavMeshAgent NavAgent
    {
        get
        {
            return _navAgent;
        }
    }

    // Nav Agent Radius of Actor
    public float NavAgentRadius
    {
        get { return _navAgent.radius; }
    }

    // Nav Agent Speed of Actor
    public float NavAgentSpeed
    {
        get { return _navAgent.speed; }
    }

    // This Actor's animation component (if any)
    public Animation AnimationComponent
    {
        get
        {
            // The lookup runs again on each read until a child Animation is found, so an actor
            // without one pays for a search every time.
            if (!_animationComponent)
                _animationComponent = this.GetComponentInChildren<Animation>();

            return _animationComponent;
        }
    }

    public string MovementAnim
    {
        get {return ANIM_MOVEMENT;}
    }

    public string IdleAnim
    {
        get {return ANIM_IDLE;}
    }

    protected bool _freezeMovement
    {
        get { return _freezeMovementStack > 0; }
    }

    protected bool _freezeRotation
    {
        get { return _freezeRotationStack > 0; }
    }

    #endregion

    #region Public Methods

    // Initialize members
    public virtual void Initialize()
    {
        // Every other nav method dereferences _navAgent without a null check, so they must not be
        // called before Initialize.
        _navAgent = GetComponent<NavMeshAgent>();
        InitializeAnimations();

        // The blob shadow is shown only when real shadows are disabled, so the two never appear
        // together.
        if (Constants.ENABLE_SHADOWS)
            HideBlobShadow();
        else
            ShowBlobShadow();
    }

    // Perform any initial setup which is dependent of other BaseActor's Initialize() being called, such as applying a buff
    // which was dependent on another Actor's BaseActor.Initialize() being called first
    public virtual void PostInitialize()
    { }

    // Initialize Animations
    protected virtual void InitializeAnimations()
    {
        ANIM_MOVEMENT = "Run";
        ANIM_IDLE = "Idle";
    }

    // Tick this actor
    public virtual void Tick(float deltaTime)
    {

    }

    // Move this Actor by an amount
    public void MoveNavAgent(Vector3 delta, bool freezeOverride = false)
    {
        // Works before Initialize and while the agent is disabled (for example during death),
        // quietly doing nothing.
        if (_navAgent && _navAgent.enabled)
            if (!_freezeMovement || freezeOverride)
                _navAgent.Move(delta);
    }

    // Sets the destination for pathfinding
    public void SetNavAgentDestination(Vector3 destination)
    {
        _navAgent.SetDestination(destination);
    }

    // Sets the speed of the nav agent.
    public void SetSpeed(float speed)
    {
        _navAgent.speed = speed;
    }

    // Disables the nav agent (disables collider and pathfinding)
    public void DisableNavAgent()
    {
        _navAgent.enabled = false;
    }

    // Enables the nav agent (enables collider and pathfinding)
    public void EnableNavAgent()
    {
        _navAgent.enabled = true;
    }

    // Rotate to the desired direction
    public void RotateToward(Vector3 dir, float deltaTime)
    {
        // Rotation requests made while frozen are dropped, not queued.
        if (_freezeRotation)
            return;

        // SLERP to the desired rotation over time for smooth rotation
        Quaternion desiredRotation = transform.rotation;

        // A 0 direction would send the rotation into a weird state
        if (dir != Vector3.zero)
        {
            // The interpolation factor is deltaTime * _rotateSpeed; at 60 fps with a speed of 6 it
            // is 0.1, so each frame closes a tenth of the gap. A factor of 1 or more snaps
            // straight to the target.
            desiredRotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir), deltaTime * _rotateSpeed);

            // Makes sure to keep the rotation along the Y axis only
            desiredRotation.z = 0f;
            // Zeroing x and z without renormalising leaves a non-unit quaternion; this holds only
            // because the input has little pitch or roll.
            desiredRotation.x = 0f;
        }
        else
        {
            // A zero direction eases the actor back toward the world identity rotation instead of
            // holding its current facing.
            desiredRotation = Quaternion.Slerp(transform.rotation, Quaternion.identity, deltaTime * _rotateSpeed);
        }

        // Finally set the rotation
        transform.rotation = desiredRotation;
    }

    // Rotation to the desired rotation
    public void SetRotation(Quaternion rotation, bool freezeOverride = false)
    {
        if (!_freezeRotation || freezeOverride)
            transform.rotation = rotation;
    }

    /// <summary>
    /// Unlike SetRotation, this has no freeze override.
    /// </summary>
    public void SetRotation_Euler(Vector3 eulerRot)
    {
        if (!_freezeRotation)
            transform.rotation = Quaternion.Euler(eulerRot);
    }

    // Rotate toward the position of a gameObject
    public void RotateToward(GameObject obj, float deltaTime)
    {
        // When obj sits at this actor's position, dir is zero and the actor eases toward identity.
        Vector3 dir = (obj.transform.position - transform.position).normalized;
        RotateToward(dir, deltaTime);
    }

    public virtual void FreezeRotation(bool freeze = true)
    {
        if (freeze)
            _freezeRotationStack++;
        else
            _freezeRotationStack = Mathf.Max(_freezeRotationStack - 1, 0);
    }

    public virtual void FreezeMovement(bool freeze = true)
    {
        if (freeze)
            _freezeMovementStack++;
        else
            _freezeMovementStack = Mathf.Max(_freezeMovementStack - 1, 0);
    }

    // Set the rotation speed
    public void SetRotateSpeed(float speed)
    {
        _rotateSpeed = speed;
    }

    // Make this Actor visible. Override this for special behaviour.
    public virtual void SetVisible()
    {

    }

    // Make this Actor invisible. Override this for special behaviour.
    public virtual void SetInvisible()
    {

    }

    // Show blob shadow for this Actor.
    public void ShowBlobShadow()
    {
        if (blobShadow)
            blobShadow.SetActive(true);
    }

    // Hide blob shadow for this Actor.
    public void HideBlobShadow()
    {
        if (blobShadow)
            blobShadow.SetActive(false);
    }

    #endregion
}
