/*
 * An NPC tied to many story objectives. Clicking it during any of them removes its quest icon and
 * completes the objective; it never opens a menu. Initialize may destroy it outright on the town
 * map. Otherwise, OnQuestBegin shows or hides it, without calling the base version, using both the
 * minimum objective and a town-only absence window. A Guardian state added to the inherited
 * machine keeps it facing the player and heals the player in pulses while the player's health is
 * low.
 */
using UnityEngine;

public class Neznarf : InteractableActor {
	
	private const float TICK_INTERVAL = 0.5f;
	public Transform zoomTargetTransform;
	
	private bool _isCasting;
	private float _currentTickTime;
	
	public override void Initialize ()
	{
		
		// On the town map from APPROACH_NEZNARFS_CAMP on, the object is destroyed before
		// base.Initialize, so it never subscribes to quest events or registers with ActorManager.
		if (Constants.IsTownMap() && (int)QuestManager.currentQuestObjective >= (int)QuestManager.QuestObjective.APPROACH_NEZNARFS_CAMP) {
			MonoBehaviour.Destroy(gameObject);
		} else {
		
			base.Initialize ();
			// The quest icon is spawned only here, for the objective current at load; OnQuestBegin
			// never spawns it.
			_rotateSpeed = 5f;
			if (IsNeznarfQuest(QuestManager.currentQuestObjective)) {
				SpawnQuestIcon();
			}
		}
	}
	
	
	protected override void InitializeStates() {
		base.InitializeStates();
		_stateMachine.PushState(new State("Guardian", GuardianBeginState, GuardianEndState, GuardianTick));
	}
	
	protected override void InitializeAnimations() {
		ANIM_MOVEMENT = "Walk";
		ANIM_IDLE = "Idle1";
		
		AnimationComponent["Interact1"].layer = 3;
		AnimationComponent["Interact2"].layer = 3;
		AnimationComponent["Interact3"].layer = 3;
	}
	
	protected override void OnQuestBegin(QuestManager.QuestObjective objective) {
		// This is the same minimum-objective check as NonCombatActor, followed by ShouldBeActive
		// for objectives at or past that minimum.
		if ((int)objective < (int)this.minimumQuestBeforeVisible) {
			SetInvisible();
			DisableNavAgent();
		}
		else {
			if (ShouldBeActive(objective)) {
				SetVisible();
				EnableNavAgent();
			}
			else {
				SetInvisible();
				DisableNavAgent();
			}
		}		
	}
	
	private bool ShouldBeActive(QuestManager.QuestObjective objective) {
		if (Constants.IsTownMap()) {
			// In town it is absent from ENTER_JUNGLE_LVL_03 through TAP_RUNE_PIECE_01
			// inclusive; on other maps it is always active.
			return (int)objective < (int)QuestManager.QuestObjective.ENTER_JUNGLE_LVL_03 
			|| (int)objective > (int)QuestManager.QuestObjective.TAP_RUNE_PIECE_01;
		}
		
		return true;		
	}
	
	protected override void OnClick() {
		if (!CutSceneManager.HasActiveCutScene && IsNeznarfQuest(QuestManager.currentQuestObjective)) {
			DestroyQuestIcon();
			QuestManager.CompleteMainObjective(QuestManager.currentQuestObjective);
		}
	}
	
	private bool IsNeznarfQuest(QuestManager.QuestObjective quest) {
		return quest == QuestManager.QuestObjective.APPROACH_TOWN 
			|| quest == QuestManager.QuestObjective.TALK_TO_NEZNARF_03 
			|| quest == QuestManager.QuestObjective.TALK_TO_NEZNARF_05 
			|| quest == QuestManager.QuestObjective.TALK_TO_NEZNARF_06 
			|| quest == QuestManager.QuestObjective.TALK_TO_NEZNARF_07 
			|| quest == QuestManager.QuestObjective.TALK_TO_NEZNARF_08 
			|| quest == QuestManager.QuestObjective.TALK_TO_NEZNARF_10 
			|| quest == QuestManager.QuestObjective.TALK_TO_NEZNARF_11 
			|| quest == QuestManager.QuestObjective.TALK_TO_NEZNARF_12 
			|| quest == QuestManager.QuestObjective.TALK_TO_NEZNARF_13
			|| quest == QuestManager.QuestObjective.CONTINUE_OR_TALK_TO_NEZNARF;
	}
	
	/// <summary>
	/// Rotation is unfrozen so that RotateToward in GuardianTick can turn the actor.
	/// </summary>
	public void GuardianBeginState(string prevStateName) {
		_isCasting = false;
		if (_freezeRotation) {
			FreezeRotation(false);
		}
	}
	
	public void GuardianEndState(string nextStateName) {}
	
	public void GuardianTick(float deltaTime) {
		RotateToward(ActorManager.Player.gameObject, deltaTime);

		if (_isCasting) {
			// A pulse fires once _currentTickTime has reached TICK_INTERVAL (0.5). The tick that
			// reaches it only adds time; the next tick heals and resets the timer to zero.
			if (_currentTickTime >= TICK_INTERVAL) {
				// Each pulse heals 10% of max health, rounded. Example with MaxHealth 200: casting
				// starts at 120 or less, each pulse adds 20, and casting stops once health reaches
				// 190.
				ActorManager.Player.ReceiveHealing(null, Mathf.RoundToInt(ActorManager.Player.Stats.MaxHealth*0.1f), false);
				if (ActorManager.Player.GetCurrentHealth() >= ActorManager.Player.Stats.MaxHealth*0.95f) {
					_isCasting = false;
					AnimationComponent.CrossFade(ANIM_IDLE, 0.2f, PlayMode.StopAll);
				}
				
				_currentTickTime = 0;
			}
			else {
				_currentTickTime += deltaTime;
			}
		}
		else if (ActorManager.Player.GetCurrentHealth() <= ActorManager.Player.Stats.MaxHealth*0.6f) {
			_isCasting = true;
			AnimationComponent.CrossFade("Cast", 0.2f);
		}
	}
}
