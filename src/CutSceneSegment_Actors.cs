/*
 * Cut-scene steps that act on actors: parenting one actor under another, destroying, turning,
 * animating, switching AI states and spawning. Each segment counts its _currentDelay down in Tick,
 * then does its work and sets isFinished. Actors come either from an assigned reference or by name
 * through ActorManager.GetInstance().GetActorByName, usually resolved once in OnBegin. Several
 * segments fall back to ActorManager.Player when no name is given or the name is not found.
 * Spawning segments hand the new actor to ActorManager through AddActiveActor.
 */
using UnityEngine;

public class CutSceneSegment_AttachActorToActor : CutSceneSegment {
    public enum AttachOptions {
        TRANSFORM,
        HEAD,
        CHEST,
        MAIN_HAND,
        OFF_HAND,
        CENTER,
        ABOVE_HEAD
    }

    /// <summary>
    /// Both names are looked up on each tick after the delay rather than in OnBegin, so either
    /// actor can come from an earlier segment of the same cut scene.
    /// </summary>
    public string attachToActorName;
    public string attacheeActorName;
    public AttachOptions attachPoint;
    public Vector3 localPos = Vector3.zero;
    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) {
            _currentDelay -= deltaTime;
        }
        else {
            BaseActor attachToActor = null;
            BaseActor attachee = null;
            if (!string.IsNullOrEmpty(attachToActorName)) {
                attachToActor = ActorManager.GetInstance().GetActorByName(attachToActorName);
            }
            if (!string.IsNullOrEmpty(attacheeActorName)) {
                attachee = ActorManager.GetInstance().GetActorByName(attacheeActorName);
            }
            
            // If either name is empty or not found, the segment just finishes without attaching
            // anything.
            if (attachToActor != null && attachee != null) {
                // Only a CombatActor exposes the named attach points; for any other actor
                // attachPoint is ignored and the root transform is used.
                if (attachToActor is CombatActor) {                    
                    switch (attachPoint) {
                        case AttachOptions.ABOVE_HEAD: attachee.transform.parent = ((CombatActor)attachToActor).aboveHead; break;
                        case AttachOptions.CENTER: attachee.transform.parent = ((CombatActor)attachToActor).characterCenter; break;
                        case AttachOptions.CHEST: attachee.transform.parent = ((CombatActor)attachToActor).chest; break;
                        case AttachOptions.HEAD: attachee.transform.parent = ((CombatActor)attachToActor).head; break;
                        case AttachOptions.MAIN_HAND: attachee.transform.parent = ((CombatActor)attachToActor).mainHand; break;
                        case AttachOptions.OFF_HAND: attachee.transform.parent = ((CombatActor)attachToActor).offHand; break;
                        case AttachOptions.TRANSFORM:
                        default: attachee.transform.parent = attachToActor.transform; break;
                    }
                    
                }
                else {
                    attachee.transform.parent = attachToActor.transform;
                }
                // The nav agent is turned off so it no longer drives the attachee's position away
                // from its new parent. Setting transform.parent keeps the world position, so
                // localPos is applied afterwards to place the attachee relative to the chosen
                // point; for example, Vector3.zero puts it exactly on the main hand.
                attachee.NavAgent.enabled = false;
                attachee.transform.localPosition = localPos;
                isFinished = true;
            }
            else {
                isFinished = true;
            }
        }
    }
}

/// <summary>
/// Takes an actor out of ActorManager's active actors and then destroys its GameObject.
/// </summary>
public class CutSceneSegment_DestroyActor : CutSceneSegment {
    public BaseActor actorToDestroy;
    public string uniqueActorName;

    public override void OnBegin() {
        base.OnBegin();

        // A directly assigned actor wins; otherwise the name is resolved once here, and an empty
        // name or failed lookup ends the segment before Tick acts.
        if (actorToDestroy == null) {
            if (!string.IsNullOrEmpty(uniqueActorName)) {
                actorToDestroy = ActorManager.GetInstance().GetActorByName(uniqueActorName);
                if (actorToDestroy == null) { isFinished = true; }
            }
            else { isFinished = true; }
        }
    }

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) { _currentDelay -= deltaTime; }
        else {
            // The actor is unregistered before Destroy, which Unity carries out at the end of the
            // frame.
            ActorManager.GetInstance().RemoveActiveActor(actorToDestroy);
            Destroy(actorToDestroy.gameObject);
            isFinished = true;
        }
    }
}

/// <summary>
/// Turns an actor to face a transform over timeToTurn seconds.
/// </summary>
public class CutSceneSegment_FaceActorToward : CutSceneSegment {
    public BaseActor actor;
    public string uniqueActorName;
    public Transform faceToward;
    public float timeToTurn;

    private Quaternion _originalRot;
    private Quaternion _targetRot;
    private float _currentRotateTime;

    public override void OnBegin() {
        base.OnBegin();

        // With no reference, the named actor is used, falling back to the player when the name is
        // empty or not found; faceToward defaults to the player's transform.
        if (actor == null) {
            if (!string.IsNullOrEmpty(uniqueActorName)) {
                actor = ActorManager.GetInstance().GetActorByName(uniqueActorName);
                if (!actor) actor = ActorManager.Player;
            }
            else { actor = ActorManager.Player; }
        }

        if (faceToward == null) {
            faceToward = ActorManager.Player.transform;
        }

        // The player cannot turn toward itself, so this case ends the segment at once.
        if (actor == ActorManager.Player && faceToward == ActorManager.Player.transform) {
            isFinished = true;
            return;
        }

        // Start and end rotations are captured here, so if faceToward moves during the turn, the
        // turn does not follow it.
        _originalRot = actor.transform.rotation;
        _targetRot = Quaternion.LookRotation(Vector3.Normalize(faceToward.position - actor.transform.position));
        _currentRotateTime = timeToTurn;
    }

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) { _currentDelay -= deltaTime; }
        else {
            // The remaining time counts down from timeToTurn, and the slerp factor comes from
            // AI.FuzzyLogic.IsItMin over that remaining time in the range 0 to timeToTurn. When
            // the time runs out the rotation is set exactly to _targetRot, so a timeToTurn of 0
            // snaps on the first tick after the delay.
            if (_currentRotateTime > 0) {
                if (actor)
                    actor.transform.rotation = Quaternion.Slerp(_originalRot, _targetRot, AI.FuzzyLogic.IsItMin(_currentRotateTime, 0, timeToTurn, true));
                _currentRotateTime -= deltaTime;
            }
            else {
                if (actor)
                    actor.transform.rotation = _targetRot;
                isFinished = true;
            }
        }
    }
}

[System.Serializable]
public class CutSceneSegment_PlayAnimation : CutSceneSegment {
    public Animation anim;
    public string uniqueActorName;
    public string animationToPlay;
    public WrapMode wrapMode;
    public float animSpeed = 1.0f;

    public override void OnBegin() {
        base.OnBegin();

        // Without a name the player's Animation component is used; a name that cannot be found
        // ends the segment.
        if (anim == null) {
            if (!string.IsNullOrEmpty(uniqueActorName)) {
                var act = ActorManager.GetInstance().GetActorByName(uniqueActorName);
                if (act) anim = act.AnimationComponent;
                else isFinished = true;
            }
            else { anim = ActorManager.Player.AnimationComponent; }
        }
    }

    public override void Tick(float deltaTime) {
        // This delay counts down with Unity's Time.deltaTime rather than the deltaTime argument.
        if (_currentDelay > 0) { _currentDelay -= Time.deltaTime; }
        else {
            // Animation.Stop rewinds the clip, so a clip that is already playing starts again from
            // the beginning.
            if (anim.IsPlaying(animationToPlay)) { anim.Stop(animationToPlay); }
            // A negative speed plays the clip backwards, so its time is moved to the end first;
            // for example, animSpeed -1 starts at normalizedTime 1 and runs toward 0.
            if (animSpeed < 0) { anim[animationToPlay].normalizedTime = 1.0f; }
            anim[animationToPlay].wrapMode = wrapMode;
            anim[animationToPlay].speed = animSpeed;
            // The segment finishes right after starting the 0.2-second cross-fade and does not
            // wait for the clip to end.
            anim.CrossFade(animationToPlay, 0.2f);
            
            isFinished = true;
        }
    }
}

/// <summary>
/// Once the delay has passed, sends every active enemy into stateName through ActorManager.
/// </summary>
public class CutSceneSegment_PutAllActiveEnemiesInState : CutSceneSegment {
    public string stateName;

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) { _currentDelay -= deltaTime; } else { 
            ActorManager.GetInstance().PutAllActiveEnemiesInState(stateName);
            isFinished = true;
        }
    }
}

public class CutSceneSegment_PutEnemyInState : CutSceneSegment {
    public Enemy enemy;
    public string uniqueEnemyName;
    public string stateName;

    public override void OnBegin() {
        base.OnBegin();
        // The name is only used when no enemy is assigned. The explicit cast requires the named
        // actor to be an Enemy and throws InvalidCastException otherwise; a null result stays
        // null.
        if (enemy == null && !string.IsNullOrEmpty(uniqueEnemyName)) {
            enemy = (Enemy)ActorManager.GetInstance().GetActorByName(uniqueEnemyName);
            if (enemy == null) { isFinished = true; }
        }
    }

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) { _currentDelay -= deltaTime; }
        else {
            enemy.GoToState(stateName);
            isFinished = true;
        }
    }
}

public class CutSceneSegment_PutNPCInState : CutSceneSegment {
    public NonCombatActor npc;
    public string uniqueNPCName;
    public string stateName;

    public override void OnBegin() {
        base.OnBegin();
        // As with enemies, the named actor must be a NonCombatActor or the cast throws.
        if (npc == null && !string.IsNullOrEmpty(uniqueNPCName)) {
            npc = (NonCombatActor)ActorManager.GetInstance().GetActorByName(uniqueNPCName);
            if (npc == null) { isFinished = true; }
        }
    }

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) { _currentDelay -= deltaTime; }
        else {
            npc.GoToState(stateName);
            isFinished = true;
        }
    }
}

/// <summary>
/// Spawns a prefab from a ResourceManager reference at spawnPos and registers it as an active
/// actor.
/// </summary>
public class CutSceneSegment_SpawnActor : CutSceneSegment {
    public string prefabRef;
    public string uniqueName;
    public Transform spawnPos;

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) {
            _currentDelay -= deltaTime;
        }
        else {
            BaseActor spawnedActor = null;
            // The resource is instantiated with spawnPos's position and rotation. An instance
            // without a BaseActor component is destroyed again rather than left in the scene.
            var temp = (GameObject) Instantiate(ResourceManager.GetResource(prefabRef), spawnPos.position, spawnPos.rotation);
            if (temp) {
                spawnedActor = temp.GetComponent<BaseActor>();
                if (!spawnedActor) { Destroy(temp); }
            }
            
            if (spawnedActor) {
                // Unity gives instances a "(Clone)" suffix, so uniqueName replaces that name when
                // it is given. Initialize runs before the actor is handed to ActorManager.
                if (!string.IsNullOrEmpty(uniqueName)) {
                    spawnedActor.gameObject.name = uniqueName;
                }
                spawnedActor.Initialize();
                ActorManager.GetInstance().AddActiveActor(spawnedActor);
            }
            // The segment finishes whether or not an actor was produced.
            isFinished = true;
        }
    }
}

/// <summary>
/// Spawns an enemy through ActorFactory at spawnPos with the given level, type and difficulty and
/// with EnemyStyle.NONE.
/// </summary>
public class CutSceneSegment_SpawnEnemy : CutSceneSegment {
    public Enemy.EnemyType enemyType;
    public Enemy.EnemyDifficulty enemyDifficulty;
    public Transform spawnPos;
    public int level;
    public string uniqueName;
    public string particleRef;

    public bool spawning;

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) { _currentDelay -= deltaTime; }
        else {
            // spawning is set before the spawn call and cleared after it; while it is true, a tick
            // does nothing.
            if (spawning) return;
            spawning = true;
            var enemy = ActorFactory.SpawnEnemy(level, enemyType, enemyDifficulty, spawnPos.position, Constants.EnemyStyle.NONE);

            if (enemy != null) {
                if (!string.IsNullOrEmpty(uniqueName)) {
                    enemy.gameObject.name = uniqueName;
                }

                // The optional particle effect appears at the new enemy's characterCenter.
                if (!string.IsNullOrEmpty(particleRef)) {
                    ParticleManager.GetInstance().SpawnParticle(ResourceManager.GetResource(particleRef), enemy.characterCenter.position, Quaternion.identity, null);
                }

                // The enemy is registered first and then put into the "puppet" state.
                ActorManager.GetInstance().AddActiveActor(enemy);
                enemy.GoToState("puppet");                
            }

            spawning = false;
            isFinished = true;
        }
    }
}
