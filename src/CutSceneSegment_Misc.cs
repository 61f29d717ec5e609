/*
 * Cut-scene segments for camera, player and actor movement, GameObject changes, particles,
 * prefabs, dialogue and time scale. Each counts _currentDelay down in Tick, then acts and sets
 * isFinished. Most act once. MoveActor, MoveGameObject, MovePlayer, ShowDialogue and SetTimeScale
 * span several ticks and keep private progress state, which is cleared in OnBegin or Reset so the
 * segment can run again. MovePlayer's OnEnd hands control of the player back from the nav agent.
 */
using UnityEngine;

public class CutSceneSegment_DestroyGameObject : CutSceneSegment {
    public GameObject toDestroy;

    public override void OnBegin() {
        base.OnBegin();

        // Without an object to destroy, the segment ends at once.
        if (toDestroy == null) {
            isFinished = true;
        }
    }

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) { _currentDelay -= deltaTime; }
        else {
            Destroy(toDestroy);
            isFinished = true;
        }
    }
}

public class CutSceneSegment_EnableOrDisableGameObject : CutSceneSegment {
    public GameObject obj;
    public bool makeActive;
    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) { _currentDelay -= deltaTime; }
        else {
            // A null obj is skipped, but the segment still finishes.
            if (obj) {
                obj.SetActive(makeActive);
            }
            isFinished = true;
        }
    }
}

[System.Serializable]
public class CutSceneSegment_FocusCamera : CutSceneSegment {
    public Transform target;
    public string uniqueActorName;
    public float moveSpeedCoeff;

    public override void OnBegin() {
        base.OnBegin();

        // target falls back to the player's transform when no transform is assigned and the name
        // is empty or unknown.
        if (target == null) {
            if (!string.IsNullOrEmpty(uniqueActorName)) {
                BaseActor act = ActorManager.GetInstance().GetActorByName(uniqueActorName);
                if (act != null) {
                    target = act.transform;
                } else {
                    target = ActorManager.Player.transform;
                }
            } else {
                target = ActorManager.Player.transform;
            }
        }
    }

    public override void Tick(float deltaTime) {
        // After completion Tick returns at once, so SetTarget is issued only a single time.
        if (isFinished) return;
        if (_currentDelay <= 0) {
            // moveSpeedCoeff is passed straight to CameraManager.SetTarget.
            CameraManager.GetInstance().SetTarget(target, moveSpeedCoeff);
            isFinished = true;
        }
        else {
            _currentDelay -= Time.deltaTime;
        }
    }
}

[System.Serializable]
public class CutSceneSegment_MoveActor : CutSceneSegment {
    public BaseActor actor;
    public string uniqueActorName;
    public Transform moveLocation;
    public float speed;
    public bool setAndForget;

    /// <summary>
    /// Set once the move has been issued, so later ticks only check for arrival.
    /// </summary>
    private bool _isMovingActor;

    public override void OnBegin() {
        base.OnBegin();

        if (actor == null) {
            // The name is looked up only when no actor is assigned; a failed lookup finishes the
            // segment.
            actor = ActorManager.GetInstance().GetActorByName(uniqueActorName);
            if (!actor) { isFinished = true; }
        }
    }

    public override void Tick(float deltaTime) {
        if (isFinished) return;
        if (_currentDelay > 0) { _currentDelay -= Time.deltaTime; }
        else {
            if (!_isMovingActor) {
                // The actor is frozen while its nav agent drives position and rotation toward
                // moveLocation. The movement clip plays at normal speed and PlayMode.StopAll stops
                // other clips.
                actor.FreezeMovement(true);
                actor.SetNavAgentDestination(moveLocation.position);
                actor.NavAgent.updateRotation = true;
                actor.NavAgent.updatePosition = true;
                actor.AnimationComponent[actor.MovementAnim].speed = 1.0f;
                actor.AnimationComponent.CrossFade(actor.MovementAnim, 0.2f, PlayMode.StopAll);
                // A speed at or below 0.0001 leaves the actor's current speed unchanged.
                if (speed > 0.0001f) { actor.SetSpeed(speed); }

                _isMovingActor = true;
                // With setAndForget the segment finishes at once and the arrival handling moves
                // into TickRoutine, which is passed to ManagedCoroutine.Create.
                if (setAndForget) {
                    ManagedCoroutine.Create(TickRoutine());
                    isFinished = true;
                }
            }
            else {
                // Arrival means being within the nav agent's stoppingDistance of its destination.
                // The actor is then unfrozen and set to idle, and the agent stops driving its
                // rotation.
                if (Vector3.Distance(actor.transform.position, actor.NavAgent.destination) <= actor.NavAgent.stoppingDistance) {
                    actor.FreezeMovement(false);
                    actor.AnimationComponent.CrossFade(actor.IdleAnim, 0.2f);
                    actor.NavAgent.updateRotation = false;
                    isFinished = true;
                }
            }
        }
    }

    private System.Collections.IEnumerator TickRoutine() {
        // Waits a frame at a time until the actor arrives, is gone, or no cut scene is active any
        // more. The same clean-up as in Tick then runs, and any exception it throws is swallowed.
        while (CutSceneManager.HasActiveCutScene && actor != null && Vector3.Distance(actor.transform.position, actor.NavAgent.destination) > actor.NavAgent.stoppingDistance) {
            yield return null;
        }

        try {
            if (actor != null) {
                actor.FreezeMovement(false);
                actor.AnimationComponent.CrossFade(actor.IdleAnim, 0.2f);
                actor.NavAgent.updateRotation = false;
            }
        }
        catch { }

        yield break;
    }

    public override void Reset() {
        base.Reset();

        _isMovingActor = false;
    }
}

/// <summary>
/// Moves a GameObject to movPos over duration seconds along a SoldaTia easing curve.
/// </summary>
public class CutSceneSegment_MoveGameObject : CutSceneSegment {
    public GameObject obj;
    public Transform movPos;
    public SoldaTia.EasingMode easing;
    public float duration;
    private float _currentDuration;

    private Vector3 _originalPos;


    public override void OnBegin() {
        base.OnBegin();

        // The object is turned once, here, to look along the straight line to movPos, and it keeps
        // that rotation during the move.
        if (!obj || !movPos) {
            isFinished = true;
        }
        else {
            _originalPos = obj.transform.position;
            _currentDuration = 0;
            obj.transform.rotation = Quaternion.LookRotation(Vector3.Normalize(movPos.position - _originalPos));
        }
    }

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) { _currentDelay -= deltaTime; }
        else {
            // A duration of 0 or less teleports the object on the first tick after the delay.
            if (duration <= 0) {
                obj.transform.position = movPos.position;
                isFinished = true;
            }
            else if (_currentDuration < duration) {
                // Elapsed time is advanced before the factor is computed, so the first tick
                // already moves the object. The factor comes from AI.FuzzyLogic.IsItMax over 0 to
                // duration, and each axis is eased separately from its start value across its
                // distance to movPos. For example, with duration 1 and steps of 0.4, the object
                // moves at 0.4, 0.8 and 1.2 seconds, and the next tick finishes.
                _currentDuration += deltaTime;
                float coeff = AI.FuzzyLogic.IsItMax(_currentDuration, 0, duration, true);
                Vector3 movePos = Vector3.zero;
                movePos.x = SoldaTia.Ease(easing, _originalPos.x, movPos.position.x - _originalPos.x, coeff);
                movePos.y = SoldaTia.Ease(easing, _originalPos.y, movPos.position.y - _originalPos.y, coeff);
                movePos.z = SoldaTia.Ease(easing, _originalPos.z, movPos.position.z - _originalPos.z, coeff);
                obj.transform.position = movePos;
            }
            else {
                isFinished = true;
            }
        }
    }
}

/// <summary>
/// Walks the player to moveLocation with the nav agent, then restores normal control in OnEnd.
/// </summary>
[System.Serializable]
public class CutSceneSegment_MovePlayer : CutSceneSegment {
    public Transform moveLocation;
    private bool _beganMoving;
    public float speedCoefficient = 1.0f;

    public override void OnBegin() {
        base.OnBegin();

        if (!moveLocation) {
            isFinished = true;
        }
    }

    public override void Tick(float deltaTime) {
        if (isFinished) return;
        if (_currentDelay <= 0) {
            if (!_beganMoving) {
                // The first tick after the delay sheathes weapons, lets the agent drive position
                // and rotation, and freezes the player's own rotation. It sets the agent speed to
                // MaxMovementSpeed times speedCoefficient, so 0.5 walks at half speed. The
                // movement clip's speed is derived from that agent speed with
                // AI.FuzzyLogic.IsItMax against Constants.playerRunSpeed.
                _beganMoving = true;

                ActorManager.Player.SheatheWeapons();
                ActorManager.Player.NavAgent.updatePosition = true;
                ActorManager.Player.NavAgent.updateRotation = true;
                ActorManager.Player.FreezeRotation(true);
                ActorManager.Player.NavAgent.speed = ActorManager.Player.MaxMovementSpeed * speedCoefficient;
                ActorManager.Player.AnimationComponent[ActorManager.Player.MovementAnim].speed = AI.FuzzyLogic.IsItMax(ActorManager.Player.NavAgent.speed, 0, Constants.playerRunSpeed, false);
                ActorManager.Player.AnimationComponent.CrossFade(ActorManager.Player.MovementAnim, 0.2f);
                ActorManager.Player.NavAgent.SetDestination(moveLocation.position);
            }
            else {
                float distToDest = Vector3.Distance(ActorManager.Player.transform.position, ActorManager.Player.NavAgent.destination);
                if (distToDest > ActorManager.Player.NavAgent.stoppingDistance) {

                    // If the agent speed has dropped to 0 while the player is still short of the
                    // target, speed and animation are restored. The destination is also sent again
                    // on every tick.
                    if (ActorManager.Player.NavAgent.speed == 0) {
                        ActorManager.Player.NavAgent.speed = ActorManager.Player.MaxMovementSpeed * speedCoefficient;
                        ActorManager.Player.AnimationComponent[ActorManager.Player.MovementAnim].speed = AI.FuzzyLogic.IsItMax(ActorManager.Player.NavAgent.speed, 0, Constants.playerRunSpeed, false);
                        ActorManager.Player.AnimationComponent.CrossFade(ActorManager.Player.MovementAnim, 0.2f);
                    }

                    ActorManager.Player.NavAgent.SetDestination(moveLocation.position);
                }
                else {
                    // Reaching stoppingDistance ends the segment, and OnEnd then does the
                    // stopping.
                    isFinished = true;
                }
            }

        }
        else { _currentDelay -= Time.deltaTime; }
    }

    /// <summary>
    /// Stops the agent and clears its path, returns rotation control to the player, halts movement
    /// and cross-fades to the idle clip.
    /// </summary>
    public override void OnEnd() {
        base.OnEnd();

        // OnEnd reads moveLocation only when set, since OnBegin allows it to be unset.
        ActorManager.Player.NavAgent.Stop();
        ActorManager.Player.NavAgent.ResetPath();
        ActorManager.Player.NavAgent.updateRotation = false;
        ActorManager.Player.FreezeRotation(false);
        ActorManager.Player.StopAllMovement();
        if (moveLocation) { ActorManager.Player.SetLookDirection(moveLocation.transform.forward, false); }
        ActorManager.Player.AnimationComponent.CrossFade(ActorManager.Player.IdleAnim, 0.2f);
    }

    public override void Reset() {
        base.Reset();
        // Cleared so that a replay runs the first-move setup again.
        _beganMoving = false;
    }
}

[System.Serializable]
public class CutSceneSegment_SetActorPosition : CutSceneSegment {
    public BaseActor actor;
    public string uniqueActorName;
    public Transform moveLocation;

    public override void OnBegin() {
        base.OnBegin();

        // A direct reference wins; otherwise an empty or unknown name ends the segment.
        if (actor == null) {
            if (!string.IsNullOrEmpty(uniqueActorName)) {
                actor = ActorManager.GetInstance().GetActorByName(uniqueActorName);
                if (actor == null) { isFinished = true; }
            }
            else { isFinished = true; }
        }
    }

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) { _currentDelay -= deltaTime; }
        else {
            // The nav agent is off during the teleport so it cannot hold the actor at its old
            // position, and it is enabled again afterwards.
            actor.DisableNavAgent();
            actor.transform.position = moveLocation.position;
            actor.SetRotation(moveLocation.rotation, true);
            actor.EnableNavAgent();

            isFinished = true;
        }
    }
}

public class CutSceneSegment_SetActorVisibility : CutSceneSegment {
    public BaseActor actor;
    public string uniqueActorName;
    public bool isVisible;

    public override void OnBegin() {
        base.OnBegin();

        if (actor == null) {
            if (!string.IsNullOrEmpty(uniqueActorName)) {
                actor = ActorManager.GetInstance().GetActorByName(uniqueActorName);
                if (actor == null) { isFinished = true; }
            }
            else { isFinished = true; }
        }
    }

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) { _currentDelay -= deltaTime; }
        else {
            // isVisible chooses between SetVisible and SetInvisible on the actor.
            if (isVisible) {
                actor.SetVisible();
            }
            else {
                actor.SetInvisible();
            }

            isFinished = true;
        }
    }
}

[System.Serializable]
public class CutSceneSegment_SetPlayerPosition : CutSceneSegment {
    public Transform moveLocation;
    public bool autoCenterCamera;

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) { _currentDelay -= deltaTime; }
        else {
            // The player is teleported with the nav agent off and turned to moveLocation's
            // rotation; the camera can optionally be centred right away.
            ActorManager.Player.DisableNavAgent();
            ActorManager.Player.transform.position = moveLocation.position;
            ActorManager.Player.SetRotation(moveLocation.rotation, true, true);
            ActorManager.Player.EnableNavAgent();
            if (autoCenterCamera) CameraManager.GetInstance().CenterOnTarget();
            isFinished = true;
        }
    }
}

public class CutSceneSegment_SpawnParticle : CutSceneSegment {
    public string particleRef;
    public Transform spawnPos;
    public Vector3 offset = Vector3.zero;
    public Vector3 rotation = Vector3.zero;

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) { _currentDelay -= deltaTime; }
        else {
            if (!string.IsNullOrEmpty(particleRef)) {
                // References containing "Blood" are skipped while Constants.ENABLE_BLOOD is off,
                // and the segment still finishes.
                if (particleRef.Contains("Blood") && !Constants.ENABLE_BLOOD) { }
                else {
                    // offset is added in world space, and rotation is read as Euler angles in
                    // degrees.
                    ParticleManager.GetInstance().SpawnParticle(ResourceManager.GetResource(particleRef), spawnPos.position + offset, Quaternion.Euler(rotation), null);
                }
            }
            isFinished = true;
        }
    }
}

public class CutSceneSegment_SpawnPrefab : CutSceneSegment {
    public string prefabRef;
    public Transform spawnPos;
    public string gameObjectName;

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) { _currentDelay -= deltaTime; }
        else {
            if (!string.IsNullOrEmpty(prefabRef)) {
                // The name is applied only when instantiation returned an object and
                // gameObjectName is set.
                var go = (GameObject)Instantiate(ResourceManager.GetResource(prefabRef), spawnPos.position, spawnPos.rotation);
                if (go && !string.IsNullOrEmpty(gameObjectName)) {
                    go.name = gameObjectName;
                }
            }
            isFinished = true;
        }
    }
}

[System.Serializable]
public class CutSceneSegment_ShakeCamera : CutSceneSegment {
    public int numShakes;
    public float velocity;
    public float duration;

    public override void Tick(float deltaTime) {
        if (isFinished) return;
        if (_currentDelay <= 0) {
            // The shake parameters go straight to CameraManager, and the segment does not wait for
            // the shake to end.
            CameraManager.GetInstance().ShakeCamera(numShakes, velocity, duration);
            isFinished = true;
        }
        else {
            _currentDelay -= Time.deltaTime;
        }
    }
}

[System.Serializable]
public class CutSceneSegment_ShowDialogue : CutSceneSegment {
    public string dialogueText;
    public string portraitName;
    public bool localized;
    public string localizationKey;

    private bool _waitForInput;

    public override void Tick(float deltaTime) {
        // Once the dialogue is shown, Tick does nothing until the HUD calls OnInput.
        if (isFinished || _waitForInput) { return; }
        if (_currentDelay > 0) { _currentDelay -= deltaTime; }
        else {
            InterfaceManager.GetInstance().cutSceneHUD.ShowDialogue(dialogueText, portraitName);
            // OnInput is registered as the HUD's input callback; it finishes the segment and hides
            // the dialogue.
            InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(OnInput, 0.5f, true);
            _waitForInput = true;
        }
    }

    /// <summary>
    /// Replaces dialogueText with the Localization entry for localizationKey when localized is set
    /// and the key is non-empty. It must run before Tick shows the text to have any effect.
    /// </summary>
    public void Localize() {
        if (localized) {
            if (!string.IsNullOrEmpty(localizationKey)) {
                dialogueText = Localization.instance.Get(localizationKey);
            }
        }
    }

    public void OnInput() {
        isFinished = true;
        InterfaceManager.GetInstance().cutSceneHUD.HideDialogue();
    }

    public override void Reset() {
        base.Reset();

        // Cleared so that a replayed segment shows its dialogue again.
        _waitForInput = false;
    }
}

[System.Serializable]
public class CutSceneSegment_ZoomCamera : CutSceneSegment {
    public float zoomValue;
    float _currentDuration;
    public float zoomSpeedCoeff = 1f;

    public override void Tick(float deltaTime) {
        if (isFinished) return;

        if (_currentDelay <= 0) {
            // zoomValue and zoomSpeedCoeff are handed to CameraManager once; the camera carries
            // out the zoom itself.
            CameraManager.GetInstance().SetZoomDistance(zoomValue, zoomSpeedCoeff);
            isFinished = true;
        }
        else {
            _currentDelay -= Time.deltaTime;
        }
    }
}

/// <summary>
/// Changes the game's time scale, either permanently or for duration seconds before setting it back
/// to 1.
/// </summary>
public class CutSceneSegment_SetTimeScale : CutSceneSegment {
    public float timeScale;
    public float duration;
    public bool setAndForget;

    bool _didSet;
    float _currentDuration;

    public override void OnBegin() {
        base.OnBegin();

        // The countdown is set back to duration on every OnBegin.
        _currentDuration = duration;
    }

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) {
            _currentDelay -= deltaTime;
        } else {
            // The scale is set once, and with setAndForget the segment ends and the scale stays.
            // Otherwise, with timeScale 0.2 and duration 3 for example, later ticks subtract
            // deltaTime from 3; once it reaches 0 the scale goes back to 1 and the segment
            // finishes.
            if (!_didSet) {
                GameManager.SetTimeScale(timeScale);
                _didSet = true;
                if (setAndForget) {
                    isFinished = true;
                }
            } else {
                if (_currentDuration > 0) {
                    _currentDuration -= deltaTime;
                }
                else {
                    GameManager.SetTimeScale(1);
                    isFinished = true;
                }
            }
        }
    }

    public override void Reset() {
        base.Reset();

        // Cleared so that a replay sets the scale again.
        _didSet = false;
    }

}
