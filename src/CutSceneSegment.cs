/*
 * Base class for one step of a cut scene, stored as a ScriptableObject. CutScene calls OnBegin,
 * then Tick until isFinished is set, then OnEnd. Reset clears isFinished so the step can be
 * replayed.
 */
using UnityEngine;

[System.Serializable]
public abstract class CutSceneSegment : ScriptableObject {
	
	public enum SegmentTypes {
		FOCUS_CAMERA,
		COMPLETE_QUEST_OBJECTIVE,
		MOVE_ACTOR,
		MOVE_PLAYER,
		PLAY_ANIMATION,
		SET_ACTOR_POSITION,
		SET_PLAYER_POSITION,
		SHAKE_CAMERA,
		SHOW_DIALOGUE,
		ZOOM_CAMERA,
		BEGIN_QUEST_OBJECTIVE,
		FACE_ACTOR_TOWARD,
		SPAWN_ENEMY,
		SET_ACTOR_VISIBILITY,
		SPAWN_ACTOR,
		PUT_ALL_ENEMIES_IN_STATE,
		PUT_ENEMY_IN_STATE,
		PUT_NPC_IN_STATE,
		SET_TIMESCALE,
		DESTROY_GAMEOBJECT,
		DESTROY_ACTOR,
		ENABLE_OR_DISABLE_GAMEOBJECT,
		SPAWN_PREFAB,
		MOVE_GAMEOBJECT,
		ATTACH_ACTOR_TO_ACTOR,
		SPAWN_PARTICLE,
		SPAWN_GUIDE_WISP,
		DESTROY_GUIDE_WISP
	}
	[HideInInspector]
	public SegmentTypes segmentType;
		
	public float delay;
	public bool isFinished;
	
	protected float _currentDelay;
	
	public virtual void OnBegin () {
		// Overrides that need _currentDelay restored on each start must call this base method.
		_currentDelay = delay;
	}
	
	public virtual void OnEnd() {}
	
	public virtual void Tick(float deltaTime) {}
	
	public virtual void Reset() {
		isFinished = false;
	}
}
